using System.Collections.Generic;
using System.Linq;
using TALNETRO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The single-game shell (Constants.SINGLE_GAME_PLATFORM): PlatformPanelManager runs the
/// new-style template game (TALNETRO.MiniGame.GameManager) through TalnetroGameConnector.
/// </summary>
public class SingleGameTests : EngineTest
{
	[Fact]
	public void TemplateGameStartsFromTheShellAndEndsInItsGameOverWithEachPointCreditedOnce()
	{
		bool single = Constants.SINGLE_GAME_PLATFORM;
		Constants.SINGLE_GAME_PLATFORM = true;
		try
		{
			ScoreManager.Instance.ResetQueueCredit();
			OfflineCache.Instance.Data.QueueCredits = new List<string>();
			PlayerProfile.Name = string.Empty;
			PlayerPrefs.SetInt("BigTimeInGameTutorial" + GameId.GameBrainBattle, 1);
			// A saved session, so the main scene opens the panel it is asked for.
			PlayerPrefs.SetString("BigTimeUserID", "user");
			PlayerPrefs.SetString("BigTimeUserAccessToken", "token");
			// The previous round's score: a new round must not report it.
			GamePlayTracker.Instance.GameScore = 50;

			// The first scene's shell with its UI roots, over a MidgroundCanvas with the bare
			// Gameover panel. Its Start would boot the intro, so it stays disabled.
			GameObject canvas = GameoverPanel().transform.parent.gameObject;
			GameObject root = new GameObject("PlatformPanelManager");
			root.SetActive(false);
			PlatformPanelManager shell = root.AddComponent<PlatformPanelManager>();
			shell.enabled = false;
			shell.gameToLoad = Game(GameId.GameBrainBattle);
			shell.MainUIScene = Obj("MainUIScene");
			shell.IntroUIScene = Obj("IntroUIScene");
			shell.GameUIScene = Obj("GameUIScene");
			root.SetActive(true);

			// Game selection gives the shell its game scene over the canvas; the canvas is then put
			// away, so the game over opens the bare Gameover without running its screen.
			shell.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
			Assert.True(StandInPlayer.RunUntil(() => PanelManager.Instance.type == PANEL.GAME_SELECTION, 10));
			canvas.SetActive(false);
			shell.SwitchScene(SCENE.GAME, GameId.GameBrainBattle);

			// The game's objects: the connector found by name, its OnStart wired to the game.
			TalnetroGameConnector connector = Obj("TalnetroGameConnector", typeof(TalnetroGameConnector)).GetComponent<TalnetroGameConnector>();
			GameObject gameObj = new GameObject("GameManager");
			gameObj.SetActive(false);
			TALNETRO.MiniGame.GameManager game = gameObj.AddComponent<TALNETRO.MiniGame.GameManager>();
			game.ScoreText = Obj("Score", typeof(Text)).GetComponent<Text>();
			game.GameOverDelay = 0.5f;
			connector.OnStart = new UnityEngine.Events.UnityEvent();
			connector.OnStart.AddListener(game.StartGame);
			gameObj.SetActive(true);

			// The game starts under its challenge bar, whose button lets the round go.
			Assert.True(StandInPlayer.RunUntil(() => shell.isShowChallenge, 10));
			Assert.False(game.InteractionAllowed());
			canvas.GetComponentInChildren<InGameChallenge>(true).ClickButton();
			Assert.True(game.InteractionAllowed());
			for (int i = 0; i < 9; i++)
				game.IncreaseScore();
			game.GameOver();
			StandInPlayer.RunSeconds(0.6f);

			Assert.Equal(PANEL.GAMEOVER, PanelManager.Instance.type);
			Assert.Equal(9, ScoreManager.Instance.GetQueuedScore("GameBrainBattle", "GameBrainBattle-ScoreEvent"));
			Assert.Equal(9, Encryption.DecryptLong("YOUR_ENCRYPTION_KEY", "YOUR_ENCRYPTION_IV", shell.EndScore));
			ScoreManager.Instance.SubmitQueue();
			Assert.Equal(9, OfflineCache.Instance.Data.QueueCredits.Count);
			Assert.True(StandInPlayer.Errors.Count == 0, string.Join("\n", StandInPlayer.Errors.Select(e => e.ToString()).Distinct()));
		}
		finally
		{
			Constants.SINGLE_GAME_PLATFORM = single;
		}
	}
}
