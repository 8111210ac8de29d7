/*
 * Coordinates the app's scene flow among intro, main, mini-game and daily-bonus scenes, and the
 * per-game challenge, tutorial and game-over logic tied to them. A scene switch closes the open
 * panel, destroys the current scene component and starts an async scene load; once the load
 * finishes, WaitForLoadLevelAsync attaches the matching scene component, or, for a mini-game,
 * starts bundle loading. While _isBundleLoading is set, Update polls
 * AssetBundleManager.LoaderProgress each frame to drive the progress display, and it finally adds
 * PlatformGameScene and starts the round. The _challenges dictionary holds completion counts keyed
 * by "<name>-Challenge" event strings, and GameOver compares each score with the target
 * GetChallengeNum derives from those counts. Most in-game calls cast _scene to PlatformGameScene,
 * so they rely on _currentscene being GAME.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using System;
using TALNETRO;
using Facebook.Unity;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

namespace TALNETRO
{

/// <summary>
/// Single persistent component: Awake marks its GameObject DontDestroyOnLoad, so the same instance
/// and its fields outlive every scene load it triggers.
/// </summary>
public class SceneManager : MonoBehaviour
{

    /// <summary>
    /// Number of non-intro returns to the main scene counted before user info is refetched. The
    /// counter climbs 0, 1, 2, 3, and the fourth return finds 3 &gt;= 3, resets it and fetches, so
    /// the refresh happens on every fourth return.
    /// </summary>
    private const int SYNC_COUNT = 3;

    /// <summary>
    /// Backing field for Instance; filled lazily by the getter.
    /// </summary>
    private static SceneManager _instance;

    /// <summary>
    /// Optional; when unset, LoadAssetBundles reports progress through ForegroundManager's loader
    /// instead.
    /// </summary>
    public ProgressLoader progressBar;

    /// <summary>
    /// Searched by Id in SwitchScene(SCENE, GameId); the first match wins, and with no match
    /// _currentGameInfo keeps its previous value.
    /// </summary>
    public GameInfo[] gamesToLoad;
	/// <summary>
	/// Index 0 is the bundle LoadDialogBundleWithCache loads from, and the bundle at index 1
	/// supplies the daily scene; when the array is empty, the daily scene loads by name and
	/// LoadIntroAsset goes straight to the main scene.
	/// </summary>
	public AssetInfo[] extraAssets;

    /// <summary>
    /// Set to the destination right after a load is started, so by the time WaitForLoadLevelAsync
    /// resumes it already names the new scene and picks the component to add from it.
    /// </summary>
    private SCENE _currentscene;
    /// <summary>
    /// Destination of the pending switch; Update and WaitForLoadLevelAsync read it to choose the
    /// daily bundle route.
    /// </summary>
    private SCENE _toScene;
    /// <summary>
    /// Active scene component, added to this same GameObject; it is null between a load finishing
    /// and the next component being added.
    /// </summary>
    private Scene _scene;

    private GameInfo _currentGameInfo;

    private PANEL _toPanel;

    /// <summary>
    /// Non-null only while a mini-game bundle is held; UnloadAssetBundle does nothing while it is
    /// null.
    /// </summary>
    private AssetBundle _assetBundle;
	/// <summary>
	/// Set by AssetBundleManager.GetAssetBundles for extraAssets; null until that returns bundles,
	/// and reset to null on unload.
	/// </summary>
	private AssetBundle[] _introAssetBundle;

    /// <summary>
    /// Maps challenge event keys to the number of times each was completed; null until SetChallenge
    /// runs and again after ClearChallenge.
    /// </summary>
    private Dictionary<string, int> _challenges;
    private bool _isSetChallenge = false;
    private bool _isShowChallenge = false;
    /// <summary>
    /// Set while the tutorial bar is up; WaitForFirstTutorial keeps polling until it is cleared.
    /// </summary>
    private bool _isShowTutBar = false;

    /// <summary>
    /// Encrypted text of the last game-over score, exposed through EndScore.
    /// </summary>
    private string _endScore;

    private bool _isAssetsLoaded = false;
    /// <summary>
    /// While _isBundleLoading is true, Update polls bundle progress every frame; _isWaitTime marks
    /// the second, post-download phase of mini-game loading.
    /// </summary>
    private bool _isBundleLoading = false, _isWaitTime = false;
    /// <summary>
    /// Progress value shown during the post-download phase, running from 0.91 up to 1.
    /// </summary>
    private float _percent = 0f;

    private AudioClip[] _gameAudioClips;

    private int _tutorialStep;
    private int _maxTutorialStep;

    /// <summary>
    /// Counts main-scene returns toward SYNC_COUNT.
    /// </summary>
    private int _countToSync = 0;

    /// <summary>
    /// Set by CheckFbInvite when an invite dialog is opened; WaitForLoadLevelAsync then waits for
    /// FacebookManager.IsInviteDone before setting up the new scene.
    /// </summary>
    private bool _waitForFbPopup;

    /// <summary>
    /// Empty until HandleSetFingerPrint stores an MD5 hash string of the key it receives.
    /// </summary>
    private string _webGLFingerPrint = string.Empty;

    /// <summary>
    /// Completed loader cycles counted in the post-download phase; each one adds 0.03 to _percent.
    /// </summary>
    int _count = 0;
    /// <summary>
    /// Latches once a cycle has been counted at LoaderProgress 1, and re-arms when progress drops
    /// back to 0, so one cycle is never counted twice.
    /// </summary>
    bool _isUpdateCount = false;


    //Events
    public static event Action<bool> onFinishedStepTutorial;
    /// <summary>
    /// Raised by FinishedStepTutorial once the step passes maxTutorialStep; onFinishedStepTutorial
    /// is raised for every step up to it. Both forward the showChallenge argument.
    /// </summary>
    public static event Action<bool> onFinishedTutorial;

    //Properties
    public static SceneManager Instance
    {
        // Looks up an existing component first and creates a new GameObject only when none is in
        // the scene, so repeated reads return one instance.
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(SceneManager)) as SceneManager;
                if (_instance == null)
                {
                    _instance = new GameObject("SceneManager").AddComponent<SceneManager>();
                }
            }
            return _instance;
        }
    }

    public SCENE currentScene { get { return _currentscene; } }

    public SCENE toScene { get { return _toScene; } }

    public GameInfo gameInfo { get { return _currentGameInfo; } }

    public bool isSetChallenge { get { return _isSetChallenge; } }

    public bool isAssetsLoaded { get { return _isAssetsLoaded; } }

    public string WebGLFingerPrint
    {
        get
        {
            return _webGLFingerPrint;
        }
    }
    public string gameHelpData
    {
        get
        {
            // Only the game scene holds help data; any other scene yields an empty string.
            if(_currentscene == SCENE.GAME)
                return ((PlatformGameScene)_scene).helpData;
            return string.Empty;
        }
    }

    public int tutorialStep
    {
        get
        {
            return _tutorialStep;
        }
        set
        {
            _tutorialStep = value;
        }
    }
    public int maxTutorialStep
    {
        get
        {
            // Recomputed on every read, so it follows whichever scene is current; outside the game
            // scene it is 0.
            if (_currentscene == SCENE.GAME)
            {
                _maxTutorialStep = ((PlatformGameScene)_scene).maxHelpStep;
            }
            else
            {
                _maxTutorialStep = 0;
            }
            return _maxTutorialStep;
        }
    }

    public string EndScore
    {
        get
        {
            return _endScore;
        }
    }

    public AssetBundle currentAssetBundle
    {
        get
        {
            return _assetBundle;
        }
    }

    public Dictionary<string, int> Challenges { get { return _challenges; } }

    public bool isShowChallenge { get { return _isShowChallenge; } }
    public bool isShowTutBar { get { return _isShowTutBar; } set { _isShowTutBar = value; } }

    // Set by a mini-game when its round has ended; cleared when a round starts again.
    public bool GameIsAlreadyOver { get; set; }

    /// <summary>
    /// True when the current game id, lower-cased, contains "slot"; for example Slot001 becomes
    /// "slot001" and matches. OnApplicationPause uses this to skip the automatic pause.
    /// </summary>
    public bool IsSlot
    {
        get
        {
            if(_currentGameInfo != null)
            {
                return _currentGameInfo.Id.ToString().ToLower().IndexOf("slot") > -1;
            }
            return false;
        }
    }

    /// <summary>
    /// Subscribes while enabled and unsubscribes in OnDisable, so the handler is held at most once.
    /// </summary>
    private void OnEnable()
    {
        NativeManager.alertEvent += OnAlert;
    }
    private void OnDisable()
    {
        NativeManager.alertEvent -= OnAlert;
    }

    void HandleSetFingerPrint(string key)
    {
        _webGLFingerPrint = MD5Core.GetHashString(key);
    }

    /// <summary>
    /// Id 0 answers the review prompt and id 1 the invite prompt; each stores 1 for accept and 0
    /// for decline in PlayerPrefs.
    /// </summary>
    void OnAlert(bool isSucceed, int id)
    {
        if (id == 0)
        {
            if(isSucceed)
            {
                OpenAppStore.RateApp("BigTimeUserReview", "YOUR_APPLE_APP_ID", "YOUR_ANDROID_PACKAGE");
                PlayerPrefs.SetInt("BigTimeUserReview", 1);
            }else
            {
                PlayerPrefs.SetInt("BigTimeUserReview", 0);
            }
        }
        else if (id == 1)
        {
            if (isSucceed)
            {
                // A stored Facebook user invites at once when online; otherwise the invite is
                // passed as the callback of a connection check.
                if (PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1)
                {
                    if (NetworkCommunication.Instance.isOnline)
                    {
                        FacebookManager.Instance.Invite50Friends();
                    }
                    else
                    {
                        NetworkCommunication.Instance.CheckConnectionWithCallback(FacebookManager.Instance.Invite50Friends, 1f);
                    }
                }
                else
                {
                    // Other users get the invite panel, either after switching to the main scene
                    // or opened directly when already there.
                    if (_currentscene != SCENE.MAIN)
                    {
                        SwitchScene(SCENE.MAIN, PANEL.INVITE_FRIENDS);
                    }else
                    {
                        PanelManager.Instance.OpenPanel(PANEL.INVITE_FRIENDS);
                    }
                }
                PlayerPrefs.SetInt("BigTimeUserInvitePopup", 1);

            }
            else
            {
                PlayerPrefs.SetInt("BigTimeUserInvitePopup", 0);
            }
        }
    }

    /// <summary>
    /// The first-login flag is set only when the special marker is 0 and no first-login date is
    /// stored; the marker is then written so later launches skip the check.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        if (PlayerPrefs.GetInt ("SPECIAL VARIABLE FOR FIRST LOGIN", 0) == 0) {
			if (PlayerPrefs.HasKey ("BigTimePlayerFirstLogInDate") == false 
				|| PlayerPrefs.GetString ("BigTimePlayerFirstLogInDate", string.Empty) == string.Empty) {
				Constants.IsFirstLogin = true;
				PlayerPrefs.SetInt ("SPECIAL VARIABLE FOR FIRST LOGIN", 1);
			}
		}
        // Initialized here so the language code is ready when Start sends its analytics events.
        LocalizationManager.Instance.Initialize();

    }
	/// <summary>
	/// Start runs as a coroutine: it logs launch events, waits for the end of the first frame,
	/// prepares stored settings and finally enters the intro scene.
	/// </summary>
	IEnumerator Start ()
    {
        Analytics.CustomEvent("Start Application", new Dictionary<string,object>{
			{"Version", "2.7.2"},
			{"Language", LocalizationManager.Instance.LanguageCode},
			{"Bundle Version", 13},
			{"Platform",Constants.PLATFORM}
			});
		if (Constants.IsFirstLogin == true) {
			Analytics.CustomEvent ("First Launch", new Dictionary<string, object> () {
				{"Version", "2.7.2"},
				{"Language", LocalizationManager.Instance.LanguageCode},
				{"Bundle Version", 13},
				{"Platform",Constants.PLATFORM}
				
			});
		}

        yield return new WaitForEndOfFrame();


        System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

        // A missing key reads as -1, so a first run also clears the bundle cache.
        if (PlayerPrefs.GetInt("BigTimeBundleVersion", -1) != 13)
        {
            Caching.CleanCache();
        }

        // Falls back to the current constant when no limit is stored.
        Constants.INVITE_LIMIT = PlayerPrefs.GetInt("BigTimeFacebookInviteLimit", Constants.INVITE_LIMIT);

        //save the version of the game as of now
        PlayerPrefs.SetString("BigTimeCurrentVersion", "2.7.2");

        // These unlock flags are written on every launch, so these games stay unlocked whatever
        // was stored before.
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.KineticConsole.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GustyGrove.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.BeamingBoxes.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.RoverRanger.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GalacticGateways.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.Slot001.ToString(), 1);

        PlayerProfile.ResetParams();

        // The scene is marked INTRO before IntroScene is added, so Update's intro branch applies
        // once bundle loading starts.
        _currentscene = SCENE.INTRO;
        _scene = gameObject.AddComponent<IntroScene>();
    }

    /// <summary>
    /// Pausing saves the offline cache and auto-pauses a running game only when no loader, popup or
    /// panel is up and it is not a slot game; none of this runs during first play.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            if (!Constants.IS_FIRST_PLAY)
            {
                OfflineCache.Instance.Save("bigtime-offline");
				if (ForegroundManager.Instance.isLoading == false 
                    && ForegroundManager.Instance.isPopupShow == false 
                    && this.currentScene == SCENE.GAME 
				    && PanelManager.Instance.type == PANEL.NONE
					&& IsSlot == false) {
					Pause (true);
				}
			}
        }
        else
        {
            // On resume, registered users outside first play who are offline get the current hour
            // stamp appended to the stored like string.
            if (Constants.IS_FIRST_PLAY == false && NetworkCommunication.Instance.registered == true) 
            {
                if (NetworkCommunication.Instance.isOnline == false)
                {
                    if (_currentscene != SCENE.INTRO)
                    {
                        string tempLike = PlayerPrefs.GetString("BigTimeLikeTALNETRO", string.Empty);

                        // An empty string is written back unchanged; a value such as "a|b" becomes
                        // "a|b|" followed by the hour timestamp.
                        if (tempLike != string.Empty)
                        {
                            long currentTime = Utilities.GetUTCTimeStampOnlyHour();
                            tempLike += "|" + currentTime;
                        }

                        PlayerPrefs.SetString("BigTimeLikeTALNETRO", tempLike);
                    }
                }
                
            }

            // Reloaded on resume, since the stored limit may have changed while the app was in the
            // background.
            Constants.INVITE_LIMIT = PlayerPrefs.GetInt("BigTimeFacebookInviteLimit", Constants.INVITE_LIMIT);

            // Social text is fetched only when a user id is stored.
            if (PlayerPrefs.GetString("BigTimeUserID", string.Empty) != string.Empty)
            {
                Constants.COUNT_SOCIALTEXT = 1;
                NetworkCommunication.Instance.GetSocialText();
            }

            Analytics.CustomEvent("Start Application", new Dictionary<string, object>() {
                {"Version" , "2.7.2"},
                {"Language" , LocalizationManager.Instance.LanguageCode},
                {"Bundle Version" , 13},
                {"Platform" , Constants.PLATFORM}
            });
        }
    }

    /// <summary>
    /// Step counting with maxTutorialStep 3: steps 1 and 2 raise the step event; step 3 equals the
    /// max, so the completion flag is saved and the step event is raised; step 4 raises the
    /// finished event. Outside the game scene the max is 0, so the first call raises the finished
    /// event.
    /// </summary>
    public void FinishedStepTutorial(bool showChallenge = true)
    {
        _tutorialStep++;
        if (_tutorialStep == maxTutorialStep)
        {
            // Reads _currentGameInfo, so a game must be selected before the last step is reached.
            PlayerPrefs.SetInt("BigTimeInGameTutorial" + _currentGameInfo.Id.ToString(), 1);
        }

        if (_tutorialStep > maxTutorialStep)
        {
            if (onFinishedTutorial != null)
            {
                onFinishedTutorial(showChallenge);
            }
        }
        else
        {
            if (onFinishedStepTutorial != null)
            {
                onFinishedStepTutorial(showChallenge);
            }
        }
    }

    /// <summary>
    /// Shifts the viewport point before passing it on; for example (0.5, 0.5, 0) becomes (0.575,
    /// 0.45, 0).
    /// </summary>
    public void ShowInGameTutorialAtLocation(Vector3 viewPort)
    {
        if(_currentscene == SCENE.GAME)
        {
            _isShowChallenge = true;
            Vector3 position = viewPort;
            
            position.x += 0.075f;
            position.y -= 0.05f;
            ((PlatformGameScene)_scene).ShowTutorialAtLocation(position, _tutorialStep);
        }
    }

    /// <summary>
    /// With needWait, at most one waiting coroutine is started, because _isShowTutBar is set before
    /// it starts and blocks repeat calls.
    /// </summary>
    public void ShowInGameTutorial(bool needWait = false)
    {
        if(_currentscene == SCENE.GAME)
        {
            _isShowChallenge = true;
            if(needWait)
            {
                if(!_isShowTutBar)
                {
                    _isShowTutBar = true;
                    StartCoroutine(WaitForFirstTutorial());
                }
            }else
            {
                ((PlatformGameScene)_scene).ShowTutorial(_tutorialStep);
            }
        }
    }

    /// <summary>
    /// Polls once per frame until the tutorial bar flag is cleared by ResetInGameTutBar or the
    /// setter; SwitchScene's StopAllCoroutines cancels it.
    /// </summary>
    IEnumerator WaitForFirstTutorial()
    {
        while(_isShowTutBar)
        {
            yield return new WaitForEndOfFrame();
        }
        ((PlatformGameScene)_scene).ShowTutorial(_tutorialStep);
    }

    /// <summary>
    /// Resets the step to 0 and pauses without the pause panel, which hides the in-game UI while
    /// the challenge shows.
    /// </summary>
    public void ShowInGameChallenge()
    {
        if(_currentscene == SCENE.GAME)
        {
            _isShowChallenge = true;
            _tutorialStep = 0;
            Pause(false);
            ((PlatformGameScene)_scene).ShowChallenge();
        }
    }

    /// <summary>
    /// Clears _isShowChallenge before Resume, so Resume turns the in-game UI back on.
    /// </summary>
    public void ResetInGameChallenge()
    {
        if (_currentscene == SCENE.GAME)
        {
            _tutorialStep = 0;
            _isShowChallenge = false;
            Resume();
        }
    }

    /// <summary>
    /// Shown only while the current game's tutorial completion flag is still unset.
    /// </summary>
    public void ShowInGameTutBar()
    {
        if(_currentscene == SCENE.GAME && CheckTutorial())
        {
            _isShowTutBar = true;
            _isShowChallenge = true;
            Pause(false);
            ((PlatformGameScene)_scene).ShowTutorialBar();
        }
    }

    public void ResetInGameTutBar()
    {
        if (_currentscene == SCENE.GAME)
        {
            _isShowTutBar = false;
            Resume();
        }
    }

    /// <summary>
    /// A missing key reads as 0, so a game never played counts as needing its tutorial; requires a
    /// selected game.
    /// </summary>
    public bool CheckTutorial()
    {
        bool firstCheck = PlayerPrefs.GetInt("BigTimeInGameTutorial" + _currentGameInfo.Id.ToString(), 0) == 0;
        return firstCheck;
    }

    public bool IsTutorialReady()
    {
        if(_currentscene == SCENE.GAME)
        {
            return ((PlatformGameScene)_scene).IsTutorialReady;
        }
        return false;
    }

    /// <summary>
    /// In any other scene it only switches to the main scene, without running the scene's check.
    /// </summary>
    public void CheckFirstTimeTutorial()
    {
        if(_currentscene == SCENE.MAIN)
        {
            _scene.CheckFirstTimeTutorial();
        }else
        {
            SwitchScene(SCENE.MAIN);
        }
    }

    public void CleanupEvents()
    {
        if(_scene != null)
        {
            _scene.CleanupEvents();
        }
    }

    /// <summary>
    /// Does nothing when no dictionary is held, so _isSetChallenge is left as it was.
    /// </summary>
    public void ClearChallenge()
    {
        if(_challenges != null)
        {
            _challenges.Clear();
            _challenges = null;
            _isSetChallenge = false;
        }
    }

    /// <summary>
    /// After the network data reset, the version and default unlock flags are written again so
    /// those games stay unlocked.
    /// </summary>
    public void ClearAllCache()
    {
        NetworkCommunication.Instance.ResetAllData(true);
        PlayerPrefs.SetString("BigTimeCurrentVersion", "2.7.2");
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.KineticConsole.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GustyGrove.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.BeamingBoxes.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.RoverRanger.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GalacticGateways.ToString(), 1);
    }

	/// <summary>
	/// Records the loaded flag and invokes the callback at once, on the same call.
	/// </summary>
	public void InitAssetBundle(int version = 0, Action callback = null)
	{
		PlayerPrefs.SetInt("BigTimeBundleLoaded", 1);
		if(callback != null)
		{
			callback();
		}
	}

    /// <summary>
    /// The counts are copied into a new dictionary, so later changes to the argument do not reach
    /// _challenges. A null or empty argument seeds every TicketEvent key containing "-Challenge"
    /// with 0.
    /// </summary>
    public void SetChallenge(Dictionary<string, int> challenges)
    {
        _challenges = new Dictionary<string, int>();
        if (challenges != null && challenges.Count > 0)
        {
            foreach(KeyValuePair<string, int> pair in challenges)
            {
                _challenges.Add(pair.Key, pair.Value);
            }
            _isSetChallenge = true;
        }else
        {
            foreach (KeyValuePair<string, long> pair in TicketEvent.Events)
            {
                if(pair.Key.IndexOf("-Challenge") != -1)
                {
                    _challenges.Add(pair.Key, 0);
                }
            }
            _isSetChallenge = true;
        }
        // Both branches set the flag, so the shared-data merge runs after every call.
        if (_isSetChallenge)
        {
            PlatformDebugConsole.Print("***** ROBIN CHALLENGES ARE SET");

            UpdateChallengesWithSharedKey();
        }
    }

    /// <summary>
    /// Keeps the larger count per key, only for keys already present: local 2 and saved 4 gives 4,
    /// local 5 and saved 3 stays 5, and a saved key absent locally is ignored. Needs _challenges to
    /// be non-null.
    /// </summary>
    public void UpdateChallengesWithSharedKey()
    {
        Dictionary<string, int> savedKeyChallenges = PlatformSharedDataManager.Instance.GetUserChallengesData();

        PlatformDebugConsole.Print("SceneManager savedKeyChallenges " + savedKeyChallenges);

        if (savedKeyChallenges != null)
        {
            foreach(KeyValuePair<string,int> pair in savedKeyChallenges)
            {
                PlatformDebugConsole.Print("SceneManager challenge " + pair.Key + " with value " + pair.Value);

                if (_challenges.ContainsKey(pair.Key) == true)
                {
                    PlatformDebugConsole.Print("SceneManager savedKeyChallenges contains " + pair.Key + " with value " + pair.Value);
                }

                if (_challenges.ContainsKey(pair.Key) == true && _challenges[pair.Key] < pair.Value)
                {
                    PlatformDebugConsole.Print("SceneManager switching _challenges["+ pair.Key + "] from "
                        + _challenges[pair.Key] + " to  value " + pair.Value);
                    _challenges[pair.Key] = pair.Value;
                }
            }
        }
    }

    /// <summary>
    /// Resets the tutorial step and game-over flag before the scene restarts the round.
    /// </summary>
    public void Restart()
    {
		_tutorialStep = 0;
        GameIsAlreadyOver = false;
        _scene.CallRestartGame();
    }

    /// <summary>
    /// With isOpenPanel the pause panel opens; without it, the game scene only hides its in-game
    /// UI, which the challenge and tutorial overlays use.
    /// </summary>
    public void Pause(bool isOpenPanel = true)
    {
        _scene.PauseGame();

        if (isOpenPanel == true)
        {
            PanelManager.Instance.OpenPanel(PANEL.PAUSE);
        }else
        {
            if(currentScene == SCENE.GAME)
            {
                ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The in-game UI comes back only when no challenge overlay is showing.
    /// </summary>
    public void Resume()
    {
        if(_isShowChallenge)
        {
            ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);
        }else
        {
            ForegroundManager.Instance.ingameUI.gameObject.SetActive(true);
        }
        _scene.ResumeGame();
    }

    public void GameOver(string scoreEvent)
    {
        GameOver(null, scoreEvent);
    }

    // The mini-games hand their score in; without one it is read back from the queue.
    public void GameOver(EncryptedGameVariable gameScore, string scoreEvent)
    {
        // Stays 0 if no score source applies.
        long score = 0;

        //call game over panel
        PanelManager.Instance.OpenPanel(PANEL.GAMEOVER);
        // The game-over panel opens and the game pauses before the score is read.
        _scene.PauseGame();


        //Get best score
        if (gameScore != null)
        {
            // A score handed in by the mini-game takes priority over the queue.
            score = gameScore.GetDecryptedLong;
        }
        else if (scoreEvent != gameInfo.ScoreEventID)
        {
            // Both queue lookups end up using the game's own ScoreEventID, since the last branch
            // runs only when scoreEvent equals it.
            score = ScoreManager.Instance.GetQueuedScore(gameInfo.IdAsString, gameInfo.ScoreEventID);
        }
        else
        {
            score = ScoreManager.Instance.GetQueuedScore(gameInfo.IdAsString, scoreEvent);
        }
     
        // A stored high score is replaced only when an entry for this game exists and the new
        // score beats it; a missing entry is not added.
        if (OfflineCache.Instance.Data.HiScores != null)
        {
            if (OfflineCache.Instance.Data.HiScores.Count > 0)
            {
                if (OfflineCache.Instance.Data.HiScores.ContainsKey(gameInfo.IdAsString))
                {
                    long dataHiScore = OfflineCache.Instance.Data.HiScores[gameInfo.IdAsString];
                    if (score > dataHiScore)
                    {
                        OfflineCache.Instance.Data.HiScores[gameInfo.IdAsString] = score;
                        OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
                    }
                }
            }
        }

        // EndScore exposes this encrypted form of the score.
        _endScore = Encryption.Encrypt("YOUR_ENCRYPTION_KEY", "YOUR_ENCRYPTION_SALT", score);

        // Challenge rewards apply only to registered users outside the first-time tutorial; every
        // other path goes to the leaderboard.
        if (NetworkCommunication.Instance.registered == true && Constants.IS_FIRST_TIME_TUTORIAL == false)
        {
			// For example, RoverRanger with 2 completions gives 25 + 2 * 25 = 75; a score of 80
			// earns the credit, while int.MaxValue means every challenge is done and leads to the
			// leaderboard.
			long challengeNum = GetChallengeNum();
            //Check Challenge
            if (challengeNum >= int.MaxValue)
            {   
                //call leader board
                CallLeaderboard();
            }else // if have pass challenge, grant player tickets
			if (_challenges != null && score >= challengeNum)
            {
                //Grant and add tickets
                string challengeEvent = string.Empty;
				// Maps each game to its challenge event key, with the same names GetChallengeNum,
				// GetChallengeTimes, GetChallengeTickets and CompleteChallenge use; an unmapped
				// game goes to the leaderboard and returns without any credit.
				switch(gameInfo.Id)
				{
					case GameId.BeamingBoxes:
						challengeEvent = "CrazyCrane-Challenge";
					break;
					case GameId.BubblingAbyss:
						challengeEvent = "eid_1969-Challenge";
					break;
                    case GameId.DynamicDash:
                        challengeEvent = "DynamicDash-Challenge";
                        break;
                    case GameId.GustyGrove:
                        challengeEvent = "GustyGrove-Challenge";
                    break;
					case GameId.KineticConsole:
						challengeEvent = "PipeStripes-Challenge";
					break;                    
					case GameId.ChronoCombine:
						challengeEvent = "ChronoCombine-Challenge";
					break;
                    case GameId.WelveVan:
                        challengeEvent = "WelveVan-Challenge";
                        break;
                    case GameId.GalacticGateways:
                        challengeEvent = "GalacticGateways-Challenge";
                    break;
                    case GameId.RoverRanger:
                        challengeEvent = "RoverRanger-Challenge";
                    break;
					case GameId.SimpleStrider:
						challengeEvent = "SimpleStrider-Challenge";
					break;
                    case GameId.OuterOrbit:
                        challengeEvent = "OuterOrbit-Challenge";
                        break;
                    case GameId.TerraRova:
                        challengeEvent = "TerraRova-Challenge";
                        break;
                    case GameId.ThrustVector:
                        challengeEvent = "ThrustVector-Challenge";
                        break;
                    case GameId.TotalRecall:
                        challengeEvent = "TotalRecall-Challenge";
                        break;
                    case GameId.DepthDodge:
                        challengeEvent = "DepthDodge-Challenge";
                        break;
                    default:
                        CallLeaderboard();
                        return;
				}
                // The credit is queued before the count is raised; the leaderboard waits until the
                // end-game popup closes, and CallLeaderboard unsubscribes itself so it runs once.
                ScoreManager.Instance.QueueCredit(gameInfo.IdAsString, challengeEvent, false, false);
                CompleteChallenge();
                ShowEndGamePopup.onPopupClosed += CallLeaderboard;

                // The panel's challenge text is skipped when the scene has no game-over panel.
                Gameover gameover = ((PlatformGameScene)_scene).gameoverPanel;
                if (gameover != null)
                {
                    // Read after CompleteChallenge, so this is the next target: 75 becomes 100 in
                    // the example above.
                    int challengeNumNextLevel = GetChallengeNum();
                    if(challengeNumNextLevel >= int.MaxValue)
                    {
                        gameover.ShowChallenge(new string[] { "YOU", "ARE", "AWESOME!" });
                    }else
                    {
                        gameover.ShowChallenge(new string[] { "Next Bonus", "@", Conversion.AddCommas( challengeNumNextLevel )});
                    }
                }
            }
            else //if no, call leaderboard 
                {
                //call leader board
                CallLeaderboard();
            }
        }
        else
        {
            //call leader board
            CallLeaderboard();
        }
    }

    /// <summary>
    /// Unsubscribes first so the popup handler cannot fire again. An offline Facebook user who is
    /// not logged in gets a login attempt through a connection check instead of the results.
    /// </summary>
    void CallLeaderboard()
    {
        ShowEndGamePopup.onPopupClosed -= CallLeaderboard;
        if (NetworkCommunication.Instance.isOnline == false && PlayerPrefs.GetInt("BigTimeFacebookUser") == 1 && FB.IsLoggedIn == false)
        {
            NetworkCommunication.Instance.CheckConnectionWithCallback(() =>{
                LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, false);
            },1f);
        }
        else
        {
            CallGameOver();
        }
    }

    /// <summary>
    /// Leaderboard and best score need a player name; a null or empty name shows the failure state
    /// instead.
    /// </summary>
    void CallGameOver()
    {
        if (PlayerProfile.Name != null && PlayerProfile.Name != string.Empty)
        {
            ((PlatformGameScene)_scene).gameoverPanel.CallLeaderBoard();
            ((PlatformGameScene)_scene).gameoverPanel.UpdateBestScore();
        }
        else
        {
            ((PlatformGameScene)_scene).gameoverPanel.OnLeaderFailed();
        }
    }

    /// <summary>
    /// The reward is the smaller of ChallengeTicketAmount and the event's configured amount, or of
    /// ChallengeTicketAmount and 2500 when the event is not configured; for example 3000 against
    /// 1000 gives 1000. An unmapped game looks up an empty key.
    /// </summary>
    public long GetChallengeTickets()
    {
        string challengeString = string.Empty;
        switch (_currentGameInfo.Id)
        {
            case GameId.RoverRanger:
                challengeString = "RoverRanger-Challenge"; break;
            case GameId.GustyGrove:
                challengeString = "GustyGrove-Challenge"; break;
            case GameId.GalacticGateways:
                challengeString = "GalacticGateways-Challenge"; break;
            case GameId.BeamingBoxes:
                challengeString = "CrazyCrane-Challenge"; break;
            case GameId.KineticConsole:
                challengeString = "PipeStripes-Challenge"; break;
            case GameId.SimpleStrider:
                challengeString = "SimpleStrider-Challenge"; break;
            case GameId.ChronoCombine:
                challengeString = "ChronoCombine-Challenge"; break;
            case GameId.DynamicDash:
                challengeString = "DynamicDash-Challenge"; break;
            case GameId.BubblingAbyss:
                challengeString = "eid_1969-Challenge"; break;
            case GameId.WelveVan:
                challengeString = "WelveVan-Challenge"; break;
            case GameId.TerraRova:
                challengeString = "TerraRova-Challenge"; break;
            case GameId.OuterOrbit:
                challengeString = "OuterOrbit-Challenge"; break;
            case GameId.DepthDodge:
                challengeString = "DepthDodge-Challenge"; break;
            case GameId.TotalRecall:
                challengeString = "TotalRecall-Challenge"; break;
            case GameId.ThrustVector:
                challengeString = "ThrustVector-Challenge"; break;
        }

        if (TicketEvent.Events.ContainsKey(challengeString))
        {
            if (CheatCatchManager.Instance.ChallengeTicketAmount < TicketEvent.Events[challengeString])
            {
                return CheatCatchManager.Instance.ChallengeTicketAmount;
            }else
            {
                return TicketEvent.Events[challengeString];
            }
            
        }
        else
        {
            if (CheatCatchManager.Instance.ChallengeTicketAmount < 2500)
            {
                return CheatCatchManager.Instance.ChallengeTicketAmount;
            }else
            {
                return 2500;
            }
        }
    }

    /// <summary>
    /// Returns 0 when no challenges are loaded or the game is unmapped; otherwise the count is
    /// capped at MAX_CHALLENGE. Each mapped key must exist in _challenges, since the indexer throws
    /// on a missing key.
    /// </summary>
    public int GetChallengeTimes(GameId gameId)
    {
        int times = 0;
        if (_challenges == null)
        {
            return times;
        }
        switch (gameId)
        {
            case GameId.RoverRanger:
                times = _challenges["RoverRanger-Challenge"]; break;
            case GameId.GustyGrove:
                times = _challenges["GustyGrove-Challenge"]; break;
            case GameId.GalacticGateways:
                times = _challenges["GalacticGateways-Challenge"]; break;
            case GameId.BeamingBoxes:
                times = _challenges["CrazyCrane-Challenge"]; break;
            case GameId.KineticConsole:
                times = _challenges["PipeStripes-Challenge"]; break;
            case GameId.SimpleStrider:
                times = _challenges["SimpleStrider-Challenge"]; break;
            case GameId.ChronoCombine:
                times = _challenges["ChronoCombine-Challenge"]; break;
            case GameId.DynamicDash:
                times = _challenges["DynamicDash-Challenge"]; break;
            case GameId.BubblingAbyss:
                times = _challenges["eid_1969-Challenge"]; break;
            case GameId.WelveVan:
                times = _challenges["WelveVan-Challenge"]; break;
            case GameId.TerraRova:
                times = _challenges["TerraRova-Challenge"]; break;
            case GameId.OuterOrbit:
                times = _challenges["OuterOrbit-Challenge"]; break;
            case GameId.DepthDodge:
                times = _challenges["DepthDodge-Challenge"]; break;
            case GameId.TotalRecall:
                times = _challenges["TotalRecall-Challenge"]; break;
            case GameId.ThrustVector:
                times = _challenges["ThrustVector-Challenge"]; break;

        }

        times = Mathf.Min(times, Constants.MAX_CHALLENGE);
        return times;
    }

    /// <summary>
    /// Target = step * (count + 1), where the step is 25, 20 or 10 depending on the game; for
    /// example SimpleStrider with 1 completion gives 20 + 1 * 20 = 40. Reaching MAX_CHALLENGE gives
    /// int.MaxValue, and an unmapped game gives 0.
    /// </summary>
    public int GetChallengeNum()
    {
        int score = 0;
        if (_challenges == null)
        {
            // With no challenges loaded the target is 0 as well; GameOver grants nothing then,
            // and CompleteChallenge returns at once and no count is changed.
            return score;
        }
        switch (_currentGameInfo.Id)
        {
            case GameId.RoverRanger:
                if (_challenges["RoverRanger-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 25 + _challenges["RoverRanger-Challenge"] * 25;
                break;
            case GameId.GustyGrove:
                if (_challenges["GustyGrove-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 25 + _challenges["GustyGrove-Challenge"] * 25;
                break;
            case GameId.GalacticGateways:
                if (_challenges["GalacticGateways-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 25 + _challenges["GalacticGateways-Challenge"] * 25;
                break;
            case GameId.BeamingBoxes:
                if (_challenges["CrazyCrane-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 10 + _challenges["CrazyCrane-Challenge"] * 10;
                break;
            case GameId.KineticConsole:
                if (_challenges["PipeStripes-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 10 + _challenges["PipeStripes-Challenge"] * 10;
                break;
            case GameId.SimpleStrider:
                if (_challenges["SimpleStrider-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 20 + _challenges["SimpleStrider-Challenge"] * 20;
                break;
            case GameId.ChronoCombine:
                if (_challenges["ChronoCombine-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 10 + _challenges["ChronoCombine-Challenge"] * 10;
                break;
            case GameId.DynamicDash:
                if (_challenges["DynamicDash-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 20 + _challenges["DynamicDash-Challenge"] * 20;
                break;
            case GameId.BubblingAbyss:
                if (_challenges["eid_1969-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 25 + _challenges["eid_1969-Challenge"] * 25;
                break;
            case GameId.WelveVan:
                if (_challenges["WelveVan-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 25 + _challenges["WelveVan-Challenge"] * 25;
                break;
            case GameId.TerraRova:
                if (_challenges["TerraRova-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 20 + _challenges["TerraRova-Challenge"] * 20;
                break;
            case GameId.OuterOrbit:
                if (_challenges["OuterOrbit-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 20 + _challenges["OuterOrbit-Challenge"] * 20;
                break;
            case GameId.DepthDodge:
                if (_challenges["DepthDodge-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 20 + _challenges["DepthDodge-Challenge"] * 20;
                break;
            case GameId.TotalRecall:
                if (_challenges["TotalRecall-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 10 + _challenges["TotalRecall-Challenge"] * 10;
                break;

            case GameId.ThrustVector:
                if (_challenges["ThrustVector-Challenge"] >= Constants.MAX_CHALLENGE)
                    score = int.MaxValue;
                else
                    score = 20 + _challenges["ThrustVector-Challenge"] * 20;
                break;
        }	
		return score;
	}
	
	/// <summary>
	/// Returns without a sound or a save when no challenges are held; otherwise it plays the
	/// completion sound, raises the current game's count by one and persists the dictionary.
	/// </summary>
	public void CompleteChallenge()
    {
        if (_challenges == null || _challenges.Count == 0)
            return;

        AudioManager.Play("Audio/SFX/Shell/Challenge complete", SoundType.SFX, 1f, null, false, false, false, 2f, 2f);

        switch (_currentGameInfo.Id)
        {
            case GameId.BubblingAbyss:
                _challenges["eid_1969-Challenge"] += 1; break;
            case GameId.BeamingBoxes:
                _challenges["CrazyCrane-Challenge"] += 1; break;
            case GameId.GustyGrove:
                _challenges["GustyGrove-Challenge"] += 1; break;
            case GameId.KineticConsole:
                _challenges["PipeStripes-Challenge"] += 1; break;
            case GameId.DynamicDash:
                _challenges["DynamicDash-Challenge"] += 1; break;
            case GameId.ChronoCombine:
                _challenges["ChronoCombine-Challenge"] += 1; break;
            case GameId.WelveVan:
                _challenges["WelveVan-Challenge"] += 1; break;
            case GameId.GalacticGateways:
                _challenges["GalacticGateways-Challenge"] += 1; break;
            case GameId.RoverRanger:
                _challenges["RoverRanger-Challenge"] += 1; break;
            case GameId.SimpleStrider:
                _challenges["SimpleStrider-Challenge"] += 1; break;
            case GameId.DepthDodge:
                _challenges["DepthDodge-Challenge"] += 1; break;
            case GameId.OuterOrbit:
                _challenges["OuterOrbit-Challenge"] += 1; break;
            case GameId.TerraRova:
                _challenges["TerraRova-Challenge"] += 1; break;
            case GameId.ThrustVector:
                _challenges["ThrustVector-Challenge"] += 1; break;
            case GameId.TotalRecall:
                _challenges["TotalRecall-Challenge"] += 1; break;

        }

        // The cache receives this same dictionary object, so later increments are visible through
        // the cache data as well.
        OfflineCache.Instance.Data.Challenges = _challenges;
        OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");

    }

	/// <summary>
	/// The old game's bundle is unloaded before _currentGameInfo is replaced, because unloading is
	/// keyed by the current game info.
	/// </summary>
	public void SwitchScene(SCENE toScene, GameId gameId)
    {
        UnloadAssetBundle();
        for(int i = 0; i < gamesToLoad.Length; i++)
        {
            if(gamesToLoad[i].Id == gameId)
            {
                _currentGameInfo = gamesToLoad[i];
                break;
            }
        }
        // A newly chosen game starts at tutorial step 0 with the game-over flag cleared.
        _tutorialStep = 0;
        GameIsAlreadyOver = false;
        SwitchScene(toScene);
    }



	/// <summary>
	/// StopAllCoroutines cancels any pending load or tutorial wait, and the level load starts only
	/// in the close-panel callback, so the open panel closes first.
	/// </summary>
	public void SwitchScene(SCENE toScene, PANEL toPanel = PANEL.NONE)
    {
        StopAllCoroutines();

        _toPanel = toPanel;
        _toScene = toScene;
        
        PanelManager.Instance.CloseCurrentPanel(()=> {
			if(_toScene == SCENE.DAILY && extraAssets.Length > 0)
			{
				LoadNewLevelFromBundle();
			}
			else
			{
                LoadNewLevel();
			}
        });
    }

	/// <summary>
	/// Only the daily scene takes this route: it loads from the intro bundle at index 1 when held,
	/// or else starts fetching the intro bundles, and Update completes the load once they arrive.
	/// </summary>
	private void LoadNewLevelFromBundle()
	{
        switch (_toScene)
        {
		case SCENE.DAILY:

            _waitForFbPopup = false;
            FacebookManager.IsInviteDone = true;
            Destroy(_scene);

                if (_introAssetBundle != null && _introAssetBundle[1] != null)
                {
                    LoadDailyFromAsset();
			    }
                else
                {
                    LoadIntroAsset();
                }
                break;
        }
	}

	/// <summary>
	/// The first scene path in that bundle is loaded; _currentscene is set after the load starts,
	/// and WaitForLoadLevelAsync reads it once the load finishes and adds DailyScene.
	/// </summary>
	private void LoadDailyFromAsset()
	{
		Resources.UnloadUnusedAssets ();

		string[] levelPaths = _introAssetBundle[1].GetAllScenePaths();
		LoadLevelAsync(levelPaths[0]);
		_currentscene = _toScene;
	}

	/// <summary>
	/// Unity defers Destroy until the end of the frame, so the GAME case below can still call
	/// PauseGame on the old scene component.
	/// </summary>
	private void LoadNewLevel()
    {
        
        _waitForFbPopup = false;
        FacebookManager.IsInviteDone = true;
        Destroy(_scene);
        switch (_toScene)
        {
            case SCENE.MAIN:
                // Leaving the intro loads the main scene directly; later returns count toward the
                // user-info refresh.
                if(_currentscene == SCENE.INTRO)
                {
                    LoadLevelAsync("Main");
                }else
                {
                    if (_countToSync >= SYNC_COUNT)
                    {
                        _countToSync = 0;
                        //update user info
                        if (AdMediator.Instance.IsAdsLoaded)
                        {
                            NetworkCommunication.Instance.GetUserInfo();
                        }
                    }
                    else
                    {
                        _countToSync++;
                    }
                    //reset charity_status
                    Constants.CHARITY_STATUS = null;

                    Resources.UnloadUnusedAssets();
                    LoadLevelAsync("Main");
                }
                _currentscene = _toScene;
                
                break;
            case SCENE.GAME:
                // Unloads unused assets before the game scene loads; the mini-game bundle itself
                // is fetched once the load has finished.
                Resources.UnloadUnusedAssets();
                _scene.PauseGame();
                LoadLevelAsync("Game");
                _currentscene = _toScene;
                break;
            case SCENE.DAILY:
                Resources.UnloadUnusedAssets();
                LoadLevelAsync("DailyBonus");
                _currentscene = _toScene;
                break;
        }

    }

    /// <summary>
    /// Opens the friend invite once a Facebook user's invite counter reaches the limit: it resets
    /// the counter, sets the invite popup to 50 friends, and sets _waitForFbPopup so the next scene
    /// load waits for the invite.
    /// </summary>
    void CheckFbInvite()
    {
		if(PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1 && Constants.SHOW_INVITE >= Constants.INVITE_LIMIT)
		{
			Constants.SHOW_INVITE = 0;
			PopupInvite.LimitFriends = true;
			PopupInvite.Invite50 = true;
			PopupInvite.LimitNumber = 50;
			if(NetworkCommunication.Instance.isOnline)
			{
                _waitForFbPopup = true;
                FacebookManager.IsInviteDone = false;
				FacebookManager.Instance.InviteYourFriends (false);
			}
			else
			{
				// When offline, the invite opens only if the connection check finds the device
				// online.
				NetworkCommunication.Instance.CheckConnectionWithCallback(() =>
				{
					if(NetworkCommunication.Instance.isOnline)
					{
                        _waitForFbPopup = true;
                        FacebookManager.IsInviteDone = false;
                        FacebookManager.Instance.InviteYourFriends (false);
					}
				},1f);
			}

		}
    }
    /// <summary>
    /// Reads the intro bundles at version 1 and starts a download when they are not yet available;
    /// _isBundleLoading makes Update track the progress. An empty extraAssets goes straight to the
    /// main scene.
    /// </summary>
    public void LoadIntroAsset()
    {
        if (extraAssets.Length > 0)
        {
            _isBundleLoading = true;

            int version = 1;

            _introAssetBundle = AssetBundleManager.GetAssetBundles(extraAssets, version);

            if (_introAssetBundle == null)
            {
                StartCoroutine(DownloadIntroProgress());
            }

        }else
        {
            Instance.SwitchScene(SCENE.MAIN);
        }
    }

    /// <summary>
    /// After the download, the bundles are read again, so _introAssetBundle fills in for Update's
    /// daily check.
    /// </summary>
    IEnumerator DownloadIntroProgress()
    {
        int version = 1;

        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundles(extraAssets, version));

        _introAssetBundle = AssetBundleManager.GetAssetBundles(extraAssets, version);
        
    }

    /// <summary>
    /// Same load as LoadLevelAsync, but the loader overlay is not shown.
    /// </summary>
    public void LoadLevelAsyncNoLoader(string name)
    {

        StartCoroutine(WaitForLoadLevelAsync(name));
    }

    public void LoadLevelAsync(string name, bool showBackDrop = true)
    {
        ForegroundManager.Instance.ShowLoader(showBackDrop);
        StartCoroutine(WaitForLoadLevelAsync(name));
    }

    /// <summary>
    /// Downloads the first extra asset only when the intro bundles are not held and the cache lacks
    /// it, then loads the named object from it.
    /// </summary>
    public IEnumerator LoadDialogBundleWithCache<T>(string name) where T : UnityEngine.Object
    {
        AssetInfo assetInfo = extraAssets[0];
        int version = 1;
        if (_introAssetBundle == null)
        {
            AssetBundle bundle = AssetBundleManager.GetAssetBundle(assetInfo, version);
            if (bundle == null)
            {
                yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(assetInfo, version));
                bundle = AssetBundleManager.GetAssetBundle(assetInfo, version);
            }
        }
            
        yield return StartCoroutine(AssetBundleManager.LoadObject<T>(assetInfo, version, name));
    }

    /// <summary>
    /// Reads from the current game's bundle at the stored bundle version, which defaults to 13.
    /// </summary>
    public IEnumerator LoadBundleWithCache<T>(string name) where T : UnityEngine.Object
    {
        int version = PlayerPrefs.GetInt("BigTimeBundleVersion", 13);
        yield return StartCoroutine(AssetBundleManager.LoadObject<T>(_currentGameInfo, version, name));
    }

	/// <summary>
	/// Detaches the failure handler along with the unload, so a later failure cannot reach a game
	/// that is gone.
	/// </summary>
	public void UnloadAssetBundle(bool allObjects = true)
	{
		int version = PlayerPrefs.GetInt("BigTimeBundleVersion", 13);
		if(_assetBundle != null)
		{
			AssetBundleManager.Unload(_currentGameInfo, version, true);
            AssetBundleManager.OnFailed -= FailedLoadBundle;
            _assetBundle = null;
		}
	}

	/// <summary>
	/// Each extra asset is unloaded at version 1 only if the intro bundles are held, and the array
	/// is then released.
	/// </summary>
	public void UnloadIntroAssetBundle(bool allObjects = true)
	{
		if(extraAssets.Length > 0)
		{
			int version = 1;
		    if(_introAssetBundle != null)
			{
				for(int i = 0, imax = extraAssets.Length; i < imax; i++)
				{
			    	AssetBundleManager.Unload(extraAssets[i], version, true);
				}
		    	_introAssetBundle = null;
			}
		}
	}
   
    /// <summary>
    /// Resets every progress field first, so a load begun after an earlier one starts counting from
    /// scratch.
    /// </summary>
    IEnumerator WaitForLoadLevelAsync (string name)
    {
        _isBundleLoading = false;
        _isUpdateCount = false;
        _isWaitTime = false;
        _percent = 0f;
        _count = 0;
        AsyncOperation asyncScene;
		// The daily scene from a bundle is loaded through Application.LoadLevelAsync with its
		// scene path; every other scene goes through SceneManager.LoadSceneAsync by name.
		if(_toScene == SCENE.DAILY && extraAssets.Length > 0)
		{
			asyncScene = Application.LoadLevelAsync (name);
		}
		else
		{
			asyncScene = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync (name);
		}
		yield return asyncScene;

        // Holds the scene setup until the invite dialog opened by CheckFbInvite reports it is
        // done.
        if (_waitForFbPopup)
        {
            while (!FacebookManager.IsInviteDone)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        Resources.UnloadUnusedAssets();
        // Cleared before any new component is added; for the game scene it stays null until Update
        // adds PlatformGameScene.
        _scene = null;
        if (_currentscene == SCENE.MAIN)
        {
            UnloadIntroAssetBundle();
            _scene = gameObject.AddComponent<MainScene>();
            // Passes the panel requested in SwitchScene on to the main scene.
            _scene.toPanel = _toPanel;
		} else if (_currentscene == SCENE.GAME) {
			UnloadIntroAssetBundle();
			int version = PlayerPrefs.GetInt ("BigTimeBundleVersion", 13);
			// A cached bundle is used directly; otherwise DownloadProgress fetches it, and either
			// way Update takes over by polling progress.
			_assetBundle = AssetBundleManager.GetAssetBundle (_currentGameInfo, version);
			// Any handler still held is removed before subscribing, so it is held at most once.
			AssetBundleManager.OnFailed -= FailedLoadBundle;
			AssetBundleManager.OnFailed += FailedLoadBundle;
			if (_assetBundle == null) {
				StartCoroutine (DownloadProgress ());
			}
			_isBundleLoading = true;
		}else if (_currentscene == SCENE.DAILY)
		{
			_scene = gameObject.AddComponent<DailyScene>();
		}
    }

    /// <summary>
    /// Does work only while a bundle load is in progress.
    /// </summary>
    void Update()
    {
        if(_isBundleLoading)
        {
			// The daily path takes priority; it waits until the intro bundles, including index 1,
			// have loaded.
			if(_toScene == SCENE.DAILY && extraAssets.Length > 0)
			{
				if(_introAssetBundle != null && _introAssetBundle[1] != null)
				{
					LoadAssetBundles(()=> {
						LoadDailyFromAsset();
					});
				}
				return;
			}

            // Once the intro bundles finish loading, the app moves on to the main scene; any other
            // scene means a mini-game bundle.
            if (_currentscene == SCENE.INTRO)
            {
                LoadAssetBundles(() => {
                    Instance.SwitchScene(SCENE.MAIN);
                });
            }else
            {
                LoadMiniGameAssetBundle();
            }
        }
    }

	/// <summary>
	/// At progress 1 it stops polling, hides or fills the progress display, marks assets loaded and
	/// runs the callback; clearing _isBundleLoading first means the callback runs once. Progress of
	/// exactly 0 changes nothing.
	/// </summary>
	void LoadAssetBundles(Action callback = null)
	{
        if(AssetBundleManager.LoaderProgress >= 1f)
        {
            _isBundleLoading = false;
            if (progressBar != null)
            {
                progressBar.gameObject.SetActive(false);
            }else
            {
                ForegroundManager.Instance.UpdateLoaderProgress(1f);
            }
            
            _isAssetsLoaded = true;
            
            if(callback != null)
            {
                callback();
            }
        }else if(AssetBundleManager.LoaderProgress > 0f)
        {
            if(progressBar != null)
            {
                UpdateLayout();
                progressBar.UpdateProgress(AssetBundleManager.LoaderProgress);
            }else
            {
                ForegroundManager.Instance.UpdateLoaderProgress(AssetBundleManager.LoaderProgress);
			}
		}
	}

    /// <summary>
    /// Makes the progress bar visible the first time progress is reported.
    /// </summary>
    void UpdateLayout()
    {
        if (progressBar != null)
        {
            if(!progressBar.gameObject.activeSelf)
            {
                progressBar.gameObject.SetActive(true);
            }
            
        }
    }

	/// <summary>
	/// Phase one scales download progress into 0 to 0.91, so 0.5 shows as 0.455; at 1 it adds
	/// PlatformGameScene and starts phase two at 0.91. In phase two, each load cycle that reaches 1
	/// adds 0.03.
	/// </summary>
	void LoadMiniGameAssetBundle()
	{
		if(!_isWaitTime)
        {
            if (AssetBundleManager.LoaderProgress >= 1f)
            {
                StopCoroutine(DownloadProgress());
                _isWaitTime = true;
                _percent = 0.91f;
                _scene = gameObject.AddComponent<PlatformGameScene>();
            }
            else if (AssetBundleManager.LoaderProgress > 0f)
            {
                ForegroundManager.Instance.UpdateLoaderProgress(AssetBundleManager.LoaderProgress * 0.91f);
            }
        }else
        {
            if(ForegroundManager.Instance.IsProgressShow())
            {
                if (_percent >= 1f)
                {
                    ForegroundManager.Instance.UpdateLoaderProgress(1f);
                    _percent = 0f;
                    _isBundleLoading = false;
                }else
                {
                    if(_isUpdateCount == false)
                    {
                        if(AssetBundleManager.LoaderProgress >= 1f)
                        {
                            _isUpdateCount = true;
                            // First completed cycle: count 0 gives 0.91 and count becomes 1; the
                            // next gives 0.94, then 0.97, and nominally 1.0 at count 3, which ends
                            // polling on the next frame.
                            _percent = 0.91f +  (_count * 0.03f);
                            _count++;
                        }else
                        {
                            if(_count == 0)
                            {
                                _percent = 0.91f;
                            }else
                            {
                                // Partial progress within a cycle: with count 1 and progress 0.5
                                // this is 0.91 + 0 + 0.015 = 0.925.
                                _percent = 0.91f + ((_count - 1) * 0.03f) + (AssetBundleManager.LoaderProgress * 0.03f);

                            }
                        }
                        ForegroundManager.Instance.UpdateLoaderProgress(_percent);

                    }else
                    {
                        if (AssetBundleManager.LoaderProgress == 0f)
                        {
                            _isUpdateCount = false;
                        }

                    }
                }
            }else
            {
                // With no progress display up, polling ends at once.
                _percent = 0f;
                _isBundleLoading = false;

            }
            // Either branch that ends the polling starts play and its first round.
            if (!_isBundleLoading)
            {
                ((PlatformGameScene)_scene).StartPlaying();
                Restart();
            }
        }
    }

    /// <summary>
    /// Clears all loading state, releases the bundle and asks the user whether to retry. Retry
    /// repeats the game-scene setup from WaitForLoadLevelAsync; cancel returns to the main scene on
    /// the game-selection panel.
    /// </summary>
    void FailedLoadBundle()
    {
        StopCoroutine(DownloadProgress());

        _isBundleLoading = false;
        _isWaitTime = false;
        _isUpdateCount = false;
        _percent = 0f;
        _count = 0;
        UnloadAssetBundle();
        Resources.UnloadUnusedAssets();
        _scene = null;
        // Popup texts come from the localization table under these keys.
        string text = LanguageManager.Instance.GetTextValue("TALNETRO.Text.LoadingFailed");
        string title = LanguageManager.Instance.GetTextValue("TALNETRO.Header.LoadingFailed");
        string confirmText = LanguageManager.Instance.GetTextValue("TALNETRO.Popup.Btn.TryAgain");
        string okText = LanguageManager.Instance.GetTextValue("TALNETRO.Popup.Btn.Cancel");

        ForegroundManager.Instance.OpenPopup2Btn(POPUP.SIMPLE_DIALOG, text, title, confirmText, okText, (string obj) =>
        {
            ForegroundManager.Instance.ShowLoader();

            int version = PlayerPrefs.GetInt("BigTimeBundleVersion", 13);
            _assetBundle = AssetBundleManager.GetAssetBundle(_currentGameInfo, version);
            // The retry removes any handler still held and then subscribes once again.
            AssetBundleManager.OnFailed -= FailedLoadBundle;
            AssetBundleManager.OnFailed += FailedLoadBundle;
            if (_assetBundle == null)
            {
                StartCoroutine(DownloadProgress());
            }
            _isBundleLoading = true;

        }, (string obj) =>
        {
            SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
        }, TextAnchor.UpperCenter);
    }
    /// <summary>
    /// Once the download finishes, the bundle is read back and the current game is marked unlocked
    /// in PlayerPrefs.
    /// </summary>
    IEnumerator DownloadProgress()
    {
        int version = PlayerPrefs.GetInt("BigTimeBundleVersion", 13);
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(_currentGameInfo, version));

        _assetBundle = AssetBundleManager.GetAssetBundle(_currentGameInfo, version);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + _currentGameInfo.Id.ToString(), 1);
    }


}
}
