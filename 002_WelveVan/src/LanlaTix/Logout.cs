using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Ends the session of the logged-in user on the server.
	/// </summary>
	public class Logout : TokenRequest
	{
		public Logout(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
		}

		protected override void ResponseStatusNoInternet()
		{
			CallFailed();
		}
	}
}
