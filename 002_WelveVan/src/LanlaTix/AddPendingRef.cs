using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Records the friends the user invited, as names.
	/// </summary>
	public class AddPendingRef : NetworkRequest
	{
		private string _accessToken;

		private string _nameAndLastNames;

		public AddPendingRef(REST restType, string url, string accessToken, string nameAndLastNames, bool needToken = true) : base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_nameAndLastNames = nameAndLastNames;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			AddField("names", _nameAndLastNames);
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
