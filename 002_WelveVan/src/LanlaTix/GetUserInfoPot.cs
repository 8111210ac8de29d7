using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the pot, countdown and user sections: a map of section name to data.
	/// </summary>
	public class GetUserInfoPot : TokenRequest
	{
		public GetUserInfoPot(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
		}
	}
}
