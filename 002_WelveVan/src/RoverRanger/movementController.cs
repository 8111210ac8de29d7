/*
 * Drives a rover along three track lanes, turning input events into lane changes, jumps and ducks
 * with animation, sound and motion, and ends the run with an explosion and a score payout. Start
 * finds the scene objects and subscribes to the input events. Each LateUpdate then applies gravity
 * against the floor height that w reports for the current lane, advances any lane shift and steers
 * the camera. Presses that arrive mid-shift are held in queue flags and replayed by ShiftRover
 * once the shift ends, and a duck pressed in the air is replayed on landing. Scene restart and
 * pause events reset or freeze the run, and a fall or crash runs Explode, whose End coroutine pays
 * out tickets and calls GameOver.
 */
using UnityEngine;
using System.Collections;
using TALNETRO;
using UnityEngine.UI;

namespace RoverRanger
{
    /// <summary>
    /// Stays inert while paused is true, which is its starting value, so nothing moves until a
    /// pause event clears it or a tutorial input does.
    /// </summary>
    public class movementController : MonoBehaviour
    {
        //score based event id name
        string scoreEvent = "RoverRanger-ScoreEvent";         //to name the game id used in score events and payout events

        //movement control variables
        inputControl i = null;
        wheelOfInsanity w = null;
        Animation a = null;
        /// <summary>
        /// Lane index that a shift starts from. It is kept equal to currentPos except during a
        /// shift, so ShiftRover can lerp between the two lanes.
        /// </summary>
        int prevPos = 1;
        /// <summary>
        /// Lane index from 0 to 2 into trackPositions, with 1 as the centre. MoveDirection sets it
        /// to the target lane as soon as a shift begins.
        /// </summary>
        public int currentPos = 1;
        /// <summary>
        /// Local x offsets of the three lanes, filled in Start. The rover's x is always taken from
        /// one of these entries or a lerp between two of them.
        /// </summary>
        Vector3[] trackPositions = new Vector3[3];
        /// <summary>
        /// Shift progress. A shift is complete once this reaches 0.3.
        /// </summary>
        float switchTime = 0;
        bool switching = false;
        float yVelocity = 0;
        /// <summary>
        /// Becomes false when a frame ends above the floor and true again on the first frame that
        /// touches it. isJumping returns its negation.
        /// </summary>
        bool grounded = true;
        /// <summary>
        /// Set by Explode so the crash runs only once per run. ResetEverything clears it.
        /// </summary>
        bool done = false;
        ParticleSystem[] explosion = new ParticleSystem[2];
        /// <summary>
        /// These flags remember one pending input. The turn and jump queues are mutually exclusive,
        /// since each press clears the other two, and only the latest press survives.
        /// </summary>
        bool queueDuck = false;
        bool queueLeft = false;
        bool queueRight = false;
        bool queueJump = false;
        /// <summary>
        /// While this particle system plays, left and right presses are ignored, which gives a bump
        /// its lockout.
        /// </summary>
        ParticleSystem leftBump = null;
        /// <summary>
        /// Counts down each unpaused frame until it is no longer positive.
        /// </summary>
        public float bumpCD = 5;

        //booster objects
        GameObject[] boosterObjs = new GameObject[5];


        //character change variables
        public Material[] characterFaceMats = new Material[11];
        [SerializeField]
        Material[] _characterRoverMaterial = new Material[11];
        public Material[] jumpParticleMaterials = new Material[11];
        ParticleSystem[] jumpParticles = new ParticleSystem[2];

        //track height variables
        float startHeight = 0;

        //reset position reference
        Vector3 initPos;

        //prev height
        float prevHeight = 0;

        //booster level
        int boosterLevel = 0;

        //dirt
        Transform dirtKickup = null;

        public int characterNum;

        //shadow variables
        Transform roverShadow;

        //camera reference
        Transform cam = null;
        Transform roverLookAt = null;
        public bool paused = true;
        Camera _camera = null;
        BlurOptimizedCamera _blurCamera;

        //how will we store the score
        EncryptedGameVariable _score = new EncryptedGameVariable(ENCRYPTTYPE.INT);

        void Awake()
        {
            // Adds a blur component to the main camera and applies a slight blur at startup.
            // OnRestart lifts it.
            _camera = GameObject.Find("Main Camera").GetComponent<Camera>();
            if (_camera != null)
            {
                _blurCamera = _camera.gameObject.AddComponent<BlurOptimizedCamera>();
                if (_blurCamera != null)
                {
                    _blurCamera.Blur(0.01f);
                }
            }
        }

        void OnEnable()
        {
            // Restart and pause events are subscribed only while this component is enabled, and
            // the score is zeroed on both transitions.
            Scene.onRestart += OnRestart;
            Scene.onPause += OnPause;
            _score.EncryptedVariable = "0";
        }

        void OnDisable()
        {
            Scene.onRestart -= OnRestart;
            Scene.onPause -= OnPause;
            _score.EncryptedVariable = "0";

        }

        /// <summary>
        /// Begins a new run. It lifts the blur over 0.5, switches the music to the gameplay loop
        /// unless that is already playing, and starts the engine loop only after the start sound
        /// has finished. It then zeroes the score and resets the rover and track.
        /// </summary>
        void OnRestart()
        {
            if (_blurCamera != null)
            {
                _blurCamera.UnBlur(0.5f);
            }
            if (!AudioManager.IsPlaying("RR GamePlay BGM LOOP", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("RR GamePlay BGM LOOP", SoundType.MUSIC, 0.5f, false, 2f);
            }


            AudioManager.Play("RR Start Race", SoundType.SFX, 1.00f, delegate
            {
                if (!AudioManager.IsPlaying("RR Engine LOOP - gameplay", SoundType.SFX))
                {

                    AudioManager.PlayLoop("RR Engine LOOP - gameplay", SoundType.SFX, 0.30f, false, 2f);

                }
            });
            _score.EncryptedVariable = "0";
            ResetEverything();
        }

        void OnPause(bool isPause)
        {
            if (isPause == true)
            {
                // While paused, the dirt particles are moved 50 units below the rover instead of
                // being deactivated. On resume they return and the character materials are
                // reapplied, so a character chosen during the pause appears.
                dirtKickup.localPosition = Vector3.down * 50;

            }
            else
            {
                dirtKickup.localPosition = Vector3.zero;
                SetRoverCharacter();
            }
            paused = isPause;
        }

        // Use this for initialization
        void Start()
        {
            AudioManager.Play("RR Engine Start - Splash page", SoundType.SFX, 0.7f);

            if (!AudioManager.IsPlaying("RR Splash BGM LOOP", SoundType.MUSIC))
            {

                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("RR Splash BGM LOOP", SoundType.MUSIC, 0.5f, false, 2f);
            }


            //booster objects
            boosterObjs[0] = GameObject.Find("Booster_Default");
            boosterObjs[1] = GameObject.Find("Booster_Default001");
            boosterObjs[2] = GameObject.Find("Booster_Stage1");
            boosterObjs[3] = GameObject.Find("Booster_Stage2");
            boosterObjs[4] = GameObject.Find("Booster_Stage3");
            UpdateBooster();

            //get jump particle
            jumpParticles[0] = GameObject.Find("Jump Particle 1").GetComponent<ParticleSystem>();
            jumpParticles[1] = GameObject.Find("Jump Particle 2").GetComponent<ParticleSystem>();
            SetRoverCharacter();
            // Captured once so ResetEverything can return the rover to this spot on each restart.
            initPos = transform.position;

            //get objects
            w = GameObject.Find("Wheel Center").GetComponent<wheelOfInsanity>();
            i = GameObject.Find("Main Camera").GetComponent<inputControl>();

            //register input events
            i.left += left;
            i.right += right;
            i.up += up;
            i.down += down;


            //get other components used
            a = transform.Find("Rover").gameObject.GetComponent<Animation>();
            // The lanes sit 1.13 units apart, with lane 1 at the origin.
            trackPositions[0] = Vector3.right * -1.13f;
            trackPositions[1] = Vector3.zero;
            trackPositions[2] = Vector3.right * 1.13f;


            explosion[0] = transform.Find("Explosion1").GetComponent<ParticleSystem>();
            explosion[1] = transform.Find("Explosion2").GetComponent<ParticleSystem>();
            leftBump = transform.Find("Bump Left").GetComponent<ParticleSystem>();
            roverShadow = transform.Find("Rover_Shadow").transform;
            cam = GameObject.Find("Main Camera").transform;
            roverLookAt = transform.Find("LookAtMe");
            dirtKickup = transform.Find("Dirt Particles");
            // The rover model, shadow and dirt stay hidden until ResetEverything activates them at
            // the start of a run.
            a.gameObject.SetActive(false);

            roverShadow.gameObject.SetActive(false);
            dirtKickup.gameObject.SetActive(false);
            _score.EncryptedVariable = "0";
        }

        /// <summary>
        /// Turns the active booster into a level and shows the matching booster object. SUPER gives
        /// 2, MEGA gives 3, EPIC gives 4, and anything else or no booster gives 0. Level 1 is never
        /// chosen.
        /// </summary>
        private void UpdateBooster()
        {
            if (BoosterManager.Instance != null && BoosterManager.Instance.ActiveBooster != null)
            {
                if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.SUPER)
                {
                    boosterLevel = 2;

                }
                else if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.MEGA)
                {
                    boosterLevel = 3;

                }
                else if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.EPIC)
                {
                    boosterLevel = 4;

                }
                else
                {
                    boosterLevel = 0;
                }
            }
            else
            {
                boosterLevel = 0;
            }

            // Example with level 0: i=0 shows objects 0 and 1, i=1 matches no branch so it stays
            // shown, and i=2 to 4 are hidden. With level 3: objects 0, 1, 2 and 4 fall into the
            // else-if through boosterLevel != 0 and are hidden, and only object 3 is shown.
            for (int i = 0; i < 5; i++)
            {
                if (i == boosterLevel)
                {
                    boosterObjs[i].SetActive(true);

                    if (i == 0)
                    {
                        boosterObjs[i + 1].SetActive(true);
                    }

                }
                else if ((boosterLevel == 0 && i > 1) || ((i <= 1 && boosterLevel > 1) || (boosterLevel != 0)))
                {
                    boosterObjs[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// These are public queries. isDucking depends on whether the duck clip is still playing,
        /// and isTurning is true for the whole lane shift.
        /// </summary>
        public bool isDucking()
        {
            return a.IsPlaying("Rover Duck");
        }

        public bool isJumping()
        {
            return !grounded;
        }

        public bool isTurning()
        {
            return switching;
        }

        private void left()
        {
            // While the tutorial is active and ready, left is accepted only at step 0. There it
            // unpauses the game and completes the step, and any other step swallows the press.
            if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.IsTutorialReady())
            {
                if (SceneManager.Instance.tutorialStep == 0)
                {
                    paused = false;
                    SceneManager.Instance.FinishedStepTutorial(true);
                }
                else
                {
                    return;
                }
            }
            // A press during a shift is stored and replayed by ShiftRover when the shift ends,
            // replacing any other queued turn or jump.
            if (isTurning() == true)
            {
                queueRight = false;
                queueLeft = true;
                queueJump = false;
            }
            else if (!leftBump.isPlaying)
            {
                AudioManager.Play("RR turn Left", SoundType.SFX,0.50f);
                if (!isJumping() == true)
                {
                    // Rewind and Sample reset the pose before the clip restarts. All animation
                    // speeds follow w so they match the track speed.
                    a.Rewind();
                    a.Sample();
                    a["Rover Turn Left"].speed = w.GetAnimationSpeed();
                    a.Play("Rover Turn Left");
                    // Only "Turn Left" clips exist, so the direction comes from mirroring x
                    // through localScale. Left uses normal scale on the ground and mirrored scale
                    // in the air, and right does the opposite.
                    transform.localScale = Vector3.one;
                }
                else
                {
                    a.Rewind();
                    a.Sample();
                    a["Air Turn Left"].speed = w.GetAnimationSpeed();
                    a.Play("Air Turn Left");
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                // The sound and turn clip have already started at this point. If MoveDirection
                // finds a blocked lane, its Left Bump clip replaces the turn clip.
                MoveDirection(false);
            }
        }

        private void right()
        {
            if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.IsTutorialReady())
            {
                // In the tutorial, right is accepted only at step 1.
                if (SceneManager.Instance.tutorialStep == 1)
                {
                    paused = false;
                    SceneManager.Instance.FinishedStepTutorial(true);
                }
                else
                {
                    return;
                }
            }
            // As with left, a right press during a bump is dropped.
            if (isTurning() == true)
            {
                queueRight = true;
                queueLeft = false;
                queueJump = false;
            }
            else if (!leftBump.isPlaying)
            {
                AudioManager.Play("RR turn Right", SoundType.SFX, 0.50f);
                if (!isJumping())
                {
                    a.Rewind();
                    a.Sample();
                    a["Rover Turn Left"].speed = w.GetAnimationSpeed();
                    a.Play("Rover Turn Left");
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    a.Rewind();
                    a.Sample();
                    a["Air Turn Left"].speed = w.GetAnimationSpeed();
                    a.Play("Air Turn Left");
                    transform.localScale = Vector3.one;
                }
                MoveDirection(true);
            }
        }

        private void up()
        {
            if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.IsTutorialReady())
            {
                // In the tutorial, jump is accepted only at step 2.
                if (SceneManager.Instance.tutorialStep == 2)
                {
                    paused = false;
                    SceneManager.Instance.FinishedStepTutorial(true);
                }
                else
                {
                    return;
                }
            }
            // No return follows this, so a jump pressed during a shift also happens at once when
            // the rover is grounded. The queued up() that runs when the shift ends jumps again
            // only if the rover is grounded by then.
            if (isTurning())
            {
                queueRight = false;
                queueLeft = false;
                queueJump = true;
            }
            if (!isJumping())
            {


                AudioManager.Play("RR jump", SoundType.SFX, 0.50f);                
                

                a.Rewind();
                a.Sample();
                a["Rover Jump"].speed = w.GetAnimationSpeed();
                a.Play("Rover Jump");
                // Against the gravity of 20 applied in LateUpdate, an upward speed of 5 peaks
                // after about 5/20 = 0.25 s, roughly 5²/(2·20) = 0.625 units above the take-off
                // floor.
                yVelocity = 5;
                jumpParticles[0].Play();
                jumpParticles[1].Play();

            }
        }

        private void down()
        {
            if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.IsTutorialReady())
            {
                // In the tutorial, duck is accepted only at step 3, which passes false to
                // FinishedStepTutorial where the other steps pass true.
                if (SceneManager.Instance.tutorialStep == 3)
                {
                    paused = false;
                    SceneManager.Instance.FinishedStepTutorial(false);
                }
                else
                {
                    return;
                }
            }
            // In the air, down drives the rover to the floor at speed -5 and queues a duck.
            // LateUpdate calls down again on touchdown, which plays the duck instead of the
            // landing clip.
            if (isJumping() == true)
            {
                yVelocity = -5;
                queueDuck = true;
            }
            else if (isDucking() == false && isTurning() == false)
            {
                AudioManager.Play("RR Duck", SoundType.SFX, 0.50f);
                a.Rewind();
                a.Sample();
                a["Rover Duck"].speed = w.GetAnimationSpeed();
                a.Play("Rover Duck");
            }
        }

        /// <summary>
        /// Tries to step one lane right or left. The move is blocked at an outer lane or when the
        /// target lane's floor is higher than the rover's current y. Example: on a floor of 0 with
        /// a neighbour lane at 1, the rover bumps unless it is already airborne above 1.
        /// </summary>
        private void MoveDirection(bool right)
        {
            // Queued turns reach here only after ShiftRover has cleared switching, so a turn can
            // never start inside another.
            if (switching == true)
            {
                return;
            }
            if (right)
            {
                if (currentPos == 2)
                {
                    startHeight = 2.0f;
                }
                else
                {
                    startHeight = w.GetFloorHeight(currentPos + 1, false);
                }

                // The 2.0 set for an outer lane plays no part in this test, because the currentPos
                // check alone decides the bump.
                if (currentPos == 2 || startHeight > transform.position.y)
                {
                    a.Rewind();
                    a.Sample();
                    a.Play("Left Bump");
                    transform.localScale = Vector3.one;
                    // Starting the bump particles also starts the lockout that left and right
                    // check.
                    Bump();
                    return;
                }
                else
                {
                    currentPos += 1;
                }
            }
            else
            {
                if (currentPos == 0)
                {
                    startHeight = 2.0f;
                }
                else
                {
                    startHeight = w.GetFloorHeight(currentPos - 1, false);
                }

                if (currentPos == 0 || startHeight > transform.position.y)
                {
                    a.Rewind();
                    a.Sample();
                    a.Play("Left Bump");
                    transform.localScale = new Vector3(-1, 1, 1);
                    Bump();
                    return;
                }
                else
                {
                    currentPos -= 1;
                }
            }

            // currentPos already holds the target lane and prevPos still holds the old one. From
            // here LateUpdate calls ShiftRover each frame until switchTime reaches 0.3.
            switching = true;
            switchTime = 0;
        }

        private void Bump()
        {
            leftBump.Play();
        }

        /// <summary>
        /// Runs once per run because of the done guard. It stops the engine loop, plays the crash
        /// and explosions, hides the rover model, stops w's rotation and hands over to End.
        /// </summary>
        private void Explode()
        {
            if (done == false)
            {
                done = true;
                if (AudioManager.IsPlaying("RR Engine LOOP - gameplay", SoundType.SFX))
                {

                    AudioManager.StopSound("RR Engine LOOP - gameplay");
                }
                AudioManager.Play("RR CRASHH", SoundType.SFX, 1.0f);
                explosion[0].gameObject.SetActive(true);
                explosion[1].gameObject.SetActive(true);
                explosion[0].Play();
                explosion[1].Play();
                a.gameObject.SetActive(false);
                w.StopRotation();
                StartCoroutine(End());
            }
        }

        IEnumerator End()
        {
            // The game is flagged as over immediately, and the score screen follows after one
            // second.
            SceneManager.Instance.GameIsAlreadyOver = true;
            yield return new WaitForSeconds(1.0f);
            AudioManager.Play("RR Engine for Score Page", SoundType.SFX, 0.4f);
            if (!AudioManager.IsPlaying("RR Score BGM LOOP",SoundType.MUSIC))
            {

                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("RR Score BGM LOOP", SoundType.MUSIC, 0.5f, false, 2f);
            }
            // The ticket count is the score times ScoreEventFactor, rounded down. Each queued call
            // carries the full score, so a score of 12 with a factor of 0.5 queues 6 calls, and a
            // count of 0 queues none.
            int scoreTicketAmount = Mathf.FloorToInt( _score.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor);
            if (scoreTicketAmount > 0) { 
            for (int i=0; i < scoreTicketAmount; i++)
            {
                    ScoreManager.Instance.QueueGameTickets(scoreEvent, _score.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, false, false);
            }
            }
            GamePlayTracker.Instance.GameScore = _score.GetDecryptedInt;
            SceneManager.Instance.GameOver(_score, scoreEvent);
        }

        /// <summary>
        /// Decrypts the score, adds one and stores it back as a decimal string.
        /// </summary>
        public void ScoredPoint()
        {
            _score.EncryptedVariable = string.Empty + (_score.GetDecryptedInt + 1);
        }

        IEnumerator Restart()
        {
            w.StopRotation();
            yield return new WaitForSeconds(1.0f);
            ResetEverything();
        }

        //function to set rover character model materials
        private void SetRoverCharacter()
        {
            // characterNum indexes all three material arrays, so the profile's character value
            // must lie within their bounds.
            characterNum = (int)TALNETRO.PlayerProfile.currentCharacter;
            //set character index for rover materials
            GameObject roverBase = GameObject.Find("Rover_Base");
            if (roverBase != null)
            {
                Renderer roverRender;
                roverRender = roverBase.GetComponent<Renderer>();
                // Renderer.materials returns an array copy, so the slot is replaced in the copy
                // and the whole array is assigned back.
                Material[] mat = roverRender.materials;
                mat[0] = _characterRoverMaterial[characterNum];
                roverRender.materials = mat;
            }

            GameObject roverCanopy = GameObject.Find("Rover_Canopy");
            if (roverCanopy != null)
            {
                Renderer roverRender;
                roverRender = roverCanopy.GetComponent<Renderer>();
                Material[] mat = roverRender.materials;
                mat[0] = _characterRoverMaterial[characterNum];
                roverRender.materials = mat;
            }

            GameObject roverCockpit = GameObject.Find("Rover_Cockpit");
            if (roverCockpit != null)
            {
                Renderer roverRender;
                roverRender = roverCockpit.GetComponent<Renderer>();
                Material[] mat = roverRender.materials;
                mat[0] = _characterRoverMaterial[characterNum];
                roverRender.materials = mat;
                // The booster face and jump particle materials are applied only when Rover_Cockpit
                // is found.
                mat = boosterObjs[0].GetComponent<Renderer>().materials;
                mat[0] = characterFaceMats[characterNum];
                boosterObjs[0].GetComponent<Renderer>().materials = mat;
                mat = boosterObjs[1].GetComponent<Renderer>().materials;
                mat[0] = characterFaceMats[characterNum];
                boosterObjs[1].GetComponent<Renderer>().materials = mat;
                jumpParticles[0].GetComponent<Renderer>().material = jumpParticleMaterials[characterNum];
                jumpParticles[1].GetComponent<Renderer>().material = jumpParticleMaterials[characterNum];
            }

        }

        /// <summary>
        /// Returns the rover to the start of a run. It starts game tracking, shows the model,
        /// shadow and dirt, hides the explosions, puts the rover back in lane 1 at initPos with no
        /// vertical speed, cancels any shift and queued input, and resets the track through w.
        /// </summary>
        private void ResetEverything()
        {
            GamePlayTracker.Instance.StartTrackinNewGame();
            a.gameObject.SetActive(true);
            SetRoverCharacter();
            roverShadow.gameObject.SetActive(true);
            dirtKickup.gameObject.SetActive(true);
            explosion[0].gameObject.SetActive(false);
            explosion[1].gameObject.SetActive(false);
            transform.position = initPos;
            currentPos = 1;


            yVelocity = 0;
            prevPos = 1;
            switching = false;

            queueDuck = false;
            queueJump = false;
            queueLeft = false;
            queueRight = false;

            a.gameObject.SetActive(true);
            a.Play("Rover Rocking");
            done = false;


            w.ResetTrack();
        }

        /// <summary>
        /// Moves the rover's x toward the target lane. Example at animation speed 1: switchTime
        /// 0.15 gives t = 0.5, so a shift from lane 1 to lane 2 puts x at 0.565.
        /// </summary>
        private void ShiftRover()
        {
            if (switchTime < 0.3f)
            {
                Vector3 shiftXTEMP = Vector3.Lerp(trackPositions[prevPos], trackPositions[currentPos], (switchTime / 0.3f));
                transform.position = new Vector3(shiftXTEMP.x, transform.position.y, transform.position.z);
            }
            else//Completed rover shifting
            {
                // When the shift completes, the rover snaps to the exact lane x. Only one queued
                // input is replayed, checked in the order left, right, jump.
                prevPos = currentPos;
                switching = false;
                transform.position = new Vector3(trackPositions[currentPos].x, transform.position.y, transform.position.z);

                if (queueLeft)
                {
                    queueLeft = false;
                    left();
                }
                else if (queueRight)
                {
                    queueRight = false;
                    right();
                }
                else if (queueJump)
                {
                    queueJump = false;
                    up();
                }
            }

            // While any input is still queued, the shift and the turn clips run at double speed.
            // At speed 1 and 60 fps, a shift takes about 18 frames, or about 9 frames with a
            // queued input.
            if (queueRight || queueLeft || queueJump)
            {
                a["Rover Turn Left"].speed = 2 * w.GetAnimationSpeed();
                a["Air Turn Left"].speed = 2 * w.GetAnimationSpeed();
                switchTime += Time.deltaTime * 2 * w.GetAnimationSpeed();
            }
            else
            {
                a["Rover Turn Left"].speed = 1 * w.GetAnimationSpeed();
                a["Air Turn Left"].speed = 1 * w.GetAnimationSpeed();
                switchTime += Time.deltaTime * w.GetAnimationSpeed();
            }
        }

        public void Crashed()
        {
            Explode();
        }

        /// <summary>
        /// Ends a shift at once by snapping x to the target lane without replaying queued inputs.
        /// </summary>
        private void PrematurelyFinishTurn()
        {
            prevPos = currentPos;
            switching = false;
            transform.position = new Vector3(trackPositions[currentPos].x, transform.position.y, transform.position.z);

        }

        // Update is called once per frame
        void Update()
        {
            // Game time for tracking accumulates only while the game is not paused.
            if (!paused)
                GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);
        }

        void LateUpdate()
        {
            if (paused)
            {
                return;
            }

            // Dropping more than 0.5 below the origin counts as a crash.
            if (transform.position.y < -0.5f)
            {
                Explode();
            }
            // The booster is re-read every frame, so a booster change shows up while playing.
            UpdateBooster();





            if (bumpCD > 0)
            {
                bumpCD -= Time.deltaTime;
            }

            if (switching)
            {
                ShiftRover();
            }

            // Gravity is 20 units/s². The next y is computed first and only applied if it stays
            // above the floor.
            yVelocity -= Time.deltaTime * 20;
            float yDistance = transform.position.y + (yVelocity * Time.deltaTime);

            float floorPos;

            floorPos = w.GetFloorHeight(currentPos, false);



            // Touching or passing the current lane's floor is handled as a landing or as ground
            // contact.
            if (yDistance <= floorPos)
            {
                // If the last floor recorded was 0 and this lane's floor is 1, contact is a crash.
                // The rover is then neither snapped to the floor nor marked grounded.
                if (prevHeight == 0 && floorPos == 1)
                {
                    Explode();
                }
                else
                {
                    // Records this floor so the next contact can compare against it.
                    prevHeight = floorPos;
                    yDistance = floorPos;
                    yVelocity = 0;
                    transform.position = new Vector3(transform.position.x, yDistance, transform.position.z);
                    if (grounded == false)
                    {
                        grounded = true;

                        if (queueDuck)
                        {
                            queueDuck = false;
                            down();
                        }
                        else
                        {



                            AudioManager.Play("RR Land after jump", SoundType.SFX, 1.0f);


                            a.Rewind();
                            a.Sample();
                            a["Rover Land"].speed = w.GetAnimationSpeed();
                            a.Play("Rover Land");

                        }
                    }
                    else
                    {
                        // A grounded y strictly between 0 and 0.5 plays the ramp clip, unless the
                        // ramp clip is already playing.
                        if (yDistance > 0 && yDistance < 0.5f && !a.IsPlaying("Rover Ramp"))
                        {
                            a.Rewind();
                            a.Sample();
                            a["Rover Ramp"].speed = w.GetAnimationSpeed();
                            a.Play("Rover Ramp");
                        }
                        // The idle rocking clip restarts only when no movement, landing or duck
                        // clip is playing and no shift is running.
                        if (!a.IsPlaying("Rover Turn Left") && !a.IsPlaying("Air Turn Left") && !a.IsPlaying("Left Bump") && !a.IsPlaying("Rover Ramp") && !a.IsPlaying("Rover Rocking") && !a.IsPlaying("Rover Land") && !isDucking() && !isTurning())
                        {
                            a.Rewind();
                            a.Sample();
                            a["Rover Rocking"].speed = w.GetAnimationSpeed();
                            a.Play("Rover Rocking");
                        }
                    }
                }
            }
            else
            {
                transform.position = new Vector3(transform.position.x, yDistance, transform.position.z);
                grounded = false;
            }

            // Dirt shows only when the rover is grounded on a floor of height 0 during a live run.
            // Otherwise it is moved out of sight below.
            if (grounded && floorPos == 0 && !done)
            {
                dirtKickup.localPosition = Vector3.zero;
            }
            else
            {
                dirtKickup.localPosition = Vector3.down * 50;
            }

            floorPos = 0.0f;
            // The shadow is always placed on floor height 0, and it shrinks as the rover rises:
            // y=0 gives scale 0.5, y=2 gives 0.25, and y=4 gives 0.
            float shadowLocalScale = (2 - ((yDistance - floorPos) * 0.5f)) / 4;
            roverShadow.localScale = new Vector3(shadowLocalScale, shadowLocalScale, shadowLocalScale);
            roverShadow.position = new Vector3(roverShadow.position.x, floorPos + 0.1f, roverShadow.position.z);

            if (done)
            {
                roverShadow.gameObject.SetActive(false);
            }
            else
            {
                roverShadow.gameObject.SetActive(true);
            }


            // Each frame, the camera turns a tenth of the way from its current rotation toward
            // facing the LookAtMe point.
            Vector3 direction = roverLookAt.position - cam.position;
            Quaternion toRotation = Quaternion.LookRotation(direction);
            cam.rotation = Quaternion.Lerp(cam.rotation, toRotation, 0.1f);
        }
    }
}
