using System;

namespace LanlaTix
{
	/// <summary>
	/// The booster just activated: its name, seconds left and ticket multiplier.
	/// </summary>
	[Serializable]
	public class SimpleActBooster
	{
		public string boosterName;
		public long expiry;
		public float times;
	}
}
