/*
 * Runs a tile memory game in which a square grid of tiles is built, a random set of target tiles
 * is shown briefly and then hidden, and the player taps tiles to recall them. ShowNext prepares
 * each round: ClearGrid rebuilds the grid at a size chosen from the score, GetTilesToHide sets how
 * many targets to mark, ShowAndHideGrid flashes them, and then input is unlocked. Update turns
 * touches into raycasts through CheckPuzzle, which counts correct picks. A full set calls Solved,
 * which raises the score and starts the next round, while a wrong tile calls Missed, which reveals
 * the remaining targets and ends the game in ShowSolution. The paused and disableInput flags block
 * input between these steps, and the score is kept in an encrypted variable that is read back as
 * an int at each use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALNETRO;

namespace Memory
{
    /// <summary>
    /// Expects to sit on the camera object, because CheckPuzzle and Solved call
    /// GetComponent&lt;Camera&gt;() on it for raycasts and screen positions.
    /// </summary>
    public class mainControl : MonoBehaviour
    {
        public const string KEY_1 = "KEY_1_PLACEHOLDER";
        public const string KEY_2 = "KEY_2_PLACEHOLDER";
        /// <summary>
        /// Template tile found by name in Start and cloned once per grid cell by Start and
        /// ClearGrid.
        /// </summary>
        private GameObject baseTile;
        /// <summary>
        /// Parent of all tiles. Its scale is set to 1/gridSize so a grid of any size fills the same
        /// area: a 4x4 grid at unit spacing scaled by 0.25 spans one unit.
        /// </summary>
        private Transform playArea;

        /// <summary>
        /// Indexed [i, j], where i becomes the tile's x position and j its y position.
        /// </summary>
        private memTile[,] grid;
        /// <summary>
        /// Starts at 4 for the first grid built in Start, then ClearGrid reassigns it from the
        /// score each round.
        /// </summary>
        private int gridSize = 4;

        public Sprite offSprite;
        public Sprite showSprite;
        public Sprite correctSprite;
        public Sprite incorrectSprite;

        /// <summary>
        /// Number of target tiles marked this round. A round is solved once foundNum reaches this.
        /// </summary>
        int amtToFind;
        int foundNum;
        /// <summary>
        /// The score is written as a decimal string and read back with GetDecryptedInt; grid size,
        /// tiles to hide and ticket events all derive from it.
        /// </summary>
        private EncryptedGameVariable _score = new EncryptedGameVariable(ENCRYPTTYPE.INT);
        TextMesh scoreDisp;
        TextMesh foundDisp;
        TextMesh hidDisp;
        Animator infoAnim;
        TextMesh amtText;

        /// <summary>
        /// Both start true, so no touch is processed until ShowNext has shown and hidden the first
        /// set of targets.
        /// </summary>
        private bool paused = true;
        private bool disableInput = true;

        TextMesh readyText;

        /// <summary>
        /// Index of the last tap sound played, which CheckPuzzle uses to pick a different one next
        /// time.
        /// </summary>
        private int prevButtonSound = 0;

        #region Gaussian Methods

        private Camera _camera;
        private BlurOptimizedCamera _blurCamera;
        private bool _playSecondTrack;

        /// <summary>
        /// Adds a blur component to the camera and applies a blur at start-up; OnRestart removes it
        /// when a game begins.
        /// </summary>
        private void Awake()
        {
            _camera = GetComponent<Camera>();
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
            // Subscribing here and unsubscribing in OnDisable means a disabled component stops
            // receiving restart and pause callbacks.
            Scene.onRestart += OnRestart;
            Scene.onPause += OnPause;
        }

        private void OnDisable()
        {
            Scene.onRestart -= OnRestart;
            Scene.onPause -= OnPause;
        }

        /// <summary>
        /// Starts a game: removes the blur, switches to gameplay music, resets the banner text,
        /// starts play tracking and launches the first round.
        /// </summary>
        private void OnRestart()
        {
            if (_blurCamera != null)
            {
                _blurCamera.UnBlur(0.5f);
            }

            // Either loop is restarted only if it isn't already playing, so music carries on
            // uninterrupted across repeated restarts.
            if (!_playSecondTrack)
            {
                if (!AudioManager.IsPlaying("CC Gameplay BGM 1 LOOP", SoundType.MUSIC))
                {
                    AudioManager.StopSoundOfType(SoundType.MUSIC);
                    AudioManager.PlayLoop("CC Gameplay BGM 1 LOOP", SoundType.MUSIC, 0.5f, false, 2f);
                }
            }
            else
            {
                if (!AudioManager.IsPlaying("CC Gameplay BGM 2 LOOP", SoundType.MUSIC))
                {
                    AudioManager.StopSoundOfType(SoundType.MUSIC);
                    AudioManager.PlayLoop("CC Gameplay BGM 2 LOOP", SoundType.MUSIC, 0.5f, false, 2f);
                }

            }

            readyText.text = "ready";
            GamePlayTracker.Instance.StartTrackinNewGame();
            StartCoroutine(ShowNext());
        }

        /// <summary>
        /// Update ignores touches and stops adding elapsed game time while this flag is set.
        /// </summary>
        private void OnPause(bool isPause)
        {
            paused = isPause;
        }

        #endregion


        /// <summary>
        /// Plays the splash music, sets the score to zero, caches the scene objects by name and
        /// builds an initial 4x4 grid before any game starts.
        /// </summary>
        void Start()
        {
            if (!AudioManager.IsPlaying("CC Splash BGM LOOP", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("CC Splash BGM LOOP", SoundType.MUSIC, 0.5f, false, 2f);
            }

            _score.EncryptedVariable = "" + 0;
            baseTile = GameObject.Find("Tile Sprite");
            playArea = GameObject.Find("Play Area").transform;

            scoreDisp = GameObject.Find("ScoreNum").GetComponent<TextMesh>();
            scoreDisp.text = "0";
            foundDisp = GameObject.Find("FoundNum").GetComponent<TextMesh>();
            foundDisp.text = "0";
            hidDisp = GameObject.Find("HidNum").GetComponent<TextMesh>();
            hidDisp.text = "0";

            grid = new memTile[gridSize, gridSize];
            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    // Centres the grid on the play area. With gridSize 4, i = 0 gives x = 0 - 2 +
                    // 0.5 = -1.5 and i = 3 gives 1.5, so four unit-spaced tiles straddle the
                    // origin.
                    GameObject g = Instantiate(baseTile, new Vector3(i - gridSize / 2f + 0.5f, j - gridSize / 2f + 0.5f, 0), Quaternion.identity);
                    g.transform.parent = playArea;
                    grid[i, j] = g.GetComponent<memTile>();
                }
            }

            playArea.transform.localScale = new Vector3(1, 1, 1) / gridSize;
            infoAnim = GameObject.Find("InfoBox").GetComponent<Animator>();
            amtText = GameObject.Find("AmountText").GetComponent<TextMesh>();
            readyText = GameObject.Find("initialLoadText").GetComponent<TextMesh>();
        }

        /// <summary>
        /// A wrong tile ends the game: after the negative sound, ShowSolution reveals the remaining
        /// targets and reports the score.
        /// </summary>
        void Missed()
        {
            AudioManager.Play("CC Complete Negative", SoundType.SFX, 0.5f, null, false, false, false, 2f, 2f, 1f);
            StartCoroutine(ShowSolution());
        }

        /// <summary>
        /// Marks the game as over, waits two seconds, switches to score music, queues score
        /// tickets, records the score and hands it to the scene manager's GameOver.
        /// </summary>
        IEnumerator End()
        {
            TALNETRO.SceneManager.Instance.GameIsAlreadyOver = true;
            yield return new WaitForSeconds(2f);
            if (!AudioManager.IsPlaying("CC Score BGM LOOP", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("CC Score BGM LOOP", SoundType.MUSIC, 0.5f, false, 2f);
            }

            // The ticket count is floor(score × factor); for example, a score of 10 with a factor
            // of 0.5 queues 5 events, each carrying the full score.
            int scoreTicketAmount = Mathf.FloorToInt(_score.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor);
            if (scoreTicketAmount > 0)
            {
                for (int i = 0; i < scoreTicketAmount; i++)
                {
                    ScoreManager.Instance.QueueGameTickets("TotalRecall-ScoreEvent", _score.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID,
                    GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, false, false);
                }
            }

            GamePlayTracker.Instance.GameScore = _score.GetDecryptedInt;
            TALNETRO.SceneManager.Instance.GameOver(_score, "TotalRecall-ScoreEvent");
        }

        /// <summary>
        /// Marks the game as over, shows every target tile not yet found, pauses input, waits 1.5 s
        /// and rebuilds the grid, then queues tickets and reports the score in the same way as End.
        /// </summary>
        IEnumerator ShowSolution()
        {
            TALNETRO.SceneManager.Instance.GameIsAlreadyOver = true;
            // Only the display drops to zero here. The stored score is kept until after GameOver,
            // so the tickets and the reported score use the real value.
            scoreDisp.text = "0";

            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    // A target that is not active is one the player never tapped, so only the
                    // missed targets are shown.
                    if (!grid[i, j].isActive && grid[i, j].find)
                    {
                        grid[i, j].PlayParticle();
                        grid[i, j].SetSprite(showSprite);
                    }
                }
            }

            // Blocks further taps while the solution is on screen.
            paused = true;
            yield return new WaitForSeconds(1.5f);
            ClearGrid();

            if (!AudioManager.IsPlaying("CC Score BGM LOOP", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("CC Score BGM LOOP", SoundType.MUSIC, 0.5f, false, 2f);
            }

            int scoreTicketAmount = Mathf.FloorToInt(_score.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor);
            if (scoreTicketAmount > 0)
            {
                for (int i = 0; i < scoreTicketAmount; i++)
                {
                    ScoreManager.Instance.QueueGameTickets("TotalRecall-ScoreEvent", _score.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID,
                    GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, false, false);
                }
            }

            GamePlayTracker.Instance.GameScore = _score.GetDecryptedInt;

            TALNETRO.SceneManager.Instance.GameOver(_score, "TotalRecall-ScoreEvent");
            // The score is cleared only after GameOver so that the next game's grid size and tile
            // count start again from the lowest band.
            _score.EncryptedVariable = "" + 0;
        }

        /// <summary>
        /// Maps score bands to grid width: 0–7 gives 4, 8–19 gives 5, 20–33 gives 6 and 34 or more
        /// gives 7. These are the same bands as the outer branches of GetTilesToHide.
        /// </summary>
        int GetGridSize()
        {
            int currScore = _score.GetDecryptedInt;

            if (currScore < 8)
            {
                return 4;
            }
            if (currScore < 20)
            {
                return 5;
            }
            if (currScore < 34)
            {
                return 6;
            }
            return 7;
        }

        /// <summary>
        /// Within each grid-size band, the count rises by one every two points and drops back when
        /// the grid grows. For example, a score of 7 hides 6 tiles on a 4x4 grid, and a score of 8
        /// hides 5 on a 5x5 grid. Each band's largest count (6, 10, 12, 24) stays below its tile
        /// count (16, 25, 36, 49), so ShowNext can always find enough distinct tiles.
        /// </summary>
        int GetTilesToHide()
        {
            int currScore = _score.GetDecryptedInt;

            if (currScore < 8)
            {
                if (currScore < 2)
                {
                    return 3;
                }
                if (currScore < 4)
                {
                    return 4;
                }
                if (currScore < 6)
                {
                    return 5;
                }
                return 6;
            }
            if (currScore < 20)
            {
                if (currScore < 10)
                {
                    return 5;
                }
                if (currScore < 12)
                {
                    return 6;
                }
                if (currScore < 14)
                {
                    return 7;
                }
                if (currScore < 16)
                {
                    return 8;
                }
                if (currScore < 18)
                {
                    return 9;
                }
                return 10;
            }
            if (currScore < 34)
            {
                if (currScore < 22)
                {
                    return 6;
                }
                if (currScore < 24)
                {
                    return 7;
                }
                if (currScore < 26)
                {
                    return 8;
                }
                if (currScore < 28)
                {
                    return 9;
                }
                if (currScore < 30)
                {
                    return 10;
                }
                if (currScore < 32)
                {
                    return 11;
                }
                return 12;
            }
            if (currScore < 36)
            {
                return 7;
            }
            if (currScore < 38)
            {
                return 8;
            }
            if (currScore < 40)
            {
                return 9;
            }
            if (currScore < 42)
            {
                return 10;
            }
            if (currScore < 44)
            {
                return 11;
            }
            if (currScore < 46)
            {
                return 12;
            }
            if (currScore < 48)
            {
                return 13;
            }
            if (currScore < 50)
            {
                return 14;
            }
            // Integer division adds one tile every two points past 50, capped at 24. For example,
            // a score of 53 gives 15 + 1 = 16, and the cap is reached at a score of 68.
            return Mathf.Min(15 + (currScore - 50) / 2, 24);
        }

        /// <summary>
        /// Resizes the grid to match the score and replaces every tile GameObject with a fresh
        /// clone, leaving the find and isActive flags for ShowNext to reset.
        /// </summary>
        private void ClearGrid()
        {
            bool firstTime = false;
            gridSize = GetGridSize();
            grid = new memTile[gridSize, gridSize];

            if (!firstTime)
            {
                // Destroy takes effect at the end of the frame, so childCount doesn't shrink
                // during this loop and every old tile is removed.
                for (int i = 0; i < playArea.transform.childCount; i++)
                {
                    Destroy(playArea.GetChild(i).gameObject);
                }
            }

            // Assigning transform.parent keeps each clone's world position, so the scale is reset
            // to 1 first. This keeps the computed spacing intact, and the final 1/gridSize scale
            // then shrinks the whole grid evenly.
            playArea.transform.localScale = new Vector3(1, 1, 1);

            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    if (!firstTime)
                    {
                        GameObject g = Instantiate(baseTile, new Vector3(i - gridSize / 2f + 0.5f, j - gridSize / 2f + 0.5f, 0), Quaternion.identity);
                        g.transform.parent = playArea;
                        grid[i, j] = g.GetComponent<memTile>();
                    }
                }
            }

            playArea.transform.localScale = new Vector3(1, 1, 1) / gridSize;
        }

        /// <summary>
        /// Runs one round: it locks input, rebuilds the grid, marks the targets, announces how many
        /// there are, shows them and, outside tutorial step 0, hides them again after 1.5 s and
        /// unlocks input.
        /// </summary>
        IEnumerator ShowNext()
        {
            // StartCoroutine runs this body up to the first yield at once, so these flags are
            // already set when Solved or ShowSolution returns.
            paused = true;
            disableInput = true;
            yield return new WaitForSeconds(0.5f);

            ClearGrid();

            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    grid[i, j].find = false;
                    grid[i, j].isActive = false;
                }
            }

            int amt = GetTilesToHide();
            amtToFind = 0;
            foundNum = 0;

            // Tutorial step 0 uses a single fixed target at [1, 2]. Because amtToFind is already
            // 1, the random loop below adds nothing.
            if (TALNETRO.SceneManager.Instance.CheckTutorial() && TALNETRO.SceneManager.Instance.tutorialStep == 0)
            {
                amt = 1;
                amtToFind = 1;
                grid[1, 2].find = true;
            }
            else if (TALNETRO.SceneManager.Instance.CheckTutorial() && TALNETRO.SceneManager.Instance.IsTutorialReady() && TALNETRO.SceneManager.Instance.tutorialStep == 1)
            {
                // At tutorial step 1 this completes the step, waits until the step counter passes
                // the last tutorial step, then shows the challenge and waits for it to close.
                TALNETRO.SceneManager.Instance.FinishedStepTutorial(false);

                while (TALNETRO.SceneManager.Instance.tutorialStep <= TALNETRO.SceneManager.Instance.maxTutorialStep)
                {
                    yield return null;
                }

                TALNETRO.SceneManager.Instance.ShowInGameChallenge();

                while (TALNETRO.SceneManager.Instance.isShowChallenge)
                {
                    yield return null;
                }

                paused = true;
                disableInput = true;
            }
            else
            {
                // Outside these tutorial steps, the round waits only for any challenge display
                // that is still open.
                while (TALNETRO.SceneManager.Instance.isShowChallenge)
                {
                    yield return null;
                }
            }

            // A random cell that is already a target is skipped and drawn again. The loop ends
            // once amt distinct targets exist, which is always possible because amt never exceeds
            // the grid's tile count.
            while (amtToFind < amt)
            {
                int i = Random.Range(0, gridSize);
                int j = Random.Range(0, gridSize);
                if (!grid[i, j].find)
                {
                    grid[i, j].find = true;
                    amtToFind++;
                }
            }

            amtText.text = "find " + amtToFind;
            infoAnim.Play("ShowForABit");
            yield return new WaitForSeconds(1f);

            ShowAndHideGrid(showSprite);

            foundDisp.text = "" + foundNum;
            hidDisp.text = "" + amtToFind;

            // In tutorial step 0 the target stays visible and input stays locked. Update's click
            // handler hides it and WaitForNextStep unlocks input.
            if (TALNETRO.SceneManager.Instance.CheckTutorial() && TALNETRO.SceneManager.Instance.tutorialStep == 0)
            {
                TALNETRO.SceneManager.Instance.isShowTutBar = true;
                while (TALNETRO.SceneManager.Instance.isShowTutBar)
                {
                    yield return null;
                }
                TALNETRO.SceneManager.Instance.ShowInGameTutorial(false);
                paused = true;
                disableInput = true;
            }
            else
            {
                // Normal rounds give the player 1.5 s to memorise the targets before they are
                // hidden and taps are accepted.
                yield return new WaitForSeconds(1.5f);
                ShowAndHideGrid(offSprite);
                paused = false;
                disableInput = false;
            }

        }

        /// <summary>
        /// Gives every target tile the given sprite with a particle burst: showSprite reveals the
        /// targets and offSprite hides them.
        /// </summary>
        void ShowAndHideGrid(Sprite sprite)
        {
            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    if (grid[i, j].find)
                    {
                        grid[i, j].PlayParticle();
                        grid[i, j].SetSprite(sprite);
                    }
                }
            }
        }

        /// <summary>
        /// Queues a ticket event named after the grid width at the tile's screen position, adds 1 +
        /// gridSize tickets to the tracker (6 for a 5x5 grid), raises the score by one and starts
        /// the next round. The event carries the score from before the increment.
        /// </summary>
        void Solved(Vector3 pos)
        {
            ScoreManager.Instance.QueueGameTickets("TotalRecall-Solve" + gridSize + "Event", GetComponent<Camera>().WorldToScreenPoint(pos), _score.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID,
            GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true, false);
            AudioManager.Play("CC Complete Positive", SoundType.SFX, 0.5f, null, false, false, false, 2f, 2f, 1f);
            GameObject.Find("TPH Tracker").GetComponent<tphTracker>().AddTicketsToTracker(1 + gridSize);

            int score = _score.GetDecryptedInt;
            score++;
            scoreDisp.text = "" + score;
            _score.EncryptedVariable = "" + score;
            readyText.text = "perfect";
            StartCoroutine(ShowNext());
        }


        /// <summary>
        /// Called after the tutorial tap in Update: after 1.5 s it shows the next tutorial prompt
        /// and lets taps through.
        /// </summary>
        IEnumerator WaitForNextStep()
        {
            yield return new WaitForSeconds(1.5f);
            TALNETRO.SceneManager.Instance.ShowInGameTutorial(false);
            paused = false;
            disableInput = false;
        }

        void Update()
        {
            // At tutorial step 0 the round stays locked with the target visible. A click then
            // advances the tutorial, hides the target and schedules the unlock.
            if (paused && disableInput && TALNETRO.SceneManager.Instance.CheckTutorial() && TALNETRO.SceneManager.Instance.IsTutorialReady() && TALNETRO.SceneManager.Instance.tutorialStep == 0 &&
            Input.GetMouseButtonDown(0))
            {
                Debug.Log("SceneManager.Instance.tutorialStep 1 = " + TALNETRO.SceneManager.Instance.tutorialStep);
                TALNETRO.SceneManager.Instance.FinishedStepTutorial(true);
                Debug.Log("SceneManager.Instance.tutorialStep 2 = " + TALNETRO.SceneManager.Instance.tutorialStep);
                ShowAndHideGrid(offSprite);
                StartCoroutine(WaitForNextStep());
            }

            if (paused || disableInput)
            {
                return;
            }

            if (!paused)
            {
                // Elapsed play time is added only on frames where input is live.
                TALNETRO.GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);
            }

            // The loop condition re-reads the flags because a tap that calls Solved or Missed sets
            // paused right away, so any other touches in the same frame are ignored.
            for (int i = 0; i < Input.touchCount && !paused && !disableInput; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    CheckPuzzle(Input.GetTouch(i).position);
                }
            }
        }


        void CheckPuzzle(Vector3 pos)
        {
            Ray ray = GetComponent<Camera>().ScreenPointToRay(pos);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // Random.Range(0, 3) yields 0–2, and bumping any value at or above the previous
                // index gives 0–3 without the previous one. For example, with a previous index of
                // 1, a roll of 0 stays 0, 1 becomes 2 and 2 becomes 3, so the same sound never
                // plays twice in a row.
                int nextButtonPress = Random.Range(0, 3);
                if (nextButtonPress >= prevButtonSound)
                {
                    nextButtonPress++;
                }
                prevButtonSound = nextButtonPress;
                if (nextButtonPress == 0)
                {
                    AudioManager.Play("CC btn Colour1", SoundType.SFX, 0.5f, null, false, false, false, 2f, 2f, 1f);
                }
                else if (nextButtonPress == 1)
                {
                    AudioManager.Play("CC btn Colour2", SoundType.SFX, 0.5f, null, false, false, false, 2f, 2f, 1f);
                }
                else if (nextButtonPress == 2)
                {
                    AudioManager.Play("CC btn Colour3", SoundType.SFX, 0.5f, null, false, false, false, 2f, 2f, 1f);
                }
                else if (nextButtonPress == 3)
                {
                    AudioManager.Play("CC btn Colour4", SoundType.SFX, 0.5f, null, false, false, false, 2f, 2f, 1f);
                }

                memTile m = hit.collider.gameObject.GetComponent<memTile>();
                if (m != null)
                {
                    // Tiles already tapped, whether right or wrong, ignore further taps.
                    if (!m.isActive)
                    {
                        m.PlayParticle();
                        // At tutorial step 1 a tap on a non-target tile does nothing, so the
                        // tutorial round cannot be lost.
                        if (TALNETRO.SceneManager.Instance.CheckTutorial() && TALNETRO.SceneManager.Instance.IsTutorialReady() && TALNETRO.SceneManager.Instance.tutorialStep == 1)
                        {
                            if (m.find)
                            {
                                m.isActive = true;
                                m.SetSprite(correctSprite);
                                foundNum++;
                                foundDisp.text = "" + foundNum;
                                // Reaching the target count on the last correct tile ends the
                                // round at once through Solved.
                                if (foundNum >= amtToFind)
                                {
                                    Solved(hit.collider.transform.position);
                                }
                            }
                        }
                        else
                        {
                            if (m.find)
                            {
                                m.isActive = true;
                                m.SetSprite(correctSprite);
                                foundNum++;
                                foundDisp.text = "" + foundNum;
                                if (foundNum >= amtToFind)
                                {
                                    Solved(hit.collider.transform.position);
                                }
                            }
                            else
                            {
                                // A wrong tile is marked as active with the incorrect sprite and
                                // ends the game.
                                m.isActive = true;
                                m.SetSprite(incorrectSprite);
                                Missed();
                            }
                        }

                    }
                }
            }

        }
    }
}
