using System;

/// <summary>
/// The parts of a Slot that its screen talks to.
/// </summary>
[Serializable]
public class SlotRefs
{
	public SlotCredits credits = new SlotCredits();
}
