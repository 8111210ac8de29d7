using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the user's data: an array of UserInfo, UserRefInfo and UserDailyInfo.
	/// </summary>
	public class GetUserInfo : TokenRequest
	{
		public GetUserInfo(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
		}
	}
}
