using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Links the logged-in account to the current Facebook user; the answer is a User with a
	/// new token.
	/// </summary>
	public class SwitchToFacebook : TokenRequest
	{
		private string _email;

		public SwitchToFacebook(REST restType, string url, string email, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
			_email = email;
		}

		protected override void Initialize()
		{
			base.Initialize();
			if (Facebook.Unity.AccessToken.CurrentAccessToken != null)
			{
				AddField("fbId", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
				AddField("fbToken", Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
			}
			// A guest has no email.
			if (!string.IsNullOrEmpty(_email))
				AddField("email", _email);
		}
	}
}
