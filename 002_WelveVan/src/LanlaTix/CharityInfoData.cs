using System;

namespace LanlaTix
{
	/// <summary>
	/// One charity from the charity list, with the tickets given to it so far.
	/// </summary>
	[Serializable]
	public class CharityInfoData
	{
		public long currentCredit;
	}
}
