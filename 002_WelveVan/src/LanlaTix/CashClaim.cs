using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Claims this cash amount to the given email; it becomes pending on the server.
	/// </summary>
	public class CashClaim : HashedRequest
	{
		private string _email;

		private string _amount;

		public CashClaim(REST restType, string url, string accessToken, string email, string salt, string userId, string amount, bool needToken = true) : base(restType, url, accessToken, salt, userId, needToken)
		{
			_email = email;
			_amount = amount;
		}

		protected override void Initialize()
		{
			base.Initialize();
			AddField("email", _email);
			AddAmount(_amount);
		}
	}
}
