/// <summary>
/// The platform's scenes. INTRO is first, so a scene manager that has not switched yet reports the
/// intro scene it starts in.
/// </summary>
public enum SCENE
{
	INTRO = 0,
	LOGIN = 1,
	MAIN = 2,
	GAME = 3,
	DAILY = 4
}
