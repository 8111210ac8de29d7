using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Moves tickets from the user's tickets into the bank.
	/// </summary>
	public class BankDeposit : HashedRequest
	{
		private string _bankAmount;

		public BankDeposit(REST restType, string url, string bankAmount, string salt, string userId, string accessToken, bool needToken = true) : base(restType, url, accessToken, salt, userId, needToken)
		{
			_bankAmount = bankAmount;
		}

		protected override void Initialize()
		{
			base.Initialize();
			AddAmount(_bankAmount);
		}
	}
}
