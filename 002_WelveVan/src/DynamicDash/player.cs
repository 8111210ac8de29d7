/*
 * Drives the player in the tunnel run. Each frame it reads left and right input into a roll
 * velocity, advances the rail rider at a speed that grows with elapsed time, and turns distance
 * travelled into the score on a text mesh. Scene restart and pause events reset the character,
 * track and camera or flip the paused flag, and the tutorial path reuses the same input code to
 * gate each step. A crash from the collider sets lost once and starts a coroutine that reports the
 * score and swaps the music. The shared flags paused and lost decide which parts of Update run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALNETRO;

namespace DynamicDash
{
    public class player : MonoBehaviour
    {
        /// <summary>
        /// Event name passed both with every queued ticket and with the game-over report in End.
        /// </summary>
        private string scoreEvent = "DynamicDash-Checkpoint";
        private railSystem rails;
        private followCam followC;
        private TextMesh score;
        
        /// <summary>
        /// Copied into the rail rider in Awake, replacing the rail's own default, and used as the
        /// base of the speed formula in Update.
        /// </summary>
        private float startSpeed = 30;
        /// <summary>
        /// Degrees of roll applied per frame, signed: negative while steering left, positive while
        /// steering right.
        /// </summary>
        private float rotationalVelocity = 0.0f;
        /// <summary>
        /// Seconds of moving play since the last restart; drives the speed ramp.
        /// </summary>
        private float timePassed = 0;
        private bool lost = false;

        /// <summary>
        /// Next tunnel colour index, cycling 1, 2, 3, 4, 0 to match the five material slots of the
        /// rail; colour 0 is set directly on restart.
        /// </summary>
        private int nextColour = 1;
        /// <summary>
        /// Sum of every roll applied since the last restart, readable by other components.
        /// </summary>
        public float rotationOffset = 0.0f;

        /// <summary>
        /// Fetched lazily in RestartGame, so it stays null until the first restart, which is why
        /// OnPause checks it.
        /// </summary>
        private playerCollider _playerColl;
        public bool paused = true;
        /// <summary>
        /// Set by a restart so the next unpause skips resetting the character, which RestartGame
        /// has already done.
        /// </summary>
        private bool _restart = false;
        /// <summary>
        /// Holds the score as an int, written from a string in Update and read back with
        /// GetDecryptedInt.
        /// </summary>
        private EncryptedGameVariable _score = new EncryptedGameVariable (ENCRYPTTYPE.INT);

        /// <summary>
        /// Steering flags; in later tutorial steps they stay latched until WaitForFinishTutorial
        /// clears them.
        /// </summary>
        private bool _touchingLeft;
        private bool _touchingRight;

        /// <summary>
        /// The events are static, so unsubscribing in OnDisable keeps a disabled or destroyed
        /// player from receiving restart and pause calls.
        /// </summary>
        void OnEnable() {
            Scene.onRestart += OnRestart;
            Scene.onPause += OnPause;
        }

        void OnDisable() {
            Scene.onRestart -= OnRestart;
            Scene.onPause -= OnPause;
        }

        void OnRestart() {
            
            _restart = true;

            RestartGame();
        }

        /// <summary>
        /// On unpause the character is reset, unless a restart just happened, in which case the
        /// restart flag is consumed instead.
        /// </summary>
        void OnPause(bool isPause){
            if (!isPause) {
                if (!_restart) {
                    if (_playerColl != null) {
                        _playerColl.ResetCharacter ();
                    }
                }
                else {
                    _restart = false;
                }
            }

            // During tutorial step 0 the player stays paused whatever the event says.
            if (SceneManager.Instance.CheckTutorial ()) { 
                if (SceneManager.Instance.tutorialStep == 0) {
                    paused = true; //for displaying dim scene
                }
                else {
                    paused = isPause;
                }
            }
            else {
                paused = isPause;
            }
        }

		private static OnDonePlaying donePlayingCallback;
		void Awake() {
            // GameObject.Find returns null for a missing name, so these three objects must exist
            // under exactly these names or Awake throws.
            rails = GameObject.Find("Rail Rider").GetComponent<railSystem>();
            rails.startSpeed = startSpeed;
            followC = GameObject.Find("Follow Camera").GetComponent<followCam>();
            score = GameObject.Find("Score Display").GetComponent<TextMesh>();
        }

        void Start()
        {
            // Starts the splash loop only when it isn't already playing, so returning to this
            // scene doesn't restart it.
            if (!AudioManager.IsPlaying("DD Splash BGM Loop", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("DD Splash BGM Loop", SoundType.MUSIC, 0.5f, false, 2f);
            }
        }

        //Called when the user loses. Used for stopping and ending the game.
        public void Crashed()
        {
            // The lost guard starts End only once; repeated crash calls still set lost and stop
            // the camera twisting.
            if (!lost)
            {
                AudioManager.StopSoundOfType(SoundType.SFX);
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.Play("DD Hit Wall Gameover FX", SoundType.SFX);
                StartCoroutine(End());
            }

            lost = true;

            followC.automaticTwisting = false;
        }

        public void PlayMenuBGM()
        {
            AudioManager.StopSoundOfType(SoundType.MUSIC);
            AudioManager.PlayLoop("DD Score BGM Loop", SoundType.MUSIC, 0.5f, false, 2f);
        }

        //Called after the user loses, waits, then reports the score and ends the game
        IEnumerator End()
        {
            SceneManager.Instance.GameIsAlreadyOver = true;
            yield return new WaitForSeconds(1.5f);

            // Example: score 12 with ScoreEventFactor 0.5 gives floor(6.0) = 6 queue calls, each
            // carrying the full score of 12; a product below 1 queues none.
            int scoreTicketAmount = Mathf.FloorToInt(_score.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor);
			if (scoreTicketAmount > 0) {
				for (int i = 0; i < scoreTicketAmount; i++) {
					ScoreManager.Instance.QueueGameTickets(scoreEvent, _score.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID);
				}
			}
			GamePlayTracker.Instance.GameScore = _score.GetDecryptedInt;
            SceneManager.Instance.GameOver(_score, scoreEvent);

            // The menu music starts half a second after GameOver has been called.
            yield return new WaitForSeconds(0.5f);
            PlayMenuBGM();

        }

        IEnumerator WaitForFinishTutorial()
        {
            // Unpaused while the step finishes so Update keeps running, then paused again once the
            // waits are over.
            paused = false; //for setting over busy
            // The last step (at or above maxTutorialStep - 1) passes false and waits 0.35 seconds;
            // earlier steps pass true and wait 0.25 plus 1.3 seconds, clearing the latched
            // steering flags in between.
            if (SceneManager.Instance.tutorialStep >= SceneManager.Instance.maxTutorialStep - 1)
            {
                SceneManager.Instance.FinishedStepTutorial(false);	//to set over busy for HUD
				yield return new WaitForSeconds(0.35f); //for some animation and to make sure it's not cutting the screen
                _touchingLeft = false;
                _touchingRight = false;
            }
            else
            {
                SceneManager.Instance.FinishedStepTutorial(true);
				yield return new WaitForSeconds (0.25f); //for some animation and to make sure it's not cutting the screen
                _touchingLeft = false;
                _touchingRight = false;
                yield return new WaitForSeconds(1.3f);
            }
            paused = true;
            // Read after FinishedStepTutorial has been called: at or past maxTutorialStep the
            // challenge is shown, otherwise the next tutorial panel.
            if (SceneManager.Instance.tutorialStep >= SceneManager.Instance.maxTutorialStep)
            {
                SceneManager.Instance.ShowInGameChallenge();
            }
            else
            {
                SceneManager.Instance.ShowInGameTutorial(false);
            }
        }

        //Rotates the player when the player indicates it
        void CheckAndRotate(){
            // Three tutorial modes: step 0 accepts only left, step 1 only right, and later steps
            // take the first direction found and latch it. Each accepted input starts
            // WaitForFinishTutorial.
            if (SceneManager.Instance.CheckTutorial () && SceneManager.Instance.IsTutorialReady ()) {
                if (SceneManager.Instance.tutorialStep == 0) {
                    // Left means the left arrow, A, left shift, a mouse press on the left half, or
                    // any touch left of the middle.
                    _touchingLeft = Input.GetKey (KeyCode.LeftArrow) || Input.GetKey (KeyCode.A) || Input.GetKey (KeyCode.LeftShift) || (Input.GetMouseButton (0) && (Input.mousePosition.x < Screen.width / 2f));
                    _touchingRight = false;
                    for (int i = 0; i < Input.touchCount; i++) {
                        if (Input.GetTouch (i).position.x < (Screen.width / 2f)) {
                            _touchingLeft = true;
                        } 
                    }

                    if (_touchingLeft) {
                        StartCoroutine (WaitForFinishTutorial ());
                    }
                } else if (SceneManager.Instance.tutorialStep == 1) {
                    _touchingLeft = false;
					_touchingRight = Input.GetKey (KeyCode.RightArrow) || Input.GetKey (KeyCode.D) || Input.GetKey (KeyCode.RightShift) || (Input.GetMouseButton (0) && (Input.mousePosition.x >= Screen.width / 2f));
                    for (int i = 0; i < Input.touchCount; i++) {
                        if (Input.GetTouch (i).position.x > (Screen.width / 2f)) {
                            _touchingRight = true;
                        } 
                    }
                    if (_touchingRight) {
                        StartCoroutine (WaitForFinishTutorial ());
                    }
                }  
                else {
					// Only one direction is taken per step: once either flag is set, the later
					// checks and the touch loop leave both alone.
					if (!_touchingLeft && !_touchingRight) {
						_touchingLeft = Input.GetKey (KeyCode.LeftArrow) || Input.GetKey (KeyCode.A) || Input.GetKey (KeyCode.LeftShift) || (Input.GetMouseButton (0) && (Input.mousePosition.x < Screen.width / 2f));
					}
					if (!_touchingLeft && !_touchingRight) {
						_touchingRight = Input.GetKey (KeyCode.RightArrow) || Input.GetKey (KeyCode.D) || Input.GetKey (KeyCode.RightShift) || (Input.GetMouseButton (0) && (Input.mousePosition.x >= Screen.width / 2f));
					}
                    for (int i = 0; i < Input.touchCount; i++) {
                        if (Input.GetTouch (i).position.x < (Screen.width / 2f)) {
							if (!_touchingLeft && !_touchingRight) {
								_touchingLeft = true;
								break;
							}
                        } else if (Input.GetTouch (i).position.x > (Screen.width / 2f)) {
							if (!_touchingLeft && !_touchingRight) {
								_touchingRight = true;
								break;
							}
                        } 
                    }
                        
                    if (_touchingLeft || _touchingRight) {
                        StartCoroutine (WaitForFinishTutorial ());
                    }
                }
            } else if (!SceneManager.Instance.CheckTutorial () && SceneManager.Instance.maxTutorialStep == 0 && SceneManager.Instance.tutorialStep == 0) {
                // Normal play, only when no tutorial steps exist: both flags are rebuilt from
                // scratch each frame, and a touch exactly on the middle line counts for neither
                // side.
                _touchingLeft = false;
                _touchingRight = false;
                _touchingLeft = Input.GetKey (KeyCode.LeftArrow) || Input.GetKey (KeyCode.A) || Input.GetKey (KeyCode.LeftShift) || (Input.GetMouseButton (0) && (Input.mousePosition.x < Screen.width / 2f));
				_touchingRight = Input.GetKey (KeyCode.RightArrow) || Input.GetKey (KeyCode.D) || Input.GetKey (KeyCode.RightShift) || (Input.GetMouseButton (0) && (Input.mousePosition.x >= Screen.width / 2f));
                for (int i = 0; i < Input.touchCount; i++) {
                    if (Input.GetTouch (i).position.x < (Screen.width / 2f)) {
                        _touchingLeft = true;
                    } else if (Input.GetTouch (i).position.x > (Screen.width / 2f)) {
                        _touchingRight = true;
                    } 
                }
            }
                

            //Apply rotation velocity
            if (_touchingLeft && !_touchingRight) {
                // Holding both sides or neither falls through to the decay branch. Velocity is
                // applied per frame, not scaled by time; at deltaTime 0.02 and totalDistance 1300
                // each frame adds 0.7 + 0.2 = 0.9 degrees.
                rotationalVelocity -= (35f * Time.deltaTime) + (rails.totalDistance / 6500);

                // The cap also grows with distance: at deltaTime 0.02 and totalDistance 1300 it is
                // 10 + 2 = 12 degrees per frame.
                if (rotationalVelocity < -(Time.deltaTime * 500 + (rails.totalDistance / 650))) {
                    rotationalVelocity = -(Time.deltaTime * 500 + (rails.totalDistance / 650));
                }
            } else if (!_touchingLeft && _touchingRight) {
                rotationalVelocity += (35f * Time.deltaTime) + (rails.totalDistance / 6500);

                if (rotationalVelocity > (Time.deltaTime * 500 + (rails.totalDistance / 650))) {
                    rotationalVelocity = (Time.deltaTime * 500 + (rails.totalDistance / 650));
                }
            } else
            {
                //Gradually lower rotation velocity
                if (rotationalVelocity > 0)
                {
                    // At deltaTime 0.02 the decay is 1.5 per frame, clamped so it stops at zero
                    // instead of flipping sign.
                    rotationalVelocity -= Time.deltaTime * 75;
                    if (rotationalVelocity < 0)
                    {
                        rotationalVelocity = 0;
                    }
                }
                else {
                    rotationalVelocity += Time.deltaTime * 75;
                    if (rotationalVelocity > 0)
                    {
                        rotationalVelocity = 0;
                    }
                }
            }

            // Rolls around the local forward axis, and the same amount is added to rotationOffset.
            transform.Rotate(Vector3.forward * rotationalVelocity);
            rotationOffset += rotationalVelocity;
        }

        //Restarts the game after the score screen
        public void RestartGame()
        {
            // Restart order: tracking, music, character, rotation, track colour and layout,
            // counters, camera, then the pause state.
            GamePlayTracker.Instance.StartTrackinNewGame();

            // Part 1 plays once and its completion callback starts the looping part 2; all of this
            // is skipped if part 2 is already playing.
            if (!AudioManager.IsPlaying("DD Gameplay BGM part2", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.Play("DD Gameplay BGM part1", SoundType.MUSIC, 0.5f, delegate ()
                {
                    AudioManager.PlayLoop("DD Gameplay BGM part2", SoundType.MUSIC, 0.5f, false, 2f);
                });
            }

            _restart = true;
            // The first restart only fetches the collider, which resets itself in its own Start;
            // later restarts reset it here.
            if (_playerColl == null)
            {
                _playerColl = GetComponent<playerCollider>();
            }
            else {
                _playerColl.ResetCharacter();
            }
            // Back to upright: the identity rotation.
            transform.rotation = Quaternion.identity;
            // Colour 0 is set before ResetTrack so the relaid tunnels use the first material set,
            // and nextColour goes back to 1 so the next change moves on from it.
            rails.SetColour(0, false);
            nextColour = 1;
            rails.ResetTrack();
            timePassed = 0;
            lost = false;
            followC.automaticTwisting = true;
            followC.Reset();
            rotationOffset = 0;
            paused = false;

            // In the tutorial the game restarts paused with the tutorial panel shown; Update then
            // runs steering only while the tutorial is ready.
            if (SceneManager.Instance.CheckTutorial()) {
                paused = true;
                SceneManager.Instance.ShowInGameTutorial(true);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Becomes false when paused in a ready tutorial: steering still runs so the step input
            // can be detected, but the rider doesn't move and the score doesn't change.
            bool isSpeedUpdates = true;

            //If game is paused or lost, don't do anything
            if (paused) {
                if (SceneManager.Instance.CheckTutorial () && SceneManager.Instance.IsTutorialReady()) {
                    isSpeedUpdates = false;
                    
                } else {
                    return;
                }
            }
                
            if (lost)
            {
                return;
            }		

            // Elapsed game time counts only while actually unpaused.
            if (!paused) {
                GamePlayTracker.Instance.AddElaspsedGameTime (Time.deltaTime);
            }
            //Checks the rotation velocity of the player
            CheckAndRotate();

            //Determines the speed of the player
            if (isSpeedUpdates) {
                timePassed += Time.deltaTime;
                // Speed starts at 30, gains one unit every 3.5 seconds and reaches the 62.5 cap
                // after (62.5 - 30) × 3.5 = 113.75 seconds.
                float playerSpeed = startSpeed + (timePassed / 3.5f);
                if (playerSpeed > 62.5f)
                {
                    playerSpeed = 62.5f;
                }

                rails.MoveAlongLine(playerSpeed);

                // Score counts whole 75-unit blocks of distance: 160 units gives (160 - 10) / 75 =
                // 2. Comparing before and after this frame's step detects a new block.
                int prevScoreDisplay = (int)(rails.totalDistance - (rails.totalDistance % 75)) / 75;
                rails.totalDistance += Time.deltaTime * playerSpeed;
                int newScoreDisplay = (int)(rails.totalDistance - (rails.totalDistance % 75)) / 75;

                // Above 50 every new point switches colour without a transition; up to 50 only
                // scores ending in 8 (8, 18, 28, 38, 48) switch, and those use the iris
                // transition.
                if (newScoreDisplay > prevScoreDisplay)
                {
                    _score.EncryptedVariable = "" + newScoreDisplay;
                    if (newScoreDisplay > 50)
                    {
                        rails.SetColour(nextColour, false);
                        nextColour++;
                        // Wraps to 0 after 4, covering the five colour indices.
                        nextColour = nextColour % 5;
                    }
                    else if (newScoreDisplay % 10 == 8)
                    {
                        rails.SetColour(nextColour, true);
                        nextColour++;
                        nextColour = nextColour % 5;
                    }

                }

                // Written on every moving frame, even when the score hasn't changed.
                score.text = "" + newScoreDisplay;
            }


        }
    }
}
