using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenge title on the star bar, showing the current challenge of a game.
/// </summary>
public class ChallengeStarTitleSprite : MonoBehaviour
{
	public Text title;

	public void ShowChallenge(GameId gameId)
	{
		if (title != null)
			title.text = gameId.ToString();
	}
}
