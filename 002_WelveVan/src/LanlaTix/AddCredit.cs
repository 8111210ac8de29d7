using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Adds tickets: either one event (event id, count, game) or a batch of queued events joined
	/// by '&'. The count is multiplied by the event's ticket value on the server.
	/// </summary>
	public class AddCredit : HashedRequest
	{
		private string _addCreditEvents;

		private string _eventId;

		private string _num;

		private string _gameId;

		private string _refCode;

		private string _slots;

		public AddCredit(REST restType, string url, string accessToken, string addCreditEvents, string eventId, string salt, string userId, string num, string gameId, string refCode, string slots, bool needToken = true) : base(restType, url, accessToken, salt, userId, needToken)
		{
			_addCreditEvents = addCreditEvents;
			_eventId = eventId;
			_num = num;
			_gameId = gameId;
			_refCode = refCode;
			_slots = slots;
		}

		protected override void Initialize()
		{
			base.Initialize();
			if (!string.IsNullOrEmpty(_addCreditEvents))
			{
				AddField("events", _addCreditEvents);
				AddHash(_addCreditEvents);
			}
			else
			{
				AddField("eventId", _eventId);
				AddField("num", _num);
				AddField("gameId", _gameId);
				AddHash(_eventId + _num);
			}
			if (!string.IsNullOrEmpty(_refCode))
				AddField("refCode", _refCode);
			if (!string.IsNullOrEmpty(_slots))
				AddField("slots", _slots);
		}
	}
}
