using UnityEngine;
using TALNETRO;

/// <summary>
/// The daily bonus scene: the bonus machine (dailyBonusControl) plays on its own; when it leaves,
/// the shell goes back to game selection.
/// </summary>
public class DailyScene : Scene
{
	protected override void CheckConnection(bool isConnect, REST rest)
	{
		ForegroundManager.Instance.UpdateConnection(isConnect);
	}

	protected override void OnLoginGameFinished()
	{
		ForegroundManager.Instance.HideLoader();
	}

	/// <summary>
	/// These hide Scene's OnEnable and OnDisable, so they make Scene's two subscriptions themselves
	/// besides the leave handler.
	/// </summary>
	void OnEnable()
	{
		NetworkCommunication.OnConnection += CheckConnection;
		NetworkCommunication.OnLoginGameFinished += OnLoginGameFinished;
		dailyBonusControl.onLeaveScene += LeaveScene;
	}

	void OnDisable()
	{
		NetworkCommunication.OnConnection -= CheckConnection;
		NetworkCommunication.OnLoginGameFinished -= OnLoginGameFinished;
		dailyBonusControl.onLeaveScene -= LeaveScene;
	}

	void Start()
	{
		ForegroundManager.Instance.HideLoader();
	}

	private void LeaveScene()
	{
		if (Constants.SINGLE_GAME_PLATFORM)
		{
			PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
		}
		else
		{
			SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
		}
	}
}
