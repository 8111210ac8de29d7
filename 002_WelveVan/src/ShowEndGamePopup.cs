using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game-over banner (challenge done, level up). ShowPopup fills its lines and shows it; after
/// showTime, or when Close is clicked, it hides and raises onPopupClosed, which the shells wait on
/// before the leaderboard.
/// </summary>
public class ShowEndGamePopup : MonoBehaviour
{
	public static event Action onPopupClosed;

	public Text[] texts;
	public float showTime = 2f;

	private bool _isShow;

	public bool isShow
	{
		get { return _isShow; }
	}

	public void ShowPopup(params string[] lines)
	{
		if (texts != null)
		{
			for (int i = 0; i < texts.Length; i++)
			{
				if (texts[i] != null)
					texts[i].text = (lines != null && i < lines.Length) ? lines[i] : string.Empty;
			}
		}
		_isShow = true;
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(WaitForClose());
	}

	IEnumerator WaitForClose()
	{
		yield return new WaitForSeconds(showTime);
		Close();
	}

	public void Close()
	{
		if (!_isShow)
			return;
		_isShow = false;
		StopAllCoroutines();
		gameObject.SetActive(false);
		if (onPopupClosed != null)
			onPopupClosed();
	}
}
