/// <summary>
/// State of the slot machine: ready for a spin, spinning, or showing the wins of the last spin.
/// </summary>
public enum SlotState
{
	ready = 0,
	spinning = 1,
	playingwins = 2
}
