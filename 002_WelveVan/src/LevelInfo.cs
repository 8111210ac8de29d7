/// <summary>
/// The player's level: number and the lifetime points where it starts and ends, each encrypted.
/// </summary>
public class LevelInfo
{
	public string Number = string.Empty;
	public string StartXp = string.Empty;
	public string EndXp = string.Empty;
}
