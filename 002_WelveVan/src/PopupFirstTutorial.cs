using System;
using UnityEngine;

/// <summary>
/// First-time tutorial bubble: the robot at a corner with a localized text key. Close, wired to
/// its button, calls the callback and removes the bubble.
/// </summary>
public class PopupFirstTutorial : MonoBehaviour
{
	public LocalizedTextUI text;

	private Action _callback;

	public void SetCallBack(Action callback)
	{
		_callback = callback;
	}

	public void Show(ROBOT_POS robotPos, string textKey)
	{
		if (text != null)
			text.UpdateKey(textKey);
		gameObject.SetActive(true);
	}

	public void Close()
	{
		Action callback = _callback;
		_callback = null;
		Destroy(gameObject);
		if (callback != null)
			callback();
	}
}
