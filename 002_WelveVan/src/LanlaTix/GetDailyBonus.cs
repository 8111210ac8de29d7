using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Asks for today's bonus. The answer is a DailyInfo; code 1 means it was already taken
	/// today and is passed on as "DAILY_USED".
	/// </summary>
	public class GetDailyBonus : NetworkRequest
	{
		private string _accessToken;

		public GetDailyBonus(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, needToken)
		{
			_accessToken = accessToken;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			else if (_responseCode == 1)
			{
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, "DAILY_USED");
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
