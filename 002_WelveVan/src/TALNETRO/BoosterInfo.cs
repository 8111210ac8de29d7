namespace TALNETRO
{
	/// <summary>
	/// Boosters granted while offline: 5 minutes per tier step; SUPER doubles tickets, MEGA triples,
	/// EPIC quadruples (the values the booster popups show).
	/// </summary>
	public static class BoosterInfo
	{
		public const long EXPIRE_SUPER_OFFLINE = 300;
		public const long EXPIRE_MEGA_OFFLINE = 300;
		public const long EXPIRE_EPIC_OFFLINE = 300;
		public const int INFLUENCE_SUPER_OFFLINE = 2;
		public const int INFLUENCE_MEGA_OFFLINE = 3;
		public const int INFLUENCE_EPIC_OFFLINE = 4;
	}
}
