using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Asks the server to send a password reset to this email.
	/// </summary>
	public class ResetPassword : NetworkRequest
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
