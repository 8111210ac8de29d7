using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the average ticket count of the players and keeps it with the pots.
	/// </summary>
	public class GetAvgTickets : NetworkRequest
	{
		public GetAvgTickets(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
		}

		protected override void Initialize()
		{
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				long average;
				if (long.TryParse(_responseData, out average))
					Pots.Instance.AvgTicket = average;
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

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
	}
}
