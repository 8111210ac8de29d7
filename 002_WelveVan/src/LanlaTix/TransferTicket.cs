using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Converts this many tickets into cash.
	/// </summary>
	public class TransferTicket : HashedRequest
	{
		private string _amount;

		public TransferTicket(REST restType, string url, string accessToken, string salt, string userId, string amount, bool needToken = true) : base(restType, url, accessToken, salt, userId, needToken)
		{
			_amount = amount;
		}

		protected override void Initialize()
		{
			base.Initialize();
			// The amount is passed on as the caller's string, unparsed, after the base fields.
			AddAmount(_amount);
		}
	}
}
