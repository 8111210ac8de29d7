/*
 * Runs a falling-block dodging round on eight one-unit-wide columns. A once-per-second schedule in
 * Update drops pooled blocks from above the camera, and LowerBlocks moves them down and settles
 * them onto per-column stacks. The camera and background then follow the lowest stack. Most
 * methods share dropPositions, which holds each column's next landing point, and rocks, which
 * holds the block falling in each column. paused starts true and Start leaves it so; RestartGame,
 * reached through the scene restart event, resets everything and unpauses. GameOver pauses, lets
 * falling blocks settle, then waits a second and reports the score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TALNETRO;
using WelveVan;

namespace DepthDodge
{
    public class mainGame : MonoBehaviour
    {
		public const string KEY_1 = "winrgames-bigtime";
		public const string KEY_2 = "depthdodge";

		/// <summary>
		/// The score is stored as a string and read back through GetDecryptedInt, so every change
		/// is a read, increment and rewrite.
		/// </summary>
		private EncryptedGameVariable _score = new EncryptedGameVariable(ENCRYPTTYPE.INT);
		private BlurOptimizedCamera _blurCamera = null;
		private Camera _camera = null;

		playerMover player;
        /// <summary>
        /// Start picks an entry with Random.Range(0, 3), so this array needs at least three
        /// prefabs.
        /// </summary>
        public GameObject[] rockPrefabs = new GameObject[3];
        /// <summary>
        /// Blocks are reused round-robin through rockIndex. Landed blocks stay in their stacks, so
        /// once rockIndex wraps past 64, the oldest placed block is taken and dropped again.
        /// </summary>
        GameObject[] rockPool = new GameObject[64];
        GameObject[] sunbeams = new GameObject[8];

        int rockIndex = 0;

        /// <summary>
        /// Blocks per drop cycle, recomputed from rowsLanded in CheckForDrops.
        /// </summary>
        int dropNum = 1;
        /// <summary>
        /// Value of elapsedTime at which the next drop cycle fires; dropRate seconds are added
        /// after each cycle.
        /// </summary>
        float nextDrop = 3f;
        float dropRate = 1f; // how often blocks drop

        

        Transform bg;
        Vector3 bgTargetPos;
        Vector3 camStartPos;
        Vector3 camTargetPos;

        public bool paused = true;
        
        float elapsedTime = 0;

        Transform[] walls;
        bool ending;

        /// <summary>
        /// Landing point for each column. The x values are fixed column centres, and y starts at
        /// -4.4 and rises by one for each block that settles there.
        /// </summary>
        Vector3[] dropPositions = new Vector3[8];
        /// <summary>
        /// Block currently falling in each column, or null. At most one block can fall per column.
        /// </summary>
        Transform[] rocks = new Transform[8];

        /// <summary>
        /// Seconds until the next score point.
        /// </summary>
        float scoreCD = 1;

        int rowsLanded = 0;
        int blocksLanded = 0;

        /// <summary>
        /// Lowest column height at the previous landing, compared against to count completed rows.
        /// </summary>
        float prevHeight = -4.4f;

        TextMesh scoreDisplay;

        public float blockDropSpeed = 10;


        /// <summary>
        /// Counts down on landings in columns other than ticketIndex. At 0 the next such landing
        /// places a ticket.
        /// </summary>
        int ticketCD = 0; //cooldown for ticket, -1 means ticket in play
        GameObject ticketObj;
        /// <summary>
        /// Column of the most recently placed ticket.
        /// </summary>
        int ticketIndex = -1;

        Transform[] bgBubbles;


        ParticleSystem[] landingRocks;
        /// <summary>
        /// Next particle system to use for a landing puff, cycled round-robin.
        /// </summary>
        int landingIndex = 0;

        
        /// <summary>
        /// Only column 6 is checked, the column DropBlock always uses in the tutorial. The method
        /// returns Vector3.zero while nothing is falling there.
        /// </summary>
        public Vector3 GetCurrentRockPos()
        {
            
            if(rocks[6] == null)
            {
                return Vector3.zero;
            }

            return rocks[6].position;

        }

        /// <summary>
        /// The added blur is applied here and removed only by OnRestart, so the view stays blurred
        /// until the first restart.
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

        void OnEnable()
        {
            // Paired with the removals in OnDisable so a disabled component gets no restart or
            // pause calls.
            TALNETRO.Scene.onRestart += OnRestart;
            TALNETRO.Scene.onPause += OnPause;
        }

        void OnDisable()
        {
            TALNETRO.Scene.onRestart -= OnRestart;
            TALNETRO.Scene.onPause -= OnPause;
        }

        /// <summary>
        /// The gameplay loop only starts if it isn't already playing, so repeated restarts don't
        /// cut the music off.
        /// </summary>
        void OnRestart()
        {
            if (!AudioManager.IsPlaying("BA Gameplay BGM Loop", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("BA Gameplay BGM Loop", SoundType.MUSIC, 0.5f, false, 2);
            }

            if (_blurCamera != null)
            {
                _blurCamera.UnBlur(0.5f);
            }

            RestartGame();
        }
        void OnPause(bool isPause)
        {
            // In tutorial step 0, requests are ignored: an unpaused game is forced to pause and
            // the tutorial is shown, and a paused game stays paused.
            if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.tutorialStep == 0)
            {
                if (!paused)
                {
                    paused = true;

                    SceneManager.Instance.ShowInGameTutorial(true);
                }
            }
            else
            {
                paused = isPause;
            }


           
        }

        // Use this for initialization
        void Start()
        {
            if (!AudioManager.IsPlaying("BA Splash Loop BGM A", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("BA Splash Loop BGM A", SoundType.MUSIC, 0.5f, false, 2);
            }

            player = GameObject.Find("Player").GetComponent<playerMover>();
            scoreDisplay = GameObject.Find("ScoreDisplay").GetComponent<TextMesh>();

            scoreDisplay.text = "0";

            Transform parentSBs = GameObject.Find("Sunbeams").transform;
            // Expects children named Sunbeam0 to Sunbeam7, one per column, matching the eight
            // entries of dropPositions and rocks.
            for (int i = 0; i < 8; i++)
            {
                sunbeams[i] = parentSBs.transform.Find("Sunbeam" + i).gameObject;
                rocks[i] = null;
            }

            // The camera's starting position is the base that UpdateCameraTarget offsets from and
            // that RestartGame returns to.
            camStartPos = transform.position;
            camTargetPos = transform.position;
            bgTargetPos = transform.position;

            bg = GameObject.Find("Backgrounds").transform;

            Transform wallFolder = GameObject.Find("Walls").transform;
            walls = new Transform[wallFolder.childCount];
            for (int i = 0; i < wallFolder.childCount; i++)
            {
                walls[i] = wallFolder.GetChild(i);
            }

            //Create a holder for all rocks
            GameObject holder = new GameObject();
            holder.name = "Rock Holder";

            for(int i = 0; i < rockPool.Length; i ++)
            {
                
                
                // Pooled blocks are parked 100 units below the origin until DropBlock or
                // PlaceStartBlocks moves them into play.
                rockPool[i] = Instantiate(rockPrefabs[Random.Range(0, 3)], Vector3.down * 100, Quaternion.identity);
                rockPool[i].transform.parent = holder.transform;
            }

            // The integer Random.Range excludes its upper bound, so the first ticket comes after 2
            // or 3 counted landings.
            ticketCD = Random.Range(2, 4);

            ticketObj = GameObject.Find("Ticket");

            
            Transform parentBubble = GameObject.Find("BubbleCycle").transform;
            bgBubbles = new Transform[parentBubble.childCount];
            for(int i = 0; i < bgBubbles.Length; i ++)
            {
                bgBubbles[i] = parentBubble.GetChild(i);
                // Each bubble is shifted down by 0 to 10 units so they don't all rise in step.
                bgBubbles[i].transform.Translate(Vector3.down * Random.Range(0f, 10f));
            }


            Transform landingPariclesParent = GameObject.Find("LandParticles").transform;
            landingRocks = new ParticleSystem[landingPariclesParent.childCount];
            for(int i = 0; i < landingPariclesParent.childCount; i ++)
            {
                landingRocks[i] = landingPariclesParent.GetChild(i).gameObject.GetComponent<ParticleSystem>();
            }

            SetDropPositions();

            _score.EncryptedVariable = "0";
        }

        public void TutorialDropBlock()
        {
            if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.tutorialStep == 1)
            {
                DropBlock();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // While a game over is pending, falling blocks keep moving and settling even though
            // the game is paused.
            if (ending)
            {
                LowerBlocks();
            }

            if (paused)
            {
                return;
            }

            if(!paused)
            {
                GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);
            }

            // Drives the drop schedule in CheckForDrops; it only advances while unpaused.
            elapsedTime += Time.deltaTime;

            // Drops are spawned before LowerBlocks, so a new block starts moving in the same
            // frame.
            CheckForDrops();

            LowerBlocks();
            UpdateCameraPos();
            UpdateWalls();

            UpdateBubbles();


            UpdateScore();


            
        }

        void UpdateScore()
        {
            scoreCD -= Time.deltaTime;

            // Adding one instead of resetting keeps the overshoot. For example, -0.02 becomes
            // 0.98, so points stay one per second on average. A single long frame still adds only
            // one point.
            if (scoreCD < 0)
            {
                scoreCD++;

				int currentScore = _score.GetDecryptedInt;

                currentScore++;
                _score.EncryptedVariable = currentScore+"";
                scoreDisplay.text = currentScore + "";

                //Add ticket tracker
                GameObject.Find("TPH Tracker").GetComponent<tphTracker>().AddTicketsToTracker(1);
            }
        }

        void UpdateBubbles()
        {
            for(int i = 0; i < bgBubbles.Length; i ++)
            {
                // A bubble more than 10 units above the camera is moved down by 20 plus 0 to 10
                // units, recentred to x = 0 and set up again. This recycles it below the view.
                if(bgBubbles[i].position.y > transform.position.y + 10)
                {
                    bgBubbles[i].transform.Translate(Vector3.down * 20 + Vector3.down*Random.Range(0f, 10f));
                    bgBubbles[i].position = new Vector3(0, bgBubbles[i].position.y, bgBubbles[i].position.z);

                    bgBubbles[i].gameObject.GetComponent<Bubbles>().Setup();
                }
            }
        }


        public void GameOver()
        {
            StartCoroutine(WaitThenRestart());
        }

        IEnumerator WaitThenRestart()
        {
            // ending keeps LowerBlocks running in Update while paused stops drops and scoring.
            ending = true;
            paused = true;
            SceneManager.Instance.GameIsAlreadyOver = true;

            yield return new WaitForSeconds(1f);
            Debug.Log("__________________ RESTART");
            
            if(!AudioManager.IsPlaying("BA Score Bgm Loop", SoundType.MUSIC))
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("BA Score Bgm Loop", SoundType.MUSIC, 0.5f, false, 2);
            }

            // For example, a score of 37 with a factor of 1 gives floor(18.5) = 18. That many
            // separate ticket events are queued, each carrying the full score.
            int scoreTicketAmount = Mathf.FloorToInt(_score.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor * 0.5f);
            if(scoreTicketAmount > 0)
            {
                for(int i = 0; i < scoreTicketAmount; ++i)
                {
                    ScoreManager.Instance.QueueGameTickets("DepthDodge-ScoreEvent", _score.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID);
                }
            }

            GamePlayTracker.Instance.GameScore = _score.GetDecryptedInt;

            // The encrypted score variable itself is handed on, not its decrypted value.
            SceneManager.Instance.GameOver(_score, "DepthDodge-ScoreEvent");
        }

        public void RestartGame()
        {

            GamePlayTracker.Instance.StartTrackinNewGame();

            // Column heights go back to the floor before the pool is parked and start blocks are
            // placed.
            SetDropPositions();

            player.ResetPlayer();

            for (int i = 0; i < rockPool.Length; i++)
            {
                rockPool[i].transform.position = Vector3.down * 100;
            }

            bgTargetPos = camStartPos;
            camTargetPos = camStartPos;
            transform.position = camStartPos;
            bg.position = camStartPos;

            // The first drop cycle fires 3 seconds into the round, then every dropRate seconds.
            nextDrop = 3;

            dropRate = 1;
            elapsedTime = 0;

           

            // Clears any falling blocks and shows every column's sunbeam.
            for(int i = 0; i < 8; i ++)
            {
                sunbeams[i].SetActive(true);
                rocks[i] = null;
            }

            ending = false;
            paused = false;

            _score.EncryptedVariable = "0";
            scoreCD = 1;

            blocksLanded = 0;
            rowsLanded = 0;

            prevHeight = -4.4f;

            scoreDisplay.text = "0";

            // Moves the ticket out of view, 10 units below the origin.
            ticketObj.transform.position = Vector3.down * 10;
            ticketCD = Random.Range(2, 4);


            // The tutorial starts with one block, in column 2. Otherwise 0 to 7 random start
            // blocks are placed.
            if(SceneManager.Instance.CheckTutorial())
            {
                PlaceStartBlocks(1);
            }
            else
            {
                PlaceStartBlocks(Random.Range(0, 8));
            }
            
        }

        void PlaceStartBlocks(int num)
        {
            for(int i = 0; i < num; i ++)
            {
                
                // The value is 0 to 4. Values 3 and 4 shift to columns 5 and 6, so random start
                // blocks land only in columns 0, 1, 2, 5 or 6, never in the centre columns 3 and 4
                // or in column 7.
                int blockIndex = Random.Range(0, 5);

                if(SceneManager.Instance.CheckTutorial())
                {
                    // The tutorial uses fixed columns: 2 first, then 6, then 7 for every later
                    // block.
                    if(i == 0)
                    {
                        blockIndex = 2;
                    }
                    else if(i == 1)
                    {
                        blockIndex = 6;
                    }
                    else
                    {
                        blockIndex = 7;
                    }
                }
                else
                {
                    if (blockIndex >= 3)
                    {
                        blockIndex += 2;
                    }
                }

                
                // The block is placed at once at the column's landing point with its collider off.
                // It never enters rocks, so it counts as already landed.
                rockPool[rockIndex].transform.position = dropPositions[blockIndex];

                rockPool[rockIndex].GetComponent<Collider2D>().enabled = false;

                rockIndex = (rockIndex + 1) % rockPool.Length;

                // Raises that column so the next block lands on top of this one.
                dropPositions[blockIndex] += Vector3.up;

                

            }
        }

        void SetDropPositions()
        {
            // Columns are one unit wide, centred from -3.5 to 3.5, with their landing points
            // starting on the floor at y = -4.4.
            dropPositions[0] = new Vector3(-3.5f, -4.4f, 0);
            dropPositions[1] = new Vector3(-2.5f, -4.4f, 0);
            dropPositions[2] = new Vector3(-1.5f, -4.4f, 0);
            dropPositions[3] = new Vector3(-0.5f, -4.4f, 0);
            dropPositions[4] = new Vector3(0.5f, -4.4f, 0);
            dropPositions[5] = new Vector3(1.5f, -4.4f, 0);
            dropPositions[6] = new Vector3(2.5f, -4.4f, 0);
            dropPositions[7] = new Vector3(3.5f, -4.4f, 0);
        }

        /// <summary>
        /// Returns the landing y of the first column whose centre is within 0.5 of the given x. A
        /// boundary such as -3.0 matches the lower-indexed column. An x outside -4 to 4 gives -100.
        /// </summary>
        public float GetHeightAtPosition(float position)
        {
            for(int i = 0; i < dropPositions.Length; i ++)
            {
                if(Mathf.Abs(position - dropPositions[i].x) <= 0.5f)
                {
                    return dropPositions[i].y;
                }
            }
            return -100;
        }

        /// <summary>
        /// Column chosen by the previous DropBlock in the current cycle. CheckForDrops sets it to
        /// -1 before each cycle.
        /// </summary>
        int prevDropIndex = -1;
        /// <summary>
        /// Starts at a random column and, over eight checks, steps right with wraparound while the
        /// column is unsuitable. A column is unsuitable if it already has a falling block, stands
        /// more than 2 above the lowest column, or is next to the previous pick. Once a column
        /// passes, later checks keep it. If none passes, the last index reached is returned and
        /// DropBlock may reject it.
        /// </summary>
        int FindDropIndex()
        {
            int dropIndex = Random.Range(0, 8);

            for (int i = 0; i < 8; i++)
            {
                bool isNext = false;

                if (prevDropIndex >= 0)
                {
                    if (dropIndex - 1 == prevDropIndex || dropIndex + 1 == prevDropIndex)
                    {
                        Debug.Log(dropIndex + " is next");
                        // Clearing the previous pick means adjacency rejects at most one step. For
                        // example, with a previous pick of 3 and a random 4, the search moves to 5
                        // and checks only occupancy and height from then on.
                        prevDropIndex = -1;
                        isNext = true;
                    }
                }


                if (rocks[dropIndex] != null || dropPositions[dropIndex].y > GetLowestHeight() + 2 || isNext)
                {
                    dropIndex = (dropIndex + 1) % 8;
                }
            }
            prevDropIndex = dropIndex;
            return dropIndex;
        }

        void DropBlock()
        {
            // The tutorial always drops into column 6, ignoring the search result.
            int dropIndex = FindDropIndex();

            if(SceneManager.Instance.CheckTutorial())
            {
                dropIndex = 6;
            }

            // An occupied column cancels this drop without using a pool slot.
            if(rocks[dropIndex] != null)
            {
                return;
                
            }


            // New blocks appear 15 units above the camera in the column's centre.
            Vector3 dropPos = new Vector3(dropPositions[dropIndex].x, transform.position.y + 15f, dropPositions[dropIndex].z);
            
                rocks[dropIndex] = rockPool[rockIndex].transform;
                rocks[dropIndex].position = dropPos;

            
                // A random horizontal flip, by a -1 x scale, varies the look of reused blocks.
                int flip = Random.Range(0, 2);

                if(flip == 0)
                {
                    rocks[dropIndex].transform.localScale = Vector3.one;
                }
                else
                {
                    rocks[dropIndex].transform.localScale = new Vector3(-1, 1, 1);
                }

                

                // A falling block needs its collider for colPass to detect it. Blocks that have
                // landed or were placed at the start have theirs turned off.
                rocks[dropIndex].GetComponent<Collider2D>().enabled = true;

                rockIndex = (rockIndex + 1) % rockPool.Length;

            // The column's sunbeam is hidden while the block is high above. LowerBlocks shows it
            // again as the block nears the view.
            sunbeams[dropIndex].SetActive(false);
           

        }


        void PlaceTicket()
        {
            // Picks random columns until one's centre is at least 1 unit from the player's x, so
            // the ticket never appears right under the player.
            int ticketPos = Random.Range(0, 8);

            while(Mathf.Abs(player.transform.position.x - dropPositions[ticketPos].x) < 1)
            {
                ticketPos = Random.Range(0, 8);
            }

            ticketIndex = ticketPos;
            
            // The ticket sits at the column's current landing point, on top of its stack.
            Vector3 posToMove = dropPositions[ticketPos];

            ticketObj.transform.position = posToMove;

            
            ticketObj.GetComponent<SpriteRenderer>().enabled = true;
            // -1 marks the ticket as in play. LowerBlocks then stops counting down, and
            // StruckTicket accepts a hit.
            ticketCD = -1;

        }

        public void StruckTicket(Vector3 pos)
        {
            // Only the first hit on a ticket in play counts. Resetting ticketCD below makes later
            // overlaps in the same contact do nothing.
            if(ticketCD == -1)
            {
                // The ticket event carries the hit's screen position, converted through this
                // camera.
                ScoreManager.Instance.QueueGameTickets("DepthDodge-TicketEvent", GetComponent<Camera>().WorldToScreenPoint(pos), _score.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true);
                //Add to tracker
                GameObject.Find("TPH Tracker").GetComponent<tphTracker>().AddTicketsToTracker(1);

                // The ticket object is hidden, not moved, and ticketIndex keeps its column.
                ticketObj.GetComponent<SpriteRenderer>().enabled = false;

                ticketObj.transform.GetChild(0).gameObject.GetComponent<AutoActiveParticle>().ToggleParticle(true);

                ticketCD = Random.Range(2, 4);
            }
        }

        void LowerBlocks()
        {
            for (int i = 0; i < rocks.Length; i++)
            {
                if (rocks[i] != null)
                {
                    // Each falling block moves down blockDropSpeed units per second.
                    rocks[i].Translate(Vector3.down * Time.deltaTime * blockDropSpeed);

                    // The column's sunbeam comes back once the block is within 8.25 units above
                    // the camera.
                    if(rocks[i].position.y < transform.position.y + 8.25f)
                    {
                        sunbeams[i].SetActive(true);
                    }

                    // Passing below the landing point counts as landing. The block snaps back to
                    // the exact point, and the column rises by one.
                    if(rocks[i].position.y < dropPositions[i].y)
                    {
                        landingRocks[landingIndex].transform.position = dropPositions[i] - Vector3.up / 2;
                        landingRocks[landingIndex].Play();

                        landingIndex = (landingIndex + 1) % landingRocks.Length;

                        rocks[i].position = dropPositions[i];
                        dropPositions[i] += Vector3.up;
                        // Turning off the collider stops landed blocks from triggering colPass.
                        rocks[i].GetComponent<Collider2D>().enabled = false;

                        // Runs after the snap and column update, so the player check sees the
                        // block at its final place.
                        player.KillPlayerIfStuck(rocks[i].gameObject);

                        int randSFX = Random.Range(0, 2);

                        if (randSFX == 0)
                        {
                            AudioManager.Play("Firework1", SoundType.SFX);
                        }
                        else
                        {
                            AudioManager.Play("Firework2", SoundType.SFX);
                        }

                        // A landing in the ticket's column moves the ticket away and restarts the
                        // cooldown. A landing in any other column counts the cooldown down, and at
                        // 0 places a new ticket. While the ticket is in play (-1), neither branch
                        // changes it.
                        if(ticketIndex == i)
                        {
                            ticketObj.transform.position = Vector3.down * 10;
                            ticketCD = Random.Range(2, 4);
                        }
                        else
                        {
                            if(ticketCD > 0)
                            {
                                ticketCD--;
                            }
                            else if(ticketCD == 0)
                            {
                                
                                PlaceTicket();

                            }
                        }
                        

                        // Freeing the slot lets FindDropIndex choose this column again.
                        rocks[i] = null;

                        UpdateCameraTarget();

                        blocksLanded++;
                    }
                }
            }
        }

        /// <summary>
        /// Counts a row whenever the lowest column rises, which means every column has reached a
        /// new height. It then aims the camera one unit higher per row above the floor, and the
        /// background half as far. For example, with the lowest column at -1.4, the camera target
        /// is 3 units above its start and the background target is 1.5 units above.
        /// </summary>
        void UpdateCameraTarget()
        {
            float lowestHeight = GetLowestHeight();

            if(lowestHeight > prevHeight)
            {
                rowsLanded++;
            }

            prevHeight = lowestHeight;

            camTargetPos = new Vector3(camStartPos.x, camStartPos.y + lowestHeight + 4.4f, camStartPos.z);
            bgTargetPos = new Vector3(camStartPos.x, camStartPos.y + (lowestHeight + 4.4f) / 2, camStartPos.z);
        }

        /// <summary>
        /// Minimum landing y over all eight columns. It serves as the completed-row height and as
        /// the reference for FindDropIndex's height limit.
        /// </summary>
        float GetLowestHeight()
        {
            float lowest = dropPositions[0].y;

            for (int i = 1; i < 8; i++)
            {
                if (dropPositions[i].y < lowest)
                {
                    lowest = dropPositions[i].y;
                }
            }
            return lowest;
        }
        /// <summary>
        /// Recycles wall pieces in a fixed stride. A piece more than 20 units below the camera
        /// jumps up by 34.4375, and one more than 15 units above drops by the same amount.
        /// </summary>
        void UpdateWalls()
        {
            for (int i = 0; i < walls.Length; i++)
            {
                if (walls[i].position.y < transform.position.y - 20)
                {
                    walls[i].Translate(Vector3.up * 34.4375f);

                }
                else if (walls[i].position.y > transform.position.y + 15)
                {
                    walls[i].Translate(Vector3.up * -34.4375f);
                }
            }
        }

        void UpdateCameraPos()
        {
            // Moves 10 percent of the remaining distance each frame, so the speed of the follow
            // depends on frame rate.
            transform.position = Vector3.Lerp(transform.position, camTargetPos, 0.1f);

            // The background is lerped from the camera's new position, not from its own, so it
            // stays tied to the camera.
            bg.position = Vector3.Lerp(transform.position, bgTargetPos, 0.1f);
        }

        void CheckForDrops()
        {
            // Fires at most once per frame. nextDrop advances by dropRate rather than from the
            // current time, so the 1-second schedule doesn't drift.
            if (elapsedTime > nextDrop)
            {
                nextDrop += dropRate;



                // By completed rows: up to 2 gives 1 block per cycle, 3 to 10 gives 2, 11 to 20
                // gives 3, 21 to 40 gives 4, and over 40 gives 2 again.
                if(rowsLanded > 40)
                {
                    dropNum = 2;
                }
                else if(rowsLanded > 20)
                {
                    dropNum = 4;
                }
                else if(rowsLanded > 10)
                {
                    dropNum = 3;
                }
                else if(rowsLanded > 2)
                {
                    dropNum = 2;
                }
                else
                {
                    dropNum = 1;
                }
                

                // The speed grows by one unit per second for every three rows. For example, 30
                // rows give 20 units per second.
                blockDropSpeed = (rowsLanded / 3f) + 10f;

                //Set to -1 before every drop cycle so that it always resets
                prevDropIndex = -1;
                for(int i = 0; i < dropNum; ++i)
                {
                    DropBlock();

                    
                }
                
            }
        }
        
    }

}
