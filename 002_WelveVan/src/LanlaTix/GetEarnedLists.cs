using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the user's ticket history, a JSON list passed on as it is.
	/// </summary>
	public class GetEarnedLists : NetworkRequest
	{
		private string _accessToken;

		public GetEarnedLists(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, needToken)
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
