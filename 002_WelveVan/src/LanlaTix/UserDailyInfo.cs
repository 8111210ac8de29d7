using System;

namespace LanlaTix
{
	/// <summary>
	/// Third entry of the user answer. The client keeps it with the user data and reads no field.
	/// </summary>
	[Serializable]
	public class UserDailyInfo
	{
	}
}
