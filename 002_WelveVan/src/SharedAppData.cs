using UnityEngine;
using System;
using System.Collections.Generic;
using TALNETRO;

public class SharedAppData {
	const string KEY_1 = "YOUR_SHARED_DATA_KEY";
	const string KEY_2 = "YOUR_SHARED_DATA_SALT";

	/// <summary>
	/// Keys are challenge ids and values are counts. UserChallengesData exposes this same instance,
	/// so edits made through it show up in the next serialized string.
	/// </summary>
	private Dictionary<string, int> _userChallenges = new Dictionary<string, int>();
	public Dictionary<string, int> UserChallengesData {
		get { return _userChallenges; }
	}

	/// <summary>
	/// The string "null" marks an unset text field, and -1 marks an unset long.
	/// </summary>
	public string AppID = "null";
	public string AppToken = "null";
	public string UserID = "null";
	public string AccessToken = "null";
	public string LastSaveTime = "null";
	public long DrawTickets = -1;
	public bool FollowedTwitter;
	public bool DailyViewed;
	public bool LikedFacebook;
	public int BoosterType = 0;
	public string BoosterExpireTime = "null";
	public bool UsedReferralCode = false;
	public string UserType = "null";
	public string UserEmail = "null";
	public string UserPass = "null";
	public string LastDayBoostReceived = "null";
	public int BoosterInfluence = 0;
	public long BankTickets = -1;
	public bool CompletedFirstTimeTutorial = false;
	public string QueuedTALNETROOffers = "null";
	public string RewardedTALNETROOffers = "null";
	public long LastLevel = -1;
	public long MinLevelXP = -1;
	public long MaxLevelXP = -1;
	public long LifeTimeCredit = -1;
	public string LastDayDrawServerRuledForDraw = "null";
	public string ReceivedTicketsForGames = "null";
	public string Name = "null";
	public LanlaTix.UserInfo userInfoData;
	public LanlaTix.UserRefInfo userRefInfoData;
	public LanlaTix.UserDailyInfo userDailyInfoData;
	public bool FacebookUser = false;

	/// <summary>
	/// Serialized as "key,value|" per entry with a trailing pipe. Example: {A-Challenge:3,
	/// B-Challenge:5} gives "A-Challenge,3|B-Challenge,5|". An empty dictionary gives "null".
	/// </summary>
	public string UserCompletedChallenges {
		get {
			string str = string.Empty;

			foreach (KeyValuePair<string, int> pair in _userChallenges) {
				if (pair.Key != string.Empty) {
					str += string.Empty + pair.Key + "," + pair.Value + "|";
				}
			}

			if (str != string.Empty) {
				return str;
			} else {
				return "null";
			}
		}
		// Merges into the existing entries and never removes any. For a key that already exists,
		// the larger value wins, so loading an older string cannot lower a count.
		set {
			string str = value;

			PlatformDebugConsole.Print(" set UserCompletedChallenge with this " + value);

			if (str != null && str != "null") {
				string[] challengeStrs = str.Split('|');

				for (int i = 0; i < challengeStrs.Length; i++) {
					// The trailing pipe yields an empty last piece, which is skipped here.
					if (challengeStrs[i] != null && challengeStrs[i].Length > 0 && challengeStrs[i] != string.Empty) {
						string[] data = challengeStrs[i].Split(',');

						if (data[0] != null && data[0] != string.Empty && data[1] != null && data[1] != string.Empty) {
							if (_userChallenges.ContainsKey(data[0])) {
								if (_userChallenges[data[0]] < int.Parse(data[1])) {
									_userChallenges[data[0]] = int.Parse(data[1]);
								}
							} else {
								_userChallenges.Add(data[0], int.Parse(data[1]));
							}
						}
					}
				}
			}
		}
	}

	private LanlaTix.UserInfo _serverUserInfoData;
	public LanlaTix.UserInfo LastServerUserInfoData {
		get { return _serverUserInfoData; }
	}

	private LanlaTix.UserRefInfo _serverUserRefInfoData;
	private LanlaTix.UserDailyInfo _serverUserDailyInfoData;

	/// <summary>
	/// Field order fixes the index each value is read back from in LoadInCombinedData, so add new
	/// fields only at the end. A comma inside any encrypted value would shift every later index.
	/// Booleans are written as 1 or 0.
	/// </summary>
	public string GetCombinedDataString() {
		return string.Empty +
				Encryption.Encrypt(KEY_1, KEY_2, AppID) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, AppToken) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, UserID) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, AccessToken) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, DrawTickets) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, LastSaveTime) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, FollowedTwitter == true ? 1 : 0) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, DailyViewed == true ? 1 : 0) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, LikedFacebook == true ? 1 : 0) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, BoosterType) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, BoosterExpireTime) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, UsedReferralCode == true ? 1 : 0) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, UserType) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, UserEmail) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, UserPass) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, LastDayBoostReceived) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, BoosterInfluence) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, BankTickets) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, CompletedFirstTimeTutorial == true ? 1 : 0) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, QueuedTALNETROOffers) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, RewardedTALNETROOffers) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, LastLevel) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, MinLevelXP) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, MaxLevelXP) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, LifeTimeCredit) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, LastDayDrawServerRuledForDraw) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, ReceivedTicketsForGames) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, Name) + "," +
				Encryption.Encrypt(KEY_1, KEY_2, UserCompletedChallenges) +
				string.Empty;
	}

	/// <summary>
	/// Only version "1" is read; any other version, or null or empty data, leaves every field
	/// unchanged. When the string has fewer parts than fields, the missing trailing fields keep
	/// their current values, so shorter saves still load.
	/// </summary>
	public void LoadInCombinedData(string version, string data) {
		if (version == "1" && data != null && data != string.Empty) {
			string[] dataArray = data.Split(',');

			if (dataArray.Length > 0) {
				if (dataArray[0] != null) {
					AppID = Encryption.Decrypt(KEY_1, KEY_2, dataArray[0]);
				}

				if (dataArray.Length > 1 && dataArray[1] != null) {
					AppToken = Encryption.Decrypt(KEY_1, KEY_2, dataArray[1]);
				}

				if (dataArray.Length > 2 && dataArray[2] != null) {
					UserID = Encryption.Decrypt(KEY_1, KEY_2, dataArray[2]);
				}

				if (dataArray.Length > 3 && dataArray[3] != null) {
					AccessToken = Encryption.Decrypt(KEY_1, KEY_2, dataArray[3]);
				}
 
				if (dataArray.Length > 4 && dataArray[4] != null) {
					DrawTickets = Encryption.DecryptLong(KEY_1, KEY_2, dataArray[4]);
				}

				if (dataArray.Length > 5 && dataArray[5] != null) {
					LastSaveTime = Encryption.Decrypt(KEY_1, KEY_2, dataArray[5]);
				}

				if (dataArray.Length > 6 && dataArray[6] != null) {
					FollowedTwitter = Encryption.DecryptInt(KEY_1, KEY_2, dataArray[6]) == 1 ? true : false;
				}

				if (dataArray.Length > 7 && dataArray[7] != null) {
					DailyViewed = Encryption.DecryptInt(KEY_1, KEY_2, dataArray[7]) == 1 ? true : false;
				}

				if (dataArray.Length > 8 && dataArray[8] != null) {
					LikedFacebook = Encryption.DecryptInt(KEY_1, KEY_2, dataArray[8]) == 1 ? true : false;
				}

				if (dataArray.Length > 9 && dataArray[9] != null) {
					BoosterType = Encryption.DecryptInt(KEY_1, KEY_2, dataArray[9]);
				}

				if (dataArray.Length > 10 && dataArray[10] != null) {
					BoosterExpireTime = Encryption.Decrypt(KEY_1, KEY_2, dataArray[10]);
				}

				if (dataArray.Length > 11 && dataArray[11] != null) {
					UsedReferralCode = Encryption.DecryptInt(KEY_1, KEY_2, dataArray[11]) == 1 ? true : false;
				}

				if (dataArray.Length > 12 && dataArray[12] != null) {
					UserType = Encryption.Decrypt(KEY_1, KEY_2, dataArray[12]);
				}

				if (dataArray.Length > 13 && dataArray[13] != null) {
					UserEmail = Encryption.Decrypt(KEY_1, KEY_2, dataArray[13]);
				}

				if (dataArray.Length > 14 && dataArray[14] != null) {
					UserPass = Encryption.Decrypt(KEY_1, KEY_2, dataArray[14]);
				}

				if (dataArray.Length > 15 && dataArray[15] != null) {
					LastDayBoostReceived = Encryption.Decrypt(KEY_1, KEY_2, dataArray[15]);
				}

				if (dataArray.Length > 16 && dataArray[16] != null) {
					BoosterInfluence = Encryption.DecryptInt(KEY_1, KEY_2, dataArray[16]);
				}

				if (dataArray.Length > 17 && dataArray[17] != null) {
					BankTickets = Encryption.DecryptLong(KEY_1, KEY_2, dataArray[17]);
				}

				if (dataArray.Length > 18 && dataArray[18] != null) {
					CompletedFirstTimeTutorial = Encryption.DecryptInt(KEY_1, KEY_2, dataArray[18]) == 1 ? true : false;
				}

				if (dataArray.Length > 19 && dataArray[19] != null) {
					QueuedTALNETROOffers = Encryption.Decrypt(KEY_1, KEY_2, dataArray[19]);
				}

				if (dataArray.Length > 20 && dataArray[20] != null) {
					RewardedTALNETROOffers = Encryption.Decrypt(KEY_1, KEY_2, dataArray[20]);
				}

				if (dataArray.Length > 21 && dataArray[21] != null) {
					LastLevel = Encryption.DecryptLong(KEY_1, KEY_2, dataArray[21]);
				}

				if (dataArray.Length > 22 && dataArray[22] != null) {
					MinLevelXP = Encryption.DecryptLong(KEY_1, KEY_2, dataArray[22]);
				}

				if (dataArray.Length > 23 && dataArray[23] != null) {
					MaxLevelXP = Encryption.DecryptLong(KEY_1, KEY_2, dataArray[23]);
				}

				if (dataArray.Length > 24 && dataArray[24] != null) {
					LifeTimeCredit = Encryption.DecryptLong(KEY_1, KEY_2, dataArray[24]);
				}

				if (dataArray.Length > 25 && dataArray[25] != null) {
					LastDayDrawServerRuledForDraw = Encryption.Decrypt(KEY_1, KEY_2, dataArray[25]);
				}

				if (dataArray.Length > 26 && dataArray[26] != null) {
					ReceivedTicketsForGames = Encryption.Decrypt(KEY_1, KEY_2, dataArray[26]);
				}

				if (dataArray.Length > 27 && dataArray[27] != null) {
					Name = Encryption.Decrypt(KEY_1, KEY_2, dataArray[27]);
				}

				if (dataArray.Length > 28 && dataArray[28] != null) {
					UserCompletedChallenges = Encryption.Decrypt(KEY_1, KEY_2, dataArray[28]);
				}

				// userInfoData is used without a null check, so SetUserInfoWithServer must have
				// run before any data is loaded.
				RefreshUserInfoWithData();
			}
		}
	}

	/// <summary>
	/// Tokens and the password are masked in this log text; any new secret field should be masked
	/// the same way.
	/// </summary>
	public string GetSharedInformation() {
		return "AppID = " + AppID + ", AppToken ****, UserID " + UserID + ", AccessToken ****, DrawTickets " + DrawTickets + ", BankTickets " + BankTickets + ", LastSaveTime " + LastSaveTime + ", FollowedTwitter " + FollowedTwitter + ", DailyViewed " + DailyViewed + ", LikedFacebook " + LikedFacebook + ", BoosterType " + BoosterType + ", BoosterExpireTime " + BoosterExpireTime + ", UsedReferralCode " + UsedReferralCode +
				", UserType " + UserType + ", UserEmail " + UserEmail + ", UserPass ****, LastDayBoostReceived " + LastDayBoostReceived + ", BoosterInfluence " + BoosterInfluence + ", CompletedFirstTimeTutorial " + CompletedFirstTimeTutorial +
				", QueuedTALNETROOffers " + QueuedTALNETROOffers + ", RewardedTALNETROOffers " + RewardedTALNETROOffers + ", LastLevel " + LastLevel + ", MinLevelXP " + MinLevelXP + ", MaxLevelXP " + MaxLevelXP + ", LifeTimeCredit " + LifeTimeCredit + ", LastDayDrawServerRuledForDraw " + LastDayDrawServerRuledForDraw + ", ReceivedTicketsForGames " + ReceivedTicketsForGames + ", Name " + Name + ", UserCompletedChallenges " + UserCompletedChallenges + string.Empty;
	}

	/// <summary>
	/// Also keeps the server objects in private fields, which UseServerDataAsMaster reads back
	/// later.
	/// </summary>
	public void SetUserInfoWithServer(LanlaTix.UserInfo userInfo, LanlaTix.UserRefInfo userRefInfo, LanlaTix.UserDailyInfo userDailyInfo) {
		_serverUserInfoData = userInfo;
		userInfoData = _serverUserInfoData;

		_serverUserRefInfoData = userRefInfo;
		userRefInfoData = _serverUserRefInfoData;

		_serverUserDailyInfoData = userDailyInfo;
		userDailyInfoData = _serverUserDailyInfoData;
	}

	public void MergeServerInfoWithSharedData(LanlaTix.UserInfo userInfo, LanlaTix.UserRefInfo userRefInfo, LanlaTix.UserDailyInfo userDailyInfo) {
		SetUserInfoWithServer(userInfo, userRefInfo, userDailyInfo);
		RefreshUserInfoWithData();
	}
	/// <summary>
	/// Sentinels mean "unset" and never overwrite server values: -1 for the long fields, "null" for
	/// strings, and 0 for BoosterType. DailyViewed has no sentinel and is always copied.
	/// </summary>
	private void RefreshUserInfoWithData() {
		if (DrawTickets != -1) {
			userInfoData.currentCredit = DrawTickets;
		}

		if (LastSaveTime != "null") {
			userInfoData.lastUpdate = LastSaveTime;
		}

		userInfoData.dailyDealViewed = DailyViewed;

		if (BoosterType != 0) {
			userInfoData.currentBooster = BoosterType;
		}

		if (BankTickets != -1) {
			userInfoData.bankCredit = BankTickets;
		}

		if (LastLevel != -1) {
			userInfoData.level = LastLevel.ToString();
		}

		if (MinLevelXP != -1) {
			userInfoData.minLevel = MinLevelXP;
		}

		if (MaxLevelXP != -1) {
			userInfoData.maxLevel = MaxLevelXP;
		}

		if (LifeTimeCredit != -1) {
			userInfoData.lifetimeCredit = LifeTimeCredit;
		}

		if (Name != "null") {
			// Name is stored as "first|last". "Ann|Lee" sets both names; "Ann" sets only the first
			// name.
			string[] data = Name.Split ('|');

			if (data.Length >= 1) {
				userInfoData.name = data [0];
			}

			if (data.Length >= 2) {
				userInfoData.lastName = data [1];
			}
		}
	}

	/// <summary>
	/// UserID is never taken from the resumed copy. DrawTickets and LifeTimeCredit are taken only
	/// when the incoming lifetime is at least the current one. Both checks compare against the old
	/// LifeTimeCredit, because it is only replaced at the second check. Example: current lifetime
	/// 500 and incoming 480 keep both local values; incoming 500 takes both.
	/// </summary>
	public void updateDataFromResume(SharedAppData newLoadedData) {
		if (newLoadedData != null) {
			PlatformDebugConsole.Print ("**** ROBIN SharedAppData updateDataFromResume userID " + UserID + " with info " + GetSharedInformation ()); 

			AppID = newLoadedData.AppID;
			AppToken = newLoadedData.AppToken;
			AccessToken = newLoadedData.AccessToken;

			if (newLoadedData.LifeTimeCredit >= LifeTimeCredit) {
				DrawTickets = newLoadedData.DrawTickets;
			}

			LastSaveTime = newLoadedData.LastSaveTime;
			FollowedTwitter = newLoadedData.FollowedTwitter;
			DailyViewed = newLoadedData.DailyViewed;
			LikedFacebook = newLoadedData.LikedFacebook;
			BoosterType = newLoadedData.BoosterType;
			BoosterExpireTime = newLoadedData.BoosterExpireTime;
			UsedReferralCode = newLoadedData.UsedReferralCode;
			UserType = newLoadedData.UserType;
			UserEmail = newLoadedData.UserEmail;
			UserPass = newLoadedData.UserPass ;
			LastDayBoostReceived = newLoadedData.LastDayBoostReceived;
			BoosterInfluence = newLoadedData.BoosterInfluence;
			BankTickets = newLoadedData.BankTickets;
			CompletedFirstTimeTutorial  = newLoadedData.CompletedFirstTimeTutorial;
			QueuedTALNETROOffers = newLoadedData.QueuedTALNETROOffers;
			RewardedTALNETROOffers = newLoadedData.RewardedTALNETROOffers;
			LastLevel = newLoadedData.LastLevel;
			MinLevelXP = newLoadedData.MinLevelXP;
			MaxLevelXP = newLoadedData.MaxLevelXP;

			if (newLoadedData.LifeTimeCredit >= LifeTimeCredit) {
				LifeTimeCredit = newLoadedData.LifeTimeCredit;
			}

			LastDayDrawServerRuledForDraw = newLoadedData.LastDayDrawServerRuledForDraw;
			ReceivedTicketsForGames = newLoadedData.ReceivedTicketsForGames;

			if (newLoadedData.Name != null && newLoadedData.Name != "null") {
				Name = newLoadedData.Name;
			}

			// The setter merges rather than replaces, so a challenge keeps the higher of the local
			// and resumed counts.
			if (newLoadedData.UserCompletedChallenges != null && newLoadedData.UserCompletedChallenges != "null") {
				UserCompletedChallenges = newLoadedData.UserCompletedChallenges;
			}

			PlatformDebugConsole.Print ("**** ROBIN SharedAppData updateDataFromResume userID " + UserID + " info is now .. = " + GetSharedInformation ()); 

			RefreshUserInfoWithData ();
		}
	}

	/// <summary>
	/// Runs at most once per UTC day, which is checked by comparing "yyyy-MM-dd" strings. It uses
	/// the server references stored by SetUserInfoWithServer.
	/// </summary>
	public void UseServerDataAsMaster() {
		// called when loading from server and comparing it with existing local data

		PlatformDebugConsole.Print ("**** ROBIN last day server ruled data for drawing purpose was at " + LastDayDrawServerRuledForDraw);

		string newDay = DateTime.UtcNow.ToString("yyyy-MM-dd");

		// if server ruled data was not set ever or if its a new day , set it to the latest value
		if (LastDayDrawServerRuledForDraw == "null" || newDay != LastDayDrawServerRuledForDraw) {
			userInfoData = _serverUserInfoData;
			userRefInfoData = _serverUserRefInfoData;
			userDailyInfoData = _serverUserDailyInfoData;

			// The server's credit replaces the local ticket count for the rest of the day.
			DrawTickets = userInfoData.currentCredit;

			LastDayDrawServerRuledForDraw = DateTime.UtcNow.ToString("yyyy-MM-dd");
		}
	}

	/// <summary>
	/// Returns true when a value changed that the caller should persist. ReceivedTicketsForGames
	/// and Name are updated here without raising the flag. Booster type, influence and day are only
	/// flagged as a change when the expiry time differs.
	/// </summary>
	public bool UpdateData() {
		bool needsSaving = false;

		// * check values to see if any are different from what is saved locally, it it is then update it
		long newDraw = Encryption.DecryptLong(KEY_1, "YOUR_PROFILE_SALT", PlayerProfile.DrawPoints);
		if (DrawTickets != newDraw) {
			DrawTickets = newDraw;
			PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA TICKETS SET NEEDS SAVING");
			needsSaving = true;
		}

		long newLifeTime = Encryption.DecryptLong(KEY_1, "YOUR_PROFILE_SALT", PlayerProfile.LifeTimePoints);
		if (LifeTimeCredit != newLifeTime) {
			LifeTimeCredit = newLifeTime;
			PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA LIFETICKETS SET NEEDS SAVING");
			needsSaving = true;
		}

		long newBank = Encryption.DecryptLong(KEY_1, "YOUR_PROFILE_SALT", PlayerProfile.BankTickets);
		if (BankTickets != newBank) {
			BankTickets = newBank;
			PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA BANKTICKETS SET NEEDS SAVING");
			needsSaving = true;
		}

		// A missing pref falls back to an encrypted 0, so it decrypts as "not followed". This flag
		// is one-way: it is never reset to false here.
		if (!FollowedTwitter) {
			string defaultValue = Encryption.Encrypt(KEY_1, "YOUR_TWITTER_SALT", 0);
			string decryptedVal = PlayerPrefs.GetString("btfut", defaultValue);

			int val = Encryption.DecryptInt(KEY_1, "YOUR_TWITTER_SALT", decryptedVal);
			if (val == 1) {
				FollowedTwitter = true;
				needsSaving = true;
				PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA TWITTER SET NEEDS SAVING");
			}
		}

		if (DailyViewed != PlayerProfile.IsDailyViewed) {
			DailyViewed = PlayerProfile.IsDailyViewed;
			PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA DAILYVVIEWED SET NEEDS SAVING");
			needsSaving = true;
		}

		// don't ever unannounce this as facebook liked...only do it once and forget about it
		if (!LikedFacebook) {
			// LikedFacebook is false inside this block, so a difference can only mean the pref
			// reads 1.
			bool isLiked = PlayerPrefs.GetInt("BigTimePlayerLikedUsOnFacebook", 0) == 1 ? true : false;
			if (LikedFacebook != isLiked) {
				LikedFacebook = true;
				PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA FACEBOOK SET NEEDS SAVING");
				needsSaving = true;
			}
		}

		// Type, influence and day are refreshed on every call while a booster is active, but a
		// save is only flagged when the expiry time changes.
		if(BoosterManager.Instance.ActiveBooster != null) {
			Booster boosterObject = BoosterManager.Instance.ActiveBooster;

			BoosterType = (int)boosterObject.Type;
			BoosterInfluence = boosterObject.Influence;
			LastDayBoostReceived = DateTime.UtcNow.ToString("yyyy-MM-dd");

			if(BoosterExpireTime != boosterObject.ExpirationTime.ToString()) {
				BoosterExpireTime = boosterObject.ExpirationTime.ToString();
				PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA ACTIVE BOOSTER SET NEEDS SAVING");
				needsSaving = true;
			}
		}  else {
			// Resets to the same sentinels that RefreshUserInfoWithData skips, so a cleared
			// booster does not overwrite server data.
			if (BoosterType != 0 || BoosterExpireTime != "null" || BoosterInfluence != 0) {
				BoosterType = 0;
				BoosterInfluence = 0;
				BoosterExpireTime = "null";
				PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA REMOVE BOOSTER SET NEEDS SAVING");
				needsSaving = true;
			}
		}

		// The plain int pref is checked first; the encrypted string is read only when the int pref
		// is not 1. Either source set to 1 marks the code as used, and it is never cleared here.
		if (!UsedReferralCode) {
			bool usedRef = PlayerPrefs.GetInt("urcc", 0) == 1 ? true : false;

			if (!usedRef) {
				string decValue = PlayerPrefs.GetString("urccstr", Encryption.Encrypt(KEY_1, "YOUR_PROFILE_SALT", 0));
				usedRef = Encryption.DecryptInt(KEY_1, "YOUR_PROFILE_SALT", decValue) == 1;
			}

			if (UsedReferralCode != usedRef) {
				UsedReferralCode = true;
				PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA REFERAL CODE SET NEEDS SAVING");
				needsSaving = true;
			}
		}

		// Set one-way, like the flags above.
		if (!CompletedFirstTimeTutorial) {
			int tutorialDone = PlayerPrefs.GetInt("BigTimeFirstTimeTutorial", 0);

			if (tutorialDone == 1) {
				CompletedFirstTimeTutorial = true;
				needsSaving = true;
				PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA FIRST TUT SET NEEDS SAVING");
			}
		}

		// record the games we have received drawing tickets for
		if (PlatformOfferRewardsManager.Instance.getReceivedTicketList () != null && PlatformOfferRewardsManager.Instance.getReceivedTicketList ().Count > 0 && PlatformOfferRewardsManager.Instance.getReceivedTicketListsString () != ReceivedTicketsForGames) {
			PlatformDebugConsole.Print ("**** ROBIN saving ReceivedTicketsForGames =  " + PlatformOfferRewardsManager.Instance.getReceivedTicketListsString ());	

			ReceivedTicketsForGames = PlatformOfferRewardsManager.Instance.getReceivedTicketListsString ();
		}

		// record user's name
		string tmpVal = PlayerProfile.FirstName + "|" + PlayerProfile.LastName;
		if (tmpVal != Name) {
			Name = tmpVal;
		}

		// record player's level info
		long newLastLevel = Encryption.DecryptLong (KEY_1, "YOUR_PROFILE_SALT", PlayerProfile.Level.Number);
		// Level and XP bounds only move upward. A lower value from the profile is ignored, and so
		// is a value equal to the stored one.
		if (LastLevel < newLastLevel) {
			LastLevel = newLastLevel;
			PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA LEVEL SET NEEDS SAVING");
			needsSaving = true;
		}

		long newMinLevelXP = Encryption.DecryptLong (KEY_1, "YOUR_PROFILE_SALT", PlayerProfile.Level.StartXp);
		if (MinLevelXP < newMinLevelXP) {
			MinLevelXP = newMinLevelXP;
			PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA STARTLEVEL SET NEEDS SAVING");
			needsSaving = true;
		}

		long newMaxLevelXP = Encryption.DecryptLong (KEY_1, "YOUR_PROFILE_SALT", PlayerProfile.Level.EndXp);
		if (MaxLevelXP < newMaxLevelXP) {
			MaxLevelXP = newMaxLevelXP;
			PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA MAXLEVEL SET NEEDS SAVING");
			needsSaving = true;
		}

		// record completed challenges
		Dictionary<string, int> userChallenges = new Dictionary<string, int> ();
		// The challenge source depends on the platform mode.
		if (Constants.SINGLE_GAME_PLATFORM) {
			userChallenges = PlatformPanelManager.Instance.Challenges;
		} else {
			userChallenges = SceneManager.Instance.Challenges;
		}


		if (userChallenges != null && userChallenges.Count > 0) {
			foreach (KeyValuePair<string, int> pair in userChallenges) {
				// * Daily Challenge doesn't count
				if (pair.Key.IndexOf ("-Challenge") != -1) {
					// * update with new values
					if (_userChallenges.ContainsKey (pair.Key)) {
						if (_userChallenges [pair.Key] < userChallenges [pair.Key]) {
							_userChallenges [pair.Key] = userChallenges [pair.Key];
							needsSaving = true;
						}
					} else {
						// * add new value
						_userChallenges.Add (pair.Key, pair.Value);
						needsSaving = true;
					}
				}
			}

			// needsSaving may already be true from earlier checks, so this log can appear even
			// when no challenge changed.
			if (needsSaving == true) {
				PlatformDebugConsole.Print ("**** ROBIN saving UserCompletedChallenges =  " + UserCompletedChallenges);	
			}
		}

		// * Save has been flagged
		if (needsSaving == true) {
			PlatformDebugConsole.Print ("**** ROBIN SHAREDAPPDATA NEEDS SAVING");
			// The timestamp is UTC and is only written when something was flagged.
			string localDate = DateTime.UtcNow.ToString("yyyy-MM-dd");
			string localTime = DateTime.UtcNow.ToString("HH:mm:ss");
			LastSaveTime = "" + localDate + " " + localTime + ""; // "2015-08-24 17:32:25"
		}

		return needsSaving;
	}
}
