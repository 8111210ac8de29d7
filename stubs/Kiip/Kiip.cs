// Stands in for the Kiip rewards SDK: a moment is logged and never saved, so saveMoment answers at once with onSaveMomentFinishedEvent(false).
using System;

public static class Kiip
{
	public static event Action<string> sessionFailedToStartEvent;
	public static event Action sessionStartedEvent;
	public static event Action<string> onSaveMomentFailedEvent;
	public static event Action<bool> onSaveMomentFinishedEvent;
	public static event Action<Content> onContentEvent;
	public static event Action onShowNotificationEvent;
	public static event Action onClickNotificationEvent;
	public static event Action onDismissNotificationEvent;
	public static event Action onShowModalEvent;
	public static event Action onDismissModalEvent;
	public static event Action onShowPoptartEvent;
	public static event Action onDismissPoptartEvent;
	public static event Action onVideoShowEvent;
	public static event Action onVideoDismissEvent;

	/// <summary>
	/// Logs the moment and saves none: tells the listeners at once that no reward came, so every caller takes its no-reward path.
	/// </summary>
	public static void saveMoment(string momentId)
	{
		UnityEngine.Debug.Log("Kiip: saveMoment " + momentId);
		if (onSaveMomentFinishedEvent != null)
		{
			onSaveMomentFinishedEvent(false);
		}
	}

	/// <summary>
	/// There is never a poptart to show.
	/// </summary>
	public static void showPoptart()
	{
	}

	public class Content
	{
		public int quantity;
	}
}
