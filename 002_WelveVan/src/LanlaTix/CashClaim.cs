using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Claims this cash amount to the given email; it becomes pending on the server.
	/// </summary>
	public class CashClaim : NetworkRequest
	{
		private string _accessToken;

		private string _email;

		private string _salt;

		private string _userId;

		private string _amount;

		public CashClaim(REST restType, string url, string accessToken, string email, string salt, string userId, string amount, bool needToken = true) : base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_email = email;
			_salt = salt;
			_userId = userId;
			_amount = amount;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			AddField("email", _email);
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
