/// <summary>
/// Corner where the first-time tutorial's robot stands.
/// </summary>
public enum ROBOT_POS
{
	BOTTOM_LEFT = 0,
	BOTTOM_RIGHT = 1
}
