using UnityEngine;

/// <summary>
/// The challenge stars under a game icon.
/// </summary>
public class StarBar : MonoBehaviour
{

	public void ShowChallenge(GameId gameId)
	{
		ChallengeStarTitleSprite title = GetComponentInChildren<ChallengeStarTitleSprite>(true);
		if (title != null)
			title.ShowChallenge(gameId);
	}
}
