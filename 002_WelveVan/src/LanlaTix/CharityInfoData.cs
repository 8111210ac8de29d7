using System;

namespace LanlaTix
{
	/// <summary>
	/// One charity from the charity list, with the tickets given to it so far.
	/// </summary>
	[Serializable]
	public class CharityInfoData
	{
		public string id;
		public string name;
		public long currentCredit;
	}
}
