using System;

namespace LanlaTix
{
	/// <summary>
	/// Second entry of the user answer: the user's own referral code.
	/// </summary>
	[Serializable]
	public class UserRefInfo
	{
		public string personalRefCode;
	}
}
