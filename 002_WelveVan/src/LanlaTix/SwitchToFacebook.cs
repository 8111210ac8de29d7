using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Links the logged-in account to the current Facebook user; the answer is a User with a
	/// new token.
	/// </summary>
	public class SwitchToFacebook : NetworkRequest
	{
		private string _email;

		private string _accessToken;

		public SwitchToFacebook(REST restType, string url, string email, string accessToken, bool needToken = true) : base(restType, url, needToken)
		{
			_email = email;
			_accessToken = accessToken;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			if (Facebook.Unity.AccessToken.CurrentAccessToken != null)
			{
				AddField("fbId", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
				AddField("fbToken", Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
			}
			// A guest has no email.
			if (!string.IsNullOrEmpty(_email))
				AddField("email", _email);
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			else
			{
				if (OnCallFailed != null)
					OnCallFailed(_restType, false);
			}
		}

		protected override void ResponseStatus412()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}

		protected override void ResponseStatusFailed()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
	}
}
