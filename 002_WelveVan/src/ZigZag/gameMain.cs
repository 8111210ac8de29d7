/*
 * Runs a ZigZag session from the camera object: it follows the player, adds to the score over time
 * and handles restart, pause and game over. Scene events drive restart and pause through handlers
 * subscribed in OnEnable. RestartGame resets the player, path, score and camera. LostGame starts a
 * one-time coroutine that stops play, waits a second and reports the final score. The score is
 * kept in an encrypted variable written as a decimal string and read back as an int.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TALNETRO;

namespace ZigZag{
	public class gameMain : MonoBehaviour {

		private TALNETRO.EncryptedGameVariable _score = new TALNETRO.EncryptedGameVariable(TALNETRO.ENCRYPTTYPE.INT);

        public const string KEY_1 = "<KEY_1_PLACEHOLDER>";
        public const string KEY_2 = "<KEY_2_PLACEHOLDER>";

        private bool lostGameFlag = false;
		private playerMover player;
		private pathGenerator pathGen;

		private float scoreCD = 1f;

		private TextMesh scoreText;

		private Vector3 startPos;

		/// <summary>
		/// Starts true, so nothing scores until a restart or an unpause clears it.
		/// </summary>
		public bool paused = true;

        private Camera _camera;
        private BlurOptimizedCamera _blurCamera;

        private void Awake()
        {
            _camera = GetComponent<Camera>();
            if (_camera != null)
            {
                // Adds a blur component to this camera and blurs it at startup; OnRestart removes
                // the blur.
                _blurCamera = _camera.gameObject.AddComponent<BlurOptimizedCamera>();
                if (_blurCamera != null)
                {
                    _blurCamera.Blur(0.01f);
                }
            }
        }

        private void OnEnable()
        {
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
                _blurCamera.UnBlur(0.5f);

            if (!AudioManager.IsPlaying("GG GamePlay BGM LOOP", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("GG GamePlay BGM LOOP", SoundType.MUSIC, 0.5f);
            }

            RestartGame();
        }

        private void OnPause(bool isPause)
        {
            paused = isPause;

            // After unpausing, tells the player to update its character; this is skipped if Start
            // has not yet found the player.
            if( !paused && player != null )
                player.UpdateCharacter();
        }

        void Start () {
			player = GameObject.Find ("Player").GetComponent<playerMover> ();
			pathGen = GameObject.Find ("PathGenerator").GetComponent<pathGenerator> ();
			_score.EncryptedVariable = "" + 0;
			scoreText = GameObject.Find ("ScoreDisp").GetComponent<TextMesh>();

			if(!AudioManager.IsPlaying("GG Splash BGM LOOP1",SoundType.MUSIC)){
				AudioManager.StopSoundOfType(SoundType.MUSIC);
				AudioManager.PlayLoop("GG Splash BGM LOOP1", SoundType.MUSIC, 0.5f);
			}

			startPos = transform.position;
		}

		public void LostGame(){
			// The flag makes repeated calls do nothing until RestartGame clears it.
			if (!lostGameFlag) {
				//Audio
				AudioManager.Play("GG Explode", SoundType.SFX, 0.7f);
				StartCoroutine (WaitThenRestart ());
				lostGameFlag = true;
			}
		}

		IEnumerator WaitThenRestart(){
            SceneManager.Instance.GameIsAlreadyOver = true;
			paused = true;
			pathGen.updating = false;
			player.Explode ();
			yield return new WaitForSeconds (1f);

			if(!AudioManager.IsPlaying("GG Score BGM LOOP1",SoundType.MUSIC)){
				AudioManager.StopSoundOfType(SoundType.MUSIC);
				AudioManager.PlayLoop("GG Score BGM LOOP1", SoundType.MUSIC, 0.5f);
			}

            // The ticket count is the score times the score manager's factor, rounded down, and
            // every queued entry carries the full score.
            int scoreTicketAmount = Mathf.FloorToInt(_score.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor);
            if (scoreTicketAmount > 0)
            {
                for (int i = 0; i < scoreTicketAmount; i++)
                {
                    ScoreManager.Instance.QueueGameTickets("ThrustVector-ScoreEvent", _score.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, false, false);
                }
            }

            GamePlayTracker.Instance.GameScore = _score.GetDecryptedInt;
            SceneManager.Instance.GameOver(_score, "ThrustVector-ScoreEvent");
        
        }

		public void RestartGame(){
			TALNETRO.GamePlayTracker.Instance.StartTrackinNewGame ();

			_score.EncryptedVariable = "" + 0;
			scoreText.text = "0";
			paused = false;
			pathGen.updating = true;
			player.ResetPlayer ();
			pathGen.ResetPath ();
			// startPos was captured in Start, so this returns the camera to its opening position.
			transform.position = startPos;

			lostGameFlag = false;
		}

		// Update is called once per frame
		void Update () {
			// Moves halfway toward the player on x and y each frame, even while paused, and keeps
			// the camera's own z.
			Vector3 camLerp = Vector3.Lerp (transform.position, player.transform.position, 0.5f);
			transform.position = new Vector3 (camLerp.x, camLerp.y, transform.position.z);

			if (paused) {
				return;
			}

			if (!paused)
			    TALNETRO.GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);

            // Drains at 0.7 per second. Adding 1 instead of resetting keeps the leftover time, so
            // a point is earned about every 1.43 seconds.
            scoreCD -= Time.deltaTime * 0.7f;
			if (scoreCD < 0f) {
				//Add a Ticket!
				GameObject.Find ("TPH Tracker").GetComponent<tphTracker>().AddTicketsToTracker(1);
				_score.EncryptedVariable = "" + (_score.GetDecryptedInt + 1);
				scoreText.text = "" + _score.GetDecryptedInt;
				scoreCD += 1f;
			}
		}
	}
}
