// Stands in for the game's REST server: the ticket value of each credit event it knows.
using System.Collections.Generic;

namespace GameServer
{
	/// <summary>
	/// Tickets per unit of each event: the client's own TicketEvent table plus two that the client
	/// only learns from the server. Unknown events are worth 1.
	/// </summary>
	public static class EventTable
	{
		public static readonly Dictionary<string, long> Credits = new Dictionary<string, long>(TicketEvent.Events)
		{
			{ "AdVideoWatch-Daily-Display", 10 },
			{ "user_bonus_sp01", 500 },
		};
	}
}
