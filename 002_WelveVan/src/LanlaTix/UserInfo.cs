using System;

namespace LanlaTix
{
	/// <summary>
	/// First entry of the user answer: tickets, bank, level and name. lastUpdate reads as
	/// "yyyy-MM-dd HH:mm:ss".
	/// </summary>
	[Serializable]
	public struct UserInfo
	{
		public string name;
		public string lastName;
		public long currentCredit;
		public long bankCredit;
		public long lifetimeCredit;
		public string level;
		public long minLevel;
		public long maxLevel;
		public int currentBooster;
		public bool dailyDealViewed;
		public string lastUpdate;
	}
}
