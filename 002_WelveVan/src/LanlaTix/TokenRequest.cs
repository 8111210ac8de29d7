using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// A request for the logged-in user: the user's access token is its first field. A subclass
	/// that sends more calls base.Initialize first.
	/// </summary>
	public abstract class TokenRequest : BasicRequest
	{
		private string _accessToken;

		protected TokenRequest(REST restType, string url, string accessToken, bool needToken) : base(restType, url, needToken)
		{
			_accessToken = accessToken;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
		}
	}
}
