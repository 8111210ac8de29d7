using System;

namespace LanlaTix
{
	/// <summary>
	/// The login answer: the user's id and access token, the guest id of a guest account, and
	/// whether terms were accepted and the tutorial seen (1 or 0).
	/// </summary>
	[Serializable]
	public class User
	{
		public string userId;
		public string token;
		public string guestId;
		public int policyAccepted;
		public int tutorialviewed;
	}
}
