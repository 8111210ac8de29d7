using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Adds the user's like to the winner in the url.
	/// </summary>
	public class LikeWinner : NetworkRequest
	{
		private string _accessToken;

		private string _winnerUserId;

		private string _page;

		public LikeWinner(REST restType, string url, string accessToken, string winnerUserId, string page, bool needToken = true) : base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_winnerUserId = winnerUserId;
			_page = page;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			AddField("winnerUserId", _winnerUserId);
			if (!string.IsNullOrEmpty(_page))
				AddField("page", _page);
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			else
			{
				if (OnCallFailed != null)
					OnCallFailed(_restType, false);
			}
		}

		protected override void ResponseStatus412()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}

		protected override void ResponseStatusFailed()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
	}
}
