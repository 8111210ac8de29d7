using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Sets the charity the user supports.
	/// </summary>
	public class UpdateUserCharity : TokenRequest
	{
		private string _charityName;

		private string _charityID;

		/// <summary>
		/// Unlike the other requests, charityName comes before accessToken, so positional callers
		/// must not swap them.
		/// </summary>
		public UpdateUserCharity(REST restType, string url, string charityName, string accessToken, string charityID, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
			_charityName = charityName;
			_charityID = charityID;
		}

		protected override void Initialize()
		{
			base.Initialize();
			AddField("charityName", _charityName);
			AddField("charityId", _charityID);
		}
	}
}
