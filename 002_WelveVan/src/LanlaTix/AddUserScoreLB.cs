using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Submits a score for a game; the answer is that game's leaderboard, a list of
	/// LeaderboardScore.
	/// </summary>
	public class AddUserScoreLB : HashedRequest
	{
		private string _score;

		private string _gameId;

		public AddUserScoreLB(REST restType, string url, string accessToken, string score, string salt, string userId, string gameId, bool needToken = true) : base(restType, url, accessToken, salt, userId, needToken)
		{
			_score = score;
			_gameId = gameId;
		}

		protected override void Initialize()
		{
			base.Initialize();
			AddField("score", _score);
			AddField("gameId", _gameId);
			AddHash(_gameId + _score);
		}
	}
}
