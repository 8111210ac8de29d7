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
	public void TemplateGameStartsFromTheShellAndEndsInItsGameOverWithTheScoreQueued()
	{
		bool single = Constants.SINGLE_GAME_PLATFORM;
		Constants.SINGLE_GAME_PLATFORM = true;
		try
		{
			ScoreManager.Instance.ResetQueueCredit();
			PlayerProfile.Name = string.Empty;
			PlayerPrefs.SetInt("BigTimeInGameTutorial" + GameId.GameBrainBattle, 1);
			// The previous round's score: a new round must not report it.
			GamePlayTracker.Instance.GameScore = 50;

			// The shell with the game loaded: the "Game" UI root is up and PlatformGameScene is
			// the game scene, over a MidgroundCanvas with the bare Gameover panel. Its Start would
			// boot the intro, so it stays disabled.
			GameObject canvas = GameoverPanel().transform.parent.gameObject;
			GameObject root = new GameObject("PlatformPanelManager");
			root.SetActive(false);
			PlatformPanelManager shell = root.AddComponent<PlatformPanelManager>();
			shell.enabled = false;
			shell.GameUIScene = Obj("GameUIScene");
			root.SetActive(true);
			Set(shell, "_currentGameInfo", Game(GameId.GameBrainBattle));
			Set(shell, "_currentscene", SCENE.GAME);
			Set(shell, "_gameScene", root.AddComponent<PlatformGameScene>());
			canvas.SetActive(false);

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
			StandInPlayer.Step();

			shell.StartGame();
			Assert.True(game.InteractionAllowed());
			for (int i = 0; i < 3; i++)
				game.IncreaseScore();
			Assert.Equal("3", game.ScoreText.text);
			game.GameOver();
			StandInPlayer.RunSeconds(0.6f);

			Assert.Equal(PANEL.GAMEOVER, PanelManager.Instance.type);
			Assert.Equal(3, ScoreManager.Instance.GetQueuedScore("GameBrainBattle", "GameBrainBattle-ScoreEvent"));
			Assert.Equal(3, Encryption.DecryptLong("YOUR_ENCRYPTION_KEY", "YOUR_ENCRYPTION_IV", shell.EndScore));
			Assert.True(StandInPlayer.Errors.Count == 0, string.Join("\n", StandInPlayer.Errors.Select(e => e.ToString()).Distinct()));
		}
		finally
		{
			Constants.SINGLE_GAME_PLATFORM = single;
		}
	}
}
