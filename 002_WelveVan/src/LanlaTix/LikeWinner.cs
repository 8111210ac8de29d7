using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Adds the user's like to the winner in the url.
	/// </summary>
	public class LikeWinner : TokenRequest
	{
		private string _winnerUserId;

		private string _page;

		public LikeWinner(REST restType, string url, string accessToken, string winnerUserId, string page, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
			_winnerUserId = winnerUserId;
			_page = page;
		}

		protected override void Initialize()
		{
			base.Initialize();
			AddField("winnerUserId", _winnerUserId);
			// The page field is left out when it is null or empty.
			if (!string.IsNullOrEmpty(_page))
				AddField("page", _page);
		}

		/// <summary>
		/// Having no internet counts as a plain failure for this request, so it goes to CallFailed.
		/// </summary>
		protected override void ResponseStatusNoInternet()
		{
			CallFailed();
		}
	}
}
