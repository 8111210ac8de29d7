using UnityEngine;

/// <summary>
/// First-time tutorial bubble: the robot at a corner with a localized text key. Close, wired to
/// its button, calls the callback and removes the bubble.
/// </summary>
public class PopupFirstTutorial : StaticPopup
{
	public LocalizedTextUI text;

	public void Show(ROBOT_POS robotPos, string textKey)
	{
		if (text != null)
			text.UpdateKey(textKey);
		gameObject.SetActive(true);
	}
}
