using System;

namespace LanlaTix
{
	/// <summary>
	/// One leaderboard row as the score answer returns it.
	/// </summary>
	[Serializable]
	public class LeaderboardScore
	{
		public int rank;
		public string name;
		public string lastName;
		public string fullName;
		public string fbId;
		public long score;
	}
}
