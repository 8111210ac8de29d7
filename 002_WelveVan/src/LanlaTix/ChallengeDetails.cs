using System;

namespace LanlaTix
{
	/// <summary>
	/// A challenge from the "specialE" section: the event name and how often it was done.
	/// </summary>
	[Serializable]
	public class ChallengeDetails
	{
		public string eventName;
		public int times;
	}
}
