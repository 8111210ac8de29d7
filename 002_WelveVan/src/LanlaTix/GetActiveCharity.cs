using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the charities: an array of the CharityStatus and a CharityInfoData array.
	/// </summary>
	public class GetActiveCharity : BasicRequest
	{
		public GetActiveCharity(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
		}
	}
}
