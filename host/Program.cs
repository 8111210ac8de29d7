using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using TALNETRO;

/// <summary>
/// Does the engine's part and no more: the first scene holds the SceneManager object; the player
/// loop runs until the main scene has logged in and opened its first panel, or for the number of
/// frames given as the first argument. Debug.Log writes the log to the console.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 3600;

		GameObject first = new GameObject("SceneManager");
		SceneManager shell = first.AddComponent<SceneManager>();
		shell.gamesToLoad = new GameInfo[0];
		shell.extraAssets = new AssetInfo[] { Asset(ASSET.DIALOG), Asset(ASSET.DAILY) };
		// The first scene's shared store: its Start loads the shared file before the main scene looks for a user.
		new GameObject("PlatformSharedDataManager").AddComponent<PlatformSharedDataManager>();

		bool pickedGuest = false;
		for (int i = 0; i < frames; i++)
		{
			if (args.Length == 0 && shell.currentScene == SCENE.MAIN && (PanelManager.Instance.type == PANEL.FIRST_TUTORIAL || PanelManager.Instance.type == PANEL.GAME_SELECTION))
			{
				break;
			}
			if (!pickedGuest && shell.currentScene == SCENE.MAIN && PanelManager.Instance.type == PANEL.LOGIN_CHOICE)
			{
				// The login choice panel is not written: the player takes its guest button.
				pickedGuest = true;
				Debug.Log("Host: login choice -> guest");
				LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null, false);
			}
			StandInPlayer.Step();
		}
		Debug.Log("Host: scene " + shell.currentScene + ", panel " + PanelManager.Instance.type + ", user " + PlayerPrefs.GetString("BigTimeUserID", string.Empty));
		StandInPlayer.Quit();
		return StandInPlayer.Errors.Count == 0 ? 0 : 1;
	}

	/// <summary>An inspector entry, made as the engine makes serialized objects (no constructor runs).</summary>
	static AssetInfo Asset(ASSET id)
	{
		AssetInfo info = (AssetInfo)RuntimeHelpers.GetUninitializedObject(typeof(AssetInfo));
		info.Id = id;
		return info;
	}
}
