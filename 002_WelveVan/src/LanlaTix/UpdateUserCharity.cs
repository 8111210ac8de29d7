using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Sets the charity the user supports.
	/// </summary>
	public class UpdateUserCharity : NetworkRequest
	{
		private string _charityName;

		private string _accessToken;

		private string _charityID;

		public UpdateUserCharity(REST restType, string url, string charityName, string accessToken, string charityID, bool needToken = true) : base(restType, url, needToken)
		{
			_charityName = charityName;
			_accessToken = accessToken;
			_charityID = charityID;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			AddField("charityName", _charityName);
			AddField("charityId", _charityID);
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
