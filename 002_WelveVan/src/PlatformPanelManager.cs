using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using LanlaTix;
using SmartLocalization;
using UnityEngine.Analytics;
using TALNETRO;

public class PlatformPanelManager : MonoBehaviour {

    /// <summary>
    /// Number of non-intro returns to the main scene that pass without a user-info sync.
    /// LoadNewLevel counts 0 to 3 on the first three returns and syncs on the fourth, then starts
    /// counting again.
    /// </summary>
    private const int SYNC_COUNT = 3;

    /// <summary>
    /// Optional. When it is null, LoadAssetBundles reports download progress through
    /// ForegroundManager instead.
    /// </summary>
    public ProgressLoader progressBar;

    /// <summary>
    /// Copied into _currentGameInfo in Start and again by SwitchScene(SCENE, GameId), so it decides
    /// which game the challenge and tutorial lookups refer to.
    /// </summary>
    public GameInfo gameToLoad;

    public Panel[] Panels;

    /// <summary>
    /// The main, intro and game UI roots are scene objects that stay alive. WaitForLoadUIAsync and
    /// SwitchingToPanel only activate and deactivate them.
    /// </summary>
    public GameObject MainUIScene;

    public GameObject IntroUIScene;

    public GameObject GameUIScene;

    /// <summary>
    /// Instantiated afresh on each daily-bonus load. The live copy is kept in DailyBonusScene and
    /// destroyed when the main UI loads coming from SCENE.DAILY.
    /// </summary>
    public GameObject DailyBonusScenePrefab;

    private GameObject DailyBonusScene;

    /// <summary>
    /// LoadNewLevel updates this right after it starts the load coroutine, so code running after
    /// that coroutine's first yield already sees the new scene.
    /// </summary>
    private SCENE _currentscene;

    private SCENE _toScene;

    /// <summary>
    /// Holds the non-game scene component (IntroScene, MainScene or DailyScene) on this GameObject.
    /// LoadNewLevel destroys it before the next one is added.
    /// </summary>
    private Scene _scene;

    /// <summary>
    /// Added lazily by SwitchingToPanel and removed when the daily-bonus scene loads. QuitGame,
    /// Restart, StartGame, Pause, Resume and GameOver call it without a null check, so it must
    /// exist before they run.
    /// </summary>
    private PlatformGameScene _gameScene;

    private GameInfo _currentGameInfo;

    /// <summary>
    /// Panel requested by the last SwitchScene call. It is handed to the new MainScene once the
    /// main UI has loaded.
    /// </summary>
    private PANEL _toPanel;

    /// <summary>
    /// Set by DownloadProgress and by the retry path in FailedLoadBundle. UnloadAssetBundle acts
    /// only while it is non-null.
    /// </summary>
    private AssetBundle _assetBundle;

    /// <summary>
    /// LoadNewLevelFromBundle reads only element 1, the daily-bonus bundle, and falls back to
    /// LoadIntroAsset when it is absent.
    /// </summary>
    private AssetBundle[] _introAssetBundle;

    /// <summary>
    /// Maps challenge event keys to the number of challenge levels completed. It stays null until
    /// SetChallenge runs, and every challenge query treats null as no progress.
    /// </summary>
    private Dictionary<string, int> _challenges;

    private bool _isSetChallenge = false;

    /// <summary>
    /// While true, Resume keeps the in-game UI hidden. The tutorial and challenge display methods
    /// set it, and ResetInGameChallenge clears it.
    /// </summary>
    private bool _isShowChallenge = false;

    /// <summary>
    /// While true, WaitForFirstTutorial keeps waiting. ResetInGameTutBar or the public setter
    /// releases it.
    /// </summary>
    private bool _isShowTutBar = false;

    /// <summary>
    /// Encrypted score string produced by the latest GameOver call.
    /// </summary>
    private string _endScore = string.Empty;

    private string _webGLFingerPrint = string.Empty;

    private bool _isAssetsLoaded = false;

    /// <summary>
    /// Polled every frame by Update. It is cleared at the start of each UI load and on bundle
    /// failure, and set again only by the retry button in FailedLoadBundle.
    /// </summary>
    private bool _isBundleLoading = false;

    private AudioClip[] _gameAudioClips;

    /// <summary>
    /// Index of the current in-game tutorial step. It is reset to 0 by challenge display, game
    /// start, restart, quit and scene switches that name a game.
    /// </summary>
    private int _tutorialStep = 0;

    private int _maxTutorialStep = 0;

    private static PlatformPanelManager _instance = null;

	/// <summary>
	/// Counter behind SYNC_COUNT. It is only changed on returns to the main scene from a scene
	/// other than intro.
	/// </summary>
	private int _countToSync=0;

    private bool _gameIsAlreadyOver = false;

    /// <summary>
    /// When set by CheckFbInvite, WaitForLoadUIAsync waits after its first frame until
    /// FacebookManager.IsInviteDone is true. LoadNewLevel clears it on every switch.
    /// </summary>
    private bool _waitForFbPopup = false;

    /// <summary>
    /// Returns the cached instance. On first access it searches the loaded scenes and, if none is
    /// found, creates a new GameObject carrying this component.
    /// </summary>
    public static PlatformPanelManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(PlatformPanelManager)) as PlatformPanelManager;
                if (_instance == null) {
                    _instance = new GameObject("PlatformPanelManager").AddComponent<PlatformPanelManager>();
                }
            }
            return _instance;
        }
    }

    public SCENE currentScene { get { return _currentscene; } }

    public SCENE toScene { get { return _toScene; } }

    public GameInfo gameInfo { get { return _currentGameInfo;} }

    public bool isSetChallenge { get { return _isSetChallenge; } }

    public bool isAssetsLoaded { get { return _isAssetsLoaded; } }

    public string WebGLFingerPrint {
        get{ return _webGLFingerPrint; }
    }

    /// <summary>
    /// Empty when no game scene component exists, so callers can show help text without checking
    /// the scene first.
    /// </summary>
    public string gameHelpData {
        get {
            if (_gameScene != null) {
                return _gameScene.helpData;
            }
            return string.Empty;
        }
    }

    public int tutorialStep {
        get{ return _tutorialStep; }
        set{ _tutorialStep = value; }
    }

    /// <summary>
    /// Re-reads the step count from the game scene on every access and caches it in
    /// _maxTutorialStep. It falls back to 0 with no game scene.
    /// </summary>
    public int maxTutorialStep {
        get {
            if (_gameScene != null) {
                _maxTutorialStep = _gameScene.maxHelpStep;
            } else {
                _maxTutorialStep = 0;
            }
            return _maxTutorialStep;
        }
    }

    public string EndScore {
        get{ return _endScore; }
    }

    public AssetBundle currentAssetBundle {
        get{ return _assetBundle; }
    }

    public Dictionary<string, int> Challenges {
        get{ return _challenges; }
    }

    public bool isShowChallenge {
        get{return _isShowChallenge;}
    }

    public bool isShowTutBar {
        get{ return _isShowTutBar; }
        set{ _isShowTutBar = value; }
    }

    /// <summary>
    /// Matches "slot" anywhere in the lower-cased game id. For example Slot001 becomes "slot001",
    /// which gives true. Slot games are exempt from the automatic pause in OnApplicationPause.
    /// </summary>
    public bool IsSlot {
        get {
            if (_currentGameInfo != null) {
                return _currentGameInfo.Id.ToString().ToLower().IndexOf("slot") > -1;
            }
            return false;
        }
    }

    public bool GameIsAlreadyOver { 
        get { return _gameIsAlreadyOver; }
        set { _gameIsAlreadyOver = value; }
    }

    /// <summary>
    /// Subscribes to native alert results for as long as the component is enabled, and OnDisable
    /// removes the handler so it is never registered twice. GameUIScene must be assigned before
    /// enable, because it is dereferenced here.
    /// </summary>
    void OnEnable(){
        NativeManager.alertEvent += OnAlert;
        GameUIController controller = GameUIScene.gameObject.GetComponent<GameUIController>();
        if (controller != null) {
            controller.FadeIn();
        }
    }
    void OnDisable(){
        NativeManager.alertEvent -= OnAlert;
    }

     /// <summary>
     /// Stores the MD5 hash string of the given key, not the key itself, as the value exposed by
     /// WebGLFingerPrint.
     /// </summary>
     private void HandleSetFingerPrint(string key)
    {
        _webGLFingerPrint = MD5Core.GetHashString(key);
    }

    /// <summary>
    /// Handles the yes/no answer from a native alert. Id 0 is the rating prompt and id 1 the invite
    /// prompt; any other id is ignored. Each handled answer is stored in PlayerPrefs as 1 for yes
    /// and 0 for no.
    /// </summary>
    void OnAlert(bool isSucceed, int id){
        if (id == 0) {
            if (isSucceed) {
                OpenAppStore.RateApp("BigTimeUserReview", "YOUR_APP_STORE_ID", "YOUR_BUNDLE_ID");
                PlayerPrefs.SetInt("BigTimeUserReview", 1);
            } else {
                PlayerPrefs.SetInt("BigTimeUserReview", 0);
            }
        } else if(id == 1) {
            if (isSucceed) {
                // Signed-in Facebook users get the 50-friend invite at once, or after a connection
                // check when offline. Other users are sent to the invite-friends panel, with a
                // switch to the main scene first if needed.
                if (PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1) {
                    if (NetworkCommunication.Instance.isOnline) {
                        FacebookManager.Instance.Invite50Friends();
                    } else {
                        NetworkCommunication.Instance.CheckConnectionWithCallback(FacebookManager.Instance.Invite50Friends);
                    }
                } else {
                    if (_currentscene != SCENE.MAIN) {
                        SwitchScene(SCENE.MAIN, PANEL.INVITE_FRIENDS);
                    } else {
                        PanelManager.Instance.OpenPanel(PANEL.INVITE_FRIENDS);
                    }
                }
                PlayerPrefs.SetInt("BigTimeUserInvitePopup", 1);
            } else {
                PlayerPrefs.SetInt("BigTimeUserInvitePopup", 0);
            }
        }
    }

    /// <summary>
    /// Keeps this manager alive across Unity scene loads. The localization manager is initialized
    /// here so that Start can already read its language code.
    /// </summary>
    void Awake () {
        DontDestroyOnLoad(gameObject);
        // First login is detected only once. The marker key must still be 0 and the first-login
        // date must be missing or empty; setting the marker stops later launches from counting
        // again.
        if(PlayerPrefs.GetInt("SPECIAL VARIABLE FOR FIRST LOGIN", 0) == 0){
            if(!PlayerPrefs.HasKey("BigTimePlayerFirstLogInDate") || PlayerPrefs.GetString("BigTimePlayerFirstLogInDate", string.Empty) == string.Empty){
                Constants.IsFirstLogin = true;
                PlayerPrefs.SetInt("SPECIAL VARIABLE FOR FIRST LOGIN", 1);
            }
        }

        LocalizationManager.Instance.Initialize();
    }

    /// <summary>
    /// Runs as a coroutine. The launch analytics are sent on the first frame, and the rest of the
    /// startup waits until that frame has been rendered.
    /// </summary>
    IEnumerator Start(){
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("Version", "2.7.2");
        eventData.Add("Language", LocalizationManager.Instance.LanguageCode);
        eventData.Add("Bundle Version", 13);
        eventData.Add("Platform", Constants.PLATFORM);
        Analytics.CustomEvent("Start Application", eventData);
        if (Constants.IsFirstLogin) {
            eventData = new Dictionary<string, object>();
            eventData.Add("Version", "2.7.2");
            eventData.Add("Language", LocalizationManager.Instance.LanguageCode);
            eventData.Add("Bundle Version", 13);
            eventData.Add("Platform", Constants.PLATFORM);
            Analytics.CustomEvent("First Launch", eventData);
        }

        yield return new WaitForEndOfFrame();

        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

        // The asset-bundle cache is cleared whenever the stored bundle version is missing (default
        // -1) or differs from 13.
        if (PlayerPrefs.GetInt("BigTimeBundleVersion", -1) != 13) {
            Caching.CleanCache();
        }

        // Falls back to the current constant when no limit has been stored, so a stored value
        // always wins.
        Constants.INVITE_LIMIT = PlayerPrefs.GetInt("BigTimeFacebookInviteLimit", Constants.INVITE_LIMIT);

        PlayerPrefs.SetString("BigTimeCurrentVersion", "2.7.2");

        //---unlock all games start
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.KineticConsole.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GustyGrove.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.BeamingBoxes.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.RoverRanger.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GalacticGateways.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.Slot001.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.Game2048.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameStack.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameTenTen.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameBuckets.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameCounterQuest.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameJazzBall.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameBrainBattle.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameMannequinChallenge.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameSaberSlash.ToString(), 1);
        //---unlock all games end

        PlayerProfile.ResetParams();

        // Startup always begins in the intro scene with an IntroScene component. Later switches go
        // through SwitchScene.
        _currentscene = SCENE.INTRO;
        _scene = gameObject.AddComponent<IntroScene>();
        _currentGameInfo = gameToLoad;
    }

    /// <summary>
    /// On pause, the offline cache is saved and, in some cases, the game is paused with its pause
    /// panel. On return, offline state is refreshed and a start event is sent again. Both branches
    /// are skipped while Constants.IS_FIRST_PLAY is set, apart from the invite limit, social text
    /// and analytics on return.
    /// </summary>
    void OnApplicationPause(bool pause){
        if (pause) {
            if (!Constants.IS_FIRST_PLAY) {
                OfflineCache.Instance.Save("bigtime-offline");
                // The automatic pause happens only in a running non-slot game, with the in-play
                // panel showing and no loader or popup on screen, so it never stacks on another
                // overlay.
                if (!ForegroundManager.Instance.isLoading && !ForegroundManager.Instance.isPopupShow
                    && _currentscene == SCENE.GAME && _gameScene != null
                    && PanelManager.Instance.type == PANEL_TYPE.IN_PLAY && !IsSlot) {
                    Pause();
                }
            }
        } else {
            // Only offline, registered users outside the intro scene have their liked-games record
            // touched.
            if (!Constants.IS_FIRST_PLAY && NetworkCommunication.Instance.registered && !NetworkCommunication.Instance.isOnline) {
                if (_currentscene != SCENE.INTRO) {
                    string likedGames = PlayerPrefs.GetString("BigTimeLikeTALNETRO", string.Empty);
                    // A non-empty record gets "|" plus the current hour-resolution UTC timestamp
                    // appended. An empty record is written back unchanged.
                    if (likedGames != string.Empty) {
                        long currentTime = TALNETRO.Utilities.GetUTCTimeStampOnlyHour();
                        likedGames += "|" + currentTime;
                    }
                    PlayerPrefs.SetString("BigTimeLikeTALNETRO", likedGames);
                }
            }
            Constants.INVITE_LIMIT = PlayerPrefs.GetInt("BigTimeFacebookInviteLimit", Constants.INVITE_LIMIT);

            // The social text is fetched only when a user id is stored.
            if (PlayerPrefs.GetString("BigTimeUserID", string.Empty) != string.Empty) {
                Constants.COUNT_SOCIALTEXT = 1;
                NetworkCommunication.Instance.GetSocialText();
            }
            Analytics.CustomEvent("Start Application", new Dictionary<string, object>{{"Version", "2.7.2"}, {"Language", LocalizationManager.Instance.LanguageCode}, {"Bundle Version", 13}, {"Platform", Constants.PLATFORM}});
        }
    }

    /// <summary>
    /// Advances the step and raises one of two events. With maxTutorialStep 3, calls 1 to 3 raise
    /// onFinishedStepTutorial, and the third also stores the completed flag for the game; the
    /// fourth call raises onFinishedTutorial. The showChallenge argument is passed through to the
    /// listener.
    /// </summary>
    public void FinishedStepTutorial(bool showChallenge = true){
        _tutorialStep++;
        if (_tutorialStep == maxTutorialStep) {
            PlayerPrefs.SetInt("BigTimeInGameTutorial" + _currentGameInfo.Id.ToString(), 1);
        }
        if (_tutorialStep > maxTutorialStep) {
            if (onFinishedTutorial != null) {
                onFinishedTutorial(showChallenge);
            }
        } else {
            if (onFinishedStepTutorial != null) {
                onFinishedStepTutorial(showChallenge);
            }
        }
    }

     public static event Action<bool> onFinishedStepTutorial;
    
    public static event Action<bool> onFinishedTutorial;
    
    /// <summary>
    /// Shifts the viewport point right by 0.075 and down by 0.05 before showing the current step.
    /// For example (0.5, 0.5) becomes (0.575, 0.45).
    /// </summary>
    public void ShowInGameTutorialAtLocation(Vector3 viewPort) {
        if (_currentscene == SCENE.GAME && _gameScene != null) {
            _isShowChallenge = true;//set true so it will hide the before play panel on ingame
            viewPort.x +=  0.075f;
            viewPort.y -= 0.05f;
            _gameScene.ShowTutorialAtLocation(viewPort, _tutorialStep);
        }
    }

    /// <summary>
    /// With needWait, only the first call starts the waiting coroutine, because _isShowTutBar is
    /// already true on later calls. Without it, the current step is shown at once.
    /// </summary>
    public void ShowInGameTutorial(bool needWait = false) {
        if (_currentscene == SCENE.GAME && _gameScene != null) {
            _isShowChallenge = true;//set true so it will hide the before play panel on ingame
            if (needWait) {
                if (_isShowTutBar == false) {
                    _isShowTutBar = true;
                    StartCoroutine(WaitForFirstTutorial());
                }
            } else {
                _gameScene.ShowTutorial(_tutorialStep);
            }
        }
    }

    /// <summary>
    /// Polls once per frame until _isShowTutBar is cleared. It then checks the game scene again,
    /// since a scene switch may have happened meanwhile.
    /// </summary>
    private IEnumerator WaitForFirstTutorial(){
        while (_isShowTutBar) {
            yield return new WaitForEndOfFrame();
        }
        if (_currentscene == SCENE.GAME && _gameScene != null) {
            _gameScene.ShowTutorial(_tutorialStep);
        }
    }

    /// <summary>
    /// Restarts the tutorial count and pauses without opening the pause panel, which hides the
    /// in-game UI, before the challenge overlay appears.
    /// </summary>
    public void ShowInGameChallenge() {
        if (_currentscene == SCENE.GAME && _gameScene != null) {
            _isShowChallenge = true;
            _tutorialStep = 0;
            Pause(false);
            _gameScene.ShowChallenge();
        }
    }

    /// <summary>
    /// Clears the overlay flag before calling Resume, so Resume shows the in-game UI again.
    /// </summary>
    public void ResetInGameChallenge() {
        if (_currentscene == SCENE.GAME && _gameScene != null) {
            _tutorialStep = 0;
            _isShowChallenge = false;
            Resume();
        }
    }

    /// <summary>
    /// Shows the tutorial bar only while the game's tutorial flag is unset, and pauses without the
    /// pause panel.
    /// </summary>
    public void ShowInGameTutBar() {
        if (_currentscene == SCENE.GAME && _gameScene != null && CheckTutorial()) {
            _isShowTutBar = true;
            _isShowChallenge = true; //set true so it will hide the before play panel on ingame
            Pause(false);
            _gameScene.ShowTutorialBar();
        }
    }

    /// <summary>
    /// _isShowChallenge is left unchanged here. After ShowInGameTutBar set it, Resume keeps the
    /// in-game UI hidden until ResetInGameChallenge clears it.
    /// </summary>
    public void ResetInGameTutBar() {
        if (_currentscene == SCENE.GAME && _gameScene != null) {
            _isShowTutBar = false;
            Resume();
        }
    }

    /// <summary>
    /// Returns true while the per-game tutorial flag is still 0, meaning the tutorial has not been
    /// completed. _currentGameInfo must be set.
    /// </summary>
    public bool CheckTutorial() {
        var tutRead = PlayerPrefs.GetInt("BigTimeInGameTutorial" + _currentGameInfo.Id.ToString(), 0) == 0;
        return tutRead;
    }

    public bool IsTutorialComplete() {
        return PlayerPrefs.GetInt("BigTimeInGameTutorial" + _currentGameInfo.Id.ToString(), 0) == 1;
    }

    public bool IsTutorialReady() {
        if (_currentscene == SCENE.GAME && _gameScene != null) {
            return _gameScene.IsTutorialReady;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Outside the main scene, a tutorial check cannot run in place, so the call switches to the
    /// main scene instead.
    /// </summary>
    public void CheckFirstTimeTutorial() {
        if (_currentscene == SCENE.MAIN) {
            _scene.CheckFirstTimeTutorial();
        } else {
            SwitchScene(SCENE.MAIN);
        }
    }

    /// <summary>
    /// Forwards to whichever scene components currently exist. Either or both may be null.
    /// </summary>
    public void CleanupEvents(){
        if (_scene != null) {
            _scene.CleanupEvents();
        }
        if (_gameScene != null) {
            _gameScene.CleanupEvents();
        }
    }

    /// <summary>
    /// Does nothing when no table is loaded. Otherwise it empties and drops the table and resets
    /// _isSetChallenge, so later challenge queries return 0.
    /// </summary>
    public void ClearChallenge() {
        if (_challenges != null) {
            _challenges.Clear();
            _challenges = null;
            _isSetChallenge = false;
        }
    }

    /// <summary>
    /// Resets network-side data and then writes the version and unlock flags again for the games
    /// listed here.
    /// </summary>
    public void ClearAllCache() {
        NetworkCommunication.Instance.ResetAllData();
        PlayerPrefs.SetString("BigTimeCurrentVersion", "2.7.2");

        //---unlock all games start
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.KineticConsole.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GustyGrove.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.BeamingBoxes.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.RoverRanger.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GalacticGateways.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.Game2048.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameStack.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameTenTen.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameBuckets.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameCounterQuest.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameSaberSlash.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameJazzBall.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameBrainBattle.ToString(), 1);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameId.GameMannequinChallenge.ToString(), 1);
        //---unlock all games end
    }

    /// <summary>
    /// Marks the bundle as loaded in PlayerPrefs and invokes the callback synchronously, before
    /// returning.
    /// </summary>
    public void InitAssetBundle(int version = 0, Action callback = null) {
        PlayerPrefs.SetInt("BigTimeBundleLoaded", 1);
        if (callback != null) {
            callback();
        }
    }

    /// <summary>
    /// Always builds a fresh table, so the caller's dictionary is copied entry by entry and never
    /// shared. A null or empty argument seeds a count of 0 for every ticket event whose key
    /// contains "-Challenge".
    /// </summary>
    public void SetChallenge(Dictionary<string, int> challenges) {
        _challenges = new Dictionary<string, int>();
        if (challenges != null && challenges.Count > 0) {
            foreach(KeyValuePair<string, int> t in challenges){
                _challenges.Add(t.Key, t.Value);
            }
            _isSetChallenge = true;
        } else {
            foreach (KeyValuePair<string, long> t in TicketEvent.Events) {
                if (t.Key.IndexOf("-Challenge") != -1) {
                    _challenges.Add(t.Key, 0);
                }
            }
            _isSetChallenge = true;
        }

        // On the single-game platform, locally known progress is merged with the shared store and
        // the stars are refreshed right after the table is set.
        if(_isSetChallenge && Constants.SINGLE_GAME_PLATFORM)
        {
             PlatformDebugConsole.Print("***** ROBIN CHALLENGES ARE SET");
            
            UpdateChallengesWithSharedKey();
            Instance.UpdateChallengeStars();
        }
    }

    /// <summary>
    /// Merges stored progress into _challenges, keeping the higher count for each key. Local 1 and
    /// stored 3 give 3, while local 4 and stored 2 keep 4. Stored keys that are absent locally are
    /// ignored, and _challenges must already be non-null.
    /// </summary>
    public void UpdateChallengesWithSharedKey()
    {
        Dictionary<string, int> _savedKeyChallenges = PlatformSharedDataManager.Instance.GetUserChallengesData();

        PlatformDebugConsole.Print("SceneManager savedKeyChallenges " + _savedKeyChallenges);

        if(_savedKeyChallenges != null)
        foreach (KeyValuePair<string, int> item in _savedKeyChallenges)
        {

             PlatformDebugConsole.Print("SceneManager challenge " + item.Key + " with value " + item.Value);
            
            if (_challenges.ContainsKey(item.Key))
            {

            PlatformDebugConsole.Print("SceneManager savedKeyChallenges contains " + item.Key + " with value " + _savedKeyChallenges[item.Key]);
             
                if (_challenges[item.Key] < _savedKeyChallenges[item.Key])
                {

                    PlatformDebugConsole.Print("SceneManager switching _challenges["+item.Key+"] from "+_challenges[item.Key]+" to  value " +  _savedKeyChallenges[item.Key]);
            
                    _challenges[item.Key] = _savedKeyChallenges[item.Key];
                }
            }
        }
    }

    /// <summary>
    /// QuitGame, Restart and StartGame each reset the tutorial step and forward to the game scene,
    /// which must exist.
    /// </summary>
    public void QuitGame() {
        _tutorialStep = 0;
        _gameScene.CallQuitGame();
    }

    public void Restart() {
        _tutorialStep = 0;
        _gameScene.CallRestartGame();
    }

    public void StartGame() {
        _tutorialStep = 0;
        _gameScene.CallStartGame();
    }

    /// <summary>
    /// Always pauses the game scene. With isOpenPanel the pause panel opens; without it the in-game
    /// UI is hidden instead, so a tutorial or challenge overlay can take its place.
    /// </summary>
    public void Pause(bool isOpenPanel = true) {
        _gameScene.PauseGame();
        if (isOpenPanel) {
            PanelManager.Instance.OpenPanel(PANEL.PAUSE);
        } else {
            if (_currentscene == SCENE.GAME && _gameScene != null) {
                ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The in-game UI is shown again only when no tutorial or challenge overlay has set
    /// _isShowChallenge.
    /// </summary>
    public void Resume() {
        if (_isShowChallenge) {
            ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);
        } else {
            ForegroundManager.Instance.ingameUI.gameObject.SetActive(true);
        }
        _gameScene.ResumeGame();
    }

    /// <summary>
    /// Opens the game-over panel and pauses, stores the best score and the encrypted score, and
    /// then either credits a challenge or goes straight to the leaderboard. When a challenge is
    /// credited, the leaderboard waits until the end-game popup closes.
    /// </summary>
    public void GameOver(string scoreEvent, int highestPuzzleSolved = 0) {
        long score = 0;
        //stop the game and show panel
        PanelManager.Instance.OpenPanel(PANEL.GAMEOVER);
        _gameScene.PauseGame();

        // In both branches the queued score is read under a value equal to gameInfo.ScoreEventID.
        if (scoreEvent != gameInfo.ScoreEventID) {
            score = ScoreManager.Instance.GetQueuedScore(gameInfo.IdAsString, gameInfo.ScoreEventID);
        } else {
            score = ScoreManager.Instance.GetQueuedScore(gameInfo.IdAsString, scoreEvent);
        }

        // The local high score is raised only when an entry already exists for this game. A first
        // score never creates one here.
        if (OfflineCache.Instance.Data.HiScores != null && OfflineCache.Instance.Data.HiScores.Count > 0
            && OfflineCache.Instance.Data.HiScores.ContainsKey(gameInfo.IdAsString)) {
            long oldScore = OfflineCache.Instance.Data.HiScores[gameInfo.IdAsString];
            if (score > oldScore) {
                OfflineCache.Instance.Data.HiScores[gameInfo.IdAsString] = score;
                OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
            }
        }
        _endScore = TALNETRO.Encryption.Encrypt("YOUR_ENCRYPTION_KEY", "YOUR_ENCRYPTION_IV", score);

        //if a registered user, check challenge
        //else response leaderboard
        if (NetworkCommunication.Instance.registered && !Constants.IS_FIRST_TIME_TUTORIAL) {
            // A return of int.MaxValue from GetChallengeNum means all five challenge levels for
            // this game are done. The score check is skipped and the leaderboard shows directly. A
            // return of 0 means no challenge table or an unmapped game; with no table nothing is
            // granted.
            long challengeNum = GetChallengeNum();
            if (challengeNum >= Int32.MaxValue) {
                CallLeaderboard();
                return;
            }
            string creditEvent = string.Empty;

            long challengeScore = 0;
            // For the 2048 game, the challenge is judged on the highest tile reached, not on the
            // score. For example, a 1024 tile meets the target of 1024 set for count 1.
            if (gameInfo.Id == GameId.Game2048) {
                challengeScore = highestPuzzleSolved;
            } else {
                challengeScore = score;
            }

            // With RoverRanger at count 0 the target is 25, so a score of 30 passes. The credit is
            // queued, the count becomes 1, and the popup shows the next target of 50.
            if (_challenges != null && challengeScore >= challengeNum) {
                switch (gameInfo.Id) {
                    case GameId.BeamingBoxes:
                        creditEvent = "CrazyCrane-Challenge";
                        break;
                    case GameId.BubblingAbyss:
                        creditEvent = "eid_1969-Challenge";
                        break;
                    case GameId.DynamicDash:
                        creditEvent = "DynamicDash-Challenge";
                        break;
                    case GameId.GustyGrove:
                        creditEvent = "GustyGrove-Challenge";
                        break;
                    case GameId.Game2048:
                        creditEvent = "Game2048-Challenge";
                        break;
                    case GameId.GameStack:
                        creditEvent = "GameStack-Challenge";
                        break;
                    case GameId.GameTenTen:
                        creditEvent = "GameTenTen-Challenge";
                        break;
                    case GameId.GameBuckets:
                        creditEvent = "GameBuckets-Challenge";
                        break;
                    case GameId.GameCounterQuest:
                        creditEvent = "GameCounterQuest-Challenge";
                        break;
                    case GameId.GameJazzBall:
                        creditEvent = "GameJazzBall-Challenge";
                        break;
                    case GameId.GameMannequinChallenge:
                        creditEvent = "GameMannequinChallenge-Challenge";
                        break;
                    case GameId.GameBrainBattle:
                        creditEvent = "GameBrainBattle-Challenge";
                        break;
                    case GameId.GameSaberSlash:
						creditEvent = "GameSaberSlash-Challenge";
                        break;

                    case GameId.KineticConsole:
                        creditEvent = "PipeStripes-Challenge";
                        break;
                    case GameId.ChronoCombine:
                        creditEvent = "ChronoCombine-Challenge";
                        break;
                    case GameId.WelveVan:
                        creditEvent = "WelveVan-Challenge";
                        break;
                    case GameId.GalacticGateways:
                        creditEvent = "GalacticGateways-Challenge";
                        break;
                    case GameId.RoverRanger:
                        creditEvent = "RoverRanger-Challenge";
                        break;
                    case GameId.SimpleStrider:
                        creditEvent = "SimpleStrider-Challenge";
                        break;
                    case GameId.DepthDodge:
                        creditEvent = "DepthDodge-Challenge";
                        break;
                    case GameId.OuterOrbit:
                        creditEvent = "OuterOrbit-Challenge";
                        break;
                    case GameId.TerraRova:
                        creditEvent = "TerraRova-Challenge";
                        break;
                    case GameId.ThrustVector:
                        creditEvent = "ThrustVector-Challenge";
                        break;
                    case GameId.TotalRecall:
                        creditEvent = "TotalRecall-Challenge";
                        break;
                    // Game ids without a challenge event credit nothing and go straight to the
                    // leaderboard.
                    default:
                        CallLeaderboard();
                        return;
                }

                ScoreManager.Instance.QueueCredit(gameInfo.IdAsString, creditEvent);
                CompleteChallenge();

                // CallLeaderboard removes itself from this event when it runs, so it fires once
                // per credited game over.
                ShowEndGamePopup.onPopupClosed += CallLeaderboard;
                Gameover panel = _gameScene.gameoverPanel;
                if (panel != null) {
                    // Read after CompleteChallenge has raised the count, so it gives the next
                    // target, or int.MaxValue once the last level is done.
                    long hc = GetChallengeNum();
                    if (hc >= Int32.MaxValue) {
                        panel.ShowChallenge(new string[] { "YOU", "ARE", "AWESOME!" });
                    } else {
                        panel.ShowChallenge(new string[] { "Next Bonus", "@", TALNETRO.Conversion.AddCommas(GetChallengeNum())});
                    }
                }
                return;
            }
        }
        CallLeaderboard();
    }

    /// <summary>
    /// Offline Facebook users who are not logged in are logged in again once a connection check
    /// succeeds, and the game-over leaderboard is not shown in that path. Everyone else reaches
    /// CallGameOver.
    /// </summary>
    private void CallLeaderboard() {
        ShowEndGamePopup.onPopupClosed -= CallLeaderboard;
        if (!NetworkCommunication.Instance.isOnline && PlayerPrefs.GetInt ("BigTimeFacebookUser") == 1 && !Facebook.Unity.FB.IsLoggedIn) {
            NetworkCommunication.Instance.CheckConnectionWithCallback(()=>{
                LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, false);
            });
        } else {
            CallGameOver();
        }
    }

    /// <summary>
    /// The leaderboard and best score are requested only when the profile has a non-empty name.
    /// Otherwise the panel shows its failure state.
    /// </summary>
    private void CallGameOver() {
        if (PlayerProfile.Name != null && PlayerProfile.Name != string.Empty) {
            _gameScene.gameoverPanel.CallLeaderBoard();
            _gameScene.gameoverPanel.UpdateBestScore();
        } else {
            _gameScene.gameoverPanel.OnLeaderFailed();
        }
    }
    
    /// <summary>
    /// Returns the ticket reward for the current game's challenge, capped by CheatCatchManager's
    /// amount. With an event value of 3000 and an amount of 1800 the result is 1800. When the key
    /// is missing from TicketEvent.Events, the cap is 2500.
    /// </summary>
    public long GetChallengeTickets() {
        string gameid = string.Empty;
        switch (_currentGameInfo.Id) {
            case GameId.RoverRanger:
                gameid = "RoverRanger-Challenge";
                break;
            case GameId.GustyGrove:
                gameid = "GustyGrove-Challenge";
                break;
            case GameId.Game2048:
                gameid = "Game2048-Challenge";
                break;
            case GameId.GameStack:
                gameid = "GameStack-Challenge";
                break;
            case GameId.GameTenTen:
                gameid = "GameTenTen-Challenge";
                break;
            case GameId.GameBuckets:
                gameid = "GameBuckets-Challenge";
                break;
            case GameId.GameBrainBattle:
                gameid = "GameBrainBattle-Challenge";
                break;
            case GameId.GameMannequinChallenge:
                gameid = "GameMannequinChallenge-Challenge";
                break;
            case GameId.GameCounterQuest:
                gameid = "GameCounterQuest-Challenge";
                break;
            case GameId.GameJazzBall:
                gameid = "GameJazzBall-Challenge";
                break;
            case GameId.GameSaberSlash:
                gameid = "GameSaberSlash-Challenge";
                break;
            case GameId.GalacticGateways:
                gameid = "GalacticGateways-Challenge";
                break;
            case GameId.BeamingBoxes:
                gameid = "CrazyCrane-Challenge";
                break;
            case GameId.KineticConsole:
                gameid = "PipeStripes-Challenge";
                break;
            case GameId.SimpleStrider:
                gameid = "SimpleStrider-Challenge";
                break;
            case GameId.ChronoCombine:
                gameid = "ChronoCombine-Challenge";
                break;
            case GameId.DynamicDash:
                gameid = "DynamicDash-Challenge";
                break;
            case GameId.BubblingAbyss:
                gameid = "eid_1969-Challenge";
                break;
            case GameId.WelveVan:
                gameid = "WelveVan-Challenge";
                break;
            case GameId.TerraRova:
                gameid = "TerraRova-Challenge";
                break;
            case GameId.OuterOrbit:  
                gameid = "OuterOrbit-Challenge";
                break;
            case GameId.DepthDodge:  
                gameid = "DepthDodge-Challenge";
                break;
            case GameId.TotalRecall:  
                gameid = "TotalRecall-Challenge";
                break;
            case GameId.ThrustVector:  
                gameid = "ThrustVector-Challenge";
                break;
        }
        if (TicketEvent.Events.ContainsKey(gameid)) {
            if (CheatCatchManager.Instance.ChallengeTicketAmount < TicketEvent.Events[gameid]){
                return CheatCatchManager.Instance.ChallengeTicketAmount;
            }
            return TicketEvent.Events[gameid];
        } else {
            if (CheatCatchManager.Instance.ChallengeTicketAmount < 2500) {
                return CheatCatchManager.Instance.ChallengeTicketAmount;
            }
            return 2500;
        }
    }

    /// <summary>
    /// Returns the completed-level count for the given game, clamped to Constants.MAX_CHALLENGE, or
    /// 0 with no table or an unmapped game. The mapped key must be present in _challenges, because
    /// the dictionary indexer throws on a missing key.
    /// </summary>
    public int GetChallengeTimes(GameId gameId) {
        int challengeTimes = 0;
        if (_challenges == null) return challengeTimes;
        switch (gameId) {
            case GameId.RoverRanger:
                challengeTimes = _challenges["RoverRanger-Challenge"];
                break;
            case GameId.GustyGrove:
                challengeTimes = _challenges["GustyGrove-Challenge"];
                break;
            case GameId.Game2048:
                challengeTimes = _challenges["Game2048-Challenge"];
                break;
            case GameId.GameStack:
                challengeTimes = _challenges["GameStack-Challenge"];
                break;
            case GameId.GameTenTen:
                challengeTimes = _challenges["GameTenTen-Challenge"];
                break;
            case GameId.GameBuckets:
                challengeTimes = _challenges["GameBuckets-Challenge"];
                break;
            case GameId.GameCounterQuest:
                challengeTimes = _challenges["GameCounterQuest-Challenge"];
                break;
            case GameId.GameJazzBall:
                challengeTimes = _challenges["GameJazzBall-Challenge"];
                break;
            case GameId.GameBrainBattle:
                challengeTimes = _challenges["GameBrainBattle-Challenge"];
                break;
            case GameId.GameMannequinChallenge:
                challengeTimes = _challenges["GameMannequinChallenge-Challenge"];
                break;
            case GameId.GameSaberSlash:
                challengeTimes = _challenges["GameSaberSlash-Challenge"];
                break;
            case GameId.GalacticGateways:
                challengeTimes = _challenges["GalacticGateways-Challenge"];
                break;
            case GameId.BeamingBoxes:
                challengeTimes = _challenges["CrazyCrane-Challenge"];
                break;
            case GameId.KineticConsole:
                challengeTimes = _challenges["PipeStripes-Challenge"];
                break;
            case GameId.SimpleStrider:
                challengeTimes = _challenges["SimpleStrider-Challenge"];
                break;
            case GameId.ChronoCombine:
                challengeTimes = _challenges["ChronoCombine-Challenge"];
                break;
            case GameId.DynamicDash:
                challengeTimes = _challenges["DynamicDash-Challenge"];
                break;
            case GameId.BubblingAbyss:
                challengeTimes = _challenges["eid_1969-Challenge"];
                break;
            case GameId.WelveVan:
                challengeTimes = _challenges["WelveVan-Challenge"];
                break;
            case GameId.TerraRova:
                challengeTimes = _challenges["TerraRova-Challenge"];
                break;
            case GameId.OuterOrbit:  
                challengeTimes = _challenges["OuterOrbit-Challenge"];
                break;
            case GameId.DepthDodge:  
                challengeTimes = _challenges["DepthDodge-Challenge"];
                break;
            case GameId.TotalRecall:  
                challengeTimes = _challenges["TotalRecall-Challenge"];
                break;
            case GameId.ThrustVector:  
                challengeTimes = _challenges["ThrustVector-Challenge"];
                break;
        }
        challengeTimes = Mathf.Min(challengeTimes, Constants.MAX_CHALLENGE);
        return challengeTimes;
    }

    /// <summary>
    /// Turns the current game's count into the next score target, most of them as base plus count
    /// times base. RoverRanger at count 2 gives 25 + 2 * 25 = 75, and GameSaberSlash at count 1
    /// gives 200. A count at or above Constants.MAX_CHALLENGE returns int.MaxValue.
    /// </summary>
    public int GetChallengeNum() {
        int num = 0;
        if (_challenges == null) return num;
        switch (_currentGameInfo.Id) {
            case GameId.RoverRanger:
                if(_challenges["RoverRanger-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 25 + _challenges["RoverRanger-Challenge"] * 25;
                }
                break;
            case GameId.GustyGrove:
                if(_challenges["GustyGrove-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 25 + _challenges["GustyGrove-Challenge"] * 25;
                }
                break;
            // The 2048 game uses fixed tile targets instead: counts 0 to 4 give 512, 1024, 2048,
            // 4096 and 8192.
            case GameId.Game2048:
                if(_challenges["Game2048-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    if (_challenges["Game2048-Challenge"] == 0) {
                        num = 512;
                    } else if (_challenges["Game2048-Challenge"] == 1) {
                        num = 1024;
                    } else if (_challenges["Game2048-Challenge"] == 2) {
                        num = 2048;
                    } else if (_challenges["Game2048-Challenge"] == 3) {
                        num = 4096;
                    } else if (_challenges["Game2048-Challenge"] == 4) {
                        num = 8192;
                    }
                }
                break;
            case GameId.GameStack:
                if(_challenges["GameStack-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 50 + _challenges["GameStack-Challenge"] * 50;
                }
                break;
            case GameId.GameTenTen:
                if(_challenges["GameTenTen-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 50 + _challenges["GameTenTen-Challenge"] * 50;
                }
                break;
            case GameId.GameBuckets:
                if(_challenges["GameBuckets-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 25 + _challenges["GameBuckets-Challenge"] * 25;
                }
                break;
            case GameId.GameCounterQuest:
                if(_challenges["GameCounterQuest-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 20 + _challenges["GameCounterQuest-Challenge"] * 20;
                }
                break;
            case GameId.GameJazzBall:
                if(_challenges["GameJazzBall-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 20 + _challenges["GameJazzBall-Challenge"] * 20;
                }
                break;
            case GameId.GameBrainBattle:
                if(_challenges["GameBrainBattle-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 25 + _challenges["GameBrainBattle-Challenge"] * 25;
                }
                break;
            case GameId.GameMannequinChallenge:
                if(_challenges["GameMannequinChallenge-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 25 + _challenges["GameMannequinChallenge-Challenge"] * 25;
                }
                break;
            case GameId.GameSaberSlash:
                if(_challenges["GameSaberSlash-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 100 + _challenges["GameSaberSlash-Challenge"] * 100;
                }
                break;
            case GameId.GalacticGateways:
                if(_challenges["GalacticGateways-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 25 + _challenges["GalacticGateways-Challenge"] * 25;
                }
                break;
            case GameId.BeamingBoxes:
                if(_challenges["CrazyCrane-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 10 + _challenges["CrazyCrane-Challenge"] * 10;
                }
                break;
            case GameId.KineticConsole:
                if(_challenges["PipeStripes-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 10 + _challenges["PipeStripes-Challenge"] * 10;
                }
                break;
            case GameId.SimpleStrider:
                if(_challenges["SimpleStrider-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 20 + _challenges["SimpleStrider-Challenge"] * 20;
                }
                break;
            case GameId.ChronoCombine:
                if(_challenges["ChronoCombine-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 10 + _challenges["ChronoCombine-Challenge"] * 10;
                }
                break;
            case GameId.DynamicDash:
                if(_challenges["DynamicDash-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 20 + _challenges["DynamicDash-Challenge"] * 20;
                }
                break;
            case GameId.BubblingAbyss:
                if(_challenges["eid_1969-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 25 + _challenges["eid_1969-Challenge"] * 25;
                }
                break;
            case GameId.WelveVan:
                if(_challenges["WelveVan-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 25 + _challenges["WelveVan-Challenge"] * 25;
                }
                break;
            case GameId.TerraRova:
                if(_challenges["TerraRova-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 20 + _challenges["TerraRova-Challenge"] * 20;
                }
                break;
            case GameId.OuterOrbit:  
                if(_challenges["OuterOrbit-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 20 + _challenges["OuterOrbit-Challenge"] * 20;
                }
                break;
            case GameId.DepthDodge:  
                if(_challenges["DepthDodge-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 20 + _challenges["DepthDodge-Challenge"] * 20;
                }
                break;
            case GameId.TotalRecall:  
                if(_challenges["TotalRecall-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 10 + _challenges["TotalRecall-Challenge"] * 10;
                }
                break;
            case GameId.ThrustVector:  
                if(_challenges["ThrustVector-Challenge"] >= Constants.MAX_CHALLENGE){
                    num = int.MaxValue;
                } else {
                    num = 20 + _challenges["ThrustVector-Challenge"] * 20;
                }
                break;
        }
        return num;
    }

    /// <summary>
    /// Plays the completion sound, adds one to the current game's count, and writes the whole table
    /// to the offline cache. It does nothing when the table is null or empty.
    /// </summary>
    public void CompleteChallenge() {
        if (_challenges == null || _challenges.Count == 0) return;
        AudioManager.Play("Audio/SFX/Shell/Challenge complete", SoundType.SFX);
        switch (_currentGameInfo.Id) {
            case GameId.BubblingAbyss:
                _challenges["eid_1969-Challenge"]++;
                break;
            case GameId.BeamingBoxes:
                _challenges["CrazyCrane-Challenge"]++;
                break;
            case GameId.GustyGrove:
                _challenges["GustyGrove-Challenge"]++;
                break;
            case GameId.Game2048:
                _challenges["Game2048-Challenge"]++;
                break;
            case GameId.GameStack:
                _challenges["GameStack-Challenge"]++;
                break;
            case GameId.GameTenTen:
                _challenges["GameTenTen-Challenge"]++;
                break;
            case GameId.GameBuckets:
                _challenges["GameBuckets-Challenge"]++;
                break;
            case GameId.GameCounterQuest:
                _challenges["GameCounterQuest-Challenge"]++;
                break;
            case GameId.GameJazzBall:
                _challenges["GameJazzBall-Challenge"]++;
                break;
            case GameId.GameBrainBattle:
                _challenges["GameBrainBattle-Challenge"]++;
                break;
            case GameId.GameMannequinChallenge:
                _challenges["GameMannequinChallenge-Challenge"]++;
                break;
            case GameId.GameSaberSlash:
                _challenges["GameSaberSlash-Challenge"]++;
                break;
            case GameId.KineticConsole:
                _challenges["PipeStripes-Challenge"]++;
                break;
            case GameId.DynamicDash:
                _challenges["DynamicDash-Challenge"]++;
                break;
            case GameId.ChronoCombine:
                _challenges["ChronoCombine-Challenge"]++;
                break;
            case GameId.WelveVan:
                _challenges["WelveVan-Challenge"]++;
                break;
            case GameId.GalacticGateways:
                _challenges["GalacticGateways-Challenge"]++;
                break;
            case GameId.RoverRanger:
                _challenges["RoverRanger-Challenge"]++;
                break;
            case GameId.SimpleStrider:
                _challenges["SimpleStrider-Challenge"]++;
                break;
            case GameId.DepthDodge:  
                _challenges["DepthDodge-Challenge"]++;
                break;
            case GameId.OuterOrbit:  
                _challenges["OuterOrbit-Challenge"]++;
                break;
            case GameId.TerraRova:  
                _challenges["TerraRova-Challenge"]++;
                break;
            case GameId.ThrustVector:  
                _challenges["ThrustVector-Challenge"]++;
                break;
            case GameId.TotalRecall:  
                _challenges["TotalRecall-Challenge"]++;
                break;
        }
        OfflineCache.Instance.Data.Challenges = _challenges;
        OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
    }

    /// <summary>
    /// Resets the current game info to gameToLoad, unloads the current bundle and restarts the
    /// tutorial count, then switches with no target panel.
    /// </summary>
    public void SwitchScene(SCENE toScene, GameId gameId) {
        UnloadAssetBundle();
        _currentGameInfo = gameToLoad;
        _tutorialStep = 0;
        SwitchScene(toScene, PANEL.NONE);
    }

    /// <summary>
    /// Stops every coroutine on this component, including pending UI loads and tutorial waits, so
    /// none of them runs against the scene being replaced.
    /// </summary>
    public void SwitchScene(SCENE toScene, PANEL toPanel = PANEL.NONE) {
        StopAllCoroutines();
        _toPanel = toPanel;
        _toScene = toScene;
        if (_currentscene == SCENE.GAME) {
            GameUIController controller = GameUIScene.gameObject.GetComponent<GameUIController>();
            if (controller != null) {
                controller.FadeIn();
            }
        }
        // The actual load is deferred. LoadNewLevel is passed as the callback of
        // CloseCurrentPanel, so the switch continues only through that callback.
        PanelManager.Instance.CloseCurrentPanel(new Action(LoadNewLevel));
    }

    /// <summary>
    /// Handles only SCENE.DAILY. It loads from the intro bundle when its daily entry exists and
    /// otherwise falls back to the main scene.
    /// </summary>
    private void LoadNewLevelFromBundle() {
        switch (_toScene) {
            case SCENE.DAILY:
                _waitForFbPopup = false;
                FacebookManager.IsInviteDone = true;
                Destroy(_scene);
                if (_introAssetBundle != null && _introAssetBundle[1] != null) {
                    LoadDailyFromAsset();
                } else {
                    LoadIntroAsset();
                }
                break;
        }
    }

    /// <summary>
    /// Loads the first scene path found in the daily bundle, passing the scene being left as the
    /// source.
    /// </summary>
    private void LoadDailyFromAsset() {
        Resources.UnloadUnusedAssets();
        string UIPath = _introAssetBundle[1].GetAllScenePaths()[0];
        LoadUIAsync(UIPath, _currentscene);
        _currentscene = _toScene;
    }

    /// <summary>
    /// Clears the Facebook wait, destroys the outgoing scene component and starts the UI load for
    /// _toScene. _currentscene is updated only after LoadUIAsync, so the coroutine's first part
    /// still sees the old scene through its fromScene argument.
    /// </summary>
    private void LoadNewLevel() {
        _waitForFbPopup = false;
        FacebookManager.IsInviteDone = true;
        Destroy(_scene);
        switch (_toScene) {
            case SCENE.MAIN:
                if (_currentscene == SCENE.INTRO) {
                    LoadUIAsync("Main", SCENE.INTRO);
                } else {
					// On every return from a scene other than intro, the sync counter advances.
					// Once it has reached SYNC_COUNT it resets and user info is fetched, but only
					// when ads are loaded.
					if (_countToSync >= SYNC_COUNT) {
						_countToSync = 0;
						PlatformDebugConsole.Print("SYNC");
						if (AdMediator.Instance.IsAdsLoaded) {
							NetworkCommunication.Instance.GetUserInfo();
						}
					} else {
						_countToSync++;
					}
                    Constants.CHARITY_STATUS = null;
                    Resources.UnloadUnusedAssets();
                    LoadUIAsync("Main", _currentscene);
                }
                _currentscene = _toScene;
                break;
            case SCENE.GAME:
                Resources.UnloadUnusedAssets();
                LoadUIAsync("Game", _currentscene);
                _currentscene = _toScene;
                break;
            case SCENE.DAILY:
                Resources.UnloadUnusedAssets();
                LoadUIAsync("DailyBonus", _currentscene);
                _currentscene = _toScene;
                break;
        }
    }

    /// <summary>
    /// Starts the Facebook invite once SHOW_INVITE reaches the limit for a Facebook user, resetting
    /// the counter and limiting the popup to 50 friends. It also sets _waitForFbPopup so a pending
    /// UI load waits for the invite to finish.
    /// </summary>
    void CheckFbInvite () {
        if (PlayerPrefs.GetInt ("BigTimeFacebookUser", 0) == 1 && Constants.SHOW_INVITE >= Constants.INVITE_LIMIT) {
            Constants.SHOW_INVITE = 0;
            PopupInvite.LimitFriends = true;
            PopupInvite.Invite50 = true;
            PopupInvite.LimitNumber = 50;
            if(NetworkCommunication.Instance.isOnline){
                _waitForFbPopup = true;
                FacebookManager.IsInviteDone = false;
                FacebookManager.Instance.InviteYourFriends(false);
            } else {
                // The connection is checked again inside the callback, because the check may
                // complete without going online.
                NetworkCommunication.Instance.CheckConnectionWithCallback(()=>{
                    if (NetworkCommunication.Instance.isOnline) {
                        _waitForFbPopup = true;
                        FacebookManager.IsInviteDone = false;
                        FacebookManager.Instance.InviteYourFriends(false);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Goes through Instance, so it acts on the singleton even when called on another copy.
    /// </summary>
    public void LoadIntroAsset() {
        Instance.SwitchScene(SCENE.MAIN);
    }

    /// <summary>
    /// Yields one frame and ends. LoadDialogBundleWithCache behaves the same way.
    /// </summary>
    private IEnumerator DownloadIntroProgress() {
        yield return null;
    }

    /// <summary>
    /// Starts the coroutine without waiting for it. The code before the coroutine's first yield
    /// runs during this call.
    /// </summary>
    public void LoadUIAsync(string name, SCENE fromScene, bool showBackDrop = true) {
        StartCoroutine(WaitForLoadUIAsync(name, fromScene));
    }

    public IEnumerator LoadDialogBundleWithCache<T> (string name) where T : UnityEngine.Object {
        yield return null;
    }

    /// <summary>
    /// Runs AssetBundleManager's load as a nested coroutine, using the stored bundle version or 13
    /// when none is stored.
    /// </summary>
    public IEnumerator LoadBundleWithCache<T> (string name) where T : UnityEngine.Object {
        int version = PlayerPrefs.GetInt("BigTimeBundleVersion", 13);
        yield return StartCoroutine(AssetBundleManager.LoadObject<T>(_currentGameInfo, version, name));
    }

    /// <summary>
    /// Unloads the current game's bundle and detaches the failure handler only when a bundle is
    /// held.
    /// </summary>
    public void UnloadAssetBundle(bool allObjects = true) {
        int version = PlayerPrefs.GetInt("BigTimeBundleVersion", 13);
        if (_assetBundle != null) {
            AssetBundleManager.Unload(_currentGameInfo, version, true);
            AssetBundleManager.OnFailed -= FailedLoadBundle;
            _assetBundle = null;
        }
    }

    public void UnloadIntroAssetBundle(bool allObjects = true) {
    }

    /// <summary>
    /// Before the first frame it switches the visible UI roots for the target. After that frame,
    /// and any pending Facebook invite, it adds the component that drives the new scene.
    /// </summary>
    private IEnumerator WaitForLoadUIAsync(string name, SCENE fromScene) {
        // Stops the Update polling so a finished intro download cannot trigger a second switch
        // during this load.
        _isBundleLoading = false;
        if (name == "Main") {
            // Leaving the daily bonus destroys its instantiated root. Leaving the intro hides the
            // intro root.
            if (fromScene == SCENE.DAILY) {
                DailyBonusScene.SetActive(false);
                Destroy(DailyBonusScene);
            }
            if (!MainUIScene.activeSelf) {
                MainUIScene.SetActive(true);
            }
            if (fromScene == SCENE.INTRO) {
                IntroUIScene.SetActive(false);
            }
        } else if (name == "Game") {
            GameUIController controller = GameUIScene.gameObject.GetComponent<GameUIController>();
            if (controller != null) {
                controller.FadeOut();
            }
        } else if (name == "DailyBonus") {
            // The daily bonus hides all three persistent roots and shows a new instance of the
            // prefab.
            GameUIScene.SetActive(false);
            MainUIScene.SetActive(false);
            IntroUIScene.SetActive(false);

            DailyBonusScene = GameObject.Instantiate(DailyBonusScenePrefab);
            DailyBonusScene.SetActive(true);
        }
        yield return null;
        // Waits frame by frame until FacebookManager.IsInviteDone, but only when CheckFbInvite
        // started an invite during this switch.
        if (_waitForFbPopup) {
            while(!FacebookManager.IsInviteDone){
                yield return new WaitForEndOfFrame();
            }
        }
        Resources.UnloadUnusedAssets();
        _scene = null;

        // Checked after the yield, so _currentscene already holds the target set by LoadNewLevel.
        if (_currentscene == SCENE.MAIN) {
            UnloadIntroAssetBundle();
            _scene = gameObject.AddComponent<MainScene>();
            _scene.toPanel = _toPanel;
        } else if (name == "Game"){
            _gameScene.StartPlaying();
        } else if (_currentscene == SCENE.DAILY) {
            Destroy(gameObject.GetComponent<PlatformGameScene>());
            _gameScene = null;

            _scene = gameObject.AddComponent<DailyScene>();
        }
    }

    /// <summary>
    /// While a bundle download is in progress during the intro, progress is checked every frame,
    /// and the switch to the main scene follows once it completes.
    /// </summary>
    void Update(){
        if (_isBundleLoading) {
            if (_currentscene == SCENE.INTRO) {
                LoadAssetBundles(()=>{
                    PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN);
                });
            }
        }
    }

    /// <summary>
    /// At progress 1 or more it hides the progress display, marks assets loaded and runs the
    /// callback. Between 0 and 1 it only updates the display, and at 0 it does nothing.
    /// </summary>
    private void LoadAssetBundles(Action callback = null) {
        if (AssetBundleManager.LoaderProgress >= 1) {
            // The flag is cleared before the callback, so Update cannot call it again on later
            // frames.
            _isBundleLoading = false;
            if (progressBar != null) {
                progressBar.gameObject.SetActive(false);
            } else {
                ForegroundManager.Instance.UpdateLoaderProgress(1);
            }
            _isAssetsLoaded = true;
            if (callback != null) {
                callback();
            }
        } else if (AssetBundleManager.LoaderProgress > 0) {
            if (progressBar != null) {
                if (!progressBar.gameObject.activeSelf) {
                    progressBar.gameObject.SetActive(true);
                }
                progressBar.UpdateProgress(AssetBundleManager.LoaderProgress);
            } else {
                ForegroundManager.Instance.UpdateLoaderProgress(AssetBundleManager.LoaderProgress);
            }
        }
    }

    /// <summary>
    /// Stops loading, drops the bundle and offers a two-button popup. Try Again refetches the
    /// bundle, downloads it if it is not cached and resumes polling; Cancel returns to game
    /// selection.
    /// </summary>
    private void FailedLoadBundle() {
        StopCoroutine(DownloadProgress());
        _isBundleLoading = false;
        UnloadAssetBundle();
        Resources.UnloadUnusedAssets();
        _scene = null;
        string messageText = LanguageManager.Instance.GetTextValue("TALNETRO.Text.LoadingFailed");
        string header = LanguageManager.Instance.GetTextValue("TALNETRO.Header.LoadingFailed");
        string firstBtnText = LanguageManager.Instance.GetTextValue("TALNETRO.Popup.Btn.TryAgain");
        string secondBtnText = LanguageManager.Instance.GetTextValue("TALNETRO.Popup.Btn.Cancel");

        ForegroundManager.Instance.OpenPopup2Btn(
            POPUP.SIMPLE_DIALOG,
            messageText,
            header,
            firstBtnText,
            secondBtnText, 
            (string obj)=>{
                ForegroundManager.Instance.ShowLoader(true);
                int version = PlayerPrefs.GetInt("BigTimeBundleVersion", 13);
                // The failure handler is attached again here, so a second failure shows the popup
                // again.
                _assetBundle = AssetBundleManager.GetAssetBundle(_currentGameInfo, version);
                AssetBundleManager.OnFailed += FailedLoadBundle;
                if (_assetBundle == null) {
                    StartCoroutine(DownloadProgress());
                }
                _isBundleLoading = true;
            },
            (string obj)=>{
                SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
            }
            ,
            TextAnchor.UpperCenter
        );
    }

    /// <summary>
    /// After the download finishes, the bundle is fetched for the current game and version and the
    /// game is marked unlocked.
    /// </summary>
    private IEnumerator DownloadProgress() {
        int version = PlayerPrefs.GetInt("BigTimeBundleVersion", 13);
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(_currentGameInfo, version));
        _assetBundle = AssetBundleManager.GetAssetBundle(_currentGameInfo, version);
        PlayerPrefs.SetInt("BigTimeGameUnlock" + _currentGameInfo.Id.ToString(), 1);
    }

    /// <summary>
    /// Acts only in the main scene. Game-related panels get the game UI, a game scene component and
    /// a fade. Login and registration panels hide the game UI, and any other panel shows the game
    /// UI with a 0.8 fade.
    /// </summary>
    public void SwitchingToPanel(PANEL newPanel) {
        if (_currentscene == SCENE.MAIN) {
            if (newPanel == PANEL.GAME_SELECTION || newPanel == PANEL.GAME_TITLE ||
                newPanel == PANEL.PAUSE || newPanel == PANEL.LEADERBOARD || newPanel == PANEL.GAMEOVER ||
                     newPanel == PANEL.FIRST_TUTORIAL || newPanel == PANEL.TUTORIAL) {
                if (!GameUIScene.activeSelf) {
                    GameUIScene.SetActive(true);
                }
                if (_gameScene == null) {
                    _gameScene = gameObject.AddComponent<PlatformGameScene>();
                }
                // Game panels pause the game scene first so nothing runs behind the panel.
                _gameScene.PauseGame();
                UpdateChallengeStars();
                // Selection and tutorial panels use no fade. Pause, leaderboard, title and
                // game-over use a 0.8 fade.
                if (newPanel == PANEL.GAME_SELECTION || newPanel == PANEL.FIRST_TUTORIAL || newPanel == PANEL.TUTORIAL) {
                    _gameScene.ShowForegroundFade(0);
                } else {
                    _gameScene.ShowForegroundFade(0.8f);
                }
            } else if(newPanel == PANEL.LOGIN_CHOICE || newPanel == PANEL.REGISTER_EMAIL ||
                      newPanel == PANEL.LOGIN_EMAIL || newPanel == PANEL.FORGOT || newPanel == PANEL.TALNETRO_VORTEX ||
                      newPanel == PANEL.LOGIN_GUEST || newPanel == PANEL.REGISTER_CHOICE || newPanel == PANEL.GUEST_REGISTER_EMAIL ||
                      newPanel == PANEL.AGREEMENT) {
                GameUIScene.SetActive(false);
            } else {
                if (!GameUIScene.activeSelf) {
                    GameUIScene.SetActive(true);
                }
                if (_gameScene == null) {
                    _gameScene = gameObject.AddComponent<PlatformGameScene>();
                }
                UpdateChallengeStars();
                if (_gameScene != null) {
                    _gameScene.ShowForegroundFade(0.8f);
                }
            }
        }
    }

    /// <summary>
    /// Shows the challenge stars only when a game scene component exists.
    /// </summary>
    public void UpdateChallengeStars() {
        if (_gameScene != null) {
            _gameScene.ShowStars(true);
        }
    }
}
