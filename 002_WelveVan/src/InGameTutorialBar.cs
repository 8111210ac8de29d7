using UnityEngine;
using TALNETRO;

/// <summary>
/// The tutorial bar shown at the start of a game while its tutorial is pending.
/// </summary>
public class InGameTutorialBar : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// The bar's button: hides the bar and lets the running shell's tutorial go on.
	/// </summary>
	public void ClickButton()
	{
		gameObject.SetActive(false);
		if (Constants.SINGLE_GAME_PLATFORM)
		{
			PlatformPanelManager.Instance.ResetInGameTutBar();
		}
		else
		{
			SceneManager.Instance.ResetInGameTutBar();
		}
	}
}
