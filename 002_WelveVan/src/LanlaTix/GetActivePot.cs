using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the active pots, an array of PotData.
	/// </summary>
	public class GetActivePot : BasicRequest
	{
		public GetActivePot(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
		}
	}
}
