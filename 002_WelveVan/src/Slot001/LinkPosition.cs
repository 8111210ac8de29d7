/// <summary>
/// Part of a linked symbol, one that covers several rows of a reel: which cell of it a SlotSymbol is.
/// </summary>
public enum LinkPosition
{
	None = 0
}
