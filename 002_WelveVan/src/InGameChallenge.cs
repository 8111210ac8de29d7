using UnityEngine;

/// <summary>
/// The challenge bar shown at the start of a game.
/// </summary>
public class InGameChallenge : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}
}
