using System;

namespace TALNETRO
{
	/// <summary>
	/// UTC time stamps in seconds since 1970-01-01 (Unix time).
	/// </summary>
	public static class Utilities
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Seconds since 1970-01-01 UTC, with the fraction of the current second.
		/// </summary>
		public static double GetUTCTimeStamp()
		{
			return (DateTime.UtcNow - Epoch).TotalSeconds;
		}

		/// <summary>
		/// The time stamp of the start of the current UTC hour, in whole seconds.
		/// </summary>
		public static long GetUTCTimeStampOnlyHour()
		{
			long seconds = (long)GetUTCTimeStamp();
			return seconds - (seconds % 3600);
		}
	}
}
