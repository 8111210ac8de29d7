using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TALNETRO;
using UnityEngine;
using Xunit;

/// <summary>
/// Mini-games group D (SimpleStrider, WelveVan, BubblingAbyss), each through its own controller in the
/// multi-game shell. The game scene is built the way the scene file would hold it: every object that a
/// Start finds by name, under one root that is activated at once (as a scene load does).
/// </summary>
public class GamesDTests : EngineTest
{
	/// <summary>
	/// The shell as a loaded game finds it: SceneManager with the game's GameInfo and its game scene.
	/// Its boot (Start: intro scene, login) is not run; the game-over screen's UI is not built, so
	/// CallGameOver (the leaderboard on that screen) fails after the panel is open.
	/// </summary>
	static void JoinShell(GameId id)
	{
		SceneManager shell = SceneManager.Instance;
		shell.enabled = false;
		GameInfo info = (GameInfo)RuntimeHelpers.GetUninitializedObject(typeof(GameInfo));
		info.Id = id;
		GameObject host = new GameObject("GameScene");
		host.SetActive(false);
		const BindingFlags priv = BindingFlags.Instance | BindingFlags.NonPublic;
		typeof(SceneManager).GetField("_currentGameInfo", priv).SetValue(shell, info);
		typeof(SceneManager).GetField("_scene", priv).SetValue(shell, host.AddComponent<PlatformGameScene>());
		PlayerPrefs.SetInt("BigTimeInGameTutorial" + id, 1);
		ScoreManager.Instance.ResetQueueCredit();
	}

	static GameObject Add(Transform parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static bool RunToGameOver(int maxFrames)
	{
		bool over = StandInPlayer.RunUntil(() => PanelManager.Instance.type == PANEL.GAMEOVER, maxFrames);
		Assert.All(StandInPlayer.Errors, e => Assert.Contains("CallGameOver", e.StackTrace));
		StandInPlayer.Errors.Clear();
		return over;
	}

	/// <summary>The game-over screen's Restart: drop the round's queue, close the panel, restart.</summary>
	static void ClickRestart()
	{
		ScoreManager.Instance.ResetQueueCredit();
		PanelManager.Instance.CloseCurrentPanel(SceneManager.Instance.Restart);
		StandInPlayer.Step();
	}

	[Fact]
	public void BubblingAbyssScoresEveryTenUnitsOfDescentAndEndsOnFuelOrCrash()
	{
		JoinShell(GameId.BubblingAbyss);
		Transform scene = new GameObject("Game").transform;
		scene.gameObject.SetActive(false);
		Add(scene, "Main Camera", typeof(Camera), typeof(n1969.gameManager), typeof(n1969.scrollManager));
		TextMesh score = Add(scene, "Score Number", typeof(TextMesh)).GetComponent<TextMesh>();
		foreach (string name in new[] { "Backgrounds", "Walls", "Misc", "Obstacles", "BG Terrain", "PickupPool", "BarFill", "BarFillLeft", "BarFillRight" })
			Add(scene, name);
		Add(scene, "FancyExplosion", typeof(ParticleSystem));
		GameObject ship = Add(scene, "PlayerShip", typeof(Rigidbody2D), typeof(SpriteRenderer));
		Add(ship.transform, "Left Bubbles", typeof(ParticleSystem));
		Add(ship.transform, "Right Bubbles", typeof(ParticleSystem));
		ship.AddComponent<n1969.shipController>();
		scene.gameObject.SetActive(true);
		StandInPlayer.Step();
		Vector3 start = ship.transform.position;

		// Round 1: the dive that gravity makes (26 units: points at 5, 15 and 25), then both thrusters
		// held until the 200 fuel is burnt (0.1 a physics step).
		SceneManager.Instance.Restart();
		ship.transform.position = start + Vector3.down * 26f;
		StandInPlayer.Run(4);
		Assert.Equal("3", score.text);
		StandInPlayer.TouchBegin(0, new Vector2(100, 500));
		StandInPlayer.TouchBegin(1, new Vector2(1000, 500));
		Assert.False(RunToGameOver(1990));
		Assert.True(RunToGameOver(60));
		Assert.Equal(3, ScoreManager.Instance.GetQueuedScore("BubblingAbyss", "eid_1969_v1_2"));
		StandInPlayer.TouchEnd(0);
		StandInPlayer.TouchEnd(1);

		// Round 2 from the game-over screen: the ship is back on top with full fuel; a wall hit ends it.
		ClickRestart();
		Assert.Equal(start, ship.transform.position);
		Assert.True(ship.activeSelf);
		ship.transform.position = start + Vector3.down * 16f;
		StandInPlayer.Run(3);
		Assert.Equal("2", score.text);
		ship.SendMessage("OnCollisionEnter2D", new Collision2D());
		Assert.True(RunToGameOver(31));
		Assert.Equal(2, ScoreManager.Instance.GetQueuedScore("BubblingAbyss", "eid_1969_v1_2"));
	}
	/// <summary>A tap throws a ball; the ball flies to the tile (as physics would) and both get the hit.</summary>
	static void Smash(GameObject tile)
	{
		StandInPlayer.TouchBegin(0, new Vector2(540, 960));
		StandInPlayer.Step();
		StandInPlayer.TouchEnd(0);
		Collider ball = UnityEngine.Object.FindObjectsOfType<sphereSparker>().Select(b => b.GetComponent<Collider>()).Single(c => !c.enabled);
		ball.transform.position = tile.transform.position;
		StandInPlayer.Step();
		Assert.True(ball.enabled);
		ContactPoint[] hit = { new ContactPoint { point = tile.transform.position, normal = Vector3.back } };
		tile.SendMessage("OnCollisionEnter", new Collision { collider = ball, contacts = hit, relativeVelocity = Vector3.back * 20f });
		ball.SendMessage("OnCollisionEnter", new Collision { collider = tile.GetComponent<Collider>(), contacts = hit, relativeVelocity = Vector3.back * 20f });
	}

	[Fact]
	public void WelveVanScoresABrokenPanelAndEndsWhenTheQuotaIsMissed()
	{
		JoinShell(GameId.WelveVan);
		Material baseMat = Resources.Load<Material>("Base"), ticketMat = Resources.Load<Material>("Ticket"), hostileMat = Resources.Load<Material>("Hostile");
		Transform prefabs = new GameObject("Prefabs").transform;
		prefabs.gameObject.SetActive(false);
		GameObject ball = Add(prefabs, "Ball", typeof(BoxCollider), typeof(MeshRenderer), typeof(Rigidbody), typeof(sphereSparker));
		ball.layer = LayerMask.NameToLayer("Special");

		Transform scene = new GameObject("Game").transform;
		scene.gameObject.SetActive(false);
		GameObject cam = Add(scene, "Main Camera", typeof(Camera));
		cam.transform.position = new Vector3(0, 0, 246.9f);
		WelveVan.newThrowControl thrower = cam.AddComponent<WelveVan.newThrowControl>();
		thrower.throwSphere = ball;
		cam.AddComponent<WelveVan.newGameControl>();
		Add(scene, "Track");
		Transform stations = Add(scene, "Stations").transform;
		Transform path = Add(Add(stations, "Station_A", typeof(WelveVan.stationA)).transform, "Path", typeof(WelveVan.track)).transform;
		Add(path, "P0");
		Add(path, "P1").transform.localPosition = new Vector3(0, 0, 10);
		foreach (Type t in new[] { typeof(WelveVan.stationB), typeof(WelveVan.stationC), typeof(WelveVan.stationD), typeof(WelveVan.stationE) })
			Add(stations, "Station_" + t.Name.Substring(7).ToUpper(), t).SetActive(false);
		foreach (string name in new[] { "Station Door", "Wall_With_Door" })
		{
			Transform door = Add(scene, name).transform;
			Add(door, "Doorway_Left", typeof(MeshRenderer));
			Add(door, "Doorway_Right", typeof(MeshRenderer));
		}
		Transform pool = Add(scene, "PanelPool").transform;
		for (int i = 0; i < 3; i++)
		{
			GameObject panel = Add(Add(pool, "Panel", typeof(WelveVan.trackMover)).transform, "Tile", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(WelveVan.newBreakable));
			panel.GetComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[28], uv = new Vector2[28], subMeshCount = 2 };
		}
		TextMesh score = Add(scene, "ScoreText", typeof(TextMesh)).GetComponent<TextMesh>();
		WelveVan.materialManager materials = Add(scene, "MaterialManager", typeof(WelveVan.materialManager)).GetComponent<WelveVan.materialManager>();
		materials.baseMat = baseMat;
		materials.gustyPanelMats = new[] { Resources.Load<Material>("Gusty") };
		materials.ticketMats = new[] { ticketMat, baseMat };
		materials.hostileMats = new[] { hostileMat, baseMat };
		Add(scene, "Panels_Guage");
		Add(scene, "Time_Guage", typeof(MeshRenderer));
		Add(scene, "PanelGaugeText", typeof(TextMesh));
		Add(scene, "TimeGaugeText", typeof(TextMesh));
		Animator doors = Add(scene, "EndDoorPanels", typeof(Animator)).GetComponent<Animator>();
		Add(Add(scene, "SparkPool", typeof(sparkPool)).transform, "Spark", typeof(ParticleSystem));
		scene.gameObject.SetActive(true);
		StandInPlayer.Step();

		// The camera rides to the first station once the doors stand open (as the door controller leaves them).
		SceneManager.Instance.Restart();
		doors.Play("Open_Idle");
		Assert.True(StandInPlayer.RunUntil(() => thrower.canThrow, 400));

		// Every panel that comes is hit: a normal one scores 1, a ticket one queues the ticket event, and
		// a hostile one ends the section at once, here short of the 5 panels required.
		int expected = 0;
		Material kind;
		do
		{
			WelveVan.newBreakable tile = null;
			Assert.True(StandInPlayer.RunUntil(() => (tile = pool.GetComponentInChildren<WelveVan.newBreakable>()) != null, 40));
			kind = tile.GetComponent<MeshRenderer>().sharedMaterial;
			Smash(tile.gameObject);
			if (kind == baseMat)
				expected++;
			Assert.Equal(expected.ToString(), score.text);
		}
		while (kind != hostileMat);
		Assert.Equal(4, expected);
		Assert.Equal(3, ScoreManager.Instance.GetQueuedScore("WelveVan", "WelveVan-TicketEvent"));

		// The quota is missed: the doors close, and once closed the round ends.
		Assert.True(StandInPlayer.RunUntil(() => doors.GetCurrentAnimatorStateInfo(0).IsName("Closing"), 200));
		doors.Play("Closed_Idle");
		Assert.True(RunToGameOver(20));
		Assert.Equal(4, ScoreManager.Instance.GetQueuedScore("WelveVan", "WelveVan-ScoreEvent"));
	}
	[Fact]
	public void SimpleStriderStepsOnTapsAndScoresTheDistanceWalkedWhenItFalls()
	{
		JoinShell(GameId.SimpleStrider);
		Transform prefabs = new GameObject("Prefabs").transform;
		prefabs.gameObject.SetActive(false);
		Transform spider = Add(prefabs, "Spider").transform;
		Transform head = Add(spider, "Head", typeof(Rigidbody2D), typeof(SimpleStrider.striderParticleSpawn)).transform;
		SimpleStrider.striderImageChanger art = spider.gameObject.AddComponent<SimpleStrider.striderImageChanger>();
		art.jumpBlasts = new[] { "JumpParticles", "JumpParticleBlast" }.Select(n => Add(head, n, typeof(ParticleSystem), typeof(Renderer)).GetComponent<ParticleSystem>()).ToArray();
		foreach (string leg in new[] { "RightLegTop", "RightLegBottom", "LeftLegTop", "LeftLegBottom", "LeftShoe", "RightShoe" })
			Add(Add(spider, leg, typeof(Rigidbody2D), typeof(HingeJoint2D), typeof(Collider2D)).transform, "JointSpark", typeof(ParticleSystem));
		Func<int, GameObject[]> pictures = n => Enumerable.Range(0, n).Select(k => Add(spider, "Picture")).ToArray();
		art.characters = pictures(5);
		art.characterBoosters = pictures(5);
		art.goodBoosters = pictures(3);
		art.gooSprites = pictures(5);
		art.characterTints = new GameObject[0];

		Transform scene = new GameObject("Game").transform;
		scene.gameObject.SetActive(false);
		GameObject cam = Add(scene, "Main Camera", typeof(Camera), typeof(SimpleStrider.game));
		Add(cam.transform, "New Text", typeof(TextMesh));
		SimpleStrider.legSwitcher walker = cam.AddComponent<SimpleStrider.legSwitcher>();
		walker.loadSpider = spider.gameObject;
		SimpleStrider.backgroundScroller backgrounds = Add(scene, "Backgrounds", typeof(SimpleStrider.backgroundScroller)).GetComponent<SimpleStrider.backgroundScroller>();
		backgrounds.layers = new Transform[0];
		backgrounds.cloudLayer = Add(backgrounds.transform, "Clouds").transform;
		Add(Add(backgrounds.transform, "RoadLines").transform, "Line");
		Transform sign = Add(scene, "TrackerSign").transform;
		Add(sign, "TrackText", typeof(TextMesh));
		Add(sign, "Distance_Sign_Light");
		Transform asteroids = Add(scene, "Asteroid Pool").transform;
		foreach (string size in new[] { "Small", "Medium", "Large" })
			Add(asteroids, size);
		foreach (string name in new[] { "Star_Streak_Rainbow", "Fireworks", "Distance_Sign" })
			Add(scene, name);
		Add(scene, "Sky", typeof(Animator));
		Add(scene, "EndGameMarker", typeof(Animator));
		Add(scene, "AnimSignText", typeof(TextMesh));
		Add(scene, "JumpSphere", typeof(SpriteRenderer));
		Add(scene, "Bralenix's Modifier", typeof(SimpleStrider.bralenixMod));
		Add(scene, "DeathParticles1", typeof(ParticleSystem));
		scene.gameObject.SetActive(true);
		StandInPlayer.Step();

		// Round: each tap steps the other leg (the planted shoe is made heavy: mass 1, the swinging one 0.1).
		SceneManager.Instance.Restart();
		StandInPlayer.Step();
		Rigidbody2D leftShoe = GameObject.Find("Spider(Clone)/LeftShoe").GetComponent<Rigidbody2D>();
		StandInPlayer.Click(new Vector3(540, 960, 0));
		Assert.Equal(1f, leftShoe.mass);
		StandInPlayer.Click(new Vector3(540, 960, 0));
		Assert.Equal(0.1f, leftShoe.mass);

		// The walk and the fall are physics: the head is put where they take it (x 30, then down on the
		// ground), and it lands. The camera has followed it; the score is the distance over goalAmt 7.
		Transform walkingHead = GameObject.Find("Spider(Clone)/Head").transform;
		walkingHead.position = new Vector3(30f, 6f, 0f);
		StandInPlayer.Run(30);
		walkingHead.position = new Vector3(30f, 1f, 0f);
		StandInPlayer.Run(40);
		Assert.True(walker.stop);
		walkingHead.SendMessage("OnCollisionEnter2D", new Collision2D());
		Assert.True(RunToGameOver(400));
		Assert.Equal(4, ScoreManager.Instance.GetQueuedScore("SimpleStrider", "SimpleStrider-ScoreEvent"));
	}
}
