using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Records that the user has seen the tutorial.
	/// </summary>
	public class TutorialSaw : TokenRequest
	{
		public TutorialSaw(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
		}

		protected override void ResponseStatusNoInternet()
		{
			CallFailed();
		}
	}
}
