using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Logs in the Facebook user in the url with the current Facebook token, taking over the
	/// guest account when a guest id is given; the answer is a User.
	/// </summary>
	public class LoginFB : BasicRequest
	{
		private string _guestId;

		public LoginFB(REST restType, string url, string guestId, bool needToken = true) : base(restType, url, needToken)
		{
			_guestId = guestId;
		}

		protected override void Initialize()
		{
			AddField("fbToken", Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
			if (!string.IsNullOrEmpty(_guestId))
				AddField("guestId", _guestId);
		}
	}
}
