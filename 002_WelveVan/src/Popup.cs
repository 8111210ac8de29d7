using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The foreground's dialog: a subject, a body and one or two buttons. A button closes the dialog,
/// clears ForegroundManager.isPopupShow and then calls that button's callback with the popup type,
/// so a callback may open the next popup.
/// </summary>
public class Popup : MonoBehaviour
{
	public Text subjectText;
	public Text bodyText;
	public Text button1Text;
	public Text button2Text;
	public Button button1;
	public Button button2;

	private POPUP _type;
	private Action<string> _callbackBtn1;
	private Action<string> _callbackBtn2;

	public POPUP type
	{
		get { return _type; }
	}

	public void OpenPopup1Button(POPUP type, string subject, string[] body, string btn1, Action<string> callbackBtn1, TextAnchor anchor)
	{
		Open(type, subject, body, btn1, null, callbackBtn1, null, anchor);
	}

	public void OpenPopup2Button(POPUP type, string subject, string[] body, string btn1, string btn2, Action<string> callbackBtn1, Action<string> callbackBtn2, TextAnchor anchor)
	{
		Open(type, subject, body, btn1, btn2, callbackBtn1, callbackBtn2, anchor);
	}

	public void ClickButton1()
	{
		Close(_callbackBtn1);
	}

	public void ClickButton2()
	{
		Close(_callbackBtn2);
	}

	private void Open(POPUP type, string subject, string[] body, string btn1, string btn2, Action<string> callbackBtn1, Action<string> callbackBtn2, TextAnchor anchor)
	{
		_type = type;
		_callbackBtn1 = callbackBtn1;
		_callbackBtn2 = callbackBtn2;

		if (subjectText != null)
			subjectText.text = subject;
		if (bodyText != null)
			bodyText.text = body != null ? string.Join("\n", body) : string.Empty;
		if (button1Text != null)
			button1Text.text = btn1;
		if (button2Text != null)
			button2Text.text = btn2 != null ? btn2 : string.Empty;

		if (button1 != null)
		{
			// Old listeners are removed before adding, so reopening does not stack handlers and
			// fire a callback twice.
			button1.onClick.RemoveAllListeners();
			button1.onClick.AddListener(ClickButton1);
		}
		if (button2 != null)
		{
			button2.onClick.RemoveAllListeners();
			button2.onClick.AddListener(ClickButton2);
			// The second button shows only when it has a label; OpenPopup1Button passes null.
			button2.gameObject.SetActive(btn2 != null);
		}

		gameObject.SetActive(true);
		// The last sibling draws above its siblings.
		transform.SetAsLastSibling();
	}

	private void Close(Action<string> callback)
	{
		// Everything is reset before the callback runs, so a callback that reopens this popup is
		// not undone afterwards.
		_callbackBtn1 = null;
		_callbackBtn2 = null;
		gameObject.SetActive(false);
		ForegroundManager.Instance.isPopupShow = false;
		if (callback != null)
			callback(_type.ToString());
	}
}
