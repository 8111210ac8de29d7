using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the active booster as a SimpleBooster. Code 1 means none is active, which is
	/// neither a success nor an error.
	/// </summary>
	public class GetBoosterSumm : NetworkRequest
	{
		private string _accessToken;

		public GetBoosterSumm(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, needToken)
		{
			_accessToken = accessToken;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			else if (_responseCode != 1)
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
