using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Logs in the guest account of this device; the answer is a User.
	/// </summary>
	public class LoginGuest : BasicRequest
	{
		public LoginGuest(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
		}

		protected override void Initialize()
		{
			AddField("udid", NetworkCommunication.Instance.GetUniqueIdentifier());
			AddField("secret", GetSecret());
		}
	}
}
