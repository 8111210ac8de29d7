using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Adds the tickets of an app bonus event (count times the event's value): a one-event
	/// AddCredit.
	/// </summary>
	public class AddAppBonusCredit : AddCredit
	{
		public AddAppBonusCredit(REST restType, string url, string accessToken, string eventId, string salt, string userId, string num, string gameId, string refCode, bool needToken = true) : base(restType, url, accessToken, null, eventId, salt, userId, num, gameId, refCode, null, needToken)
		{
		}
	}
}
