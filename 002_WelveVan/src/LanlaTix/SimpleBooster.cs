using System;

namespace LanlaTix
{
	/// <summary>
	/// The user's active booster: its name, seconds left and ticket multiplier.
	/// </summary>
	[Serializable]
	public class SimpleBooster
	{
		public string name;
		public long expiry;
		public float times;
	}
}
