// Stands in for the Facebook SDK for Unity's FB class: logged in only while AccessToken.CurrentAccessToken is set.
namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}
	}
}
