using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using LanlaTix;
using TALNETRO;

/// <summary>
/// Keeps every user's shared record in one text file. The layout is the current user ID, then '}',
/// then each user's combined record, with '{' between records. For example, "u1}A{B" means current
/// user "u1" and two records, A and B.
/// </summary>
public class PlatformSharedDataManager : MonoBehaviour
{
	/// <summary>
	/// Neither separator may appear inside a user ID or a combined record string. If one did,
	/// loadData would split the file in the wrong place.
	/// </summary>
	private const char _userSeparator = '{';
	private const char _masterDataSeparator = '}';
	//Singleton
	private static PlatformSharedDataManager _instance;
	//Hard multiple users consolidate|
	private string _currentUserID = string.Empty;
	private bool _serverIsAhead = false;
	//Multiple users
	private SharedAppData _currentUserAppData = null;
	private List<SharedAppData> _sharedAppDataList;
	//Other Platform methods
	private bool _pausedManager = false;
	private bool _dataReadyToUse = false;
    private bool _comparedWithServer = false;
	private bool _foundDataForKey = false;
	private bool _keyHasData = false;
	public bool BankTicketsNeedUpdate = false;
	public bool PlayerAttemptingToGetBonusReward = false;
	public long PlayerServerCreditsBeforeBonusAwardAttempt = -1;
	/*
	 * Platform specific
	 */
	//Android	
	private string _group = "com.fenletra.shared";
	private string _serviceName = "win-r-bg-t-s";
	private string _sharedKey = "win-bg-key-s";
	private FileInfo _androidSharedFile;
	private string _androidKeyChainPath = string.Empty;
	
	public static PlatformSharedDataManager Instance
	{
		get
		{
			// The instance is created lazily, either by finding an existing component or by
			// creating a new GameObject for it.
			if(_instance == null)
			{
				_instance = (PlatformSharedDataManager) FindObjectOfType(typeof(PlatformSharedDataManager));
				if (_instance == null)
				{				
					_instance = new GameObject("PlatformSharedDataManager").AddComponent<PlatformSharedDataManager>();
				}
			}
			return _instance;
		}
	}
	
	void Awake()
	{
		// Kept across scene loads so the record and pause handling live as long as the app.
		DontDestroyOnLoad(gameObject);
	}
	
	void Start()
	{
		// The list must exist before loadData, which adds to it without a null check in the empty
		// case.
		_sharedAppDataList = new List<SharedAppData>();
		initializeService();
		loadData();
		PlatformOfferRewardsManager.Instance.loadReceivedTicketsForGames();
	}
	
	void initializeService() 
	{
		_androidSharedFile = null;
		string appPath = Application.persistentDataPath;
		if (appPath != string.Empty)
		{
			// The shared folder comes from swapping the app's package segment in the persistent
			// path. If that segment is absent, Replace leaves the path unchanged.
			_androidKeyChainPath = appPath.Replace("com.fenletra.bigtime", "com.fenletra.shared");
			PlatformDebugConsole.Print("**** DALRONIA save path " + _androidKeyChainPath);
			
			if (!Directory.Exists(_androidKeyChainPath))
				Directory.CreateDirectory(_androidKeyChainPath);
			
			// Checked again because creating the directory may not have produced it.
			if (Directory.Exists(_androidKeyChainPath))
				_androidSharedFile = new FileInfo(_androidKeyChainPath + "/sharedkey.txt");
		}
		
	}
	
	void addNewUser(string appID, string appToken, string userID, string accessToken)
    {
        if (doesUserExist(appID, appToken, userID, accessToken) == false)
        {
			PlatformDebugConsole.Print("**** DALRONIA ADDING NEW SharedAppData user");
            SharedAppData newSharedData = new SharedAppData();
            newSharedData.AppID = appID;
            newSharedData.AppToken = appToken;
            newSharedData.UserID = userID;
            newSharedData.AccessToken = accessToken;
			// Stored as the enum's name, and compared that way in AutomaticallyLogInCurrentUser.
			newSharedData.UserType = LoginManager.Instance.loginType.ToString();
			if(PlayerPrefs.GetString ("BigTimeEmail",string.Empty) != string.Empty)
			{
				newSharedData.UserEmail = PlayerPrefs.GetString ("BigTimeEmail",string.Empty);
			}
			
			if(PlayerPrefs.GetString ("BigTimePassword",string.Empty) != string.Empty)
			{
				newSharedData.UserPass = PlayerPrefs.GetString ("BigTimePassword",string.Empty);
			}
			
			if(_sharedAppDataList != null)
				_sharedAppDataList.Add(newSharedData);
		}
    }
	
	bool doesUserExist(string appID, string appToken, string userID, string accessToken)
	{
		if(_sharedAppDataList != null && _sharedAppDataList.Count > 0)
		{
			for(int i = 0; i < _sharedAppDataList.Count; i++)
			{
				if(_sharedAppDataList[i].UserID == userID)
					return true;
			}
		}
		return false;
	}
	
	void saveData() 
	{
		// This does nothing until a sync has set _dataReadyToUse. The file is only rewritten after
		// the stored data has been reconciled with the server.
		if (!_dataReadyToUse)
			return;
		
		if(_currentUserAppData != null)
		{
			DateTime dt = DateTime.UtcNow;
			string year = dt.ToString("yyyy-MM-dd");
			string time = dt.ToString("HH:mm:ss");		
			// Always written in UTC as "yyyy-MM-dd HH:mm:ss". IsServerTimeAhead splits on ' ', '-'
			// and ':' and expects this exact shape.
			_currentUserAppData.LastSaveTime = string.Empty + year + " " + time + string.Empty;
		}
		
		PlatformDebugConsole.Print("*** DALRONIA PLATFORMSHAREDDATAMANAGER SAVING!!!!");
		string dataToSave = string.Empty;
		
		if(_currentUserID != null)
			dataToSave += _currentUserID + string.Empty + _masterDataSeparator;
		
		if(_sharedAppDataList != null)
		{
			for(int x = 0; x < _sharedAppDataList.Count; x++)
			{
				dataToSave += _sharedAppDataList[x].GetCombinedDataString();
				// The separator goes between records only. Without this check an empty trailing
				// record would load.
				if(x < _sharedAppDataList.Count-1)
					dataToSave += _userSeparator;			
				PlatformDebugConsole.Print("*** DALRONIA saving GetSharedInformation " + _sharedAppDataList[x].GetSharedInformation());
			}
			
		}
		
		if (_androidSharedFile != null)
		{
			StreamWriter writer;
			// The whole file is replaced on each save, never appended to.
			if (!_androidSharedFile.Exists)
			{
				writer = _androidSharedFile.CreateText();
			}
			else
			{
				_androidSharedFile.Delete();
				writer = _androidSharedFile.CreateText();
			}
			writer.WriteLine(dataToSave);
			writer.Close();
		}
	}
	
	void loadData() 
	{
		// Reset on every load, because loadData runs again on resume.
		_foundDataForKey = false;
		string text = null;
		
		//Attempt android load
		if (_androidSharedFile != null && _androidSharedFile.Exists)
		{
			// Reads the same path as _androidSharedFile.
			StreamReader reader = File.OpenText(_androidKeyChainPath + "/sharedkey.txt");
			string androidText = reader.ReadToEnd();
			reader.Close();
			text = androidText;
			PlatformDebugConsole.Print("**** DALRONIA PlatformSharedDataManager loadData() = " + text.Length + " characters");	
		}

		if (text != null && text != string.Empty)
		{
			_keyHasData = true;
			_foundDataForKey = true;
			PlatformDebugConsole.Print("**** DALRONIA PlatformSharedDataManager loaded data = " + text.Length + " characters");
			
			// Only segments 0 and 1 are read, so anything after a second '}' is ignored. The line
			// break added by WriteLine stays at the end of the last record string.
			string[] masterSplitList = text.Split(_masterDataSeparator);
			if ( masterSplitList.Length > 0 )
			{
				_currentUserID = masterSplitList[0];
				PlatformDebugConsole.Print("**** DALRONIA PlatformSharedDataManager last user who played was userID = " + _currentUserID);
				// With no '}' the user section is empty. Splitting an empty string still gives one
				// empty element, so LoadInCombinedData runs once with "".
				string userSplitString = masterSplitList.Length > 1 ? masterSplitList[1] : string.Empty;
				string[] userSplitList = userSplitString.Split(_userSeparator);
				if(userSplitList.Length > 0)
				{
					PlatformDebugConsole.Print("**** DALRONIA PlatformSharedDataManager loaded split = " + userSplitList);
					for(int x = 0; x < userSplitList.Length; x++)
					{
						if(userSplitList[x] != null)
						{
							SharedAppData loadedSharedData = new SharedAppData();
							loadedSharedData.LoadInCombinedData("1",userSplitList[x]);						
							AddNewOrExistingSharedUserData(loadedSharedData);
						}
					}
					PlatformDebugConsole.Print("*** DALRONIA BigTimeAppID " + PlayerPrefs.GetString("BigTimeAppID",string.Empty) + " BigTimeUserID " + PlayerPrefs.GetString("BigTimeUserID",string.Empty));
					if(_sharedAppDataList != null && _sharedAppDataList.Count > 0)
					{
						// Walks backwards so that RemoveAt does not shift entries that have not
						// been checked yet.
						for(int i = _sharedAppDataList.Count-1; i >= 0; i--)
						{
							// The literal text "null" marks an unset field in stored records. Any
							// record missing one of these five fields is dropped.
							if(_sharedAppDataList[i].AccessToken == "null" ||
								_sharedAppDataList[i].AppID == "null" ||
								_sharedAppDataList[i].AppToken == "null" ||
								_sharedAppDataList[i].UserID == "null" ||
								_sharedAppDataList[i].LastSaveTime == "null")
							{
								PlatformDebugConsole.Print("**** DALRONIA removing user at index " + i + " because of important null values");
								_sharedAppDataList.RemoveAt(i);
							}
						}
					}
					
					// The last player named in the file wins. Otherwise the saved login keys pick
					// the current user, and a new entry is added if none matches. A "null" ID
					// written by LogOutCurrentUser never matches, so it always takes the fallback.
					SharedAppData lastPlayerData = GetUserWithUserID(_currentUserID);
					if(lastPlayerData != null)
					{
						_currentUserAppData = lastPlayerData;
						PlatformDebugConsole.Print("*** DALRONIA Set current user to the last user that played userID " + _currentUserAppData.UserID);
					}
					else
					{
						SetCurrentUser(PlayerPrefs.GetString("BigTimeAppID",string.Empty),PlayerPrefs.GetString("BigTimeAppToken",string.Empty),PlayerPrefs.GetString("BigTimeUserID",string.Empty),PlayerPrefs.GetString("BigTimeUserAccessToken",string.Empty));
					}
				}
			}
		}
	}
	
	bool updateData() 
	{
		if (!_dataReadyToUse)
			return false;
		
		if(_currentUserAppData != null)
		{
			return _currentUserAppData.UpdateData();
		}
		return false;
	}
	
	//Private methods
	
	bool IsServerTimeAhead(LanlaTix.UserInfo serverUserInfo)
	{
		//Check levels and social media accounts linked first
		if(_currentUserAppData != null)
		{
			if(serverUserInfo.level != string.Empty)
			{
				// Convert.ToInt64 throws on a level that is not numeric.
				long serverUserLevel = Convert.ToInt64(serverUserInfo.level);
				if(serverUserLevel > _currentUserAppData.LastLevel)
					return true;
			}
			
			if(serverUserInfo.lifetimeCredit > _currentUserAppData.LifeTimeCredit)
				return true;
		}
		
		//If level is the same continue
		//Read in the time saved
		string createdTime = string.Empty;
		string unixTime = PlayerPrefs.GetString("bt-lst", string.Empty);
		// With no stored server time, local data is treated as current.
		if(unixTime == string.Empty)
			return false;
		createdTime = TALNETRO.Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER","ENCRYPTION_SALT_PLACEHOLDER",unixTime);
		PlatformDebugConsole.Print("**** DALRONIA last server update was at " + createdTime);
		PlatformDebugConsole.Print("**** DALRONIA _currentUserAppData " + _currentUserAppData);
		// With no current user, or an unset save time, the server wins.
		if(_currentUserAppData != null  && _currentUserAppData.LastSaveTime != "null")
		{
			PlatformDebugConsole.Print("**** DALRONIA last sharedkey update was at " + _currentUserAppData.LastSaveTime);
			//Compare
			string[] lastSaveTimesplit = _currentUserAppData.LastSaveTime.Split(' ');
			string lastSaveTimeDate = lastSaveTimesplit[0];
			string lastSaveTimeHours = lastSaveTimesplit[1];
			
			string[] lastSaveTimeDateSplit = lastSaveTimeDate.Split('-');
			int lastSaveTimeYear = int.Parse(lastSaveTimeDateSplit[0]);
			int lastSaveTimeMonth = int.Parse(lastSaveTimeDateSplit[1]);
			int lastSaveTimeDate2 = int.Parse(lastSaveTimeDateSplit[2]);
			
			string[] serverTimesplit = createdTime.Split(' ');
			string serverTimeDate = serverTimesplit[0];
			string serverTimeHours = serverTimesplit[1];
			
			string[] serverTimeDateSplit = serverTimeDate.Split('-');
			int serverTimeYear = int.Parse(serverTimeDateSplit[0]);
			int serverTimeMonth = int.Parse(serverTimeDateSplit[1]);
			int serverTimeDate2 = int.Parse(serverTimeDateSplit[2]);
			
			// Compares the dates field by field. A server date earlier than the local one falls
			// through and returns false.
			if(serverTimeYear > lastSaveTimeYear)
				return true;
			else if(serverTimeYear == lastSaveTimeYear)
			{
				if(serverTimeMonth > lastSaveTimeMonth)
					return true;
				else if(serverTimeMonth == lastSaveTimeMonth)
				{
					if(serverTimeDate2 > lastSaveTimeDate2)
						return true;
				}
			}
			if(serverTimeDate == lastSaveTimeDate)
			{
				string[] lastSaveTimeHoursSplit = lastSaveTimeHours.Split(':');
				int lastSaveTimeHour = int.Parse(lastSaveTimeHoursSplit[0]);
				int lastSaveTimeMinute = int.Parse(lastSaveTimeHoursSplit[1]);
				int lastSaveTimeSecond = int.Parse(lastSaveTimeHoursSplit[2]);
				
				string[] serverTimeHoursSplit = serverTimeHours.Split(':');
				int serverTimeHour = int.Parse(serverTimeHoursSplit[0]);
				int serverTimeMinute = int.Parse(serverTimeHoursSplit[1]);
				int serverTimeSecond = int.Parse(serverTimeHoursSplit[2]);
				
				if(serverTimeHour > lastSaveTimeHour)
					return true;
				else if(serverTimeHour == lastSaveTimeHour)
				{
					if(serverTimeMinute > lastSaveTimeMinute)
						return true;
					else if(serverTimeMinute == lastSaveTimeMinute)
					{
						// Equal timestamps count as the server being ahead.
						if(serverTimeSecond >= lastSaveTimeSecond)
							return true;
					}
				}
			}
		}
		else
			return true;
		return false;
	} 
	
	public bool ReceivedDailyToday()
	{
		PlatformDebugConsole.Print("**** DALRONIA last daily received at " + _currentUserAppData.LastDayBoostReceived);
		string dateToday = DateTime.UtcNow.ToString("yyyy-MM-dd");
		// Compares against today's UTC date in the same "yyyy-MM-dd" format. Requires a current
		// user.
		if(dateToday != _currentUserAppData.LastDayBoostReceived)
		{
			return false;
		}
		return true;
	}
	
	bool HasCurrentSharedBoosterExpired()
	{
		PlatformDebugConsole.Print("**** DALRONIA booster expiry time is " + _currentUserAppData.BoosterExpireTime);
		if(_currentUserAppData.BoosterExpireTime == "null")
			return true;
		// Expiry uses "MM/dd/yyyy HH:mm:ss", which is a different layout from LastSaveTime. The
		// null provider means the current culture. The parsed value is compared against UtcNow, so
		// the stored time is read as UTC.
		DateTime expireTime = DateTime.ParseExact (_currentUserAppData.BoosterExpireTime, "MM/dd/yyyy HH:mm:ss", null);
		PlatformDebugConsole.Print("**** DALRONIA booster expireTime is " + expireTime + " time now is " + DateTime.UtcNow);
		if(expireTime <= DateTime.UtcNow)
		{
			PlatformDebugConsole.Print("Booster has expired");
			return true;
		}
		PlatformDebugConsole.Print("Booster has not expired");
		return false;
	}
	
	public SharedAppData GetUserWithUserID(string userID)
	{
		if(_sharedAppDataList != null && _sharedAppDataList.Count > 0)
		{
			for(int i = 0; i < _sharedAppDataList.Count; i++)
			{
				if(_sharedAppDataList[i].UserID == userID)
					return _sharedAppDataList[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// All four values must be non-empty, otherwise the current user is cleared. Matching is by
	/// user ID only.
	/// </summary>
	public void SetCurrentUser(string appID, string appToken, string userID, string accessToken)
	{
		if(appID != string.Empty && appToken != string.Empty && userID != string.Empty && accessToken != string.Empty)
		{
			PlatformDebugConsole.Print("**** DALRONIA PlatformSharedDataManager setting current user");
			if(doesUserExist(appID, appToken, userID, accessToken) == false)
            {
				PlatformDebugConsole.Print("**** DALRONIA PlatformSharedDataManager user does not exist adding a new user");
                //add one then assign current user to the last in for now
                addNewUser(appID, appToken, userID, accessToken);
				if(_sharedAppDataList != null && _sharedAppDataList.Count > 0)
				{
					// addNewUser appends, so the new user is at the last index.
					_currentUserAppData = _sharedAppDataList[_sharedAppDataList.Count-1];
					_currentUserID = _currentUserAppData.UserID;
				}
			}
			else
			{
				if(_sharedAppDataList != null && _sharedAppDataList.Count > 0)
				{
					// There is no break, but IDs stay unique because every insertion path checks
					// the ID first.
					for(int i = 0; i < _sharedAppDataList.Count; i++)
					{
						if(_sharedAppDataList[i].UserID == userID)
						{
							_currentUserAppData = _sharedAppDataList[i];
							_currentUserID = _currentUserAppData.UserID;
						}
					}
				}
			}
		}
		else
		{
			_currentUserAppData = null;
		}
	}
	
	/// <summary>
	/// Reconciles the server's user info with the stored record and returns whichever info the game
	/// should use. After this, saving and updating are enabled.
	/// </summary>
	public LanlaTix.UserInfo SyncCurrentUserInfo(LanlaTix.UserInfo userInfo, LanlaTix.UserRefInfo userRefInfo, LanlaTix.UserDailyInfo userDialyInfo)
	{
		PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo");
		
		if(PlayerAttemptingToGetBonusReward)
		{
			
			// -1 means no baseline has been taken yet. The first call records the server credit,
			// and the next call checks the gain. For example, with a baseline of 100 and a bonus
			// of 50, the reward fires once credit reaches 150. The flag and baseline are reset
			// either way.
			if(PlayerServerCreditsBeforeBonusAwardAttempt == -1)
			{
				Debug.Log ("******************** SETTING PlayerServerCreditsBeforeBonusAwardAttempt to " + userInfo.currentCredit);
				PlayerServerCreditsBeforeBonusAwardAttempt = userInfo.currentCredit;
			}
			else
			{
				if(userInfo.currentCredit >= PlayerServerCreditsBeforeBonusAwardAttempt + Constants.APP_BONUS_CREDIT && Constants.APP_BONUS_CREDIT != 1)
				{
					// AWERD REWARD BECAUSE THEY WILL BE ABLE TO PICK A GAME NOW
					Debug.Log ("******************** USER IS ELIGIBLE TO RECIEVE REWARD ");
					Debug.Log ("****** userInfo.currentCredit is " + userInfo.currentCredit + " and they had PlayerServerCreditsBeforeBonusAwardAttempt " + PlayerServerCreditsBeforeBonusAwardAttempt);

					PlatformOfferRewardsManager.Instance.AwardAddedAppBonusCredit();
				}
				else
				{

					Debug.Log ("******************** USER DID NOT RECIEVE REWARD ");
					// ALREADY HAS REWARD
					PlatformOfferRewardsManager.Instance.AlreadyHasReward();
				}
				PlayerAttemptingToGetBonusReward = false;
				PlayerServerCreditsBeforeBonusAwardAttempt = -1;

			}
		}
		
		
		// With no stored data, the server is taken as-is and copied into the current record.
		if(!_foundDataForKey)
		{
			if(_currentUserAppData != null)
				_currentUserAppData.SetUserInfoWithServer(userInfo,userRefInfo,userDialyInfo);
			_dataReadyToUse = true;
			return userInfo;
		}
		else
		{		
			PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo _foundDataForKey is true");
			if(_currentUserAppData != null)
			{				
				if(_currentUserAppData.FollowedTwitter)
				{
					string ftEncryptStr = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER","TWITTER_SALT_PLACEHOLDER",0);					
					int followTwitter = TALNETRO.Encryption.DecryptInt("ENCRYPTION_KEY_PLACEHOLDER","TWITTER_SALT_PLACEHOLDER",ftEncryptStr);
					
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo before sync FollowTwitter is = " + followTwitter);
					
					// Only flags that are set are pushed to PlayerPrefs. A false stored flag never
					// clears a local one.
					int toConvert = _currentUserAppData.FollowedTwitter ? 1 : 0;
					string ftLocalToSave = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER","TWITTER_SALT_PLACEHOLDER",toConvert);
					PlayerPrefs.SetString("btfut",ftLocalToSave);
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo making FollowTwitter =" + toConvert);
				}
				
				if(_currentUserAppData.LikedFacebook)
				{
					bool beforeSyncLiked = PlayerPrefs.GetInt("BigTimePlayerLikedUsOnFacebook",0) == 1 ? true : false;
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo before sync Liked Facebook is = " + beforeSyncLiked);
					PlayerPrefs.SetInt("BigTimePlayerLikedUsOnFacebook",_currentUserAppData.LikedFacebook ? 1 : 0);
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo making FollowTwitter =" + _currentUserAppData.LikedFacebook);
				}
				
				// The booster is restored only when a day boost was recorded and its expiry is
				// still in the future.
				if(_currentUserAppData.LastDayBoostReceived != "null")
				{
					if(!HasCurrentSharedBoosterExpired())
					{
						//Assign booster and continue
						AutomaticallyAssignBoosterFromCurrentUser();	
					}
				}
				
				// Counts as used if either the plain flag or the encrypted flag equals 1. When the
				// encrypted key is missing, the default encodes 0.
				bool userRefUsed = PlayerPrefs.GetInt("urcc",0) == 1 ? true : false;
				
				if(!userRefUsed)
				{
					string userRefUsedStr = PlayerPrefs.GetString("urccstr",TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER","ENCRYPTION_SALT_PLACEHOLDER",0));
					userRefUsed = TALNETRO.Encryption.DecryptInt("ENCRYPTION_KEY_PLACEHOLDER","ENCRYPTION_SALT_PLACEHOLDER",userRefUsedStr) == 1 ? true : false;
				}
				
				PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo before sync user refferal code used is = " + _currentUserAppData.UsedReferralCode);
				_currentUserAppData.UsedReferralCode = userRefUsed;
				PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo making user refferal code used =" + _currentUserAppData.UsedReferralCode);
				
				if(_currentUserAppData.CompletedFirstTimeTutorial)
				{
					bool completedFirstTimeTutorial = PlayerPrefs.GetInt("BigTimeFirstTimeTutorial",0) == 1 ? true : false;
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo before sync CompletedFirstTimeTutorial is = " + completedFirstTimeTutorial);
					PlayerPrefs.SetInt("BigTimeFirstTimeTutorial",_currentUserAppData.CompletedFirstTimeTutorial ? 1 : 0);
					Constants.IS_FIRST_TIME_TUTORIAL = false;
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo making CompletedFirstTimeTutorial =" + _currentUserAppData.CompletedFirstTimeTutorial);
				}
				
				if(_currentUserAppData.ReceivedTicketsForGames != "null")
				{
					string[] receivedArray = _currentUserAppData.ReceivedTicketsForGames.Split(',');
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo making receivedArray " + receivedArray);
					if(receivedArray.Length > 0)
					{
						for(int i = 0; i < receivedArray.Length; i++)
						{
							PlatformOfferRewardsManager.Instance.updateReceivedTickets(receivedArray[i]);
						}
					}
				}
				
				// Local flags are applied before this comparison, so they take effect whichever
				// side wins.
				_serverIsAhead = IsServerTimeAhead(userInfo);
				_comparedWithServer = true;
				
				PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo _serverIsAhead is " + _serverIsAhead);
				
				if(_serverIsAhead)
				{
					//Update last saved user info with server
					_dataReadyToUse = true;
					_currentUserAppData.SetUserInfoWithServer(userInfo,userRefInfo,userDialyInfo);
					
					return userInfo;
				}
				else
				{
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo Syncing with sharedData ");
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo before sync daily View is = " + userInfo.dailyDealViewed);
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo before sync draw tickets = " + userInfo.currentCredit);
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo before sync BankTickets = " + userInfo.bankCredit);
					
					//Force updates
					_currentUserAppData.MergeServerInfoWithSharedData(userInfo,userRefInfo,userDialyInfo);
					
					// The caller's info is replaced by the merged copy held in the record.
					userInfo = _currentUserAppData.userInfoData;
					
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo has been forced daily View is =" + userInfo.dailyDealViewed);
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo making draw tickets =" + userInfo.currentCredit);
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo making BankTickets =" + userInfo.bankCredit);
					PlatformDebugConsole.Print("**** DALRONIA SyncCurrentUserInfo making sync daily View is =" + userInfo.dailyDealViewed);
				}
			}
		}
		_dataReadyToUse = true;
		return userInfo;
	}
	
	/// <summary>
	/// Re-applies stored data after a resume without a fresh server call. It compares against the
	/// last server info cached in the record. It needs an earlier SyncCurrentUserInfo and data in
	/// the file.
	/// </summary>
	void SyncFromResume()
	{		
		if(!_comparedWithServer)
			return;
		
		if(!_foundDataForKey)
			return;
		
		if(_currentUserAppData != null)
		{
			if(_currentUserAppData.FollowedTwitter)
			{
				string ftEncryptStr = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER","TWITTER_SALT_PLACEHOLDER",0);					
				int followTwitter = TALNETRO.Encryption.DecryptInt("ENCRYPTION_KEY_PLACEHOLDER","TWITTER_SALT_PLACEHOLDER",ftEncryptStr);
				PlatformDebugConsole.Print("**** DALRONIA SyncFromResume before sync FollowTwitter is = " + followTwitter);
				
				int toConvert = _currentUserAppData.FollowedTwitter ? 1 : 0;
				string ftLocalToSave = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER","TWITTER_SALT_PLACEHOLDER",toConvert);
				PlayerPrefs.SetString("btfut",ftLocalToSave);
				PlatformDebugConsole.Print("**** DALRONIA SyncFromResume making FollowTwitter =" + toConvert);
			}
			
			if(_currentUserAppData.LikedFacebook)
			{
				bool beforeSyncLiked = PlayerPrefs.GetInt("BigTimePlayerLikedUsOnFacebook",0) == 1 ? true : false;
				PlatformDebugConsole.Print("**** DALRONIA SyncFromResume before sync Liked Facebook is = " + beforeSyncLiked);
				PlayerPrefs.SetInt("BigTimePlayerLikedUsOnFacebook",_currentUserAppData.LikedFacebook ? 1 : 0);
				PlatformDebugConsole.Print("**** DALRONIA SyncFromResume making FollowTwitter =" + _currentUserAppData.LikedFacebook);
			}
			
			if(_currentUserAppData.LastDayBoostReceived != "null")
			{
				if(!HasCurrentSharedBoosterExpired())
				{
					//Assign booster and continue
					AutomaticallyAssignBoosterFromCurrentUser();	
				}
			}
			
			bool userRefUsed = PlayerPrefs.GetInt("urcc",0) == 1 ? true : false;			
			if(!userRefUsed)
			{
				string userRefUsedStr = PlayerPrefs.GetString("urccstr",TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER","ENCRYPTION_SALT_PLACEHOLDER",0));
				userRefUsed = TALNETRO.Encryption.DecryptInt("ENCRYPTION_KEY_PLACEHOLDER","ENCRYPTION_SALT_PLACEHOLDER",userRefUsedStr) == 1 ? true : false;
			}
			
			PlatformDebugConsole.Print("**** DALRONIA SyncFromResumebefore sync user refferal code used is = " + _currentUserAppData.UsedReferralCode);
			_currentUserAppData.UsedReferralCode = userRefUsed;
			PlatformDebugConsole.Print("**** DALRONIA SyncFromResume making user refferal code used =" + _currentUserAppData.UsedReferralCode);
			
			if(_currentUserAppData.CompletedFirstTimeTutorial)
			{
				bool completedFirstTimeTutorial = PlayerPrefs.GetInt("BigTimeFirstTimeTutorial",0) == 1 ? true : false;
				PlatformDebugConsole.Print("**** DALRONIA SyncFromResume before sync CompletedFirstTimeTutorial is = " + completedFirstTimeTutorial);
				PlayerPrefs.SetInt("BigTimeFirstTimeTutorial",_currentUserAppData.CompletedFirstTimeTutorial ? 1 : 0);
				Constants.IS_FIRST_TIME_TUTORIAL = false;
				PlatformDebugConsole.Print("**** DALRONIA SyncFromResume making CompletedFirstTimeTutorial =" + _currentUserAppData.CompletedFirstTimeTutorial);
			}
			
			if(_currentUserAppData.ReceivedTicketsForGames != "null")
			{
				string[] receivedArray = _currentUserAppData.ReceivedTicketsForGames.Split(',');
				PlatformDebugConsole.Print("**** DALRONIA SyncFromResume making receivedArray " + receivedArray);
				if(receivedArray.Length > 0)
				{
					for(int i = 0; i < receivedArray.Length; i++)
					{
						PlatformOfferRewardsManager.Instance.updateReceivedTickets(receivedArray[i]);
					}
				}
			}
			
			if(_currentUserAppData.UserChallengesData != null) 
			{
				PlatformDebugConsole.Print("**** DALRONIA SyncFromResume _currentUserAppData.UserChallengesData.Count " + _currentUserAppData.UserChallengesData.Count);
				PlatformDebugConsole.Print("**** DALRONIA SyncFromResume About to Update challenges");
				if(Constants.SINGLE_GAME_PLATFORM)
				{
					PlatformPanelManager.Instance.UpdateChallengesWithSharedKey();
				}
				else
				{
					SceneManager.Instance.UpdateChallengesWithSharedKey();
				}
			}
			_serverIsAhead = IsServerTimeAhead(_currentUserAppData.LastServerUserInfoData);
			
			if(_serverIsAhead)
			{
				_dataReadyToUse = true;
				return;
			}
			
			PlatformDebugConsole.Print("**** DALRONIA SyncFromResume Syncing with sharedData ");
			//StripPanel
			ForegroundManager.Instance.stripPanel.SetUserData(_currentUserAppData.userInfoData,_currentUserAppData.userRefInfoData,_currentUserAppData.userDailyInfoData);
			ForegroundManager.Instance.stripPanel.SetPlayerData(_currentUserAppData.userInfoData);
			// Keeps the encrypted draw points in step with the merged credit.
			PlayerProfile.DrawPoints = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", _currentUserAppData.userInfoData.currentCredit);

			ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
			ForegroundManager.Instance.stripPanel.UpdateLevelBar();
			if(ForegroundManager.Instance.stripPanel.Online != null)
			{
				ForegroundManager.Instance.stripPanel.Online.UpdateStripPanel();
			}
			
			// -1 means no bank tickets are recorded.
			if(_currentUserAppData.BankTickets != -1)
			{
				BankTicketsNeedUpdate = true;
			}
			
			_dataReadyToUse = true;
		}
	}
	
	/// <summary>
	/// Runs every frame, but updateData returns early until a sync sets _dataReadyToUse.
	/// </summary>
	void Update() 
	{
		updateData();
	}
	
	void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			PlatformDebugConsole.Print("**** DALRONIA PlatformSharedDataManager OnApplicationPause");
			// The record is refreshed before it is written, so the file holds the latest state.
			// Clearing _dataReadyToUse afterwards stops Update and saves until the next sync.
			updateData();
			saveData();
			_pausedManager = true;
			_dataReadyToUse = false;
		}
		else
		{
			if(_pausedManager)
			{
				PlatformDebugConsole.Print("**** DALRONIA PlatformSharedDataManager OnApplicationResume");
				// On resume the file is reopened and reloaded. Reloaded records merge into the
				// existing list through updateDataFromResume rather than replacing it.
				initializeService();
				loadData();
				SyncFromResume();
				_pausedManager = false;
			}
		}
	}
	
	/// <summary>
	/// Restores login keys from the current record. It does nothing when a user ID is already
	/// stored. Email users always count as complete, while Facebook users count only if the local
	/// Facebook flag is set.
	/// </summary>
	public bool AutomaticallyLogInCurrentUser()
	{
		bool userIsFull = false;
		if(PlayerPrefs.GetString("BigTimeUserID", string.Empty) != string.Empty)
			return userIsFull;

		if(_currentUserAppData != null)
		{
			if(_currentUserAppData.UserType == LOGIN_TYPE.FACEBOOK.ToString())
			{
				_currentUserAppData.FacebookUser = true; //Keep this as meta data for later

				PlayerPrefs.SetString("BigTimeGuestID", string.Empty);
				PlayerPrefs.SetInt("BigTimePlayerHasAgreedToTerms", 1);
				LoginManager.Instance.AgreementComplete = true;
				if(PlayerPrefs.GetInt("BigTimeFacebookUser",0) == 1)
				{
					userIsFull = true;
				}
				else
				{
					userIsFull = false;
				}
			}
			else if(_currentUserAppData.UserType == LOGIN_TYPE.EMAIL.ToString())
			{
				EmailInfo tempEInfo = new EmailInfo();
				tempEInfo.email = _currentUserAppData.UserEmail;
				tempEInfo.password = _currentUserAppData.UserPass;

				PlayerPrefs.SetString("BigTimeEmail", _currentUserAppData.UserEmail);
				PlayerPrefs.SetString("BigTimePassword", _currentUserAppData.UserPass);
				PlayerPrefs.SetInt("BigTimePlayerHasAgreedToTerms", 1);
				LoginManager.Instance.AgreementComplete = true;
				userIsFull = true;
			}
		}
			
		// The four login keys are copied only for a complete user. SetCurrentUser reads the same
		// keys after the next load.
		if(userIsFull)
		{
			PlayerPrefs.SetString("BigTimeAppID", _currentUserAppData.AppID);
			PlayerPrefs.SetString("BigTimeAppToken", _currentUserAppData.AppToken);
			PlayerPrefs.SetString("BigTimeUserID", _currentUserAppData.UserID);
			PlayerPrefs.SetString("BigTimeUserAccessToken", _currentUserAppData.AccessToken);
		}
		
		return userIsFull;
	}
	
	/// <summary>
	/// BoosterExpireTime must parse as "MM/dd/yyyy HH:mm:ss". A "null" value makes ParseExact
	/// throw, so the sync paths check expiry first.
	/// </summary>
	public void AutomaticallyAssignBoosterFromCurrentUser()
	{
		PlatformDebugConsole.Print("**** DALRONIA AutomaticallyAssignBoosterFromCurrentUser");
		if(_currentUserAppData != null)
		{
			Booster booster = new Booster();
			booster.Active = true;
			booster.Type = (BoosterType)_currentUserAppData.BoosterType;
            booster.ExpirationTime = DateTime.ParseExact( _currentUserAppData.BoosterExpireTime,"MM/dd/yyyy HH:mm:ss",null);
			PlatformDebugConsole.Print("**** DALRONIA setting remaining booster time to " + booster.ExpirationTime);
			booster.Influence = _currentUserAppData.BoosterInfluence;


			// The old cached booster type is cleared before the new booster replaces it.
			PlayerPrefs.DeleteKey("BigTimeOfflineBoosterCache");
			
			BoosterManager.Instance.ActiveBooster = booster;
			
			if (BoosterManager.Instance.ActiveBooster != null)
			{
				// offline boosters need to be timer based
				PlayerPrefs.SetInt("BigTimeOfflineBoosterCache", (int)BoosterManager.Instance.ActiveBooster.Type);
				OfflineCache.Instance.SaveBoosterOnly("bigtime-offline");
			}
		}
	}
	
	public bool HasAchievedLevel(long level)
	{
		if(_currentUserAppData != null && level <= _currentUserAppData.LastLevel)
		{
			return true;
		}
		return false;
	}	
	
	/// <summary>
	/// Requires a current user.
	/// </summary>
	public void SetLastLevel(long level)
	{
		_currentUserAppData.LastLevel = level;
	}
	
	/// <summary>
	/// Writes "null" as the current ID before clearing the record, so the next load does not pick
	/// this user. The write is skipped while data is not ready.
	/// </summary>
	public void LogOutCurrentUser()
	{
		_currentUserID = "null";
		saveData();
		_currentUserAppData = null;
	}
	
	public bool IsAFacebookUser()
	{
		if(_currentUserAppData != null)
			return _currentUserAppData.FacebookUser;
		return false;
	}
	
	//Internal
	void AddNewOrExistingSharedUserData(SharedAppData newSharedData)
	{
		if(newSharedData != null)
		{
			if(_sharedAppDataList != null && _sharedAppDataList.Count > 0)
			{
				SharedAppData curSharedData = null;
				for(int i = 0; i < _sharedAppDataList.Count; i++)
				{
					if(newSharedData.UserID == _sharedAppDataList[i].UserID)
					{
						curSharedData = _sharedAppDataList[i];
						// Pushes i past the end to leave the loop at the first match.
						i += _sharedAppDataList.Count;
					}
				}
				if(curSharedData != null)
				{										
					//Merge
					curSharedData.updateDataFromResume(newSharedData);
				}
				else
				{
					_sharedAppDataList.Add(newSharedData);
					PlatformDebugConsole.Print("**** DALRONIA PlatformSharedDataManager AddNewOrExistingSharedUserData loaded user " + _sharedAppDataList.Count + " with info " + _sharedAppDataList[_sharedAppDataList.Count-1].GetSharedInformation());
				}
			}
			else
			{		
				_sharedAppDataList.Add(newSharedData);
				PlatformDebugConsole.Print("**** DALRONIA PlatformSharedDataManager AddNewOrExistingSharedUserData loaded user " + _sharedAppDataList.Count + " with info " + _sharedAppDataList[_sharedAppDataList.Count-1].GetSharedInformation());
			}
		}
		else
		{
			PlatformDebugConsole.Print("**** DALRONIA PlatformSharedDataManager AddNewOrExistingSharedUserData new user is null");
		}
		newSharedData = null;
	}
	
	public void RefreshCurrentUserWithServerDataForDraw()
	{
		if(_currentUserAppData != null)
		{			
			_currentUserAppData.UseServerDataAsMaster();
			PlayerProfile.DrawPoints = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", _currentUserAppData.userInfoData.currentCredit);

			ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
			ForegroundManager.Instance.stripPanel.UpdateLevelBar();
		}
	}
	
	public Dictionary<string, int> GetUserChallengesData()
	{
		if(_currentUserAppData != null)
			return _currentUserAppData.UserChallengesData;
		return null;
	}
}
