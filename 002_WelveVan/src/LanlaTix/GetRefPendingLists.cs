using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the user's pending invitations, a JSON list passed on as it is.
	/// </summary>
	public class GetRefPendingLists : TokenRequest
	{
		public GetRefPendingLists(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
		}
	}
}
