using System;

namespace LanlaTix
{
	/// <summary>
	/// One ad network entry from the "admed" section.
	/// </summary>
	[Serializable]
	public class Mediation
	{
		public string name;
		public string typeId;
		public float ecpm;
		public string created;
	}
}
