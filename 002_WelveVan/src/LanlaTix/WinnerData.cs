using System;

namespace LanlaTix
{
	/// <summary>
	/// One draw winner as the winner list returns it. created reads as "yyyy-MM-dd HH:mm:ss".
	/// </summary>
	[Serializable]
	public class WinnerData
	{
		public string winnerId;
		public string winnerUserId;
		public int winnerType;
		public int likes;
		public string levelName;
		public long winnerTotalCreditAtDraw;
		public long drawActualAmount;
		public string blurb;
		public string created;
		public string fbId;
		public string winnerImage;
		public string winnerName;
		public string winnerLastName;
		public string country;
	}
}
