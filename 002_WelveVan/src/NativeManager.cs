using UnityEngine;

/// <summary>
/// Bridge to the device's native side: notification permission, push registration and native alert
/// results. The native side answers by sending OnAlert and OnRegisterAndroidPush to the
/// NativeManager object. With no native side (editor, desktop) notifications are off and no push
/// token comes.
/// </summary>
public class NativeManager : MonoBehaviour
{
	public delegate void AlertEvent(bool isSucceed, int id);
	public delegate void RegisterAndroidPushEvent(string token);

	/// <summary>
	/// A native alert closed: whether its confirm button was pressed, and the alert's id.
	/// </summary>
	public static event AlertEvent alertEvent;
	public static event RegisterAndroidPushEvent onRegisterAndroidPush;

	private static NativeManager _instance;

	public static NativeManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(NativeManager)) as NativeManager;

				if (_instance == null)
				{
					var nativeManager = new GameObject("NativeManager");
					_instance = nativeManager.AddComponent<NativeManager>();
					DontDestroyOnLoad(nativeManager);
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Whether the player allows notifications; false when there is no native side to ask.
	/// </summary>
	public bool IsNoticationEnabled()
	{
		return false;
	}

	/// <summary>
	/// Starts push registration with the sender (project) number. The token is returned when the
	/// native side has one at once, otherwise "" and it comes later through onRegisterAndroidPush.
	/// </summary>
	public string InitPushNotificationAndroid(string projectNumber)
	{
		PlatformDebugConsole.Print("NativeManager.InitPushNotificationAndroid " + projectNumber);
		return string.Empty;
	}

	/// <summary>
	/// From the native side: "id,1" when the alert was confirmed, "id,0" when it was not.
	/// </summary>
	public void OnAlert(string message)
	{
		string[] parts = message.Split(',');
		int id;
		if (parts.Length == 2 && int.TryParse(parts[0], out id) && alertEvent != null)
		{
			alertEvent(parts[1] == "1", id);
		}
	}

	/// <summary>
	/// From the native side: the push token.
	/// </summary>
	public void OnRegisterAndroidPush(string token)
	{
		if (onRegisterAndroidPush != null)
		{
			onRegisterAndroidPush(token);
		}
	}
}
