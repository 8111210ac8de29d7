using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the countdown to the next draw, an array of TimeToDraw.
	/// </summary>
	public class GetCountdown : NetworkRequest
	{
		public GetCountdown(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
		}

		protected override void Initialize()
		{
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

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
	}
}
