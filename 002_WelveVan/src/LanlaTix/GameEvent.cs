using System;

namespace LanlaTix
{
	/// <summary>
	/// A ticket event from the "events" section: its name, the tickets it is worth, and a
	/// free text value ("true"/"false" for DeviceRefUsed).
	/// </summary>
	[Serializable]
	public class GameEvent
	{
		public string name;
		public long credit;
		public string description;
	}
}
