using System;

namespace LanlaTix
{
	/// <summary>
	/// The day's bonus: a ticket amount (50, 100, 1000) or a booster family (2 super, 3 mega,
	/// 4 epic), and its multiplier.
	/// </summary>
	[Serializable]
	public struct DailyInfo
	{
		public TYPE type;
		public int amount;
		public int multiplier;

		public enum TYPE
		{
			CREDIT,
			BOOSTER
		}
	}
}
