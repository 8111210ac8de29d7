using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the latest draw winners, a list of WinnerData.
	/// </summary>
	public class GetWinners : BasicRequest
	{
		private int _winnerNum;

		private int _page;

		private string _userId;

		public GetWinners(REST restType, string url, int winnerNum, int page, string userId, bool needToken = true) : base(restType, url, needToken)
		{
			_winnerNum = winnerNum;
			_page = page;
			_userId = userId;
		}

		protected override void Initialize()
		{
			AddField("num", _winnerNum.ToString());
			// The num field is always sent, zero included. The page field is sent only when it is
			// above zero, and userId only when it is non-empty.
			if (_page > 0)
				AddField("page", _page.ToString());
			if (!string.IsNullOrEmpty(_userId))
				AddField("userId", _userId);
		}
	}
}
