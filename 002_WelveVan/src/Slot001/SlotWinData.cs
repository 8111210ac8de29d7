using System;

/// <summary>
/// One win of a spin: a paying line, or the bonus (lineNumber -1, nothing paid).
/// </summary>
[Serializable]
public class SlotWinData
{
	/// <summary>Index of the won line in Slot.lines; -1 for the bonus.</summary>
	public int lineNumber;
	/// <summary>Credits paid: the set's pay for the matched symbols times the bet per line.</summary>
	public int paid;
}
