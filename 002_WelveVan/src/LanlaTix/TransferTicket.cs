using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Converts this many tickets into cash.
	/// </summary>
	public class TransferTicket : NetworkRequest
	{
		private string _accessToken;

		private string _salt;

		private string _userId;

		private string _amount;

		public TransferTicket(REST restType, string url, string accessToken, string salt, string userId, string amount, bool needToken = true) : base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_salt = salt;
			_userId = userId;
			_amount = amount;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			AddField("amount", _amount);
			AddField("hash", RequestHash.Get(_userId + _amount + _salt));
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
