/*
 * Runs one puzzle session on the camera object, from a restart through a series of grids to game
 * over, keeping the move, bonus and score counters encrypted in memory. A scene restart event
 * calls OnRestart, which resets the counters and starts InitialSetup; that coroutine has the grid
 * component build a board and waits until gridMin becomes zero or more, which this class itself
 * never does. Each player move goes through MadeMove, a solved board through PuzzleSolved and
 * GetNewGrid, and running out of both move pools through End. The coroutines, the move handlers
 * and the display all read and write the same encrypted fields, so each one decrypts a value
 * before doing arithmetic on it and encrypts the result back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALNETRO;

namespace ChronoCombine
{
    public class gameControl : MonoBehaviour
    {
        //Remember to add to your own unique key here
		public const string KEY_1 = "KEY_1_PLACEHOLDER";
		public const string KEY_2 = "KEY_2_PLACEHOLDER";

        //Declare initial variables
        private gridControl grid;
        public bool paused = true;
        public bool isPlaying;
        private int myMoves;
        public int gridMin;
        private string movesRemaining;
        private string bonusMoves;
        private TextMesh moveNum;
        private TextMesh scoreNum;
        private TextMesh extraNum;
        private TextMesh timerNum;
        private Animator infoBox;
        private GameObject introAboveText;
        private GameObject loadText;
        private GameObject initialLoadText;
        private TextMesh introInfoNum;
        private string bonusUsed;
        private TextMesh overNum;
        private GameObject perfectText;
        private Camera _camera;
        private Vector3[] _buttonsPos;
        private BlurOptimizedCamera _blurCamera;
        private bool _playSecondTrack = false;
        private bool _isBarShow = false;

        /// <summary>
        /// Event names used as keys when tickets are queued: one for the final score and one for
        /// each outcome of a solved board.
        /// </summary>
        private string solveEvent = "ChronoCombine-ScoreEvent";
        private string perfectBonus = "ChronoCombine-PerfectBonus";
        private string oneBonus = "ChronoCombine-OneOverBonus";
        private string twoBonus = "ChronoCombine-TwoOverBonus";
        private string threeBonus = "ChronoCombine-ThreeOverBonus";

        //For tracking puzzles solved (each puzzle solved is equal to 1 point).
        private EncryptedGameVariable puzzlesSolved = new EncryptedGameVariable(ENCRYPTTYPE.INT);

        /// <summary>
        /// Adds a blur component to the camera and blurs it at once, so the scene stays blurred
        /// until OnRestart calls UnBlur.
        /// </summary>
        private void Awake()
        {
            _camera = this.GetComponent<Camera>();
            if(_camera != null)
            {
                _blurCamera = _camera.gameObject.AddComponent<BlurOptimizedCamera>();
                if(_blurCamera != null)
                {
                    _blurCamera.Blur(0.01f);
                }
            }
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps scene events from reaching this
        /// component while it is disabled.
        /// </summary>
        private void OnEnable()
        {
            TALNETRO.Scene.onRestart += OnRestart;
            TALNETRO.Scene.onPause += OnPause;
        }

        private void OnDisable()
        {
            TALNETRO.Scene.onRestart -= OnRestart;
            TALNETRO.Scene.onPause -= OnPause;
        }

        /// <summary>
        /// _playSecondTrack is read here before ResetGame clears it, so a restart resumes whichever
        /// gameplay track was due next. Music is restarted only if that loop is not already
        /// playing.
        /// </summary>
        private void OnRestart() 
        {
            if(_playSecondTrack == false)
            {
                if(AudioManager.IsPlaying("CC Gameplay BGM 1 LOOP",SoundType.MUSIC) == false)
                {
                    AudioManager.StopSoundOfType(SoundType.MUSIC);
                    AudioManager.PlayLoop("CC Gameplay BGM 1 LOOP", SoundType.MUSIC, 0.5f, false, 2.0f);
                }
            }
            else
            {
                if( AudioManager.IsPlaying("CC Gameplay BGM 2 LOOP",SoundType.MUSIC) == false )
                {
                    AudioManager.StopSoundOfType(SoundType.MUSIC);
                    AudioManager.PlayLoop("CC Gameplay BGM 2 LOOP", SoundType.MUSIC, 0.5f, false, 2.0f);
                }
            }
            
            if(_blurCamera != null)
            {
                _blurCamera.UnBlur(0.5f);
            }
            ResetGame();
        }

        /// <summary>
        /// While the first tutorial step is showing, pausing records whether the tutorial bar is
        /// up; InitialSetup waits on that flag before showing the in-game hint.
        /// </summary>
        private void OnPause(bool isPause)
        {
            paused = isPause;
            if(paused == true && SceneManager.Instance.CheckTutorial() && SceneManager.Instance.tutorialStep == 0)
            {
                _isBarShow = SceneManager.Instance.isShowTutBar;
            }
        }

        /// <summary>
        /// Returns Vector3.zero before Start has filled the table or when the index is past its
        /// end.
        /// </summary>
        public Vector3 GetButtonPos(int index)
        {
            if(_buttonsPos != null && index < _buttonsPos.Length)
            {
                return _buttonsPos[index];
            }
            return Vector3.zero;
        }

        // Use this for initialization
        void Start()
        {
            // Starts the splash music only if it is not already playing, so re-entering the scene
            // does not restart the loop.
            if( AudioManager.IsPlaying("CC Splash BGM LOOP",SoundType.MUSIC) == false )
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("CC Splash BGM LOOP", SoundType.MUSIC, 0.5f, false, 2.0f);
            }

			//Set variables to their named objects and components
			infoBox = GameObject.Find("InfoBox").GetComponent<Animator>();
            moveNum = GameObject.Find("MoveNum").GetComponent<TextMesh>();
            scoreNum = GameObject.Find("ScoreNum").GetComponent<TextMesh>();
            extraNum = GameObject.Find("extraNum").GetComponent<TextMesh>();
            introInfoNum = GameObject.Find("IntroInfoNum").GetComponent<TextMesh>();
            introAboveText = GameObject.Find("IntroInfoText");
            overNum = GameObject.Find("overNum").GetComponent<TextMesh>();
            perfectText = GameObject.Find("perfectText");
            loadText = GameObject.Find("loadText");
            initialLoadText = GameObject.Find("initialLoadText");

            _camera = this.GetComponent<Camera>();
            // Builds a table of button positions in viewport space, indexed by each button's
            // colourIndex. The table has one slot per button found, so an index at or above that
            // count is never stored, a slot with no matching button stays zero, and when two
            // buttons share an index the later one found wins. z is zeroed so only the 0 to 1
            // screen fraction remains.
            colourButton[] buttons = GameObject.FindObjectsOfType<colourButton>();
            _buttonsPos = new Vector3[buttons.Length];
            for(int p = 0; p < _buttonsPos.Length; p++)
            {
                for(int b = 0; b < buttons.Length; b++)
                {
                    if(buttons[b].colourIndex == p)
                    {
                        Vector3 screenPoint = _camera.WorldToViewportPoint(buttons[b].transform.position);
                        screenPoint.z = 0.0f;
                        _buttonsPos[p] = screenPoint;
                    }
                }
            }

			grid = this.GetComponent<gridControl>();
        }

		/// <summary>
		/// Each UI object is switched off before the board is built, then the screen waits until
		/// gridMin is no longer -1, takes that value as the move allowance, and shows it.
		/// </summary>
		IEnumerator InitialSetup()
		{
			gridMin = -1;
			perfectText.SetActive (false);
			overNum.gameObject.SetActive (false);
			introAboveText.SetActive(false);
			introInfoNum.gameObject.SetActive(false);
			loadText.SetActive (false);
			initialLoadText.SetActive (true);
			introAboveText.SetActive(false);
			introInfoNum.gameObject.SetActive(false);
			
			infoBox.Play ("show");
			Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.Small);
			Handheld.StartActivityIndicator ();
			yield return new WaitForSeconds(.2f);
            // The first tutorial step gets a 4 by 4 board; every other case gets 7 by 4.
            if(SceneManager.Instance.CheckTutorial() && SceneManager.Instance.tutorialStep == 0)
            {
                base.StartCoroutine(grid.GenerateGrid(4, 4, true));
            }
            else
            {
                base.StartCoroutine(grid.GenerateGrid(7, 4, true));
            }
			
			// Waits a frame at a time until gridMin is set to zero or more, since this class only
			// ever sets it to -1.
			while (gridMin < 0) {
				yield return new WaitForEndOfFrame();
			}

			// The grid's minimum move count becomes the move allowance for this board.
			movesRemaining = Encryption.Encrypt (KEY_1, KEY_2, gridMin);
			Handheld.StopActivityIndicator ();
            // Outside the tutorial, play does not start while the challenge screen is still
            // showing.
            if(SceneManager.Instance.CheckTutorial() == false)
            {
                while(SceneManager.Instance.isShowChallenge)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            
			introAboveText.SetActive(true);
			introInfoNum.gameObject.SetActive(true);
			introInfoNum.text = "" + gridMin;

			perfectText.SetActive (false);
			overNum.gameObject.SetActive (false);
			infoBox.Play ("hide");
			loadText.SetActive (false);
			initialLoadText.SetActive (false);
			UpdateDisplay(myMoves);

            if(SceneManager.Instance.CheckTutorial())
            {
                // The hint is placed at the position of the button the grid picks for the current
                // tutorial step, looked up in the table built in Start.
                int index = grid.GetButtonIndex(SceneManager.Instance.tutorialStep);
                Vector3 pos = _buttonsPos[index];
                yield return new WaitForSeconds(2.0f);
                if(SceneManager.Instance.tutorialStep == 0)
                {
                    // First waits for the tutorial bar to have been seen, then for it to close, so
                    // the hint does not cover the bar.
                    while(_isBarShow == false)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    while(SceneManager.Instance.isShowTutBar == true)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    _isBarShow = true;
                }
                SceneManager.Instance.ShowInGameTutorialAtLocation(pos);
            }

			// Only from here on can MadeMove end the game.
			isPlaying = true;
		}

        public void PuzzleSolved()
        {
            AudioManager.Play("CC Complete Positive", SoundType.SFX, 0.5f);

            //Increment your puzzlesSolved variable
            //Always remeber to do this when adding score increments
            puzzlesSolved.EncryptedVariable = "" + (puzzlesSolved.GetDecryptedInt + 1);
            // Cleared before the next board loads, so MadeMove cannot end the game while
            // GetNewGrid is running.
            isPlaying = false;
            //Reset the game to start a new grid / puzzle
            StartCoroutine(GetNewGrid());
        }

        /// <summary>
        /// Takes each move from the board's allowance first and from the shared bonus pool only
        /// when the allowance is empty. For example, with 1 move and 10 bonus left, the first call
        /// leaves 0 and 10; the next leaves 0 and 9 and raises bonusUsed to 1.
        /// </summary>
        public void MadeMove()
        {
            //Decrypt the moves remaining and bonus moves
            int moves = Encryption.DecryptInt(KEY_1, KEY_2, movesRemaining);
            int bonus = Encryption.DecryptInt(KEY_1, KEY_2, bonusMoves);

            //If there are still moves remaining, take one away
            if (moves > 0)
            {
                //Take away a move
                moves--;
            }
            else
            {
                // Counts bonus moves spent on this board; GetNewGrid reads it to pick the outcome
                // ticket and then sets it back to zero.
                bonusUsed = Encryption.Encrypt(KEY_1, KEY_2, Encryption.DecryptInt(KEY_1, KEY_2, bonusUsed)+1);
                //Take away an extra move
                bonus--;
            }
            // myMoves counts every move on this board and is set back to zero when the next board
            // is ready.
            myMoves++;

            //Write the new movesRemaining and bonus moves back
            movesRemaining = Encryption.Encrypt(KEY_1, KEY_2, moves);
            bonusMoves = Encryption.Encrypt(KEY_1, KEY_2, bonus);

            //Call the script to update our display to reflect the moves we have left
            UpdateDisplay(myMoves);

            //Run out of moves?
            if (isPlaying == true)
            {
                //Clear the grid and delete all the pieces
                if ((moves <= 0) && (bonus <= 0))
                {
                    isPlaying = false;
                    grid.ClearBoard();
                    AudioManager.Play("CC Complete Negative", SoundType.SFX);
                    StartCoroutine(End());
                }
            }

        }



        /// <summary>
        /// The game-over flag is set before the two-second pause, then the score music starts and
        /// tickets are queued.
        /// </summary>
        IEnumerator End()
        {
            SceneManager.Instance.GameIsAlreadyOver = true;
            yield return new WaitForSeconds(2);
			
            if( AudioManager.IsPlaying("CC Score BGM LOOP", SoundType.MUSIC) == false )
            {
                AudioManager.StopSoundOfType(SoundType.MUSIC);
                AudioManager.PlayLoop("CC Score BGM LOOP", SoundType.MUSIC, 0.5f, false, 2.0f);
            }
			// The ticket count is the solved count times the score factor, rounded down; for
			// example 5 solved with a factor of 0.5 gives floor(2.5) = 2, so the same entry is
			// queued twice, while a result below 1 queues nothing.
			int scoreTicketAmount = (int) Mathf.Floor(puzzlesSolved.GetDecryptedInt * ScoreManager.Instance.ScoreEventFactor);
            if(scoreTicketAmount > 0)
            {
                for(int i=0;i<scoreTicketAmount;++i)
                {
                    ScoreManager.Instance.QueueGameTickets( solveEvent, puzzlesSolved.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, false, false );
                }
            }
			GamePlayTracker.Instance.GameScore = puzzlesSolved.GetDecryptedInt;
            SceneManager.Instance.GameOver(puzzlesSolved, solveEvent);
        }

        /// <summary>
        /// Starts a new tracked game and returns every counter to its starting value before the
        /// setup coroutine runs, since InitialSetup and MadeMove both decrypt these fields.
        /// </summary>
        void ResetGame()
        {
            GamePlayTracker.Instance.StartTrackinNewGame();
            _playSecondTrack = false;
            //Set paused to false and is playing to false
            //Set bonusMoves to 10
            //Set movesRemaining to 0
            //Set bonusUsed to 0
            //Set puzzlesSolved to 0
            paused = false;
            isPlaying = false;

            movesRemaining = Encryption.Encrypt(KEY_1, KEY_2, 0);
            bonusMoves = Encryption.Encrypt(KEY_1, KEY_2, 10);
            bonusUsed = Encryption.Encrypt(KEY_1, KEY_2, 0);
            puzzlesSolved.EncryptedVariable = "0";

            //Start a coroutine which will do the initial setup of the game
            StartCoroutine(InitialSetup());
        }

        /// <summary>
        /// Shows the solved count, the moves left on this board and the bonus pool, each read back
        /// from its stored form.
        /// </summary>
        public void UpdateDisplay(int madeMoves)
        {
            //Update the score display to show the score
            scoreNum.text = "" + puzzlesSolved.GetDecryptedInt;
            //Update the moves display to show how many moves remain
            moveNum.text = "" + Encryption.DecryptInt(KEY_1, KEY_2, movesRemaining);
            //Update the extra display to show the extra moves
            extraNum.text = "" + Encryption.DecryptInt(KEY_1, KEY_2, bonusMoves);
        }

        /// <summary>
        /// Play time is added only while not paused; paused starts true and is first cleared by
        /// ResetGame.
        /// </summary>
        void Update()
        {
            if (paused == false)
            {
                GamePlayTracker.Instance.AddElaspsedGameTime(Time.deltaTime);
            }
        }

        /// <summary>
        /// Alternates the two gameplay tracks, one per board, because the flag is flipped after the
        /// track is chosen.
        /// </summary>
        IEnumerator GetNewGrid()
        {
            yield return new WaitForSeconds(0.5f);
            if(_playSecondTrack == false)
            {
                if(AudioManager.IsPlaying("CC Gameplay BGM 1 LOOP", SoundType.MUSIC) == false)
                {
                    AudioManager.StopSoundOfType(SoundType.MUSIC);
                    AudioManager.PlayLoop("CC Gameplay BGM 1 LOOP", SoundType.MUSIC, 0.5f, false, 2.0f);
                }
            }
            else
            {
                if(AudioManager.IsPlaying("CC Gameplay BGM 2 LOOP", SoundType.MUSIC) == false)
                {
                    AudioManager.StopSoundOfType(SoundType.MUSIC);
                    AudioManager.PlayLoop("CC Gameplay BGM 2 LOOP", SoundType.MUSIC, 0.5f, false, 2.0f);
                }
            }
            _playSecondTrack = !_playSecondTrack;

            // Setting gridMin back to -1 makes the wait loop below hold until the new board is
            // ready.
            gridMin = -1;
            perfectText.SetActive(false);
            overNum.gameObject.SetActive(false);
            introAboveText.SetActive(false);
            introInfoNum.gameObject.SetActive(false);
            loadText.SetActive(true);
            initialLoadText.SetActive(false);

            //Show the info box splash screen
            infoBox.Play("show");

			// The info box's screen position is passed with each outcome ticket.
			Vector3 gamePos = this.GetComponent<Camera>().WorldToScreenPoint(infoBox.transform.position);
			
            //Check if a move was used from the extras...
            int bonusMov = Encryption.DecryptInt(KEY_1, KEY_2, bonusUsed);
            if (bonusMov > 0)
            {
                //Not perfect show the over moves
                perfectText.SetActive(false);
                overNum.gameObject.SetActive(true);
                overNum.text = "" + bonusMov;
                if (bonusMov == 3)
				{
					ScoreManager.Instance.QueueGameTickets(threeBonus, gamePos, puzzlesSolved.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true, false);
                }
                else if (bonusMov == 2)
				{
					ScoreManager.Instance.QueueGameTickets(twoBonus, gamePos, puzzlesSolved.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true, false);
                }
                else if (bonusMov == 1)
				{
					ScoreManager.Instance.QueueGameTickets(oneBonus, gamePos, puzzlesSolved.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true, false);
                }

                //Set bonus used back to 0
                bonusUsed = Encryption.Encrypt(KEY_1, KEY_2, 0);
            }
            else
            {
				//Perfect Solve
                perfectText.SetActive(true);
                overNum.gameObject.SetActive(false); 
				ScoreManager.Instance.QueueGameTickets(perfectBonus, gamePos, puzzlesSolved.GetDecryptedInt, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true, false);
            }

            //Load up a new grid
            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
            Handheld.StartActivityIndicator();
            yield return new WaitForSeconds(1);
            // The third argument is false here and true in InitialSetup.
            StartCoroutine(grid.GenerateGrid(7, 4, false));
			
			while (gridMin < 0) {
				yield return new WaitForEndOfFrame();
			}

			// As in InitialSetup, the new board's minimum move count replaces the move allowance;
			// the bonus pool keeps what is left.
			movesRemaining = Encryption.Encrypt (KEY_1, KEY_2, gridMin);
			Handheld.StopActivityIndicator ();

			//Use our grid move count to update our display
			perfectText.SetActive(false);
			overNum.gameObject.SetActive(false); 
			introAboveText.SetActive(true);
			introInfoNum.gameObject.SetActive(true);
			introInfoNum.text = "" + gridMin;
			infoBox.Play("hide");
            loadText.SetActive(false);
            initialLoadText.SetActive(false);
			myMoves = 0;
			
			//Let our system know that move counting can start again
            UpdateDisplay(myMoves);
        }
    }
}
