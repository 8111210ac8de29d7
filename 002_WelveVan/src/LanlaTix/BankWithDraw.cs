using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Moves tickets from the bank back to the user's tickets: the same fields as BankDeposit,
	/// sent to the withdraw url.
	/// </summary>
	public class BankWithDraw : BankDeposit
	{
		public BankWithDraw(REST restType, string url, string bankAmount, string salt, string userId, string accessToken, bool needToken = true) : base(restType, url, bankAmount, salt, userId, accessToken, needToken)
		{
		}
	}
}
