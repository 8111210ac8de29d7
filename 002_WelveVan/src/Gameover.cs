/*
 * Runs the end-of-round screen. On enable it reads the queued score and this round's tickets,
 * starts the score board, and subscribes to network, level-up, credit, score-board and Kiip
 * events; OnDisable removes those subscriptions. Credit results go through OnAddedCredit into
 * UpdateGameover, and the buttons come back through the score board, level-up or Kiip callbacks.
 * CallLeaderBoard either posts a score or reuses the cached list. OnLeaderSucceed or
 * OnLeaderFailed then shows the list or a tip and calls BestScore, which merges the best scores
 * and writes them to the offline cache. Game info comes from PlatformPanelManager when
 * Constants.SINGLE_GAME_PLATFORM is set and from SceneManager otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using TALNETRO;
using LanlaTix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

/// <summary>
/// Panel shown at game over; Init marks it as PANEL.GAMEOVER and caches the animator parameter hash
/// used by FadeIn, FadeOut and WaitForClose.
/// </summary>
public class Gameover : Panel 
{
	/// <summary>
	/// CallLeaderBoard uses this as the limit of _countToReload: after one real request the cached
	/// list is reused until the counter reaches this value, then the next call requests again and
	/// resets the counter to 1.
	/// </summary>
	private const int MAX_CACHE = 10;
	/// <summary>
	/// Used only to encrypt the Kiip reward quantity held in _ticket between onContentEvent and
	/// onDismissPoptartEvent.
	/// </summary>
	private const string kKey1 = "<kiip-key-1>";
    private const string kKey2 = "<kiip-key-2>";
	public Animator overlay;
	public Transform header;
	public Text bestScoreText;
	public Button homeButton;
	public Button restartButton;
	public Button freeStuffButton;
	public Button freeButton;
	public Button shareButton;
	public ScoreBoard scoreBoard;
	public GameObject loading;
	public GameObject noConnection;
	public LeaderboardContent leaderContent;
	public ShowEndGamePopup challenge;
	public ShowEndGamePopup levelup;
	public GameObject proTip;
	/// <summary>
	/// Set by ShowChallenge and used once by the next OnAddedCredit to add challenge tickets; it is
	/// also cleared in OnDisable.
	/// </summary>
	private bool _isChallenge;
	/// <summary>
	/// FadeOut does nothing unless this is true; home and restart set it, while share and free
	/// stuff clear it so the overlay stays up.
	/// </summary>
	private bool _isFadeOut;
	/// <summary>
	/// Makes WaitForSubmitScore queue the character bonus only once per enable; OnEnable resets it.
	/// </summary>
	private bool _isBonusQueued;
	private int _openParameterId;
	/// <summary>
	/// Count of leaderboard calls since the last real request; 0 means none has been made since
	/// Init.
	/// </summary>
	private int _countToReload;

	private long _score;
	private long _ingameTicket;
	/// <summary>
	/// Best score decided by BestScore; it is not reset in OnEnable, so it carries into later
	/// rounds.
	/// </summary>
	private long _bestScore;

	/// <summary>
	/// Incremented by every leaderboard result, success or failure; OnLeaderSucceed shows the tip
	/// when it is a multiple of 3.
	/// </summary>
	private int _gameOverCount;
	private bool _havePlayer;
	/// <summary>
	/// Encrypted reward quantity from Kiip, or empty when no reward is pending.
	/// </summary>
	private string _ticket = string.Empty;

	/// <summary>
	/// Static, so it persists across instances; once true, UpdateBestScore skips the tutorial steps
	/// and AddListeners wires every button.
	/// </summary>
	private static bool _isFirstTimeTutorial = false;

	/// <summary>
	/// Buttons start hidden and stay hidden until the score board, a level-up result or a Kiip
	/// callback re-enables them.
	/// </summary>
	void OnEnable()
	{
		OnEnabled();
		ToggleInteractiveButtons(false);
		_isFadeOut = false;
		_isBonusQueued = false;
		if (Constants.SINGLE_GAME_PLATFORM) {
			_score = ScoreManager.Instance.GetQueuedScore (PlatformPanelManager.Instance.gameInfo.IdAsString, PlatformPanelManager.Instance.gameInfo.ScoreEventID);
		} else {
			_score = ScoreManager.Instance.GetQueuedScore (SceneManager.Instance.gameInfo.IdAsString, SceneManager.Instance.gameInfo.ScoreEventID);
		}
		_ingameTicket = ForegroundManager.Instance.ingameUI.inGameTicket;
		loading.SetActive (false);
		leaderContent.ResetPosition ();
		// The score board must be initialised before its totalTickets is read on the next line.
		scoreBoard.Init (_ingameTicket, _score);
		ScoreManager.Instance.SetCountTickets (scoreBoard.totalTickets);
		// Each subscription here is matched by a removal in OnDisable, so a disabled panel
		// receives no callbacks.
		NetworkCommunication.OnLeaderSucceed += OnLeaderSucceed;
		NetworkCommunication.OnLeaderFailed += OnLeaderFailed;
		LevelSlider.onLevelUp += OnLevelup;
		ScoreManager.OnAddCreditDone += OnAddedCredit;
		ScoreBoard.onScoreUpdate += OnScoreUpdate;
        
        if (Constants.SINGLE_GAME_PLATFORM) {
            // The "Played Game" event is sent only when the game id is not empty.
            if(PlatformPanelManager.Instance.gameInfo.IdAsString != string.Empty) {
                // Unity Analytics Track Event
                Analytics.CustomEvent("Played Game", new Dictionary<string, object>{
                    {"Game Name", PlatformPanelManager.Instance.gameInfo.IdAsString}
                });
            }
        } else {
            if(SceneManager.Instance.gameInfo.IdAsString != string.Empty) {
                // Unity Analytics Track Event
                Analytics.CustomEvent("Played Game", new Dictionary<string, object>{
                    {"Game Name", SceneManager.Instance.gameInfo.IdAsString}
                });
            }
        }
		// The leaderboard and tip are hidden and the loader is shown until OnLeaderSucceed or
		// OnLeaderFailed decides what to display.
		proTip.SetActive(false);
		leaderContent.transform.parent.gameObject.SetActive (false);
		loading.SetActive (true);

		// Kiip Callback
		Kiip.sessionFailedToStartEvent += sessionFailedToStartEvent;
		Kiip.sessionStartedEvent += sessionStartedEvent;
		Kiip.onSaveMomentFailedEvent += onSaveMomentFailedEvent;
		Kiip.onSaveMomentFinishedEvent += onSaveMomentFinishedEvent;
		Kiip.onContentEvent += onContentEvent;
		Kiip.onShowNotificationEvent += onShowNotificationEvent;
		Kiip.onClickNotificationEvent += onClickNotificationEvent;
		Kiip.onDismissNotificationEvent += onDismissNotificationEvent;
		Kiip.onShowModalEvent += onShowModalEvent;
		Kiip.onDismissModalEvent += onDismissModalEvent;
		Kiip.onShowPoptartEvent += onShowPoptartEvent;
		Kiip.onDismissPoptartEvent += onDismissPoptartEvent;
		Kiip.onVideoShowEvent += onVideoShowEvent;
		Kiip.onVideoDismissEvent += onVideoDismissEvent;
	}

	void OnDisable()
	{
		_isChallenge = false;
		
		NetworkCommunication.OnLeaderSucceed -= OnLeaderSucceed;
		NetworkCommunication.OnLeaderFailed -= OnLeaderFailed;
		LevelSlider.onLevelUp -= OnLevelup;
		ScoreManager.OnAddCreditDone -= OnAddedCredit;
		ScoreBoard.onScoreUpdate -= OnScoreUpdate;
        
        // The overlay is turned off here only when the current scene is MAIN; otherwise it is left
        // as FadeOut and WaitForClose set it.
        if((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) || (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN))
        {
		    overlay.gameObject.SetActive(false);
        }
		// Kiip Callback
		Kiip.sessionFailedToStartEvent -= sessionFailedToStartEvent;
		Kiip.sessionStartedEvent -= sessionStartedEvent;
		Kiip.onSaveMomentFailedEvent -= onSaveMomentFailedEvent;
		Kiip.onSaveMomentFinishedEvent -= onSaveMomentFinishedEvent;
		Kiip.onContentEvent -= onContentEvent;
		Kiip.onShowNotificationEvent -= onShowNotificationEvent;
		Kiip.onClickNotificationEvent -= onClickNotificationEvent;
		Kiip.onDismissNotificationEvent -= onDismissNotificationEvent;
		Kiip.onShowModalEvent -= onShowModalEvent;
		Kiip.onDismissModalEvent -= onDismissModalEvent;
		Kiip.onShowPoptartEvent -= onShowPoptartEvent;
		Kiip.onDismissPoptartEvent -= onDismissPoptartEvent;
		Kiip.onVideoShowEvent -= onVideoShowEvent;
		Kiip.onVideoDismissEvent -= onVideoDismissEvent;
	}

	/// <summary>
	/// Called when the credit queue finishes. When online and sending, it adds this round's tickets
	/// to the encrypted DrawPoints by decrypting, adding and re-encrypting. For example, 500 stored
	/// plus 40 tickets plus 10 challenge tickets stores 550. The updated profile values are then
	/// mirrored to the offline cache. In every case it ends in UpdateGameover.
	/// </summary>
	private void OnAddedCredit(bool isSendingData)
	{
		if (NetworkCommunication.Instance.isOnline && isSendingData) 
		{
			if (AdMediator.Instance.IsAdsLoaded) 
			{
				long points = Encryption.DecryptLong ("<data-key-1>", "<data-key-2>", PlayerProfile.DrawPoints) + scoreBoard.totalTickets;
				// Challenge tickets are added once, and the flag is cleared so a later credit does
				// not add them again.
				if (_isChallenge) {
					_isChallenge = false;
					if (Constants.SINGLE_GAME_PLATFORM) {
						points += PlatformPanelManager.Instance.GetChallengeTickets ();
					}	else {
						points += SceneManager.Instance.GetChallengeTickets ();
					}
				}
				PlayerProfile.DrawPoints = Encryption.Encrypt ("<data-key-1>", "<data-key-2>", points);
                if (Constants.SINGLE_GAME_PLATFORM) {
                    // Lifetime points are not increased for games whose id contains "slot", in any
                    // letter case.
                    if(PlatformPanelManager.Instance.gameInfo != null && PlatformPanelManager.Instance.gameInfo.Id.ToString().ToLower().IndexOf("slot") == -1) {
                        long lifeTimePoints = Encryption.DecryptLong ("<data-key-1>", "<data-key-2>", PlayerProfile.LifeTimePoints) + scoreBoard.totalTickets;
				        PlayerProfile.LifeTimePoints = Encryption.Encrypt ("<data-key-1>", "<data-key-2>", lifeTimePoints);
                    }
                } else {
                    if(SceneManager.Instance.gameInfo != null && SceneManager.Instance.gameInfo.Id.ToString().ToLower().IndexOf("slot") == -1) {
                        long lifeTimePoints = Encryption.DecryptLong ("<data-key-1>", "<data-key-2>", PlayerProfile.LifeTimePoints) + scoreBoard.totalTickets;
				        PlayerProfile.LifeTimePoints = Encryption.Encrypt ("<data-key-1>", "<data-key-2>", lifeTimePoints);
                    }
                }
				// Update Offline data
				OfflineCache.Instance.Data.DrawPoints = PlayerProfile.DrawPoints;
				OfflineCache.Instance.Data.LifeTimePoints = PlayerProfile.LifeTimePoints;
				OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
				OfflineCache.Instance.UpdateOfflineLevelData();
				ForegroundManager.Instance.stripPanel.SetPlayerOffline();
			}	else {
				// Online but no ad loaded: the user start request is made again instead of
				// updating the points.
				NetworkCommunication.Instance.GetUserStart();
			}
		}	else {
			// Offline or not sending: a player with a real name only refreshes offline level data;
			// an empty name or one containing "no name" triggers a user start request.
			if(PlayerProfile.Name != null && PlayerProfile.Name != string.Empty && PlayerProfile.Name.IndexOf("no name") == -1)
			{
				OfflineCache.Instance.UpdateOfflineLevelData();
				ForegroundManager.Instance.stripPanel.SetPlayerOffline();
            } else {
                NetworkCommunication.Instance.GetUserStart();
            }
		}
		UpdateGameover(isSendingData);
	}

	/// <summary>
	/// On success it plays the score board steps, and the buttons then return through
	/// OnScoreUpdate. On failure it shows the buttons at once.
	/// </summary>
	public void UpdateGameover(bool isSucceed)
	{
		if(isSucceed) {
			scoreBoard.PlayStep();
            
            // Unity Analytics Track Event
			if(Constants.IS_FIRST_TIME_TUTORIAL && PlayerPrefs.GetInt("PlayedOnce", 0) == 0) {
                if (Constants.SINGLE_GAME_PLATFORM) {
                    Analytics.CustomEvent("Played First Game", new Dictionary<string, object>{
                        {"Game Name", PlatformPanelManager.Instance.gameInfo.IdAsString}
                    });
                }else {
                    Analytics.CustomEvent("Played First Game", new Dictionary<string, object>{
                        {"Game Name", SceneManager.Instance.gameInfo.IdAsString}
                    });
                }
                PlayerPrefs.SetInt("PlayedOnce", 1);
            }
        }	else {
			ToggleInteractiveButtons(true);
		}
	}

	/// <summary>
	/// Re-runs the score board with the score and tickets captured in OnEnable.
	/// </summary>
	public void SetReconnect()
	{
		scoreBoard.Init (_ingameTicket, _score);
	}

	public void ShowChallenge(string[] descriptions)
	{
		_isChallenge = true;
		challenge.ShowPopup (descriptions);
	}

	private void OnScoreUpdate()
	{
		ToggleInteractiveButtons(true);
	}

	/// <summary>
	/// On a real level-up outside the tutorial, it plays the sound and shows the popup. The buttons
	/// stay hidden, and CheckUnlockedGame runs when the popup closes. In every other case the
	/// buttons are shown at once.
	/// </summary>
	private void OnLevelup(bool isLevelup)
	{
		if(isLevelup && !Constants.IS_FIRST_TIME_TUTORIAL)
		{
			AudioManager.Play ("Audio/SFX/Shell/Level Up", SoundType.SFX);
			string key1 = "<data-key-1>";
			string key2 = "<data-key-2>";
            long level;
            LevelInfo l = PlayerProfile.Level;
            level = Encryption.DecryptLong (key1, key2, l.Number);
			// Unity Analytics Track Event
            if(level == 2) {
                Analytics.CustomEvent("Level Up", new Dictionary<string, object>{
                    {"Level", level}
                });
            }
			levelup.ShowPopup(Conversion.AddCommas(level));
			ShowEndGamePopup.onPopupClosed += CheckUnlockedGame;
		} else {
			ToggleInteractiveButtons (true);
		}
	}
    
    /// <summary>
    /// Removes itself first, so it runs only once per level-up popup. After the unlock check, a
    /// player at level 2 or higher saves a Kiip moment; the Kiip callbacks then either show a
    /// poptart or re-enable the buttons.
    /// </summary>
    void CheckUnlockedGame()
	{
		ShowEndGamePopup.onPopupClosed -= CheckUnlockedGame;
		// Check unlockedGame
		ForegroundManager.Instance.CheckUnlockedGame(delegate{
			// Kiip Callback
			string key1 = "<data-key-1>";
			string key2 = "<data-key-2>";
			long level = Encryption.DecryptLong (key1, key2, PlayerProfile.Level.Number);
			if (level >= 2) {
				Kiip.saveMoment ("level_1k");
			}
		});
	}

	/// <summary>
	/// Chooses between posting a score and reusing the cached list, and always ends in one of three
	/// ways. It posts a new best score, or posts on a reload condition. Otherwise it redraws from
	/// cache through OnLeaderSucceed or OnLeaderFailed.
	/// </summary>
	public void CallLeaderBoard()
	{
        
        // With no best score known yet, a cached offline high score above this round's score is
        // posted instead. For example, a cached 1200 against a round of 300 posts 1200 and
        // returns.
        if(_bestScore == 0) {
            long hiScore = 0;
            string gameIdAsString = string.Empty;
            if(Constants.SINGLE_GAME_PLATFORM) {
                gameIdAsString = PlatformPanelManager.Instance.gameInfo.IdAsString;
            } else {
                gameIdAsString = SceneManager.Instance.gameInfo.IdAsString;
            }
            if(OfflineCache.Instance.Data.HiScores != null && OfflineCache.Instance.Data.HiScores.Count > 0 && OfflineCache.Instance.Data.HiScores.ContainsKey(gameIdAsString)) {
                hiScore = OfflineCache.Instance.Data.HiScores[gameIdAsString];
            }
            if(hiScore > _score) {
                _countToReload = 1;
		        // The loader replaces the list only when nothing is cached; otherwise the old list
		        // stays visible while the request runs.
		        if(leaderContent.CountLeader() == 0) {
			        loading.SetActive(true);
			        noConnection.SetActive(false);
			        proTip.SetActive(false);
		        }
                long gscore = hiScore == 0 ? 1 : hiScore;
                PlatformDebugConsole.Print("**** ROBIN called leaderboard because of offline");;
                if( Constants.SINGLE_GAME_PLATFORM) {
                    NetworkCommunication.Instance.AddUserScoreLB(PlatformPanelManager.Instance.gameInfo.IdAsString, gscore);
                }else {
                    NetworkCommunication.Instance.AddUserScoreLB(SceneManager.Instance.gameInfo.IdAsString, gscore);
                }
                return;
            }
        }

		// A new best score is always posted. A score of 0 is sent as 1, as in every post here.
		if(_score > _bestScore) {
			_countToReload = 1;
			if(leaderContent.CountLeader() == 0) {
				loading.SetActive(true);
				noConnection.SetActive(false);
				proTip.SetActive(false);
			}
			long score = _score == 0 ? 1 : _score;
			PlatformDebugConsole.Print("**** ROBIN called leaderboard because _score " + _score + " is greater than _bestScore " + _bestScore);
			if( Constants.SINGLE_GAME_PLATFORM) {
				NetworkCommunication.Instance.AddUserScoreLB(PlatformPanelManager.Instance.gameInfo.IdAsString, score);
			}else {
				NetworkCommunication.Instance.AddUserScoreLB(SceneManager.Instance.gameInfo.IdAsString, score);
			}
		}	else {
            // Without a new best, it requests only when no request was made since Init, when the
            // counter reached MAX_CACHE, or when fewer than 3 entries are cached. After one
            // request the counter is 1. The next nine calls reuse the list and raise it to 10, and
            // the call after that requests again.
            if(_countToReload == 0 || _countToReload >= MAX_CACHE || leaderContent.CountLeader() < 3) {
				if(_countToReload >= MAX_CACHE) {
					_countToReload = 1;
				}	else {
					_countToReload++;
				}

				long score = _score == 0 ? 1 : _score;
				PlatformDebugConsole.Print("**** ROBIN called leaderboard because (_countToReload == 0) = " + (_countToReload == 0) + " or (_countToReload >= MAX_CACHE) " + (_countToReload >= MAX_CACHE) + " or leaderContent.CountLeader() < 3 = " + (leaderContent.CountLeader() < 3) );
                if( Constants.SINGLE_GAME_PLATFORM) {
                    NetworkCommunication.Instance.AddUserScoreLB(PlatformPanelManager.Instance.gameInfo.IdAsString, score);
                }else {
                    NetworkCommunication.Instance.AddUserScoreLB(SceneManager.Instance.gameInfo.IdAsString, score);
                }
                
            }	else {
                _countToReload++;

		        // Reuse path: when online, an empty string tells OnLeaderSucceed to redraw from
		        // the cached list. When offline, a cached list is handled as a failure.
		        if (NetworkCommunication.Instance.isOnline) {
			        OnLeaderSucceed (string.Empty);
		        }	else {
			        if (leaderContent.CountLeader () > 0) {
				        OnLeaderFailed ();
			        }	else {
				        // Offline with nothing cached: connectivity is checked again. If the
				        // device is now online the score is posted with the loader shown;
				        // otherwise the failure path runs.
				        NetworkCommunication.Instance.CheckConnectionWithCallback (delegate {
					        if (NetworkCommunication.Instance.isOnline) {
						        _countToReload = 1;
						        loading.SetActive (true);
						        noConnection.SetActive (false);
					            proTip.SetActive(false);
						        long gscore = _score == 0 ? 1 : _score;
						        if (Constants.SINGLE_GAME_PLATFORM) {
							        NetworkCommunication.Instance.AddUserScoreLB (PlatformPanelManager.Instance.gameInfo.IdAsString, gscore);
						        } else {
							        NetworkCommunication.Instance.AddUserScoreLB (SceneManager.Instance.gameInfo.IdAsString, gscore);
						        }
					        }	else {
						        OnLeaderFailed ();
					        }
				        }, 1);
			        }
		        }
            }
		}
	}

	/// <summary>
	/// Handles a leaderboard reply, or an empty string when the cached list is reused. The list is
	/// activated but kept at alpha 0 until this method decides between the list and the tip.
	/// </summary>
	public void OnLeaderSucceed(string data)
	{
		_gameOverCount++;
		loading.SetActive (false);
		noConnection.SetActive (false);
		proTip.SetActive (false);
		leaderContent.transform.parent.gameObject.SetActive (true);
		leaderContent.transform.parent.gameObject.GetComponent<CanvasRenderer>().SetAlpha(0);

		bool proceed = false;
		bool foundPlayer = false;
		bool hasPhotoId = PlayerProfile.FbId == null || PlayerProfile.FbId == string.Empty ? false : true;
		bool havePhotoId = true;
		bool scorebiggest = true;

		if (data != string.Empty) {
			PlatformDebugConsole.Print (" *******  LEADERBOARD DATA IS " + data);
			List<LeaderboardScore> fromJson = JsonConvert.DeserializeObject <List<LeaderboardScore>> (data);
			if (fromJson.Count > 0) {
				// Looks for the player by first and last name, ignoring case. Setting i past the
				// end stops the loop at the first match.
				for (int i = 0; i < fromJson.Count; i++) {
					if (hasPhotoId) {
						if (fromJson [i].fbId == null) {
							if (fromJson [i].fbId == string.Empty) {
								havePhotoId = false;
							}
						}
					}
					if (fromJson [i].lastName.ToLower () == PlayerProfile.LastName.ToLower ()) {
						if (fromJson [i].name.ToLower () == PlayerProfile.FirstName.ToLower ()) {

							proceed = true;
							foundPlayer = true;
							// _bestScore still holds the value from the previous BestScore here,
							// since BestScore runs only after this loop.
							if (fromJson [i].score < _bestScore) {
								scorebiggest = false;
							}
							i = fromJson.Count + 1;
						}
					}
				}
			}
			// The list is loaded whether or not the player was found.
			leaderContent.LoadItem (data);
			_havePlayer = foundPlayer;
			// A found player with no photo or with a listed score below the best is not counted in
			// _havePlayer, but the list is still shown.
			if (_havePlayer) {
				if (!havePhotoId || !scorebiggest) {
					_havePlayer = false;
					proceed = true;
				}
			}
		}	else {
			// With no new data, the cached list is shown only if it has at least 3 entries.
			if (leaderContent != null && leaderContent.CountLeader () >= 3) {
				proceed = true;
			}
		}
		// BestScore runs after LoadItem so that it can use the best score from the freshly loaded
		// list.
		BestScore ();
		if (!proceed && leaderContent.CountLeader() >= 3) {
			proceed = true;
		}
		// The tip replaces the list when there is nothing to show, and also on every third
		// leaderboard result, for example counts 3, 6 and 9.
		if (!proceed || _gameOverCount % 3 == 0) {
			proTip.SetActive(true);
			proTip.GetComponent<ProTip>().UpdateTip();
			leaderContent.transform.parent.gameObject.GetComponent<CanvasRenderer>().SetAlpha(0);
		} else {
			leaderContent.transform.parent.gameObject.GetComponent<CanvasRenderer>().SetAlpha(1);
		}

		// A forced update posts the best score once and clears the flag; the reply comes back into
		// this method.
		if (LeaderboardContent.IS_FORCE_UPDATE) {
			LeaderboardContent.IS_FORCE_UPDATE = false;
			long gscore = _bestScore == 0 ? 1 : _bestScore;
			if (Constants.SINGLE_GAME_PLATFORM) {
				NetworkCommunication.Instance.AddUserScoreLB (PlatformPanelManager.Instance.gameInfo.IdAsString, gscore);
			} else {
				NetworkCommunication.Instance.AddUserScoreLB (SceneManager.Instance.gameInfo.IdAsString, gscore);
			}
		}
	}

	/// <summary>
	/// Both branches hide the list and show a tip. When the list was being reused (counter above
	/// 1), setting the counter to MAX_CACHE makes the next CallLeaderBoard send a real request.
	/// </summary>
	public void OnLeaderFailed()
	{
		_gameOverCount++;
		if (leaderContent.CountLeader () > 0) {
			if (_countToReload > 1) {
				_countToReload = MAX_CACHE;
				loading.SetActive (false);
				proTip.SetActive(true);
				proTip.GetComponent<ProTip>().UpdateTip();
				leaderContent.transform.parent.gameObject.SetActive (false);
			}	else {
				loading.SetActive(false);
				noConnection.SetActive(false);
				proTip.SetActive(true);
				proTip.GetComponent<ProTip>().UpdateTip();
				leaderContent.transform.parent.gameObject.SetActive(false);
			}
		}	else {
			loading.SetActive(false);
			noConnection.SetActive(false);
			proTip.SetActive(true);
			proTip.GetComponent<ProTip>().UpdateTip();
			leaderContent.transform.parent.gameObject.SetActive(false);
		}
		BestScore ();
	}

	/// <summary>
	/// Works out the best score shown for the current game and stores it in the offline cache under
	/// the game id.
	/// </summary>
	private void BestScore()
	{
		long hiScore = 0;
        string gameIdAsString = string.Empty;
        if(Constants.SINGLE_GAME_PLATFORM) {
            gameIdAsString = PlatformPanelManager.Instance.gameInfo.IdAsString;
        } else {
            gameIdAsString = SceneManager.Instance.gameInfo.IdAsString;
        }
		// A missing or empty dictionary is replaced with a new one, so the write further down
		// always has a dictionary to write into.
		if(OfflineCache.Instance.Data.HiScores != null && OfflineCache.Instance.Data.HiScores.Count > 0) {
			if(OfflineCache.Instance.Data.HiScores.ContainsKey(gameIdAsString)) {
				hiScore = OfflineCache.Instance.Data.HiScores[gameIdAsString];
			}
		}	else {
			OfflineCache.Instance.Data.HiScores = new Dictionary<string, long>();
		}
		// Takes the larger of the leaderboard best and the cached high score; for example, 800 and
		// 500 give 800.
		long leaderScore = leaderContent.GetBestScore () > hiScore ? leaderContent.GetBestScore () : hiScore;
		// This merge only happens when no guest id is stored. A guest sees "--" and has 0 stored
		// as the best.
		if(PlayerPrefs.GetString("BigTimeGuestID", string.Empty) == string.Empty) {
			if(leaderScore > 0) {
				// This round's score wins when it is higher. In the example above, a round of 900
				// replaces 800.
				if(leaderScore < _score) {
					leaderScore = _score;
				}	
				bestScoreText.text = Conversion.AddCommas(leaderScore);
			}	else {
				// With no earlier best, the text shows this round's score (or "0"), but 0 is
				// stored as the best.
				leaderScore = 0;
				if(_score > 0) {
					bestScoreText.text = Conversion.AddCommas(_score);
				}	else {
					bestScoreText.text = "0";
				}
			}
		}	else {
			leaderScore = 0;
			bestScoreText.text = "--";
		}
		
		_bestScore = leaderScore;
		OfflineCache.Instance.Data.HiScores[gameIdAsString] = _bestScore;
		OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
	}

	/// <summary>
	/// The first time, while the tutorial constant is on, the two tutorial steps run and the
	/// tutorial is marked as seen before the score is submitted. Otherwise the score is submitted
	/// right away.
	/// </summary>
	public void UpdateBestScore()
	{
		if (!_isFirstTimeTutorial) {
			if (Constants.IS_FIRST_TIME_TUTORIAL) {
				ForegroundManager.Instance.OpenFirstTutorial(TUTORIAL_MASK.TICKET, ROBOT_POS.BOTTOM_RIGHT, delegate{
					ForegroundManager.Instance.OpenFirstTutorial(TUTORIAL_MASK.POT, ROBOT_POS.BOTTOM_LEFT, delegate{
						NetworkCommunication.Instance.TutorialSaw();
						StartCoroutine(WaitForSubmitScore());
					});
				});
			}	else {
				StartCoroutine(WaitForSubmitScore());
			}
		}	else {
			StartCoroutine(WaitForSubmitScore());
		}
	}

    IEnumerator WaitForSubmitScore()
	{
		// A CharacterBonusTicket value of -1 or lower means the bonus is not known yet, so the
		// loop waits a frame at a time. Once it is known, one credit is queued per bonus ticket,
		// once a round (a later call on reconnect or login submits only what is pending), and
		// everything is submitted together.
		while (scoreBoard.CharacterBonusTicket <= -1) {
			yield return new WaitForEndOfFrame();
		}
		for (int i = 0; !_isBonusQueued && i < scoreBoard.CharacterBonusTicket; i++) {
			if (Constants.SINGLE_GAME_PLATFORM) {
				ScoreManager.Instance.QueueCredit (PlatformPanelManager.Instance.gameInfo.CharacterBonusEvent, false, false);
			}else {
				ScoreManager.Instance.QueueCredit (SceneManager.Instance.gameInfo.CharacterBonusEvent, false, false);
			}
		}
		_isBonusQueued = true;
		ScoreManager.Instance.SubmitQueue ();
	}

	/// <summary>
	/// Shows or hides the five buttons through SetActive, not through interactable. Enabling also
	/// stops the activity indicator and sets the static tutorial flag.
	/// </summary>
	private void ToggleInteractiveButtons(bool isEnable)
	{
		homeButton.gameObject.SetActive (isEnable);
		restartButton.gameObject.SetActive (isEnable);
		freeStuffButton.gameObject.SetActive (isEnable);
		freeButton.gameObject.SetActive (isEnable);
		shareButton.gameObject.SetActive (isEnable);
		if (isEnable) {
			Handheld.StopActivityIndicator ();
			if (!_isFirstTimeTutorial) {
				_isFirstTimeTutorial = true;
			}
		}
	}

	public override void Init()
	{
		base.Init();
		_panelType = PANEL.GAMEOVER;
		_openParameterId = Animator.StringToHash("Open");
		_isShowStripPanel = true;
		// Resetting the counter makes the first CallLeaderBoard after Init send a real request.
		_countToReload = 0;
	}

	public override void FadeIn()
	{
		if (overlay != null) {
			overlay.gameObject.SetActive(true);
			overlay.SetBool(_openParameterId, true);
		}
	}

	public override void FadeOut()
	{
		// Leaves the overlay alone unless home or restart asked for a fade out and the overlay is
		// active.
		if (_isFadeOut == false || overlay.gameObject.activeSelf == false) return;
		if (overlay != null) {
			overlay.SetBool(_openParameterId, false);
			StartCoroutine(WaitForClose());
		}
	}
	
	/// <summary>
	/// Polls once per frame until the animator settles in the "Closed" state outside a transition,
	/// or until "Open" is set again. In the second case the panel was reopened, so the overlay is
	/// left active.
	/// </summary>
	IEnumerator WaitForClose()
	{
		bool closedStateReached = false;
		bool wantToClose = true;
		while (!closedStateReached && wantToClose) {
			if (!overlay.IsInTransition(0)) {
				closedStateReached = overlay.GetCurrentAnimatorStateInfo(0).IsName("Closed");
			}
			wantToClose = !overlay.GetBool(_openParameterId);
			yield return new WaitForEndOfFrame();
		}
		if (wantToClose) {
			overlay.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// After a connection change with a named player, it posts a score of 1 to refresh the list and
	/// then runs the score submission path.
	/// </summary>
	protected override void UpdateConnection()
	{
		ForegroundManager.Instance.HideLoader();
		if(_isConnect && PlayerProfile.Name != null && PlayerProfile.Name != string.Empty)
		{
			if( Constants.SINGLE_GAME_PLATFORM) {
				NetworkCommunication.Instance.AddUserScoreLB(PlatformPanelManager.Instance.gameInfo.IdAsString, 1);
			}else {
				NetworkCommunication.Instance.AddUserScoreLB(SceneManager.Instance.gameInfo.IdAsString, 1);
			}
			UpdateBestScore();
		}
	}

	public override void OnPanelReady()
	{
		base.OnPanelReady();
		// On a normal arrival it updates the best score text and shows ads. Returning from free
		// stuff instead replays the last total and shows the buttons.
		if(PanelManager.Instance.lastType != PANEL.FREE_STUFF) {
			// The text changes only when the round beats the best: 700 against 500 shows 700,
			// while 300 against 500 keeps the current text.
			if(_score > 0 && _bestScore > 0) {
				if(_score > _bestScore) {
					bestScoreText.text = Conversion.AddCommas(_score);
				}
			}	else if(_bestScore > 0) {
				bestScoreText.text = Conversion.AddCommas(_bestScore);
			}	else {
				bestScoreText.text = "--";
			}
			AdMediator.Instance.ShowAds(true, true);
		} else {
			scoreBoard.PlayLastTotalScore();
			ToggleInteractiveButtons(true);
			// At most one leaderboard result has come in so far, so the tip is shown in place of
			// the list.
			if(_gameOverCount <= 1) {
				loading.SetActive(false);
				proTip.SetActive(true);
				leaderContent.transform.parent.gameObject.GetComponent<CanvasRenderer>().SetAlpha(0);
			}
		}
	}
	
	/// <summary>
	/// While the tutorial constant is on, only restart gets a listener, and free stuff, free and
	/// share are not interactable. The branches differ only in how they update the static flag.
	/// </summary>
	public override void AddListeners()
	{
		base.AddListeners();
		homeButton.onClick.AddListener(ClickHome);
		if (!_isFirstTimeTutorial) {
			if (!Constants.IS_FIRST_TIME_TUTORIAL) {
				restartButton.interactable = true;
				freeStuffButton.interactable = true;
				freeButton.interactable = true;
				shareButton.interactable = true;
				restartButton.onClick.AddListener(ClickRestart);
				freeStuffButton.onClick.AddListener(ClickFreeStuff);
				freeButton.onClick.AddListener(ClickFreeStuff);
				shareButton.onClick.AddListener(ClickShare);
				_isFirstTimeTutorial = true;
			} else {
				restartButton.interactable = true;
				freeStuffButton.interactable = false;
				freeButton.interactable = false;
				shareButton.interactable = false;
				restartButton.onClick.AddListener(ClickRestart);
				_isFirstTimeTutorial = false;
			}
		}	else {
			if (!Constants.IS_FIRST_TIME_TUTORIAL) {
				restartButton.interactable = true;
				freeStuffButton.interactable = true;
				freeButton.interactable = true;
				shareButton.interactable = true;
				restartButton.onClick.AddListener(ClickRestart);
				freeStuffButton.onClick.AddListener(ClickFreeStuff);
				freeButton.onClick.AddListener(ClickFreeStuff);
				shareButton.onClick.AddListener(ClickShare);
			} else {
				restartButton.interactable = true;
				freeStuffButton.interactable = false;
				freeButton.interactable = false;
				shareButton.interactable = false;
				restartButton.onClick.AddListener(ClickRestart);
			}
		}
	}
	
	/// <summary>
	/// Clearing every listener lets AddListeners add them again without creating duplicates.
	/// </summary>
	public override void RemoveListeners()
	{
		homeButton.onClick.RemoveAllListeners();
		restartButton.onClick.RemoveAllListeners();
		freeStuffButton.onClick.RemoveAllListeners();
		freeButton.onClick.RemoveAllListeners();
		shareButton.onClick.RemoveAllListeners();
	}

	private void ClickShare()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		_isFadeOut = false;
		string gameName = string.Empty;
		if(Constants.SINGLE_GAME_PLATFORM) {
			// Inserts a space before each capital that starts a word inside the name, so
			// "SpaceRunner" becomes "Space Runner" and "ABCGame" becomes "ABC Game". A capital at
			// the very start is left as is.
			gameName = Regex.Replace (PlatformPanelManager.Instance.gameInfo.GameName, @"((?<=\p{Ll})\p{Lu})|((?!\A)\p{Lu}(?>\p{Ll}))", " $0");
		}	else {
			gameName = Regex.Replace (SceneManager.Instance.gameInfo.GameName, @"((?<=\p{Ll})\p{Lu})|((?!\A)\p{Lu}(?>\p{Ll}))", " $0");
		}
		string msg = "I just scored " + _score + " in " + gameName + " playing Big Time. Only App where you can win cash playing free games.";
		FacebookManager.Instance.ShareUsOnFacebook("https://share.games.example/s/img/game_BT.jpg", msg, "Big Time - Play. Earn. Win!", "https://share.games.example/s/rO");
        if(Constants.SINGLE_GAME_PLATFORM) {
            // Unity Analytics Track Event
            Analytics.CustomEvent("Shared Score", new Dictionary<string, object>{
                {"Game Name", PlatformPanelManager.Instance.gameInfo.IdAsString}
            });
        }else {
            // Unity Analytics Track Event
            Analytics.CustomEvent("Shared Score", new Dictionary<string, object>{
                {"Game Name", SceneManager.Instance.gameInfo.IdAsString}
            });
        }
	}

	/// <summary>
	/// Clears the queued credits and the score board high score before leaving. SHOW_INVITE is
	/// raised once per return home, and on the single game platform the game is quit before
	/// switching to game selection.
	/// </summary>
	private void ClickHome()
	{
		Handheld.StopActivityIndicator ();
		AdMediator.Instance.DestroyBanner(true);
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		ScoreManager.Instance.ResetQueueCredit();
		scoreBoard.ResetHighScore();
		_isFadeOut = true;
		Constants.SHOW_INVITE++;
		ForegroundManager.Instance.ingameUI.ResetTicket(false);
		ForegroundManager.Instance.ingameUI.ToggleBoosterParticle (false);
		ForegroundManager.Instance.ingameUI.RemoveBooseterParticle ();
		if(Constants.SINGLE_GAME_PLATFORM) {
			PlatformPanelManager.Instance.QuitGame();
			PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
		}	else {
			SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
		}
	}

	/// <summary>
	/// The restart runs only after the panel has closed, through the close callback.
	/// </summary>
	private void ClickRestart()
	{
		Handheld.StopActivityIndicator ();
		AdMediator.Instance.DestroyBanner(false);
		ScoreManager.Instance.ResetQueueCredit();
		scoreBoard.ResetHighScore();
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		_isFadeOut = true;
		ForegroundManager.Instance.ingameUI.ResetTicket(true);
		PanelManager.Instance.CloseCurrentPanel(delegate {
			if(Constants.SINGLE_GAME_PLATFORM) {
				PlatformPanelManager.Instance.Restart();
			}	else {
				SceneManager.Instance.Restart();
			}
		});
	}
	
	/// <summary>
	/// _isFadeOut is left false so the overlay stays up. OnPanelReady sees FREE_STUFF as the last
	/// panel when this panel comes back.
	/// </summary>
	private void ClickFreeStuff()
	{
		Handheld.StopActivityIndicator ();
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		_isFadeOut = false;
		PanelManager.Instance.OpenPanel(PANEL.FREE_STUFF);
	}

	#region Kiip Callback functions
	/// <summary>
	/// A failed Kiip session would otherwise leave the buttons hidden, so they are shown here.
	/// </summary>
	private void sessionFailedToStartEvent(string param)
	{
		UnityEngine.Debug.Log ("sessionFailedToStartEvent: " + param);
		ToggleInteractiveButtons (true);
	}
	
	private void sessionStartedEvent()
	{
		PlatformDebugConsole.Print ("sessionStartedEvent");
	}
	
	private void onSaveMomentFailedEvent(string param)
	{
		PlatformDebugConsole.Print ("onSaveMomentFailedEvent: " + param);
		ToggleInteractiveButtons (true);
	}
	
	/// <summary>
	/// On success the poptart is shown and its dismiss handler restores the buttons; otherwise the
	/// buttons are restored now.
	/// </summary>
	private void onSaveMomentFinishedEvent(bool flag)
	{
		UnityEngine.Debug.Log("onSaveMomentFinishedEvent ---- " + flag);
		if (flag) {
			Kiip.showPoptart();
		}	else {
			ToggleInteractiveButtons (true);
		}
	}
	
	/// <summary>
	/// The reward quantity is held encrypted until the poptart is dismissed.
	/// </summary>
	private void onContentEvent(Kiip.Content content)
	{
		UnityEngine.Debug.Log("onContentEvent = " + content);
		_ticket = Encryption.Encrypt (kKey1, kKey2, content.quantity);
	}
	
	private void onShowNotificationEvent()
	{
		PlatformDebugConsole.Print ("Kiip Gameover onShowNotificationEvent");
	}
	
	private void onClickNotificationEvent()
	{
		PlatformDebugConsole.Print ("Kiip Gameover onClickNotificationEvent");
	}
	
	private void onDismissNotificationEvent()
	{
		PlatformDebugConsole.Print ("Kiip Gameover onDismissNotificationEvent");
	}
	
	private void onShowModalEvent()
	{
		PlatformDebugConsole.Print ("Kiip Gameover onShowModalEvent");
	}
	
	private void onDismissModalEvent()
	{
		PlatformDebugConsole.Print ("Kiip Gameover onDismissModalEvent");
	}
	
	private void onShowPoptartEvent()
	{
		PlatformDebugConsole.Print ("Kiip Gameover onShowPoptartEvent");
	}
	
	/// <summary>
	/// A pending reward is decrypted and cleared before the popup opens, so a second dismiss cannot
	/// award it again. The credit is added and the buttons return only when the popup button is
	/// pressed.
	/// </summary>
	private void onDismissPoptartEvent()
	{
		PlatformDebugConsole.Print ("Kiip Gameover onDismissPoptartEvent");
		if (!string.IsNullOrEmpty (_ticket)) {
			int tickets = Encryption.DecryptInt (kKey1, kKey2, _ticket);
			_ticket = string.Empty;
			ForegroundManager.Instance.OpenPopupSpecial (POPUP.TICKET_EARNED, Constants.GetSpecialInfo("watched_video"), new long[] {tickets}, new string[]{ Conversion.AddCommas(tickets) }, delegate(string type) {
				ScoreManager.Instance.AddCredit ("Rewards", "rewards", tickets, 0);
				ToggleInteractiveButtons (true);
			}, null, TextAnchor.UpperCenter, BUTTON_NUM.ONE);
		}	else {
			ToggleInteractiveButtons (true);
		}
	}
	
	private void onVideoShowEvent()
	{
		PlatformDebugConsole.Print ("Kiip Gameover onVideoShowEvent");
	}
	
	private void onVideoDismissEvent()
	{
		PlatformDebugConsole.Print ("Kiip Gameover onVideoDismissEvent");
	}
	
	#endregion Kiip Callback functions
}
