using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the average ticket count of the players and keeps it with the pots.
	/// </summary>
	public class GetAvgTickets : BasicRequest
	{
		public GetAvgTickets(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				long average;
				if (long.TryParse(_responseData, out average))
					Pots.Instance.AvgTicket = average;
			}
			base.ResponseStatus200();
		}

		protected override void ResponseStatusNoInternet()
		{
			CallFailed();
		}
	}
}
