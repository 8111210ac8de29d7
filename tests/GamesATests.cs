/*
 * Plays rounds of three mini-games frame by frame through StandInPlayer. Each test builds the
 * named objects a game's controllers look up, starts a round with the shell's Restart, then feeds
 * taps, sent trigger or collision messages and elapsed time. It checks the score text, the ticket
 * count and the game over that AssertGameOver reads from the shell. CraneScene and DropCrate serve
 * all the BeamingBoxes tests; CraneScene restarts through SceneManager.Instance itself, so the
 * tests call it after InGame and go straight to dropping crates. PlayerPrefs carries the tutorial
 * flag and the saved best height from one round or session to the next.
 */
using System;
using System.Linq;
using TALNETRO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Mini-games group A (ThrustVector, GustyGrove, BeamingBoxes): a round played through the game's
/// own controller on the stand-in, from Scene.onRestart to the game over that reaches the shell.
/// </summary>
public class GamesATests : EngineTest
{
	[Fact]
	public void ThrustVectorScoresTimeAliveTurnsOnATapAndEndsOnAWall()
	{
		SceneManager shell = InGame(GameId.ThrustVector);
		GameObject cam = Obj("Main Camera", typeof(Camera), typeof(ZigZag.gameMain));
		GameObject player = Obj("Player", typeof(BoxCollider), typeof(ZigZag.playerMover));
		Child(player, "Explosion Particles");
		GameObject cube = Child(player, "Combination Cube");
		// Each of the three parts gets eleven children named "0" to "10", since i runs from 0
		// while i < 11.
		foreach (string part in new[] { "Sprite", "Particle Trail 1", "Particle Trail 2" })
		{
			GameObject assets = Child(cube, part);
			for (int i = 0; i < 11; i++)
				Child(assets, "" + i);
		}
		Child(player, "LeftThrust", typeof(ParticleSystem));
		Child(player, "RightThrust", typeof(ParticleSystem));
		TextMesh scoreDisp = Obj("ScoreDisp", typeof(TextMesh)).GetComponent<TextMesh>();
		Obj("TPH Tracker", typeof(tphTracker));

		GameObject path = Obj("PathGenerator");
		Child(path, "ActiveLeft");
		Child(path, "ActiveRight");
		// The two start points are mirror images: LeftStart at (-1.5, 1.5) and RightStart at (1.5,
		// -1.5) in the generator's local space.
		Child(path, "LeftStart").transform.localPosition = new Vector3(-1.5f, 1.5f, 0f);
		Child(path, "RightStart").transform.localPosition = new Vector3(1.5f, -1.5f, 0f);
		GameObject segment = Obj("Wall", typeof(MeshRenderer));
		foreach (string part in new[] { "Placement", "Next", "Asteroid", "Lights" })
			Child(segment, part);
		// The Next child sits 2 units above the segment's origin.
		segment.transform.Find("Next").localPosition = Vector3.up * 2f;
		// The segment has no colliders of its own, so no crash comes from physics; the test sends
		// the wall contact itself further down.
		segment.AddComponent<ZigZag.pathSegment>().colliders = new Collider[0];
		GameObject ticketPrefab = Obj("Ticket", typeof(SpriteRenderer), typeof(BoxCollider));
		Child(ticketPrefab, "TicketGlow");
		Child(ticketPrefab, "TicketExplosion", typeof(AutoActiveParticle));
		ticketPrefab.AddComponent<ZigZag.ticket>();
		ZigZag.pathGenerator generator = path.AddComponent<ZigZag.pathGenerator>();
		// One segment serves as every wall and corner prefab on both sides, so whichever kind the
		// generator picks, the same child names are there.
		generator.leftWallPrefabs = generator.rightWallPrefabs = new[] { segment };
		generator.leftInnerCornerPrefabs = generator.rightInnerCornerPrefabs = new[] { segment };
		generator.leftOuterCornerPrefabs = generator.rightOuterCornerPrefabs = new[] { segment };
		generator.ticketPrefab = ticketPrefab;
		generator.corridorPrefabs = new[] { Obj("Corridor", typeof(MeshRenderer)) };

		// One frame passes before Restart, so the round starts on objects that have already run a
		// frame.
		StandInPlayer.Step();
		shell.Restart();
		StandInPlayer.RunSeconds(9f);
		// A point every 1/0.7 s alive: 6 after 9 s.
		Assert.Equal("6", scoreDisp.text);
		Quaternion heading = player.transform.rotation;
		Vector3 before = player.transform.position;
		StandInPlayer.Click(Vector3.zero);
		StandInPlayer.Run(10);
		// With precision 0 both angles are rounded to whole degrees before the compare, so a turn
		// from 89.5 up to just under 90.5 degrees passes.
		Assert.Equal(90f, Quaternion.Angle(heading, player.transform.rotation), 0);
		// More than a unit of travel over the 10 frames shows the ship keeps moving after the
		// turn.
		Assert.True(Vector3.Distance(before, player.transform.position) > 1f);

		// A ticket pays its event; any other trigger is a crash.
		ZigZag.ticket pickup = UnityEngine.Object.FindObjectsOfType<ZigZag.ticket>().Last();
		// Any ticket the generator has placed will do; Last() takes one of them.
		long tickets = ScoreManager.Instance.InGameTickets;
		player.SendMessage("OnTriggerEnter", pickup.GetComponent<Collider>());
		Assert.Equal(tickets + 1, ScoreManager.Instance.InGameTickets);
		int score = int.Parse(scoreDisp.text);
		// A new object with a plain BoxCollider is not a ticket, so its trigger counts as a crash.
		player.SendMessage("OnTriggerEnter", Obj("Wall piece", typeof(BoxCollider)).GetComponent<Collider>());
		StandInPlayer.RunSeconds(1.1f);
		// After 1.1 s the score text still shows the value from the moment of the crash: time
		// alive stops counting there.
		Assert.Equal("" + score, scoreDisp.text);
		AssertGameOver("ThrustVector", "ThrustVector-ScoreEvent", score);
		// Nothing may be logged as an error during the whole round.
		Assert.Empty(StandInPlayer.Errors);
	}

	[Fact]
	public void GustyGroveScoresEachWallBounceAndEndsOnASpike()
	{
		SceneManager shell = InGame(GameId.GustyGrove);
		Obj("TicketParticles", typeof(AutoActiveParticle));
		GameObject cam = Obj("Main Camera", typeof(Camera), typeof(GustyGrove.main));
		// The tag makes Camera.main return this camera.
		cam.tag = "MainCamera";
		GameObject bird = Obj("Bird", typeof(Rigidbody2D));
		// The bird stays inactive while its fields are filled, so its controller's Awake and
		// OnEnable run only on SetActive(true), with every field set.
		bird.SetActive(false);
		GustyGrove.birdController controller = bird.AddComponent<GustyGrove.birdController>();
		// All four sprite arrays share one array of eleven null entries; charMats also has eleven
		// entries.
		controller.jumps = controller.idles = controller.loss = controller.defaultBoosters = new Sprite[11];
		controller.charMats = new Material[11];
		controller.bubbles = Child(bird, "Bubbles", typeof(ParticleSystem), typeof(MeshRenderer)).GetComponent<ParticleSystem>();
		controller.characterSprite = Child(bird, "Character", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		controller.gameBoosterSprite = Child(bird, "Booster", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		controller.lossBoosterSprite = Child(bird, "Loss Booster", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		controller.character = controller.characterSprite.gameObject.AddComponent<Animator>();
		bird.SetActive(true);
		TextMesh points = Obj("Point Display", typeof(TextMesh)).GetComponent<TextMesh>();
		foreach (string side in new[] { "Left", "Right" })
		{
			GameObject stalk = Obj(side + " Stalk");
			// Each side gets Slot 1 to Slot 11, each holding a plain stalk, a thorned stalk and a
			// ball with a collider.
			for (int i = 1; i <= 11; i++)
			{
				GameObject slot = Child(stalk, "Slot " + i);
				Child(slot, "Stalk");
				Child(slot, "Stalk_With_Thorn");
				Child(slot, "Thorn_Ball", typeof(Collider2D));
			}
			Obj("Wind_" + side, typeof(Animator));
			Obj("Gusty_Leaves_" + side, typeof(ParticleSystem));
			Obj(side + " Leaves");
		}
		Obj("Roof");
		Obj("Floor");
		Obj("Ticket");
		Collider2D wall = Obj("Wall", typeof(Collider2D)).GetComponent<Collider2D>();
		// The tags tell a bounce (Wall) from a death (Spike).
		wall.tag = "Wall";
		Collider2D spike = Obj("Thorns", typeof(Collider2D)).GetComponent<Collider2D>();
		spike.tag = "Spike";

		StandInPlayer.Step();
		shell.Restart();
		StandInPlayer.Run(30);
		// Before the first tap the bird only bobs in place.
		Assert.Equal(0f, bird.transform.position.x);
		StandInPlayer.Click(Vector3.zero);
		// The tap sends the bird to the right, toward positive x.
		Assert.True(bird.transform.position.x > 0f);
		// A wall only counts while the bird flies into it: the touch that goes on counts once.
		bird.SendMessage("OnTriggerEnter2D", wall);
		// Stay right after Enter on the same wall must not add a second point.
		bird.SendMessage("OnTriggerStay2D", wall);
		Assert.Equal("1", points.text);
		// Within 60 frames the bird has turned back and crossed x = 0 going left.
		Assert.True(StandInPlayer.RunUntil(() => bird.transform.position.x < 0f, 60));
		bird.SendMessage("OnTriggerEnter2D", wall);
		Assert.Equal("2", points.text);

		bird.SendMessage("OnTriggerEnter2D", spike);
		StandInPlayer.RunSeconds(1.1f);
		// The round ends with the two bounces as its score.
		AssertGameOver("GustyGrove", "GustyGrove-HitWall", 2);

		// The next round rebuilds the stalks: each side counts the thorns and balls it now holds.
		shell.Restart();
		GustyGrove.main game = cam.GetComponent<GustyGrove.main>();
		System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
		// Private arrays read by reflection; index 0 is the left stalk and 1 the right, in the
		// order of sides.
		int[] spikes = (int[])typeof(GustyGrove.main).GetField("activeSpikes", flags).GetValue(game);
		int[] balls = (int[])typeof(GustyGrove.main).GetField("activeFruit", flags).GetValue(game);
		string[] sides = { "Left Stalk", "Right Stalk" };
		for (int side = 0; side < 2; side++)
		{
			// GetComponentsInChildren without includeInactive skips inactive objects, so only the
			// thorns and balls active this round are counted.
			Transform[] held = GameObject.Find(sides[side]).GetComponentsInChildren<Transform>();
			Assert.Equal(held.Count(t => t.name == "Stalk_With_Thorn"), spikes[side]);
			Assert.Equal(held.Count(t => t.name == "Thorn_Ball"), balls[side]);
		}
	}

	/// <summary>
	/// A BeamingBoxes scene; the crate prefab holds two skins before its four effect children.
	/// </summary>
	static CrazyCrane.main CraneScene()
	{
		Obj("Hud Camera", typeof(Camera));
		GameObject cam = Obj("Main Camera", typeof(Camera));
		// The main camera sits 10 units back from the play plane at z = 0.
		cam.transform.position = new Vector3(0f, 0f, -10f);
		CrazyCrane.main game = cam.AddComponent<CrazyCrane.main>();
		GameObject crate = Obj("Crate", typeof(Rigidbody), typeof(BoxCollider));
		Child(crate, "Wood_Crate");
		Child(crate, "Ticket_Crate");
		foreach (string part in new[] { "LandingParticles", "ExplosionParticles", "HoverParticles", "TicketAnimation" })
			Child(crate, part, typeof(ParticleSystem));
		crate.AddComponent<CrazyCrane.crate>();
		// The crate source is parked 500 units below the origin.
		crate.transform.position = Vector3.down * 500f;
		game.cubeSource = crate;
		Obj("End Explosion", typeof(ParticleSystem));
		Obj("Stack Text", typeof(TextMesh));
		Obj("Replay Overlay");
		Obj("BestHighMarker");
		// The Start Cube sits at y = -4, the height the first dropped crate is landed at in the
		// tests.
		Obj("Start Cube").transform.position = Vector3.down * 4f;
		GameObject ship = Obj("Alien Ship");
		Child(ship, "ShipFrame", typeof(SpriteRenderer));
		Child(Child(ship, "Tractor Beam", typeof(SpriteRenderer)), "Particle System", typeof(ParticleSystem), typeof(MeshRenderer));
		Child(ship, "ThrusterMark");
		ship.AddComponent<alien>();
		Obj("Background-Crazy");
		Obj("Accuracy", typeof(Animator));
		Obj("Speed", typeof(Animator));
		Obj("Match", typeof(Animator));
		// One frame, then the round starts; nothing else in the tests calls Restart before the
		// first drop.
		StandInPlayer.Step();
		SceneManager.Instance.Restart();
		return game;
	}

	/// <summary>
	/// Drops the carried crate (its hover effect on) with a tap once it is over the middle, and
	/// lands it at y as the physics would; the crate is returned.
	/// </summary>
	static Transform DropCrate(float y)
	{
		// The carried crate is the one whose HoverParticles are playing.
		Func<CrazyCrane.crate> carried = () => UnityEngine.Object.FindObjectsOfType<CrazyCrane.crate>().FirstOrDefault(c => c.transform.Find("HoverParticles").GetComponent<ParticleSystem>().isPlaying);
		// Waits up to 600 frames for that crate to come within 0.2 units of x = 0.
		Assert.True(StandInPlayer.RunUntil(() => carried() != null && Mathf.Abs(carried().transform.position.x) < 0.2f, 600));
		Transform crate = carried().transform;
		StandInPlayer.Click(Vector3.zero);
		// The landing height is set directly, and z is put back to 0.
		crate.position = new Vector3(crate.position.x, y, 0f);
		// An empty Collision sent as OnCollisionEnter stands for the crate touching down.
		crate.SendMessage("OnCollisionEnter", new Collision());
		return crate;
	}

	[Fact]
	public void BeamingBoxesCountsSettledCratesRewindsOneCollapseAndEndsOnTheNext()
	{
		SceneManager shell = InGame(GameId.BeamingBoxes);
		CrazyCrane.main game = CraneScene();
		TextMesh stack = GameObject.Find("Stack Text").GetComponent<TextMesh>();
		DropCrate(-4f);
		StandInPlayer.RunSeconds(3f);
		// Three seconds later the first crate counts as settled.
		Assert.Equal("1", stack.text);
		DropCrate(-3f);
		StandInPlayer.RunSeconds(3f);
		Assert.Equal("2", stack.text);

		// The first collapse is rewound and the crate is carried again; the second ends the round.
		Transform fallen = DropCrate(-50f);
		StandInPlayer.RunSeconds(5f);
		// The rewind brings the crate back above y = -10.
		Assert.True(fallen.position.y > -10f);
		Assert.False(shell.GameIsAlreadyOver);
		DropCrate(-50f);
		StandInPlayer.RunSeconds(5f);
		// The crate that fell is not counted: the stack stays at 2.
		Assert.Equal("2", stack.text);
		AssertGameOver("BeamingBoxes", "CrazyCrane-StackedBlock", 2);
	}

	[Fact]
	public void PauseStopsTheRoundAndResumeGoesOn()
	{
		SceneManager shell = InGame(GameId.BeamingBoxes);
		CrazyCrane.main game = CraneScene();
		StandInPlayer.RunSeconds(1.5f);
		shell.Pause();
		Assert.True(game.paused);
		Assert.Equal(PANEL.PAUSE, PanelManager.Instance.type);
		// GamePlayTime is in whole seconds here: it stays the same through 2 s of pause.
		int played = GamePlayTracker.Instance.GamePlayTime;
		StandInPlayer.RunSeconds(2f);
		Assert.Equal(played, GamePlayTracker.Instance.GamePlayTime);

		shell.Resume();
		Assert.False(game.paused);
		Assert.True(ForegroundManager.Instance.ingameUI.gameObject.activeSelf);
		StandInPlayer.RunSeconds(2f);
		// After the resume it grows by 2 for the 2 s that follow.
		Assert.Equal(played + 2, GamePlayTracker.Instance.GamePlayTime);
	}

	[Fact]
	public void BeamingBoxesFirstRoundShowsTutorialStep0OverTheMiddleAndItsTapDropsTheCrate()
	{
		// A new player's first round: the game's tutorial is not done.
		SceneManager shell = InGame(GameId.BeamingBoxes);
		// 0 marks this game's tutorial as not done.
		PlayerPrefs.SetInt("BigTimeInGameTutorial" + GameId.BeamingBoxes, 0);
		// Set writes the shell's private _currentscene field.
		Set(shell, "_currentscene", SCENE.GAME);
		Finger(shell.GetComponent<PlatformGameScene>());
		CrazyCrane.main game = CraneScene();

		// The carried crate stops over the middle and the step shows; its tap drops the crate and
		// the round goes on.
		Assert.True(StandInPlayer.RunUntil(shell.IsTutorialReady, 600));
		// The step's display holds the game paused until its tap.
		Assert.True(game.paused);
		DropCrate(-4f);
		Assert.False(game.paused);
		// The drop moves the tutorial on to step 1.
		Assert.Equal(1, shell.tutorialStep);
	}

	[Fact]
	public void BeamingBoxesKeepsTheSavedBestHeightWhenALaterSessionStacksFewer()
	{
		InGame(GameId.BeamingBoxes);
		CraneScene();
		DropCrate(-4f);
		StandInPlayer.RunSeconds(3f);
		DropCrate(-3f);
		StandInPlayer.RunSeconds(3f);
		SceneManager.Instance.Restart();
		// The best is stored as the top crate's y: -3 after crates landed at -4 and -3.
		Assert.Equal(-3f, PlayerPrefs.GetFloat("CrazyCraneHighScoreFloat", 0f));

		// A new session: the scene is loaded again and one crate is stacked before a restart.
		StandInPlayer.UnloadScene();
		CraneScene();
		DropCrate(-4f);
		StandInPlayer.RunSeconds(3f);
		SceneManager.Instance.Restart();
		// A single crate at y = -4 stacks lower than the saved -3, so -3 stays saved.
		Assert.Equal(-3f, PlayerPrefs.GetFloat("CrazyCraneHighScoreFloat", 0f));
	}
}
