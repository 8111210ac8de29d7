/*
 * Runs a crate-stacking game from the main camera. A pool of ten crates is reused in a ring, and
 * each crate is carried between two of four spawn spots until a click drops it onto the stack.
 * Update drives a phase machine: ReadyForNext prepares the next crate, ReadyToDrop moves it and
 * waits for a click, Dropping watches the physics and records a replay buffer, Replay rewinds
 * those frames, and Reset plays the end sequence that leads to GameOver and then RestartGame. The
 * stack count lives in an EncryptedGameVariable, which is read back as an int and written back as
 * a string whenever it changes. The scene's restart and pause events drive RestartGame and the
 * paused flag, and Update does nothing until RestartGame has set _ready.
 */
using System;
using System.Collections;
using UnityEngine;
using TALNETRO;


namespace CrazyCrane {
    public class main : MonoBehaviour {
        public const string KEY_1 = "winrgames-bigtime";
        public const string KEY_2 = "beamingboxes";

        // Game State
        enum phase { ReadyForNext, ReadyToDrop, Dropping, Replay, Reset, GameOver }
        phase currentPhase = phase.ReadyForNext;

        // Prepare new movement of block
        int spawnStart = 0;
        /// <summary>
        /// Indices into spawnSpot, chosen by PickNewCubeMove; both the crate and the alien are
        /// lerped from spawnSpot[spawnStart] to spawnSpot[spawnFinish].
        /// </summary>
        int spawnFinish = 0;

        // Camera Movement
        float initalCamPos;
        /// <summary>
        /// Target y that AdjustCameraPosition eases the camera toward. It rises by one for each
        /// successful stack after the first, and goes back to initalCamPos on restart and on a
        /// crash.
        /// </summary>
        float moveCamTo;

        // Falling Values
        float moveAmount = 0f;
        /// <summary>
        /// Pass speed in progress units per second. With 0.75 and moveTotal 2, a pass takes about
        /// 2.67 s. SuccessfulStack adds 0.025 while it is below 2.625, so after about 75 stacks a
        /// pass takes about 0.76 s.
        /// </summary>
        float moveFactor = 0.75f;
        float moveTotal = 2f;
        /// <summary>
        /// moveAmount at the moment of the drop. RewindBlocks steers the alien back to it, and
        /// Replay restores moveAmount from it.
        /// </summary>
        float droppedAtMove;
        /// <summary>
        /// Set to 5 s by DropBlock and counted down only while no crash is flagged. It also indexes
        /// the replay buffer at ten slots per second, so 5 s maps to slot 50. During a rewind it
        /// counts back up.
        /// </summary>
        float dropCountDown;
        /// <summary>
        /// Flags a decided failure. It freezes the countdown, and the Replay or Reset branch
        /// consumes it once.
        /// </summary>
        bool crashDetected = false;
        float starterHeight;
        /// <summary>
        /// Height the falling crate must settle at. It starts at the start cube's y, and
        /// PrepareNextBlock then sets it to the previous crate's y plus one.
        /// </summary>
        float desiredHeight;

        // Score and UI
        TextMesh stackDisplay;
        GameObject replayOverlay;
        /// <summary>
        /// Height of the last successfully stacked crate, which RestartGame folds into
        /// bestThisSession.
        /// </summary>
        float currentFloat;
        float bestThisSession;
        /// <summary>
        /// bestFloat and bestInt are loaded from PlayerPrefs in Start and saved there again in
        /// RestartGame.
        /// </summary>
        float bestFloat;
        int currentInt;
        int bestInt;
        GameObject bestMarker;

        // GameObjects
        public GameObject[] cubes;
        public GameObject cubeSource;
        GameObject alien;
        GameObject bg;
        /// <summary>
        /// Four points at x = ±5 and y = -2 or 0. PrepareNextBlock shifts all of them up one unit
        /// per crate once more than two are stacked, and RestartGame restores them.
        /// </summary>
        Vector3[] spawnSpot = new Vector3[4];
        /// <summary>
        /// Ring of ten reused crates. stackIndex is the crate in play and prevIndex the one it must
        /// land on; -1 means there is none yet.
        /// </summary>
        GameObject[] stackedCubes = new GameObject[10];
        int stackIndex = -1;
        int prevIndex = -1;

        // Animators
        Animator animAccuracy;
        Animator animSpeed;
        Animator animMatch;

        // Particles
        ParticleSystem endExplosion;

        // Replay
        int replayRecordingIndex = 50;
        /// <summary>
        /// Replay buffer of 10 crates by 50 slots, one slot per tenth of a second of the 5 s drop
        /// window.
        /// </summary>
        Vector3[,] replayPositions = new Vector3[10, 50];
        Quaternion[,] replayRotations = new Quaternion[10, 50];
        /// <summary>
        /// A crate must stay in the good state for 0.5 s, or in the bad state for 1 s, before the
        /// outcome counts. DropBlock resets both timers, and so does any frame in which the crate
        /// is in neither state.
        /// </summary>
        float acceptableOutcomeDelay = 0.5f;
        float crashOutcomeDelay = 1f;

        // General
        EncryptedGameVariable numberStacked = new EncryptedGameVariable(ENCRYPTTYPE.INT);
        /// <summary>
        /// Number of rewinds left. RestartGame sets it to one, and the Replay branch spends it.
        /// </summary>
        int numberOfSaves = 1;
        /// <summary>
        /// Counts down the successful stacks for the speed reward. MoveBlockAcross resets it to 5
        /// whenever a pass runs out without a drop.
        /// </summary>
        int speedCountDown = 5;
        bool _playFallDownSound;

        /// <summary>
        /// Types of the last two stacked crates, or -1. A crate matches when its type equals
        /// prevIndices[1]. Both entries are then cleared, so three of the same type in a row give
        /// one match, not two.
        /// </summary>
        int[] prevIndices = new int[2];

        /// <summary>
        /// World x of the screen's right edge at the camera's depth. A drop is accepted only while
        /// the crate is within ±maxScreenPos.
        /// </summary>
        float maxScreenPos = 5f;

        /// <summary>
        /// Starts true. RestartGame clears it, as do OnPause(false) and the tutorial click in
        /// Update.
        /// </summary>
        public bool paused = true;

        Camera _camera;
        Camera _hudCamera;
        BlurOptimizedCamera _blurCamera;

        /// <summary>
        /// Adds a blur component to the HUD camera and applies a slight blur at load; OnRestart
        /// lifts it over 0.5 s.
        /// </summary>
        void Awake() {
            _playFallDownSound = false;
            _camera = GetComponent<Camera>();
            _hudCamera = GameObject.Find("Hud Camera").GetComponent<Camera>();
            if (_hudCamera != null) {
                _blurCamera = _hudCamera.gameObject.AddComponent<BlurOptimizedCamera>();
                if (_blurCamera != null)
                    _blurCamera.Blur(0.01f);
            }
        }

        /// <summary>
        /// Paired with OnDisable, so the handlers are attached only while this component is
        /// enabled.
        /// </summary>
        void OnEnable() {
            TALNETRO.Scene.onRestart += OnRestart;
            TALNETRO.Scene.onPause += OnPause;
        }

        void OnDisable() {
            TALNETRO.Scene.onRestart -= OnRestart;
            TALNETRO.Scene.onPause -= OnPause;
        }

        void OnRestart() {
            if (_blurCamera != null)
                _blurCamera.UnBlur(0.5f);
            RestartGame();
        }

        /// <summary>
        /// On resume, the alien is set to a random frame before paused is cleared.
        /// </summary>
        void OnPause(bool isPause) {
            if (isPause == false) {
                alien.GetComponent<alien>().SetToRandomFrame();
            }
            paused = isPause;
        }

        /// <summary>
        /// False until the first RestartGame, so the game idles after Start until a restart
        /// arrives.
        /// </summary>
        bool _ready = false;

        /// <summary>
        /// Starts the splash music only if it is not already playing, so a loop carried over from
        /// earlier is not restarted.
        /// </summary>
        void Start() {
            if (AudioManager.IsPlaying("BB Splash Loop", SoundType.MUSIC) == false) {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("BB Splash Loop", SoundType.MUSIC, 0.5f);
            }

            endExplosion = GameObject.Find("End Explosion").GetComponent<ParticleSystem>();

            // Projects the screen's right edge at the camera's z distance; this assumes the
            // playfield lies at z = 0.
            maxScreenPos = _camera.ScreenToWorldPoint(new Vector3(Screen.width, 0, Mathf.Abs(transform.position.z))).x;

            //Spawn Spots
            spawnSpot[0] = new Vector3(-5f, -2f, 0f);  // Top left
            spawnSpot[1] = new Vector3(-5f, 0f, 0f);   // Bottom left
            spawnSpot[2] = new Vector3(5f, -2f, 0f);   // Top right
            spawnSpot[3] = new Vector3(5f, 0f, 0f);    // Bottom right

            //Camera
            initalCamPos = transform.position.y;
            moveCamTo = transform.position.y;

            //Building the Stack
            for (int i = 0; i < 10; i++) {
                // Parks crate i far below the view at y = -100 + 2i, so crate 9 sits at -82 and
                // the crates do not overlap.
                stackedCubes[i] = Instantiate(cubeSource, Vector3.down * 100f + Vector3.up * i * 2f, Quaternion.identity);

                // Fills every replay slot with the parked pose, so a rewind that reaches slots
                // never recorded still reads a valid pose.
                for (int j = 0; j < 50; j++) {
                    this.replayPositions[i, j] = stackedCubes[i].transform.position;
                    this.replayRotations[i, j] = stackedCubes[i].transform.rotation;
                }
            }

            //Scores
            stackDisplay = GameObject.Find("Stack Text").GetComponent<TextMesh>();
            numberStacked.EncryptedVariable = "0";
            stackDisplay.text = "" + numberStacked.GetDecryptedInt;

            //UI
            replayOverlay = GameObject.Find("Replay Overlay");
            replayOverlay.SetActive(false);

            bestMarker = GameObject.Find("BestHighMarker");
            // Hides the best-score marker at y -100 until SetBestScoreIcon places it.
            bestMarker.transform.position = new Vector3(bestMarker.transform.position.x, -100f, bestMarker.transform.position.z);
            bestFloat = PlayerPrefs.GetFloat("CrazyCraneHighScoreFloat", 0f);
            bestInt = PlayerPrefs.GetInt("CrazyCraneHighScoreInt", 0);

            // The start cube only supplies the first target height; it is destroyed right after
            // its y is read.
            starterHeight = GameObject.Find("Start Cube").transform.position.y;
            Destroy(GameObject.Find("Start Cube"));
            desiredHeight = starterHeight;

            //Others
            alien = GameObject.Find("Alien Ship");
            bg = GameObject.Find("Background-Crazy");
            prevIndices[0] = -1;
            prevIndices[1] = -1;

            // Animators
            animAccuracy = GameObject.Find("Accuracy").GetComponent<Animator>();
            animSpeed = GameObject.Find("Speed").GetComponent<Animator>();
            animMatch = GameObject.Find("Match").GetComponent<Animator>();
        }

        //Locking and Unlocking Cubes on Stack
        void LockLowestBlocks(int numberToLock) {
            for (int count = 0; count < stackedCubes.Length; ++count) {
                int currentCheck = 0;

                //Check for blocksbelow
                for (int countB = 0; countB < stackedCubes.Length; ++countB) {
                    if (countB != count) {
                        if (stackedCubes[count].transform.position.y > stackedCubes[countB].transform.position.y) {
                            ++currentCheck;
                        }
                    }

                    if (currentCheck >= numberToLock) {
                        break;
                    }
                }

                if (currentCheck < numberToLock) {
                    stackedCubes[count].GetComponent<Rigidbody>().isKinematic = true;
                } else {
                    stackedCubes[count].GetComponent<Rigidbody>().isKinematic = false;
                }
            }
        }

        /// <summary>
        /// Returns every crate to its parked pose with no motion, no gravity and its collider on,
        /// records the best scores, then resets the count, the rewinds, the spawn spots, the speeds
        /// and the phase before setting _ready.
        /// </summary>
        public void RestartGame() {
            paused = false;



            TALNETRO.GamePlayTracker.Instance.StartTrackinNewGame();

            if (AudioManager.IsPlaying("BB Gameplay BGM Loop", SoundType.MUSIC) == false) {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("BB Gameplay BGM Loop", SoundType.MUSIC, 0.5f);
            }

            //Camera
            moveCamTo = initalCamPos;

            //Blocks
            for (int count = 0; count < stackedCubes.Length; ++count) {
                stackedCubes[count].transform.position = Vector3.down * 100f + Vector3.up * count * 2f;
                stackedCubes[count].GetComponent<crate>().addForceTowards = null;
                stackedCubes[count].transform.rotation = Quaternion.identity;
                stackedCubes[count].GetComponent<Rigidbody>().isKinematic = false;
                stackedCubes[count].GetComponent<Rigidbody>().velocity = Vector3.zero;
                stackedCubes[count].GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                stackedCubes[count].GetComponent<Rigidbody>().useGravity = false;
                stackedCubes[count].GetComponent<Collider>().enabled = true;
                stackedCubes[count].GetComponent<crate>().PutBackParticles();
            }

            //Save Best Score
            if (currentFloat > bestThisSession) {
                bestThisSession = currentFloat;
            }

            // The stored best is taken from the crate count, and the saved height goes with it.
            int decryptedInt = numberStacked.GetDecryptedInt;
            // A strictly greater count is needed, so a tie keeps the stored height.
            if (decryptedInt > bestInt) {
                bestInt = decryptedInt;
                bestFloat = currentFloat;
                PlayerPrefs.SetFloat("CrazyCraneHighScoreFloat", bestFloat);
                PlayerPrefs.SetInt("CrazyCraneHighScoreInt", bestInt);
            }

            //How many blocks stacked
            stackIndex = -1;
            prevIndex = -1;

            //Number Stacked
            numberStacked.EncryptedVariable = "0";
            numberOfSaves = 1;

            // Read back from the variable rather than written directly, so the label shows what
            // the variable now decodes to.
            int decryptedInt2 = numberStacked.GetDecryptedInt;
            stackDisplay.text = "" + decryptedInt2;

            // Desired Height
            desiredHeight = starterHeight;

            //Spawn Spots
            spawnSpot[0] = new Vector3(-5f, -2f, 0f);  // Top left
            spawnSpot[1] = new Vector3(-5f, 0f, 0f);   // Bottom left
            spawnSpot[2] = new Vector3(5f, -2f, 0f);   // Top right
            spawnSpot[3] = new Vector3(5f, 0f, 0f);    // Bottom right

            // Set state back to ready.
            currentPhase = phase.ReadyForNext;
            crashDetected = false;
            speedCountDown = 5;
            moveFactor = 0.75f;
            moveTotal = 2f;
            prevIndices[0] = -1;
            prevIndices[1] = -1;
            _playFallDownSound = false;

            _ready = true;
        }

        /// <summary>
        /// Places the marker at y = -4.5 + score; for example, a score of 3 puts it at -1.5.
        /// </summary>
        public void SetBestScoreIcon(int score) {
            this.bestMarker.transform.position = new Vector3(this.bestMarker.transform.position.x, -4.5f + score, this.bestMarker.transform.position.z);
        }

        /// <summary>
        /// Moves the camera 5 units per second toward moveCamTo, and the background half as fast
        /// the other way. Overshoot snaps to exactly moveCamTo, which makes the exact comparison in
        /// Update's ReadyToDrop branch reachable.
        /// </summary>
        void AdjustCameraPosition() {
            if (this.transform.position.y < moveCamTo) {
                this.transform.Translate(Vector3.up * 5f * Time.deltaTime, Space.World);

                // Move Background
                bg.transform.Translate(Vector3.down * 2.5f * Time.deltaTime, Space.World);
                if (this.transform.position.y > moveCamTo) {
                    this.transform.position = new Vector3(this.transform.position.x, moveCamTo, this.transform.position.z);
                }
            } else if (this.transform.position.y > moveCamTo) {
                this.transform.Translate(Vector3.down * 5f * Time.deltaTime, Space.World);

                // Move Background
                bg.transform.Translate(Vector3.up * 2.5f * Time.deltaTime, Space.World);
                if (this.transform.position.y < moveCamTo) {
                    this.transform.position = new Vector3(this.transform.position.x, moveCamTo, this.transform.position.z);
                }
            }
        }

        /// <summary>
        /// Runs once a crate settles. It checks four independent rewards in order (a type match
        /// with the previous crate, a special crate, landing accuracy, and a five-stack speed
        /// streak), then raises the count, speed and camera target, and returns to ReadyForNext.
        /// </summary>
        void SuccessfulStack() {
            // Matching Tickets
            if (prevIndices[1] == stackedCubes[stackIndex].GetComponent<crate>().GetIndex()) {
                AudioManager.Play("BB Matching FX", SoundType.SFX, 0.4f, null, false, false, false, 2f, 2f, 1f);

                // Three screen points along a diagonal through the crate, offset by (-0.5, 0.5)
                // and (0.5, -0.5) in world units, used as the origins of the queued reward.
                Vector3[] ticketPos = {
                _camera.WorldToScreenPoint(stackedCubes[stackIndex].transform.position + (Vector3.up + Vector3.left) * 0.5f),
                _camera.WorldToScreenPoint(stackedCubes[stackIndex].transform.position),
                _camera.WorldToScreenPoint(stackedCubes[stackIndex].transform.position + (Vector3.up + Vector3.left) * -0.5f)
            };
                ScoreManager.Instance.QueueGameTickets("CrazyCrane-Matching", ticketPos, 0, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true);

                animMatch.Play("animateMatch");
                prevIndices[0] = -1;
                prevIndices[1] = -1;
            } else {
                prevIndices[0] = prevIndices[1];
                prevIndices[1] = stackedCubes[stackIndex].GetComponent<crate>().GetIndex();
            }

            // Ticket Block Tickets
            if (stackedCubes[stackIndex].GetComponent<crate>().IsTicketBlock()) {
                Vector3[] ticketPos = {
                _camera.WorldToScreenPoint(stackedCubes[stackIndex].transform.position + (Vector3.up + Vector3.left) * 0.5f),
                _camera.WorldToScreenPoint(stackedCubes[stackIndex].transform.position),
                _camera.WorldToScreenPoint(stackedCubes[stackIndex].transform.position + (Vector3.up + Vector3.left) * -0.5f)
            };
                ScoreManager.Instance.QueueGameTickets("CrazyCrane-TicketBlock", ticketPos, 0, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true);
            }

            // Best Score
            currentFloat = stackedCubes[stackIndex].transform.position.y;


            // Accurate Tickets
            if (prevIndex != -1) {
                // Horizontal offset from the crate below. For example, 0.08 earns the accuracy
                // reward, while 0.1 or more does not.
                float diff = Mathf.Abs(stackedCubes[prevIndex].transform.position.x - stackedCubes[stackIndex].transform.position.x);
                if (diff < 0.1f) {
                    Vector3[] ticketPos = {
                    _camera.WorldToScreenPoint(stackedCubes[stackIndex].transform.position + (Vector3.up + Vector3.left) * 0.5f),
                    _camera.WorldToScreenPoint(stackedCubes[stackIndex].transform.position),
                    _camera.WorldToScreenPoint(stackedCubes[stackIndex].transform.position + (Vector3.up + Vector3.left) * -0.5f)
                };
                    ScoreManager.Instance.QueueGameTickets("CrazyCrane-Accuracy", ticketPos, 0, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true);
                    animAccuracy.Play("animate");
                    AudioManager.Play("BB Accuracy FX", SoundType.SFX, 0.4f, null, false, false, false, 2f, 2f, 1f);
                }
            }

            // Speedy Tickets
            --speedCountDown;
            // Example: five stacks in a row without a pass running out bring the count from 5 to
            // 0. The reward is then queued and the countdown starts again.
            if (speedCountDown <= 0) {
                Vector3[] ticketPos = {
                _camera.WorldToScreenPoint(stackedCubes[stackIndex].transform.position + (Vector3.up + Vector3.left) * 0.5f),
                _camera.WorldToScreenPoint(stackedCubes[stackIndex].transform.position),
                _camera.WorldToScreenPoint(stackedCubes[stackIndex].transform.position + (Vector3.up + Vector3.left) * -0.5f)
            };
                ScoreManager.Instance.QueueGameTickets("CrazyCrane-Speed", ticketPos, 0, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true);
                speedCountDown = 5;
                animSpeed.Play("animateSpeed");
                AudioManager.Play("BB Speedy 2 FX", SoundType.SFX, 0.4f, null, false, false, false, 2f, 2f, 1f);
            }

            //Number Stacked Updates
            int decryptedInt = numberStacked.GetDecryptedInt;
            // Only crates with a crate below get a pull target; for the first crate prevIndex is
            // still -1.
            if (decryptedInt > 0) {
                stackedCubes[stackIndex].GetComponent<crate>().addForceTowards = stackedCubes[prevIndex].transform;
            }

            // The new count is built in a local and stored back as a string, because the variable
            // is written only through EncryptedVariable.
            ++decryptedInt;

            if (moveFactor < 2.625f) {
                moveFactor += 0.025f;
            }

            stackDisplay.text = "" + decryptedInt;

            // The first success leaves the camera in place, and each later one raises its target
            // by one unit.
            if (decryptedInt > 1) {
                ++moveCamTo;
            }

            numberStacked.EncryptedVariable = "" + decryptedInt;

            currentPhase = phase.ReadyForNext;
        }

        /// <summary>
        /// Picks a new path by stack count and resets progress. Below 10, the path is horizontal
        /// along y = -2, between spots 0 and 2. From 10 to 24, it runs from any spot to a random
        /// spot on the other side. From 25 on, spots 0 and 2 are forced onto the diagonal, to 3 and
        /// to 1. The crate also gets a new random type. MoveBlockAcross calls this again when a
        /// pass runs out.
        /// </summary>
        void PickNewCubeMove() {
            AudioManager.Play("BB Ship Fly FX", SoundType.SFX, 0.6f, null, false, false, false, 2f, 2f, 1f);

            //Prepare New Movement
            moveAmount = 0f;
            int decryptedInt = numberStacked.GetDecryptedInt;

            if (decryptedInt < 10) {
                // Range(0, 2) yields 0 or 1, so doubling it gives spot 0 or 2.
                spawnStart = UnityEngine.Random.Range(0, 2) * 2;
                if (spawnStart > 1) {
                    spawnFinish = 0;
                } else {
                    spawnFinish = 2;
                }
            } else if (decryptedInt < 25) {
                spawnStart = UnityEngine.Random.Range(0, 4);
                if (spawnStart > 1) {
                    spawnFinish = UnityEngine.Random.Range(0, 2);
                } else {
                    spawnFinish = UnityEngine.Random.Range(2, 4);
                }
            } else {
                spawnStart = UnityEngine.Random.Range(0, 4);

                if (spawnStart == 0) {
                    spawnFinish = 3;
                } else if (spawnStart == 1) {
                    spawnFinish = UnityEngine.Random.Range(2, 4);
                } else if (spawnStart == 2) {
                    spawnFinish = 1;
                } else if (spawnStart == 3) {
                    spawnFinish = UnityEngine.Random.Range(0, 2);
                }
            }

            // Set Cube Position
            stackedCubes[stackIndex].transform.position = spawnSpot[spawnStart];

            // Randomized cube
            stackedCubes[stackIndex].GetComponent<crate>().SelectType();

            // Cube Particle
            stackedCubes[stackIndex].GetComponent<crate>().SwitchParticles(true);

            // Tell alien which way we moving so rotation flipped if needed
            float maxDot = 0f;
            if (prevIndex != -1) {
                maxDot = stackedCubes[prevIndex].transform.position.x;
            }

            if (spawnSpot[spawnStart].x > spawnSpot[spawnFinish].x) {
                alien.GetComponent<alien>().SetMovementVariables(true, maxDot);
            } else {
                alien.GetComponent<alien>().SetMovementVariables(false, maxDot);
            }
        }

        /// <summary>
        /// Sets the next target height to one unit above the crate just placed, advances the ring,
        /// then starts the new crate's path, freezes the lowest crates, and lifts the spawn spots.
        /// </summary>
        void PrepareNextBlock() {
            int decryptedInt = numberStacked.GetDecryptedInt;

            //Set the next DropHeight
            if (decryptedInt > 0) {
                desiredHeight = stackedCubes[stackIndex].transform.position.y + 1f;
                prevIndex = stackIndex;
            }

            //Prevent over calculation
            ++stackIndex;
            // Wraps the ring, so after slot 9 the next crate is slot 0, the oldest crate, which is
            // reused.
            stackIndex = stackIndex % 10;

            // Uses the previous spawnStart; PickNewCubeMove repositions the crate right after.
            stackedCubes[stackIndex].transform.position = spawnSpot[spawnStart];

            PickNewCubeMove();

            stackedCubes[stackIndex].GetComponent<Rigidbody>().useGravity = false;

            LockLowestBlocks(3);

            // Example: with a count of 3 or more, all four spots move up one unit, keeping the
            // path above the growing stack.
            if (decryptedInt > 2) {
                for (int i = 0; i < 4; ++i) {
                    spawnSpot[i] += Vector3.up;
                }
            }
        }

        /// <summary>
        /// Hands the crate to gravity and starts the 5 s drop window with fresh outcome timers and
        /// an empty recording. It also stores the progress at release so that a rewind can return
        /// to it.
        /// </summary>
        void DropBlock() {
            AudioManager.Play("BB Crate Drop FX", SoundType.SFX, 0.6f, null, false, false, false, 2f, 2f, 1f);
            stackedCubes[stackIndex].GetComponent<crate>().SwitchParticles(false);
            stackedCubes[stackIndex].GetComponent<Rigidbody>().useGravity = true;
            currentPhase = phase.Dropping;

            //Set Timer for Block to finish Falling
            dropCountDown = 5f;
            replayRecordingIndex = 50;
            acceptableOutcomeDelay = 0.5f;
            crashOutcomeDelay = 1f;

            //Alien Stuff
            alien.GetComponent<alien>().SetTractorTo(false);

            //Store where Cube was dropped
            droppedAtMove = moveAmount;
        }

        /// <summary>
        /// Ignores clicks while a high-score panel is showing in hidden-platform mode; otherwise it
        /// reports a left-button press made this frame.
        /// </summary>
        bool IsEnter() {
            if (MiniGameProperties.Instance.HidePlatformVisually() &&
               PanelManager.Instance.currentPanel != null &&
               PanelManager.Instance.currentPanel.type == PANEL.HIGHSCORE) {
                return false;
            }
            return Input.GetMouseButtonDown(0);
        }

        /// <summary>
        /// A click drops the crate only while it is inside the screen bounds and no tutorial is
        /// running. In every other case, including a click outside the bounds, the crate keeps
        /// moving.
        /// </summary>
        void MoveBlockAcross() {
            if (IsEnter() && stackedCubes[stackIndex].transform.position.x < maxScreenPos && stackedCubes[stackIndex].transform.position.x > -maxScreenPos) {
                if (!TALNETRO.SceneManager.Instance.CheckTutorial()) {
                    DropBlock();
                }
            } else {
                // Move current cube across
                moveAmount += Time.deltaTime * moveFactor;
                // A pass that reaches its end without a drop breaks the speed streak and starts a
                // fresh path with a new crate type.
                if (moveAmount > moveTotal) {
                    speedCountDown = 5;
                    PickNewCubeMove();
                } else {
                    // The fraction is moveAmount / moveTotal. For example, 1 of 2 puts the crate
                    // midway between the spots, at x 0, with the alien 2.5 units above it.
                    stackedCubes[stackIndex].transform.position = Vector3.Lerp(spawnSpot[spawnStart], spawnSpot[spawnFinish], moveAmount / moveTotal);
                    alien.transform.position = stackedCubes[stackIndex].transform.position + Vector3.up * 2.5f;
                }
            }

            // During the tutorial, play pauses when the crate passes within 0.05 of x = 0.
            // Update's paused branch then drops it on the next click.
            if (TALNETRO.SceneManager.Instance.CheckTutorial()) {
                float x = Mathf.Abs(stackedCubes[stackIndex].transform.position.x);

                if (x < 0.05f) {
                    paused = true;
                    TALNETRO.SceneManager.Instance.ShowInGameTutorial(false);
                }
            }
        }

        /// <summary>
        /// Plays the replay buffer backwards. dropCountDown × 10 gives a slot, and its fractional
        /// part blends toward the next slot; for example, 2.37 reads slot 23 blended 0.7 toward 24.
        /// All crates are made kinematic so that physics does not fight the playback.
        /// </summary>
        void RewindBlocks() {
            // Rewind Blocks
            int playBackIndex = (int)(dropCountDown * 10f);
            float backBitLeft = (dropCountDown * 10f);
            backBitLeft %= 1f;

            for (int count = 0; count < 10; ++count) {
                stackedCubes[count].GetComponent<Rigidbody>().isKinematic = true;

                if (playBackIndex < 49) {
                    stackedCubes[count].transform.position = Vector3.Lerp(replayPositions[count, playBackIndex], replayPositions[count, playBackIndex + 1], backBitLeft);
                    stackedCubes[count].transform.rotation = Quaternion.Lerp(replayRotations[count, playBackIndex], replayRotations[count, playBackIndex + 1], backBitLeft);
                } else {
                    stackedCubes[count].transform.position = replayPositions[count, playBackIndex];
                    stackedCubes[count].transform.rotation = replayRotations[count, playBackIndex];
                }
            }

            // Runs time back at twice real speed, so the full 5 s of recording rewinds in 2.5 s.
            dropCountDown += Time.deltaTime * 2f;

            // Move Alien
            float perUsed = moveAmount / moveTotal;
            float dropperPer = droppedAtMove / moveTotal;
            // Blends the alien from its current progress back to the drop point. Example: with a
            // drop at 0.25 and current progress 0.75, it is at 0.5 when dropCountDown is 4.5 and
            // at exactly 0.25 when dropCountDown is 5.
            float takeAwayAmount = ((perUsed - dropperPer) * ((5f - dropCountDown) / 1f)) + dropperPer;
            alien.transform.position = Vector3.Lerp(spawnSpot[spawnStart], spawnSpot[spawnFinish], takeAwayAmount) + Vector3.up * 2.5f;
        }

        /// <summary>
        /// Does nothing before the first restart. While paused, it only watches for the tutorial
        /// drop click. Otherwise it adds play time, eases the camera, and advances the phase
        /// machine.
        /// </summary>
        void Update() {

            if (!_ready) {
                return;
            }

            if (paused) {
                if (TALNETRO.SceneManager.Instance.CheckTutorial() && TALNETRO.SceneManager.Instance.IsTutorialReady()) {
                    if (IsEnter()) {
                        paused = false;
                        DropBlock();
                        TALNETRO.SceneManager.Instance.FinishedStepTutorial(true);
                    }
                }
                return;
            }

            TALNETRO.GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);

            // Adjust Camera Height
            AdjustCameraPosition();

            //Number of Blocks
            int decryptedInt = numberStacked.GetDecryptedInt;

            // Logic
            if (currentPhase == phase.GameOver) {
                RestartGame();
            } else if (currentPhase == phase.ReadyForNext) {
                PrepareNextBlock();
                currentPhase = phase.ReadyToDrop;
            } else if (currentPhase == phase.ReadyToDrop) {
                // Move Cube
                if (decryptedInt > 0 || moveCamTo == this.transform.position.y) {
                    MoveBlockAcross();
                }

                // Did last block explode while we were positioning this one
                if (decryptedInt > 0) {
                    if (stackedCubes[prevIndex].transform.position.y > desiredHeight - 0.5f || stackedCubes[prevIndex].transform.position.y < desiredHeight - 1.5f) {
                        currentPhase = phase.Reset;
                        crashDetected = true;
                    }
                }
            } else if (currentPhase == phase.Dropping) {
                // Move Cube
                if (moveAmount < moveTotal) {
                    moveAmount += Time.deltaTime * moveFactor;
                    alien.transform.position = Vector3.Lerp(spawnSpot[spawnStart], spawnSpot[spawnFinish], moveAmount / moveTotal) + Vector3.up * 2.5f;
                }

                // Replay Stack
                int playBackIndex = (int)(dropCountDown * 10f);
                for (int count = 0; count < 10; ++count) {
                    for (int count2 = playBackIndex; count2 < replayRecordingIndex; ++count2) {
                        replayPositions[count, count2] = stackedCubes[count].transform.position;
                        replayRotations[count, count2] = stackedCubes[count].transform.rotation;
                    }
                }
                replayRecordingIndex = playBackIndex;

                // Check for desired position
                if (dropCountDown < 3f
                    && (Quaternion.Angle(Quaternion.identity, stackedCubes[stackIndex].transform.rotation) < 2f)
                    && (stackedCubes[stackIndex].transform.position.y < (desiredHeight + 0.25f)
                    && stackedCubes[stackIndex].transform.position.y > (desiredHeight - 0.25f))
                    && ((decryptedInt == 0)
                    || (stackedCubes[stackIndex].transform.position.x < stackedCubes[prevIndex].transform.position.x + 0.5f
                    && stackedCubes[stackIndex].transform.position.x > stackedCubes[prevIndex].transform.position.x - 0.5f))) {
                    if (acceptableOutcomeDelay < 0f) {
                        SuccessfulStack();
                    } else {
                        acceptableOutcomeDelay -= Time.deltaTime;
                    }
                } else if (Quaternion.Angle(Quaternion.identity, stackedCubes[stackIndex].transform.rotation) > 45f
                    || ((dropCountDown < 3f)
                    && (stackedCubes[stackIndex].transform.position.y > desiredHeight + 0.5f
                    || stackedCubes[stackIndex].transform.position.y < desiredHeight - 0.5f)
                    )
                    || ((decryptedInt > 0)
                    && (stackedCubes[stackIndex].transform.position.x > stackedCubes[prevIndex].transform.position.x + 0.75f
                    || stackedCubes[stackIndex].transform.position.x < stackedCubes[prevIndex].transform.position.x - 0.75f))) {
                    if (crashOutcomeDelay < 0f || dropCountDown < 0f) {
                        // A remaining rewind sends the game to Replay; otherwise it goes to Reset
                        // and the end sequence.
                        if (numberOfSaves <= 0) {
                            currentPhase = phase.Reset;
                            crashDetected = true;
                        } else {
                            _playFallDownSound = false;
                            currentPhase = phase.Replay;
                            crashDetected = true;
                            AudioManager.Play("BB Reverse time FX SHORT", SoundType.SFX, 0.6f, null, false, false, false, 2f, 2f, 1f);
                        }
                    } else {
                        // The warning sound plays only once, until the next rewind or restart
                        // clears the flag.
                        if (!_playFallDownSound) {
                            _playFallDownSound = true;
                            AudioManager.Play("BB Crates Bend (about to fall) FX", SoundType.SFX, 0.6f, null, false, false, false, 2f, 2f, 1f);
                        }
                        crashOutcomeDelay -= Time.deltaTime;
                    }
                } else {
                    acceptableOutcomeDelay = 0.5f;
                    crashOutcomeDelay = 1f;
                }

                // If no bad things occur after drop then off to the next cube
                if (!crashDetected) {
                    dropCountDown -= Time.deltaTime;
                }

                // Once dropCountDown drops below zero, SuccessfulStack is called and the phase
                // goes back to ReadyForNext.
                if (dropCountDown < 0f) {
                    SuccessfulStack();
                }

            } else if (currentPhase == phase.Replay) {
                // Entry to Replay, done once per crash: the time is clamped to zero, one rewind is
                // spent, and the overlay is shown.
                if (crashDetected) {

                    // Setting the time to the exact moment something went bad.
                    if (dropCountDown < 0f) {
                        dropCountDown = 0f;
                    }

                    --numberOfSaves;
                    replayOverlay.SetActive(true);
                    crashDetected = false;
                }

                // When the rewind passes 5 s, the same crate is put back under the tractor at its
                // release point, with its path and type unchanged, and dropping resumes from
                // ReadyToDrop.
                if (dropCountDown <= 5f) {
                    RewindBlocks();
                } else {
                    moveAmount = droppedAtMove;
                    alien.transform.position = stackedCubes[stackIndex].transform.position + Vector3.up * 2.5f;
                    alien.GetComponent<alien>().SetTractorTo(true);
                    stackedCubes[stackIndex].GetComponent<Rigidbody>().useGravity = false;
                    stackedCubes[stackIndex].GetComponent<crate>().SwitchParticles(true);
                    LockLowestBlocks(3);
                    currentPhase = phase.ReadyToDrop;
                    replayOverlay.SetActive(false);
                }

            } else if (currentPhase == phase.Reset) {
                // Clearing crashDetected here makes sure End is started only once per game over.
                if (crashDetected) {
                    moveCamTo = initalCamPos;
                    AudioManager.Play("BB Crates Explode (Game Over) FX", SoundType.SFX, 1f, null, false, false, false, 2f, 2f, 1f);

                    StartCoroutine(End());
                    // prepare for game over
                    crashDetected = false;
                }
            } else {
                currentPhase = phase.ReadyForNext;
            }
        }

        /// <summary>
        /// Launches and then explodes every crate above y -10, which skips the parked crates, with
        /// half a second between the steps. It then switches to the score music and sets GameOver,
        /// which makes the next unpaused Update call RestartGame. Finally, it queues the stack
        /// rewards and reports the final score.
        /// </summary>
        IEnumerator End() {
            Debug.Log("end");

            SceneManager.Instance.GameIsAlreadyOver = true;

            for (int count = 0; count < stackedCubes.Length; ++count) {
                if (stackedCubes[count].transform.position.y > -10f) {
                    stackedCubes[count].GetComponent<crate>().Jump();
                }
            }
            endExplosion.Play();

            yield return new WaitForSeconds(0.5f);
            for (int count = 0; count < stackedCubes.Length; ++count) {
                if (stackedCubes[count].transform.position.y > -10f) {
                    stackedCubes[count].GetComponent<crate>().Explode();
                }
            }

            yield return new WaitForSeconds(0.5f);
            PlayMenuBGM();
            currentPhase = phase.GameOver;

            // Example: 7 crates with a factor of 0.5 give floor(3.5) = 3 queued events, each
            // carrying the count of 7.
            int scoreTicketAmount = (Mathf.FloorToInt(numberStacked.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor));
            if (scoreTicketAmount > 0) {
                for (int i = 0; i < scoreTicketAmount; ++i) {
                    ScoreManager.Instance.QueueGameTickets("CrazyCrane-StackedBlock", numberStacked.GetDecryptedInt,
                        GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, false, false);
                }
            }
            GamePlayTracker.Instance.GameScore = numberStacked.GetDecryptedInt;
            SceneManager.Instance.GameOver(numberStacked, "CrazyCrane-StackedBlock");
        }
        /// <summary>
        /// Stops whatever music is playing, then loops the score music.
        /// </summary>
        public void PlayMenuBGM() {
            AudioManager.StopSoundOfType(SoundType.MUSIC);
            AudioManager.PlayLoop("BB Score BGM loop", SoundType.MUSIC, 0.5f);
        }
    }
}
