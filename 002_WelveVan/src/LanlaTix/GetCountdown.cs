using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the countdown to the next draw, an array of TimeToDraw.
	/// </summary>
	public class GetCountdown : BasicRequest
	{
		public GetCountdown(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
		}

		protected override void ResponseStatusNoInternet()
		{
			CallFailed();
		}
	}
}
