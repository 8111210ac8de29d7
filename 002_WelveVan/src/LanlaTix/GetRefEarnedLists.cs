using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the referrals that earned the user tickets, a JSON list passed on as it is.
	/// </summary>
	public class GetRefEarnedLists : TokenRequest
	{
		public GetRefEarnedLists(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
		}
	}
}
