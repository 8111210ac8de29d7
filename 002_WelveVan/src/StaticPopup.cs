using System;
using UnityEngine;

/// <summary>
/// A popup made from its own prefab (daily bonus, tutorial, invite, character info). Close, wired
/// to its button, calls the callback given by ForegroundManager and removes the popup.
/// </summary>
public class StaticPopup : MonoBehaviour
{
	protected Action _callback;

	public void SetCallBack(Action callback)
	{
		_callback = callback;
	}

	public virtual void Close()
	{
		Action callback = _callback;
		_callback = null;
		Destroy(gameObject);
		if (callback != null)
			callback();
	}
}
