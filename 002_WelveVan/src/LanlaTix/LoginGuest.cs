using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Logs in the guest account of this device; the answer is a User.
	/// </summary>
	public class LoginGuest : NetworkRequest
	{
		public LoginGuest(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
		}

		protected override void Initialize()
		{
			AddField("udid", NetworkCommunication.Instance.GetUniqueIdentifier());
			AddField("secret", GetSecret());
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
