/*
 * Asks for the game's sharing text for an optional user id; a missing connection counts as a
 * failed call.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the text used when sharing the game.
	/// </summary>
	public class SocialText : BasicRequest
	{
		private string _userId;

		public SocialText(REST restType, string url, string userId, bool needToken = true) : base(restType, url, needToken)
		{
			_userId = userId;
		}

		protected override void Initialize()
		{
			// A null or empty id leaves the userId field out of the request.
			if (!string.IsNullOrEmpty(_userId))
				AddField("userId", _userId);
		}

		protected override void ResponseStatusNoInternet()
		{
			CallFailed();
		}
	}
}
