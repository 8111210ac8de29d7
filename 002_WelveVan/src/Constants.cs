#define BIG_TIME
using UnityEngine;
using System;
using System.Linq;

using Newtonsoft.Json;
using SmartLocalization;

using LanlaTix;
using TALNETRO;

public static class Constants
{
	public static readonly bool IS_DRAGON = false;
	
	public static readonly bool HAS_CHARITY = false;
	
	public static int COUNT_SOCIALTEXT = 0;
	public static int INVITE_LIMIT = 3;
	
	#region SceneName
	public static class SceneName
	{
		public const string INTRO = "Intro";
		public const string MAIN = "Main";
		public const string GAME = "Game";
		public const string DAILY = "DailyBonus";	
	}
	#endregion

	#region KeyData
	public const string KEY_1 = "YOUR_KEY_1";
	public const string KEY_2 = "YOUR_KEY_2";
	#endregion

	#region Keys
	public const string OFF_LINE_ENCRYPT = "YOUR_OFFLINE_KEY";

	public const string CHARACTER_KEY_1 = "YOUR_CHARACTER_KEY_1";
	public const string CHARACTER_KEY_2 = "YOUR_KEY_1";
	
	#endregion
	
	#region Project Setting
	public const bool DEBUG = false;
	public const string VERSION = "2.7.2";
	public const string BUILD_VERSION = "2.7.2";
	public const int ANDROID_BUILDVERSON_CODE = 89;
	public const string APPLE_BUILD_NUMBER = "1.0.0";
	public const int BUNDLE_VERSION = 13;
	public const int ASSET_VERSION = 1;
	
	public const string PRODUCT_NAME = "talnetro-games";
	
	public const string BA_CHALLENGE = "eid_1969-Challenge";
	public const string BB_CHALLENGE = "CrazyCrane-Challenge";				// Crazy Crane
	public const string DD_CHALLENGE = "DynamicDash-Challenge";				// Dynamic Dash
	public const string GG_CHALLENGE = "GustyGrove-Challenge";				// Gusty Grove
	public const string KC_CHALLENGE = "PipeStripes-Challenge";
	
	public const string CC_CHALLENGE = "ChronoCombine-Challenge";
	public const string CS_CHALLENGE = "WelveVan-Challenge";
	public const string GAG_CHALLENGE = "GalacticGateways-Challenge";
	public const string RR_CHALLENGE = "RoverRanger-Challenge";
	public const string SS_CHALLENGE = "SimpleStrider-Challenge";
	public const string DED_CHALLENGE = "DepthDodge-Challenge";
	public const string OO_CHALLENGE = "OuterOrbit-Challenge";
	public const string TR_CHALLENGE = "TerraRova-Challenge";
	public const string TV_CHALLENGE = "ThrustVector-Challenge";
	public const string TOR_CHALLENGE = "TotalRecall-Challenge";
	public const string G2048_CHALLENGE = "Game2048-Challenge";
	public const string STACK_CHALLENGE = "GameStack-Challenge";
	public const string TENTEN_CHALLENGE = "GameTenTen-Challenge";
	public const string BLISSFUL_CHALLENGE = "GameBuckets-Challenge";	// Blissful Blobs
	public const string CQ_CHALLENGE = "GameCounterQuest-Challenge";
	public const string JB_CHALLENGE = "GameJazzBall-Challenge";
	public const string BRAINBATTLE_CHALLENGE = "GameBrainBattle-Challenge";
	public const string MANNEQUIN_CHALLENGE = "GameMannequinChallenge-Challenge";
	public const string SABERSLASH_CHALLENGE = "GameSaberSlash-Challenge";

	public static DateTime SCHEDULED_DRAW_DATE;

	#endregion
	
	#region Kiip Rewards
	public const string KIIP_WIN_0 = "ticket_0";
	public const string KIIP_WIN_1 = "ticket_1";
	public const string KIIP_WIN_1K = "ticket_1K";
	public const string KIIP_WIN_5K = "ticket_5K";
	public const string KIIP_WIN_10K = "ticket_10K";
	public const string KIIP_WIN_20K = "ticket_20K";
	public const string KIIP_WIN_50K = "ticket_50K";
	public const string KIIP_WIN_100K = "ticket_100K";

	public const string KIIP_LVL_1K = "level_1k";
	public const string COMBO = "combo";
	#endregion
	
	#region BigTime
	public const int MAX_NAME_CHAR = 27;

	public const string NORMAL = "Normal";
	public const string HIGHTLIGHTED = "Highlighted";
	public const string PRESSED = "Pressed";
	public const string DISABLED = "Disabled";
		
	public const string ALERT_TITLE = "Love Big Time?";
	public const string ALERT_TEXT = "Give us a great review in the app store!";

	public const string ALERT_IN_TITLE = "Would you like {0} free tickets and ${1}?";
	public const string ALERT_IN_TEXT = "Invite {0} - For every friend who joins get {1} tickets and ${2}!";
	
	public const string LAST_SCHEDULED_DRAW_DATE_KEY = "lsdd";
	public const string SLOTS_NO_CONNECTION = "Sorry we were unable to connect to the server. Please connect to the internet to play slots.";
	public const string DRAW_NO_BANK = "The bank is offline for 15 minutes around the draw time. All will be up and running again soon. Good luck tonight!";
	public const string DRAW_NO_WALLET = "The wallet is offline for 15 minutes around the draw time. All will be up and running again soon. Good luck tonight!";
	public const int DEFAULT_DRAW_DATE_YEAR = 1970;
	
	public const string FB_GRAPH_LINK = "https://graph.facebook.com/";
	public const string FB_IMAGE_LINK = "/picture?type=";
	public const string FB_LARGE = "large";
	public const string FB_MEDIUM = "normal";
	public const string FB_SMALL = "small";
	
	public const string OPEN = "Open";
	public const string CLOSED = "Closed";
	public const string STAY = "Stay";
	public const string IDLE = "Idle";
	
	public const string FOREGROUND = "ForegroundCanvas";
	public const string MIDGROUND = "MidgroundCanvas";
	public const string BACKGROUND = "BackgroundCanvas";
	public const int MAX_LOCAL_LEVEL = 5000;
	
	
	public const string DAILY_USED = "DAILY_USED";
	
	public const string REF_EVENT = "user_referral";
	public const string REF_GAME_NAME = "Referral";
	public const string REF_PR_EVENT = "user_bonus";
	public const string REF_PR_GAME_NAME = "Bonus";

	public const int SECONDS_BTW_DRAW = 10;
	public const int MAX_TRIES = 5;
	#endregion
	
	#region Store-Facebook
	public const string PACKAGE = "com.fenletra.bigtime";
	public const string APPLE_ID = "YOUR_BIGTIME_APPLE_APP_ID";
	public const string ANDROID_ID = "com.fenletra.bigtime";
	public const string RULE = "/wgw/rules";
	public const string SHARE_FB_IMAGE = "https://www.fenletra.example/talnetro/s/img/game_BT.jpg";
	public const string SHARE_CODE = "https://www.fenletra.example/wgw/ref?code=";
	#endregion

	public const string CONTEST_HEADER = "BigTimeContestHeader";
	public const string CONTEST_BODY = "BigTimeContestBody";
	public const string REVIEW_KEY = "BigTimeUserReview";
	public const string SAW_REVIEW_KEY = "BigTimeUserSawReviewPopup";
	public const string INVITE_POPUP_KEY = "BigTimeUserInvitePopup";
	public const string SAW_INVITE_POPUP_KEY = "BigTimeUserSawInvitePopup";
	public const string DAILY_BONUS_MULTIPLY = "BigTimeDailyBonusMultiply";
	public const string LIKE_TALNETRO = "BigTimeLikeTALNETRO";
	public const string OFFLINE_TIME_KEY = "BigTimeLikeTALNETRO";
	public const string BIG_TIME_GAME_UNLOCK = "BigTimeGameUnlock";
	public const string BIG_TIME_IN_GAME_TUT = "BigTimeInGameTutorial";
	public const string BIG_TIME_FB_INVITE = "BigTimeFacebookInvite";
	public const string BG_INVITE_LIMIT = "BigTimeFacebookInviteLimit";
	
	public static float DOLLAR_PER_INVITE
	{
		get
		{
			if(string.IsNullOrEmpty(_encryptedDollarPerInvite))
			{
				_encryptedDollarPerInvite = PlayerPrefs.GetString("BigTimeReferCashAmout", string.Empty);
				
				if(string.IsNullOrEmpty(_encryptedDollarPerInvite))
				{
					SetDollarPerInvite(0.1f);
					return 0.1f;
				}
			}

			return TALNETRO.Encryption.DecryptFloat(KEY_1, KEY_2, _encryptedDollarPerInvite);
		}
	}
	
	public static void SetDollarPerInvite(float dollar)
	{
		_encryptedDollarPerInvite = TALNETRO.Encryption.Encrypt(KEY_1, KEY_2, dollar);
		PlayerPrefs.SetString("BigTimeReferCashAmout", _encryptedDollarPerInvite);
	}
	
	public static string OS
	{
		get
		{
			#if UNITY_IPHONE
			return "iPhone";
			#else
			return "Android";
			#endif
		}
	}
	
	public static string PLATFORM
	{
		get
		{
			if(_platform == string.Empty)_platform = Constant.PLATFORM.ToString();	
			return _platform;
		}
	}

	public static int LV_FLORA
	{
		get
		{
			if(_unlockLVFloraInt <= 0)
			{
				if(UnlockLVFlora == null)return 5;

				_unlockLVFloraInt = TALNETRO.Encryption.DecryptInt(CHARACTER_KEY_1, KEY_1, UnlockLVFlora);
			}
			return _unlockLVFloraInt;
		}
	}

	public static int LV_BOADY
	{
		get
		{
			if(_unlockLVBoadyInt <= 0)
			{
				if(UnlockLVBoady == null)return UPDATE_SOCIALTEXT_LIMIT;

				_unlockLVBoadyInt = TALNETRO.Encryption.DecryptInt(CHARACTER_KEY_1, KEY_1, UnlockLVBoady);
			}
			return _unlockLVBoadyInt;
		}
	}

	public static int LV_GEORGE
	{
		get
		{
			if(_unlockLVGeorgeInt <= 0)
			{
				if(UnlockLVGeorge == null)return 30;

				_unlockLVGeorgeInt = TALNETRO.Encryption.DecryptInt(CHARACTER_KEY_1, KEY_1, UnlockLVGeorge);
			}
			return _unlockLVGeorgeInt;
		}
	}

	public static int LV_AYCE
	{
		get
		{
			if(_unlockLVAyceInt <= 0)
			{
				if(UnlockLVAyce == null)return 50;

				_unlockLVAyceInt = TALNETRO.Encryption.DecryptInt(CHARACTER_KEY_1, KEY_1, UnlockLVAyce);
			}
			return _unlockLVAyceInt;
		}
	}

	public static int LV_LUNA
	{
		get
		{
			if(_unlockLVLunaInt <= 0)
			{
				if(UnlockLVLuna == null)return 75;

				_unlockLVLunaInt = TALNETRO.Encryption.DecryptInt(CHARACTER_KEY_1, KEY_1, UnlockLVLuna);
			}
			return _unlockLVLunaInt;
		}
	}

	public static int LV_POPS
	{
		get
		{
			if(_unlockLVPopsInt <= 0)
			{
				if(UnlockLVPops == null)return 100;

				_unlockLVPopsInt = TALNETRO.Encryption.DecryptInt(CHARACTER_KEY_1, KEY_1, UnlockLVPops);
			}
			return _unlockLVPopsInt;
		}
	}

	public static int LV_CELESTE
	{
		get
		{
			if(_unlockLVCelesteInt <= 0)
			{
				if(UnlockLVCeleste == null)return 125;
				
				_unlockLVCelesteInt = TALNETRO.Encryption.DecryptInt(CHARACTER_KEY_1, KEY_1, UnlockLVCeleste);
			}
			return _unlockLVCelesteInt;
		}
	}

	public static int LV_PHIL
	{
		get
		{
			if(_unlockLVPhilInt <= 0)
			{
				if(UnlockLVPhil == null)return 150;

				_unlockLVPhilInt = TALNETRO.Encryption.DecryptInt(CHARACTER_KEY_1, KEY_1, UnlockLVPhil);
			}
			return _unlockLVPhilInt;
		}
	}

	public static int LV_NOLYC
	{
		get
		{
			if(_unlockLVNolycInt <= 0)
			{
				if(UnlockLVNolyc == null)return 175;

				_unlockLVNolycInt = TALNETRO.Encryption.DecryptInt(CHARACTER_KEY_1, KEY_1, UnlockLVNolyc);
			}
			return _unlockLVNolycInt;
		}
	}

	public static int LV_DOGE
	{
		get
		{
			if(_unlockLVDogeInt <= 0)
			{
				if(UnlockLVDoge == null)return 200;
	
				_unlockLVDogeInt = TALNETRO.Encryption.DecryptInt(CHARACTER_KEY_1, KEY_1, UnlockLVDoge);
			}
			return _unlockLVDogeInt;
		}
	}

	private static int _unlockLVFloraInt;
	private static int _unlockLVBoadyInt;
	private static int _unlockLVGeorgeInt;
	private static int _unlockLVAyceInt;
	private static int _unlockLVLunaInt;
	private static int _unlockLVPopsInt;
	private static int _unlockLVCelesteInt;
	private static int _unlockLVPhilInt;
	private static int _unlockLVNolycInt;
	private static int _unlockLVDogeInt;

	public static string UnlockLVFlora;
	public static string UnlockLVBoady;
	public static string UnlockLVGeorge;
	public static string UnlockLVAyce;
	public static string UnlockLVLuna;
	public static string UnlockLVPops;
	public static string UnlockLVCeleste;
	public static string UnlockLVPhil;
	public static string UnlockLVNolyc;
	public static string UnlockLVDoge;

	private static string _encryptedDollarPerInvite = string.Empty;

	private static string _platform = string.Empty;

	public static CashData CASH_DATA;

	public static AdShowList AD_LISTS;

	public static Winner CURRENT_TALNETRO;

	public static TimeToDraw TIME_TO_DRAW = new TimeToDraw();

	public static int MAX_CHARITY = 4;
	public static int VIDEO_TO_WATCH = 10;
	public static int INVITE_TICKET_AMOUNT = 2500;

	public static bool IS_REF_DEVICE_USED = false;
	public static bool IS_DRAWING = false;
	public static bool IS_ANNOUNCEMENT = false;
	public static bool IS_SET_CHALLENGE = false;
	public static bool IS_REGISTER = false;
	public static bool IS_POT_LOADED = false;

	public static bool NEED_PENDING_UPDATE = false;
	public static bool LAST_WORLD = false;
	public static bool IS_DAILY_COUNTDOWN = false;
	public static bool IS_FIRST_PLAY = true;
	public static bool IS_FIRST_TIME_TUTORIAL = false;

	public static int CURRENT_CHARITY = 0;
	public static int SHOW_INVITE = 0;
	public static int[] CHARITY_TICKET = new int[4];
	public static float MAX_CHARITY_TICKETS = -1;

	public static bool IS_CLICK_DRAGON = false;

	public static TUTORIAL_MASK FIRST_TUTORIAL = TUTORIAL_MASK.NONE;

	public static int CURRENT_TALNETRO_PAGE = 0;

	public static DailyInfo? DAILY_INFO;
	public static CharityInfoData[] CHARITY_DATA;
	public static CharityStatus? CHARITY_STATUS;

	public static DateTime TEST_TIME;

	public static bool IsFirstLogin = false;

	public static bool IS_SEND_CACHE_DATA = false;
	public static bool NEED_SUBMIT_CREDIT = false;

	private static DialogData _dialogData;

	public static string FACEBOOK_TEXT = string.Empty;
	public static string TWITTER_TEXT = string.Empty;

	public static bool LOAD_FROM_RESOURCES = true;

	public static bool SINGLE_GAME_PLATFORM = false;
	public static int NUM_MINI_GAMES = 17;
	public static long APP_BONUS_CREDIT = 1;
	#region Dialog
	public static void LoadDialogData()
	{
		if(_dialogData == null)
		{
			var languageJson = Resources.Load(Constant.DATA_FILE_DIR + "/" + "dialog") as TextAsset;
			_dialogData = JsonConvert.DeserializeObject<DialogData>(languageJson.text);
		}
	}

	public static DialogInfo GetInfo(string key)
	{
		if(_dialogData == null)LoadDialogData();
		
		DialogInfo dialog = _dialogData.simple.SingleOrDefault(d=>d.Key.ToString() == key).Value;
		
		if(dialog == null)
			dialog = _dialogData.special.SingleOrDefault(d=>d.Key.ToString() == key).Value;
		
		return dialog;
	}
	
	public static DialogInfo GetSimpleInfo(string key)
	{
		if(_dialogData == null)LoadDialogData();

		return _dialogData.simple[key];
	}

	public static DialogInfo GetSpecialInfo(string key)
	{
		if(_dialogData == null)LoadDialogData();
		
		return _dialogData.special[key];
	}
	#endregion Dialog

	#region Voucher
	public static string LINK_CODE
	{
		get
		{
			if(PlayerProfile.userRefInfo.personalRefCode != null) return SHARE_CODE + PlayerProfile.userRefInfo.personalRefCode.ToUpper();
			else return SHARE_CODE;
		}
	}
	
	public static string REFERRAL_MSG(long ticketAmount, long drawAmount, bool includeLink = true)
	{
		string ta = TALNETRO.Conversion.AddCommas(ticketAmount);
		string da = TALNETRO.Conversion.AddCommas(drawAmount);
		
		string result;

		if(includeLink)
		{	
			string msg = LanguageManager.Instance.GetTextValue("TALNETRO.Msg.RefMsg1");
			result = LocalizedObject.GetNewString(msg, new string[]{PlayerProfile.FirstName, ta, da, LINK_CODE, (PlayerProfile.userRefInfo.personalRefCode ?? string.Empty).ToUpper()});
		}
		else
		{
			string msg = LanguageManager.Instance.GetTextValue("TALNETRO.Msg.RefMsg2");
			result = LocalizedObject.GetNewString(msg, new string[]{PlayerProfile.FirstName, ta, da, (PlayerProfile.userRefInfo.personalRefCode ?? string.Empty).ToUpper()});
		}
		
		return result;
	}
	#endregion 

	public const int LV_NUMBER = 2;
	public const int LV_INCREASE = 2;
	public const float LV_PERCENT = 0.5f;
	public const int LV_INVITE_NUM = 3;
	public const int MAX_CHALLENGE = 5;

	public const int UPDATE_SOCIALTEXT_LIMIT = 15;

	public const string BIGTIME_APPLE_ID = "YOUR_BIGTIME_APPLE_APP_ID";
	public const string BIGTIME_ANDROID_ID = "com.fenletra.bigtime";
	public const string DOUBLEDOUBLE_APPLE_ID = "YOUR_DOUBLEDOUBLE_APPLE_APP_ID";
	public const string DOUBLEDOUBLE_ANDROID_ID = "com.fenletra.doubledouble";
	public const string TOWERINGTILES_APPLE_ID = "YOUR_TOWERINGTILES_APPLE_APP_ID";
	public const string TOWERINGTILES_ANDROID_ID = "com.fenletra.toweringtiles";
	public const string OCTAGLOW_APPLE_ID = "YOUR_OCTAGLOW_APPLE_APP_ID";
	public const string OCTAGLOW_ANDROID_ID = "com.fenletra.tenten";
	public const string BLISSFULBLOBS_APPLE_ID = "YOUR_BLISSFULBLOBS_APPLE_APP_ID";
	public const string BLISSFULBLOBS_ANDROID_ID = "com.fenletra.basketball";
	public const string COUNTERQUEST_APPLE_ID = "YOUR_COUNTERQUEST_APPLE_APP_ID";
	public const string COUNTERQUEST_ANDROID_ID = "com.fenletra.counterquest";
	public const string JAZZBALL_APPLE_ID = "YOUR_JAZZBALL_APPLE_APP_ID";
	public const string JAZZBALL_ANDROID_ID = "com.fenletra.jazzball";
	public const string BRAINBATTLE_APPLE_ID = "YOUR_BRAINBATTLE_APPLE_APP_ID";
	public const string BRAINBATTLE_ANDROID_ID = "com.fenletra.brainbattle";
	public const string MANNEQUIN_APPLE_ID = "YOUR_MANNEQUIN_APPLE_APP_ID";
	public const string MANNEQUIN_ANDROID_ID = "com.fenletra.mannequin";
	public const string SUPERSLASH_APPLE_ID = "YOUR_SUPERSLASH_APPLE_APP_ID";
	public const string SUPERSLASH_ANDROID_ID = "com.fenletra.superslash";

	public const string ANDROID_ADMOB_BANNERID = "YOUR_ANDROID_ADMOB_BANNER_ID";
	public const string APPLE_ADMOB_BANNERID = "YOUR_APPLE_ADMOB_BANNER_ID";
	public const string ANDROID_ADMOB_INTERSTITIALID = "YOUR_ANDROID_ADMOB_INTERSTITIAL_ID";
	public const string APPLE_ADMOB_INTERSTITIALID = "YOUR_APPLE_ADMOB_INTERSTITIAL_ID";

	public const int APPLE_NATIVEX_ID = 0;
	public const int ANDROID_NATIVEX_ID = 0;

	public const string ANDROID_SUPERSONIC_KEY = "YOUR_ANDROID_SUPERSONIC_KEY";
	public const string APPLE_SUPERSONIC_KEY = "YOUR_APPLE_SUPERSONIC_KEY";

	public const string ONESIGNAL_APP_ID = "YOUR_ONESIGNAL_APP_ID";
	public const string GOOGLE_PROJECT_NUMBER = "YOUR_GOOGLE_PROJECT_NUMBER";

	public const float TIME_SKIP_ADD_CREDIT = 300f;
	public const float TIME_SKIP_ADD_CREDIT_ANNOUCEMENT = 900f;
}
