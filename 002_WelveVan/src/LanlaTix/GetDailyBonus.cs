using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Asks for today's bonus. The answer is a DailyInfo; code 1 means it was already taken
	/// today and is passed on as "DAILY_USED".
	/// </summary>
	public class GetDailyBonus : TokenRequest
	{
		public GetDailyBonus(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 1)
			{
				CallSucceed("DAILY_USED");
			}
			else
			{
				base.ResponseStatus200();
			}
		}
	}
}
