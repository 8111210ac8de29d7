using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Logs in with the email in the url and this password; the answer is a User. A refused
	/// login clears the stored user and shows the matching popup.
	/// </summary>
	public class LoginEmail : BasicRequest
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

		protected override void ResponseRefused()
		{
			LoginEmailFailed();
		}
	}
}
