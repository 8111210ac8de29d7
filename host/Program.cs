using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using TALNETRO;

/// <summary>
/// Does the engine's part and no more: the first scene holds the SceneManager object (with the
/// argument "single" first, the single-game shell's PlatformPanelManager object instead); the player
/// loop runs until the main scene has logged in and opened its first panel, or for the number of
/// frames given as the next argument. Debug.Log writes the log to the console.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Constants.SINGLE_GAME_PLATFORM = args.Length > 0 && args[0] == "single";
		if (Constants.SINGLE_GAME_PLATFORM)
		{
			args = args.Skip(1).ToArray();
		}
		int frames = args.Length > 0 ? int.Parse(args[0]) : 3600;

		Func<SCENE> currentScene;
		if (Constants.SINGLE_GAME_PLATFORM)
		{
			PlatformPanelManager single = SingleGameShell();
			currentScene = () => single.currentScene;
		}
		else
		{
			GameObject first = new GameObject("SceneManager");
			SceneManager shell = first.AddComponent<SceneManager>();
			shell.gamesToLoad = new GameInfo[0];
			shell.extraAssets = new AssetInfo[] { Asset(ASSET.DIALOG), Asset(ASSET.DAILY) };
			currentScene = () => shell.currentScene;
		}
		// The first scene's shared store: its Start loads the shared file before the main scene looks for a user.
		new GameObject("PlatformSharedDataManager").AddComponent<PlatformSharedDataManager>();

		bool pickedGuest = false;
		for (int i = 0; i < frames; i++)
		{
			if (args.Length == 0 && currentScene() == SCENE.MAIN && (PanelManager.Instance.type == PANEL.FIRST_TUTORIAL || PanelManager.Instance.type == PANEL.GAME_SELECTION))
			{
				break;
			}
			if (!pickedGuest && currentScene() == SCENE.MAIN && PanelManager.Instance.type == PANEL.LOGIN_CHOICE)
			{
				// The login choice panel is not written: the player takes its guest button.
				pickedGuest = true;
				Debug.Log("Host: login choice -> guest");
				LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null, false);
			}
			StandInPlayer.Step();
		}
		Debug.Log("Host: scene " + currentScene() + ", panel " + PanelManager.Instance.type + ", user " + PlayerPrefs.GetString("BigTimeUserID", string.Empty));
		StandInPlayer.Quit();
		return StandInPlayer.Errors.Count == 0 ? 0 : 1;
	}

	/// <summary>
	/// The single-game shell's object with the template game to load and the UI roots it finds: the
	/// main, intro and game roots, and the game's MidgroundCanvas with its inactive Gameover panel.
	/// </summary>
	static PlatformPanelManager SingleGameShell()
	{
		GameObject canvas = new GameObject("MidgroundCanvas");
		GameObject gameover = new GameObject("Gameover");
		gameover.SetActive(false);
		gameover.transform.SetParent(canvas.transform, false);
		gameover.AddComponent<Gameover>();

		GameObject first = new GameObject("PlatformPanelManager");
		first.SetActive(false);
		PlatformPanelManager shell = first.AddComponent<PlatformPanelManager>();
		shell.gameToLoad = (GameInfo)RuntimeHelpers.GetUninitializedObject(typeof(GameInfo));
		shell.gameToLoad.Id = GameId.GameBrainBattle;
		shell.MainUIScene = new GameObject("MainUIScene");
		shell.IntroUIScene = new GameObject("IntroUIScene");
		shell.GameUIScene = new GameObject("GameUIScene");
		first.SetActive(true);
		return shell;
	}

	/// <summary>An inspector entry, made as the engine makes serialized objects (no constructor runs).</summary>
	static AssetInfo Asset(ASSET id)
	{
		AssetInfo info = (AssetInfo)RuntimeHelpers.GetUninitializedObject(typeof(AssetInfo));
		info.Id = id;
		return info;
	}
}
