using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenge title on the star bar, showing the current challenge of a game.
/// </summary>
public class ChallengeStarTitleSprite : MonoBehaviour
{
	public Text title;

	private GameId _gameId;

	public GameId gameId
	{
		get { return _gameId; }
	}

	public void ShowChallenge(GameId gameId)
	{
		_gameId = gameId;
		if (title != null)
			title.text = gameId.ToString();
	}
}
