using System;
using System.Linq;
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
	static bool RunToGameOver(int maxFrames)
	{
		return StandInPlayer.RunUntil(() => PanelManager.Instance.type == PANEL.GAMEOVER, maxFrames);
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
		InGame(GameId.BubblingAbyss);
		Transform scene = new GameObject("Game").transform;
		scene.gameObject.SetActive(false);
		Child(scene, "Main Camera", typeof(Camera), typeof(n1969.gameManager), typeof(n1969.scrollManager));
		TextMesh score = Child(scene, "Score Number", typeof(TextMesh)).GetComponent<TextMesh>();
		foreach (string name in new[] { "Backgrounds", "Walls", "Misc", "Obstacles", "BG Terrain", "PickupPool", "BarFill", "BarFillLeft", "BarFillRight" })
			Child(scene, name);
		Child(scene, "FancyExplosion", typeof(ParticleSystem));
		GameObject ship = Child(scene, "PlayerShip", typeof(Rigidbody2D), typeof(SpriteRenderer));
		Child(ship.transform, "Left Bubbles", typeof(ParticleSystem));
		Child(ship.transform, "Right Bubbles", typeof(ParticleSystem));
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
		AssertGameOver("BubblingAbyss", "eid_1969_v1_2", 3);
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
		AssertGameOver("BubblingAbyss", "eid_1969_v1_2", 2);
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
		InGame(GameId.WelveVan);
		Material baseMat = Resources.Load<Material>("Base"), ticketMat = Resources.Load<Material>("Ticket"), hostileMat = Resources.Load<Material>("Hostile");
		Transform prefabs = new GameObject("Prefabs").transform;
		prefabs.gameObject.SetActive(false);
		GameObject ball = Child(prefabs, "Ball", typeof(BoxCollider), typeof(MeshRenderer), typeof(Rigidbody), typeof(sphereSparker));
		ball.layer = LayerMask.NameToLayer("Special");

		Transform scene = new GameObject("Game").transform;
		scene.gameObject.SetActive(false);
		GameObject cam = Child(scene, "Main Camera", typeof(Camera));
		cam.transform.position = new Vector3(0, 0, 246.9f);
		WelveVan.newThrowControl thrower = cam.AddComponent<WelveVan.newThrowControl>();
		thrower.throwSphere = ball;
		cam.AddComponent<WelveVan.newGameControl>();
		Child(scene, "Track");
		Transform stations = Child(scene, "Stations").transform;
		Transform path = Child(Child(stations, "Station_A", typeof(WelveVan.stationA)).transform, "Path", typeof(WelveVan.track)).transform;
		Child(path, "P0");
		Child(path, "P1").transform.localPosition = new Vector3(0, 0, 10);
		foreach (Type t in new[] { typeof(WelveVan.stationB), typeof(WelveVan.stationC), typeof(WelveVan.stationD), typeof(WelveVan.stationE) })
			Child(stations, "Station_" + t.Name.Substring(7).ToUpper(), t).SetActive(false);
		foreach (string name in new[] { "Station Door", "Wall_With_Door" })
		{
			Transform door = Child(scene, name).transform;
			Child(door, "Doorway_Left", typeof(MeshRenderer));
			Child(door, "Doorway_Right", typeof(MeshRenderer));
		}
		Transform pool = Child(scene, "PanelPool").transform;
		for (int i = 0; i < 3; i++)
		{
			GameObject panel = Child(Child(pool, "Panel", typeof(WelveVan.trackMover)).transform, "Tile", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(WelveVan.newBreakable));
			panel.GetComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[28], uv = new Vector2[28], subMeshCount = 2 };
		}
		TextMesh score = Child(scene, "ScoreText", typeof(TextMesh)).GetComponent<TextMesh>();
		WelveVan.materialManager materials = Child(scene, "MaterialManager", typeof(WelveVan.materialManager)).GetComponent<WelveVan.materialManager>();
		materials.baseMat = baseMat;
		materials.gustyPanelMats = new[] { Resources.Load<Material>("Gusty") };
		materials.ticketMats = new[] { ticketMat, baseMat };
		materials.hostileMats = new[] { hostileMat, baseMat };
		Child(scene, "Panels_Guage");
		Child(scene, "Time_Guage", typeof(MeshRenderer));
		Child(scene, "PanelGaugeText", typeof(TextMesh));
		Child(scene, "TimeGaugeText", typeof(TextMesh));
		Animator doors = Child(scene, "EndDoorPanels", typeof(Animator)).GetComponent<Animator>();
		Child(Child(scene, "SparkPool", typeof(sparkPool)).transform, "Spark", typeof(ParticleSystem));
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
		AssertGameOver("WelveVan", "WelveVan-ScoreEvent", 4);
	}
	[Fact]
	public void SimpleStriderStepsOnTapsAndScoresTheDistanceWalkedWhenItFalls()
	{
		InGame(GameId.SimpleStrider);
		Transform prefabs = new GameObject("Prefabs").transform;
		prefabs.gameObject.SetActive(false);
		Transform spider = Child(prefabs, "Spider").transform;
		Transform head = Child(spider, "Head", typeof(Rigidbody2D), typeof(SimpleStrider.striderParticleSpawn)).transform;
		SimpleStrider.striderImageChanger art = spider.gameObject.AddComponent<SimpleStrider.striderImageChanger>();
		art.jumpBlasts = new[] { "JumpParticles", "JumpParticleBlast" }.Select(n => Child(head, n, typeof(ParticleSystem), typeof(Renderer)).GetComponent<ParticleSystem>()).ToArray();
		foreach (string leg in new[] { "RightLegTop", "RightLegBottom", "LeftLegTop", "LeftLegBottom", "LeftShoe", "RightShoe" })
			Child(Child(spider, leg, typeof(Rigidbody2D), typeof(HingeJoint2D), typeof(Collider2D)).transform, "JointSpark", typeof(ParticleSystem));
		Func<int, GameObject[]> pictures = n => Enumerable.Range(0, n).Select(k => Child(spider, "Picture")).ToArray();
		art.characters = pictures(5);
		art.characterBoosters = pictures(5);
		art.goodBoosters = pictures(3);
		art.gooSprites = pictures(5);
		art.characterTints = new GameObject[0];

		Transform scene = new GameObject("Game").transform;
		scene.gameObject.SetActive(false);
		GameObject cam = Child(scene, "Main Camera", typeof(Camera), typeof(SimpleStrider.game));
		Child(cam.transform, "New Text", typeof(TextMesh));
		SimpleStrider.legSwitcher walker = cam.AddComponent<SimpleStrider.legSwitcher>();
		walker.loadSpider = spider.gameObject;
		SimpleStrider.backgroundScroller backgrounds = Child(scene, "Backgrounds", typeof(SimpleStrider.backgroundScroller)).GetComponent<SimpleStrider.backgroundScroller>();
		backgrounds.layers = new Transform[0];
		backgrounds.cloudLayer = Child(backgrounds.transform, "Clouds").transform;
		Child(Child(backgrounds.transform, "RoadLines").transform, "Line");
		Transform sign = Child(scene, "TrackerSign").transform;
		Child(sign, "TrackText", typeof(TextMesh));
		Child(sign, "Distance_Sign_Light");
		Transform asteroids = Child(scene, "Asteroid Pool").transform;
		foreach (string size in new[] { "Small", "Medium", "Large" })
			Child(asteroids, size);
		foreach (string name in new[] { "Star_Streak_Rainbow", "Fireworks", "Distance_Sign" })
			Child(scene, name);
		Child(scene, "Sky", typeof(Animator));
		Child(scene, "EndGameMarker", typeof(Animator));
		Child(scene, "AnimSignText", typeof(TextMesh));
		Child(scene, "JumpSphere", typeof(SpriteRenderer));
		Child(scene, "Bralenix's Modifier", typeof(SimpleStrider.bralenixMod));
		Child(scene, "DeathParticles1", typeof(ParticleSystem));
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
		AssertGameOver("SimpleStrider", "SimpleStrider-ScoreEvent", 4);
	}
}
