using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the user's ticket history, a JSON list passed on as it is.
	/// </summary>
	public class GetEarnedLists : TokenRequest
	{
		public GetEarnedLists(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
		}
	}
}
