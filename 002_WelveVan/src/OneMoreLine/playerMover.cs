/*
 * Flies the ship forward each frame, or swings it round a tether point while tethered, and keeps
 * the glow, tether beam, orbit ring and model bank in step with that state. Other code drives the
 * tether through ConnectToTether and ReleaseTether, and Update reads that state every frame.
 * Triggers either collect an active ticket or end the run through Death, which plays the explosion
 * and hands restart timing to gameMain. ResetPlayer undoes Death and clears the ticket count. The
 * tether manager reads CaughtTickets to decide whether more tickets are placed.
 */
using UnityEngine;
using TALNETRO;

namespace OneMoreLine
{
	public class playerMover : MonoBehaviour
	{
		private gameMain gm;
		private Camera mainCam;
		private LineRenderer playerLine;
		private bool isTethered;
		private Vector3 tetherPoint;
		private GameObject shipTether;
		private GameObject shipGlow;
		private GameObject tetherLine;
		private GameObject pathCirc;
		private Transform model;
		private bool orbitStarted;
		/// <summary>
		/// World units per second along the ship's local up axis, scaled by smoothDeltaTime.
		/// </summary>
		private float speed = 45.0f;

		private ParticleSystem[] trailParticles = new ParticleSystem[3];
		private ParticleSystem[] explosion = new ParticleSystem[2];
		public Material[] shipMats = new Material[11];
		public Material[] trailMats = new Material[11];

		private tphTracker _tracker;
		/// <summary>
		/// Counts tickets caught this run; ResetPlayer clears it.
		/// </summary>
		private int ticketsCaught;

		public int CaughtTickets { get { return ticketsCaught; } }

		// Use this for initialization
		void Start()
		{
			_tracker = GameObject.Find("TPH Tracker").GetComponent<tphTracker>();

			gm = GameObject.Find("Main Camera").GetComponent<gameMain>();
			mainCam = gm.GetComponent<Camera>();
			playerLine = GetComponent<LineRenderer>();

			shipTether = transform.Find("Ship_Glow_Tethered").gameObject;
			shipGlow = transform.Find("Ship_Glow").gameObject;
			tetherLine = transform.Find("Energy_Tether").gameObject;
			pathCirc = transform.Find("Path_Circumfrence").gameObject;
			model = transform.Find("Spaceship");

			shipTether.SetActive(false);
			shipGlow.SetActive(false);
			tetherLine.SetActive(false);
			pathCirc.SetActive(false);

			explosion[0] = transform.Find("Spaceship Explode 1").gameObject.GetComponent<ParticleSystem>();
			explosion[1] = transform.Find("Spaceship Explode 2").gameObject.GetComponent<ParticleSystem>();

			trailParticles[0] = model.transform.Find("Particle System 1").gameObject.GetComponent<ParticleSystem>();
			trailParticles[1] = model.transform.Find("Particle System 2").gameObject.GetComponent<ParticleSystem>();
			trailParticles[2] = model.transform.Find("Particle System 3").gameObject.GetComponent<ParticleSystem>();

			SetupModel();
		}

		public void SetupModel()
		{
			Material[] ms = model.GetComponent<Renderer>().materials;
			// The current character's index picks both the hull material and the trail material,
			// so both arrays need an entry for every character index.
			ms[0] = shipMats[(int)PlayerProfile.currentCharacter];
			model.GetComponent<Renderer>().materials = ms;

			for (int i = 0; i < 3; i++)
			{
				trailParticles[i].GetComponent<Renderer>().material = trailMats[(int)PlayerProfile.currentCharacter];
			}
		}

		// Update is called once per frame
		void Update()
		{
			if (gm.paused)
				return;

			Quaternion newModelRotation = Quaternion.Euler(new Vector3(270, 0, 0));

			// Free flight: the ship moves straight, the beam is hidden, and holding the mouse
			// button only lights the glow.
			if (!isTethered)
			{
				transform.Translate(Vector3.up * Time.smoothDeltaTime * speed);

				playerLine.SetPosition(0, Vector3.zero);
				playerLine.SetPosition(1, Vector3.zero);

				if (Input.GetMouseButton(0))
					shipGlow.SetActive(true);
				else
					shipGlow.SetActive(false);

				shipTether.SetActive(false);
				tetherLine.SetActive(false);
				pathCirc.SetActive(false);

				orbitStarted = false;
			}
			else
			{
				// Projects where one straight step would land, to tell whether the ship is still
				// closing on the tether point.
				float upDist = Time.smoothDeltaTime * speed;
				Vector3 projected = (transform.up * upDist) + transform.position;
				bool orbit = false;

				// While a straight step brings the ship closer, it keeps flying straight; the
				// orbit starts only once the next step would move it away.
				if (Vector3.SqrMagnitude(tetherPoint - projected) < Vector3.SqrMagnitude(tetherPoint - transform.position))
				{
                    transform.Translate(Vector3.up * Time.smoothDeltaTime * speed);
                }
                else
                {
					// The flight sound plays once per orbit, because orbitStarted is cleared only
					// in free flight.
					if (!orbitStarted)
					{
						AudioManager.Play("BB Ship Fly 3 FX", volume: 0.7f, pitchBlendFactor:2f);
						orbitStarted = true;
					}
					// we're in orbit

					float radiusAmt = Vector3.Distance(transform.position, tetherPoint);
					// Pulls the projected point back onto the circle at the current radius.
					// Example: tether at the origin, ship at (10,0,0) facing up, step 1 gives
					// projected (10,1,0), scaled to about (9.95,0.995,0), so the radius stays 10.
					Vector3 ringPos = projected - tetherPoint;
					ringPos = (ringPos / Vector3.Magnitude(ringPos)) * radiusAmt;
					ringPos += tetherPoint;

					// Facing along the chord before moving keeps the ship heading round the
					// circle.
					transform.up = ringPos - transform.position;
					transform.position = ringPos;
					orbit = true;
				}

				shipGlow.SetActive(false);
				shipTether.SetActive(true);
				tetherLine.SetActive(true);

				Vector3 conn = tetherPoint - transform.position;
				float connDist = Vector3.Distance(tetherPoint, transform.position);

				shipTether.transform.up = conn;
				tetherLine.transform.up = conn;

				// Starts the beam 2.1 units out from the ship toward the tether.
				tetherLine.transform.position = Vector3.Normalize(conn) * 2.1f + transform.position;
				// Stretches the beam to the gap; at a distance of 20 the y scale is (20 - 4.425) /
				// 1.6, about 9.73.
				tetherLine.transform.localScale = new Vector3(5, (connDist - 4.425f) / 1.6f, 5);

				if (orbit)
				{
					pathCirc.SetActive(true);
					pathCirc.transform.position = tetherPoint;
					// Sizes the orbit ring so it passes through the ship; at a radius of 5.175 the
					// scale is 1.
					float newScale = connDist / 5.175f;
					pathCirc.transform.localScale = new Vector3(newScale, newScale, newScale);

					float rightmag = Vector3.SqrMagnitude(tetherPoint - (transform.position + transform.right));
					float leftmag = Vector3.SqrMagnitude(tetherPoint - (transform.position - transform.right));

					// Whichever side of the ship lies nearer the tether sets the bank direction;
					// the roll grows with the radius, reaching 90 degrees at a radius of 20.
					if (rightmag < leftmag)
						newModelRotation = Quaternion.Euler(new Vector3(270, 0, -90 * (connDist / 20.0f)));
					else
						newModelRotation = Quaternion.Euler(new Vector3(270, 0, 90 * (connDist / 20.0f)));
				}
				else
				{
					pathCirc.SetActive(false);
				}
			}

			// Eases 20% toward the target each frame, so the bank settles over several frames and
			// returns level in free flight.
			model.transform.localRotation = Quaternion.Lerp(model.transform.localRotation, newModelRotation, 0.2f);
		}

		void OnTriggerEnter(Collider other)
		{
			// Any collider without a ticket counts as a crash; a ticket that is already inactive
			// is ignored.
			oneMoreTicket ticket = other.gameObject.GetComponent<oneMoreTicket>();

			if (ticket != null)
			{
				if (ticket.isActive)
				{
					ticketsCaught++;

					ScoreManager.Instance.QueueGameTickets("OuterOrbit-TicketEvent", mainCam.WorldToScreenPoint(other.transform.position), 0, GamePlayTracker.Instance.GamePlayID,
						GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID);

					if(_tracker == null)
					{
						_tracker = GameObject.Find("TPH Tracker").GetComponent<tphTracker>();
					}

					// The tracker is looked up again here if it is missing, and each ticket adds 5
					// to it.
					_tracker.AddTicketsToTracker(5);

					// Explode clears isActive, so a second trigger on the same ticket scores
					// nothing.
					ticket.Explode();
				}
			}
			else
			{
				Death();
			}
		}

		public void Death()
		{
			// Stops the tether loop and hides all tether visuals, so nothing stays on screen after
			// the crash.
			AudioManager.Play("BB Crates Explode (Game Over) FX");
			if (AudioManager.IsPlaying("KC Connect Dots FX Loop (Layer 2)"))
			{
				AudioManager.StopSound("KC Connect Dots FX Loop (Layer 2)");
			}
			shipTether.SetActive(false);
			shipGlow.SetActive(false);
			tetherLine.SetActive(false);
			pathCirc.SetActive(false);

			for (int i = 0; i < 3; i++)
			{
				trailParticles[i].Stop();
			}

			model.gameObject.SetActive(false);

			explosion[0].Play();
			explosion[1].Play();

			// gameMain runs the restart coroutine.
			StartCoroutine(gm.WaitThenRestart());
		}

		public bool IsTethered()
		{
			return isTethered;
		}

		/// <summary>
		/// Undoes Death by restarting the trails and showing the model, then returns the ship to
		/// the origin untethered with a count of zero.
		/// </summary>
		public void ResetPlayer()
		{
			for (int i = 0; i < 3; i++)
			{
				trailParticles[i].Play();
			}

			model.gameObject.SetActive(true);

			transform.position = Vector3.zero;
			transform.rotation = Quaternion.identity;
			isTethered = false;
			SetupModel();

			ticketsCaught = 0;
		}

		/// <summary>
		/// Starts the loop only if it is not already playing, so repeated connects do not stack
		/// sounds.
		/// </summary>
		public void ConnectToTether(Vector3 tether)
		{
			if(!AudioManager.IsPlaying("KC Connect Dots FX Loop (Layer 2)"))
			{
				AudioManager.PlayLoop("KC Connect Dots FX Loop (Layer 2)");
			}
			
			isTethered = true;
			tetherPoint = tether;
		}

		public void ReleaseTether()
		{
			if(AudioManager.IsPlaying("KC Connect Dots FX Loop (Layer 2)"))
			{
				AudioManager.StopSound("KC Connect Dots FX Loop (Layer 2)");
			}
			
			isTethered = false;
		}
	}
}
