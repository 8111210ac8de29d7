using System;

namespace LanlaTix
{
	/// <summary>
	/// The first entry of the charity answer. The client only stores it.
	/// </summary>
	[Serializable]
	public struct CharityStatus
	{
	}
}
