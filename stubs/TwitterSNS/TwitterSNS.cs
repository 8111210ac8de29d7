// Stands in for the TwitterSNS plug-in: nobody ever signs in and nothing is posted; each call is logged.
public class TwitterSNS
{
	private static TwitterSNS _instance;

	private TwitterSNS()
	{
	}

	public static TwitterSNS Instance()
	{
		if (_instance == null)
		{
			_instance = new TwitterSNS();
		}
		return _instance;
	}

	public void Login()
	{
		UnityEngine.Debug.Log("TwitterSNS: Login");
	}

	public void Logout()
	{
		UnityEngine.Debug.Log("TwitterSNS: Logout");
	}

	public bool IsUserLoggedIn()
	{
		return false;
	}

	public void PostMessage(string message)
	{
		UnityEngine.Debug.Log("TwitterSNS: PostMessage " + message);
	}

	public void PostMessage(string message, string url)
	{
		UnityEngine.Debug.Log("TwitterSNS: PostMessage " + message + " " + url);
	}

	public void PostScreenShot(string description)
	{
		UnityEngine.Debug.Log("TwitterSNS: PostScreenShot " + description);
	}

	public void PostImage(byte[] image, string description)
	{
		UnityEngine.Debug.Log("TwitterSNS: PostImage " + (image == null ? 0 : image.Length) + " bytes, " + description);
	}

	public void FollowUser(string userName)
	{
		UnityEngine.Debug.Log("TwitterSNS: FollowUser " + userName);
	}
}
