using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Submits a score for a game; the answer is that game's leaderboard, a list of
	/// LeaderboardScore.
	/// </summary>
	public class AddUserScoreLB : NetworkRequest
	{
		private string _accessToken;

		private string _score;

		private string _salt;

		private string _userId;

		private string _gameId;

		public AddUserScoreLB(REST restType, string url, string accessToken, string score, string salt, string userId, string gameId, bool needToken = true) : base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_score = score;
			_salt = salt;
			_userId = userId;
			_gameId = gameId;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			AddField("score", _score);
			AddField("gameId", _gameId);
			AddField("hash", RequestHash.Get(_userId + _gameId + _score + _salt));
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
	}
}
