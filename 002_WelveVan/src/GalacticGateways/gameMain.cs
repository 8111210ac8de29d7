namespace GalacticGateways
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using TALNETRO;

	public class gameMain : MonoBehaviour
	{
		private movementController pc;
		private sideScroller scroller;

		private TextMesh scoreDisp;
		/// <summary>
		/// Index 0 is the left ship's effect and index 1 the right's, matching the order returned
		/// by GetPositions.
		/// </summary>
		private ParticleSystem[] gateSmash = new ParticleSystem[2];

		public float speed = 9.0f;
		private float shakeTime;
		private float tempSpeed;
		public bool paused = true;

		private string scoreEvent = "GalacticGateways-ScoreEvent";
		/// <summary>
		/// The score is held as an encrypted string; every change writes a new decimal string and
		/// reads it back through GetDecryptedInt.
		/// </summary>
		private EncryptedGameVariable obstaclesPassed = new EncryptedGameVariable(ENCRYPTTYPE.INT);
		
		#region const
		public const string KEY_1 = "YOUR_KEY_1_HERE";
		public const string KEY_2 = "YOUR_KEY_2_HERE";
		#endregion // const
		
		
		private Camera _camera;
		private BlurOptimizedCamera _blurCamera;

		#region MonoBehavior
		void Awake()
		{
			_camera = this.GetComponent<Camera>();
			if (_camera != null)
			{
				_blurCamera = _camera.gameObject.AddComponent<BlurOptimizedCamera>();
				if (_blurCamera != null)
				{
					_blurCamera.Blur(0.01f);
				}
			}
		}
		
		//add scene actions
		void OnEnable()
		{
			Scene.onRestart += OnRestart;
			Scene.onPause += OnPause;
		}

		void OnDisable()
		{
			Scene.onRestart -= OnRestart;
			Scene.onPause -= OnPause;
		}

		//scene asks to restart this level/minigame
		private void OnRestart()
		{
			//play the music
			if(!AudioManager.IsPlaying("GG GamePlay BGM LOOP", SoundType.MUSIC) ) {
				AudioManager.StopSoundOfType(SoundType.MUSIC);
				AudioManager.PlayLoop("GG GamePlay BGM LOOP", SoundType.MUSIC, 0.5f, false, 2.0f);
			}
			if (_blurCamera != null)
			{
				_blurCamera.UnBlur(0.5f);
			}
			//anything reset needs to be here
			Reset();
		}

		//user actions to pause the game
		private void OnPause(bool isPause)
		{
			//update the selected character attribute
			if (!isPause)
			{
				pc.characterNum = (int)PlayerProfile.currentCharacter;
			}

			paused = isPause;
		}
		#endregion
		
		void Start()
		{
			//play the music
			if (!AudioManager.IsPlaying("GG Splash BGM LOOP1", SoundType.MUSIC))
			{
				AudioManager.StopSoundOfType(SoundType.MUSIC);
				AudioManager.PlayLoop("GG Splash BGM LOOP1", SoundType.MUSIC, 0.5f, false, 2.0f);
			}
			//get assets for the fly and forward roller mechanic
			scroller = GameObject.Find("Scroll Control").GetComponent<sideScroller>();
			pc = GameObject.Find("Player").GetComponent<movementController>();

			scoreDisp = GameObject.Find("Score Display").GetComponent<TextMesh>();

			gateSmash[0] = GameObject.Find("GateSmashLeft").GetComponent<ParticleSystem>();
			gateSmash[1] = GameObject.Find("GateSmashRight").GetComponent<ParticleSystem>();
        }

		public void Reset()
		{
			GamePlayTracker.Instance.StartTrackinNewGame();
			
			//reset assets
			pc.ResetShip();
			// Runs before speed is reset to 9, so this first step uses the previous run's speed
			// plus any leftover zoom boost.
			pc.HandleMovement((this.speed + tempSpeed * 3.5f) * Time.deltaTime);
			paused = false;
			shakeTime = 0;
			// Must stay "0" rather than empty so later reads and increments parse a valid int.
			obstaclesPassed.EncryptedVariable = "0";
			scoreDisp.text =   string.Empty + obstaclesPassed.GetDecryptedInt;
            
			
			//reset level speed
			this.speed = 9.0f;

			//reset transforms
			transform.position = new Vector3(0, 0, transform.position.z);
			scroller.ResetScroll();
			//sound
			AudioManager.Play("GG Start Race", SoundType.SFX, 1, null, false, false, false, 2.0f, 2.0f, 1f);
        }

		//shakes the camera and slows down the tunnel speed
		public void ShakeCamera()
		{
			// Zeroing speed halts the tunnel after a crash; it stays at zero until Reset restores
			// 9.
			tempSpeed = 0;
			this.speed = 0;
			shakeTime = 1;
		}
		
		#region Game Over, Scoring, pausing, etc
		public void LostGame()
		{
			//even if this isnt the last frame it calls, GameIsAlreadyOver limits 1 call 
			this.StartCoroutine(End());
		}

		//this makes sure there isnt a spam call (since lastframe takes longer than 1 second)
		IEnumerator End()
		{
			// Set before the wait so repeated crash calls during the second-long delay see the
			// game already over.
			SceneManager.Instance.GameIsAlreadyOver = true;
			yield return new WaitForSeconds(1.0f);
			
			//sound
			if(!AudioManager.IsPlaying("GG Score BGM LOOP1", SoundType.MUSIC) ) {
				AudioManager.StopSoundOfType(SoundType.MUSIC);
				AudioManager.PlayLoop("GG Score BGM LOOP1",SoundType.MUSIC, 0.5f, false, 2.0f);
			}
			// Example: 12 obstacles with a factor of 0.5 gives floor(6.0) = 6 queued ticket
			// events; any factor that gives under 1 queues none.
			int scoreTicketAmount = Mathf.FloorToInt(obstaclesPassed.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor);
			if (scoreTicketAmount > 0)
			{
				// Each queued event carries the full score and the current play id, so the count
				// of calls is what varies with score.
				for (int i = 0; i < scoreTicketAmount; i++)
				{
					ScoreManager.Instance.QueueGameTickets(scoreEvent, obstaclesPassed.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, false, false);
				}
			}

			GamePlayTracker.Instance.GameScore = obstaclesPassed.GetDecryptedInt;
			
			SceneManager.Instance.GameOver(obstaclesPassed, scoreEvent);

		}
		#endregion

		#region Gates, Obstacles, and Restart
		public void PassedGate(){

			AudioManager.Play("GG CheckPoint",SoundType.SFX, 1, null, false, false, false, 2.0f, 2.0f, 1f);

			shakeTime = 1;

			//gate smashing particle effect
			Vector3[] positions = pc.GetPositions();
			gateSmash[0].transform.position = pc.transform.position + positions[0];
			gateSmash[0].Play();
			gateSmash[1].transform.position = pc.transform.position + positions[1];
			gateSmash[1].Play();

			//make the tunnel speed up
			if(speed < 27.0f)
			{
				speed += 2;
			}
			//set the effect that makes the camera zoom
			tempSpeed = 3.5f;
		}
    
		//pass an obstacle and increase the score
		public void PassedObstacle(){
			// Increments by reading the current value, adding one and storing it back as a string.
			obstaclesPassed.EncryptedVariable = (string.Empty + (obstaclesPassed.GetDecryptedInt + 1));
			this.scoreDisp.text = string.Empty + obstaclesPassed.GetDecryptedInt;
		}
		#endregion

		//used for how touch functions works in this minigame
		public void ResetClick()
		{
			pc.ResetClick();
		}
		
		#region Update and Movement
		//update ticks
		void Update () {
			if(!paused)
				GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);
        }

		/*----------------------------------------------------
		Flying forward and rolling mechanic:
			-side scosller - move and rotate the backgrounds towards the dest
			-move the tunnel on all 3 axis with a relative rotation to the
			 outside background
			-stop player movement
		*/

		//everything handled in late update
		void LateUpdate () 
		{
			//unity runs updates, lates, or rendering even on paused, so double check
			if (paused)
			{
				// While paused, the tutorial only moves forward when the press matching the
				// current step is seen.
				if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.IsTutorialReady())
				{
					if (pc.CheckPressTutorial())
					{
						this.paused = false;
					    SceneManager.Instance.FinishedStepTutorial(false);	
					}
				    
                    
				}
				return;
			}
			UpdateMovement();
		}

		void UpdateMovement()
		{
			//check if the player is moving the ships or is dead (same difference here)
			if (!pc.gameObject.activeSelf)
			{
				//ship is dead, reset
				Reset();
			}

			//smooth movement instead of jittering dependant on frame rate
			float smoothTime = Time.smoothDeltaTime;
			
			//move the tunnel and background only, for explosions and general bump reactions for now
			if (shakeTime > 0)
			{
				// Different cosine and sine frequencies trace a wobble instead of a straight line,
				// and multiplying by shakeTime shrinks it to nothing as the timer runs out.
				Vector3 shakeVector = new Vector3(Mathf.Cos(shakeTime * Mathf.PI * 10), Mathf.Sin(shakeTime * Mathf.PI * 15), 0);
				shakeVector *= shakeTime;
				shakeVector += transform.position;
				transform.position = Vector3.Lerp(transform.position, shakeVector, 0.1f);
				shakeTime -= smoothTime;
			}

			if (tempSpeed > 0)
			{
				tempSpeed -= smoothTime * 3;
			}
			
			//camera movement
			float moveAmt = (this.speed + tempSpeed * 3.5f) * smoothTime;

			Vector3 newCenter = new Vector3(pc.GetCenterPoint().x, transform.position.y, transform.position.z);
			// Moves half of the remaining distance to the ships' centre each frame, easing the
			// camera sideways rather than snapping it.
			transform.position = Vector3.Lerp(transform.position, newCenter, 0.5f);

			// The tunnel, player and scroller must all receive the same moveAmt in the same frame,
			// or they drift apart.
			transform.Translate(Vector3.up * moveAmt);

			//player movement, send the move amount to the player to move the background with it
			pc.HandleMovement(moveAmt);
			
			//roll and move the sideviews
			scroller.ScrollAmount(moveAmt, transform.position.y);
		}
		#endregion
	}
}
