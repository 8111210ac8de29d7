using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TALNETRO;
using Xunit;

/// <summary>
/// Game selection in the multi-game shell: the shell boots and logs a guest in against the server
/// stand-in, then the player picks a game on the planet carousel or the world map; the first-time
/// tutorial and the in-game tutorial steps.
/// </summary>
public class MenuTests : EngineTest
{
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

	/// <summary>The planet carousel: the PlanetCamera and the ring of icons, each unlocked from its level.</summary>
	static GameIconButton[] Planet(out Camera camera, params (GameId id, long level)[] games)
	{
		camera = new GameObject("PlanetCamera").AddComponent<Camera>();
		camera.orthographic = true;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		GameObject ring = new GameObject("Planet");
		ring.SetActive(false);
		GameIconButton[] icons = new GameIconButton[games.Length];
		for (int i = 0; i < games.Length; i++)
			icons[i] = Icon(ring, games[i].id, games[i].level, 2f * i - 2f);
		ring.AddComponent<IconRotation>().IsMoving = false;
		ring.SetActive(true);
		return icons;
	}

	[Fact]
	public void TapOnAnUnlockedPlanetIconStartsItsGameAndALockedOneIsRefused()
	{
		Foreground();
		SceneManager shell = BootToMenu(true, Game(GameId.GustyGrove), Game(GameId.OuterOrbit));
		Camera camera;
		GameIconButton[] icons = Planet(out camera, (GameId.GustyGrove, 0), (GameId.OuterOrbit, 50));
		Assert.True(StandInPlayer.RunUntil(() => icons[0].IsLoaded, 60));

		Tap(camera, icons[1]);
		StandInPlayer.Run(5);
		Assert.True(icons[1].IsLocked);
		Assert.Equal(SCENE.MAIN, shell.toScene);

		// The game's bundle is held as loaded (none loads on the stand-in); its tutorial is done.
		PlayerPrefs.SetInt("BigTimeInGameTutorial" + GameId.GustyGrove, 1);
		int version = PlayerPrefs.GetInt("BigTimeBundleVersion", 13);
		((Dictionary<string, AssetBundle>)typeof(AssetBundleManager).GetField("_bundles", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))["gustygrove_" + version] = new AssetBundle();
		typeof(AssetBundleManager).GetField("_loaderProgress", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 1f);
		int rounds = 0;
		Scene.OnRestart restarted = () => rounds++;
		Scene.onRestart += restarted;
		try
		{
			Tap(camera, icons[0]);
			Assert.Equal(SCENE.GAME, shell.toScene);
			Assert.True(StandInPlayer.RunUntil(() => shell.currentScene == SCENE.GAME, 60));
			Assert.Same(shell.gamesToLoad[0], shell.gameInfo);

			// The game's level holds its MidgroundCanvas and its foreground overlay (the fade image
			// over a hidden icon); the loading ends in the first round, with the loader down and the
			// bars ready.
			GameObject canvas = GameoverPanel().transform.parent.gameObject;
			GameObject overlay = Obj("MiniGameForegroundPanel");
			Image fade = Child(overlay, "GameForegroundFade", typeof(Image), typeof(GameFadeAnimation)).GetComponent<Image>();
			Child(fade.gameObject, "Icon", typeof(Image)).GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
			Assert.True(StandInPlayer.RunUntil(() => rounds == 1, 10));
			Assert.False(ForegroundManager.Instance.isLoading);

			// Play clears the overlay by a step a frame, then puts it away.
			StandInPlayer.Run(10);
			Assert.True(overlay.activeSelf);
			Assert.True(StandInPlayer.RunUntil(() => !overlay.activeSelf, 30));
			Assert.Equal(0f, fade.color.a);

			// A game's challenge bar holds the round until its button lets it go.
			shell.ShowInGameChallenge();
			InGameChallenge bar = canvas.GetComponentInChildren<InGameChallenge>(true);
			Assert.True(bar.gameObject.activeSelf && shell.isShowChallenge);
			bar.ClickButton();
			Assert.False(bar.gameObject.activeSelf || shell.isShowChallenge);
		}
		finally
		{
			Scene.onRestart -= restarted;
			AssetBundleManager.Unload(shell.gamesToLoad[0], version, true);
		}
	}

	[Fact]
	public void MapLevelClickSwitchesToItsGameUnlessItEndsADrag()
	{
		SceneManager shell = BootToMenu(true, Game(GameId.GustyGrove), Game(GameId.OuterOrbit));
		MapCamera mapCamera = new GameObject("MapCamera").AddComponent<MapCamera>();
		GameObject level = new GameObject("Level13");
		level.SetActive(false);
		MapLevel mapLevel = level.AddComponent<MapLevel>();
		Set(mapLevel, "_mapCamera", mapCamera);
		level.AddComponent<WorldMapIconButton>().GameName = GameId.GustyGrove;
		level.SetActive(true);

		// A press dragged across the map pans it: the click it ends opens nothing.
		StandInPlayer.SetMousePosition(new Vector3(100f, 100f, 0f));
		StandInPlayer.SetMouseButton(0, true);
		StandInPlayer.Step();
		StandInPlayer.SetMousePosition(new Vector3(300f, 100f, 0f));
		StandInPlayer.Step();
		StandInPlayer.SetMouseButton(0, false);
		StandInPlayer.Step();
		mapLevel.OnPointerClick(new PointerEventData());
		Assert.Equal(SCENE.MAIN, shell.toScene);

		StandInPlayer.Click(new Vector3(300f, 100f, 0f));
		mapLevel.OnPointerClick(new PointerEventData());
		Assert.Equal(SCENE.GAME, shell.toScene);
		Assert.True(StandInPlayer.RunUntil(() => shell.currentScene == SCENE.GAME, 60));
		Assert.Same(shell.gamesToLoad[0], shell.gameInfo);
	}

	[Fact]
	public void FirstTimeTutorialOffersOnlyStarterGamesAndOnceSeenIsKeptByTheServer()
	{
		BootToMenu(false, Game(GameId.GustyGrove), Game(GameId.OuterOrbit));
		Assert.True(Constants.IS_FIRST_TIME_TUTORIAL);
		Camera camera;
		GameIconButton[] icons = Planet(out camera, (GameId.GustyGrove, 0), (GameId.OuterOrbit, 0));
		Assert.True(StandInPlayer.RunUntil(() => icons[0].IsLoaded, 60));
		Assert.True(icons[1].IsLocked);

		// The tutorial has been shown: the next login tells the server and leaves the tutorial.
		PlayerPrefs.SetInt("BigTimeShowedTutorials", 1);
		LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null, false);
		Assert.True(StandInPlayer.RunUntil(() => PanelManager.Instance.type == PANEL.GAME_SELECTION, 600));
		Assert.Equal(1, PlayerPrefs.GetInt("BigTimeFirstTimeTutorial", 0));
		Assert.False(Constants.IS_FIRST_TIME_TUTORIAL);

		// With the local flags lost, the server's record alone ends the tutorial at the next login.
		PlayerPrefs.SetInt("BigTimeShowedTutorials", 0);
		PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", 0);
		LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null, false);
		Assert.True(StandInPlayer.RunUntil(() => PlayerPrefs.GetInt("BigTimeFirstTimeTutorial", 0) == 1, 600));
		Assert.Equal(1, PlayerPrefs.GetInt("BigTimeShowedTutorials", 0));
	}

	[Fact]
	public void InGameTutorialStepRaisesTheStepThenTheEndAndIsStoredDone()
	{
		// The shell in a game (bundles don't load here): its GameScene over the MidgroundCanvas, and
		// the finger overlay.
		Set(Idle(), "_currentscene", SCENE.GAME);
		GameoverPanel();
		SceneManager shell = Join(GameId.GustyGrove);
		FingerTutorial finger = Finger(shell.GetComponent<PlatformGameScene>());
		GameObject overlay = finger.gameObject;

		int steps = 0, ends = 0;
		System.Action<bool> step = show => steps++, end = show => ends++;
		SceneManager.onFinishedStepTutorial += step;
		SceneManager.onFinishedTutorial += end;
		try
		{
			Assert.True(shell.CheckTutorial());
			Assert.Equal(1, shell.maxTutorialStep);
			finger.FadeIn(0);
			Assert.True(StandInPlayer.RunUntil(shell.IsTutorialReady, 30));

			// The game: the player did the step.
			shell.FinishedStepTutorial(false);
			Assert.Equal(1, steps);
			Assert.Equal(0, ends);
			Assert.False(shell.CheckTutorial());

			// The overlay fades out and reports the last step done: the tutorial ends.
			Assert.True(StandInPlayer.RunUntil(() => overlay == null, 60));
			Assert.Equal(1, ends);
			Assert.Empty(StandInPlayer.Errors);
		}
		finally
		{
			SceneManager.onFinishedStepTutorial -= step;
			SceneManager.onFinishedTutorial -= end;
		}
	}

	/// <summary>The character panel as the menu shows it: the list over its toggle group of count buttons, after its first frame.</summary>
	static PlayerButton[] CharacterList(int count, out LoadCharacterData list)
	{
		PlayerProfile.characterData = null;
		GameObject panel = new GameObject("Characters");
		panel.SetActive(false);
		list = panel.AddComponent<LoadCharacterData>();
		list.Content = new GameObject("Content").AddComponent<ToggleGroup>();
		list.Content.transform.SetParent(panel.transform);
		PlayerButton[] buttons = new PlayerButton[count];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i] = new GameObject("Player" + i).AddComponent<PlayerButton>();
			buttons[i].icon = new GameObject("Icon").AddComponent<Image>();
			buttons[i].transform.SetParent(list.Content.transform);
		}
		list.CharacterIcons = new[] { new Sprite { name = "Flora" }, new Sprite { name = "Frendal" } };
		list.CharacterUnlockedIcons = new Sprite[0];
		list.playerInfoButton = new GameObject("Info").AddComponent<Button>();
		panel.SetActive(true);
		StandInPlayer.Step();
		return buttons;
	}

	[Fact]
	public void CharacterListShowsEachCharacterWithItsIconAndMarksItsInfoShownOnTheFirstVisit()
	{
		LoadCharacterData list;
		PlayerButton[] buttons = CharacterList(2, out list);

		Assert.Equal(CHARACTER.Frendal.ToString(), buttons[0].data.icon);
		Assert.Same(list.CharacterIcons[1], buttons[0].icon.sprite);
		Assert.Same(list.CharacterIcons[0], buttons[1].icon.sprite);
		Assert.Equal(0, PlayerPrefs.GetInt("BigTimeShowedPlayerInfo", 0));
		StandInPlayer.RunSeconds(0.6f);
		Assert.Equal(1, PlayerPrefs.GetInt("BigTimeShowedPlayerInfo", 0));
	}

	[Fact]
	public void AChosenUnlockedCharacterIsThePlayersAndTheNextLaunchBringsItBack()
	{
		PlayerButton[] buttons = CharacterList(3, out _);
		// A player at Flora's level chooses her; Boady, a later level's, is refused.
		PlayerProfile.Level = new LevelInfo { Number = Encryption.Encrypt("KEY_SALT_PLACEHOLDER", "INIT_SALT_PLACEHOLDER", Constants.LV_FLORA) };
		buttons[1].Choose();
		buttons[2].Choose();
		Assert.Equal(CHARACTER.Flora, PlayerProfile.currentCharacter);

		// The next launch (offline): the profile starts as the default character, then the first scene.
		StandInPlayer.UnloadScene();
		PlayerProfile.currentCharacter = CHARACTER.Frendal;
		Application.internetReachability = NetworkReachability.NotReachable;
		FirstScene(new GameInfo[0]);
		Assert.True(StandInPlayer.RunUntil(() => PlayerProfile.currentCharacter == CHARACTER.Flora, 60));
	}
}
