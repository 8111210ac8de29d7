/// <summary>
/// One entry of Resources TALNETRO/Data/character (JSON): the names of the character's icons.
/// </summary>
public class CharacterData
{
	public string icon;
	public string unlockIcon;
}
