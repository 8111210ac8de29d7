/// <summary>
/// The text of a tutorial help step, per language.
/// </summary>
public struct GameHelpText
{
	public string en;
}
