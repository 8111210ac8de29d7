using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Moves tickets from the bank back to the user's tickets.
	/// </summary>
	public class BankWithDraw : NetworkRequest
	{
		private string _bankAmount;

		private string _salt;

		private string _userId;

		private string _accessToken;

		public BankWithDraw(REST restType, string url, string bankAmount, string salt, string userId, string accessToken, bool needToken = true) : base(restType, url, needToken)
		{
			_bankAmount = bankAmount;
			_salt = salt;
			_userId = userId;
			_accessToken = accessToken;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			AddField("amount", _bankAmount);
			AddField("hash", RequestHash.Get(_userId + _bankAmount + _salt));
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
