using UnityEngine;

/// <summary>
/// Opens store pages: the App Store on iPhone, Google Play elsewhere.
/// </summary>
public static class OpenAppStore
{
	private static bool IsIPhone
	{
		get { return Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	/// <summary>
	/// The store page of the app with the given App Store id / Android package.
	/// </summary>
	public static void Open(string appStoreId, string bundleId)
	{
		if (IsIPhone)
		{
			Application.OpenURL("itms-apps://itunes.apple.com/app/id" + appStoreId);
		}
		else
		{
			Application.OpenURL("market://details?id=" + bundleId);
		}
	}

	/// <summary>
	/// The store page of another of the maker's games.
	/// </summary>
	public static void MoreGames(string appStoreId, string bundleId)
	{
		Open(appStoreId, bundleId);
	}

	/// <summary>
	/// The store's review page of this app. reviewKey is the PlayerPrefs key under which the caller
	/// records the player's answer.
	/// </summary>
	public static void RateApp(string reviewKey, string appStoreId, string bundleId)
	{
		if (IsIPhone)
		{
			Application.OpenURL("itms-apps://itunes.apple.com/app/id" + appStoreId + "?action=write-review");
		}
		else
		{
			Application.OpenURL("market://details?id=" + bundleId);
		}
	}
}
