/// <summary>
/// How the player logs in. The name (ToString) is stored as the saved user type.
/// </summary>
public enum LOGIN_TYPE
{
	GUEST = 0,
	EMAIL = 1,
	FACEBOOK = 2,
	REGISTER_EMAIL = 3
}
