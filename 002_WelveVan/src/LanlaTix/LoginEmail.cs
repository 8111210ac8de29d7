using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Logs in with the email in the url and this password; the answer is a User. A refused
	/// login clears the stored user and shows the matching popup.
	/// </summary>
	public class LoginEmail : NetworkRequest
	{
		private string _password;

		public LoginEmail(REST restType, string url, string password, bool needToken = true) : base(restType, url, needToken)
		{
			_password = password;
		}

		protected override void Initialize()
		{
			AddField("password", _password);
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
				LoginEmailFailed();
			}
		}

		protected override void ResponseStatus412()
		{
			LoginEmailFailed();
		}

		protected override void ResponseStatusFailed()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
	}
}
