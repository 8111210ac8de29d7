using System;
using System.Runtime.CompilerServices;
using TALNETRO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// EngineTest's shell part: the multi-game shell (SceneManager) booted to the menu, idle, or holding
/// a loaded game; its game-over panel and the foreground's dialog; a guest logged in on the server
/// stand-in; the bundles' GameInfo and AssetInfo.
/// </summary>
public abstract partial class EngineTest
{
	/// <summary>A game's bundle entry as the SceneManager's inspector holds it.</summary>
	protected static GameInfo Game(GameId id)
	{
		GameInfo info = (GameInfo)RuntimeHelpers.GetUninitializedObject(typeof(GameInfo));
		info.Id = id;
		return info;
	}

	protected static AssetInfo Asset(ASSET id)
	{
		AssetInfo info = (AssetInfo)RuntimeHelpers.GetUninitializedObject(typeof(AssetInfo));
		info.Id = id;
		return info;
	}

	/// <summary>The first scene's object, the SceneManager, with the bundles set in its inspector.</summary>
	protected static SceneManager FirstScene(GameInfo[] games, params AssetInfo[] assets)
	{
		SceneManager shell = SceneManager.Instance;
		shell.gamesToLoad = games;
		shell.extraAssets = assets;
		return shell;
	}

	/// <summary>The first scene's SceneManager with no bundles; its Start (the boot: intro, login) is not run.</summary>
	protected static SceneManager Idle()
	{
		SceneManager shell = FirstScene(new GameInfo[0]);
		shell.enabled = false;
		return shell;
	}

	/// <summary>
	/// The game scene's MidgroundCanvas with the inactive Gameover panel and the parts that its
	/// game-over path reads.
	/// </summary>
	protected static Gameover GameoverPanel()
	{
		GameObject gameover = Child(Obj("MidgroundCanvas"), "Gameover");
		gameover.SetActive(false);
		Gameover panel = gameover.AddComponent<Gameover>();
		panel.homeButton = Add<Button>("Home", gameover.transform);
		panel.restartButton = Add<Button>("Restart", gameover.transform);
		panel.freeStuffButton = Add<Button>("FreeStuff", gameover.transform);
		panel.freeButton = Add<Button>("Free", gameover.transform);
		panel.shareButton = Add<Button>("Share", gameover.transform);
		panel.loading = Child(gameover, "Loading");
		panel.noConnection = Child(gameover, "NoConnection");
		panel.proTip = Child(gameover, "ProTip", typeof(ProTip));
		panel.leaderContent = Add<LeaderboardContent>("Content", Child(gameover, "Leaders").transform);
		panel.bestScoreText = Add<Text>("Best", gameover.transform);
		return panel;
	}

	/// <summary>The idle shell with a game loaded: it holds the game's GameInfo and the PlatformGameScene (as the bundle flow sets them).</summary>
	protected static SceneManager Join(GameId id)
	{
		SceneManager shell = Idle();
		Set(shell, "_currentGameInfo", Game(id));
		Set(shell, "_scene", shell.gameObject.AddComponent<PlatformGameScene>());
		return shell;
	}

	/// <summary>
	/// The shell as a mini-game meets it: joined to the game over its Gameover panel, whose canvas is
	/// put away once the scene has found the panel, so PanelManager opens a blank GAMEOVER panel and
	/// GameOver reports to the bare Gameover. The player is a new one who has done the game's tutorial.
	/// </summary>
	protected static SceneManager InGame(GameId id)
	{
		ScoreManager.Instance.ResetQueueCredit();
		PlayerProfile.Name = string.Empty;
		PlayerProfile.currentCharacter = 0;
		PlayerPrefs.SetInt("BigTimeInGameTutorial" + id, 1);
		Gameover panel = GameoverPanel();
		SceneManager shell = Join(id);
		panel.transform.parent.gameObject.SetActive(false);
		return shell;
	}

	/// <summary>
	/// The finger tutorial overlay as its prefab holds it, given to the game scene as StartPlaying
	/// gives it, once the scene has loaded the help (a frame) that the overlay reads.
	/// </summary>
	protected static FingerTutorial Finger(PlatformGameScene scene)
	{
		StandInPlayer.Step();
		GameObject overlay = new GameObject("FingerTutorial");
		overlay.SetActive(false);
		FingerTutorial finger = overlay.AddComponent<FingerTutorial>();
		finger.FingerPrefab = new GameObject("Finger", typeof(FingerContainer));
		new GameObject("Text", typeof(LocalizedTextUI)).transform.SetParent(overlay.transform);
		overlay.SetActive(true);
		Set(scene, "_fingerTutorial", finger);
		return finger;
	}

	/// <summary>
	/// The round's end reached the shell: the game is over with the GAMEOVER panel up, the round's
	/// score queued as the game's score event (or the queued score given) and kept (encrypted) as
	/// the end score.
	/// </summary>
	protected static void AssertGameOver(string gameId, string scoreEvent, long score, long? queued = null)
	{
		Assert.True(SceneManager.Instance.GameIsAlreadyOver);
		Assert.Equal(PANEL.GAMEOVER, PanelManager.Instance.type);
		Assert.Equal(queued ?? score, ScoreManager.Instance.GetQueuedScore(gameId, scoreEvent));
		Assert.Equal(score, Encryption.DecryptLong("YOUR_ENCRYPTION_KEY", "YOUR_ENCRYPTION_SALT", SceneManager.Instance.EndScore));
	}

	/// <summary>The foreground overlay with its loader, its dialog and the dialog's first button, as the Foreground prefab holds them.</summary>
	protected static Popup Foreground()
	{
		GameObject foreground = Obj("Foreground");
		Add<Loading>("Loading", foreground.transform);
		GameObject popup = Child(foreground, "Popup");
		popup.SetActive(false);
		Popup dialog = popup.AddComponent<Popup>();
		dialog.button1 = Add<Button>("Button1", popup.transform);
		foreground.AddComponent<ForegroundManager>();
		return dialog;
	}

	/// <summary>
	/// A new device for a new guest on the server stand-in, its client holding no app, user or
	/// session (NetworkCommunication is a plain singleton: its state outlives the engine's reset).
	/// </summary>
	static void NewDevice()
	{
		Assert.NotNull(ServerUrl);
		SystemInfo.deviceUniqueIdentifier = "test-" + Guid.NewGuid().ToString("N");
		NetworkCommunication.Instance.ResetAllData(true);
	}

	/// <summary>
	/// The shell booted from the first scene to the main menu with a new guest logged in on a fresh
	/// launch (the first visit to the menu fetches the user, pots and countdown): a guest who has seen
	/// the first-time tutorial opens game selection, a new one the tutorial.
	/// </summary>
	protected static SceneManager BootToMenu(bool sawTutorial, params GameInfo[] games)
	{
		NewDevice();
		PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", sawTutorial ? 1 : 0);
		SceneManager shell = FirstScene(games);
		Assert.True(StandInPlayer.RunUntil(() => PanelManager.Instance.type == PANEL.LOGIN_CHOICE, 600));
		LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null, false);
		Assert.True(StandInPlayer.RunUntil(() => PanelManager.Instance.type == (sawTutorial ? PANEL.GAME_SELECTION : PANEL.FIRST_TUTORIAL), 600));
		return shell;
	}

	/// <summary>Registers the app and logs a new guest in, as LoginManager does at boot; the shell stays idle.</summary>
	protected static void LoginGuest()
	{
		NewDevice();
		Idle();
		bool finished = false;
		Await<Action>(h => NetworkCommunication.OnLoginGameFinished += h, h => NetworkCommunication.OnLoginGameFinished -= h, () => finished = true,
			() => LoginManager.Instance.LoginApp(() => LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null, false)), () => finished);
	}

	/// <summary>The user's data as the server reports it (GET_USER_INFO).</summary>
	protected static LanlaTix.UserInfo UserInfo()
	{
		LanlaTix.UserRefInfo refInfo;
		return UserInfo(out refInfo);
	}

	/// <summary>The user's data and referral data as the server reports them (GET_USER_INFO).</summary>
	protected static LanlaTix.UserInfo UserInfo(out LanlaTix.UserRefInfo refInfo)
	{
		LanlaTix.UserInfo? info = null;
		LanlaTix.UserRefInfo refs = null;
		Await<Action<LanlaTix.UserInfo, LanlaTix.UserRefInfo, LanlaTix.UserDailyInfo>>(h => NetworkCommunication.OnUserInfoSucceed += h,
			h => NetworkCommunication.OnUserInfoSucceed -= h, (user, r, daily) => { info = user; refs = r; }, NetworkCommunication.Instance.GetUserInfo, () => info.HasValue);
		refInfo = refs;
		return info.Value;
	}
}
