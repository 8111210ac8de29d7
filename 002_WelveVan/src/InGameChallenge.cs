using UnityEngine;
using TALNETRO;

/// <summary>
/// The challenge bar shown at the start of a game.
/// </summary>
public class InGameChallenge : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// The bar's button: hides the bar and lets the running shell's round go on.
	/// </summary>
	public void ClickButton()
	{
		gameObject.SetActive(false);
		if (Constants.SINGLE_GAME_PLATFORM)
		{
			PlatformPanelManager.Instance.ResetInGameChallenge();
		}
		else
		{
			SceneManager.Instance.ResetInGameChallenge();
		}
	}
}
