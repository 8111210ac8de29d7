using TALNETRO;

/// <summary>
/// Questions and moves that depend on which shell runs the platform: PlatformPanelManager in a
/// single-game build, SceneManager otherwise.
/// </summary>
public static class PlatformHelper
{
	/// <summary>
	/// Whether the main scene (the game selection or world map) is the current scene.
	/// </summary>
	public static bool OnMainOrWorldScene()
	{
		if (Constants.SINGLE_GAME_PLATFORM)
		{
			return PlatformPanelManager.Instance.currentScene == SCENE.MAIN;
		}
		return SceneManager.Instance.currentScene == SCENE.MAIN;
	}

	/// <summary>
	/// Loads the main scene and opens the panel there.
	/// </summary>
	public static void SwitchToMainOrWorldSceneAndPanel(PANEL panel)
	{
		if (Constants.SINGLE_GAME_PLATFORM)
		{
			PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, panel);
		}
		else
		{
			SceneManager.Instance.SwitchScene(SCENE.MAIN, panel);
		}
	}
}
