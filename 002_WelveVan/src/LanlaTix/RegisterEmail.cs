using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Creates an email account for the email in the url, taking over the guest account when a
	/// guest id is given; the answer is a User.
	/// </summary>
	public class RegisterEmail : BasicRequest
	{
		private string _name;

		private string _lastName;

		private string _password;

		private string _guestId;

		public RegisterEmail(REST restType, string url, string name, string lastName, string password, string guestId, bool needToken = true) : base(restType, url, needToken)
		{
			_name = name;
			_lastName = lastName;
			_password = password;
			_guestId = guestId;
		}

		protected override void Initialize()
		{
			AddField("name", _name);
			AddField("lastName", _lastName);
			AddField("password", _password);
			// A user who never played as a guest has no guest id, so the field is left out.
			if (!string.IsNullOrEmpty(_guestId))
				AddField("guestId", _guestId);
		}

		protected override void ResponseRefused()
		{
			LoginEmailFailed();
		}
	}
}
