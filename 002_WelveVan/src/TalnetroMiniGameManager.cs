/*
 * Base behaviour for a mini-game that drives the TALNETRO.MiniGame.GameManager on the same object.
 * OnEnable finds the object named TalnetroGameConnector, subscribes its Scene handlers and zeroes
 * the score; OnDisable unsubscribes them. Each frame, Update runs the tutorial flow through the
 * connector's Paused flag and PlatformPanelManager's tutorial state, returning early in several of
 * those states before calling GameUpdate. StartGame, RestartGame, QuitGame and GameOver reset or
 * end a round, and End hands the result to the platform's game-over screen. Tutorial completion is
 * read from the PlayerPrefs key BigTimeInGameTutorial plus the game id, where 1 means complete.
 */
using TALNETRO.MiniGame;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TALNETRO;

[RequireComponent (typeof (TALNETRO.MiniGame.GameManager))]
public class TalnetroMiniGameManager : MonoBehaviour
{
	private bool _inTutorialMode = false;
	public bool InTutorialMode
	{
		get
		{
			return _inTutorialMode;
		}
		set
		{
			_inTutorialMode = value;
		}
	}
	
	protected string _KEY_1 = "ENCRYPTION_KEY_PLACEHOLDER";
	protected string _KEY_2 = "ENCRYPTION_SALT_PLACEHOLDER";
	
	// Data
	protected TalnetroGameConnector _talnetroGameConnector;

	protected bool failed;
	/// <summary>
	/// The score is held encrypted as a decimal string; GameScore decrypts it, and each reset
	/// writes "0".
	/// </summary>
	protected EncryptedGameVariable _score = new EncryptedGameVariable(ENCRYPTTYPE.INT);
	protected EncryptedGameVariable _scoreEventFactor = new EncryptedGameVariable(ENCRYPTTYPE.FLOAT);
	protected string _backgroundMusicPath = string.Empty;
	/// <summary>
	/// Seconds accumulated before the first tutorial is shown; reset to 0 when the tutorial
	/// appears.
	/// </summary>
	protected float _delta = 0.0f;
	protected string _pureScoreTicketEvent = string.Empty;
	protected bool _gameOver = false;

	protected bool _showingGameBannerAd = false;
	/// <summary>
	/// Starts false and is not set in this class, so no in-game banner is requested until it
	/// becomes true.
	/// </summary>
	protected bool _allowBannerAds = false;
	/// <summary>
	/// Counts banner requests per round; Update stops asking after two, and StartGame and
	/// RestartGame reset the count.
	/// </summary>
	protected int _bannerAttempts = 0;
	protected bool _isPaused = false;

	public Camera _camera;
	public Text ScoreText;                              // UI Text box to display the score

	public float GameOverDelay;

	private bool _TutorialComplete = false;
	protected InGameTutorialBar _inGameTutorialBar;

	/// <summary>
	/// Last seen character index. It is set to -1 on enable, start, restart and resume, so any
	/// mismatch with PlayerProfile.currentCharacter makes Update call CharacterChanged.
	/// </summary>
	protected int _currentCharacterIndex = -1;

	public int GameScore
	{
		get
		{
			return _score.GetDecryptedInt;
		} 
	}

	public bool TutorialComplete
	{
		get
		{
			return _TutorialComplete;
		}
	}
	
	public bool IsPaused
	{
		get
		{
			return _isPaused;
		}
	}
	
	protected void OnEnable()
	{
		// The connector is looked up by object name on every enable. With none, the game runs
		// standalone, and GameHasPriority and MainMenuHasPriority both return true.
		GameObject temp = GameObject.Find ("TalnetroGameConnector");

		if (temp != null) 
		{
			_talnetroGameConnector = temp.GetComponent<TalnetroGameConnector>();
		
			if (_talnetroGameConnector != null) 
			{
				_talnetroGameConnector.SetDelegates();
			}
		}

		_score.EncryptedVariable = "0";

		if (ScoreText != null) 
		{
			ScoreText.text = "0";
		}

		_currentCharacterIndex = -1;

		if (!_TutorialComplete) 
		{
			// Only a stored 1 marks the tutorial complete, and once the flag is true it is not
			// read again here.
			_TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.Id.ToString(), 0) == 1;
		}
	}
	
	protected void OnDisable()
	{
		if (_talnetroGameConnector != null) 
		{
			_talnetroGameConnector.RemoveDelegates();
		}
		
		_score.EncryptedVariable = "0";
		
		if (ScoreText != null) 
		{
			ScoreText.text = "0";
		}
	}

	void Update()
	{
		// With no connector, MainMenuHasPriority is true, so the menu effect runs every frame
		// alongside GameUpdate.
		if (MainMenuHasPriority () && GetComponent<TALNETRO.MiniGame.GameManager>() != null)
		{
			GetComponent<TALNETRO.MiniGame.GameManager>().MainMenuUpdateEffect();
		}

		// connector not set, game is being debugged; allow the game to run on its own
		if (_talnetroGameConnector != null)
		{
			if (_currentCharacterIndex != (int)PlayerProfile.currentCharacter && GetComponent<TALNETRO.MiniGame.GameManager>() != null)
			{
				GetComponent<TALNETRO.MiniGame.GameManager>().CharacterChanged();
			}

			// Play-game tile clicked; wait to be given priority in order to initialize text
			if (!GameHasPriority ())
			{
				return;
			}

			if (InTutorialMode && GetComponent<TALNETRO.MiniGame.GameManager>() != null)
			{
				GetComponent<TALNETRO.MiniGame.GameManager>().ForceGameFeaturesForTutorial();
			}

			// While paused, gameplay waits. If the tutorial is ready and the game reports the step
			// done, the step is finished and the stored key decides between ending the tutorial
			// and pausing again to show the next step. If the tutorial is not ready, the frame
			// ends here.
			if (_talnetroGameConnector.Paused == true)
			{
				if (_talnetroGameConnector != null && _talnetroGameConnector.IsTutorialReady())
				{
					if (IsTutorialStepComplete())
					{
						_talnetroGameConnector.Paused = false;
						_talnetroGameConnector.FinishedStepTutorial();

						// True while the key is still 0, meaning more tutorial steps remain.
						bool checkTutorial = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.Id.ToString(), 0) == 0;

						if (!checkTutorial)
						{
							InTutorialMode = false;
							CompletedTutorial();
							
							if (GetComponent<TALNETRO.MiniGame.GameManager>() != null)
							{
								GetComponent<TALNETRO.MiniGame.GameManager>().TutorialCompletedSuccessfully();
							}
						}
						else
						{
							_talnetroGameConnector.Paused = true;
							_talnetroGameConnector.ShowInGameTutorial();
							
							if (GetComponent<TALNETRO.MiniGame.GameManager>() != null)
							{
								GetComponent<TALNETRO.MiniGame.GameManager>().SetUpNextTutorialStep();
							}
						}
					}
				}
				else
				{
					return;
				}
			}
			else if (_talnetroGameConnector != null && _talnetroGameConnector.CheckForFirstTutorial())
			{
				// start first tutorial
				// delay landing tutorial to have tile animations start first.
				if (_delta >= 1.0f) 
				{
					_delta = 0.0f;
					
					_talnetroGameConnector.Paused = true;
					_talnetroGameConnector.ShowInGameTutorial();
				} 
				else 
				{
					_delta += Time.deltaTime;
				}
				
				return;
			}
					
			// Step is -1 when no challenge or tutorial bar shows; step 0 with one showing enters
			// tutorial mode once and skips gameplay for that frame.
			int step = _talnetroGameConnector.GetCurrentTutorialStep();
			
			// use landing tile to show tutorial
			if (step == 0)
			{
				if (!InTutorialMode)
				{
					InTutorialMode = true;
					
					if (GetComponent<TALNETRO.MiniGame.GameManager>() != null)
					{
						GetComponent<TALNETRO.MiniGame.GameManager>().StartTutorial();
					}
				}
				
				return;
			}
		}

		// failed is set by QuitGame and by End after its delay, and cleared by StartGame and
		// RestartGame.
		if (failed) 
		{
			return;
		}
		
		// activate banner ad
		if (_TutorialComplete && _allowBannerAds && !_showingGameBannerAd && _bannerAttempts < 2) 
		{
			_showingGameBannerAd = AdMediator.Instance.ShowInGameBanner();
			
			_bannerAttempts++;
		}
				
		if (GetComponent<TALNETRO.MiniGame.GameManager>() != null)
		{
			GetComponent<TALNETRO.MiniGame.GameManager>().GameUpdate();
		}

		// The tutorial bar found in StartGame is destroyed on the first frame the tutorial counts
		// as complete.
		if (_TutorialComplete && _inGameTutorialBar != null) 
		{
			Destroy(_inGameTutorialBar.gameObject);
			_inGameTutorialBar = null;
		}
	}
	
	/// <summary>
	/// Expects the connector found in OnEnable. Resuming resets the character index, so the next
	/// Update check calls CharacterChanged.
	/// </summary>
	public virtual void PauseGame(bool isPause)
	{
		_talnetroGameConnector.Paused = isPause;
		_isPaused = isPause;
		
		if (isPause) 
		{
			if (ScoreText != null) 
			{
				ScoreText.gameObject.SetActive(false);
			}
		} 
		else 
		{
			if (ScoreText != null) 
			{
				ScoreText.gameObject.SetActive(true);
			}

			_currentCharacterIndex = -1;
		}
	}
	
	/// <summary>
	/// Clears every end-of-round flag and re-reads tutorial completion. It also zeroes and shows
	/// the score, restarts the music loop at volume 0.5 when a path is set, begins a new tracking
	/// round, finds the tutorial bar and allows two fresh banner attempts.
	/// </summary>
	public virtual void StartGame()
	{
		_talnetroGameConnector.Paused = false;
		failed = false;
		_gameOver = false;
		PlatformPanelManager.Instance.GameIsAlreadyOver = false;
		_inTutorialMode = false;

		if (!_TutorialComplete) 
		{
			_TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.Id.ToString(), 0) == 1;
		}

		_score.EncryptedVariable = "0";
		
		if (ScoreText != null) 
		{
			ScoreText.text = "0";
			ScoreText.gameObject.SetActive(true);
		}
		
		AudioManager.StopSoundOfType (SoundType.MUSIC);
		if (_backgroundMusicPath != string.Empty)
		{
			AudioManager.PlayLoop (_backgroundMusicPath, SoundType.MUSIC, 0.5f);
		}
		// A new round for the credit events, as the old-style games start one.
		GamePlayTracker.Instance.StartTrackinNewGame();
		_currentCharacterIndex = -1;

		if (_inGameTutorialBar == null)
		{
			_inGameTutorialBar = FindObjectOfType<InGameTutorialBar>();
		}

		_showingGameBannerAd = false;
		_bannerAttempts = 0;
	}
	
	/// <summary>
	/// Same reset as StartGame, except that the score text is not reactivated and the tutorial bar
	/// is not looked up.
	/// </summary>
	public virtual void RestartGame()
	{
		failed = false;
		_gameOver = false;
		PlatformPanelManager.Instance.GameIsAlreadyOver = false;
		_inTutorialMode = false;

		if (!_TutorialComplete) 
		{
			_TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.Id.ToString(), 0) == 1;
		}

		_score.EncryptedVariable = "0";
		
		if (ScoreText != null) 
		{
			ScoreText.text = "0";
		}
		
		_talnetroGameConnector.Paused = false;
		AudioManager.StopSoundOfType (SoundType.MUSIC);
		if (_backgroundMusicPath != string.Empty)
		{
			AudioManager.PlayLoop (_backgroundMusicPath, SoundType.MUSIC, 0.5f);
		}
		// A new round for the credit events, as the old-style games start one.
		GamePlayTracker.Instance.StartTrackinNewGame();
		_currentCharacterIndex = -1;

		_showingGameBannerAd = false;
		_bannerAttempts = 0;
	}
	
	public virtual void QuitGame()
	{
		// Setting failed makes Update stop before it reaches GameUpdate.
		failed = true;
		_gameOver = true;
		PlatformPanelManager.Instance.GameIsAlreadyOver = true;
		
		AudioManager.StopSoundOfType (SoundType.MUSIC);

		AdMediator.Instance.DestroyBanner ();
	}
	
	/// <summary>
	/// Blocks interaction and removes the banner but leaves failed unset, so GameUpdate keeps
	/// running until End sets it.
	/// </summary>
	public virtual void GameOver()
	{
		AdMediator.Instance.DestroyBanner ();
		_gameOver = true;
		PlatformPanelManager.Instance.GameIsAlreadyOver = true;
	}
	
	/// <summary>
	/// Waits GameOverDelay seconds, stops updates and hides the score. It then cleans up and passes
	/// the ticket event (scoreEvent, or _pureScoreTicketEvent when empty) and highestNumber to the
	/// platform game-over screen.
	/// </summary>
	protected IEnumerator End(int highestNumber = 0, string scoreEvent = "")
	{
		yield return new WaitForSeconds(GameOverDelay);
		
		// Set after the delay, so the game keeps updating during GameOverDelay.
		failed = true;

		if (ScoreText != null) 
		{
			ScoreText.gameObject.SetActive(false);
		}
		
		if (GetComponent<TALNETRO.MiniGame.GameManager>() != null)
		{
			GetComponent<TALNETRO.MiniGame.GameManager>().GameOverCleanUp();
		}
		
		if (_talnetroGameConnector != null) 
		{
			_talnetroGameConnector.TransitionToGameOver(scoreEvent != string.Empty ? scoreEvent : _pureScoreTicketEvent, highestNumber);
		}
	}

	/// <summary>
	/// Queues _pureScoreTicketEvent with the final score ticketAmount times, as the old-style games
	/// do at their end, and keeps the final score as the round's; -1 queues none, as IncreaseScore
	/// has credited each point.
	/// </summary>
	protected void AwardScoreTickets(int finalScore, int ticketAmount = -1)
	{
		GamePlayTracker tracker = GamePlayTracker.Instance;

		// A zero or negative count skips the loop; a count of 3 queues three identical entries.
		for (int i = 0; i < ticketAmount; i++)
		{
			ScoreManager.Instance.QueueGameTickets(_pureScoreTicketEvent, finalScore, tracker.GamePlayID, tracker.GamePlayTime, tracker.CharacterID);
		}

		tracker.GameScore = finalScore;
	}

	/// <summary>
	/// Queues one ticket event that flies from position. With no connector nothing is queued.
	/// </summary>
	protected void AwardTicketEvent(string eventId, Vector3 position, bool addFakeTickets = false)
	{
		if (_talnetroGameConnector != null)
		{
			_talnetroGameConnector.AddEventToScoreWithPosition(eventId, position, addFakeTickets);
		}
	}

	// Level hooks for level-based games; the base has no levels, so the first two do nothing.
	public virtual void ShowLevelMenu()
	{
	}

	public virtual void NextLevel()
	{
	}

	public virtual void RetryLevel()
	{
		// Retrying goes through the platform's Restart.
		PlatformPanelManager.Instance.Restart();
	}

	public virtual void ForceGameSelectionScene()
	{
		PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
	}

	public virtual bool GameHasPriority()
	{
		if (_talnetroGameConnector != null) 
		{
			return _talnetroGameConnector.GameHasPriority();
		}
		
		// Without a connector the game always has priority, so it can run on its own.
		return true;
	}
	
	public virtual bool MainMenuHasPriority()
	{
		if (_talnetroGameConnector != null) 
		{
			return _talnetroGameConnector.MainMenuHasPriority();
		}
		
		return true;
	}
	
	public virtual bool InteractionAllowed()
	{
		if (_gameOver)
		{
			return false;
		}

		if (_talnetroGameConnector != null) 
		{
			int step = _talnetroGameConnector.GetCurrentTutorialStep();
			
			
			// In tutorial mode, any shown step from 0 on allows interaction, even where the
			// connector would refuse it, for example while Paused.
			if (step >= 0 && _inTutorialMode)
			{
				return true;
			}
			
			return _talnetroGameConnector.InteractionAllowed();
		}
		
		return true;
	}

	/// <summary>
	/// Each call adds exactly one to the score and queues one credit for _pureScoreTicketEvent,
	/// which carries the score so far. With no connector nothing changes.
	/// </summary>
	public virtual void IncreaseScore(int value, Vector3 tilePosition = new Vector3())
	{
		if (_talnetroGameConnector != null) 
		{
			// From tutorial step 1 on, each point pauses the game and shows the next tutorial
			// panel before the point counts.
			if (_talnetroGameConnector.CheckForTutorial())
			{
				_talnetroGameConnector.Paused = true;
				_talnetroGameConnector.ShowInGameTutorial();
			}
		
			// The decrypted score is incremented and written back as a string, and the tracker
			// receives the same total.
			int tempScore = _score.GetDecryptedInt;
		
			tempScore++;
		
			_score.EncryptedVariable = tempScore.ToString();
			GamePlayTracker.Instance.GameScore = tempScore;
		
			_talnetroGameConnector.AddEventToScore (_pureScoreTicketEvent);
		
			if (ScoreText != null) 
			{
				ScoreText.text = tempScore.ToString();
			}
		}
	}

	public void CompletedTutorial()
	{
		// Reads the stored flag afresh, so it can also set _TutorialComplete to false if the key
		// is not 1.
		_TutorialComplete = PlayerPrefs.GetInt("BigTimeInGameTutorial" + PlatformPanelManager.Instance.gameInfo.Id.ToString(), 0) == 1;
	}

	/// <summary>
	/// Without a GameManager the step counts as done, so a paused tutorial advances at once.
	/// </summary>
	public bool IsTutorialStepComplete()
	{
		if (GetComponent<TALNETRO.MiniGame.GameManager>() != null)
		{
			return GetComponent<TALNETRO.MiniGame.GameManager> ().TutorialStepComplete ();
		}
		
		return true;
	}
}
