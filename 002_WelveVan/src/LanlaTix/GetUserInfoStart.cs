using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets everything the client needs after login: a map of section name (events, adsdist,
	/// admed, pot, countdown, charities, summ, specialE, user) to data.
	/// </summary>
	public class GetUserInfoStart : NetworkRequest
	{
		private string _eventType;

		private string _accessToken;

		public GetUserInfoStart(REST restType, string url, string eventType, string accessToken, bool needToken = true) : base(restType, url, needToken)
		{
			_eventType = eventType;
			_accessToken = accessToken;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			AddField("eventType", _eventType);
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
