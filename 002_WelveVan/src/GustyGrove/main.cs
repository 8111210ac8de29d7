/*
 * Runs one arcade round in which a bird bounces between two scrolling stalk walls. Each side
 * switch that birdController reports through BirdSwitchedDirections raises the score and may start
 * a roof-and-floor squeeze, a wind gust or a ticket spawn. Update scrolls and recycles the eleven
 * wall slots per side, and it also moves launched thorn balls, runs the gust timer and steps the
 * squeeze phases. The score sits in an EncryptedGameVariable and sets the spawn odds
 * SetupWallPiece uses whenever a slot is rebuilt. Scene restart and pause events arrive through
 * OnRestart and OnPause, and BirdDied pauses play so that End can report the score and ticket
 * events a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALNETRO;

namespace GustyGrove
{
    public class main : MonoBehaviour
    {
        public const string KEY_1 = "winrgames-bigtime";
        public const string KEY_2 = "bubblingabyss";

        private const bool DEBUGGING = false;

        private const string wallTicketEvent = "GustyGrove-HitWall";
        private const string dodgeTicketEvent = "GustyGrove-DodgedBerry";
        private const string collectTicketEvent = "GustyGrove-CaughtTicket";

        private birdController bird;

        private TextMesh pointDisplay;
        /// <summary>
        /// Flips on every counted side switch and picks which side the wind, tickets and ball
        /// counts act on. RestartGame clears it to false.
        /// </summary>
        private bool activeLeft;
        /// <summary>
        /// Set by End after its one-second wait. From then on Update and BirdSwitchedDirections do
        /// nothing until RestartGame clears it.
        /// </summary>
        private bool failed;
        /// <summary>
        /// Starts true, so nothing moves until RestartGame runs. Scene pause events, BirdDied and
        /// the tutorial steps also set it.
        /// </summary>
        [HideInInspector] public bool paused = true;

        /// <summary>
        /// The score is kept as a string inside the encrypted variable. Writes assign
        /// EncryptedVariable and reads use GetDecryptedInt.
        /// </summary>
        private EncryptedGameVariable _score = new EncryptedGameVariable(ENCRYPTTYPE.INT);

        /// <summary>
        /// Index 0 is the left stalk and 1 the right, matching the second index of every [11, 2]
        /// array below.
        /// </summary>
        private Transform[] stalks = new Transform[2];
        private Transform[,] stalkChildren = new Transform[11, 2]; //11 stalk slots on each side
        private GameObject[,] basicChild = new GameObject[11, 2];
        private GameObject[,] thornChild = new GameObject[11, 2];
        private GameObject[,] fruitChild = new GameObject[11, 2];

        /// <summary>
        /// Slot currently highest on screen. UpdateSpikeWalls recycles it once it passes y 13, then
        /// steps this down, wrapping from 0 to 10.
        /// </summary>
        private int stalkTop = 10; //these are array indexes, not stalk slot numbers
        /// <summary>
        /// Per-side count of slots showing thorns. SetupWallPiece adds one per thorn placed and
        /// recycling subtracts it again.
        /// </summary>
        private int[] activeSpikes = new int[2];
        /// <summary>
        /// Per-side count of balls still attached. A gust needs 6 or more on the current side, and
        /// launching or recycling an attached ball takes one off.
        /// </summary>
        private int[] activeFruit = new int[2];

        private Transform topSpikes;
        private Transform bottomSpikes;
        private float initBottom;
        private float initTop;
        private ParticleSystem crunchIndicator;
        /// <summary>
        /// Squeeze target heights. Phase 1 lowers the roof to crunchTop and raises the floor to
        /// crunchBottom, phase 2 returns both to initTop and initBottom, and phase 0 is idle.
        /// </summary>
        private float crunchBottom = -15f;
        private float crunchTop = 16f;
        private int crunchPhase = 0;

        /// <summary>
        /// Seconds of gust left: BirdSwitchedDirections sets 4 and Update counts it down. While
        /// above zero it blocks new squeezes and gusts.
        /// </summary>
        private float windCD = 0f;
        /// <summary>
        /// Slot chosen for the next launch during a gust, or -1 when none is pending.
        /// </summary>
        private int windIndex = -1;
        private Animator windLeft;
        private Animator windRight;

        /// <summary>
        /// Resting local position of an attached ball, read from the first left slot. It puts
        /// launched balls back when their slot is rebuilt.
        /// </summary>
        private Vector3 fruitChildOffset;
        /// <summary>
        /// True while a ball has left its stalk and is flying across. The float array holds the
        /// spin it had when launched.
        /// </summary>
        private bool[,] mobileFruit = new bool[11, 2];
        private float[,] mobileFruitRotations = new float[11, 2];

        private ParticleSystem leafParticlesLeft;
        private ParticleSystem leafParticlesRight;

        private Animator[] leaves;

        /// <summary>
        /// The ticket counts as parked while it sits at (0, 50, 0). liveTicket lets HitTicket score
        /// it only once per spawn.
        /// </summary>
        private GameObject ticketObj;
        private AutoActiveParticle ticketParticles;
        private bool liveTicket = false;

        private bool isFirstTime;

        private Camera _camera;
        private BlurOptimizedCamera _blurCamera;

        #region Scene Management
        /// <summary>
        /// Subscribed here and removed in OnDisable, so a disabled object gets no restart or pause
        /// calls.
        /// </summary>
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
            // Clears the blur added in Awake before the new round starts.
            if (_blurCamera != null) { _blurCamera.UnBlur(0.5f); }
            RestartGame();
        }

        private void OnPause(bool isPause)
        {
            paused = isPause;
        }

        #endregion

        private void Awake()
        {
            // The camera is looked up on this same object. HitTicket also needs it for its
            // screen-point conversion.
            _camera = GetComponent<Camera>();
            if (_camera != null)
            { _blurCamera = _camera.gameObject.AddComponent<BlurOptimizedCamera>();
                if (_blurCamera != null) { _blurCamera.Blur(0.01f); }
            }

            ticketParticles = GameObject.Find("TicketParticles").GetComponent<AutoActiveParticle>();
        }

        // Use this for initialization
        void Start()
        {
            // The score starts at zero and is set as a string, since the encrypted variable takes
            // its value through that string property.
            _score.EncryptedVariable = "0";

            // Leaves the splash music running if it is already on; otherwise it swaps any playing
            // music for it.
            if (!AudioManager.IsPlaying("GG Splash Loop", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("GG Splash Loop", SoundType.MUSIC, 0.5f, false, 2);
            }
            bird = GameObject.Find("Bird").GetComponent<birdController>();
            pointDisplay = GameObject.Find("Point Display").GetComponent<TextMesh>();

            activeSpikes[0] = 0;
            activeSpikes[1] = 0;
            activeFruit[0] = 0;
            activeFruit[1] = 0;

            stalks[0] = GameObject.Find("Left Stalk").transform;
            stalks[1] = GameObject.Find("Right Stalk").transform;

            // Caches, for each slot and side, the plain stalk, thorned stalk and ball children
            // found under "Slot 1" to "Slot 11". Every thorned version starts hidden.
            for (int x = 0; x < 11; x++)
            {
                for (int y = 0; y < 2; y++)
                {
                    stalkChildren[x, y] = stalks[y].Find("Slot " + (x + 1));
                    basicChild[x, y] = stalkChildren[x, y].Find("Stalk").gameObject;
                    thornChild[x, y] = stalkChildren[x, y].Find("Stalk_With_Thorn").gameObject;
                    thornChild[x, y].SetActive(false);
                    fruitChild[x, y] = stalkChildren[x, y].Find("Thorn_Ball").gameObject;
                    mobileFruit[x, y] = false;
                    mobileFruitRotations[x, y] = 0f;
                }
            }
            fruitChildOffset = fruitChild[0, 0].transform.localPosition;

            // Builds slots 10 down to 0, the same order UpdateSpikeWalls recycles them in, so each
            // slot's thorn check sees the slots above it already set. With stalkTop at 10, index
            // runs from 10 to 0 and never drops below zero.
            for (int x = 0; x < 11; x++)
            {
                int index = stalkTop - x;
                if (index < 0) { index += 10; }
                SetupWallPiece(index, true);
            }

            // Tells the first RestartGame that Start has just built the walls.
            isFirstTime = true;

            windLeft = GameObject.Find("Wind_Left").GetComponent<Animator>();
            windRight = GameObject.Find("Wind_Right").GetComponent<Animator>();

            leafParticlesLeft = GameObject.Find("Gusty_Leaves_Left").GetComponent<ParticleSystem>();
            leafParticlesRight = GameObject.Find("Gusty_Leaves_Right").GetComponent<ParticleSystem>();

            GameObject tmpLeaves = GameObject.Find("Left Leaves");
            GameObject tmpLeaves2 = GameObject.Find("Right Leaves");
            // Left leaf animators fill the front of the array and right ones follow. For example,
            // 4 left and 3 right children give indices 0-3 and 4-6.
            leaves = new Animator[tmpLeaves.transform.childCount + tmpLeaves2.transform.childCount];
            for (int x = 0; x < tmpLeaves.transform.childCount; x++)
            {
                leaves[x] = tmpLeaves.transform.GetChild(x).GetComponent<Animator>();
            }
            for (int x = tmpLeaves.transform.childCount; x < leaves.Length; x++)
            {
                leaves[x] = tmpLeaves2.transform.GetChild(x - tmpLeaves.transform.childCount).GetComponent<Animator>();
            }

            topSpikes = GameObject.Find("Roof").transform;
            bottomSpikes = GameObject.Find("Floor").transform;
            // Starting heights that squeeze phase 2 and RestartGame return the roof and floor to.
            initBottom = bottomSpikes.transform.position.y;
            initTop = topSpikes.transform.position.y;
            ticketObj = GameObject.Find("Ticket");
        }

        void SetupWallPiece(int index, bool startFlag = false)
        {
            // Rebuilds one slot on both sides. It resets the ball to its resting pose with a
            // random spin, rolls for thorns and a ball from score-based odds, applies the tutorial
            // and first-build overrides, and updates the per-side counters. startFlag marks builds
            // from Start or RestartGame, which keep the right wall free of thorns.
            int spikeSpawnMax = 0;
            int fruitSpawnMax = 0;
            int score = _score.GetDecryptedInt;

            // Odds are out of 10 per side. For example, score 15 gives a 5 in 10 thorn roll and a
            // 4 in 10 ball roll. From 75 up, thorns win every roll, though the neighbour check can
            // still refuse them.
            if (score < 10)
            {
                spikeSpawnMax = 3;
                fruitSpawnMax = 3;
            }
            else if (score < 20)
            {
                spikeSpawnMax = 5;
                fruitSpawnMax = 4;
            }
            else if (score < 35)
            {
                spikeSpawnMax = 8;
                fruitSpawnMax = 6;
            }
            else if (score < 75)
            {
                spikeSpawnMax = 8;
                fruitSpawnMax = 8;
            }
            else
            {
                spikeSpawnMax = 10;
                fruitSpawnMax = 8;
            }

            for (int i = 0; i < 2; i++)
            {
                // A ball launched by wind stays wherever it flew, so its pose is restored here
                // before the slot is reused.
                fruitChild[index, i].transform.localPosition = fruitChildOffset;
                fruitChild[index, i].transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));

                bool spikeFlag = false; //have spikes, or not?
                bool fruitFlag = false;

                //spike generation vv
                int rand = Random.Range(0, 10);
                if (rand < spikeSpawnMax)
                {
                    // Checks the three indices after this one, wrapping at 11. Slots are rebuilt
                    // in falling index order, so those are the ones already placed above it, and
                    // thorns go here only if one of them is bare. With slots 5, 6 and 7 all
                    // thorned, slot 4 stays plain.
                    for (int x = index + 1; x < index + 4; x++)
                    {
                        int realIndex = x % 11; //array index
                        if (!thornChild[realIndex, i].activeSelf)
                        {
                            spikeFlag = true;
                            break;
                        }
                    }
                }

                //fruit generation vv
                rand = Random.Range(0, 10);
                if (rand < fruitSpawnMax)
                {
                    fruitFlag = true;
                }

                // The tutorial overrides the rolls. In step 0 only slot index 2 gets thorns, and
                // on a first build only on the left, with no balls at all; in later steps nothing
                // spawns.
                if (SceneManager.Instance.CheckTutorial())
                {
                    if (SceneManager.Instance.tutorialStep == 0)
                    {
                        if (index == 2)
                        {
                            if(!(startFlag && i==1))
                            {
                                spikeFlag = true;
                                fruitFlag = false;
                            }
                            else
                            {
                                spikeFlag = false;
                                fruitFlag = false;
                            }
                        }
                        else
                        {
                            spikeFlag = false;
                            fruitFlag = false;
                        }
                    }
                    else
                    {
                        spikeFlag = false;
                        fruitFlag = false;
                    }
                }

                if (spikeFlag)
                {
                    // startFlag keeps the right side plain even when thorns were chosen, and such
                    // a slot is not counted.
                    if(!(startFlag && i == 1))
                    {
                        activeSpikes[i]++;
                        thornChild[index, i].SetActive(true);
                        basicChild[index, i].SetActive(false);
                    }
                    else
                    {
                        thornChild[index, i].SetActive(false);
                        basicChild[index, i].SetActive(true);
                    }
                }
                else
                {
                    thornChild[index, i].SetActive(false);
                    basicChild[index, i].SetActive(true);
                }

                if (fruitFlag)
                {
                    // The collider stays off while the ball is attached. Update turns it on when a
                    // gust launches the ball.
                    activeFruit[i]++;
                    fruitChild[index, i].SetActive(true);
                    fruitChild[index, i].GetComponent<Collider2D>().enabled = false;//not fruit ninja style while attached
                }
                else
                {
                    fruitChild[index, i].SetActive(false);
                }
            }
        }

        public void BirdSwitchedDirections() //call this from birdController.cs on each side switch
        {
            // Ignored once End has set failed, so late bounces add no score.
            if (failed)
            {
                return;
            }
            // Reads the score, adds one and writes it back. For example, 19 becomes 20, which
            // updates the display and moves SetupWallPiece to its next odds tier.
            int score = _score.GetDecryptedInt;
            score++;
            _score.EncryptedVariable = string.Empty + score;
            activeLeft = !activeLeft;
            pointDisplay.text = "" + score;

            //see if roof/floor crunch is called for, then do it
            bool activateSpikePile = true;
            // Looks at a single slot, five past stalkTop with wrap; for example, stalkTop 10
            // checks index 4. Thorns on either side there cancel the squeeze.
            for (int x = 0; x < 1; x++)
            {
                int index = (stalkTop + 5 + x) % 11;
                if (thornChild[index, 0].activeSelf || thornChild[index, 1].activeSelf)
                {
                    activateSpikePile = false;
                }
            }
            if (score < 20)
            {
                activateSpikePile = false;
            }
            // From score 20, with no squeeze running and no gust, a squeeze starts 2 times in 5,
            // since Random.Range(0, 5) gives 0 to 4.
            if (activateSpikePile && crunchPhase == 0 && windCD <= 0f)
            {
                int rand = Random.Range(0, 5);
                if (rand < 2)
                {
                    AudioManager.Play("GG Walls Shrink", SoundType.SFX, 1.0f, null, false, false, false, 2f, 2f);
                    crunchPhase = 1;
                }
            }

            //see if wind is called for, then do it
            bool callWind = true;
            // A gust needs at least 6 attached balls on the side activeLeft selects and a score of
            // 35 or more. It cannot start during a squeeze or another gust, including a squeeze
            // started just above in this same call.
            if ((activeLeft && activeFruit[0] < 6) || (!activeLeft && activeFruit[1] < 6))
            {
                callWind = false;
            }
            if (score < 35)
            {
                callWind = false;
            }
            if (callWind && crunchPhase == 0 && windCD <= 0f)
            {
                AudioManager.Play("GG Wind", SoundType.SFX, 1.0f, null, false, false, false, 2f, 2f);
                if (activeLeft)
                {
                    windLeft.Play("Gust");
                    leafParticlesLeft.Play();
                }
                else
                {
                    windRight.Play("Gust");
                    leafParticlesRight.Play();
                }
                // Four seconds. Ball launches only begin once this falls below 3 in Update.
                windCD = 4f;
            }

            // A ticket spawns only while parked at (0, 50, 0), with a 1 in 2 chance. It appears at
            // x -3 or 3 on the selected side, at a random height between -3 and 7.5.
            if (ticketObj.transform.position == Vector3.up * 50f && Random.Range(0, 2) == 1)
            {   //should we spawn a ticket?
                if (activeLeft)
                {
                    ticketObj.transform.position = new Vector3(-3f, Random.Range(-3f, 7.5f), 0.0f);
                }
                else
                {
                    ticketObj.transform.position = new Vector3(3f, Random.Range(-3f, 7.5f), 0.0f);
                }
                liveTicket = true;
            }
        }

        public void BirdDied()
        {
            // Pauses play and cuts all sound. The fail jingle receives PlayMenuBGM in the argument
            // the other Play calls leave null, and End finishes the round.
            paused = true;
            AudioManager.StopSoundOfType(SoundType.SFX);
            AudioManager.StopSoundOfType(SoundType.MUSIC);
            AudioManager.Play("GG Fail Gameover B", SoundType.SFX, 1.0f, PlayMenuBGM, false, false, false, 2f, 2f);
            StartCoroutine(End());

        }
        IEnumerator End()
        {
            // Marks the game over at once, but failed is set only after the one-second wait;
            // paused already stops Update in between.
            TALNETRO.SceneManager.Instance.GameIsAlreadyOver = true;
            yield return new WaitForSeconds(1f);
            failed = true;

            // Queues one wall event per whole ticket earned. For example, score 12 with a factor
            // of 0.5 gives 6 calls, and a result of 0 or less queues none.
            int scoreTicketAmount = Mathf.FloorToInt(_score.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor);
            if (scoreTicketAmount > 0)
            {
                for (int i = 0; i < scoreTicketAmount; i++)
                {
                    ScoreManager.Instance.QueueGameTickets(wallTicketEvent, _score.GetDecryptedInt,
                        GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, false, false);
                }
            }

            // The final score goes on the tracker before GameOver receives the encrypted variable
            // itself.
            GamePlayTracker.Instance.GameScore = _score.GetDecryptedInt;
            SceneManager.Instance.GameOver(_score, wallTicketEvent);
        }
        public void PlayMenuBGM()
        {
            AudioManager.StopSoundOfType(SoundType.MUSIC);
            AudioManager.PlayLoop("GG score BGM Loop", SoundType.MUSIC, 0.5f, false, 2);
        }

        public void HitTicket()
        {
            // Counts a ticket once per spawn. liveTicket is cleared first so repeat hits do
            // nothing, the burst shows where the ticket was, and the ticket's screen position goes
            // with the event. The ticket is then parked again, so BirdSwitchedDirections may spawn
            // another.
            if (!liveTicket)
            { return; }
            liveTicket = false;

            ticketParticles.transform.position = ticketObj.transform.position;
            ticketParticles.ToggleParticle(true);

            // convert to screen point
            Vector3 ticketPos = _camera.WorldToScreenPoint(ticketObj.transform.position);

            //Send Analytics
            TALNETRO.ScoreManager.Instance.QueueGameTickets(collectTicketEvent, ticketPos, _score.GetDecryptedInt,
                GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true, false);
            ticketObj.transform.position = Vector3.up * 50f;
        }

        /// <summary>
        /// Puts roof, floor, ticket, wind and launched balls back to their start state. Walls are
        /// rebuilt only after the first run, and the per-side counters are zeroed before that
        /// rebuild because SetupWallPiece increments them.
        /// </summary>
        public void RestartGame()
        {
            // Starts a new tracking session before the score and timer begin again.
            GamePlayTracker.Instance.StartTrackinNewGame();
            AudioManager.StopSoundOfType(SoundType.MUSIC);
            AudioManager.PlayLoop("GG Gameplay Loop", SoundType.MUSIC, 0.5f, false, 2);
            bird.ResetBird();
            _score.EncryptedVariable = "0";
            pointDisplay.text = "0";
            failed = false;
            activeLeft = false;
            // Phase 0 cancels any squeeze, and the roof and floor then jump back to their saved
            // heights.
            crunchPhase = 0;

            topSpikes.position = new Vector3(topSpikes.position.x, initTop, topSpikes.position.z);
            bottomSpikes.position = new Vector3(bottomSpikes.position.x, initBottom, bottomSpikes.position.z);

            ticketObj.transform.position = Vector3.up * 50f;

            leafParticlesLeft.Stop();
            leafParticlesRight.Stop();
            windCD = 0f;

            // Launched balls stop flying. Their positions are restored when SetupWallPiece
            // rebuilds their slot.
            for (int x = 0; x < 11; x++)
            {
                mobileFruit[x, 0] = false;
                mobileFruit[x, 1] = false;
                mobileFruitRotations[x, 0] = 0f;
                mobileFruitRotations[x, 1] = 0f;
            }

            if (isFirstTime)
            {
                isFirstTime = false;
            }
            else
            {
                activeSpikes[0] = 0;
                activeSpikes[1] = 0;
                activeFruit[0] = 0;
                activeFruit[1] = 0;
                for (int x = 0; x < 11; x++)
                {
                    SetupWallPiece(x, true);
                }
            }
            // Play resumes only after everything above has been reset.
            paused = false;
        }

        void UpdateSpikeWalls()
        {
            // Both stalks scroll up 0.6 units per second. Once the top slot passes y 13, its
            // thorns and still-attached ball come off the counts, it moves 22 units down and is
            // rebuilt with fresh rolls, and stalkTop steps to the next slot, wrapping from 0 to
            // 10.
            stalks[0].Translate(Vector3.up * 0.6f * Time.deltaTime);
            stalks[1].Translate(Vector3.up * 0.6f * Time.deltaTime);

            // In tutorial steps after the first, play pauses for the next prompt while slot index
            // 2's left thorns are between y -3.5 and -2.
            if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.tutorialStep > 0)
            {
                if (thornChild[2, 0].transform.position.y >= -3.5)
                {
                    if (thornChild[2, 0].transform.position.y < -2)
                    {
                        paused = true;
                        SceneManager.Instance.ShowInGameTutorial(false);
                    }
                }
            }

            if (stalkChildren[stalkTop, 0].position.y > 13f)
            {
                for (int i = 0; i < 2; i++)
                {
                    if (thornChild[stalkTop, i].activeSelf)
                    {
                        activeSpikes[i]--;
                    }
                    if (fruitChild[stalkTop, i].activeSelf)
                    {
                        // Only a ball still beside its stalk is subtracted. One launched by a gust
                        // was already taken off when it was chosen.
                        if ((i == 0 && fruitChild[stalkTop, i].transform.position.x < -5f) ||
                            (i == 1 && fruitChild[stalkTop, i].transform.position.x > 5f))
                        {
                            activeFruit[i]--;
                        }
                    }
                    stalkChildren[stalkTop, i].Translate(Vector3.down * 22f);
                }
                // Rebuilt without startFlag, so the right side can now get thorns.
                SetupWallPiece(stalkTop);
                stalkTop--;
                if (stalkTop < 0)
                {
                    stalkTop = 10;
                }
            }
        }

        IEnumerator WaitForTutorial()
        {
            yield return new WaitForSeconds(2.0f);
        }

        public bool IsEnter()
        {
            // True only in the frame the primary mouse button goes down.
            return Input.GetMouseButtonDown(0);
        }

        /// <summary>
        /// Unpaused time spent in tutorial step 0. After 1 second, play pauses to show the prompt
        /// and this resets.
        /// </summary>
        private float _delta;

        // Update is called once per frame
        void Update()
        {

            // Each frame: stop if failed. While paused, only the tutorial click is checked.
            // Otherwise time is tracked, tutorial step 0 holds the walls still, and then the
            // walls, flying balls, gust and squeeze update in turn.
            if (failed)
            {
                return;
            }
            if (paused)
            {
                if (SceneManager.Instance.CheckTutorial())
                {
                    if (SceneManager.Instance.IsTutorialReady())
                    {
                        // A click once the tutorial is ready resumes play and completes the
                        // current step.
                        if(IsEnter())
                        {
                            paused = false;
                            SceneManager.Instance.FinishedStepTutorial(true);
                        }
                    }
                }
                return;
            }
            //timer
            GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);

            //Gusty tutorial code
            if (SceneManager.Instance.CheckTutorial())
            {
                if (SceneManager.Instance.tutorialStep == 0)
                {
                    if(_delta >= 1)
                    {
                        _delta = 0;
                        paused = true;
                        SceneManager.Instance.ShowInGameTutorial(false);
                    }
                    else
                    {
                        _delta += Time.deltaTime;
                    }
                    return;
                }
            }


            UpdateSpikeWalls();

            // Flying balls move 15 units per second toward the other side, spinning at their
            // stored rate per 20 ms of frame time. Crossing x 0 between y -6 and 10 queues one
            // dodge event, and past x 10 (left) or -10 (right) the ball stops moving.
            for (int i = 0; i < 11; i++)
            {
                if (mobileFruit[i, 0])
                {
                    float oldPos = fruitChild[i, 0].transform.position.x;
                    fruitChild[i, 0].transform.Translate(Vector3.right*15f * Time.deltaTime, Space.World);
                    fruitChild[i, 0].transform.Rotate(Vector3.forward * mobileFruitRotations[i, 0] * (Time.deltaTime / 0.020f), Space.World);

                    if (oldPos < 0 && fruitChild[i, 0].transform.position.x > 0)
                    {
                        if (fruitChild[i, 0].transform.position.y > -6 && fruitChild[i, 0].transform.position.y < 10)
                        {
                            TALNETRO.ScoreManager.Instance.QueueGameTickets(dodgeTicketEvent, _score.GetDecryptedInt,
                            GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true, false
                            );
                        }
                    }

                    if (fruitChild[i, 0].transform.position.x > 10)
                    {
                        mobileFruit[i, 0] = false;
                        mobileFruitRotations[i, 0] = 0f;
                    }
                }
                if (mobileFruit[i, 1])
                {
                    float oldPos = fruitChild[i, 1].transform.position.x;
                    fruitChild[i, 1].transform.Translate(Vector3.left*15f * Time.deltaTime, Space.World);
                    fruitChild[i, 1].transform.Rotate(Vector3.forward * mobileFruitRotations[i, 1] * (Time.deltaTime / 0.020f), Space.World);

                    if (oldPos > 0 && fruitChild[i, 1].transform.position.x < 0)
                    {
                        if (fruitChild[i, 1].transform.position.y > -6 && fruitChild[i, 1].transform.position.y < 10)
                        {
                            TALNETRO.ScoreManager.Instance.QueueGameTickets(dodgeTicketEvent, _score.GetDecryptedInt,
                             GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true, false
                             );
                        }
                    }

                    if (fruitChild[i, 1].transform.position.x < -10)
                    {
                        mobileFruit[i, 1] = false;
                        mobileFruitRotations[i, 1] = 0f;
                    }
                }
            }

            //wind effects vvv
            if (windCD > 0)
            {
                // While the gust lasts, all leaves play their animation every frame and the bird
                // is flagged as in the wind.
                for (int i = 0; i < leaves.Length; i++)
                {
                    leaves[i].Play("leaf");
                }
                bird.inWindTunnel = true;
                // Comparing the remainder before and after the decrement shows when windCD crosses
                // a multiple of 0.5. For example, 2.51 gives 0.01, then 2.49 gives 0.49, which is
                // larger. Below 3 this launches a ball at 3.0, 2.5, 2.0, 1.5, 1.0 and 0.5. At the
                // last crossing into negatives the remainder is negative, so it does not trigger.
                float cooldown = windCD % 0.5f;
                windCD -= Time.deltaTime;
                if(windCD < 0)
                {
                    leafParticlesLeft.Stop();
                    leafParticlesRight.Stop();
                }

                if (windCD < 3)
                {
                    if (windCD % 0.5f > cooldown)
                    {
                        AudioManager.Play("GG Spike Ball Detach", SoundType.SFX, 1.0f, null, false, false, false, 2f, 2f);
                        if (activeLeft)
                        {
                            // Starts at a random slot and walks up to 11 slots, with wrap, looking
                            // for a ball still attached on the left. If none is found, the walk
                            // ends back at the starting slot, which is chosen anyway, and the
                            // count drops by one either way.
                            int index = UnityEngine.Random.Range(0, 11);
                            for (int x = 0; x < 11; x++)
                            {
                                if (fruitChild[index, 0].activeSelf)
                                {
                                    if (fruitChild[index, 0].transform.position.x < -5f)
                                    {
                                        break;
                                    }
                                }
                                index = (index + 1) % 11;
                            }
                            windIndex = index;
                            activeFruit[0]--;
                        }
                        else
                        {
                            int index = UnityEngine.Random.Range(0, 11);
                            for (int x = 0; x < 11; x++)
                            {
                                if (fruitChild[index, 1].activeSelf)
                                {
                                    if (fruitChild[index, 1].transform.position.x > 5f)
                                    {
                                        break;
                                    }
                                }
                                index = (index + 1) % 11;
                            }
                            windIndex = index;
                            activeFruit[1]--;
                        }
                    }
                    else
                    {
                        // Between crossings the chosen ball shakes with a new random spin of up to
                        // 30 degrees per 20 ms while the remainder is above 0.2. It then launches
                        // with its last spin and its collider enabled, giving about 0.3 seconds of
                        // shaking per choice.
                        if (windIndex != -1)
                        {
                            if (activeLeft)
                            {
                                if (windCD % 0.5f > 0.2f)
                                {
                                    float spinning = Random.Range(-30f, 30f);
                                    fruitChild[windIndex, 0].transform.Rotate(Vector3.forward * spinning * (Time.deltaTime / 0.020f), Space.World);
                                    mobileFruitRotations[windIndex, 0] = spinning;
                                }
                                else
                                {
                                    mobileFruit[windIndex, 0] = true;
                                    fruitChild[windIndex, 0].GetComponent<Collider2D>().enabled = true; //fruit ninja style
                                    windIndex = -1;
                                }
                            }
                            else
                            {

                                if (windCD % 0.5f > 0.2f)
                                {
                                    float spinning = Random.Range(-30f, 30f);
                                    fruitChild[windIndex, 1].transform.Rotate(Vector3.forward * spinning * (Time.deltaTime / 0.020f), Space.World);
                                    mobileFruitRotations[windIndex, 1] = spinning;
                                }
                                else
                                {
                                    mobileFruit[windIndex, 1] = true;
                                    fruitChild[windIndex, 1].GetComponent<Collider2D>().enabled = true; //fruit ninja style
                                    windIndex = -1;
                                }
                            }
                        }
                    }
                }
            }
            else if (bird.inWindTunnel)
            {
                // Once the gust ends, any pending choice is dropped and the bird leaves the wind.
                windIndex = -1;
                bird.inWindTunnel = false;
            }

            //crunch
            if (crunchPhase == 1)
            {
                // Phase 1 moves the roof down and the floor up at 1 unit per second, and an
                // overshoot snaps to the target. Only the floor's snap moves on to phase 2, so the
                // phase changes once the floor has passed crunchBottom.
                if (topSpikes.position.y > crunchTop)
                {
                    topSpikes.Translate(Vector3.down * Time.deltaTime);
                }
                else if (topSpikes.position.y < crunchTop)
                {
                    topSpikes.position = new Vector3(topSpikes.position.x, crunchTop, topSpikes.position.z);
                }

                if (bottomSpikes.position.y < crunchBottom)
                {
                    bottomSpikes.Translate(Vector3.up * Time.deltaTime);
                }
                else if (bottomSpikes.position.y > crunchBottom)
                {
                    bottomSpikes.position = new Vector3(bottomSpikes.position.x, crunchBottom, bottomSpikes.position.z);
                    crunchPhase++;
                    AudioManager.Play("GG Walls Expand", SoundType.SFX, 1.0f, null, false, false, false, 2f, 2f);
                }
            }
            else if (crunchPhase == 2)
            {
                // Phase 2 moves both back toward their saved heights. The floor's snap at
                // initBottom ends the squeeze by returning to phase 0.
                if (topSpikes.position.y < initTop)
                {
                    topSpikes.Translate(Vector3.up * Time.deltaTime);
                }
                else if (topSpikes.position.y > initTop)
                {
                    topSpikes.position = new Vector3(topSpikes.position.x, initTop, topSpikes.position.z);
                }

                if (bottomSpikes.position.y > initBottom)
                {
                    bottomSpikes.Translate(Vector3.down * Time.deltaTime);
                }
                else if (bottomSpikes.position.y < initBottom)
                {
                    bottomSpikes.position = new Vector3(bottomSpikes.position.x, initBottom, bottomSpikes.position.z);
                    crunchPhase = 0;
                }
            }
        }
    }
}
