using UnityEngine;

/// <summary>
/// The challenge stars under a game icon.
/// </summary>
public class StarBar : MonoBehaviour
{
	private GameId _gameId;

	public GameId gameId
	{
		get { return _gameId; }
	}

	public void ShowChallenge(GameId gameId)
	{
		_gameId = gameId;
		ChallengeStarTitleSprite title = GetComponentInChildren<ChallengeStarTitleSprite>(true);
		if (title != null)
			title.ShowChallenge(gameId);
	}
}
