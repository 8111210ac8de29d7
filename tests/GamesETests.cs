using System.Collections.Generic;
using TALNETRO;
using UnityEngine;
using Xunit;

/// <summary>
/// Puzzle mini-games ChronoCombine, KineticConsole (PipeStripes) and TotalRecall (Memory), each
/// through its own controller on the objects its scene would hold, with rounds raised and ended
/// through the shell's SceneManager.
/// </summary>
public class GamesETests : EngineTest
{
	/// <summary>
	/// An orthographic camera ten units back keeps every object at z = 0 in view, so
	/// WorldToScreenPoint turns their positions into screen points that clicks and touches can hit.
	/// </summary>
	static Camera MainCamera()
	{
		Camera cam = Add<Camera>("Main Camera");
		cam.orthographic = true;
		cam.transform.position = new Vector3(0, 0, -10);
		return cam;
	}

	static long Queued(string gameId, string scoreEvent)
	{
		return ScoreManager.Instance.GetQueuedScore(gameId, scoreEvent);
	}

	// ---- ChronoCombine ----

	static ChronoCombine.gridControl ChronoScene(out Camera cam)
	{
		// The objects are named as the game's scene names them, since the game code and these
		// tests look several of them up by name.
		Add<ParticleSystem>("Particle System", Add<SpriteRenderer>("Tile Sprite").transform);
		Obj("Play Area");
		Add<Animator>("InfoBox");
		foreach (string n in new[] { "MoveNum", "ScoreNum", "extraNum", "IntroInfoNum", "overNum" }) Add<TextMesh>(n);
		foreach (string n in new[] { "IntroInfoText", "perfectText", "loadText", "initialLoadText" }) Obj(n);
		// There is one button per colour index, one unit apart and centred on x = 0: -1.5, -0.5,
		// 0.5 and 1.5 at y = -3. The collider is what a click ray hits.
		for (int i = 0; i < 4; i++)
		{
			ChronoCombine.colourButton b = Add<ChronoCombine.colourButton>("Button" + i);
			b.colourIndex = i;
			b.transform.position = new Vector3(i - 1.5f, -3, 0);
			b.gameObject.AddComponent<BoxCollider>();
			Child(b.transform, "over");
		}
		cam = MainCamera();
		cam.gameObject.AddComponent<ChronoCombine.gameControl>();
		return cam.gameObject.AddComponent<ChronoCombine.gridControl>();
	}

	[Fact]
	public void ChronoCombineCountsAFloodedGridAndEndsWhenMovesRunOut()
	{
		SceneManager sm = InGame(GameId.ChronoCombine);
		Camera cam;
		ChronoCombine.gridControl grid = ChronoScene(out cam);
		ChronoCombine.gameControl game = cam.GetComponent<ChronoCombine.gameControl>();
		// One frame lets the components start before the round is raised.
		StandInPlayer.Step();

		sm.Restart();
		Assert.True(StandInPlayer.RunUntil(() => game.isPlaying, 300), string.Join("\n", StandInPlayer.Errors));
		// gridMin is the grid's par. Pressing the button GetButtonIndex gives for each of those
		// moves floods the grid in exactly par moves, which scores 1 and queues one PerfectBonus a
		// second later.
		int par = game.gridMin;
		for (int m = 0; m < par; m++)
		{
			Transform button = GameObject.Find("Button" + grid.GetButtonIndex(m)).transform;
			StandInPlayer.Click(cam.WorldToScreenPoint(button.position));
		}
		Assert.Equal("1", GameObject.Find("ScoreNum").GetComponent<TextMesh>().text);
		StandInPlayer.RunSeconds(1f);
		Assert.Equal(1, Queued("ChronoCombine", "ChronoCombine-PerfectBonus"));

		// The next grid: ten extra moves and its par spent on alternating colours that never flood it.
		Assert.True(StandInPlayer.RunUntil(() => game.isPlaying && game.gridMin >= 0, 600));
		// The cap of 40 presses only bounds the loop if the round never ends. Each key is held one
		// frame and released the next, so every press counts once.
		for (int m = 0; m < 40 && game.isPlaying; m++)
		{
			StandInPlayer.SetKey(m % 2 == 0 ? KeyCode.A : KeyCode.S, true);
			StandInPlayer.Step();
			StandInPlayer.SetKey(m % 2 == 0 ? KeyCode.A : KeyCode.S, false);
			StandInPlayer.Step();
		}
		// The time lets the game-over be reported before it is checked.
		StandInPlayer.RunSeconds(2.5f);
		AssertGameOver("ChronoCombine", "ChronoCombine-ScoreEvent", 1);
	}

	// ---- KineticConsole (PipeStripes) ----

	static readonly string[] Segments = { "Corner-TopRight", "Corner-TopLeft", "Corner-BottomRight", "Corner-BottomLeft", "Straight-Vertical", "Straight-Horizontal",
		"Terminus", "Terminus-Left", "Terminus-Right", "Terminus-Down", "Terminus-Top", "Segment-Up", "Segment-Down", "Segment-Left", "Segment-Right" };

	/// <summary>KineticConsole's scene; returns its UI animator. The square prefab lies off the board.</summary>
	static Animator PipeScene(out Camera cam)
	{
		foreach (string n in new[] { "Kinetic_Line_Burst", "Kinetic_Node_Burst", "Finger Mark" }) Add<ParticleSystem>(n);
		Add<TextMesh>("TimerDisp");
		Add<TextMesh>("ScoreDisp");
		Add<Animator>("AlmostDone");
		Animator ui = Add<Animator>("UI");
		GameObject square = Obj("Square");
		// The prefab sits at (100, 100), outside the camera's view, so no click on the board lands
		// on it.
		square.transform.position = new Vector3(100, 100, 0);
		Transform segments = Child(square.transform, "Segments").transform;
		// Every segment child the square prefab carries is created under "Segments" by these
		// names.
		foreach (string n in Segments) Child(segments, n);
		Add<MeshRenderer>("Quad", square.transform);
		square.AddComponent<BoxCollider>();
		square.AddComponent<PipeStripes.square>();
		cam = MainCamera();
		// A size of 10 keeps both the 5 x 5 board and the skip button at y = -7 in view.
		cam.orthographicSize = 10;
		cam.gameObject.AddComponent<PipeStripes.main>().squareObj = square;
		return ui;
	}

	/// <summary>The board as the player sees it: each cell's colour, 0 for an empty cell.</summary>
	static int[,] Board(out Transform[,] cells, out List<(int x, int y)[]> ends)
	{
		Transform grid = GameObject.Find("Generated Grid").transform;
		int n = grid.childCount;
		int[,] board = new int[n, n];
		cells = new Transform[n, n];
		List<Color> colours = new List<Color>();
		ends = new List<(int x, int y)[]>();
		for (int y = 0; y < n; y++)
			for (int x = 0; x < n; x++)
			{
				// Rows are the children named "Line y", and cell x is the x-th child of its row. n
				// comes from the row count, so the board is taken as square.
				cells[x, y] = grid.Find("Line " + y).GetChild(x);
				Color c = cells[x, y].Find("Quad").GetComponent<Renderer>().material.color;
				// A transparent quad is an empty cell and stays 0.
				if (c.a == 0) continue;
				int k = colours.IndexOf(c);
				// The first cell of a new colour is its first end, with (-1, -1) held until the
				// second cell of that colour fills it. Colour k is stored as k + 1 so 0 keeps
				// meaning empty; the first colour seen becomes 1.
				if (k < 0) { colours.Add(c); ends.Add(new (int, int)[2] { (x, y), (-1, -1) }); k = colours.Count - 1; }
				else ends[k][1] = (x, y);
				board[x, y] = k + 1;
			}
		return board;
	}

	/// <summary>One path per colour between its two ends that together fill the board (depth first).</summary>
	static bool Solve(int[,] board, List<(int x, int y)[]> ends, int k, (int x, int y) at, List<List<(int, int)>> paths)
	{
		int n = board.GetLength(0);
		// A colour's path list is created the first time it is entered, so paths[k] always belongs
		// to colour k.
		if (paths.Count == k) paths.Add(new List<(int, int)>());
		paths[k].Add(at);
		// At colour k's far end, the last colour succeeds only if no cell is left empty. Any other
		// colour goes on to route the next colour from that colour's first end.
		if (at == ends[k][1])
		{
			bool full = true;
			// After the search, end cells hold their colour and path cells hold -1, so a full
			// board has no 0 left.
			foreach (int v in board) full &= v != 0;
			if (k + 1 == ends.Count ? full : Solve(board, ends, k + 1, ends[k + 1][0], paths)) return true;
		}
		else
		{
			foreach ((int dx, int dy) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
			{
				(int x, int y) next = (at.x + dx, at.y + dy);
				if (next.x < 0 || next.y < 0 || next.x >= n || next.y >= n) continue;
				// The far end is occupied by its own colour, so it has to be tried before the
				// occupied check skips it.
				if (next == ends[k][1] && Solve(board, ends, k, next, paths)) return true;
				if (board[next.x, next.y] != 0) continue;
				// -1 marks the cell as taken by a path and is undone on backtracking, which leaves
				// the board as it was when the search fails.
				board[next.x, next.y] = -1;
				if (Solve(board, ends, k, next, paths)) return true;
				board[next.x, next.y] = 0;
			}
		}
		paths[k].RemoveAt(paths[k].Count - 1);
		// An emptied list is dropped so that paths.Count == k holds again when colour k is
		// re-entered.
		if (paths[k].Count == 0) paths.RemoveAt(k);
		return false;
	}

	[Fact]
	public void KineticConsoleCountsADrawnBoardAndEndsWhenTimeRunsOut()
	{
		SceneManager sm = InGame(GameId.KineticConsole);
		Camera cam;
		Animator ui = PipeScene(out cam);
		StandInPlayer.Step();

		sm.Restart();
		ui.Play("Idle");
		StandInPlayer.Step();
		Transform[,] cells;
		List<(int x, int y)[]> ends;
		int[,] board = Board(out cells, out ends);
		// Only a 5 x 5 board earns the Solved5X5 tickets checked below.
		Assert.Equal(5, board.GetLength(0));
		List<List<(int, int)>> paths = new List<List<(int, int)>>();
		Assert.True(Solve(board, ends, 0, ends[0][0], paths), "the generated board has a solution");
		foreach (List<(int, int)> path in paths)
		{
			foreach ((int x, int y) in path)
			{
				// With the button held, the pointer visits one path cell per frame. Releasing it
				// after the last cell ends that line.
				StandInPlayer.SetMousePosition(cam.WorldToScreenPoint(cells[x, y].position));
				StandInPlayer.SetMouseButton(0, true);
				StandInPlayer.Step();
			}
			StandInPlayer.SetMouseButton(0, false);
			StandInPlayer.Step();
		}
		StandInPlayer.Step();
		Assert.Equal(TicketEvent.Events["PipeStripes-Solved5X5"], ScoreManager.Instance.InGameTickets);
		StandInPlayer.Step();
		ui.Play("Idle");
		StandInPlayer.Step();
		Assert.Equal("1", GameObject.Find("ScoreDisp").GetComponent<TextMesh>().text);

		// 66 seconds of play outlasts the round's timer.
		StandInPlayer.RunSeconds(66f);
		AssertGameOver("KineticConsole", "PipeStripes-SolveAnyPuzzle", 1);
	}

	[Fact]
	public void KineticConsoleSkipDealsNewBoardsEachOneSolvableAndUncounted()
	{
		SceneManager sm = InGame(GameId.KineticConsole);
		Camera cam;
		Animator ui = PipeScene(out cam);
		PipeStripes.simpleButton skip = Add<PipeStripes.simpleButton>("Skip");
		skip.transform.position = new Vector3(0, -7, 0);
		skip.gameObject.AddComponent<BoxCollider>();
		skip.cam = cam;
		skip.overObj = Child(skip.transform, "Over");
		skip.idleObj = Child(skip.transform, "Idle");
		StandInPlayer.Step();

		sm.Restart();
		ui.Play("Idle");
		StandInPlayer.Step();
		for (int i = 0; i < 6; i++)
		{
			Transform[,] cells;
			List<(int x, int y)[]> ends;
			int[,] board = Board(out cells, out ends);
			// Every colour on a dealt board has both of its ends.
			Assert.All(ends, e => Assert.NotEqual((-1, -1), e[1]));
			// Each board gets a fresh list of paths, since only solvability is checked here.
			Assert.True(Solve(board, ends, 0, ends[0][0], new List<List<(int, int)>>()), "board " + i + " has a solution");
			StandInPlayer.Click(cam.WorldToScreenPoint(skip.transform.position));
			// The skip shows at once, with no extra frame, and the animator is set back to Idle by
			// hand.
			Assert.True(ui.GetCurrentAnimatorStateInfo(0).IsName("SkippedPuzzle"));
			ui.Play("Idle");
			StandInPlayer.Step();
		}
		// Six skipped boards leave the score at 0.
		Assert.Equal("0", GameObject.Find("ScoreDisp").GetComponent<TextMesh>().text);
	}

	// ---- TotalRecall (Memory) ----

	/// <summary>TotalRecall's scene; the tile template lies off the grid.</summary>
	static Memory.mainControl MemoryScene(out Camera cam)
	{
		SpriteRenderer tile = Add<SpriteRenderer>("Tile Sprite");
		// The template lies at (100, 100), outside "Play Area", so Tiles() never counts it.
		tile.transform.position = new Vector3(100, 100, 0);
		Add<ParticleSystem>("Glow", tile.transform);
		tile.gameObject.AddComponent<BoxCollider>();
		tile.gameObject.AddComponent<Memory.memTile>();
		Obj("Play Area");
		foreach (string n in new[] { "ScoreNum", "FoundNum", "HidNum", "AmountText", "initialLoadText" }) Add<TextMesh>(n);
		Add<Animator>("InfoBox");
		Add<tphTracker>("TPH Tracker");
		cam = MainCamera();
		Memory.mainControl game = cam.gameObject.AddComponent<Memory.mainControl>();
		// The four sprites are separate instances, and Remember tells tile states apart by
		// comparing a tile's sprite with them.
		game.offSprite = new Sprite();
		game.showSprite = new Sprite();
		game.correctSprite = new Sprite();
		game.incorrectSprite = new Sprite();
		return game;
	}

	/// <summary>Watches the tiles light up and go dark again; returns the ones that lit.</summary>
	static List<SpriteRenderer> Remember(Memory.mainControl game)
	{
		List<SpriteRenderer> shown = null;
		// shown is taken inside the condition, so it holds the tiles that were lit when the wait
		// ended.
		Assert.True(StandInPlayer.RunUntil(() => (shown = Tiles().FindAll(t => t.sprite == game.showSprite)).Count > 0, 300));
		Assert.True(StandInPlayer.RunUntil(() => shown.TrueForAll(t => t.sprite == game.offSprite), 300));
		StandInPlayer.Step();
		return shown;
	}

	static List<SpriteRenderer> Tiles()
	{
		return new List<SpriteRenderer>(GameObject.Find("Play Area").GetComponentsInChildren<SpriteRenderer>());
	}

	static void Tap(Camera cam, Transform tile)
	{
		// Finger 0 is down for one frame and then lifted, and two more frames let the tap take
		// effect.
		StandInPlayer.TouchBegin(0, cam.WorldToScreenPoint(tile.position));
		StandInPlayer.Step();
		StandInPlayer.TouchEnd(0);
		StandInPlayer.Run(2);
	}

	[Fact]
	public void TotalRecallCountsRememberedTilesAndAWrongTileEndsTheRound()
	{
		SceneManager sm = InGame(GameId.TotalRecall);
		Camera cam;
		Memory.mainControl game = MemoryScene(out cam);
		StandInPlayer.Step();

		sm.Restart();
		List<SpriteRenderer> shown = Remember(game);
		Assert.Equal(3, shown.Count);
		for (int i = 0; i < shown.Count - 1; i++) Tap(cam, shown[i].transform);
		// The last tile and a wrong one touched in the same frame: the first touch wins the round.
		StandInPlayer.TouchBegin(0, cam.WorldToScreenPoint(shown[shown.Count - 1].transform.position));
		// Finger 1 touches a tile that never lit, in the same frame as finger 0's last correct
		// tile.
		StandInPlayer.TouchBegin(1, cam.WorldToScreenPoint(Tiles().Find(t => !shown.Contains(t)).transform.position));
		StandInPlayer.Step();
		StandInPlayer.TouchEnd(0);
		StandInPlayer.TouchEnd(1);
		StandInPlayer.Run(2);
		Assert.Equal("1", GameObject.Find("ScoreNum").GetComponent<TextMesh>().text);
		Assert.Equal(TicketEvent.Events["TotalRecall-Solve4Event"], ScoreManager.Instance.InGameTickets);

		shown = Remember(game);
		// In the second round one right tile and then a wrong one end the game, with the score
		// still at 1.
		Tap(cam, shown[0].transform);
		Tap(cam, Tiles().Find(t => !shown.Contains(t)).transform);
		StandInPlayer.RunSeconds(2f);
		AssertGameOver("TotalRecall", "TotalRecall-ScoreEvent", 1);
	}
}
