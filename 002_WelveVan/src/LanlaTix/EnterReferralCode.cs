/*
 * Sends a referral code with the user's token, and adds the referrer's Facebook id only when one
 * is given.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Uses another player's referral code; both get the referral tickets.
	/// </summary>
	public class EnterReferralCode : TokenRequest
	{
		private string _refCode;

		private string _refFbId;

		public EnterReferralCode(REST restType, string url, string refCode, string accessToken, string refFbId, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
			_refCode = refCode;
			_refFbId = refFbId;
		}

		protected override void Initialize()
		{
			base.Initialize();
			AddField("refCode", _refCode);
			// A null or empty Facebook id leaves that field out, so a referral by code alone sends
			// only refCode.
			if (!string.IsNullOrEmpty(_refFbId))
				AddField("refFbId", _refFbId);
		}
	}
}
