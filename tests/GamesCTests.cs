/*
 * Builds, for each of three games, the named objects and paths its controllers look up, then plays
 * a round frame by frame. Make, Find and Add build those scenes; each game's scene method returns
 * the object its test drives. The shell's Restart starts each round. Held buttons and keys, swipes
 * and sent trigger messages stand in for play, and the tests check the score text, the ticket
 * count and the game over that AssertGameOver reads from the shell. The last test compares how far
 * a pursuer falls at two frame steps.
 */
using TALNETRO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// OuterOrbit, TerraRova and RoverRanger, each through its own controller, with the objects its scene
/// holds and the shell's SceneManager for the round's end.
/// </summary>
public class GamesCTests : EngineTest
{
	/// <summary>A scene object by path under parent ("A/B" is B under A; parts that exist are reused), with empty children by path.</summary>
	static GameObject Make(string path, Transform parent, params string[] children)
	{
		// Walks the path one part at a time: an existing child of that name is reused, otherwise a
		// new object is made. For example, Make("Spaceship/Particle System 2", player) reuses
		// Spaceship if it already exists and adds only the second part.
		Transform at = parent;
		foreach (string part in path.Split('/'))
		{
			// With no parent there is nothing to search, so a root-level part is always a new
			// object, even if the scene already holds one of that name.
			Transform next = at != null ? at.Find(part) : null;
			if (next == null)
			{
				next = new GameObject(part).transform;
				if (at != null)
				{
					// worldPositionStays false keeps the new child at local zero under its parent.
					next.SetParent(at, false);
				}
			}
			at = next;
		}
		foreach (string child in children)
		{
			// Child paths are resolved from the object just made, so "Buoy1/Beam_Wall_Red" lands
			// under that object's Buoy1.
			Make(child, at);
		}
		return at.gameObject;
	}

	static GameObject Find(GameObject root, string path)
	{
		// When the path is missing, Transform.Find returns null and reading gameObject on it
		// throws, so a wrong name fails at once.
		return root.transform.Find(path).gameObject;
	}

	static T Add<T>(GameObject root, string path) where T : Component
	{
		return Find(root, path).AddComponent<T>();
	}

	// ---- OuterOrbit (OneMoreLine) ----

	/// <summary>OuterOrbit's scene, the camera looking down on the play plane; returns the Player.</summary>
	static GameObject OuterOrbitScene()
	{
		Make("TPH Tracker", null).AddComponent<tphTracker>();
		GameObject cam = Make("Main Camera", null);
		cam.tag = "MainCamera";
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		// An orthographic size of 20 shows 40 units of height; the camera sits at y = 10, 10 units
		// back.
		camera.orthographicSize = 20f;
		cam.transform.position = new Vector3(0f, 10f, -10f);
		cam.AddComponent<OneMoreLine.gameMain>();

		string[] particles = { "Spaceship/Particle System 1", "Spaceship/Particle System 2", "Spaceship/Particle System 3", "Spaceship Explode 1", "Spaceship Explode 2" };
		GameObject player = Make("Player", null, "Ship_Glow_Tethered", "Ship_Glow", "Energy_Tether", "Path_Circumfrence");
		foreach (string part in particles)
		{
			// The first Spaceship path creates Spaceship and later ones reuse it, giving it three
			// particle children; the two Explode systems hang straight off the Player.
			Make(part, player.transform).AddComponent<ParticleSystem>().gameObject.AddComponent<MeshRenderer>();
		}
		// Spaceship only exists after the loop above, which is why its renderer is added here.
		Add<MeshRenderer>(player, "Spaceship");
		player.AddComponent<LineRenderer>();
		player.AddComponent<OneMoreLine.playerMover>();

		GameObject ticket = Make("Ticket", null, "TicketExplosion", "TicketGlow");
		// The ticket prefab stays inactive.
		ticket.SetActive(false);
		Add<AutoActiveParticle>(ticket, "TicketExplosion");
		ticket.AddComponent<SpriteRenderer>();
		ticket.AddComponent<BoxCollider>();
		ticket.AddComponent<OneMoreLine.oneMoreTicket>();
		GameObject pool = Make("TetherPool", null);
		// Eight tethers, each with a Particles child, make up the pool handed to the
		// tetherManager.
		GameObject[] tethers = new GameObject[8];
		for (int i = 0; i < tethers.Length; i++)
		{
			tethers[i] = Make("Tether" + i, pool.transform, "Particles");
			Add<ParticleSystem>(tethers[i], "Particles");
			tethers[i].AddComponent<HideIfOffCam>();
			tethers[i].AddComponent<BoxCollider>();
		}
		OneMoreLine.tetherManager tetherMan = pool.AddComponent<OneMoreLine.tetherManager>();
		tetherMan.tetherTypes = tethers;
		tetherMan.sharedMaterials = new Material[0];
		tetherMan.ticketPrefab = ticket;

		Make("Background", null, "Bg1", "Bg2");
		// Two buoys, each with a red and a safe beam wall.
		GameObject buoys = Make("Buoys", null, "Buoy1/Beam_Wall_Red", "Buoy1/Beam_Wall_Safe", "Buoy2/Beam_Wall_Red", "Buoy2/Beam_Wall_Safe");
		Add<OneMoreLine.buoy>(buoys, "Buoy1");
		Add<OneMoreLine.buoy>(buoys, "Buoy2");
		Make("ScoreDisplay", null).AddComponent<TextMesh>();
		Make("Trail", null).AddComponent<OneMoreLine.lineManager>();
		return player;
	}

	[Fact]
	public void OuterOrbitScoresHeightAndEndsAtTheEdge()
	{
		SceneManager shell = InGame(GameId.OuterOrbit);
		GameObject player = OuterOrbitScene();
		OneMoreLine.playerMover mover = player.GetComponent<OneMoreLine.playerMover>();
		StandInPlayer.Step();
		shell.Restart();
		StandInPlayer.RunSeconds(5f);
		// +1 per 20 units of height past 140.
		TextMesh score = GameObject.Find("ScoreDisplay").GetComponent<TextMesh>();
		// The score is floor((y - 140) / 20): at y = 200 that is floor(60 / 20) = 3, and at y =
		// 150 it is 0.
		Assert.Equal("" + Mathf.FloorToInt((player.transform.position.y - 140f) / 20f), score.text);

		// Holding tethers the ship to the nearest buoy; letting go flings it off the side.
		StandInPlayer.SetMouseButton(0, true);
		// One frame with the button held is enough for the tether to take.
		StandInPlayer.Step();
		Assert.True(mover.IsTethered());
		StandInPlayer.Run(30);
		StandInPlayer.SetMouseButton(0, false);
		// After release, up to 600 frames are allowed for the ship to leave the field.
		Assert.True(StandInPlayer.RunUntil(() => shell.GameIsAlreadyOver, 600));
		Assert.False(mover.IsTethered());
		// Leaving the field means more than 14.5 units to either side of x = 0.
		Assert.True(Mathf.Abs(player.transform.position.x) > 14.5f);
		long final = long.Parse(score.text);
		Assert.True(final > 3);
		StandInPlayer.RunSeconds(1.1f);
		AssertGameOver("OuterOrbit", "OuterOrbit-ScoreEvent", final);
	}

	[Fact]
	public void OuterOrbitTicketPaysOnceAndAnyOtherContactEndsTheRound()
	{
		SceneManager shell = InGame(GameId.OuterOrbit);
		GameObject player = OuterOrbitScene();
		StandInPlayer.Step();
		shell.Restart();
		// A frame after Restart, the ticket is placed and active.
		StandInPlayer.Step();
		OneMoreLine.oneMoreTicket ticket = Object.FindObjectOfType<OneMoreLine.oneMoreTicket>();
		Assert.True(ticket.isActive);
		long before = ScoreManager.Instance.InGameTickets;
		player.SendMessage("OnTriggerEnter", ticket.GetComponent<Collider>());
		// The ticket is sent twice; the total rises by 5 only once, so the second contact pays
		// nothing.
		player.SendMessage("OnTriggerEnter", ticket.GetComponent<Collider>());
		Assert.Equal(before + 5, ScoreManager.Instance.InGameTickets);
		Assert.False(shell.GameIsAlreadyOver);

		// A tether collider is not a ticket, so this contact ends the round.
		player.SendMessage("OnTriggerEnter", GameObject.Find("TetherPool").GetComponentInChildren<Collider>());
		StandInPlayer.Step();
		Assert.True(shell.GameIsAlreadyOver);
		StandInPlayer.RunSeconds(1.1f);
		// No height was gained, so the final score is 0.
		AssertGameOver("OuterOrbit", "OuterOrbit-ScoreEvent", 0);
	}

	// ---- TerraRova (Radical) ----

	/// <summary>A track segment: five walls of three pieces and two side walls.</summary>
	static void RadicalSegment(string name, Transform parent)
	{
		// L and R go under one VertWalls object; HorWalls gets W0 to W4, each with Edge, Mid and
		// Outer pieces.
		GameObject seg = Make(name, parent, "VertWalls/L", "VertWalls/R", "HorWalls");
		for (int i = 0; i < 5; i++)
		{
			Make("W" + i, seg.transform.Find("HorWalls"), "Edge", "Mid", "Outer");
		}
		seg.AddComponent<Radical.segment>();
	}

	/// <summary>TerraRova's scene: a top-down camera and the rover facing up the track; returns the rover.</summary>
	static GameObject TerraRovaScene()
	{
		Make("TPH Tracker", null).AddComponent<tphTracker>();
		Make("ScoreDisp", null).AddComponent<TextMesh>();
		GameObject cam = Make("Main Camera", null);
		// Rotated 90 degrees about x, the camera looks straight down on the track.
		cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		cam.AddComponent<Camera>().orthographic = true;
		cam.AddComponent<Radical.radicalGame>();
		Make("Rover_Cockpit", null).AddComponent<MeshRenderer>().materials = new Material[2];
		Make("Booster_Default", null).AddComponent<MeshRenderer>();
		Make("Booster_Stage1", null);
		Make("Booster_Stage2", null);
		Make("Booster_Stage3", null);
		GameObject rover = Make("RangeRover", null, "Explosion1", "Explosion2", "Model/Rock Particles", "Model/Snow Particles", "Model/Leaves Particles");
		// The rover is turned 180 degrees about y.
		rover.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		Add<ParticleSystem>(rover, "Explosion1");
		Add<ParticleSystem>(rover, "Explosion2");
		rover.AddComponent<Radical.radicalMover>();

		// Three grounds of six segments each, plus one transition object for every ordered pair of
		// different grounds: 3 × 2 = 6, such as "Rock To Grass".
		foreach (string ground in new[] { "Rock", "Grass", "Snow" })
		{
			GameObject row = Make(ground, null);
			for (int i = 0; i < 6; i++)
			{
				RadicalSegment(ground + i, row.transform);
			}
			foreach (string to in new[] { "Rock", "Grass", "Snow" })
			{
				if (to != ground)
				{
					Make(ground + " To " + to, null);
				}
			}
		}
		// Three tickets, T0 to T2, each with its own TicketParticles child.
		GameObject tickets = Make("TicketPool", null, "T0/TicketParticles", "T1/TicketParticles", "T2/TicketParticles");
		foreach (Transform t in new[] { tickets.transform.GetChild(0), tickets.transform.GetChild(1), tickets.transform.GetChild(2) })
		{
			t.Find("TicketParticles").gameObject.AddComponent<AutoActiveParticle>();
			t.gameObject.AddComponent<SpriteRenderer>();
			t.gameObject.AddComponent<BoxCollider>();
			t.gameObject.AddComponent<Radical.radicalTicket>();
		}
		Make("Side_Arrow_Left", null);
		Make("Side_Arrow_Right", null);
		Make("SegmentManager", null).AddComponent<Radical.segmentManager>();
		return rover;
	}

	[Fact]
	public void TerraRovaCountsClearedSegmentsAndEndsOnAWall()
	{
		SceneManager shell = InGame(GameId.TerraRova);
		GameObject rover = TerraRovaScene();
		StandInPlayer.Step();
		shell.Restart();
		TextMesh score = GameObject.Find("ScoreDisp").GetComponent<TextMesh>();
		// Up to 1200 frames are allowed for the score to reach 3.
		Assert.True(StandInPlayer.RunUntil(() => score.text == "3", 1200));

		// Holding left (key or the left half) steers; the lanes wrap round at the edges.
		StandInPlayer.SetKey(KeyCode.A, true);
		StandInPlayer.RunSeconds(0.5f);
		// Half a second of A moves the rover more than 2 units left.
		Assert.True(rover.transform.position.x < -2f);
		StandInPlayer.RunSeconds(0.5f);
		StandInPlayer.SetKey(KeyCode.A, false);
		// Another half second of A brings it back to between 0 and 3.
		Assert.InRange(rover.transform.position.x, 0f, 3f);

		// A ticket pays and the run goes on; a wall ends it.
		long before = ScoreManager.Instance.InGameTickets;
		rover.SendMessage("OnTriggerEnter", GameObject.Find("TicketPool").GetComponentInChildren<Collider>());
		Assert.Equal(before + 1, ScoreManager.Instance.InGameTickets);
		Assert.False(shell.GameIsAlreadyOver);
		GameObject wall = Make("Wall", null);
		// A new object with a plain BoxCollider, not a ticket, counts as a wall.
		wall.AddComponent<BoxCollider>();
		rover.SendMessage("OnTriggerEnter", wall.GetComponent<Collider>());
		long final = long.Parse(score.text);
		Assert.True(final >= 3);
		StandInPlayer.RunSeconds(1.1f);
		// 1.1 s after the crash the score is unchanged.
		Assert.Equal("" + final, score.text);
		AssertGameOver("TerraRova", "TerraRova-ScoreEvent", final);
	}

	// ---- RoverRanger ----

	/// <summary>One slice of the drum: trains, blockers and ramps per lane, and four ticket slots per lane.</summary>
	static void RoverSegment(string name, Transform parent)
	{
		GameObject seg = Make(name, parent);
		for (int lane = 1; lane <= 3; lane++)
		{
			// Each lane adds to the same Trains, Blockers, Ramps and Ticket Layers objects, since
			// Make reuses them after lane 1.
			Make("Trains/Train_Car " + lane, seg.transform, "0", "1", "2", "3");
			Make("Blockers/Blocker " + lane, seg.transform, "0", "1", "2");
			Make("Ramps/Ramp " + lane, seg.transform);
			foreach (string slot in new[] { "Bottom Grounded", "Bottom Air", "Top Grounded", "Top Air" })
			{
				// Four slots per lane make 12 tickets per segment; each ticket's collider is on
				// its "Ticket 1" child.
				GameObject ticket = Make("Ticket Layers/Layer " + lane + "/" + slot + "/Ticket", seg.transform, "Particle System", "Ticket 1", "TicketGlow", "Ticket_Shadow");
				Add<AutoActiveParticle>(ticket, "Particle System");
				Add<BoxCollider>(ticket, "Ticket 1");
				ticket.AddComponent<RoverRanger.ticket>();
			}
		}
		seg.AddComponent<RoverRanger.segment>();
	}

	/// <summary>RoverRanger's scene: the camera behind the rover, the rover and the drum; returns the rover.</summary>
	static RoverRanger.movementController RoverRangerScene()
	{
		GameObject cam = Make("Main Camera", null);
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0f, 1.5f, -4f);
		string[] parts = { "Rover/Rover_Base", "Rover/Rover_Canopy", "Rover/Rover_Cockpit", "Rover/Booster_Default", "Rover/Booster_Default001",
			"Rover/Booster_Stage1", "Rover/Booster_Stage2", "Rover/Booster_Stage3", "Rover/Jump Particle 1", "Rover/Jump Particle 2" };
		GameObject rover = Make("RangeRover", null, parts);
		foreach (string part in parts)
		{
			Add<MeshRenderer>(rover, part);
		}
		Add<ParticleSystem>(rover, "Rover/Jump Particle 1");
		Add<ParticleSystem>(rover, "Rover/Jump Particle 2");
		Make("Explosion1", rover.transform).AddComponent<ParticleSystem>();
		Make("Explosion2", rover.transform).AddComponent<ParticleSystem>();
		// The bump effect does not loop, so it stops playing on its own.
		ParticleSystem.MainModule bump = Make("Bump Left", rover.transform).AddComponent<ParticleSystem>().main;
		bump.loop = false;
		Make("Rover_Shadow", rover.transform);
		Make("LookAtMe", rover.transform);
		Make("Dirt Particles", rover.transform);
		Add<Animation>(rover, "Rover");
		RoverRanger.movementController mover = rover.AddComponent<RoverRanger.movementController>();
		// The rover's collider is on Rover/Body, and collisionPassUp sits on that same object.
		Make("Body", rover.transform.Find("Rover")).AddComponent<BoxCollider>();
		Add<RoverRanger.collisionPassUp>(rover, "Rover/Body");
		cam.AddComponent<RoverRanger.inputControl>();

		GameObject wheel = Make("Wheel Center", null, "Score Text");
		Add<TextMesh>(wheel, "Score Text");
		// Eight drum segments and four wall objects hang under Wheel Center before wheelOfInsanity
		// is added.
		for (int i = 1; i <= 8; i++)
		{
			RoverSegment("Segment " + i, wheel.transform);
		}
		for (int i = 1; i <= 4; i++)
		{
			Make("Wall " + i, wheel.transform, "Left Wall Segments/A", "Left Wall Segments/B", "Right Wall Segments/A").AddComponent<RoverRanger.wallSegment>();
		}
		wheel.AddComponent<RoverRanger.wheelOfInsanity>();
		return mover;
	}

	[Fact]
	public void RoverRangerScoresTheDrumTurnAndEndsOnACrash()
	{
		SceneManager shell = InGame(GameId.RoverRanger);
		RoverRanger.movementController mover = RoverRangerScene();
		StandInPlayer.Step();
		shell.Restart();
		TextMesh score = GameObject.Find("Score Text").GetComponent<TextMesh>();

		// A swipe left moves a lane left; past the left lane key A bumps and the rover stays.
		StandInPlayer.SetMousePosition(new Vector3(400f, 900f, 0f));
		StandInPlayer.SetMouseButton(0, true);
		StandInPlayer.Step();
		StandInPlayer.SetMousePosition(new Vector3(100f, 900f, 0f));
		StandInPlayer.Step();
		StandInPlayer.SetMouseButton(0, false);
		// One swipe puts the rover in lane 0.
		Assert.Equal(0, mover.currentPos);
		StandInPlayer.Run(30);
		StandInPlayer.SetKey(KeyCode.A, true);
		StandInPlayer.Step();
		StandInPlayer.SetKey(KeyCode.A, false);
		// A further A from lane 0 still leaves it in lane 0.
		Assert.Equal(0, mover.currentPos);

		// Ticket 1 pays and the run goes on.
		long before = ScoreManager.Instance.InGameTickets;
		GameObject ticket = GameObject.Find("Wheel Center").transform.Find("Segment 1/Ticket Layers/Layer 1/Top Air/Ticket/Ticket 1").gameObject;
		// The message goes to Body, whose collisionPassUp forwards it up; the ticket's collider is
		// on Ticket 1.
		GameObject.Find("Body").SendMessage("OnTriggerEnter", ticket.GetComponent<Collider>());
		Assert.Equal(before + 1, ScoreManager.Instance.InGameTickets);

		// The first point comes after 40 degrees of drum turn (7.5 degrees a second at the start), then
		// one every 15 degrees, until the rover meets a train from the ground.
		StandInPlayer.RunSeconds(4.5f);
		Assert.Equal("0", score.text);
		// Up to 30 more frames are allowed for the first point.
		Assert.True(StandInPlayer.RunUntil(() => score.text == "1", 30));

		// Once the bump's 5 seconds are over, key D moves a lane right.
		StandInPlayer.RunSeconds(0.3f);
		StandInPlayer.SetKey(KeyCode.D, true);
		StandInPlayer.Step();
		StandInPlayer.SetKey(KeyCode.D, false);
		// After the wait, D moves the rover from lane 0 to lane 1.
		Assert.Equal(1, mover.currentPos);
		Assert.False(shell.GameIsAlreadyOver);
		// Up to 3600 frames are allowed for the crash.
		Assert.True(StandInPlayer.RunUntil(() => shell.GameIsAlreadyOver, 3600));
		long final = long.Parse(score.text);
		StandInPlayer.RunSeconds(1.1f);
		Assert.Equal("" + final, score.text);
		AssertGameOver("RoverRanger", "RoverRanger-ScoreEvent", final);
	}

	/// <summary>How far a pursuer let go at height 100 falls in half a second at this frame step.</summary>
	static float PursuerDrop(float frameStep)
	{
		// FrameStep is set and left at that value for the frames that follow.
		StandInPlayer.FrameStep = frameStep;
		Transform cop = Make("Cop", null).transform;
		cop.position = Vector3.up * 100f;
		cop.gameObject.AddComponent<RoverRanger.copMover>();
		// Its first frame takes on the rover's lane.
		StandInPlayer.Step();
		float start = cop.position.y;
		StandInPlayer.RunSeconds(0.5f);
		// The drop is a positive distance when the pursuer moves down.
		return start - cop.position.y;
	}

	[Fact]
	public void RoverRangerPursuerFallsAsFarAtAnyFrameRate()
	{
		SceneManager shell = InGame(GameId.RoverRanger);
		RoverRangerScene();
		StandInPlayer.Step();
		shell.Restart();
		float drop = PursuerDrop(1f / 60f);
		Assert.True(drop > 1f);
		// At half the frame rate the drop must match within 10 percent: a 2-unit drop allows 1.8
		// to 2.2.
		Assert.Equal(drop, PursuerDrop(1f / 30f), 0.1f * drop);
	}
}
