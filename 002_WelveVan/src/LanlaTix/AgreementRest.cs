using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Records that the user accepted the terms, with the birthday given.
	/// </summary>
	public class AgreementRest : NetworkRequest
	{
		private string _accessToken;

		private string _birthday;

		public AgreementRest(REST restType, string url, string accessToken, string birthday, bool needToken = true) : base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_birthday = birthday;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			AddField("birthday", _birthday);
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
