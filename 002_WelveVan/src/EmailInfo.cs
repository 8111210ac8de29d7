/// <summary>
/// Email and password of an email login; left empty, LoginManager takes the stored ones.
/// </summary>
public class EmailInfo
{
	public string email = string.Empty;
	public string password = string.Empty;
}
