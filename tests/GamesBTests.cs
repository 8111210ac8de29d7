using TALNETRO;
using UnityEngine;
using Xunit;

/// <summary>
/// Mini-games DepthDodge, DynamicDash and GalacticGateways, each through its own controller on the
/// objects its scene would hold, with rounds raised and ended through the shell's SceneManager.
/// </summary>
public class GamesBTests : EngineTest
{
	static void Children<T>(Transform parent, int count, string prefix = "") where T : Component
	{
		for (int i = 0; i < count; i++) Add<T>(prefix + i, parent);
	}

	[Fact]
	public void DepthDodgeScoresEachSecondAliveAndEndsWhenARockCrushesTheCraft()
	{
		SceneManager sm = InGame(GameId.DepthDodge);
		Transform player = Obj("Player").transform;
		player.position = new Vector3(0, -4.8f, 0);
		foreach (string n in new[] { "Explosion", "Left Bubbles", "Right Bubbles", "Left Sparks", "Right Sparks" })
			Add<ParticleSystem>(n, player);
		Child(Add<Animator>("TankSprite", player).transform, "Body");
		Child(player, "Hitbox").AddComponent<DepthDodge.colPass>();
		player.gameObject.AddComponent<DepthDodge.playerMover>();
		Add<TextMesh>("ScoreDisplay");
		Children<Transform>(Obj("Sunbeams").transform, 8, "Sunbeam");
		Obj("Backgrounds"); Obj("Walls");
		Add<Bubbles>("Bubble", Obj("BubbleCycle").transform);
		Add<ParticleSystem>("0", Obj("LandParticles").transform);
		Collider2D ticket = Obj("Ticket").AddComponent<Collider2D>();
		ticket.gameObject.AddComponent<SpriteRenderer>();
		Add<AutoActiveParticle>("Burst", ticket.transform);
		Add<tphTracker>("TPH Tracker");
		Collider2D rock = Add<Collider2D>("Rock");
		GameObject cam = Obj("Main Camera");
		cam.AddComponent<Camera>();
		cam.AddComponent<DepthDodge.mainGame>().rockPrefabs = new[] { rock.gameObject, rock.gameObject, rock.gameObject };
		StandInPlayer.Step();

		sm.Restart();
		StandInPlayer.SetKey(KeyCode.D, true);
		StandInPlayer.RunSeconds(0.2f);
		StandInPlayer.SetKey(KeyCode.D, false);
		Assert.True(player.position.x > 0.3f);
		// No ticket is on the board yet, so touching the ticket object earns nothing.
		player.Find("Hitbox").SendMessage("OnTriggerStay2D", ticket);
		StandInPlayer.RunSeconds(1.2f);
		Assert.Equal("1", GameObject.Find("ScoreDisplay").GetComponent<TextMesh>().text);
		Assert.Equal(0, ScoreManager.Instance.InGameTickets);

		// A rock grazing the side pushes the craft a tenth of the offset away and leaves it alive.
		float x = player.position.x;
		rock.transform.position = player.position + new Vector3(0.7f, 0.5f, 0);
		player.Find("Hitbox").SendMessage("OnTriggerStay2D", rock);
		Assert.Equal(x - 0.07f, player.position.x, 3);
		Assert.False(sm.GameIsAlreadyOver);

		// A falling rock straight above the craft resting on the floor crushes it.
		rock.transform.position = player.position + Vector3.up * 0.5f;
		player.Find("Hitbox").SendMessage("OnTriggerStay2D", rock);
		StandInPlayer.RunSeconds(1.1f);
		// A round of 1 point queues no ticket (half the score, floored); the game over takes the game's own score.
		AssertGameOver("DepthDodge", "DepthDodge-ScoreEvent", 1, 0);
	}

	[Fact]
	public void DynamicDashScoresACheckpointPer75UnitsAndEndsOnABarrier()
	{
		SceneManager sm = InGame(GameId.DynamicDash);
		GameObject piece = Obj("Tunnel");
		for (int v = 0; v < 2; v++)
		{
			Transform variant = Child(piece.transform, "Variant" + v).transform;
			Transform nav = Child(variant, "Navigation").transform;
			for (int i = 0; i < 3; i++) Child(nav, "Point " + (i + 1)).transform.localPosition = new Vector3(0, 0, 50 * i);
			Add<MeshRenderer>("Model", variant);
			variant.gameObject.AddComponent<DynamicDash.tunnel>();
		}
		piece.AddComponent<DynamicDash.tunnelSpawn>();
		Add<DynamicDash.railSystem>("Rail Rider").tunnelObject = piece;
		GameObject follow = Obj("Follow Camera");
		follow.AddComponent<Camera>();
		Add<Camera>("ParticleShipCamera", follow.transform);
		follow.AddComponent<DynamicDash.followCam>();
		TextMesh display = Add<TextMesh>("Score Display");
		GameObject ship = Obj("Player");
		Add<MeshRenderer>("Spaceship", ship.transform);
		DynamicDash.player player = ship.AddComponent<DynamicDash.player>();
		DynamicDash.playerCollider coll = ship.AddComponent<DynamicDash.playerCollider>();
		coll.explosionPrefab = Obj("Explosion");
		coll.particles = new[] { Add<ParticleSystem>("Trail0"), Add<ParticleSystem>("Trail1"), Add<ParticleSystem>("Trail2") };
		GameObject pickup = Obj("Ticket");
		Child(pickup.transform, "Model"); Add<AutoActiveParticle>("Particle System", pickup.transform);
		pickup.AddComponent<DynamicDash.ticket>();
		StandInPlayer.Step();

		sm.Restart();
		StandInPlayer.SetKey(KeyCode.A, true);
		StandInPlayer.RunSeconds(0.5f);
		StandInPlayer.SetKey(KeyCode.A, false);
		Assert.True(player.rotationOffset < 0);
		// A ticket counts once however often the ship touches it.
		ship.SendMessage("OnTriggerEnter", pickup.AddComponent<Collider>());
		ship.SendMessage("OnTriggerEnter", pickup.GetComponent<Collider>());
		Assert.Equal(1, ScoreManager.Instance.InGameTickets);
		// 30 units a second plus 1/3.5 per second: 5.5 s covers about 169 units, two checkpoints.
		StandInPlayer.RunSeconds(5f);
		Assert.Equal("2", display.text);

		ship.SendMessage("OnTriggerEnter", Add<Collider>("Barrier"));
		StandInPlayer.RunSeconds(1.6f);
		AssertGameOver("DynamicDash", "DynamicDash-Checkpoint", 2);
	}

	static void ShipParts(Transform ship, bool withEffects)
	{
		Children<Transform>(Child(ship, "Sprite").transform, 11);
		if (!withEffects) return;
		Children<ParticleSystem>(Child(ship, "Particle Trail").transform, 11);
		Children<ParticleSystem>(Child(ship, "Explosion Particles").transform, 5);
	}

	[Fact]
	public void GalacticGatewaysScoresEachObstaclePassedAndEndsOnAnAsteroid()
	{
		SceneManager sm = InGame(GameId.GalacticGateways);
		GameObject cam = Obj("Main Camera");
		cam.AddComponent<Camera>();
		GalacticGateways.gameMain game = cam.AddComponent<GalacticGateways.gameMain>();
		GameObject player = Obj("Player");
		GalacticGateways.movementController mover = player.AddComponent<GalacticGateways.movementController>();
		Add<TextMesh>("Score Display");
		Add<ParticleSystem>("GateSmashLeft"); Add<ParticleSystem>("GateSmashRight");
		Add<ParticleSystem>("TicketExplosion1").gameObject.AddComponent<AutoActiveParticle>();
		Add<ParticleSystem>("TicketExplosion2").gameObject.AddComponent<AutoActiveParticle>();
		Add<ParticleSystem>("Left Side Sparks", player.transform); Add<ParticleSystem>("Right Side Sparks", player.transform);
		Children<ParticleSystem>(Child(Child(player.transform, "Combo Beam").transform, "Particles").transform, 4);
		Transform left = Child(player.transform, "Left Ship").transform, right = Child(player.transform, "Right Ship").transform;
		Transform combo = Child(player.transform, "Combination Cube").transform;
		ShipParts(left, true); ShipParts(right, true); ShipParts(combo, false);
		GalacticGateways.playerCube leftCube = left.gameObject.AddComponent<GalacticGateways.playerCube>();
		right.gameObject.AddComponent<GalacticGateways.playerCube>();
		combo.gameObject.AddComponent<GalacticGateways.playerCube>();
		foreach (string n in new[] { "Starfield 1", "Starfield 2", "Streaks", "Nebulas", "Walls" }) Obj(n);
		Transform obstacles = Obj("Obstacles").transform;
		for (int i = 0; i < 5; i++)
		{
			Transform row = Child(obstacles, "Row" + i).transform;
			for (int c = 0; c < 3; c++) Children<Transform>(Child(Child(row, "Layout" + c).transform, "Lights").transform, 5);
			row.gameObject.AddComponent<GalacticGateways.obstacle>();
		}
		Transform gate = Obj("Gate").transform;
		Add<ParticleSystem>("GateParticles", gate); Child(gate, "Gate_Beam");
		Add<GalacticGateways.sideScroller>("Scroll Control");
		StandInPlayer.Step();

		sm.Restart();
		// A touch on the left half splits the ships: the left one heads for the left wall.
		StandInPlayer.TouchBegin(0, new Vector2(100, 500));
		StandInPlayer.RunSeconds(0.5f);
		StandInPlayer.TouchEnd(0);
		Assert.True(left.localPosition.x < -1f);
		// Obstacles stand 10.5 apart from y 0 and count 5 below the camera, which climbs 9 a
		// second: after 2 s (18 units) two are passed.
		StandInPlayer.RunSeconds(1.5f);
		Assert.Equal("2", GameObject.Find("Score Display").GetComponent<TextMesh>().text);

		Collider pickup = Add<Collider>("Ticket");
		left.SendMessage("OnTriggerEnter", pickup);
		Assert.Equal(1, ScoreManager.Instance.InGameTickets);
		Assert.False(pickup.gameObject.activeSelf);

		left.SendMessage("OnTriggerEnter", Add<Collider>("Asteroid_Middle_Large"));
		Assert.Equal(0, game.speed);
		// A ticket touched after the crash is not counted.
		left.SendMessage("OnTriggerEnter", Add<Collider>("Ticket"));
		Assert.Equal(1, ScoreManager.Instance.InGameTickets);
		StandInPlayer.RunSeconds(1.1f);
		AssertGameOver("GalacticGateways", "GalacticGateways-ScoreEvent", 2);
		Assert.True(mover.leftAlive == false && mover.rightAlive == false);

		// The next round's ship collects again.
		sm.Restart();
		StandInPlayer.RunSeconds(0.5f);
		long tickets = ScoreManager.Instance.InGameTickets;
		left.SendMessage("OnTriggerEnter", Add<Collider>("Ticket"));
		Assert.Equal(tickets + 1, ScoreManager.Instance.InGameTickets);
	}
}
