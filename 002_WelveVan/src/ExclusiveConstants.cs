using UnityEngine;

/// <summary>
/// Compile-time settings and keys for the app. C# inlines const values into calling code at compile
/// time, so code that reads a const must be rebuilt to see a new value.
/// </summary>
public static class ExclusiveConstants
{
    public const string DB_APP_VERSION = "3.2.9";
    public const string STORE_VERSION_NUM = "3.2.9"; // used to represent version of an app in stores
    /// <summary>
    /// Google Play accepts an upload only if its version code is higher than that of any build
    /// already uploaded, so raise this number for every Android release.
    /// </summary>
    public const int ANDROID_BUILD_VERSON_CODE = 209;
    public const string APPLE_BUILD_VERSON_NUMBER = "1.0.0";

    //Bundle names . . . used for the separation headers in Windows and OSX, used to separate dev, and stage, and production
    //Bundle files
    public const string PRODUCT_NAME = "talnetro-games";

    //Bundle Identifiers
    public const string PACKAGE = "com.winrgames.bigtime";

    //Apple ID if on iOS . . .
    public const string APPLE_ID = "YOUR_APPLE_APP_ID";

    //Android id if on Android
    public const string ANDROID_ID = PACKAGE;

    #region Exclusive mini game constants
    //Booleans for some modes of the exclusive
    public static bool MINI_GAME_DEV_MODE = false; // Control whether or not something is in development mode
    /// <summary>
    /// These mode flags are static fields, not consts, so other code can change them at runtime.
    /// Anything that reads them sees whatever value was last assigned.
    /// </summary>
    public static bool CAPTURE_APP_PREVIEW_MODE = false;
    public static bool CAPTURE_CROSS_PROMO_MODE = false;
    public static bool SINGLE_GAME_PLATFORM = false;
    public static bool MINI_GAME_HAS_LEVELS = false;
    public static bool MINI_GAME_LEVEL_LEADERBOARD = false;

    //Mini game component
    public const string MINIGAME_ID = "";
    public const string MINIGAME_SCORE_EVENT = "";
    public const string MINIGAME_CHARACTER_BONUS = "";
    public const string MINIGAME_CHALLENGE = "";
    public const string MINIGAME_NAME = "";

    //The number that determines which type of event the player receives when finishing the game early.
    public const int MINIGAME_REWARD_INDEX = 1;

    // Play game reward
    public const string MINIGAME_REWARD_EVENT_ID = "user_bonus_sp01";
    /// <summary>
    /// This code is the trailing part of MINIGAME_REWARD_EVENT_ID. Both are separate literals, so
    /// changing one does not change the other.
    /// </summary>
    public const string MINIGAME_REWARD_EVENT_CODE = "sp01";

    // Challenge
    public const int MINIGAME_FIRST_CHALLENGE = 0;
    public const int MINIGAME_CHALLENGE_INCREASE_BY = 0;

    // Background music
    public const string MINIGAME_BACKGROUND_MUSIC_PATH = "Audio/BGM/MiniGame/";
    public const string MINIGAME_BACKGROUND_MUSIC_FILE = "";
    #endregion

    #region Ad constants
    public const int VIDEO_AD_FREQUENCY = 4; // 0 turns off video ads (sometimes Ad services will fail, so we need this to not mess up scoring)
    public const int INTERSTITIAL_AD_FREQUENCY = 2; //0 turns off interstitial ads (sometimes Ad services will fail, so we need this to not mess up scoring)
    #endregion

    #region Talnetro App Info
    //Supersonic appkey to provide games with rewarded videos and offerwall support
    public const string ANDROID_SUPERSONIC_KEY = "YOUR_ANDROID_SUPERSONIC_KEY";
    public const string APPLE_SUPERSONIC_KEY = "YOUR_APPLE_SUPERSONIC_KEY";

    //OneSignal app ID for Talnetro push notification service
    public const string ONESIGNAL_APP_ID = "YOUR_ONESIGNAL_APP_ID";

    //Google project number from google developer console.  Used for privacy policy.
    public const string GOOGLE_PROJECT_NUMBER = "YOUR_GOOGLE_PROJECT_NUMBER";

    //Tap Research app token
    public const string ANDROID_TAPRESEARCH_TOKEN = "";
    public const string APPLE_TAPRESEARCH_TOKEN = "";

    //Soomla app key - used to get to catalogue and options.
    public const string SOOMLA_APP_KEY = "YOUR_SOOMLA_APP_KEY";

    //Kiip game specific keys (used for interstitials)
    public const string KIIP_APPLE_KEY = "YOUR_KIIP_APPLE_KEY";
    public const string KIIP_APPLE_SECRET = "YOUR_KIIP_APPLE_SECRET";
    public const string KIIP_ANDROID_KEY = "YOUR_KIIP_ANDROID_KEY";
    public const string KIIP_ANDROID_SECRET = "YOUR_KIIP_ANDROID_SECRET";

    //In Market application key - used for push notifications.  We can't use One Signal on the regular games.
    public const string INMARKET_APPLICATION_KEY = "YOUR_INMARKET_APPLICATION_KEY";
    #endregion

    //Performance related parameters.
    public const int QUALITY_MANAGER_TARGET_FRAMERATE = 60;

    /// <summary>
    /// Also a mutable static, not a const, so it can be switched at runtime.
    /// </summary>
    public static bool LOAD_FROM_RESOURCES = true;
}
