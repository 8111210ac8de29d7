using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Adds a booster and starts it; the answer is a SimpleActBooster.
	/// </summary>
	public class AddAndActivateBooster : NetworkRequest
	{
		private string _boosterType;

		private string _userId;

		private string _accessToken;

		public AddAndActivateBooster(REST restType, string url, string boosterType, string userId, string accessToken, bool needToken = true) : base(restType, url, needToken)
		{
			_boosterType = boosterType;
			_userId = userId;
			_accessToken = accessToken;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			AddField("boosterName", _boosterType);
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
