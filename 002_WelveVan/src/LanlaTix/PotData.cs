using System;

namespace LanlaTix
{
	/// <summary>
	/// An active pot. targetDraw reads as "yyyy-MM-dd HH:mm:ss.f" (UTC).
	/// </summary>
	[Serializable]
	public class PotData
	{
		public string name;
		public string type;
		public long potMaxAmount;
		public string targetDraw;
		public int nextDrawCyclePerDays;
	}
}
