using UnityEngine;
using TALNETRO;

/// <summary>
/// First scene of both shells. It asks whether the device is online, logs the app in (registers
/// the device unless it already is) and asks the server for the bundle version. Scene.GetAssetBundle
/// then stores the version and has the shell load the intro assets and switch to the main scene.
/// Offline, or when the request fails, NetworkCommunication answers the built-in version, so the
/// boot goes on either way.
/// </summary>
public class IntroScene : Scene
{
	void Awake()
	{
		// The ad mediator has to listen before the first user data (which carries the mediation
		// list) arrives after login.
		AdMediator mediator = AdMediator.Instance;
	}

	void Start()
	{
		PlayerProfile.currentCharacter = (CHARACTER)System.Enum.Parse(typeof(CHARACTER), PlayerPrefs.GetString("BigTimePlayerPreferredCharacter", CHARACTER.Frendal.ToString()));
		ForegroundManager.Instance.ShowLoader();
		NetworkCommunication.Instance.CheckConnection();
	}

	/// <summary>
	/// Every connection answer while the intro is the scene starts the sequence again, which is
	/// how NetworkCommunication restarts at the intro after it has cleaned the events.
	/// </summary>
	protected override void CheckConnection(bool isConnect, REST rest)
	{
		NetworkCommunication.OnGetBundleVersion -= GetAssetBundle;
		NetworkCommunication.OnGetBundleVersion += GetAssetBundle;
		if (isConnect)
		{
			LoginManager.Instance.LoginApp(NetworkCommunication.Instance.GetAssetBundle, true);
		}
		else
		{
			NetworkCommunication.Instance.GetAssetBundle();
		}
	}

	protected override void OnLoginGameFinished()
	{
		// The player logs in from the main scene.
	}
}
