using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using TALNETRO;
using Xunit;

/// <summary>
/// Game selection in the multi-game shell: the shell boots and logs a guest in against the server
/// stand-in, then the player picks a game on the planet carousel or the world map; the first-time
/// tutorial and the in-game tutorial steps.
/// </summary>
public class MenuTests : EngineTest
{
	/// <summary>
	/// The shell booted to the main menu with a guest logged in (a guest who has seen the first-time
	/// tutorial opens game selection, a new one the tutorial).
	/// </summary>
	static SceneManager Menu(bool sawTutorial)
	{
		Assert.NotNull(ServerUrl);
		PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", sawTutorial ? 1 : 0);
		SceneManager shell = SceneManager.Instance;
		shell.gamesToLoad = new GameInfo[] { Info(GameId.GustyGrove), Info(GameId.OuterOrbit) };
		shell.extraAssets = new AssetInfo[0];
		Assert.True(StandInPlayer.RunUntil(() => PanelManager.Instance.type == PANEL.LOGIN_CHOICE, 600));
		LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null, false);
		Assert.True(StandInPlayer.RunUntil(() => PanelManager.Instance.type == (sawTutorial ? PANEL.GAME_SELECTION : PANEL.FIRST_TUTORIAL), 600));
		return shell;
	}

	static GameInfo Info(GameId id)
	{
		GameInfo info = (GameInfo)RuntimeHelpers.GetUninitializedObject(typeof(GameInfo));
		info.Id = id;
		return info;
	}

	/// <summary>A carousel icon as the menu scene holds it: its sprite with a collider, and its lock.</summary>
	static GameIconButton Icon(GameObject ring, GameId id, long unlockLevel, float x)
	{
		GameObject icon = new GameObject(id.ToString());
		icon.transform.SetParent(ring.transform);
		icon.transform.localPosition = new Vector3(x, 0f, 0f);
		GameIconButton button = icon.AddComponent<GameIconButton>();
		button.GameName = id;
		button.UnlockLevel = unlockLevel;
		button.Sprite = new GameObject("Sprite", typeof(BoxCollider), typeof(Animator)).AddComponent<SpriteRenderer>();
		button.Sprite.transform.SetParent(icon.transform, false);
		button.LockSprite = new GameObject("Lock").AddComponent<SpriteRenderer>();
		button.LockSprite.transform.SetParent(icon.transform, false);
		return button;
	}

	static void Tap(Camera camera, GameIconButton icon)
	{
		StandInPlayer.Click(camera.WorldToScreenPoint(icon.Sprite.transform.position));
	}

	[Fact]
	public void TapOnAnUnlockedPlanetIconSwitchesToItsGameAndALockedOneIsRefused()
	{
		SceneManager shell = Menu(true);
		Camera camera = new GameObject("PlanetCamera").AddComponent<Camera>();
		camera.orthographic = true;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		GameObject ring = new GameObject("Planet");
		ring.SetActive(false);
		GameIconButton open = Icon(ring, GameId.GustyGrove, 0, -2f);
		GameIconButton locked = Icon(ring, GameId.OuterOrbit, 50, 2f);
		ring.AddComponent<IconRotation>().IsMoving = false;
		ring.SetActive(true);
		Assert.True(StandInPlayer.RunUntil(() => open.IsLoaded, 60));

		Tap(camera, locked);
		StandInPlayer.Run(5);
		Assert.True(locked.IsLocked);
		Assert.Equal(SCENE.MAIN, shell.toScene);

		Tap(camera, open);
		Assert.Equal(SCENE.GAME, shell.toScene);
		Assert.True(StandInPlayer.RunUntil(() => shell.currentScene == SCENE.GAME, 60));
		Assert.Same(shell.gamesToLoad[0], shell.gameInfo);
		StandInPlayer.Run(300); System.Console.WriteLine("POPUP " + ForegroundManager.Instance.isPopupShow + " errs " + string.Join("|", StandInPlayer.Errors));
		Assert.Empty(StandInPlayer.Errors);
	}
}
