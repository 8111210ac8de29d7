using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the user sections refreshed after a game: a map of section name to data.
	/// </summary>
	public class GetUserInfoEnd : TokenRequest
	{
		public GetUserInfoEnd(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
		}
	}
}
