using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Asks the server to send a password reset to this email.
	/// </summary>
	public class ResetPassword : BasicRequest
	{
		private string _resetEmail;

		public ResetPassword(REST restType, string url, string resetEmail, bool needToken = true) : base(restType, url, needToken)
		{
			_resetEmail = resetEmail;
		}

		protected override void Initialize()
		{
			AddField("email", _resetEmail);
		}
	}
}
