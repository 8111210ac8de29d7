/*
 * Runs the tunnel game on the camera object it sits on. Play moves forward in sections of 210
 * units, loads one of five stations for each section, and spawns panels for the player to break
 * before a countdown ends. The game is lost when a section closes with too few panels broken. The
 * broken and required counts are kept as encrypted strings and decrypted on every read. Scene
 * events restart and pause it, and broken tiles report back through the public Smashed methods.
 * Update alternates between an advance phase, where the camera travels and the station is swapped,
 * and a play phase, where the timer runs, panels spawn and the section ends. Start must run before
 * RestartGame, because the restart uses the objects Start looks up.
 */
using UnityEngine;
using System.Collections;

namespace WelveVan
{
    public class newGameControl : MonoBehaviour
    {
        // for encryption variables
        public const string KEY_1 = "ENCRYPTION_KEY_1_PLACEHOLDER";
        public const string KEY_2 = "ENCRYPTION_KEY_2_PLACEHOLDER";

        /// <summary>
        /// Shared multiplier that stationA reads when moving panels. It is 1 in normal play and is
        /// raised to 3 while a section is ending.
        /// </summary>
        public static float speedFactor = 1.0f;

        /// <summary>
        /// Event names passed to ScoreManager when queuing tickets, for the end-of-game score
        /// tickets and for ticket tiles.
        /// </summary>
        string scorePanelEvent = "WelveVan-ScoreEvent";
        string ticketPanelEvent = "WelveVan-TicketEvent";
        /// <summary>
        /// Starts true, so Update does nothing until RestartGame or an unpause. stationA also sets
        /// it during the tutorial.
        /// </summary>
        public bool paused = true;

        /// <summary>
        /// Children of PanelPool in child order, the same order stationA uses, so a panel index
        /// from a station names the same object here. A panel's first child is its tile, and that
        /// tile's active flag marks a live panel.
        /// </summary>
        private GameObject[] panels;

        private materialManager matMan;
        private newThrowControl throwC;

        private Transform tunnelTrack;
        private Transform stationBase;
        private station[] stations;
        /// <summary>
        /// A value of -1 means no station is loaded yet, which lets the first swap skip
        /// UnloadStation.
        /// </summary>
        private int stationIndex = -1;
        /// <summary>
        /// Camera z that triggers the next station swap, next to the z the camera travels to. Both
        /// drop by 210 per section. Example: the first LoadNextSection sets the target to 36.9, and
        /// the swap fires once z passes below 210. The swap point then becomes 0 and the next
        /// target becomes -173.1.
        /// </summary>
        private float stationChangePos = 210.0f;
        private float targetPos = 246.9f;
        private Transform stationDoor;

        /// <summary>
        /// True while the camera travels to the next section. It keeps throwing off on unpause and
        /// stops LoadNextSection from shifting twice.
        /// </summary>
        private bool advancePhase;
        /// <summary>
        /// Set once the quota is met, which ends the section early as a timer at zero would.
        /// </summary>
        private bool brokeEnoughToContinue;
        /// <summary>
        /// Broken and required panel counts for the current section, stored encrypted.
        /// </summary>
        private string amtBroke;
        private string amtRequired;

        private TextMesh scoreText;
        private TextMesh timeText;
        private TALNETRO.EncryptedGameVariable score = new TALNETRO.EncryptedGameVariable(TALNETRO.ENCRYPTTYPE.INT);
        /// <summary>
        /// Section length in real seconds; timeForSection counts down from this value.
        /// </summary>
        private float startTimeForSection = 30.0f;
        private float timeForSection = 30.0f;
        /// <summary>
        /// True from arrival at a station until CompletedSection runs. This makes the section
        /// complete only once and stops UpdateStation afterwards.
        /// </summary>
        private bool stationActive = false;

        /// <summary>
        /// Delay between panel spawns, in seconds of game time.
        /// </summary>
        private float panelCD = 0.0f;
        private bool lost = false;
        private Animator endgameDoors;
        /// <summary>
        /// Sections entered so far. It picks the station and the colour level, and RestartGame
        /// resets it to 0.
        /// </summary>
        private int sectionsComplete;

        private Transform panelsGauge;
        private Transform timeGauge;
        private TextMesh timeGaugeText;
        private TextMesh panelsGaugeText;
        private UnityEngine.Color timeStartCol;
        private UnityEngine.Color timeEndCol;

        /// <summary>
        /// Doorway objects on the station door and on Wall_With_Door, which get recoloured each
        /// section.
        /// </summary>
        private GameObject[] doorRenders = new GameObject[4];

        private UnityEngine.Camera _camera;
        private TALNETRO.BlurOptimizedCamera _blurCamera;

        // Use this for initialization
        void Awake () 
        {
            // Adds a blur component to the UI camera, if one exists, and blurs it. OnRestart
            // unblurs it.
            if(GameObject.Find("UI Camera") != null)
                _camera = GameObject.Find("UI Camera").GetComponent<Camera>();

            if (_camera != null)
            {
                _blurCamera = _camera.gameObject.AddComponent<TALNETRO.BlurOptimizedCamera>();
                if (_blurCamera != null)
                    _blurCamera.Blur(0.01f);

            }
        }

        void OnEnable()
        {
            // Subscribed only while enabled, so a disabled controller ignores restart and pause.
            TALNETRO.Scene.onRestart += OnRestart;
            TALNETRO.Scene.onPause += OnPause;
        }

        void OnDisable()
        {
            TALNETRO.Scene.onRestart -= OnRestart;
            TALNETRO.Scene.onPause -= OnPause;
        }

        void OnRestart()
        {
            // Switches to the level music only when it isn't already playing, so a restart doesn't
            // cut into the loop.
            if (!AudioManager.IsPlaying("CS Level1 BGM LOOP", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("CS Level1 BGM LOOP", SoundType.MUSIC, 0.5f);
            }

            if(_blurCamera != null)
                _blurCamera.UnBlur(0.5f);

            RestartGame();
        }

        void OnPause(bool isPause)
        {
            paused = isPause;

            // Paused screens run at time scale 1, and resumed play runs at 2, which the timer
            // divides back out. Throwing comes back only when no advance is under way.
            if (paused)
            {
                throwC.canThrow = false;
                Time.timeScale = 1.0f;
            }
            else
            {
                // Reapplies the ball material so a character chosen while paused takes effect.
                throwC.SetBallMaterial();
                if(!advancePhase)
                    throwC.canThrow = true;
                Time.timeScale = 2.0f;
            }
        }

        // Use this for initialization
        void Start()
        {
            if (!AudioManager.IsPlaying("CS Splash BGM LOOP", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("CS Splash BGM LOOP", SoundType.MUSIC, 0.5f);
            }

            // load the encrypted data
            amtBroke = TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, 0);
            // The first section's quota is 0 broken out of 5 required.
            amtRequired = TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, 5);

            score.EncryptedVariable = "0";

            tunnelTrack = GameObject.Find("Track").transform;
            stationBase = GameObject.Find("Stations").transform;
            // Fixed five slots; GetStationNum returns indexes into this array.
            stations = new station[5];
            stations[0] = stationBase.transform.Find("Station_A").gameObject.GetComponent<stationA>();
            stations[1] = stationBase.transform.Find("Station_B").gameObject.GetComponent<stationB>();
            stations[2] = stationBase.transform.Find("Station_C").gameObject.GetComponent<stationC>();
            stations[3] = stationBase.transform.Find("Station_D").gameObject.GetComponent<stationD>();
            stations[4] = stationBase.transform.Find("Station_E").gameObject.GetComponent<stationE>();
            stationDoor = GameObject.Find("Station Door").transform;

            doorRenders[0] = stationDoor.transform.Find("Doorway_Left").gameObject;
            doorRenders[1] = stationDoor.transform.Find("Doorway_Right").gameObject;

            GameObject wall = GameObject.Find("Wall_With_Door");
            doorRenders[2] = wall.transform.Find("Doorway_Left").gameObject;
            doorRenders[3] = wall.transform.Find("Doorway_Right").gameObject;

            Transform p = GameObject.Find("PanelPool").transform;
            panels = new GameObject[p.childCount];
            for(int i = 0; i < p.childCount; i++)
            {
                panels[i] = p.GetChild(i).gameObject;
                // Every tile starts hidden; a station shows tiles one at a time through
                // StartPanel.
                panels[i].transform.GetChild(0).gameObject.SetActive(false);
            }

            scoreText = GameObject.Find("ScoreText").GetComponent<TextMesh>();
            scoreText.text = score.GetDecryptedInt + "";

            matMan = GameObject.Find("MaterialManager").GetComponent<materialManager>();

            panelsGauge = GameObject.Find("Panels_Guage").transform;
            timeGauge = GameObject.Find("Time_Guage").transform;

            panelsGaugeText = GameObject.Find("PanelGaugeText").GetComponent<TextMesh>();
            timeGaugeText = GameObject.Find("TimeGaugeText").GetComponent<TextMesh>();

            // The timer gauge fades from this starting colour toward red as time runs out.
            timeStartCol = timeGauge.GetComponent<Renderer>().material.color;
            timeEndCol = new UnityEngine.Color(1.0f, 0.0f, 0.0f);

            endgameDoors = GameObject.Find("EndDoorPanels").GetComponent<Animator>();

            throwC = GetComponent<newThrowControl>();
            throwC.SetBallMaterial();
        }

        void UpdateTimer()
        {
            // Example: with 15 of 30 seconds left, percent is 0.5, the gauge turns to -135 degrees
            // and is half red, and the text reads ":15". Full time gives -180 degrees and zero
            // time gives -90. The text truncates, so 12.7 shows ":12".
            float percent = timeForSection/startTimeForSection;
            timeGauge.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -180.0f + ((1.0f-percent)*90.0f)));
            timeGauge.GetComponent<Renderer>().material.color = UnityEngine.Color.Lerp(timeStartCol, timeEndCol, 1.0f - percent);
            timeGaugeText.text = ":" + ((int)timeForSection);
        }

        void RefreshPanelCounters()
        {
            // The gauge angle is broken/required times 90, and the text shows how many are left.
            // Example: 2 of 5 gives 36 degrees and "3". The required count starts at 5 and only
            // grows, so the division never sees zero.
            int b = TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, amtBroke);
            int a = TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, amtRequired);

            int subT = a - b;

            float percent = (float)b/(float)a;
            panelsGauge.rotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, ((percent)*90.0f)));
            panelsGaugeText.text = string.Empty + subT;
        }

        void LoadNextSection()
        {
            // Does nothing while an advance is under way, so the track and the target move only
            // once per section.
            if(!advancePhase)
            {
                AudioManager.Play("CS StartLevel Tunnel Anim Short", SoundType.SFX);
                brokeEnoughToContinue = false;
                timeForSection = startTimeForSection;
                UpdateTimer();

                // The track moves back one section length, matching the later moves of the
                // stations and the door.
                tunnelTrack.transform.Translate(Vector3.forward*-210.0f);
                targetPos -= 210.0f;
                advancePhase = true;
                speedFactor = 1.0f;
            }
        }

        /// <summary>
        /// Update calls this once per section, after every tile is gone. If the quota is met, the
        /// next advance starts, the broken count resets and the quota rises by one (5, then 6, then
        /// 7). If not, the game is marked lost and the end doors close; Update starts End once they
        /// reach Closed_Idle.
        /// </summary>
        void CompletedSection()
        {
            int b = TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, amtBroke);
            int a = TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, amtRequired);

            if(b >= a)
            {
                LoadNextSection();

                b = 0;
                a += 1;
                amtBroke = TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, b);
                amtRequired = TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, a);

                RefreshPanelCounters();
            }
            else
            {
                Debug.Log("Lost Game");
                lost = true;

                if (endgameDoors.GetCurrentAnimatorStateInfo(0).IsName("Open_Idle"))
                {
                    endgameDoors.Play("Closing");
                }
            }
        }

        /// <summary>
        /// Zeroing the timer ends the section on the next play-phase Update. It counts as a loss
        /// unless the quota was already met.
        /// </summary>
        public void SmashedHostileTile()
        {
            AudioManager.Play("CS Level Complete Alarm", SoundType.SFX);
            timeForSection = 0.0f;
        }

        /// <summary>
        /// Resets the run to section zero and starts the first advance. That advance waits in
        /// Update until the end doors finish Opening and reach Open_Idle.
        /// </summary>
        public void RestartGame()
        {
            TALNETRO.GamePlayTracker.Instance.StartTrackinNewGame();
            brokeEnoughToContinue = false;

            Time.timeScale = 2.0f;
            lost = false;
            sectionsComplete = 0;
            // Skipped if an earlier advance is still under way. It reads none of the counters
            // reset below.
            LoadNextSection();

            // resetting the game variables
            amtBroke = TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, 0);
            amtRequired = TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, 5);
            RefreshPanelCounters();
            Debug.Log("RestartGame 3");

            score.EncryptedVariable = "0";
            scoreText.text ="0";

            speedFactor = 1.0f;
            endgameDoors.Play("Opening");
            paused = false;
        }

        public void SmashedTicketTile(int amt, Vector3 pos)
        {
            AudioManager.Play("Cs Ticket Fly Up", SoundType.SFX);
            // The world position becomes a screen point through this object's camera before being
            // passed with the ticket event.
            Vector3 screenPoint = GetComponent<Camera>().WorldToScreenPoint(pos);
            TALNETRO.ScoreManager.Instance.QueueGameTickets(ticketPanelEvent, screenPoint, score.GetDecryptedInt, TALNETRO.GamePlayTracker.Instance.GamePlayID, TALNETRO.GamePlayTracker.Instance.GamePlayTime, TALNETRO.GamePlayTracker.Instance.CharacterID, true);
        }

        public void SmashedTile()
        {
            // Decrypts, adds one and re-encrypts, so the count is never kept in a plain field.
            amtBroke = TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, amtBroke) + 1);

            int cScore = score.GetDecryptedInt;
            cScore += 1;
            score.EncryptedVariable = string.Empty + cScore;
            scoreText.text = cScore + string.Empty;

            RefreshPanelCounters();

            int b = TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, amtBroke);
            int a = TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, amtRequired);

            // Meeting the quota makes Update end the section on its next play-phase frame.
            if(b >= a)
            {
                brokeEnoughToContinue = true;
            }
            // In a ready tutorial, breaking a tile turns off throwing and completes the current
            // tutorial step.
            if (TALNETRO.SceneManager.Instance.CheckTutorial() && TALNETRO.SceneManager.Instance.IsTutorialReady())
            {
                SetThrowable(false);
                TALNETRO.SceneManager.Instance.FinishedStepTutorial(true);
                paused = false;
            }
        }

        public void SetThrowable(bool canThrow)
        {
            throwC.canThrow = canThrow;
        }

        void RandomizePanel(int index)
        {
            // Range gives 0 to 9. Values 0 and 1 (20%) make a hostile tile, 2 and 3 (20%) a ticket
            // tile, and 4 to 9 (60%) a normal tile. Tutorial step 0 forces 5, a normal tile; any
            // later step forces 0, a hostile tile.
            int rand = Random.Range(0, 10);
            if (TALNETRO.SceneManager.Instance.CheckTutorial())
            {
                if (TALNETRO.SceneManager.Instance.tutorialStep == 0)
                {
                    rand = 5;
                }
                else
                {
                    rand = 0;
                }
            }

            if(rand < 2)
            {
                Material[] hostileMat = matMan.GetHostileMaterial();
                panels[index].transform.GetChild(0).gameObject.GetComponent<newBreakable>().SetValues(hostileMat, true, 0);
            }
            else if(rand >= 2 && rand < 4)
            {
                Material[] ticketMat = matMan.GetSingleTicketMaterial();
                panels[index].transform.GetChild(0).gameObject.GetComponent<newBreakable>().SetValues(ticketMat, false, 1);
            }
            else
            {
                Material[] normMat = matMan.GetRandomMaterial();
                panels[index].transform.GetChild(0).gameObject.GetComponent<newBreakable>().SetValues(normMat, false, 0);
            }
        }

        /// <summary>
        /// Runs the game over once per loss. StartCoroutine runs up to the first yield at once, and
        /// lost is cleared before that yield, so Update's later frames don't start a second run.
        /// </summary>
        IEnumerator End()
        {
            if (lost == true)
            {
                TALNETRO.SceneManager.Instance.GameIsAlreadyOver = true;
                lost = false;
                yield return new WaitForSeconds(0.5f);

                if (!AudioManager.IsPlaying("CS Score BGM LOOP", SoundType.MUSIC))
                {
                    AudioManager.StopSoundOfType(SoundType.MUSIC);
                    AudioManager.PlayLoop("CS Score BGM LOOP", SoundType.MUSIC, 0.5f);
                }
                
                Time.timeScale = 1.0f;

                // Example: a score of 37 with a factor of 0.2 gives floor(7.4) = 7 ticket queue
                // calls.
                int scoreTicketAmount = Mathf.FloorToInt((score.GetDecryptedInt) * (TALNETRO.ScoreManager.Instance.ScoreEventFactor));
                if (scoreTicketAmount > 0)
                {
                    for (int i = 0; i < scoreTicketAmount; ++i)
                    {
                        TALNETRO.ScoreManager.Instance.QueueGameTickets(scorePanelEvent, score.GetDecryptedInt, TALNETRO.GamePlayTracker.Instance.GamePlayID, TALNETRO.GamePlayTracker.Instance.GamePlayTime, TALNETRO.GamePlayTracker.Instance.CharacterID, false);
                    }
                }

                TALNETRO.GamePlayTracker.Instance.GameScore = score.GetDecryptedInt;

                TALNETRO.SceneManager.Instance.GameOver(score, scorePanelEvent);
            }
        }

        /// <summary>
        /// The first 15 sections use stations 0, 3, 2, 1, 4 three times over; after that the
        /// station is random among all five. Update calls this before incrementing
        /// sectionsComplete, so the first station is index 0.
        /// </summary>
        int GetStationNum()
        {
            if (sectionsComplete == 0)
                return 0;
            else if (sectionsComplete == 1)
                return 3;
            else if (sectionsComplete == 2)
                return 2;
            else if (sectionsComplete == 3)
                return 1;
            else if (sectionsComplete == 4)
                return 4;
            else if (sectionsComplete == 5)
                return 0;
            else if (sectionsComplete == 6)
                return 3;
            else if (sectionsComplete == 7)
                return 2;
            else if (sectionsComplete == 8)
                return 1;
            else if (sectionsComplete == 9)
                return 4;
            else if (sectionsComplete == 10)
                return 0;
            else if (sectionsComplete == 11)
                return 3;
            else if (sectionsComplete == 12)
                return 2;
            else if (sectionsComplete == 13)
                return 1;
            else if (sectionsComplete == 14)
                return 4;
            else
                return Random.Range(0, stations.Length);
        }

        /// <summary>
        /// Sets the material manager's level, cycling six levels for sections 0 to 14, then gives
        /// all four doorways the door material. The six-level cycle runs against the five-station
        /// cycle, so station 0 gets Gusty, then Rover, then Simple on its three passes.
        /// </summary>
        void UpdateColours()
        {
            materialManager.CreationLevels lvlToUse;
            if (sectionsComplete == 0)
                lvlToUse = materialManager.CreationLevels.Gusty;
            else if (sectionsComplete == 1)
                lvlToUse = materialManager.CreationLevels.Bubbling;
            else if (sectionsComplete == 2)
                lvlToUse = materialManager.CreationLevels.Beaming;
            else if (sectionsComplete == 3)
                lvlToUse = materialManager.CreationLevels.Galactic;
            else if (sectionsComplete == 4)
                lvlToUse = materialManager.CreationLevels.Simple;
            else if (sectionsComplete == 5)
                lvlToUse = materialManager.CreationLevels.Rover;
            else if (sectionsComplete == 6)
                lvlToUse = materialManager.CreationLevels.Gusty;
            else if (sectionsComplete == 7)
                lvlToUse = materialManager.CreationLevels.Bubbling;
            else if (sectionsComplete == 8)
                lvlToUse = materialManager.CreationLevels.Beaming;
            else if (sectionsComplete == 9)
                lvlToUse = materialManager.CreationLevels.Galactic;
            else if (sectionsComplete == 10)
                lvlToUse = materialManager.CreationLevels.Simple;
            else if (sectionsComplete == 11)
                lvlToUse = materialManager.CreationLevels.Rover;
            else if (sectionsComplete == 12)
                lvlToUse = materialManager.CreationLevels.Gusty;
            else if (sectionsComplete == 13)
                lvlToUse = materialManager.CreationLevels.Bubbling;
            else if (sectionsComplete == 14)
                lvlToUse = materialManager.CreationLevels.Beaming;
            else
            {
                int rand = 0;
                if (rand == 0)
                    lvlToUse = materialManager.CreationLevels.Beaming;
                else if (rand == 1)
                    lvlToUse = materialManager.CreationLevels.Gusty;
                else if (rand == 2)
                    lvlToUse = materialManager.CreationLevels.Galactic;
                else if (rand == 3)
                    lvlToUse = materialManager.CreationLevels.Rover;
                else if (rand == 4)
                    lvlToUse = materialManager.CreationLevels.Simple;
                else
                    lvlToUse = materialManager.CreationLevels.Bubbling;
            }

            matMan.currentLevel = lvlToUse;
            for (int i = 0; i < doorRenders.Length; ++i)
                doorRenders[i].GetComponent<Renderer>().material = matMan.GetDoorMaterial();
        }

        // Update is called once per frame
        void Update()
        {
            // While paused, nothing else in the loop runs. The only way out is a mouse press
            // during tutorial step 1.
            if (paused)
            {
                if (TALNETRO.SceneManager.Instance.CheckTutorial() && TALNETRO.SceneManager.Instance.IsTutorialReady())
                {
                    if ((TALNETRO.SceneManager.Instance.tutorialStep == 1) && Input.GetMouseButtonDown(0))
                    {
                        SetThrowable(true);
                        TALNETRO.SceneManager.Instance.FinishedStepTutorial(true);
                        paused = false;
                    }
                }
                return;
            }

            if (!paused)
                TALNETRO.GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);
            
            if (lost == true)
            {
                // End waits until the doors are fully closed.
                if (endgameDoors.GetCurrentAnimatorStateInfo(0).IsName("Closed_Idle"))
                {
                    StartCoroutine(End());
                }
            }

            // Travel starts only once the end doors sit in Open_Idle. Until then the play phase is
            // also skipped, because it needs advancePhase to be false.
            if (advancePhase)
            {
                if (endgameDoors.GetCurrentAnimatorStateInfo(0).IsName("Open_Idle"))
                {
                    // The lerp aims one unit past the target, because lerping never reaches the
                    // target exactly. The overshoot lets the arrival check below pass. The rate is
                    // per second of game time.
                    transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, transform.position.y, targetPos - 1.0f), 0.5f * Time.deltaTime);

                    // Fires once per section, because the swap point then moves 210 further on.
                    if (transform.position.z < stationChangePos)
                    {
                        if (stationIndex >= 0)
                            stations[stationIndex].UnloadStation();

                        // Hides every tile before the next station takes over the shared panels.
                        for (int i = 0; i < panels.Length; ++i)
                        {
                            panels[i].transform.GetChild(0).gameObject.SetActive(false);
                        }

                        stationIndex = GetStationNum();
                        // Example: station index 3 plays "CS Level4 BGM LOOP".
                        string soundName = "CS Level" + (stationIndex + 1) + " BGM LOOP";
                        if (!AudioManager.IsPlaying(soundName, SoundType.MUSIC))
                        {
                            AudioManager.StopSoundOfType(SoundType.MUSIC);
                            AudioManager.PlayLoop(soundName, SoundType.MUSIC, 0.5f);
                        }

                        for (int i = 0; i < stations.Length; ++i)
                        {
                            if (i == stationIndex)
                                stations[i].PrepareStation();
                            else
                                stations[i].Disable();
                        }

                        // The swap point, the door and the station base all move one section back,
                        // ready for the next advance.
                        stationChangePos -= 210.0f;
                        stationDoor.transform.Translate(Vector3.forward * -210.0f, Space.World);
                        stationBase.transform.Translate(Vector3.forward * -210.0f);

                        UpdateColours();
                        // Incremented after GetStationNum and UpdateColours, so both see the count
                        // for the section being entered.
                        sectionsComplete += 1;
                    }

                    // Arrival: the camera snaps to the target, and throwing turns on unless the
                    // tutorial is running.
                    if (transform.position.z < targetPos)
                    {
                        transform.position = new Vector3(transform.position.x, transform.position.y, targetPos);
                        advancePhase = false;

                        if (TALNETRO.SceneManager.Instance.CheckTutorial())
                        {
                            throwC.canThrow = false;
                        }
                        else
                        {
                            throwC.canThrow = true;
                        }

                        timeForSection = startTimeForSection;
                        // A zero cooldown spawns the first panel on the next frame.
                        panelCD = 0.0f;

                        stationActive = true;
                    }
                    return;
                }
            }

            if (!advancePhase)
            {
                // Dividing by the time scale counts real seconds. Example: at scale 2, a real 1/60
                // s frame gives deltaTime 1/30, which divides back to 1/60, so 30 means 30 real
                // seconds.
                timeForSection -= Time.deltaTime / Time.timeScale;
                if (timeForSection < 0.0f)
                    timeForSection = 0.0f;
                UpdateTimer();

                // The spawn cooldown uses game time, so at scale 2 a panel spawns about every half
                // real second.
                panelCD -= Time.deltaTime;
                if (panelCD <= 0.0f && timeForSection > 0.0f)
                {
                    int b = TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, amtBroke);
                    int a = TALNETRO.Encryption.DecryptInt(KEY_1, KEY_2, amtRequired);
                    // No new panels spawn once the quota is met.
                    if(b < a)
                    {
                        // An index of -1 means no panel is free; the cooldown restarts either way.
                        int index = stations[stationIndex].StartPanel();
                        if(index >= 0)
                        {
                            RandomizePanel(index);
                        }
                        panelCD = 1.0f;
                    }
                }

                // Section end: throwing stops, remaining panels speed up and the station is told
                // to hide.
                if (timeForSection <= 0.0f || brokeEnoughToContinue)
                {
                    throwC.canThrow = false;
                    speedFactor = 3.0f;
                    stations[stationIndex].HideAll();

                    bool def = false;
                    // ensure nothing inside is visible
                    for (int i = 0; i < panels.Length; ++i)
                    {
                        if(panels[i].transform.GetChild(0).gameObject.activeSelf)
                        {
                            def = true;
                            break;
                        }
                    }
                    // Completion waits until no tile is visible and the station reports itself
                    // hidden. Clearing stationActive makes it run only once.
                    if(!def && stationActive && stations[stationIndex].isHidden())
                    {
                        CompletedSection();
                        stationActive = false;
                    }
                }

                if (stationActive)
                {
                    stations[stationIndex].UpdateStation();
                }
            }
        }
    }
}
