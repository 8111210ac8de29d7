// Stands in for the Facebook SDK for Unity's FB class: logged in only while AccessToken.CurrentAccessToken is set; a share is logged, no dialog opens.
namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void ShareLink(System.Uri contentURL, string contentTitle, string contentDescription, System.Uri photoURL)
		{
			UnityEngine.Debug.Log("FB: ShareLink " + contentURL + " " + contentTitle + " - " + contentDescription + " " + photoURL);
		}
	}
}
