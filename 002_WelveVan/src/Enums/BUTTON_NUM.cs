/// <summary>
/// Buttons of a dialog popup: NONE lets the dialog data decide, ONE forces a single button.
/// </summary>
public enum BUTTON_NUM
{
	NONE = 0,
	ONE = 1
}
