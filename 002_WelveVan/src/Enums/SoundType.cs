/// <summary>
/// Audio channel of a sound: background music or a sound effect.
/// </summary>
public enum SoundType
{
	MUSIC = 0,
	SFX = 1
}
