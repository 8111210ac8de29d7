using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Adds tickets: either one event (event id, count, game) or a batch of queued events joined
	/// by '&'. The count is multiplied by the event's ticket value on the server.
	/// </summary>
	public class AddCredit : NetworkRequest
	{
		private string _accessToken;

		private string _addCreditEvents;

		private string _eventId;

		private string _salt;

		private string _userId;

		private string _num;

		private string _gameId;

		private string _refCode;

		private string _slots;

		public AddCredit(REST restType, string url, string accessToken, string addCreditEvents, string eventId, string salt, string userId, string num, string gameId, string refCode, string slots, bool needToken = true) : base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_addCreditEvents = addCreditEvents;
			_eventId = eventId;
			_salt = salt;
			_userId = userId;
			_num = num;
			_gameId = gameId;
			_refCode = refCode;
			_slots = slots;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			if (!string.IsNullOrEmpty(_addCreditEvents))
			{
				AddField("events", _addCreditEvents);
				AddField("hash", RequestHash.Get(_userId + _addCreditEvents + _salt));
			}
			else
			{
				AddField("eventId", _eventId);
				AddField("num", _num);
				AddField("gameId", _gameId);
				AddField("hash", RequestHash.Get(_userId + _eventId + _num + _salt));
			}
			if (!string.IsNullOrEmpty(_refCode))
				AddField("refCode", _refCode);
			if (!string.IsNullOrEmpty(_slots))
				AddField("slots", _slots);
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
