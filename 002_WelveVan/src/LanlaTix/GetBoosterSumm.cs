using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the active booster as a SimpleBooster. Code 1 means none is active, which is
	/// neither a success nor an error.
	/// </summary>
	public class GetBoosterSumm : TokenRequest
	{
		public GetBoosterSumm(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode != 1)
				base.ResponseStatus200();
		}
	}
}
