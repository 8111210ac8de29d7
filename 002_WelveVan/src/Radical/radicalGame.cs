/*
 * Runs a round of the driving game and its camera. It blurs the camera on Awake and listens to the
 * scene's restart and pause events: a restart clears the blur, switches the music and resets the
 * segments and player, while pause toggles the `paused` flag. The mover reports distance and
 * crashes back through public methods, and `PlayerClearedObstacle` adds one to the score. That
 * score is kept in an `EncryptedGameVariable` as a string. After a crash, a coroutine waits one
 * second, queues score tickets and hands the result to the scene's game-over handling.
 */
using TALNETRO;
using UnityEngine;
using System.Collections;

namespace Radical
{
	public class radicalGame : MonoBehaviour
	{
	    public const string KEY_1 = "winrgames-bigtime";
	    public const string KEY_2 = "terrarova";
        private segmentManager sm;
		private radicalMover rm;
		private float startSpeed;

	    /// <summary>
	    /// The cleared count lives only in this encrypted variable, so every read decodes it and
	    /// every write re-encodes it from a string.
	    /// </summary>
	    private EncryptedGameVariable obstaclesCleared = new EncryptedGameVariable(ENCRYPTTYPE.INT);
	    private float distanceTravelled;
		public float speed = 3.75f;
		private TextMesh scoreDisplay;
		private Camera mainCam;
	    private Camera _camera;
	    private BlurOptimizedCamera _blurCamera;

		/// <summary>
		/// Starts true, so nothing moves until the scene's pause event passes false or the mover's
		/// tutorial input clears it.
		/// </summary>
		public bool paused = true;

        private void Awake()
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

        private void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps a disabled or destroyed camera
            // from receiving the static scene events.
            Scene.onRestart += OnRestart;
            Scene.onPause += OnPause;
        }

        private void OnDisable()
        {
            Scene.onRestart -= OnRestart;
            Scene.onPause -= OnPause;
            
        }

        private void OnRestart()
        {
            if (_blurCamera != null)
            {
                _blurCamera.UnBlur(0.5f);
            }

            // The gameplay loop is only restarted when it is not already playing, so a second
            // restart does not cut the music off.
            if (!AudioManager.IsPlaying("RR GamePlay BGM LOOP"))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("RR GamePlay BGM LOOP", SoundType.MUSIC, 0.5f);
            }
            
            // The engine loop starts only once the start-race clip finishes, through the
            // completion callback.
            AudioManager.Play("RR Start Race", SoundType.SFX, 1f, () =>
            {
                if (!AudioManager.IsPlaying("RR Engine LOOP - gameplay"))
                {
                    AudioManager.PlayLoop("RR Engine LOOP - gameplay", SoundType.SFX, 0.4f);
                }
            });

            RestartGame();

        }

        private void OnPause(bool isPause)
        {
            paused = isPause;

            // On unpause the player model is refreshed, so a character or booster change made
            // while paused appears before driving resumes.
            if (!paused && rm != null)
            {
                rm.SetupPlayerModel();
            }
        }

        private void Start()
		{
		    AudioManager.Play("RR Engine Start - Splash page");

            if(!AudioManager.IsPlaying("RR Splash BGM LOOP"))
		    {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("RR Splash BGM LOOP", SoundType.MUSIC,0.5f);
		    }

            sm = GameObject.Find("SegmentManager").GetComponent<segmentManager>();
			rm = GameObject.Find("RangeRover").GetComponent<radicalMover>();
			scoreDisplay = GameObject.Find("ScoreDisp").GetComponent<TextMesh>();
            // This runs in Start, which comes after Awake and OnEnable, so a restart event
            // arriving earlier would find `sm`, `rm` and `scoreDisplay` still unset.
            scoreDisplay.text = "0";

            obstaclesCleared.EncryptedVariable = "0";
			startSpeed = speed;

			mainCam = GetComponent<Camera>();
			// The size scales with the aspect ratio relative to 16:9 portrait. At 1080x1920 it is
			// 1.778 × 0.5625 × 5 = 5, and at 1536x2048 it is 1.333 × 0.5625 × 5 = 3.75.
			float size = (((float)Screen.height / (float)Screen.width) * (9f / 16f)) * 5f;
			mainCam.orthographicSize = size;

            // Keeps the score display at 65% of the half-height, whatever the screen shape.
            scoreDisplay.transform.localPosition = new Vector3(scoreDisplay.transform.localPosition.x, mainCam.orthographicSize * 0.65f, scoreDisplay.transform.localPosition.z);
		}

		public void PlayerCrashed()
		{
            if (AudioManager.IsPlaying("RR Engine LOOP - gameplay"))
            {
                AudioManager.StopSound("RR Engine LOOP - gameplay");
            }

            AudioManager.Play("RR CRASHH");
		    // A speed of zero halts the forward translation in the mover, while the crash sequence
		    // continues.
		    speed = 0;
			StartCoroutine(WaitToRestart());
		}

		private IEnumerator WaitToRestart()
		{
		    // The game-over flag is set before the one-second wait, so it is already true during
		    // the crash delay.
		    SceneManager.Instance.GameIsAlreadyOver = true;
            yield return new WaitForSeconds(1f);
            AudioManager.Play("RR Engine for Score Page", SoundType.SFX, 0.5f);
            if (!AudioManager.IsPlaying("RR Score BGM LOOP"))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("RR Score BGM LOOP", SoundType.MUSIC, 0.5f);
            }

            // The number of ticket events is the floor of cleared count times the factor. For
            // example, 7 cleared at a factor of 0.5 gives 3 queue calls, each carrying the full
            // count of 7.
            int scoreTicketAmount = Mathf.FloorToInt(obstaclesCleared.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor);
		    if (scoreTicketAmount > 0)
		    {
		        for (int i = 0; i < scoreTicketAmount; i++)
		        {
		            ScoreManager.Instance.QueueGameTickets("TerraRova-ScoreEvent",
		                obstaclesCleared.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, false, false);
		        }
		    }

		    GamePlayTracker.Instance.GameScore = obstaclesCleared.GetDecryptedInt;
            // The encrypted variable itself is passed on, not the decoded integer.
            SceneManager.Instance.GameOver(obstaclesCleared, "TerraRova-ScoreEvent");

		}

		/// <summary>
		/// Only accumulates; the total is reset in RestartGame and is not read here.
		/// </summary>
		public void PlayerTravelledDistance(float amt)
		{
			distanceTravelled += amt;
		}

        /// <summary>
        /// Adds one to the TPH tracker and to the encrypted count, then shows the new count.
        /// </summary>
        public void PlayerClearedObstacle()
        {
            GameObject.Find("TPH Tracker").GetComponent<tphTracker>().AddTicketsToTracker(1);
            int val = obstaclesCleared.GetDecryptedInt;
            val++;
            obstaclesCleared.EncryptedVariable = string.Empty + val;
            scoreDisplay.text = string.Empty + val;
        }

		public void RestartGame()
        {
            GamePlayTracker.Instance.StartTrackinNewGame();
		    // The count is reset through the string form, like every write to this variable.
		    obstaclesCleared.EncryptedVariable = string.Empty + 0;
			sm.ResetAndClearSegs();
			speed = startSpeed;
			distanceTravelled = 0f;
            scoreDisplay.text = "0";
			rm.ResetPlayer();
		}

	    /// <summary>
	    /// Game time is only tracked while unpaused, so tutorial pauses and the splash screen are
	    /// not counted.
	    /// </summary>
	    private void Update()
	    {
	        if (!paused)
	        {
	            GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);
	        }
	    }
	}
}
