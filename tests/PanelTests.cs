using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The shell's panels and the foreground's dialog.
/// </summary>
public class PanelTests : EngineTest
{
	/// <summary>A scene's panel that notes the steps PanelManager runs on it.</summary>
	class NotingPanel : Panel
	{
		public readonly List<string> steps = new List<string>();
		/// <summary>
		/// Setting the panel type to ACCOUNT is what lets OpenPanel(PANEL.ACCOUNT) find this panel.
		/// The base calls keep PanelManager's own steps running.
		/// </summary>
		public override void Init() { base.Init(); _panelType = PANEL.ACCOUNT; steps.Add("Init"); }
		public override void FadeIn() { steps.Add("FadeIn"); }
		public override void OnPanelReady() { base.OnPanelReady(); steps.Add("Ready"); }
		public override void FadeOut() { steps.Add("FadeOut"); }
	}

	[Fact]
	public void OpenedPanelIsInitialisedShownAndClosingCallsBack()
	{
		// Panels sit, hidden, under the scene's canvas.
		GameObject go = new GameObject("Account");
		go.transform.SetParent(new GameObject("Canvas").transform);
		// The panel starts inactive, and opening it has to activate it.
		go.SetActive(false);
		NotingPanel panel = go.AddComponent<NotingPanel>();

		PanelManager.Instance.OpenPanel(PANEL.ACCOUNT);
		Assert.True(go.activeSelf);
		Assert.Same(panel, PanelManager.Instance.currentPanel);
		// Init, FadeIn and Ready run within the next frame, not during OpenPanel.
		StandInPlayer.Step();
		Assert.Equal(new[] { "Init", "FadeIn", "Ready" }, panel.steps);

		bool closed = false;
		PanelManager.Instance.CloseCurrentPanel(() => closed = true);
		// The type becomes NONE at once, but the close callback runs only on the next frame.
		Assert.Equal(PANEL.NONE, PanelManager.Instance.type);
		StandInPlayer.Step();
		Assert.True(closed);
		Assert.Equal("FadeOut", panel.steps[panel.steps.Count - 1]);
		Assert.False(go.activeSelf);
		// lastType keeps the panel that was just closed.
		Assert.Equal(PANEL.ACCOUNT, PanelManager.Instance.lastType);
	}

	[Fact]
	public void PopupButtonRunsItsCallback()
	{
		Popup popup = Foreground();
		string pressed = null;

		ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, "body", "Info", "Ok", type => pressed = type);
		Assert.True(popup.gameObject.activeSelf);
		Assert.True(ForegroundManager.Instance.isPopupShow);
		// The callback receives the popup type's name as a string.
		popup.button1.onClick.Invoke();
		Assert.Equal(POPUP.SIMPLE_DIALOG.ToString(), pressed);
		Assert.False(popup.gameObject.activeSelf);
		Assert.False(ForegroundManager.Instance.isPopupShow);
	}
}
