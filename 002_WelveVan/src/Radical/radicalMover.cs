/*
 * Drives the player vehicle: it reads touch or key input into left and right turn flags, slides
 * the vehicle sideways, and moves both the vehicle and the game's camera forward each frame. The
 * tutorial logic uses the scene's tutorial step to decide which turn direction is accepted and at
 * which forward positions to pause for the next tutorial screen. When paused, only tutorial input
 * is read, and a turn unpauses the game. Touching a ticket queues a ticket event, and touching
 * anything else disables movement and calls the game's crash handler. `SetupPlayerModel` picks
 * materials by the current character and shows one booster by the active booster type.
 */
using TALNETRO;
using UnityEngine;

namespace Radical
{
	public class radicalMover : MonoBehaviour
	{
		private ParticleSystem[] explosions = new ParticleSystem[2];
		private radicalGame rg;
		private Camera mainCam;

		private segmentManager segM;
		private GameObject model;

		/// <summary>
		/// The two turn flags are written by CheckControl and read by MakeMovement and Update. When
		/// both are true, the steering model is drawn straight.
		/// </summary>
		private bool turningLeft;
		private bool turningRight;

		private Quaternion straightRot;
		private Quaternion leftRot;
		private Quaternion rightRot;

		private GameObject rockParticles;
		private GameObject snowParticles;
		private GameObject leafParticles;

		private GameObject cockpit;
		/// <summary>
		/// Latches after a turn sound plays, so each turn plays its sound only once until the
		/// vehicle goes straight again.
		/// </summary>
		public	bool					playedEffect				= false	;

		/// <summary>
		/// Cleared by a crash so later triggers and movement are ignored, and set again by
		/// ResetPlayer.
		/// </summary>
		private bool					movementEnabled				= true	;

		/// <summary>
		/// Index 0 is the default booster and 1 to 3 are the staged boosters, matching the `b_type`
		/// values in SetupPlayerModel.
		/// </summary>
		private GameObject[]			boosterObjs				= new GameObject[4]	;

		/// <summary>
		/// Both arrays are indexed by the integer value of the current character.
		/// </summary>
		public Material[] characterFaceMats = new Material[5];
		public Material[] characterStripeMats = new Material[5];

		private void Start()
		{
			rg = GameObject.Find("Main Camera").GetComponent<radicalGame>();
			mainCam = rg.GetComponent<Camera>();
			segM = GameObject.Find("SegmentManager").GetComponent<segmentManager>();

			explosions[0] = transform.Find("Explosion1").gameObject.GetComponent<ParticleSystem>();
			explosions[1] = transform.Find("Explosion2").gameObject.GetComponent<ParticleSystem>();

			model = transform.Find("Model").gameObject;
			rockParticles = model.transform.Find("Rock Particles").gameObject;
			snowParticles = model.transform.Find("Snow Particles").gameObject;
			leafParticles = model.transform.Find("Leaves Particles").gameObject;

			rockParticles.SetActive(false);
			snowParticles.SetActive(false);
			leafParticles.SetActive(false);

			straightRot = Quaternion.identity;
			leftRot = Quaternion.Euler(new Vector3(0f, -60f, 0f));
			rightRot = Quaternion.Euler(new Vector3(0f, 60f, 0f));

			cockpit = GameObject.Find("Rover_Cockpit");
			boosterObjs[0] = GameObject.Find("Booster_Default");
			boosterObjs[1] = GameObject.Find("Booster_Stage1");
			boosterObjs[2] = GameObject.Find("Booster_Stage2");
			boosterObjs[3] = GameObject.Find("Booster_Stage3");

			SetupPlayerModel();
		}

		private void Update()
		{
			// While paused, only tutorial steps advance: once the tutorial is ready, any turn
			// input finishes the step and unpauses.
			if (rg.paused)
			{
				if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.IsTutorialReady())
				{
					CheckControl();
					if (turningLeft || turningRight)
					{
						SceneManager.Instance.FinishedStepTutorial(false);
						rg.paused = false;
					}
				}

				return;
			}
			UpdateEnvironment();
			// Live input is read only outside the tutorial with both steps at 0. Otherwise the
			// flags left over from earlier frames keep steering the vehicle, which carries a
			// tutorial turn on after the unpause.
			if (!SceneManager.Instance.CheckTutorial() && SceneManager.Instance.tutorialStep == 0 &&
			    SceneManager.Instance.maxTutorialStep == 0)
			{
				CheckControl();
			}
			else
			{
				if (turningLeft)
					MoveAmt(Time.deltaTime * 1.5f * rg.speed);
				else if (turningRight) MoveAmt(Time.deltaTime * -1.5f * rg.speed);
			}

			MakeMovement();
		}

		/// <summary>
		/// Particles are only switched when the matching set is inactive, so the SetActive calls
		/// run once per ground change, not every frame.
		/// </summary>
		private void UpdateEnvironment()
		{
			if (segM.currentGround == segmentManager.SegmentTypes.Rock && !rockParticles.activeSelf)
			{
				rockParticles.SetActive(true);
				snowParticles.SetActive(false);
				leafParticles.SetActive(false);
			}
			else if (segM.currentGround == segmentManager.SegmentTypes.Grass && !leafParticles.activeSelf)
			{
				rockParticles.SetActive(false);
				snowParticles.SetActive(false);
				leafParticles.SetActive(true);
			}
			else if (segM.currentGround == segmentManager.SegmentTypes.Snow && !snowParticles.activeSelf)
			{
				rockParticles.SetActive(false);
				snowParticles.SetActive(true);
				leafParticles.SetActive(false);
			}
		}

		/// <summary>
		/// Positive amounts from MoveAmt count as left and negative as right. A pointer left of the
		/// screen midline counts as left, at or right of it as right.
		/// </summary>
		private void CheckControl()
		{
			if (SceneManager.Instance.CheckTutorial())
			{
				if (SceneManager.Instance.IsTutorialReady())
				{
					// Tutorial step 0 accepts only left input and later steps only right. The
					// other flag is cleared, while the accepted one stays set after release.
					if (SceneManager.Instance.tutorialStep == 0)
					{
						turningRight = false;
						if (Input.GetMouseButton(0))
						{
							if (Input.mousePosition.x < (Screen.width / 2f))
							{
								MoveAmt(Time.deltaTime * 1.5f * rg.speed); 
								turningLeft = true;
							}
						}

						if ((Input.GetKey(KeyCode.A) ||
							Input.GetKey(KeyCode.LeftArrow) ||
							Input.GetKey(KeyCode.LeftShift)
							))
						{
							MoveAmt(Time.deltaTime * 1.5f * rg.speed);
							turningLeft = true;
						}
					}
					else
					{
						turningLeft = false;
						if (Input.GetMouseButton(0))
						{
							if (Input.mousePosition.x >= (Screen.width / 2f))
							{
								MoveAmt(Time.deltaTime * -1.5f * rg.speed); 
								turningRight = true;
							}
						}

						if ((Input.GetKey(KeyCode.D) ||
							Input.GetKey(KeyCode.RightArrow) ||
							Input.GetKey(KeyCode.RightShift)
							))
						{
							MoveAmt(Time.deltaTime * -1.5f * rg.speed);
							turningRight = true;
						}
					}
				}
			}
			else if (SceneManager.Instance.tutorialStep == 0 && SceneManager.Instance.maxTutorialStep == 0)
			{
				// Both flags are cleared each frame, so turning lasts only while input is held.
				// Holding both directions moves by equal and opposite amounts, a net of zero.
				turningLeft = false;
				turningRight = false;
				if (Input.GetMouseButton(0))
				{
					if (Input.mousePosition.x < (Screen.width / 2f)) { MoveAmt(Time.deltaTime * 1.5f * rg.speed); turningLeft = true; }
					else { MoveAmt(Time.deltaTime * -1.5f * rg.speed); turningRight = true; }
				}

				if ((Input.GetKey(KeyCode.A) || 
					 Input.GetKey(KeyCode.LeftArrow) || 
					 Input.GetKey(KeyCode.LeftShift)
					 ))
				{
					MoveAmt(Time.deltaTime * 1.5f * rg.speed); turningLeft = true;
				}

				if ((Input.GetKey(KeyCode.D) ||
					 Input.GetKey(KeyCode.RightArrow) || 
					 Input.GetKey(KeyCode.RightShift)
					))
				{
					MoveAmt(Time.deltaTime * -1.5f * rg.speed); turningRight = true;
				}
			}
			else
			{
				// This branch is reached during later non-tutorial steps and accepts only right
				// input.
				turningLeft=false;
				if (Input.GetMouseButton(0))
				{
					if (Input.mousePosition.x >= (Screen.width / 2f))
					{
						MoveAmt(Time.deltaTime * -1.5f * rg.speed); 
						turningRight = true;
					}
				}

				if ((Input.GetKey(KeyCode.D) ||
					 Input.GetKey(KeyCode.RightArrow) ||
					 Input.GetKey(KeyCode.RightShift)))
				{
					MoveAmt(Time.deltaTime * -1.5f * rg.speed); turningRight = true;
				}
			}
		}

		private void MakeMovement()
		{
			if (movementEnabled)
			{
				// The same distance, speed × deltaTime, is reported to the game, moved backward by
				// the vehicle and moved upward by the camera.
				rg.PlayerTravelledDistance(rg.speed * Time.deltaTime);
				transform.Translate(Vector3.back * rg.speed * Time.deltaTime);
				rg.transform.Translate(Vector3.up * rg.speed * Time.deltaTime);
				// Each branch moves the model halfway toward its target rotation every frame, so
				// how fast it settles depends on frame rate.
				if ((turningLeft && turningRight) || (!turningLeft && !turningRight))
				{
					model.transform.localRotation =
						Quaternion.Lerp(model.transform.localRotation, straightRot, 0.5f);
					playedEffect = false;
				}
				else if (turningLeft)
				{
					model.transform.localRotation = Quaternion.Lerp(model.transform.localRotation, leftRot, 0.5f);
					if(!playedEffect){playedEffect=true;AudioManager.Play("RR turn Left",SoundType.SFX,0.3f);}
				}
				else if (turningRight)
				{
					model.transform.localRotation = Quaternion.Lerp(model.transform.localRotation, rightRot, 0.5f);
					if (!playedEffect){playedEffect = true; AudioManager.Play("RR turn Right", SoundType.SFX, 0.3f); }
				}

				if (SceneManager.Instance.CheckTutorial())
				{
					if (SceneManager.Instance.tutorialStep == 0)
					{
						// Each tutorial step has a forward checkpoint (15.5, 17.5, 19.5) where the
						// next tutorial screen is shown and the game pauses.
						if (rg.transform.position.z >= 15.5f)
						{
							SceneManager.Instance.ShowInGameTutorial();
							rg.paused = true;
						}
					}
					else if (SceneManager.Instance.tutorialStep == 1)
					{
						// Turning stops once the vehicle reaches the step's side position, -1.2
						// for step 1 and 1.2 for later steps.
						if (transform.position.x <= -1.2f)
						{
							turningLeft = false;
							turningRight = false;
						}

						if (rg.transform.position.z >= 17.5f)
						{
							SceneManager.Instance.ShowInGameTutorial();
							rg.paused = true;
						}
					}
					else
					{
						if (transform.position.x >= 1.2f)
						{
							turningLeft = false;
							turningRight = false;
						}

						if (rg.transform.position.z >= 19.5f)
						{
							SceneManager.Instance.ShowInGameTutorial();
							rg.paused = true;
						}
					}
				}
				else if (SceneManager.Instance.tutorialStep > SceneManager.Instance.maxTutorialStep)
				{
					// After the tutorial, turning stops only while x lies in the narrow band from
					// -2.2 to -2.
					if (transform.position.x >= -2.2f)
					{	
						if (transform.position.x <= -2f)
						{
							turningLeft = false;
							turningRight = false;
						}
					}

					// The challenge screen is shown on every frame at or past 21.5, with no pause
					// and no latch.
					if (rg.transform.position.z >= 21.5f)
					{
						SceneManager.Instance.ShowInGameChallenge();
					}


				}
			}
		}

		private void OnTriggerEnter(Collider other)
        {
			// Movement being disabled also means triggers after a crash are ignored, so a second
			// collision cannot crash the vehicle twice.
			if (movementEnabled)
            {
				radicalTicket t = other.gameObject.GetComponent<radicalTicket>();
	            if (t != null)
	            {
	                ScoreManager.Instance.QueueGameTickets("TerraRova-TicketEvent", 
						mainCam.WorldToScreenPoint(other.transform.position), 0, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true, false);
					GameObject.Find("TPH Tracker").GetComponent<tphTracker>().AddTicketsToTracker(1);
	                t.Explode();
	            }
				else
				{
					// Anything without a ticket component counts as an obstacle.
					model.SetActive(false);
					explosions[0].Play();
					explosions[1].Play();
					movementEnabled = false;
					rg.PlayerCrashed();
				}
			}
		}

		public void SetupPlayerModel()
		{
			// The character ID must be 0 to 4 to index the material arrays.
			int charID = (int)PlayerProfile.currentCharacter;

            Renderer r = cockpit.GetComponent<Renderer>();
            // The materials array is fetched, edited and assigned back in full, since only
            // assigning the array updates the renderer.
            Material[] m = r.materials;
			m[1] = characterStripeMats[charID];
			r.materials = m;

            m = boosterObjs[0].GetComponent<Renderer>().materials;
			m[0] = characterFaceMats[charID];
			boosterObjs[0].GetComponent<Renderer>().materials = m;

			int b_type = 0;

			// With no booster manager or no active booster, `b_type` stays 0 and only the default
			// booster is shown.
			if(BoosterManager.Instance != null && BoosterManager.Instance.ActiveBooster != null)
			{
				if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.SUPER)
				{
					b_type = 1;
				}
				else if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.MEGA)
				{
					b_type = 2;
				}
				else if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.EPIC)
				{
					b_type = 3;
				}
			}

			for(int i=0; i<4; i++)
			{
				if(i == b_type)
					boosterObjs[i].SetActive(true);
				else
					boosterObjs[i].SetActive(false);
			}
		}

		public void ResetPlayer()
        {
			SetupPlayerModel();
		    explosions[0].Stop();
			explosions[0].Clear();
			explosions[1].Stop();
			explosions[1].Clear();
			model.SetActive(true);
			movementEnabled = true;
			// Only X is reset to centre; Y and Z are kept.
			transform.position = new Vector3(0f, transform.position.y, transform.position.z);
		}

		/// <summary>
		/// Moves the vehicle along its local right axis. Once world X leaves the range -3 to 3, it
		/// shifts the vehicle 6 units, the width of that range, with the sign set by which side was
		/// crossed.
		/// </summary>
		private void MoveAmt(float amt)
        {
			transform.Translate(Vector3.right * amt);
			if (transform.position.x > 3f) { transform.Translate(Vector3.right * 6f); }
			if (transform.position.x < -3f) { transform.Translate(Vector3.right * -6f); }
		}
	}
}
