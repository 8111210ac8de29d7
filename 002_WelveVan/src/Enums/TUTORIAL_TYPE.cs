/// <summary>
/// Gesture a tutorial finger shows. The help data names it as text, parsed ignoring case.
/// </summary>
public enum TUTORIAL_TYPE
{
	TAP = 0,
	HOLD = 1,
	DRAG = 2,
	SWIPE = 3
}
