using System;
using UnityEngine;

/// <summary>
/// "Tabulating tickets" notice shown around the draw. Close calls the callback and removes it.
/// </summary>
public class PopupTabulating : MonoBehaviour
{
	private Action _callback;

	public void SetCallBack(Action callback)
	{
		_callback = callback;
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
