using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Uses another player's referral code; both get the referral tickets.
	/// </summary>
	public class EnterReferralCode : NetworkRequest
	{
		private string _refCode;

		private string _accessToken;

		private string _refFbId;

		public EnterReferralCode(REST restType, string url, string refCode, string accessToken, string refFbId, bool needToken = true) : base(restType, url, needToken)
		{
			_refCode = refCode;
			_accessToken = accessToken;
			_refFbId = refFbId;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			AddField("refCode", _refCode);
			if (!string.IsNullOrEmpty(_refFbId))
				AddField("refFbId", _refFbId);
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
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
