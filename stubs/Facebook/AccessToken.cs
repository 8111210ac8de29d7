// Stands in for the Facebook SDK for Unity's AccessToken: none until a test sets CurrentAccessToken.
namespace Facebook.Unity
{
	public class AccessToken
	{
		public AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}

		public static AccessToken CurrentAccessToken { get; set; }

		public string TokenString { get; private set; }

		public string UserId { get; private set; }
	}
}
