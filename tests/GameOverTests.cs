using System;
using System.Collections.Generic;
using System.Reflection;
using TALNETRO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The end of a round in the multi-game shell: SceneManager.GameOver opens the game scene's Gameover
/// panel, checks the game's challenge, raises the cached best score and shows the leaderboard that
/// the server stand-in answers; the panel's Restart restarts the round.
/// </summary>
public class GameOverTests : EngineTest
{
	private const string GAME = "RoverRanger";
	private const string SCORE_EVENT = "RoverRanger-ScoreEvent";
	private const string CHALLENGE = "RoverRanger-Challenge";

	/// <summary>
	/// The game scene as the shell holds it once the game's bundle is loaded: the Gameover panel with
	/// all the parts its inspector holds, and the shell joined to the game.
	/// </summary>
	static Gameover GameScene()
	{
		Gameover panel = GameoverPanel();
		Transform t = panel.transform;
		panel.overlay = Add<Animator>("Overlay", t);
		panel.header = Child(t, "Header").transform;
		panel.homeButton = Add<Button>("Home", t);
		panel.restartButton = Add<Button>("Restart", t);
		panel.freeStuffButton = Add<Button>("FreeStuff", t);
		panel.freeButton = Add<Button>("Free", t);
		panel.shareButton = Add<Button>("Share", t);
		panel.challenge = Add<ShowEndGamePopup>("Challenge", t);
		panel.levelup = Add<ShowEndGamePopup>("LevelUp", t);

		ScoreBoard board = Add<ScoreBoard>("ScoreBoard", t);
		board.myAnimator = board.GetComponent<Animator>();
		board.scoreParticle = Add<AutoActiveParticle>("Particle", board.transform);
		board.autoUpdateText = Add<AutoUpdateTextField>("Tickets", board.transform);
		board.levelSlider = Add<LevelSlider>("Level", board.transform);
		board.totalScore = Add<TotalScore>("Total", board.transform);
		board.totalScore.totalTicket = Add<Text>("TotalTicket", board.totalScore.transform);
		panel.scoreBoard = board;

		LeaderboardContent content = panel.leaderContent;
		GameObject leaders = content.transform.parent.gameObject;
		leaders.AddComponent<CanvasRenderer>();
		content.scrollRect = leaders.AddComponent<ScrollRect>();
		content.layout = content.GetComponent<VerticalLayoutGroup>();
		content.myRectTransform = content.gameObject.AddComponent<RectTransform>();
		content.loader = Obj("Loader");
		content.leaderInfoPools = new GameObject[0];
		content.leaderInfoPrefab = Obj("LeaderInfo");
		content.leaderInfoPrefab.AddComponent<LeaderInfo>().userImage = Add<Image>("Photo", content.leaderInfoPrefab.transform);
		content.leaderInfoPrefab.GetComponent<LeaderInfo>().imageDefault = Obj("Default");
		Join(GameId.RoverRanger);
		return panel;
	}

	/// <summary>The game's end of a round: its score queued as the score event, then GameOver.</summary>
	static void EndRound(long score)
	{
		GamePlayTracker.Instance.GameScore = score;
		ScoreManager.Instance.QueueCredit(GAME, SCORE_EVENT);
		SceneManager.Instance.GameOver(SCORE_EVENT);
	}

	[Fact]
	public void RoundEndCreditsThePassedChallengeRaisesTheBestScoreShowsTheLeaderboardAndRestarts()
	{
		SceneManager shell = Idle();
		LoginGuest();
		// The user's start data brings the challenge counts (its "specialE" part).
		NetworkCommunication.Instance.GetUserStart();
		Assert.True(StandInPlayer.RunUntil(() => shell.Challenges != null, 120));
		// The strip takes the user's name from the user info into the profile; the leaderboard waits on it.
		UserInfo();
		Assert.False(string.IsNullOrEmpty(PlayerProfile.Name));
		ScoreManager.Instance.ResetQueueCredit();
		Constants.IS_FIRST_TIME_TUTORIAL = false;
		BoosterManager.Instance.ActiveBooster = null;
		Gameover panel = GameScene();
		Assert.Equal(25, shell.GetChallengeNum());
		OfflineCache.Instance.Data.HiScores = new Dictionary<string, long> { { GAME, 10 } };

		// Each round's tickets are sent as one batch; restarts are counted.
		int batches = 0, restarts = 0;
		Action<bool> sent = isSent => batches += isSent ? 1 : 0;
		Scene.OnRestart restarted = () => restarts++;
		ScoreManager.OnAddCreditDone += sent;
		Scene.onRestart += restarted;
		try
		{
			// A score past the target: the challenge is credited and the next target is shown.
			EndRound(30);
			Assert.Same(panel, PanelManager.Instance.currentPanel);
			Assert.Equal(30, panel.scoreBoard.totalTickets);
			Assert.Equal(30, OfflineCache.Instance.Data.HiScores[GAME]);
			Assert.Equal(30, ScoreManager.Instance.GetQueuedScore(GAME, CHALLENGE));
			Assert.Equal(50, shell.GetChallengeNum());
			Assert.True(panel.challenge.isShow);

			// The leaderboard waits for the challenge popup, then the server's answer fills it.
			Assert.True(StandInPlayer.RunUntil(() => panel.leaderContent.CountLeader() > 0 && batches == 1, 300));
			Assert.Equal(30, panel.leaderContent.GetBestScore());

			// Restart closes the panel and restarts the round. The buttons show when the score
			// board's animation ends (no animation runs here); the listeners are on once ready.
			Assert.True(panel.isReady);
			panel.restartButton.onClick.Invoke();
			Assert.True(StandInPlayer.RunUntil(() => restarts == 1, 10));
			Assert.Equal(PANEL.NONE, PanelManager.Instance.type);

			// A score short of the next target: no credit, the target stays.
			EndRound(40);
			Assert.Same(panel, PanelManager.Instance.currentPanel);
			Assert.Equal(0, ScoreManager.Instance.GetQueuedScore(GAME, CHALLENGE));
			Assert.Equal(50, shell.GetChallengeNum());
			Assert.False(panel.challenge.isShow);
			Assert.True(StandInPlayer.RunUntil(() => batches == 2, 120));
		}
		finally
		{
			ScoreManager.OnAddCreditDone -= sent;
			Scene.onRestart -= restarted;
		}
	}

	[Fact]
	public void ANewGuestsFirstRoundEndsTheFirstTimeTutorialAndTheServerKeepsIt()
	{
		LoginGuest();
		UserInfo();
		ScoreManager.Instance.ResetQueueCredit();
		BoosterManager.Instance.ActiveBooster = null;
		// A new player, as the main scene leaves it, at the launch's first game over.
		Constants.IS_FIRST_TIME_TUTORIAL = true;
		typeof(Gameover).GetField("_isFirstTimeTutorial", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		GameScene();

		// The game over's tutorial steps (the ticket, then the pot) end the tutorial; the round's
		// end (its tickets, the user's data) runs its course before the next login.
		EndRound(5);
		StandInPlayer.Run(FRAMES);
		Assert.False(Constants.IS_FIRST_TIME_TUTORIAL);
		Assert.Equal(1, PlayerPrefs.GetInt("BigTimeFirstTimeTutorial", 0));

		// The server has it: with the local flags lost, the next login leaves the tutorial.
		PlayerPrefs.SetInt("BigTimeShowedTutorials", 0);
		PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", 0);
		LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null, false);
		Assert.True(StandInPlayer.RunUntil(() => PlayerPrefs.GetInt("BigTimeShowedTutorials", 0) == 1, 600));
	}
}
