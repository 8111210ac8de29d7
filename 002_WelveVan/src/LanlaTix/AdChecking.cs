using System;

namespace LanlaTix
{
	/// <summary>
	/// One ad placement rule from the "adsdist" section of the user start answer.
	/// </summary>
	[Serializable]
	public class AdChecking
	{
		public string typeName;
		public long levelMin;
		public long levelMax;
		public int frequency;
	}
}
