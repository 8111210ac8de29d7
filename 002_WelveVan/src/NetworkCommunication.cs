/*
 * Acts as the game client's single gateway to a REST backend: the public request methods store
 * their arguments in private fields and call ConnectToServer. ConnectToServer builds the URL from
 * restDomain, checks that the needed app or user credentials exist, creates the matching LanlaTix
 * request and queues its WaitForRequest coroutine on TALNETRO.TimeManager. Replies come back
 * through OnCallSucceed or OnCallFailed, which parse the JSON with Newtonsoft and update
 * PlayerPrefs, Constants, PlayerProfile, the offline cache and the pot or booster managers, then
 * raise static events for the UI. Credentials live both in PlayerPrefs and in mirror fields, and
 * reading the registered property reloads the fields from PlayerPrefs. Because request inputs sit
 * in shared fields, each call's values must be set just before its ConnectToServer call. The
 * online flag comes from pinging a fixed host; it is also set by every failed request and by every
 * successful one that arrives while the session is not expired.
 */
using System;

using UnityEngine;
using Newtonsoft.Json;

using System.IO.Compression;
using System.Net.NetworkInformation;
using TALNETRO;

public class NetworkCommunication
{
    /// <summary>
    /// Base server address, read once at type initialisation from the GAME_SERVER_URL environment
    /// variable; when that variable is unset the built-in default is used. restDomain appends the
    /// REST path to it, so every request URL depends on this value.
    /// </summary>
    public static readonly string _currenServer = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://rest.gameserver.example";

    private const string SUFFIX = "_";
    /// <summary>
    /// Passed unchanged to the score, credit, bank, cash claim and transfer requests; how those
    /// requests use it is decided inside the LanlaTix request classes.
    /// </summary>
    public const string MD5_SALT = "MD5_SALT_PLACEHOLDER";
    /// <summary>
    /// Prefix joined with the image path from each winner record to form the winner image URLs in
    /// SetWinnerLists.
    /// </summary>
    public const string WINNERS_DOMAIN = "https://www.gameserver.example";
    public const string LIVE_SERVER = "https://rest.gameserver.example";
    public const string TEST_LOCAL_HOST = "http://localhost:8080";

    /// <summary>
    /// Request inputs: each public request method writes the fields its REST type needs, and
    /// ConnectToServer reads them when it builds the call. Because they are shared, values from an
    /// earlier call stay in place until overwritten, which AddUserScoreLB relies on for its
    /// defaults and the packed AddCredit overload inherits for fields it does not set.
    /// </summary>
    private BoosterType _boosterType;
    private string _email;
    private string _password;
    /// <summary>
    /// _appId, _appToken, _userId and _accessToken mirror the PlayerPrefs keys BigTimeAppID,
    /// BigTimeAppToken, BigTimeUserID and BigTimeUserAccessToken. ConnectToServer refills them from
    /// PlayerPrefs only when empty, while the registered getter overwrites all four on every read.
    /// </summary>
    private string _accessToken;
    private string _userId;
    /// <summary>
    /// Guest account id sent with Facebook login and email registration; set from login replies and
    /// from setGuestId, and cleared by ResetAllData.
    /// </summary>
    private string _guestId;
    private string _appId;
    private string _appToken;
    private string _eventId;
    private string _gameId;
    private string _birthday;
    private string _issue;
    private string _winnerId;
    private string _name;
    private string _lastName;
    private string _resetEmail;
    /// <summary>
    /// Referral or bonus code; a trailing '!' marks a bonus code. OnCallSucceed and OnCallFailed
    /// clear it after every reply, so it only rides along with requests sent before the next reply
    /// arrives.
    /// </summary>
    private string _refCode;
    private string _nameAndLastNames;
    private string _charityName;
    private string _charityID;
    /// <summary>
    /// Packed credit events for the multi-event AddCredit overload, with '&amp;' between events and
    /// '|' between fields; empty when the single-event overload is used.
    /// </summary>
    private string _addCreditEvents;
    /// <summary>
    /// Slot count as text for ADD_CREDIT, empty when no positive count was given; cleared after
    /// every reply.
    /// </summary>
    private string _slots;
    /// <summary>
    /// Name reported to OnAddedCreditSucceed and OnAddedAppBonusCreditSucceed: the game id, the
    /// sixth field of a single packed event, or "combo" when several events are packed.
    /// </summary>
    private string _gameNameAddCredit;
    private string _winnerUserId;
    private string _refFbId;
    /// <summary>
    /// The constructor sets these to -1, which marks them as not set; _talnetroPage and
    /// _talnetroLikePage stay -1 when no page is requested, and GetUserStart sets _eventType to 1.
    /// </summary>
    private int _eventType;
    private int _winnerNum;
    private int _talnetroPage;
    private int _talnetroLikePage;
    private long _num;
    private long _score;
    private string _bankAmount;
    private string _transferAmount;
    /// <summary>
    /// While true, OnCallSucceed drops every reply after clearing ref and slot state, and
    /// CheckUserInfo stops dispatching sections. Inside this class only the public setter makes it
    /// true; LoginGameSucceed, RetryAtIntro and ResetAllData set it back to false.
    /// </summary>
    private bool _isSessionExpired;
    private bool _isOnline;
    /// <summary>
    /// Set by ReConnectionCallback when it has to log in again; LoginGameSucceed reads and clears
    /// it, then fetches user data instead of raising OnLoginGameFinished.
    /// </summary>
    private bool _isReconnectionUnRegister;
    /// <summary>
    /// Holds only the callback from the latest CheckConnectionWithCallback; a later call replaces
    /// it, so any ping that answers afterwards runs the newer callback.
    /// </summary>
    private Action _customCallback;

    /// <summary>
    /// Raised with the online flag and REST.NONE after CheckConnection, and after Reconnect when
    /// full credentials are already stored.
    /// </summary>
    public static event Action<bool, REST> OnConnection;

    /// <summary>
    /// UI-facing results, all static and raised from OnCallSucceed, OnCallFailed or the login and
    /// parsing helpers. Each raise is preceded by a null check, so having no subscriber simply
    /// skips the event.
    /// </summary>
    public static event Action OnLoginAppFinished;
    public static event Action OnLoginGameFinished;
    public static event Action<System.Collections.Generic.List<Winner>> OnWinnersReceived;
    public static event Action OnWinnersFailed;
    public static event Action<System.Collections.Generic.List<LanlaTix.Mediation>> OnAdMediationInfoReturned;
    public static event Action<LanlaTix.UserInfo, LanlaTix.UserRefInfo, LanlaTix.UserDailyInfo> OnUserInfoSucceed;
    public static event Action OnUserInfoFailed;
    public static event Action<bool> OnSwitchFb;
    public static event Action<string> OnEarnedListSucceed;
    public static event Action OnEarnedListFailed;
    public static event Action<string> OnPendingListSucceed;
    public static event Action OnPendingListFailed;
    public static event Action OnLeaderFailed;
    public static event Action<string> OnLeaderSucceed;
    public static event Action OnAddedCreditFailed;
    public static event Action<string> OnAddedCreditSucceed;
    public static event Action OnAddedAppBonusCreditFailed;
    public static event Action<string> OnAddedAppBonusCreditSucceed;
    public static event Action<string> OnDaily;
    public static event Action OnCountDownSucceed;
    public static event Action OnCountDownFailed;
    public static event Action<string> OnGetBundleVersion;
    public static event Action OnCharityDone;
    public static event Action<bool> OnBankDeposit;
    public static event Action<bool> OnBankWithdraw;
    public static event Action<bool> OnUpdatePot;
    public static event Action<bool> OnCashClaim;
    public static event Action<bool> OnEnterRefCode;
    public static event Action<bool> OnTransferTicket;
    
    /// <summary>
    /// Private by default, so the only instance is the one Nested creates. Most strings start empty
    /// rather than null so the string.Empty comparisons in ConnectToServer and OnCallSucceed behave
    /// before any request sets them; counters start at -1.
    /// </summary>
    NetworkCommunication()
    {
        _boosterType = BoosterType.NONE;
        _email = string.Empty;
        _password = string.Empty;
        _accessToken = string.Empty;
        _userId = string.Empty;
        _guestId = string.Empty;
        _appId = string.Empty;
        _appToken = string.Empty;
        _eventId = string.Empty;
        _gameId = string.Empty;
        _birthday = string.Empty;
        _issue = string.Empty;
        _winnerId = string.Empty;
        _name = string.Empty;
        _lastName = string.Empty;
        _resetEmail = string.Empty;
        _refCode = string.Empty;
        _nameAndLastNames = string.Empty;
        _charityName = string.Empty;
        _charityID = string.Empty;
        _addCreditEvents = string.Empty;
        _eventType = -1;
        _winnerNum = -1;
        _talnetroPage = -1;
        _talnetroLikePage = -1;
        _winnerUserId = string.Empty;
        _num = -1;
        _score = -1;
        _isSessionExpired = false;
        _isOnline = false;
        _isReconnectionUnRegister = false;
    }

    ~NetworkCommunication()
    {

    }

    /// <summary>
    /// Holder for the lazy singleton. The explicit static constructor stops the runtime from
    /// marking the type beforefieldinit, so the instance is created on the first read of Instance
    /// and not earlier.
    /// </summary>
    private class Nested
    {
        static Nested()
        {
        }

        internal static readonly NetworkCommunication instance = new NetworkCommunication();
    }

    /// <summary>
    /// The one shared instance; callers elsewhere and SetAllData's error report inside this class
    /// both go through it.
    /// </summary>
    public static NetworkCommunication Instance { get { return Nested.instance; } }

    #region properties
    /// <summary>
    /// check if session is expired on asking for winrservice
    /// </summary>
    public bool isSessionExpired
    {
        get { return _isSessionExpired; }
        // Writable from outside, which is how an expired session gets flagged; clearing it again
        // is left to a successful login or a data reset.
        set { _isSessionExpired = value; }
    }

    /// <summary>
    /// Reads the four stored credentials from PlayerPrefs into the mirror fields on every access,
    /// so reading it also discards any values set by SetUserVariables that are not in PlayerPrefs.
    /// It is true only when all four are non-empty; a login becomes registered once
    /// LoginGameSucceed writes the user id and token.
    /// </summary>
    public bool registered
    {
        get
        {
            _appId = PlayerPrefs.GetString("BigTimeAppID", string.Empty);
            _appToken = PlayerPrefs.GetString("BigTimeAppToken", string.Empty);
            _userId = PlayerPrefs.GetString("BigTimeUserID", string.Empty);
            _accessToken = PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty);
            // check for currSession data else return false
            return (_appId != string.Empty && _appToken != string.Empty && _accessToken != string.Empty && _userId != string.Empty);
        }
    }

    /// <summary>
    /// Always read straight from PlayerPrefs, so it can differ from the _userId field; OnCallFailed
    /// uses it to tell whether any user is stored.
    /// </summary>
    public string userId
    {
        get { return PlayerPrefs.GetString("BigTimeUserID", string.Empty); }
    }

    /// <summary>
    /// Root for every request URL; each REST type appends its own path, usually followed by the
    /// user id.
    /// </summary>
    public string restDomain
    {
        get { return _currenServer + "/wgr/rest"; }
    }

    /// <summary>
    /// Write-only; the value is sent with Facebook login and email registration requests.
    /// </summary>
    public string setGuestId
    {
        set { _guestId = value; }
    }
    #endregion

    #region is online
    public bool isOnline
    {
        set { _isOnline = value; }
        get { return _isOnline; }
    }
    #endregion

    #region cache's user data externally accessible by the cache.
    /// <summary>
    /// Sets the in-memory credentials only and does not write them to PlayerPrefs, so the next read
    /// of registered replaces them with the stored values. ResetAllData calls it with two empty
    /// strings.
    /// </summary>
    public void SetUserVariables(string userID, string accessToken)
    {
        _userId = userID;
        _accessToken = accessToken;
    }
    #endregion

    #region Common Functions
    /**
      Control method for determining which restful call which affects special events.
    */
    public int GetSpecialEvent(string eventId)
    {
        // Classifies an event id by substring, and the first match wins, so the order matters:
        // "user_bonus_sp" is tested before "user_bonus" because any id containing the first also
        // contains the second. For example "user_bonus_sp01" gives 1, while "user_bonus_x" gives
        // 7. An id that matches nothing gives 0, and a null id throws from IndexOf.
        int specialType = 0; // NO_EVENT

        // An id such as "WelveVan-Challenge" returns 1 here; app bonus ids further down return the
        // same 1.
        if (eventId.IndexOf("-Challenge") > -1)
        {
            specialType = 1; // challenge
        }
        else if (eventId.IndexOf("AdMediation") > -1)
        {
            specialType = 2; // ad
        }
        else if (eventId.IndexOf("user_referral") > -1)
        {
            // referral award
            specialType = 3;
        }
        else if (eventId.IndexOf("user_daily_deal") > -1)
        {
            // daily deal
            specialType = 4;
        }
        else if (eventId.IndexOf("user_bonus_sp") > -1)
        {
            // app bonus
            specialType = 1;
        }
        else if (eventId.IndexOf("user_bonus") > -1)
        {
            // bonus award
            specialType = 7;
        }
        else if (eventId.IndexOf("-CharacterBonus") > -1)
        {
            // character bonus
            specialType = 7;
        }
        else if (eventId.IndexOf("slot_winning_losing") > -1)
        {
            // slot winnings
            specialType = 10;
        }
        else if (eventId.IndexOf("rewards") > -1)
        {
            // award from rewards
            specialType = 12;
        }

        return specialType;
    }

    /// <summary>
    /// Returns Unity's device identifier; REGISTER_APP appends it to its URL, and that request
    /// checks no credentials.
    /// </summary>
    public string GetUniqueIdentifier()
    {
        string appId = SystemInfo.deviceUniqueIdentifier;
        return appId;
    }

    /// <summary>
    /// Returns the text of the first network interface whose physical address is non-empty, in the
    /// order GetAllNetworkInterfaces reports them, or "NO_MAC_ID" when none has one.
    /// </summary>
    private string GetMacAddress()
    {
        String macAddresses = string.Empty;
        NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

        foreach (NetworkInterface adapter in nics)
        {
            PhysicalAddress address = adapter.GetPhysicalAddress();
            if (address.ToString() != string.Empty)
            {
                macAddresses = address.ToString();
                return macAddresses;
            }
        }
        return "NO_MAC_ID";
    }
    #endregion

    /**
       Logout and return to login choice.
    */
    public void ForceLogout(PANEL toPanel = PANEL.LOGIN_CHOICE)
    {
        // Passes false, so the stored app id and token survive; only user credentials, login flags
        // and game state are wiped before the chosen panel opens.
        Logout(false, toPanel);
    }

    /// <summary>
    /// Hides the loader, then shows the no-internet popup only in the MAIN scene, and closing that
    /// popup logs out to the login choice. In any other scene the loader is hidden and nothing else
    /// happens.
    /// </summary>
    public void FailedTimeoutLogin()
    {
        ForegroundManager.Instance.HideLoader();
        // This MAIN-scene test appears throughout the class: Constants.SINGLE_GAME_PLATFORM
        // decides which scene manager is asked, PlatformPanelManager when true and SceneManager
        // otherwise.
        if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) ||
            (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN))
        {
            ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"), null, null, (t) =>
             {
                 Logout(false, PANEL.LOGIN_CHOICE);
             });
        }
    }

    /// <summary>
    /// Unlike FailedTimeoutLogin it leaves the loader alone. After the popup closes, guests are
    /// sent to the register choice; other users are logged out only if the current panel is DEFAULT
    /// or LOGIN_CHOICE, and otherwise the popup just closes.
    /// </summary>
    public void FailedTimeoutLoginUser()
    {
        if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) ||
            (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN))
        {
            ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"), null, null, (t) =>
              {
                  if (PlayerPrefs.GetInt("BigTimeGuestUser", 0) == 1)
                  {
                      // Forces the guest login type so that later login handling treats this
                      // device as a guest.
                      if (LoginManager.Instance.loginType != LOGIN_TYPE.GUEST)
                      {
                          LoginManager.Instance.loginType = LOGIN_TYPE.GUEST;
                      }
                      // Checked again when the popup closes, so a scene change in the meantime
                      // takes the scene-switch branch instead of opening the panel directly.
                      if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) ||
                          (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN))
                      {
                          PanelManager.Instance.OpenPanel(PANEL.REGISTER_CHOICE);
                      }
                      else
                      {
                          if (Constants.SINGLE_GAME_PLATFORM)
                          {
                              PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.REGISTER_CHOICE);
                          }
                          else
                          {
                              SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.REGISTER_CHOICE);
                          }
                      }
                  }
                  else
                  {
                      if (PanelManager.Instance.type == PANEL.DEFAULT ||
                          PanelManager.Instance.type == PANEL.LOGIN_CHOICE)
                      {
                          Logout(false, PANEL.LOGIN_CHOICE);
                      }
                  }
              });
        }
    }

    /**
      Reset all data and restart from the intro, after an error dialog
      unless the session has expired.
    */
    public void DestroyAllObjectsAndReStart(bool isexpired = false)
    {
        // An expired session restarts at once; any other error first shows the err_request dialog
        // and restarts only when it is closed.
        if (isexpired)
        {
            RetryAtIntro();
        }
        else
        {
            PlatformDebugConsole.Print("Destroy");
            ForegroundManager.Instance.OpenPopupSpecial(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_request"), null, null, (t) =>
                                 {
                                     RetryAtIntro();
                                 });
        }
    }

    /// <summary>
    /// Wipes everything, including the app id and token, resets the connection and session flags,
    /// and drops scene event subscriptions through CleanupEvents before pinging. The ping result
    /// arrives through ConnectionCallback and OnConnection, and that is where the restart
    /// continues.
    /// </summary>
    private void RetryAtIntro()
    {
        ResetAllData(true);
        _isSessionExpired = false;
        _isOnline = false;
        _isReconnectionUnRegister = false;
        if (Constants.SINGLE_GAME_PLATFORM)
        {
            PlatformPanelManager.Instance.CleanupEvents();
        }
        else
        {
            SceneManager.Instance.CleanupEvents();
        }
        PlatformDebugConsole.Print("RetryAtIntro");
        CheckConnection();
    }

    /// <summary>
    /// Tells the shared data manager first, then clears local data, then opens the panel, switching
    /// to MAIN first when needed; because of this order the panel opens with the credentials
    /// already gone.
    /// </summary>
    private void Logout(bool resetAppToken = false, PANEL panel = PANEL.LOGIN_CHOICE)
    {
        PlatformSharedDataManager.Instance.LogOutCurrentUser();

        ResetAllData(resetAppToken);
        if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) ||
            (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN))
        {
            PanelManager.Instance.OpenPanel(panel);
        }
        else
        {
            if (Constants.SINGLE_GAME_PLATFORM)
            {
                PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, panel);
            }
            else
            {
                SceneManager.Instance.SwitchScene(SCENE.MAIN, panel);
            }
        }
    }
    /// <summary>
    /// The app id and token are cleared only when asked, so a normal logout keeps the app
    /// registration. User credentials are set to empty strings, which registered treats as missing,
    /// so every user-level request fails until the next login.
    /// </summary>
    public void ResetAllData(bool resetAppToken = false)
    {
        if (resetAppToken)
        {
            PlayerPrefs.SetString("BigTimeAppID", string.Empty);
            PlayerPrefs.SetString("BigTimeAppToken", string.Empty);
        }
        PlayerPrefs.SetString("BigTimeGuestID", string.Empty);
        PlayerPrefs.SetString("BigTimeUserID", string.Empty);
        PlayerPrefs.SetString("BigTimeUserAccessToken", string.Empty);
        PlayerPrefs.DeleteKey("BigTimeFacebookUser");
        PlayerPrefs.DeleteKey("BigTimeEmail");
        PlayerPrefs.DeleteKey("BigTimePassword");
        // Logs out of Facebook and empties the mirror fields, so ConnectToServer reloads them from
        // the now empty PlayerPrefs.
        FacebookManager.Instance.CallFBLogout();
        SetUserVariables(string.Empty, string.Empty);
        _guestId = string.Empty;
        //
        ForegroundManager.Instance.stripPanel.ResetValue();
        PlayerProfile.ResetParams();
        PlayerPrefs.SetString("BigTimePlayerPreferredCharacter", CHARACTER.Frendal.ToString());
        PlayerProfile.currentCharacter = CHARACTER.Frendal;
        Constants.IS_SEND_CACHE_DATA = false;
        Constants.IS_FIRST_PLAY = true;
        Constants.LAST_WORLD = false;
        _isOnline = false;
        _isSessionExpired = false;
        _isReconnectionUnRegister = false;
        // Removes the offline data stored under "bigtime-offline", the same key that the save
        // calls in this class use.
        OfflineCache.Instance.ClearData("bigtime-offline");
        if (Constants.SINGLE_GAME_PLATFORM)
        {
            PlatformPanelManager.Instance.ClearChallenge();
        }
        else
        {
            SceneManager.Instance.ClearChallenge();
        }
    }

    /// <summary>
    /// Shows the loader and pings with a three-second timeout, and ReConnectionCallback then
    /// decides whether a fresh login is needed. This method does not hide the loader; the
    /// reconnection branch of LoginGameSucceed does.
    /// </summary>
    public void Reconnect()
    {
        ForegroundManager.Instance.ShowLoader(true);
        TALNETRO.TimeManager.Instance.StartPing(ReConnectionCallback, 3f, "8.8.8.8");
    }

    /// <summary>
    /// The default timeout of one second is shorter than the three seconds used by CheckConnection
    /// and Reconnect. Passing null still updates _isOnline through ConnectionCallbackCustom.
    /// </summary>
    public void CheckConnectionWithCallback(Action callback = null, float timeout = 1f)
    {
        _customCallback = callback;
        TALNETRO.TimeManager.Instance.StartPing(ConnectionCallbackCustom, timeout, "8.8.8.8");
    }

    /// <summary>
    /// Wraps the callback so that it receives _isOnline, which ConnectionCallbackCustom sets just
    /// before running the wrapper.
    /// </summary>
    public void CheckConnectionWithCallbackAndReturn(Action<bool> callback, float timeout = 1f)
    {
        CheckConnectionWithCallback(() =>
        {
            if (callback != null)
            {
                callback(_isOnline);
            }
        }, timeout);
    }

    /// <summary>
    /// The result goes to ConnectionCallback, which stores it and raises OnConnection.
    /// </summary>
    public void CheckConnection()
    {
        TALNETRO.TimeManager.Instance.StartPing(ConnectionCallback, 3f, "8.8.8.8");
    }

    /// <summary>
    /// Stores the ping result, then reads registered, which reloads the stored credentials. Without
    /// a full set it registers the app again and then logs the user in: guest first, then Facebook,
    /// then email, according to the stored flags. The reconnection flag is set first, so
    /// LoginGameSucceed fetches user data afterwards. The login path runs whatever the ping result
    /// was. With full credentials it only raises OnConnection.
    /// </summary>
    public void ReConnectionCallback(bool isConnect)
    {
        _isOnline = isConnect;
        if (!registered)
        {
            PlatformDebugConsole.Print("ReConnectionCallback");
            _isReconnectionUnRegister = true;
            LoginManager.Instance.LoginApp(() =>
            {
                if (PlayerPrefs.GetInt("BigTimeGuestUser", 0) == 1)
                {
                    LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null, true);
                }
                else
                {
                    if (PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1)
                    {
                        LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, true);
                    }
                    else
                    {
                        LoginManager.Instance.LoginUser(LOGIN_TYPE.EMAIL, new EmailInfo(), true);
                    }
                }
            }, true);
        }
        else
        {
            PlatformDebugConsole.Print("ReConnectionCallback _isOnline = " + _isOnline);
            if (OnConnection != null)
            {
                OnConnection(_isOnline, REST.NONE);
            }
        }
    }

    private void ConnectionCallback(bool isConnect)
    {
        PlatformDebugConsole.Print("CheckConnection 3");
        _isOnline = isConnect;
        PlatformDebugConsole.Print("_isOnline = " + _isOnline);
        if (OnConnection != null)
        {
            OnConnection(_isOnline, REST.NONE);
        }
    }

    private void ConnectionCallbackCustom(bool isConnect)
    {
        _isOnline = isConnect;
        PlatformDebugConsole.Print("ConnectionCallbackCustom _isOnline = " + _isOnline);
        if (_customCallback != null)
        {
            _customCallback();
        }
    }

    #region Calls to server

    /// <summary>
    /// App registration needs no credentials; the device id goes in the URL, and success raises
    /// OnLoginAppFinished.
    /// </summary>
    public void RegisterApp()
    {
        ConnectToServer(REST.REGISTER_APP);
    }

    public void GetAssetBundle()
    {
        ConnectToServer(REST.GET_BUNDLE);
    }

    public void AssetBundleLoaded()
    {
        ConnectToServer(REST.BUNDLE_LOADED);
    }

    public void GetCharity()
    {
        ConnectToServer(REST.GET_CHARITY);
    }

    /// <summary>
    /// Both values are held until the UPDATE_CHARITY request is built; nothing is done with the
    /// reply.
    /// </summary>
    public void UpdateCharity(string name, string id)
    {
        _charityName = name;
        _charityID = id;
        ConnectToServer(REST.UPDATE_CHARITY);
    }

    /// <summary>
    /// With isCache the server is not contacted: the offline data is restored and
    /// OnLoginGameFinished is raised at once. Otherwise the request needs a current Facebook token
    /// with a user id plus the app credentials, or OnCallFailed runs straight away.
    /// </summary>
    public void LoginWithFacebook(bool isCache = false)
    {
        if (isCache)
        {
            OfflineCache.Instance.Restore();
            if (OnLoginGameFinished != null)
            {
                OnLoginGameFinished();
            }
        }
        else
        {
            ConnectToServer(REST.LOGIN_FB);
        }
    }

    public void SwitchUserToFacebook()
    {
        ConnectToServer(REST.SWITCH_TO_FB);
    }

    public void LogoutUser()
    {
        ConnectToServer(REST.LOGOUT);
    }

    /// <summary>
    /// Marks tutorials as shown locally before sending, so the local flags hold even if the request
    /// fails. LoginGameSucceed also calls this to tell the server about a tutorial this device has
    /// already shown.
    /// </summary>
    public void TutorialSaw()
    {
        PlayerPrefs.SetInt("BigTimeShowedTutorials", 1);
        PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", 1);
        Constants.IS_FIRST_TIME_TUTORIAL = false;
        ConnectToServer(REST.TUTORIAL_SAW);
    }

    /// <summary>
    /// The birthday is sent with the agreement request; the success and failure handlers both do
    /// nothing further.
    /// </summary>
    public void AgreeToTermsAndSubmitAge(string birthday)
    {
        _birthday = birthday;
        ConnectToServer(REST.AGREEMENT);
    }

    /// <summary>
    /// The password stays in memory; it is only written, encrypted, when LoginGameSucceed handles a
    /// non-guest, non-Facebook reply.
    /// </summary>
    public void RegisterWithEmail(string name, string lastName, string email, string password)
    {
        _name = name;
        _lastName = lastName;
        _email = email;
        _password = password;
        ConnectToServer(REST.REGISTER_EMAIL);
    }

    /// <summary>
    /// Stores the credentials even on the cached path, so a later SWITCH_TO_FB request or login
    /// success uses this email.
    /// </summary>
    public void LoginWithEmail(string email, string password, bool isCache = false)
    {
        _email = email;
        _password = password;
        if (isCache)
        {
            OfflineCache.Instance.Restore();
            if (OnLoginGameFinished != null)
            {
                OnLoginGameFinished();
            }
        }
        else
        {
            ConnectToServer(REST.LOGIN_EMAIL);
        }
    }

    public void LoginWithGuest(bool isCache = false)
    {
        if (isCache)
        {
            OfflineCache.Instance.Restore();
            if (OnLoginGameFinished != null)
            {
                OnLoginGameFinished();
            }
        }
        else
        {
            ConnectToServer(REST.LOGIN_GUEST);
        }
    }

    /// <summary>
    /// Unlike the other user fetches it does not return early when unregistered. ConnectToServer
    /// then reports a failure, and OnCallFailed falls back to cached pots and raises the fallback
    /// events. When registered, it first hands the stored credentials to the shared data manager.
    /// </summary>
    public void GetUserStart()
    {
        _eventType = 1;
        if (registered)
        {
            PlatformSharedDataManager.Instance.SetCurrentUser(PlayerPrefs.GetString("BigTimeAppID", string.Empty), PlayerPrefs.GetString("BigTimeAppToken", string.Empty), PlayerPrefs.GetString("BigTimeUserID", string.Empty), PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty));
        }
        ConnectToServer(REST.GET_USER_START);
    }

    /// <summary>
    /// Returns silently when unregistered, so no failure event is raised in that case.
    /// </summary>
    public void GetUserEnd()
    {
        if (!registered) return;
        ConnectToServer(REST.GET_USER_END);
    }

    public void GetUserPot()
    {
        if (!registered) return;
        ConnectToServer(REST.GET_USER_POT);
    }

    /// <summary>
    /// Returns silently when unregistered; otherwise it shares the stored credentials before
    /// fetching, as GetUserStart does.
    /// </summary>
    public void GetUserInfo()
    {
        if (!registered) return;
        PlatformSharedDataManager.Instance.SetCurrentUser(PlayerPrefs.GetString("BigTimeAppID", string.Empty), PlayerPrefs.GetString("BigTimeAppToken", string.Empty), PlayerPrefs.GetString("BigTimeUserID", string.Empty), PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty));
        ConnectToServer(REST.GET_USER_INFO);
    }

    public void GetActivePots()
    {
        ConnectToServer(REST.GET_ACTIVE_POT);
    }

    public void GetCurrentCountDown()
    {
        ConnectToServer(REST.GET_CURRENT_COUNTDOWN);
    }

    public void GetAverageTicketAmt()
    {
        ConnectToServer(REST.GET_AVERAGE_TICKET);
    }

    /// <summary>
    /// An empty gameId or a score of -1 keeps the values from the previous call, so a real score of
    /// -1 cannot be sent. For example, AddUserScoreLB("Game", 500) followed by AddUserScoreLB()
    /// sends game "Game" with score 500 twice.
    /// </summary>
    public void AddUserScoreLB(string gameId = "", long score = -1)
    {
        if (gameId != string.Empty)
        {
            _gameId = gameId;
        }
        if (score != -1)
        {
            _score = score;
        }
        ConnectToServer(REST.ADD_USER_SCORE_LB);
    }

    /// <summary>
    /// Sends a free-text issue report that needs only the app credentials; SetAllData uses it to
    /// report errors while building the event table.
    /// </summary>
    public void SecondaryBackup(string issue)
    {
        _issue = issue;
        ConnectToServer(REST.BACKUP);
    }

    /// <summary>
    /// Single-event credit. A slots value of 0 or less becomes an empty string, and
    /// _addCreditEvents is cleared so that only this event is sent. _refCode is left as it is, so a
    /// bonus code set by EnterReferralCode travels with this call.
    /// </summary>
    public void AddCredit(string gameId, string eventId, long num = 1, int slots = 0)
    {
        _gameId = gameId;
        _gameNameAddCredit = gameId;
        _eventId = eventId;
        _num = num;
        _slots = slots > 0 ? slots.ToString() : string.Empty;
        _addCreditEvents = string.Empty;
        ConnectToServer(REST.ADD_CREDIT);
    }

    /// <summary>
    /// Events are separated by '&amp;' and fields by '|'. With more than one event the reported
    /// name is "combo"; with one, the sixth field is the game name, so "a|b|c|d|e|WelveVan" reports
    /// "WelveVan". A single event with fewer than six fields throws IndexOutOfRangeException.
    /// _gameId, _eventId and _num keep their earlier values and are sent as well.
    /// </summary>
    public void AddCredit(string creditEvent)
    {
        _slots = string.Empty;
        _addCreditEvents = creditEvent;
        string[] events = creditEvent.Split('&');
        if (events.Length > 1)
        {
            _gameNameAddCredit = "combo";
        }
        else
        {
            string[] eventFields = events[0].Split('|');
            _gameNameAddCredit = eventFields[5];
        }
        ConnectToServer(REST.ADD_CREDIT);
    }

    /// <summary>
    /// Uses the same endpoint as AddCredit, but without slots or packed events. The code goes into
    /// _refCode, and a code ending in '!' makes OnCallSucceed add the invite tickets through
    /// UpdateRefTicket.
    /// </summary>
    public void AddAppBonusCredit(string gameId, string eventId, long num = 1, string code = "")
    {
        _gameId = gameId;
        _gameNameAddCredit = gameId;
        _eventId = eventId;
        _num = num;
        _slots = string.Empty;
        _addCreditEvents = string.Empty;
        _refCode = code;
        ConnectToServer(REST.ADD_APP_BONUS_CREDIT);
    }

    /// <summary>
    /// When online, the server activates the booster and SetBooster(true) applies the reply. When
    /// offline, the type is remembered in BigTimeOfflineBoosterCache and a booster with the offline
    /// duration and influence is built locally. _isOnline only reflects the last ping or request,
    /// so the branch follows that last result.
    /// </summary>
    public void AddAndActivateBooster(BoosterType boosterType)
    {
        if (_isOnline)
        {
            _boosterType = boosterType;
            ConnectToServer(REST.ADD_AND_ACTIVATE_BOOSTER);
        }
        else
        {
            PlayerPrefs.SetInt("BigTimeOfflineBoosterCache", (int)boosterType);
            GetBoosterOffline(boosterType);
        }
    }

    /// <summary>
    /// A page of -1 means no page. Only the app credentials are required, so _userId may be empty
    /// here.
    /// </summary>
    public void GetWinners(int number, int page = -1)
    {
        _winnerNum = number;
        _talnetroPage = page;
        ConnectToServer(REST.GET_WINNER);
    }

    public void GetActiveBoosterSimple()
    {
        ConnectToServer(REST.GET_ACTIVE_BOOSTER_SIMPLE);
    }

    public void SubmitPushInformation()
    {
        ConnectToServer(REST.SUBMIT_PUSH_INFO);
    }

    /// <summary>
    /// Pages of 0 or less are sent as an empty string. Besides the app credentials, the request
    /// needs a winner id and an access token.
    /// </summary>
    public void LikeWinner(string winnerId, string winnerUserId, int page = -1)
    {
        _winnerId = winnerId;
        _talnetroLikePage = page;
        _winnerUserId = winnerUserId;
        ConnectToServer(REST.LIKE_WINNER);
    }

    /// <summary>
    /// Needs only the app credentials; success opens the email login panel.
    /// </summary>
    public void ResetPasswordWithEmail(string email)
    {
        _resetEmail = email;
        ConnectToServer(REST.RESET_PASSWORD);
    }

    /// <summary>
    /// A code whose last character is '!' is a bonus code: "ABC!" has its last '!' at index 3 with
    /// length 4, so it counts, while "A!BC" does not. Bonus codes never reach ENTER_REF_CODE. The
    /// invite tickets are added locally, and an ADD_CREDIT user_bonus request carries the code,
    /// after which OnCallSucceed marks the referral as used. Other codes go to ENTER_REF_CODE,
    /// whose success adds tickets locally only when no Facebook id was given.
    /// </summary>
    public void EnterReferralCode(string code, string fbid = "")
    {
        _refFbId = fbid;
        _refCode = code;
        bool isBonus = false;
        if (_refCode != null && _refCode != string.Empty)
        {
            isBonus = _refCode.LastIndexOf('!') == _refCode.Length - 1;
        }

        if (isBonus)
        {
            // The ticket count is kept encrypted in PlayerProfile.DrawPoints. If the strip panel
            // reports the profile value as out of sync, the offline cache's value becomes the base
            // instead. INVITE_TICKET_AMOUNT is then added, and the result is encrypted, saved and
            // shown; a base of 120 with an amount of 50 gives 170.
            long currDrawPoints = TALNETRO.Encryption.DecryptLong("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", PlayerProfile.DrawPoints);
            long newDrawPoints;
            if (ForegroundManager.Instance.stripPanel.CheckTicketSync(currDrawPoints))
            {
                newDrawPoints = currDrawPoints;
            }
            else
            {
                newDrawPoints = TALNETRO.Encryption.DecryptLong("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", OfflineCache.Instance.Data.DrawPoints);
            }
            PlayerProfile.DrawPoints = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", newDrawPoints + Constants.INVITE_TICKET_AMOUNT);
            OfflineCache.Instance.Save("bigtime-offline");
            ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
            AddCredit("Bonus", "user_bonus", 1, 0);
        }
        else
        {
            ConnectToServer(REST.ENTER_REF_CODE);
        }
    }

    /// <summary>
    /// Success only sets Constants.NEED_PENDING_UPDATE; nothing else is read from the reply.
    /// </summary>
    public void AddPendingReferral(string nameAndLastNames)
    {
        _nameAndLastNames = nameAndLastNames;
        ConnectToServer(REST.ADD_PENDING_REF);
    }

    public void GetEarnedList()
    {
        ConnectToServer(REST.GET_EARNED_LISTS);
    }

    public void GetEarnedReferralList()
    {
        ConnectToServer(REST.GET_REF_EARNED_LISTS);
    }

    public void GetPendingReferralList()
    {
        ConnectToServer(REST.GET_REF_PENDING_LISTS);
    }

    public void GetDailyBonus()
    {
        ConnectToServer(REST.DAILY_BONUS);
    }

    public void GetSocialText()
    {
        ConnectToServer(REST.SOCIAL_TEXT);
    }

    /// <summary>
    /// The amount is sent as given, as text; the reply only drives OnBankDeposit with true or
    /// false.
    /// </summary>
    public void DepositBank(string amount)
    {
        _bankAmount = amount;
        ConnectToServer(REST.DEPOSIT_BANK);
    }

    public void WithDrawBank(string amount)
    {
        _bankAmount = amount;
        ConnectToServer(REST.WITHDRAW_BANK);
    }

    /// <summary>
    /// The whole CashBalance is claimed; ConnectToServer records it locally as withdrawn before the
    /// request is sent.
    /// </summary>
    public void CashClaim()
    {
        ConnectToServer(REST.CASH_CLAIM);
    }

    /// <summary>
    /// Takes the amount in encrypted form, and ConnectToServer decrypts it to a long. An empty
    /// value fails at once. The field is cleared after either reply.
    /// </summary>
    public void TransferCash(string cashEncrypt = "")
    {
        _transferAmount = cashEncrypt;
        ConnectToServer(REST.TRANSFER_CASH);
    }

    /// <summary>
    /// Builds one request per call. Missing credential fields are refilled from PlayerPrefs, but
    /// non-empty ones are kept, so in-memory values win unless a branch reads registered, which
    /// reloads all four. App-level branches need the app id and token; user-level branches need
    /// registered to be true.
    /// </summary>
    private void ConnectToServer(REST restType)
    {
        string url = string.Empty;
        bool isError = false;
        LanlaTix.NetworkRequest call = null;

        #region Check Session
        if (string.IsNullOrEmpty(_appId))
        {
            _appId = PlayerPrefs.GetString("BigTimeAppID", string.Empty);
        }
        if (string.IsNullOrEmpty(_appToken))
        {
            _appToken = PlayerPrefs.GetString("BigTimeAppToken", string.Empty);
        }
        if (string.IsNullOrEmpty(_userId))
        {
            _userId = PlayerPrefs.GetString("BigTimeUserID", string.Empty);
        }
        if (string.IsNullOrEmpty(_accessToken))
        {
            _accessToken = PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty);
        }
        #endregion
 
        // Each listed REST type either sets isError or builds a call. A type that is not listed
        // returns without any callback, so no success or failure event follows.
        switch (restType)
        {
            case REST.REGISTER_APP:
                url = restDomain + "/app/al_/" + GetUniqueIdentifier();
                call = new LanlaTix.RegisterApp(restType, url, false);
                break;
            case REST.GET_BUNDLE:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/version/getbv_/2.7.2";
                    call = new LanlaTix.GetAssetBundle(restType, url, true);
                }
                break;
            case REST.BUNDLE_LOADED:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/app/bundleused_";
                    call = new LanlaTix.AssetBundleLoaded(restType, url, true);
                }
                break;
            case REST.LOGIN_FB:
                if (Facebook.Unity.AccessToken.CurrentAccessToken == null ||
                    string.IsNullOrEmpty(Facebook.Unity.AccessToken.CurrentAccessToken.UserId) ||
                    string.IsNullOrEmpty(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString) ||
                    string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/user/loginfb_/" + Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
                    call = new LanlaTix.LoginFB(restType, url, _guestId, true);
                }
                break;
            case REST.REGISTER_EMAIL:
                if (string.IsNullOrEmpty(_email) || string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/user/add_/" + _email;
                    call = new LanlaTix.RegisterEmail(restType, url, _name, _lastName, _password, _guestId, true);
                }
                break;
            case REST.LOGIN_EMAIL:
                if (string.IsNullOrEmpty(_email) || string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/user/login_/" + _email;
                    call = new LanlaTix.LoginEmail(restType, url, _password, true);
                }
                break;
            case REST.LOGIN_GUEST:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/user/loginguest_";
                    call = new LanlaTix.LoginGuest(restType, url, true);
                }
                break;
            case REST.AGREEMENT:
                // From here on, !registered means one of the four stored credentials is empty;
                // reading it also refreshes the _userId and _accessToken used in the URL and the
                // body.
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/xtrupd_/" + _userId;
                    call = new LanlaTix.AgreementRest(restType, url, _accessToken, _birthday, true);
                }
                break;
            case REST.GET_USER_START:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/al_/" + _userId;
                    // _eventType, set to 1 by GetUserStart, is sent as text.
                    call = new LanlaTix.GetUserInfoStart(restType, url, _eventType.ToString(), _accessToken, true);
                }
                break;
            case REST.GET_USER_INFO:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/get_/" + _userId;
                    call = new LanlaTix.GetUserInfo(restType, url, _accessToken, true);
                }
                break;
            case REST.GET_USER_POT:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/up_/" + _userId;
                    call = new LanlaTix.GetUserInfoPot(restType, url, _accessToken, true);
                }
                break;
            case REST.GET_USER_END:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/ub_/" + _userId;
                    call = new LanlaTix.GetUserInfoEnd(restType, url, _accessToken, true);
                }
                break;
            case REST.GET_ACTIVE_POT:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/pot/get_";
                    call = new LanlaTix.GetActivePot(restType, url, true);
                }
                break;
            case REST.GET_AVERAGE_TICKET:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/draw/avg_/talnetro-games";
                    call = new LanlaTix.GetAvgTickets(restType, url, true);
                }
                break;
            case REST.GET_CURRENT_COUNTDOWN:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/pot/countdown_";
                    call = new LanlaTix.GetCountdown(restType, url, true);
                }
                break;
            case REST.GET_ACTIVE_BOOSTER_SIMPLE:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/userbooster/getsumm_/" + _userId;
                    call = new LanlaTix.GetBoosterSumm(restType, url, _accessToken, true);
                }
                break;
            case REST.ADD_AND_ACTIVATE_BOOSTER:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/userbooster/addact_/" + _userId;
                    // The booster type is sent as its enum name.
                    call = new LanlaTix.AddAndActivateBooster(restType, url, _boosterType.ToString(), _userId, _accessToken, true);
                }
                break;
            case REST.TUTORIAL_SAW:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/settutorial_/" + _userId;
                    call = new LanlaTix.TutorialSaw(restType, url, _accessToken, true);
                }
                break;
            case REST.GET_CHARITY:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/charity/get_";
                    call = new LanlaTix.GetActiveCharity(restType, url, true);
                }
                break;
            case REST.UPDATE_CHARITY:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/updchar_/" + _userId;
                    call = new LanlaTix.UpdateUserCharity(restType, url, _charityName, _accessToken, _charityID, true);
                }
                break;
            case REST.ENTER_REF_CODE:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/setrefused_/" + _userId;
                    call = new LanlaTix.EnterReferralCode(restType, url, _refCode, _accessToken, _refFbId, true);
                }
                break;
            case REST.ADD_PENDING_REF:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/addpendref_/" + _userId;
                    call = new LanlaTix.AddPendingRef(restType, url, _accessToken, _nameAndLastNames, true);
                }
                break;
            case REST.GET_REF_EARNED_LISTS:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/lstearnedref_/" + _userId;
                    call = new LanlaTix.GetRefEarnedLists(restType, url, _accessToken, true);
                }
                break;
            case REST.GET_EARNED_LISTS:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/lstearned/" + _userId;
                    call = new LanlaTix.GetEarnedLists(restType, url, _accessToken, true);
                }
                break;
            case REST.GET_REF_PENDING_LISTS:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/lstpendref_/" + _userId;
                    call = new LanlaTix.GetRefPendingLists(restType, url, _accessToken, true);
                }
                break;
            case REST.DAILY_BONUS:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/deals/getDailyDealInfo_/" + _userId;
                    call = new LanlaTix.GetDailyBonus(restType, url, _accessToken, true);
                }
                break;
            case REST.GET_WINNER:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/winner/get_/";
                    // The winner count and page come from GetWinners; _userId is whatever the
                    // stored or in-memory value is, possibly empty.
                    call = new LanlaTix.GetWinners(restType, url, _winnerNum, _talnetroPage, _userId, true);
                }
                break;
            case REST.LIKE_WINNER:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken) || string.IsNullOrEmpty(_winnerId) || string.IsNullOrEmpty(_accessToken)) isError = true;
                else
                {
                    url = restDomain + "/winner/like_/" + _winnerId;
                    // A positive page is sent as its decimal text, and anything else as an empty
                    // string.
                    if (_talnetroLikePage > 0)
                    {
                        call = new LanlaTix.LikeWinner(restType, url, _accessToken, _winnerUserId, _talnetroLikePage.ToString(), true);
                    }
                    else
                    {
                        call = new LanlaTix.LikeWinner(restType, url, _accessToken, _winnerUserId, string.Empty, true);
                    }
                }
                break;
            case REST.ADD_USER_SCORE_LB:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/addscorelb_/" + _userId;
                    // The score and game id come from fields that AddUserScoreLB may have left
                    // unchanged from an earlier call.
                    call = new LanlaTix.AddUserScoreLB(restType, url, _accessToken, _score.ToString(), MD5_SALT, _userId, _gameId, true);
                }
                break;
            case REST.ADD_CREDIT:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/credit/add_/" + _userId;
                    // Both credit overloads use this branch. The packed-event overload leaves
                    // _eventId, _num and _gameId at their earlier values, and they are sent along
                    // with the events.
                    call = new LanlaTix.AddCredit(restType, url, _accessToken, _addCreditEvents, _eventId, MD5_SALT, _userId, _num.ToString(), _gameId, _refCode, _slots, true);
                }
                break;
            case REST.ADD_APP_BONUS_CREDIT:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/credit/add_/" + _userId;
                    call = new LanlaTix.AddAppBonusCredit(restType, url, _accessToken, _eventId, MD5_SALT, _userId, _num.ToString(), _gameId, _refCode, true);
                }
                break;
            case REST.SUBMIT_PUSH_INFO:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/pushn/adduser_/" + _userId;
                    call = new LanlaTix.SubmitPushNotification(restType, url, _accessToken, true);
                }
                break;
            case REST.RESET_PASSWORD:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/user/passchg_";
                    call = new LanlaTix.ResetPassword(restType, url, _resetEmail, true);
                }
                break;
            case REST.SWITCH_TO_FB:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/switchfb_/" + _userId;
                    // Falls back to the stored email when the in-memory one is empty, for example
                    // when no email login has happened since the app started.
                    if (_email == null || _email == string.Empty)
                    {
                        _email = PlayerPrefs.GetString("BigTimeEmail", string.Empty);
                    }
                    call = new LanlaTix.SwitchToFacebook(restType, url, _email, _accessToken, true);
                }
                break;
            case REST.LOGOUT:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/logout_/" + _userId;
                    call = new LanlaTix.Logout(restType, url, _accessToken, true);
                }
                break;
            case REST.SOCIAL_TEXT:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/dt/getsm";
                    call = new LanlaTix.SocialText(restType, url, _userId, true);
                }
                break;
            case REST.DEPOSIT_BANK:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/bdeposit/" + _userId;
                    call = new LanlaTix.BankDeposit(restType, url, _bankAmount, MD5_SALT, _userId, _accessToken, true);
                }
                break;
            case REST.WITHDRAW_BANK:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/bwithdraw/" + _userId;
                    call = new LanlaTix.BankWithDraw(restType, url, _bankAmount, MD5_SALT, _userId, _accessToken, true);
                }
                break;
            case REST.BACKUP:
                if (string.IsNullOrEmpty(_appId) || string.IsNullOrEmpty(_appToken)) isError = true;
                else
                {
                    url = restDomain + "/trace/manual_";
                    call = new LanlaTix.RestBackup(restType, url, _issue, true);
                }
                break;
            case REST.CASH_CLAIM:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/tran/pclaim/" + _userId;
                    // The local cash data is marked as withdrawn before the request goes out, so
                    // it stays marked even if the claim then fails.
                    float ticket = Constants.CASH_DATA.CashBalance;
                    Constants.CASH_DATA.SetCashWithDraw(ticket);
                    call = new LanlaTix.CashClaim(restType, url, _accessToken, Constants.CASH_DATA.CashEmail, MD5_SALT, _userId, ticket.ToString(), true);
                }
                break;
            case REST.TRANSFER_CASH:
                if (!registered || string.IsNullOrEmpty(_transferAmount)) isError = true;
                else
                {
                    url = restDomain + "/tran/pconv/" + _userId;
                    // The encrypted amount from TransferCash is turned back into a long and sent
                    // as decimal text.
                    long cash = TALNETRO.Encryption.DecryptLong("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", _transferAmount);
                    call = new LanlaTix.TransferTicket(restType, url, _accessToken, MD5_SALT, _userId, cash.ToString(), true);
                }
                break;
            // Sends the same request as ADD_USER_SCORE_LB under the TEST type; both reply handlers
            // fall to their default case for it and do nothing.
            case REST.TEST:
                if (!registered) isError = true;
                else
                {
                    url = restDomain + "/user/addscorelb_/" + _userId;
                    call = new LanlaTix.AddUserScoreLB(restType, url, _accessToken, _score.ToString(), MD5_SALT, _userId, _gameId, true);
                }
                break;
            default:
                return;
        }
        // A built call is started and then checked with CheckNullAndEmpty. Only a call that
        // passes, with no earlier error, gets the two callbacks and has its WaitForRequest
        // coroutine handed to TimeManager. A rejected call, like missing credentials, goes to
        // OnCallFailed synchronously, so failure events can fire before this method returns.
        if (call != null)
        {
            call.Start();
            if (!call.CheckNullAndEmpty() && !isError)
            {
                call.OnCallSucceed = OnCallSucceed;
                call.OnCallFailed = OnCallFailed;
                TALNETRO.TimeManager.Instance.AddTimer(call.WaitForRequest());
            }
            else
            {
                call = null;
                isError = true;
            }
        }
        if (isError)
        {
            OnCallFailed(restType, false);
        }
    }

    /// <summary>
    /// Marks the device and the profile as having used a referral and adds INVITE_TICKET_AMOUNT to
    /// the decrypted ticket count, taken from the profile or from the offline cache when out of
    /// sync. It then saves, refreshes the strip, and updates the account panel's buttons if that
    /// panel is open.
    /// </summary>
    private void UpdateRefTicket()
    {
        Constants.IS_REF_DEVICE_USED = true;
        PlayerProfile.refUsed = true;
        long currDrawPoints = TALNETRO.Encryption.DecryptLong("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", PlayerProfile.DrawPoints);
        long newDrawPoints;
        if (ForegroundManager.Instance.stripPanel.CheckTicketSync(currDrawPoints))
        {
            newDrawPoints = currDrawPoints;
        }
        else
        {
            newDrawPoints = TALNETRO.Encryption.DecryptLong("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", OfflineCache.Instance.Data.DrawPoints);
        }
        PlayerProfile.DrawPoints = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", newDrawPoints + Constants.INVITE_TICKET_AMOUNT);
        OfflineCache.Instance.Save("bigtime-offline");
        ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
        if (PanelManager.Instance.type == PANEL.ACCOUNT)
        {
            ((Account)PanelManager.Instance.currentPanel).UpdateButtons();
        }
    }

    /// <summary>
    /// Records whether a ref code rode on this request, and whether it was a bonus code, before
    /// clearing _refCode and _slots. Both are cleared even when an expired session makes the method
    /// return early. Any reply that is accepted marks the connection online again.
    /// </summary>
    private void OnCallSucceed(REST type, string data)
    {
        bool isRef = false, isBonus = false;
        if (_refCode != string.Empty)
        {
            isRef = true;
            isBonus = _refCode.LastIndexOf('!') == _refCode.Length - 1;
        }
        // Cleared here so that the next request does not resend this call's code or slot count.
        _refCode = string.Empty;
        _slots = string.Empty;
        //
        if (_isSessionExpired) return;
        _isOnline = true; // Connection back
        //
        PlatformDebugConsole.Print("type = " + type.ToString());
        switch (type)
        {
            case REST.REGISTER_APP:
                if (OnLoginAppFinished != null)
                {
                    OnLoginAppFinished();
                }
                break;
            case REST.GET_BUNDLE:
                if (OnGetBundleVersion != null)
                {
                    OnGetBundleVersion(data);
                }
                break;
            case REST.BUNDLE_LOADED:
                break;
            case REST.LOGIN_FB:
                LoginGameSucceed(data, true);
                break;
            case REST.REGISTER_EMAIL:
            case REST.LOGIN_EMAIL:
            case REST.LOGIN_GUEST:
                LoginGameSucceed(data, false);
                break;
            case REST.AGREEMENT:
                break;
            // User start, pot and end replies are multi-section dictionaries handled by
            // CheckUserInfo; only the start reply hides the loader.
            case REST.GET_USER_START:
                CheckUserInfo(data);
                ForegroundManager.Instance.HideLoader();
                break;
            case REST.GET_USER_INFO:
                SetAllData("user", data);
                break;
            case REST.GET_USER_POT:
                CheckUserInfo(data);
                break;
            case REST.GET_USER_END:
                CheckUserInfo(data);
                break;
            // Active pots also trigger the countdown request through AddPot with true.
            // OnUpdatePot(true) fires even when AddPot rejected a pot date.
            case REST.GET_ACTIVE_POT:
                LanlaTix.PotData[] pots = JsonConvert.DeserializeObject<LanlaTix.PotData[]>(data);
                AddPot(pots, true);
                if (OnUpdatePot != null)
                {
                    OnUpdatePot(true);
                }
                break;
            case REST.GET_AVERAGE_TICKET:
                break;
            case REST.GET_CURRENT_COUNTDOWN:
                SetAllData("countdown", data);
                break;
            case REST.GET_ACTIVE_BOOSTER_SIMPLE:
                // This reply has the same shape as the "summ" section that SetAllData also passes
                // to SetBooster.
                SetBooster(false, data);
                break;
            case REST.ADD_AND_ACTIVATE_BOOSTER:
                SetBooster(true, data);
                break;
            case REST.TUTORIAL_SAW:
                break;
            case REST.GET_CHARITY:
                SetAllData("charities", data);
                break;
            case REST.UPDATE_CHARITY:
                break;
            // A plain referral code adds tickets locally only when no Facebook id was given; with
            // one, the UI is told through OnEnterRefCode instead.
            case REST.ENTER_REF_CODE:
                if (isRef)
                {
                    if(string.IsNullOrEmpty(_refFbId))
                    {
                        UpdateRefTicket();
                    }
                    else
                    {
                        if (OnEnterRefCode != null)
                        {
                            OnEnterRefCode(true);
                        }
                    }
                }
                break;
            case REST.ADD_PENDING_REF:
                // Only flags that the pending referral list must be refreshed; the reply data is
                // not used.
                Constants.NEED_PENDING_UPDATE = true;
                break;
            case REST.GET_REF_EARNED_LISTS:
                if (OnEarnedListSucceed != null)
                {
                    OnEarnedListSucceed(data);
                }
                break;
            case REST.GET_EARNED_LISTS:
                if (OnEarnedListSucceed != null)
                {
                    OnEarnedListSucceed(data);
                }
                break;
            case REST.GET_REF_PENDING_LISTS:
                if (OnPendingListSucceed != null)
                {
                    OnPendingListSucceed(data);
                }
                break;
            case REST.DAILY_BONUS:
                if (OnDaily != null)
                {
                    OnDaily(data);
                }
                break;
            case REST.GET_WINNER:
                SetWinnerLists(data);
                break;
            case REST.LIKE_WINNER:
                break;
            case REST.ADD_USER_SCORE_LB:
                if (OnLeaderSucceed != null)
                {
                    OnLeaderSucceed(data);
                }
                break;
            // A bonus referral code sent by EnterReferralCode lands here. Tickets were already
            // added locally there, so only the used flags and the account buttons are updated.
            case REST.ADD_CREDIT:
                if (isRef && isBonus)
                {
                    Constants.IS_REF_DEVICE_USED = true;
                    PlayerProfile.refUsed = true;
                    if (PanelManager.Instance.type == PANEL.ACCOUNT)
                    {
                        ((Account)PanelManager.Instance.currentPanel).UpdateButtons();
                    }
                }
                if (OnAddedCreditSucceed != null)
                {
                    OnAddedCreditSucceed(_gameNameAddCredit);
                }
                break;
            // For app bonus credit with a bonus code, the tickets are added here through
            // UpdateRefTicket, once the server has accepted.
            case REST.ADD_APP_BONUS_CREDIT:
                if(isRef && isBonus)
                {
                    UpdateRefTicket();
                }
                if (OnAddedAppBonusCreditSucceed != null)
                {
                    OnAddedAppBonusCreditSucceed(_gameNameAddCredit);
                }
                break;
            case REST.SUBMIT_PUSH_INFO:
                break;
            case REST.RESET_PASSWORD:
                // A successful password reset sends the user to the email login panel.
                ReturnToEmail();
                break;
            case REST.SWITCH_TO_FB:
                SetSwitchToFacebook(data);
                break;
            case REST.LOGOUT:
                break;
            case REST.SOCIAL_TEXT:
                break;
            case REST.DEPOSIT_BANK:
                if (OnBankDeposit != null)
                {
                    OnBankDeposit(true);
                }
                break;
            case REST.WITHDRAW_BANK:
                if (OnBankWithdraw != null)
                {
                    OnBankWithdraw(true);
                }
                break;
            case REST.BACKUP:
                break;
            case REST.CASH_CLAIM:
                if (OnCashClaim != null)
                {
                    OnCashClaim(true);
                }
                break;
            // The encrypted amount is cleared on success as well as on failure, so a stale amount
            // is never reused.
            case REST.TRANSFER_CASH:
                _transferAmount = string.Empty;
                if (OnTransferTicket != null)
                {
                    OnTransferTicket(true);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs for network failures and for requests rejected before sending. In every case it clears
    /// the ref and slot state and marks the connection offline, then gives each REST type its
    /// fallback.
    /// </summary>
    private void OnCallFailed(REST type, bool updateConnection)
    {
        _refCode = string.Empty;
        _slots = string.Empty;
        //
        _isOnline = false; // Disconnection
        //
        switch (type)
        {
            case REST.REGISTER_APP:
                // Caches are cleared and the login choice is shown only when no user id is stored
                // at all; with a stored user, a failed app registration does nothing more.
                if (this.userId == string.Empty)
                {
                    if (Constants.SINGLE_GAME_PLATFORM)
                    {
                        PlatformPanelManager.Instance.ClearAllCache();
                    }
                    else
                    {
                        SceneManager.Instance.ClearAllCache();
                    }
                    ReturnToLoginChoice();
                }
                break;
            case REST.GET_BUNDLE:
                if (OnGetBundleVersion != null)
                {
                    // Reports a fixed fallback value instead of the server's answer, so
                    // subscribers still receive a string.
                    OnGetBundleVersion(13.ToString());
                }
                break;
            case REST.BUNDLE_LOADED:
                break;
            // Email registration and Facebook login failures only navigate while in MAIN: guests
            // go back to the register choice, everyone else to the login choice, after the caches
            // are cleared.
            case REST.REGISTER_EMAIL:
            case REST.LOGIN_FB:
                PlatformDebugConsole.Print("**** Login Failed **");
                if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) ||
                    (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN))
                {
                    if (Constants.SINGLE_GAME_PLATFORM)
                    {
                        PlatformPanelManager.Instance.ClearAllCache();
                    }
                    else
                    {
                        SceneManager.Instance.ClearAllCache();
                    }
                    if (PlayerPrefs.GetInt("BigTimeGuestUser", 0) == 1)
                    {
                        ReturnToRegisterChoice();
                    }
                    else
                    {
                        ReturnToLoginChoice();
                    }
                }
                break;
            // An email login failure clears the caches and returns to the email panel, but only in
            // the MAIN scene.
            case REST.LOGIN_EMAIL:
                if (Constants.SINGLE_GAME_PLATFORM)
                {
                    if (PlatformPanelManager.Instance.currentScene == SCENE.MAIN)
                    {
                        PlatformPanelManager.Instance.ClearAllCache();
                        ReturnToEmail();
                    }
                }
                else
                {
                    if (SceneManager.Instance.currentScene == SCENE.MAIN)
                    {
                        SceneManager.Instance.ClearAllCache();
                        ReturnToEmail();
                    }
                }
                break;
            // A guest login failure clears the caches and returns to the login choice from any
            // scene.
            case REST.LOGIN_GUEST:
                if (Constants.SINGLE_GAME_PLATFORM)
                {
                    PlatformPanelManager.Instance.ClearAllCache();
                }
                else
                {
                    SceneManager.Instance.ClearAllCache();
                }
                ReturnToLoginChoice();
                break;
            case REST.AGREEMENT:
                break;
            // Without the user start reply, pots come from the offline cache when it holds them.
            // Draws are still allowed, and the charity, countdown and user-info fallbacks are
            // raised so that anything waiting on them can continue.
            case REST.GET_USER_START:
                if (OfflineCache.Instance.Data != null && OfflineCache.Instance.Data.PotManager != null && OfflineCache.Instance.Data.PotManager.AllPots != null)
                {
                    Pots.Instance.AllPots = OfflineCache.Instance.Data.PotManager.AllPots;
                    Pots.Instance.AvgTicket = OfflineCache.Instance.Data.PotManager.AvgTicket;
                }
                Pots.Instance.AllowDraws = true;
                Constants.IS_POT_LOADED = true;
                if (OnCharityDone != null)
                {
                    OnCharityDone();
                }
                if (OnCountDownFailed != null)
                {
                    OnCountDownFailed();
                }
                if (OnUserInfoFailed != null)
                {
                    OnUserInfoFailed();
                }
                break;
            case REST.GET_USER_INFO:
                if (OnUserInfoFailed != null)
                {
                    OnUserInfoFailed();
                }
                break;
            case REST.GET_USER_POT:
                // A failed pot fetch raises both the countdown and the user-info failure, as the
                // start fetch does, but leaves the pots untouched.
                if (OnCountDownFailed != null)
                {
                    OnCountDownFailed();
                }
                if (OnUserInfoFailed != null)
                {
                    OnUserInfoFailed();
                }
                break;
            case REST.GET_USER_END:
                if (OnUserInfoFailed != null)
                {
                    OnUserInfoFailed();
                }
                break;
            case REST.GET_ACTIVE_POT:
                if(OnUpdatePot != null)
                {
                    OnUpdatePot(false);
                }                
                break;
            case REST.GET_AVERAGE_TICKET:
                break;
            case REST.GET_CURRENT_COUNTDOWN:
                if (OnCountDownFailed != null)
                {
                    OnCountDownFailed();
                }
                break;
            case REST.GET_ACTIVE_BOOSTER_SIMPLE:
                break;
            case REST.ADD_AND_ACTIVATE_BOOSTER:
                break;
            case REST.TUTORIAL_SAW:
                break;
            case REST.GET_CHARITY:
                if (OnCharityDone != null)
                {
                    OnCharityDone();
                }
                break;
            case REST.UPDATE_CHARITY:
                break;
            // Failure is only reported when a Facebook id was given; a plain referral code fails
            // without any event.
            case REST.ENTER_REF_CODE:
                if(!string.IsNullOrEmpty(_refFbId) && OnEnterRefCode != null)
                {
                    OnEnterRefCode(false);
                }
                break;
            case REST.ADD_PENDING_REF:
                break;
            case REST.GET_REF_EARNED_LISTS:
                if (OnEarnedListFailed != null)
                {
                    OnEarnedListFailed();
                }
                break;
            case REST.GET_EARNED_LISTS:
                if (OnEarnedListFailed != null)
                {
                    OnEarnedListFailed();
                }
                break;
            case REST.GET_REF_PENDING_LISTS:
                if (OnPendingListFailed != null)
                {
                    OnPendingListFailed();
                }
                break;
            case REST.DAILY_BONUS:
                if (OnDaily != null)
                {
                    // A daily bonus failure is signalled as an empty string on the same event that
                    // carries success data.
                    OnDaily(string.Empty);
                }
                break;
            case REST.GET_WINNER:
                if (OnWinnersFailed != null)
                {
                    OnWinnersFailed();
                }
                break;
            case REST.LIKE_WINNER:
                break;
            case REST.ADD_USER_SCORE_LB:
                if (OnLeaderFailed != null)
                {
                    OnLeaderFailed();
                }
                break;
            case REST.ADD_CREDIT:
                if (OnAddedCreditFailed != null)
                {
                    OnAddedCreditFailed();
                }
                break;
            case REST.ADD_APP_BONUS_CREDIT:
                if (OnAddedAppBonusCreditFailed != null)
                {
                    OnAddedAppBonusCreditFailed();
                }
                break;
            case REST.SUBMIT_PUSH_INFO:
                break;
            case REST.RESET_PASSWORD:
                break;
            case REST.SWITCH_TO_FB:
                if (OnSwitchFb != null)
                {
                    OnSwitchFb(false);
                }
                break;
            case REST.LOGOUT:
                break;
            case REST.SOCIAL_TEXT:
                break;
            case REST.DEPOSIT_BANK:
                if (OnBankDeposit != null)
                {
                    OnBankDeposit(false);
                }
                break;
            case REST.WITHDRAW_BANK:
                if (OnBankWithdraw != null)
                {
                    OnBankWithdraw(false);
                }
                break;
            case REST.BACKUP:
                break;
            case REST.CASH_CLAIM:
                if (OnCashClaim != null)
                {
                    OnCashClaim(false);
                }
                break;
            case REST.TRANSFER_CASH:
                // Cleared on failure as well, so a retry needs a new amount from TransferCash.
                _transferAmount = string.Empty;
                if (OnTransferTicket != null)
                {
                    OnTransferTicket(false);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Stores the login reply: the terms flag from policyAccepted, the user id and token in both
    /// PlayerPrefs and the mirror fields, and the guest id or an empty one. The login-type flags
    /// are then rewritten. Facebook and guest logins delete any stored email and password; any
    /// other login stores the email and the encrypted password, turns REGISTER_EMAIL into EMAIL,
    /// and sets both Facebook and guest flags to 0.
    /// </summary>
    private void LoginGameSucceed(string dataSection, bool isFB)
    {
        LanlaTix.User user = JsonConvert.DeserializeObject<LanlaTix.User>(dataSection);
        //get agreement type, set appropriate value, if acceptpolicy is true then set playerprefs
        if(user.policyAccepted == 1)
        {
            PlayerPrefs.SetInt("BigTimePlayerHasAgreedToTerms", 1);
        }
        else
        {
            PlayerPrefs.SetInt("BigTimePlayerHasAgreedToTerms", 0);
        }
        PlayerPrefs.SetString("BigTimeUserID", user.userId);
        PlayerPrefs.SetString("BigTimeUserAccessToken", user.token);
        if (user.guestId != null)
        {
            _guestId = user.guestId;
            PlayerPrefs.SetString("BigTimeGuestID", user.guestId);
        }
        else
        {
            _guestId = string.Empty;
            PlayerPrefs.SetString("BigTimeGuestID", string.Empty);
        }
        //
        _userId = user.userId;
        _accessToken = user.token;
        if (isFB)
        {
            PlayerPrefs.DeleteKey("BigTimeEmail");
            PlayerPrefs.DeleteKey("BigTimePassword");
            PlayerPrefs.SetInt("BigTimeFacebookUser", 1);
            PlayerPrefs.SetInt("BigTimeGuestUser", 0);
        }
        else
        {
            if (LoginManager.Instance.loginType == LOGIN_TYPE.GUEST)
            {
                PlayerPrefs.DeleteKey("BigTimeEmail");
                PlayerPrefs.DeleteKey("BigTimePassword");
                PlayerPrefs.SetInt("BigTimeFacebookUser", 0);
                PlayerPrefs.SetInt("BigTimeGuestUser", 1);
            }
            else
            {
                if (LoginManager.Instance.loginType == LOGIN_TYPE.REGISTER_EMAIL)
                {
                    LoginManager.Instance.loginType = LOGIN_TYPE.EMAIL;
                }
                PlayerPrefs.SetString("BigTimeEmail", _email);
                PlayerPrefs.SetString("BigTimePassword", TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", _password));
                PlayerPrefs.SetInt("BigTimeFacebookUser", 0);
                PlayerPrefs.SetInt("BigTimeGuestUser", 0);
            }
        }
        _isSessionExpired = false;
        // Tutorial state is merged. If this device showed the tutorial but the server has not
        // recorded it, TutorialSaw reports it; if either side has it, the local flags are set.
        // When neither has it, the flags are left alone.
        if (PlayerPrefs.GetInt("BigTimeShowedTutorials", 0) == 1 && user.tutorialviewed == 0)
        {
            TutorialSaw();
        }
        else if (PlayerPrefs.GetInt("BigTimeShowedTutorials", 0) == 1 || user.tutorialviewed == 1)
        {
            PlayerPrefs.SetInt("BigTimeShowedTutorials", 1);
            PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", 1);
            Constants.IS_FIRST_TIME_TUTORIAL = false;
        }

        // A login started by ReConnectionCallback continues with GetUserStart on first play or
        // GetUserInfo otherwise, then hides the loader; any other login raises OnLoginGameFinished
        // instead.
        if (_isReconnectionUnRegister)
        {
            _isReconnectionUnRegister = false;
            if (Constants.IS_FIRST_PLAY)
            {
                GetUserStart();
            }
            else
            {
                GetUserInfo();
            }
            ForegroundManager.Instance.HideLoader();
        }
        else if (OnLoginGameFinished != null)
        {
            OnLoginGameFinished();
        }
    }

    /// <summary>
    /// Replaces the credentials with those of the switched account, in memory and in PlayerPrefs,
    /// and flips the stored flags to Facebook, deleting the email data before telling the UI.
    /// </summary>
    private void SetSwitchToFacebook(string responseData)
    {
        LanlaTix.User user = JsonConvert.DeserializeObject<LanlaTix.User>(responseData);
        _userId = user.userId.ToString();
        _accessToken = user.token;
        PlayerPrefs.DeleteKey("BigTimeEmail");
        PlayerPrefs.DeleteKey("BigTimePassword");
        PlayerPrefs.SetString("BigTimeUserID", _userId);
        PlayerPrefs.SetString("BigTimeUserAccessToken", _accessToken);
        PlayerPrefs.SetInt("BigTimeFacebookUser", 1);
        PlayerPrefs.SetInt("BigTimeGuestUser", 0);
        if (OnSwitchFb != null)
        {
            OnSwitchFb(true);
        }
    }

    /// <summary>
    /// Maps each server record to a Winner. Draw times use the invariant "yyyy-MM-dd HH:mm:ss"
    /// format, and one that fails to parse becomes default(DateTime). Images come from
    /// WINNERS_DOMAIN plus the record's path, except that the Facebook image is a Graph picture URL
    /// when the record has a non-empty Facebook id. The flag URL is empty when no country is given.
    /// </summary>
    private void SetWinnerLists(string responseData)
    {
        System.Collections.Generic.List<LanlaTix.WinnerData> winners = JsonConvert.DeserializeObject<System.Collections.Generic.List<LanlaTix.WinnerData>>(responseData);
        System.Collections.Generic.List<Winner> winnerList = new System.Collections.Generic.List<Winner>();
        foreach (LanlaTix.WinnerData data in winners)
        {
            Winner temp = new Winner();
            temp.WinnerId = data.winnerId;
            temp.WinnerUserId = data.winnerUserId;
            temp.WinnerType = data.winnerType;
            temp.NumLikes = data.likes;
            temp.Level = data.levelName;
            temp.Tickets = data.winnerTotalCreditAtDraw;
            temp.Prize = data.drawActualAmount;
            temp.Blurb = data.blurb;
            if (!System.DateTime.TryParseExact(data.created, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out temp.DrawTime))
            {
                temp.DrawTime = new System.DateTime();
            }
            if (data.fbId == string.Empty)
            {
                temp.FBImageLocation = WINNERS_DOMAIN + data.winnerImage;
            }
            else
            {
                temp.FBImageLocation = "https://graph.facebook.com/" + data.fbId + "/picture?type=large";
            }
            temp.ImageLocation = WINNERS_DOMAIN + data.winnerImage;
            temp.FirstName = data.winnerName;
            temp.LastName = data.winnerLastName;
            temp.FlagLocation = string.IsNullOrEmpty(data.country) ? string.Empty : "https://www.gameserver.example/wgw/resources/img/flags/" + data.country + ".png";
            winnerList.Add(temp);
        }
        winners.Clear();
        winners = null;
        if (OnWinnersReceived != null)
        {
            OnWinnersReceived(winnerList);
        }
    }

    /// <summary>
    /// The reply is a JSON object whose keys name data sections. A key containing "-3" has it
    /// removed, so "events-3" becomes "events". For "pot" this shows the no-pot dialog, and pots
    /// are marked loaded only when it closes, without parsing. Every other key is passed with its
    /// value's JSON text to SetAllData. Processing stops as soon as the session is flagged expired.
    /// </summary>
    private void CheckUserInfo(string data)
    {
        System.Collections.Generic.Dictionary<string, object> result = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(data);
        foreach (System.Collections.Generic.KeyValuePair<string, object> pair in result)
        {
            if (_isSessionExpired) return;
            if (pair.Key.IndexOf("-3") > -1)
            {
                string name = pair.Key.Replace("-3", string.Empty);
                if (name == "pot")
                {
                    ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_no_pot"), null, null, (msg) =>
                     {
                         Constants.IS_POT_LOADED = true;
                     });
                }
                else
                {
                    SetAllData(name, pair.Value.ToString());
                }
            }
            else
            {
                SetAllData(pair.Key, pair.Value.ToString());
            }
        }
    }

    /// <summary>
    /// Dispatches by section name; a name that matches no case is ignored.
    /// </summary>
    private void SetAllData(string key, string data)
    {
        PlatformDebugConsole.Print("**** SetAllData data = " + data);
        PlatformDebugConsole.Print("**** SetAllData key = " + key);
        switch (key)
        {
            // Splits the ad settings by typeName into banner, interstitial and video lists; any
            // other type name is dropped. The result replaces Constants.AD_LISTS.
            case "adsdist":
                System.Collections.Generic.List<LanlaTix.AdChecking> banners = new System.Collections.Generic.List<LanlaTix.AdChecking>();
                System.Collections.Generic.List<LanlaTix.AdChecking> interstitials = new System.Collections.Generic.List<LanlaTix.AdChecking>();
                System.Collections.Generic.List<LanlaTix.AdChecking> videos = new System.Collections.Generic.List<LanlaTix.AdChecking>();
                //
                LanlaTix.AdChecking[] adSetting = JsonConvert.DeserializeObject<LanlaTix.AdChecking[]>(data);
                for (int i = 0; i < adSetting.Length; i++)
                {
                    if (adSetting[i].typeName == "Banner")
                    {
                        banners.Add(adSetting[i]);
                    }
                    else if (adSetting[i].typeName == "Interstitial")
                    {
                        interstitials.Add(adSetting[i]);
                    }
                    else if (adSetting[i].typeName == "Video")
                    {
                        videos.Add(adSetting[i]);
                    }
                }
                Constants.AD_LISTS = new AdShowList(banners, interstitials, videos);
                break;
            case "admed":
                System.Collections.Generic.List<LanlaTix.Mediation> ads = JsonConvert.DeserializeObject<System.Collections.Generic.List<LanlaTix.Mediation>>(data);

                if (OnAdMediationInfoReturned != null)
                {
                    OnAdMediationInfoReturned(ads);
                }
                break;
            // Rebuilds TicketEvent.Events from scratch and copies a few known events into
            // Constants. A duplicate name makes Dictionary.Add throw; that entry is skipped, the
            // error text is sent through SecondaryBackup, and the loop carries on. The Constants
            // assignments run before the Add, so a duplicate still updates them.
            case "events":
                LanlaTix.GameEvent[] gameEvent = JsonConvert.DeserializeObject<LanlaTix.GameEvent[]>(data);
                TicketEvent.Events = new System.Collections.Generic.Dictionary<string, long>();
                for (int i = 0; i < gameEvent.Length; i++)
                {
                    //
                    if (gameEvent[i].name == "AdVideoWatch-Daily-Display")
                    {
                        Constants.VIDEO_TO_WATCH = (int)gameEvent[i].credit;
                    }
                    if (gameEvent[i].name == "DeviceRefUsed")
                    {
                        Constants.IS_REF_DEVICE_USED = gameEvent[i].description == "true" ? true : false;
                    }
                    if (gameEvent[i].name == "user_referral")
                    {
                        Constants.INVITE_TICKET_AMOUNT = (int)gameEvent[i].credit;
                    }
                    if (gameEvent[i].name == "user_bonus_sp01")
                    {
                        Constants.APP_BONUS_CREDIT = (int)gameEvent[i].credit;
                    }
                    try
                    {
                        TicketEvent.Events.Add(gameEvent[i].name, gameEvent[i].credit);
                        PlatformDebugConsole.Print("**** TicketEvent.Events.Add name = " + gameEvent[i].name + " credit = " + gameEvent[i].credit);
                    }
                    catch (Exception e)
                    {
                        string message = "Version=2.7.2|Platform=" + Constants.OS + "|Error Message=" + e.Message + "|Stack Trace=" + e.StackTrace;
                        // This is a separate BACKUP request; it is queued and does not interrupt
                        // the loop.
                        Instance.SecondaryBackup(message);
                    }
                }
                break;
            // Expects a JSON array of at least three elements: user info, referral info and daily
            // info, in that order. The server's lastUpdate is stored encrypted under "bt-lst", and
            // the shared data manager's synced copy replaces the user info passed to subscribers.
            // Any exception, from a short array to a parse error, raises OnUserInfoFailed instead.
            case "user":
                try
                {
                    object[] jsonData = JsonConvert.DeserializeObject<object[]>(data);
                    LanlaTix.UserInfo userData = JsonConvert.DeserializeObject<LanlaTix.UserInfo>(jsonData[0].ToString());
                    LanlaTix.UserRefInfo refData = JsonConvert.DeserializeObject<LanlaTix.UserRefInfo>(jsonData[1].ToString());
                    LanlaTix.UserDailyInfo dailyData = JsonConvert.DeserializeObject<LanlaTix.UserDailyInfo>(jsonData[2].ToString());
                    //
                    string lastUpdateBackend = userData.lastUpdate;
                    PlayerPrefs.SetString("bt-lst", TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", lastUpdateBackend));
                    // 
                    LanlaTix.UserInfo cachedUser = PlatformSharedDataManager.Instance.SyncCurrentUserInfo(userData, refData, dailyData);
                    userData = cachedUser;
                    if(OnUserInfoSucceed != null)
                    {
                        OnUserInfoSucceed(userData, refData, dailyData);
                    }
                }
                catch (Exception eu)
                {
                    PlatformDebugConsole.Print("Error = " + eu.Message + ", " + eu.StackTrace);
                    if (OnUserInfoFailed != null)
                    {
                        OnUserInfoFailed();
                    }
                }
                break;
            // The first entry becomes the draw timing; an empty array yields empty text and -1 for
            // both second counts, which the checks below treat as no draw time and no
            // announcement.
            case "countdown":
                LanlaTix.TimeToDraw[] countD = JsonConvert.DeserializeObject<LanlaTix.TimeToDraw[]>(data);
                if (countD.Length > 0)
                {
                    Constants.TIME_TO_DRAW = countD[0];
                }
                else
                {
                    Constants.TIME_TO_DRAW = new LanlaTix.TimeToDraw(string.Empty, string.Empty, -1, -1);
                }

                // The last scheduled draw date is kept encrypted under "lsdd". When it is absent,
                // the encrypted empty string serves as the default, so decrypting gives an empty
                // string and the scheduled date falls back to the first day of
                // DEFAULT_DRAW_DATE_YEAR.
                string currentCachedDateBlank = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", string.Empty);
                string currentCachedDate = PlayerPrefs.GetString("lsdd", currentCachedDateBlank);
                string currCachedDate = TALNETRO.Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", currentCachedDate);
                //
                bool shouldSave = true;
                Constants.SCHEDULED_DRAW_DATE = new DateTime(Constants.DEFAULT_DRAW_DATE_YEAR, 01, 01);
                if (currCachedDate != string.Empty)
                {
                    DateTime currCachedDateUtc = Convert.ToDateTime(currCachedDate);
                    Constants.SCHEDULED_DRAW_DATE = currCachedDateUtc;
                }

                // shouldSave becomes false only when the scheduled draw passed less than
                // TIME_SKIP_ADD_CREDIT_ANNOUCEMENT seconds ago. If that constant were 300, a draw
                // 100 s in the past gives a diff of -100, which is above -300, so the stored date
                // is kept. A draw 400 s in the past gives -400, and a new date may be saved.
                TimeSpan diff = Constants.SCHEDULED_DRAW_DATE - DateTime.UtcNow;
                if (diff.TotalSeconds < 0)
                {
                    if(diff.TotalSeconds > -Constants.TIME_SKIP_ADD_CREDIT_ANNOUCEMENT)
                    {
                        shouldSave = false;
                    }
                }

                // Only a positive timeLeftInSeconds proposes a new date, now plus that many
                // seconds. It is weighed against the stored date, and when shouldSave holds, the
                // chosen date is encrypted back into "lsdd" and becomes SCHEDULED_DRAW_DATE.
                if(Constants.TIME_TO_DRAW.timeLeftInSeconds > 0)
                {
                    DateTime nowUtc = DateTime.UtcNow;
                    DateTime newCachedDateUtc = nowUtc.AddSeconds(Constants.TIME_TO_DRAW.timeLeftInSeconds);

                    DateTime cachedDatUtc = new DateTime();
                    if(currCachedDate != string.Empty)
                    {
                        DateTime currCachedDateUtc = Convert.ToDateTime(currCachedDate);
                        //
                        if (newCachedDateUtc.Year > currCachedDateUtc.Year)
                        {
                            cachedDatUtc = newCachedDateUtc;
                        }
                        else if (newCachedDateUtc.Month > currCachedDateUtc.Month)
                        {
                            cachedDatUtc = newCachedDateUtc;
                        }
                        else if (newCachedDateUtc.Day > currCachedDateUtc.Day)
                        {
                            cachedDatUtc = newCachedDateUtc;
                        }
                        else if (newCachedDateUtc.Day == currCachedDateUtc.Day)
                        {
                            cachedDatUtc = newCachedDateUtc;
                        }
                        else
                        {
                            cachedDatUtc = currCachedDateUtc;
                        }
                    }
                    else
                    {
                        cachedDatUtc = newCachedDateUtc;
                    }

                    if (shouldSave)
                    {                        
                        // Written with DateTime.ToString and read back with Convert.ToDateTime,
                        // both of which use the current culture, so writing and reading must run
                        // under the same culture.
                        string cachedDateString = cachedDatUtc.ToString();
                        string encrypted = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", cachedDateString);

                        PlayerPrefs.SetString("lsdd", encrypted);
                        Constants.SCHEDULED_DRAW_DATE = cachedDatUtc;
                    }
                }

                // A negative time to the announcement turns the announcement off. Otherwise it is
                // on, and the stored trigger key is deleted.
                if(Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement < 0)
                {
                    Constants.IS_ANNOUNCEMENT = false;
                }
                else
                {
                    Constants.IS_ANNOUNCEMENT = true;
                    PlayerPrefs.DeleteKey("BigTimeAnnoucementTrigger");
                }

                if (OnCountDownSucceed != null)
                {
                    OnCountDownSucceed();
                }
                break;
            // The booster summary inside a user reply goes through the same non-activating path as
            // GET_ACTIVE_BOOSTER_SIMPLE.
            case "summ":
                SetBooster(false, data);
                break;
            // Pots from a user reply do not trigger the countdown request, unlike the
            // GET_ACTIVE_POT reply.
            case "pot": //PotData
                LanlaTix.PotData[] pots = JsonConvert.DeserializeObject<LanlaTix.PotData[]>(data);
                AddPot(pots);
                break;
            // Builds the challenge table from the server list plus defaults. Each default the
            // server already sent is removed from the default list, first match only, and the rest
            // are appended as blank ChallengeDetails. If the server sends only
            // "WelveVan-Challenge", the other 17 defaults are added, giving 18 entries.
            case "specialE": //ChallengeDetails      
                System.Collections.Generic.List<LanlaTix.ChallengeDetails> specialData = JsonConvert.DeserializeObject<System.Collections.Generic.List<LanlaTix.ChallengeDetails>>(data);
                int sCnt = specialData.Count;
                System.Collections.Generic.List<string> defchallenges = new System.Collections.Generic.List<string>()
                {
                    "eid_1969-Challenge",
                    "CrazyCrane-Challenge",
                    "DynamicDash-Challenge",
                    "GustyGrove-Challenge",
                    "PipeStripes-Challenge",
                    "ChronoCombine-Challenge",
                    "WelveVan-Challenge",
                    "GalacticGateways-Challenge",
                    "RoverRanger-Challenge",
                    "SimpleStrider-Challenge",
                    "DepthDodge-Challenge",
                    "OuterOrbit-Challenge",
                    "TerraRova-Challenge",
                    "ThrustVector-Challenge",
                    "TotalRecall-Challenge",
                    "Game2048-Challenge",
                    "GameStack-Challenge",
                    "GameTenTen-Challenge"
                };
                for (int i = 0; i < sCnt; i++)
                {
                    for (int j = 0; j < defchallenges.Count; j++)
                    {
                        if (specialData[i].eventName == defchallenges[j])
                        {
                            defchallenges.RemoveAt(j);
                            break;
                        }
                    }
                }
                for (int i = 0; i < defchallenges.Count; i++)
                {
                    LanlaTix.ChallengeDetails newDetails = new LanlaTix.ChallengeDetails();
                    newDetails.eventName = defchallenges[i];
                    specialData.Add(newDetails);
                }
                //Add the needed Challenge for single-game platform
                if (Constants.SINGLE_GAME_PLATFORM)
                {
                    // On the single-game platform, the current game's challenge is added when the
                    // server did not send it. Only the first sCnt entries, the server's own, are
                    // searched. A game id with no name here leaves eventName at the
                    // ChallengeDetails default, which is skipped when null or empty.
                    LanlaTix.ChallengeDetails inDetails = new LanlaTix.ChallengeDetails();
                    if(PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBuckets)
                    {
                        inDetails.eventName = "GameBuckets-Challenge";
                    }
                    else if(PlatformPanelManager.Instance.gameInfo.Id == GameId.GameCounterQuest)
                    {
                        inDetails.eventName = "GameCounterQuest-Challenge";
                    }
                    else if(PlatformPanelManager.Instance.gameInfo.Id == GameId.GameJazzBall)
                    {
                        inDetails.eventName = "GameJazzBall-Challenge";
                    }
                    else if(PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBrainBattle)
                    {
                        inDetails.eventName = "GameBrainBattle-Challenge";
                    }
                    else if(PlatformPanelManager.Instance.gameInfo.Id == GameId.GameMannequinChallenge)
                    {
                        inDetails.eventName = "GameMannequinChallenge-Challenge";
                    }
                    else if(PlatformPanelManager.Instance.gameInfo.Id == GameId.GameSaberSlash)
                    {
                        inDetails.eventName = "GameSaberSlash-Challenge";
                    }

                    for (int i = 0; i < sCnt; i++)
                    {
                        if (specialData[i].eventName == inDetails.eventName)
                        {
                            inDetails.eventName = string.Empty;
                            break;
                        }
                    }

                    if (inDetails.eventName != string.Empty && inDetails.eventName != null)
                    {
                        specialData.Add(inDetails);
                    }
                }

                // Maps event name to times. Names must be unique, since Dictionary.Add throws on a
                // repeated key.
                System.Collections.Generic.Dictionary<string, int> challenges = new System.Collections.Generic.Dictionary<string, int>();
                for (int l = 0; l < specialData.Count; l++)
                {
                    PlatformDebugConsole.Print("Adding specialData[l].eventName " + specialData[l].eventName);
                    challenges.Add(specialData[l].eventName, specialData[l].times);
                }
                specialData.Clear();
                // The dictionary is cleared right after SetChallenge returns, so SetChallenge has
                // to copy anything it keeps.
                if (Constants.SINGLE_GAME_PLATFORM)
                {
                    PlatformPanelManager.Instance.SetChallenge(challenges);
                }
                else
                {
                    SceneManager.Instance.SetChallenge(challenges);
                }
                challenges.Clear();
                break;
            // Expects exactly two elements: the status object and the charity array. Any other
            // length skips the update but still raises OnCharityDone. At most MAX_CHARITY
            // charities are kept, taken from the front, and their currentCredit values are summed
            // into MAX_CHARITY_TICKETS; with MAX_CHARITY at 5 and 7 charities, the first 5 are
            // kept.
            case "charities":
                object[] fulldataCharity = JsonConvert.DeserializeObject<object[]>(data);
                if (fulldataCharity.Length == 2)
                {
                    LanlaTix.CharityStatus tempStatus = JsonConvert.DeserializeObject<LanlaTix.CharityStatus>(fulldataCharity[0].ToString());
                    Constants.CHARITY_STATUS = tempStatus;

                    LanlaTix.CharityInfoData[] charities = JsonConvert.DeserializeObject<LanlaTix.CharityInfoData[]>(fulldataCharity[1].ToString());
                    int charityCount = charities.Length;
                    if(charities.Length < Constants.MAX_CHARITY)
                    {
                        charityCount = charities.Length;
                    }
                    else if(charities.Length > Constants.MAX_CHARITY)
                    {
                        charityCount = Constants.MAX_CHARITY;
                    }

                    System.Collections.Generic.List<LanlaTix.CharityInfoData> dataCharity = new System.Collections.Generic.List<LanlaTix.CharityInfoData>();
                    Constants.MAX_CHARITY_TICKETS = 0;
                    for(int i = 0; i < charityCount; i++)
                    {
                        dataCharity.Add(charities[i]);
                        Constants.MAX_CHARITY_TICKETS += charities[i].currentCredit;
                    }

                    Constants.CHARITY_DATA = dataCharity.ToArray();
                    dataCharity.Clear();
                }
                if (OnCharityDone != null)
                {
                    OnCharityDone();
                }
                break;
        }
    }

    /// <summary>
    /// With isActivate, the server's activation reply defines the booster. Otherwise a stored
    /// BigTimeOfflineBoosterCache value means a booster was activated offline, and the offline
    /// cache's booster wins over the server summary. Expiry times count seconds from now.
    /// </summary>
    private void SetBooster(bool isActivate, string data)
    {
        Booster booster = new Booster();
        if (isActivate)
        {
            LanlaTix.SimpleActBooster boosterInfo = JsonConvert.DeserializeObject<LanlaTix.SimpleActBooster>(data);
            booster.Active = true;
            booster.Type = Booster.GetTypeFromString(boosterInfo.boosterName);
            booster.ExpirationTime = DateTime.UtcNow.AddSeconds(boosterInfo.expiry);
            booster.Influence = (int)boosterInfo.times;
            PlayerPrefs.DeleteKey("BigTimeOfflineBoosterCache");
        }
        else
        {
            BoosterType cache = (BoosterType)PlayerPrefs.GetInt("BigTimeOfflineBoosterCache", (int)BoosterType.NONE);
            if (cache == BoosterType.NONE)
            {
                LanlaTix.SimpleBooster boosterInfo = JsonConvert.DeserializeObject<LanlaTix.SimpleBooster>(data);
                booster.Active = true;
                booster.Type = Booster.GetTypeFromString(boosterInfo.name);
                booster.ExpirationTime = DateTime.UtcNow.AddSeconds(boosterInfo.expiry);
                booster.Influence = (int)boosterInfo.times;
            }
            else
            {
                booster = OfflineCache.Instance.Data.ActiveBooster;
            }
        }
        BoosterManager.Instance.ActiveBooster = booster;
        // The booster is non-null unless the offline cache held none. When non-null, its type is
        // written back to the cache key, so after an activation the key holds the new type again;
        // when null, the key is deleted. The booster is saved to the offline cache either way.
        if (BoosterManager.Instance.ActiveBooster != null)
        {
            PlayerPrefs.SetInt("BigTimeOfflineBoosterCache", (int)BoosterManager.Instance.ActiveBooster.Type);
            // cache here
            OfflineCache.Instance.SaveBoosterOnly("bigtime-offline");
        }
        else
        {
            PlayerPrefs.DeleteKey("BigTimeOfflineBoosterCache");
            // cache here
            OfflineCache.Instance.SaveBoosterOnly("bigtime-offline");
        }
    }

    /// <summary>
    /// Converts server pot data into Pot objects; both sizes take potMaxAmount. EndTime is parsed
    /// with the format "yyyy-MM-dd HH:mm:ss.f", and StartTime is nextDrawCyclePerDays days before
    /// it, so a 7-day cycle starts 7 days before the draw. One date that fails to parse discards
    /// the whole batch: Pots.AllPots keeps its old value and no follow-up requests are sent.
    /// </summary>
    private void AddPot(LanlaTix.PotData[] potData, bool callCountdown = false)
    {
        if (potData.Length > 0)
        {
            System.Collections.Generic.List<Pot> pots = new System.Collections.Generic.List<Pot>();
            bool isBroken = false;
            for (int i = 0; i < potData.Length; i++)
            {
                Pot pot;
                pot = new Pot();
                pot.Type = potData[i].type;
                pot.PotId = potData[i].name;
                pot.StartSize = potData[i].potMaxAmount;
                pot.EndSize = potData[i].potMaxAmount;
                if (!DateTime.TryParseExact(potData[i].targetDraw, "yyyy-MM-dd HH:mm:ss.f", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out pot.EndTime))
                {
                    isBroken = true;
                    break;
                }
                else
                {
                    pot.StartTime = pot.EndTime.AddDays(-potData[i].nextDrawCyclePerDays);
                }
                pots.Add(pot);
            }
            if (!isBroken)
            {
                Pots.Instance.AllPots = pots.ToArray();
                pots.Clear();
                // A fully parsed batch requests the average ticket amount, and also the countdown
                // when asked to.
                GetAverageTicketAmt();
                if (callCountdown)
                {
                    GetCurrentCountDown();
                }
            }
        }
        // Draws are allowed and pots marked loaded in every case, including an empty array or a
        // rejected batch.
        Pots.Instance.AllowDraws = true;
        Constants.IS_POT_LOADED = true;
    }

    /// <summary>
    /// Builds a booster locally from the offline duration and influence for the type and saves only
    /// the booster to the offline cache. SetBooster later prefers this booster while the cache key
    /// is set.
    /// </summary>
    private void GetBoosterOffline(BoosterType type)
    {
        Booster booster = new Booster();
        booster.Active = true;
        booster.Type = type;
        booster.ExpirationTime = DateTime.UtcNow.AddSeconds(Booster.GetExpirationOffline(type));
        booster.Influence = Booster.GetInfluenceOffline(type);
        BoosterManager.Instance.ActiveBooster = booster;
        OfflineCache.Instance.SaveBoosterOnly("bigtime-offline");
    }

    /// <summary>
    /// Opens the email login panel when in MAIN, or switches to MAIN with that panel; used after a
    /// password reset and after a failed email login.
    /// </summary>
    private void ReturnToEmail()
    {
        if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) ||
            (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN))
        {
            PanelManager.Instance.OpenPanel(PANEL.LOGIN_EMAIL);
        }
        else
        {
            if (Constants.SINGLE_GAME_PLATFORM)
            {
                PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_EMAIL);
            }
            else
            {
                SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_EMAIL);
            }
        }
    }

    /// <summary>
    /// Same MAIN-or-switch pattern for the login choice panel, used after failed app registration,
    /// guest or email-registration logins.
    /// </summary>
    private void ReturnToLoginChoice()
    {
        PlatformDebugConsole.Print("ReturnToLoginChoice");
        if (Constants.SINGLE_GAME_PLATFORM)
        {
            if (PlatformPanelManager.Instance.currentScene == SCENE.MAIN)
            {
                PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
            }
            else
            {
                PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_CHOICE);
            }
        }
        else
        {
            if (SceneManager.Instance.currentScene == SCENE.MAIN)
            {
                PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
            }
            else
            {
                SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.LOGIN_CHOICE);
            }
        }        
    }

    /// <summary>
    /// Same MAIN-or-switch pattern for the register choice panel, used when a guest's Facebook
    /// login or email registration fails.
    /// </summary>
    private void ReturnToRegisterChoice()
    {
        if (Constants.SINGLE_GAME_PLATFORM)
        {
            if (PlatformPanelManager.Instance.currentScene == SCENE.MAIN)
            {
                PanelManager.Instance.OpenPanel(PANEL.REGISTER_CHOICE);
            }
            else
            {
                PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.REGISTER_CHOICE);
            }
        }
        else
        {
            if (SceneManager.Instance.currentScene == SCENE.MAIN)
            {
                PanelManager.Instance.OpenPanel(PANEL.REGISTER_CHOICE);
            }
            else
            {
                SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.REGISTER_CHOICE);
            }
        }
    }
    #endregion
}
