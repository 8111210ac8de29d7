/*
 * Runs the tether-swing round from the camera object. Each unpaused frame it handles clicks to
 * connect to or release the nearest tether, moves the camera toward the player, and wraps
 * background and buoy children around the camera. It also turns upward progress into score and
 * kills the player after a side drift or 15 seconds without scoring. SceneManager tutorial steps
 * pause play and gate input. Scene restart and pause events drive RestartGame and the paused flag,
 * and WaitThenRestart ends a round by queuing tickets and reporting the score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALNETRO;

namespace OneMoreLine
{
	public class gameMain : MonoBehaviour
	{
		private playerMover player;
		private lineManager lineMan;
		private tetherManager tetherMan;
		/// <summary>
		/// Starts true, so Update only reads tutorial input until a tutorial step, OnPause or
		/// RestartGame clears it.
		/// </summary>
		public bool paused = true;
		private Vector3 nextTetherPlace;
		/// <summary>
		/// Seconds left after a release during which TetherCheck still reports tethered and the
		/// side-wall death is skipped; each release sets it to 0.15.
		/// </summary>
		private float tetherImmunity;
		private Transform background;
		/// <summary>
		/// Holds the player's highest y from earlier frames and feeds the score formula.
		/// </summary>
		private float distanceTravelled;

		public const string KEY_1 = "YOUR_KEY_1";
		public const string KEY_2 = "YOUR_KEY_2";

		/// <summary>
		/// Score kept through EncryptedGameVariable as a decimal string. scoreInt tracks it in
		/// plain form, and a point needs checkScore to beat both.
		/// </summary>
		private EncryptedGameVariable _score = new EncryptedGameVariable(ENCRYPTTYPE.INT);
		private int scoreInt;
		private TextMesh scoreDisp;

		private Transform[] buoys;
		private tphTracker _tphTracker;

		private Vector3 startPos;
		/// <summary>
		/// Seconds since the last score increase; past 15 the player dies.
		/// </summary>
		private float _distanceHasChangedIn;

		private Camera _camera;
		private BlurOptimizedCamera _blurCamera;

		/// <summary>
		/// Step-one tutorial state: _isStartOrbit is set once the player tilts off upright,
		/// _isRotLeft records which way, _isClick arms the release check, and _isShowChallenge lets
		/// the challenge prompt show once.
		/// </summary>
		private bool _isStartOrbit;
		private bool _isClick;
		private bool _isShowChallenge;
		private bool _isRotLeft;

		void Awake()
		{
			_tphTracker = GameObject.Find("TPH Tracker").GetComponent<tphTracker>();
			_camera = GetComponent<Camera>();
			if(_camera != null)
			{
				// Starts the camera slightly blurred; OnRestart removes the blur over 0.5.
				_blurCamera = _camera.gameObject.AddComponent<BlurOptimizedCamera>();

				if(_blurCamera != null)
				{
					_blurCamera.Blur(0.01f);
				}
			}
		}

		void OnEnable()
		{
			// Subscribing here and unsubscribing in OnDisable keeps a disabled camera from
			// receiving scene events.
			TALNETRO.Scene.onRestart	+= OnRestart;
			TALNETRO.Scene.onPause	+= OnPause;
		}

		void OnDisable()
		{
			TALNETRO.Scene.onRestart	-= OnRestart;
			TALNETRO.Scene.onPause	-= OnPause;
		}

		void OnRestart()
		{
			if(_blurCamera != null)
			{
				_blurCamera.UnBlur(0.5f);	
			}
			RestartGame();
		}
		
		void OnPause(bool isPause)
		{
			paused = isPause;
			// player is only assigned in Start, so the null check covers a pause event that
			// arrives earlier.
			if(!paused && player != null)
			{
				player.SetupModel();
			}
		}

		void Start ()
		{
			// Leaves this track running if it already plays; otherwise stops other music and
			// starts it.
			if(!AudioManager.IsPlaying("CS Level3 BGM LOOP", SoundType.MUSIC))
			{
				AudioManager.StopSoundOfType(SoundType.MUSIC);
				AudioManager.PlayLoop("CS Level3 BGM LOOP", SoundType.MUSIC, 0.5f, false, 2.0f);
			}

			player = GameObject.Find("Player").GetComponent<playerMover>();
			tetherMan = GameObject.Find("TetherPool").GetComponent<tetherManager>();
			background = GameObject.Find("Background").transform;
			// Buoy children are cached once, and the wrap loop in Update moves only these
			// transforms.
			Transform _buoys = GameObject.Find("Buoys").transform;
			buoys = new Transform[_buoys.childCount];
			for(int x = 0; x < buoys.Length; x++)
			{
				buoys[x] = _buoys.GetChild(x);
			}
			_score.EncryptedVariable = "0";
			scoreDisp = GameObject.Find("ScoreDisplay").GetComponent<TextMesh>();
			scoreDisp.text = "0";
			// Camera start position that RestartGame restores.
			startPos = transform.position;
		}

		public bool IsDown()
		{
			return Input.GetMouseButtonDown(0);
		}

		public bool IsUp()
		{
			return Input.GetMouseButtonUp(0);
		}

		public bool IsHold()
		{
			return Input.GetMouseButton(0);
		}

		private void CheckInput()
		{
			if(IsDown())
			{
				// Looks 2.5 units ahead along the player's up. It picks the closest tether under
				// 30 units whose direction from that point is more than 20 degrees off the
				// player's up. If none qualifies, shortestDist stays 30 and nothing connects.
				Vector3 searchPoint = (player.transform.up * 2.5f) + player.transform.position;
				float shortestDist = 30.0f;
				int shortestDistIndex = 0;
				for(int x = 0; x < tetherMan.transform.childCount; x++)
				{
					float dist = Vector3.Distance(searchPoint, tetherMan.GetTetherPos(x));
					if(dist < shortestDist && (Vector3.Angle(player.transform.up, (tetherMan.GetTetherPos(x) - searchPoint))) > 20.0f)
					{
						shortestDist = dist;
						shortestDistIndex = x;
					}
				}

				// In tutorial step 0 a valid tap connects and unpauses. In step 1 a tap only arms
				// _isClick.
				if(SceneManager.Instance.CheckTutorial() && SceneManager.Instance.IsTutorialReady())
				{
					if(SceneManager.Instance.tutorialStep == 0)
					{
						if(shortestDist < 30)
						{
							SceneManager.Instance.FinishedStepTutorial(true);
							paused = false;
							player.ConnectToTether(tetherMan.GetTetherPos(shortestDistIndex));
							tetherMan.ScaleConnectedTetherParticle(shortestDistIndex);
							return;
						}
					}
					else if(SceneManager.Instance.tutorialStep == 1)
					{
						_isClick = true;
					}
				}
				else
				{
					if(shortestDist < 30)
					{
						player.ConnectToTether(tetherMan.GetTetherPos(shortestDistIndex));
						tetherMan.ScaleConnectedTetherParticle(shortestDistIndex);
					}
				}
			}

			// In the tutorial, the first call arms _isClick. Release then happens only in step 1,
			// on the frame the button comes up while tethered.
			if(SceneManager.Instance.CheckTutorial())
			{
				if(_isClick)
				{
					if(SceneManager.Instance.IsTutorialReady() && SceneManager.Instance.tutorialStep == 1 && IsUp() && player.IsTethered())
					{
						SceneManager.Instance.FinishedStepTutorial(false);
						_isClick = false;
						tetherImmunity = 0.15f;
						player.ReleaseTether();
						tetherMan.ReturnConnectedTetherScale();
						paused = false;
					}
				}
				else
				{
					_isClick = true;
				}
			}
			else
			{
				// Outside the tutorial, letting go of the button releases the tether and grants
				// 0.15 seconds of immunity.
				if(!IsHold() && player.IsTethered())
				{
					tetherImmunity = 0.15f;
					player.ReleaseTether();
					tetherMan.ReturnConnectedTetherScale();
				}
			}
		}

		void Update ()
		{
			// While paused, input is still read during a tutorial, and the early return skips
			// camera, scoring and death checks. Elapsed time only accumulates unpaused.
			if(paused)
			{
				if(SceneManager.Instance.CheckTutorial() || SceneManager.Instance.tutorialStep != 0 || SceneManager.Instance.maxTutorialStep != 0)
				{
					CheckInput();
				}

				return;
			}
			else
			{
				GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);
			}

			if(SceneManager.Instance.CheckTutorial() && SceneManager.Instance.maxTutorialStep != 0)
			{
				// Tutorial for ingame tap
				if(SceneManager.Instance.tutorialStep == 0)
				{
					// Step 0 pauses and shows the tap prompt once the player is within 2 units
					// vertically of the first tether.
					float distY = Mathf.Abs(tetherMan.GetTetherPosFirstIndex().y - player.transform.position.y);
					if(distY <= 2.0f)
					{
						paused = true;
						SceneManager.Instance.ShowInGameTutorial(false);
						return;
					}
				}
				// Tutorial for ingame hold and release
				else if(SceneManager.Instance.tutorialStep == 1)
				{
					if(!_isStartOrbit)
					{
						// The orbit counts as started when z is between 5 and 35 (left) or between
						// 325 and 355 (right).
						float angle = player.transform.eulerAngles.z;
						_isRotLeft = false;
						if(angle > 5.0f && angle < 35.0f)
						{
							_isRotLeft = true;
							_isStartOrbit = true;
						}
						else if(angle > 325.0f && angle < 355.0f)
						{
							_isStartOrbit = true;
						}
					}
					else
					{
						// The orbit ends when z swings back past upright: into [350, 360) after a
						// left start, or into (0, 10] after a right start.
						float angle = player.transform.eulerAngles.z;
						if(_isRotLeft)
						{
							if(angle >= 350.0f && angle < 360.0f)
							{
								paused = true;
								SceneManager.Instance.ShowInGameTutorial(false);
								_isStartOrbit = false;
								return;
							}
						}
						else
						{
							if(angle <= 10.0f && angle > 0.0f)
							{
								paused = true;
								SceneManager.Instance.ShowInGameTutorial(false);
								_isStartOrbit = false;
								return;
							}
						}
					}
				}
			}
			else
			{
				if(SceneManager.Instance.tutorialStep == 0 && SceneManager.Instance.maxTutorialStep == 0)
				{
					CheckInput();
				}
				else
				{
					if(!_isShowChallenge)
					{
						// Tutorial for use challenge mode
						float distY = tetherMan.GetTetherPosSecondIndex().y - player.transform.position.y;
						if(distY <= 2.0f)
						{
							_isShowChallenge = true;
							SceneManager.Instance.ShowInGameChallenge();
							return;
						}
					}
					else
					{
						CheckInput();
					}
				}
			}

			// The target is the player's x divided by 3 and its y plus 10. Lerp at 0.5 halves the
			// gap each frame, e.g. camera y 0 toward 20 gives 10.
			Vector3 updateCamTargetPos = new Vector3(player.transform.position.x / 3f, player.transform.position.y + 10f, transform.position.z);
			transform.position = Vector3.Lerp(transform.position, updateCamTargetPos, 0.5f);

			// Looks up Background again when the cached transform has no children left.
			if(background.childCount == 0)
			{
				background = GameObject.Find("Background").transform;
			}

			// Backgrounds more than 55 below the camera jump up 105, and those more than 55 above
			// jump down 105, keeping them around the view.
			for(int x = 0; x < background.childCount; x++)
			{
				Transform currBg = background.GetChild(x);
				if(currBg.transform.position.y < (transform.position.y - 55))
				{
					currBg.transform.Translate(Vector3.up * 105, Space.World);
				}
				else if(currBg.transform.position.y > (transform.position.y + 55))
				{
					currBg.transform.Translate(Vector3.up * -105, Space.World);
				}
			}

			// Buoys wrap in a window from 70 below to 35 above the camera, in steps of 102.
			for(int x = 0; x < buoys.Length; x++)
			{
				if(buoys[x].transform.position.y < (transform.position.y - 70))
				{
					buoys[x].transform.Translate(Vector3.up * 102, Space.World);
				}
				else if(buoys[x].transform.position.y > (transform.position.y + 35))
				{
					buoys[x].transform.Translate(Vector3.up * -102, Space.World);
				}
			}


			// Score is floor((previous peak − 140) / 20), e.g. a previous peak of 200 gives 3.
			// Peaks of 140 or less score nothing.
			if(player.transform.position.y > distanceTravelled)
			{
				if(distanceTravelled > 140)
				{
					distanceTravelled -= 140;
					int checkScore = (int)(distanceTravelled/20);
					// The stored score rises by one per qualifying frame, even when checkScore is
					// several higher.
					if(checkScore > scoreInt && checkScore > _score.GetDecryptedInt)
					{
						scoreInt++;
						_distanceHasChangedIn = 0;
						_score.EncryptedVariable = "" + (_score.GetDecryptedInt + 1);
						if(_tphTracker == null)
						{
							_tphTracker = GameObject.Find("TPH Tracker").GetComponent<tphTracker>();
						}
						_tphTracker.AddTicketsToTracker((int)(distanceTravelled/20));
						scoreDisp.text = "" + checkScore;
					}
				}
				distanceTravelled = player.transform.position.y;
			}

			if(tetherImmunity > 0)
			{
				tetherImmunity -= Time.deltaTime;
			}

			// Beyond 14.5 sideways while untethered and past immunity, the player dies.
			if(Mathf.Abs(player.transform.position.x) > 14.5f && !player.IsTethered() && tetherImmunity <= 0)
			{
				player.Death();
				_distanceHasChangedIn = 0.0f;
			}

			_distanceHasChangedIn += Time.deltaTime;

			if(_distanceHasChangedIn > 15.0f)
			{
				_distanceHasChangedIn = 0;
				player.Death();
			}
		}

		public bool TetherCheck()
		{
			// Also true during the post-release immunity window, which buoys read to choose their
			// beam.
			return player.IsTethered() || tetherImmunity > 0;
		}

		public IEnumerator WaitThenRestart()
		{
			// Marks the game over and pauses at once, then waits one second before scoring.
			SceneManager.Instance.GameIsAlreadyOver = true;
			paused = true;
			tetherMan.ReturnConnectedTetherScale();

			yield return new WaitForSeconds(1.0f);
			// One ticket event is queued per floor(score × ScoreEventFactor), each carrying the
			// full score, e.g. score 7 with factor 0.5 queues 3.
			int scoreTicketAmount = Mathf.FloorToInt(_score.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor);

			if(scoreTicketAmount > 0)
			{
				for(int i = 0; i < scoreTicketAmount; ++i)
				{
					ScoreManager.Instance.QueueGameTickets("OuterOrbit-ScoreEvent", _score.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, false, false);
				}
			}

			GamePlayTracker.Instance.GameScore = _score.GetDecryptedInt;
			SceneManager.Instance.GameOver(_score, "OuterOrbit-ScoreEvent");

			AudioManager.StopSoundOfType(SoundType.MUSIC);
			AudioManager.PlayLoop("CS Level4 BGM LOOP", SoundType.MUSIC, 0.5f, false, 2.0f);
		}

		/// <summary>
		/// Relies on references cached in Start. It zeroes the counters and score, resets tethers,
		/// tickets and player, returns the camera to startPos and unpauses.
		/// </summary>
		public void RestartGame()
		{
			GamePlayTracker.Instance.StartTrackinNewGame();
			if(!AudioManager.IsPlaying("CS Splash BGM LOOP", SoundType.MUSIC))
			{
				AudioManager.StopSoundOfType(SoundType.MUSIC);
				AudioManager.PlayLoop("CS Splash BGM LOOP", SoundType.MUSIC, 0.5f, false, 2.0f);
			}
			distanceTravelled = 0;
			scoreInt = 0;
			_score.EncryptedVariable = "0";
			scoreDisp.text = "0";
			_distanceHasChangedIn = 0;
			tetherMan.ResetTethers();
			tetherMan.ResetTickets();
			player.ResetPlayer();
			paused = false;
			transform.position = startPos;
		}
	}
}
