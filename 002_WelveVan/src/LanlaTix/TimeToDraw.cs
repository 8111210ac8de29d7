using System;

namespace LanlaTix
{
	/// <summary>
	/// Countdown to the next draw. Either count is -1 when it is not running.
	/// </summary>
	[Serializable]
	public class TimeToDraw
	{
		public string potName;
		public string targetDraw;
		public int timeLeftInSeconds;
		public int timeLeftInSecondsToAnnouncement;

		public TimeToDraw() : this(string.Empty, string.Empty, -1, -1)
		{
		}

		public TimeToDraw(string potName, string targetDraw, int timeLeftInSeconds, int timeLeftInSecondsToAnnouncement)
		{
			this.potName = potName;
			this.targetDraw = targetDraw;
			this.timeLeftInSeconds = timeLeftInSeconds;
			this.timeLeftInSecondsToAnnouncement = timeLeftInSecondsToAnnouncement;
		}
	}
}
