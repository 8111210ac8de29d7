using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Adds the tickets of an app bonus event (count times the event's value).
	/// </summary>
	public class AddAppBonusCredit : NetworkRequest
	{
		private string _accessToken;

		private string _eventId;

		private string _salt;

		private string _userId;

		private string _num;

		private string _gameId;

		private string _refCode;

		public AddAppBonusCredit(REST restType, string url, string accessToken, string eventId, string salt, string userId, string num, string gameId, string refCode, bool needToken = true) : base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_eventId = eventId;
			_salt = salt;
			_userId = userId;
			_num = num;
			_gameId = gameId;
			_refCode = refCode;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			AddField("eventId", _eventId);
			AddField("num", _num);
			AddField("gameId", _gameId);
			AddField("hash", RequestHash.Get(_userId + _eventId + _num + _salt));
			if (!string.IsNullOrEmpty(_refCode))
				AddField("refCode", _refCode);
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
