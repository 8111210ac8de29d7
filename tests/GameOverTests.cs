using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using System.Reflection;
using TALNETRO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The end of a round in the multi-game shell: SceneManager.GameOver opens the game scene's Gameover
/// panel, checks the game's challenge, raises the cached best score and shows the leaderboard that
/// the server stand-in answers; the panel's Restart restarts the round. Offline, a round plays on the
/// profile and challenges kept in the offline cache.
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
		panel.challenge = Add<ShowEndGamePopup>("Challenge", t);
		panel.levelup = Add<ShowEndGamePopup>("LevelUp", t);

		Child(Obj("Midground"), "MidgroundCamera", typeof(Camera));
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

	/// <summary>The game's end of a round: a score event queued per point, then GameOver.</summary>
	static void EndRound(long score)
	{
		GamePlayTracker.Instance.GameScore = score;
		for (long i = 0; i < score; i++)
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
	public void RoundEndBeforeTheChallengesArriveCreditsNoChallenge()
	{
		SceneManager shell = Idle();
		LoginGuest();
		UserInfo();
		ScoreManager.Instance.ResetQueueCredit();
		Constants.IS_FIRST_TIME_TUTORIAL = false;
		Gameover panel = GameScene();
		Assert.Null(shell.Challenges);
		EndRound(30);
		Assert.Equal(0, ScoreManager.Instance.GetQueuedScore(GAME, CHALLENGE));
		Assert.False(panel.challenge.isShow);
		Assert.True(StandInPlayer.RunUntil(() => panel.leaderContent.CountLeader() > 0, 300));
	}

	[Fact]
	public void RoundPastTheLevelsEndPlaysTheBoardThenShowsTheLevelUpAndAwardsTheBooster()
	{
		Popup popup = Foreground();
		LoginGuest();
		bool sent = false;
		Action<Action> credited = start => Await<Action<bool>>(h => ScoreManager.OnAddCreditDone += h,
			h => ScoreManager.OnAddCreditDone -= h, ok => sent = ok, () => { sent = false; start(); }, () => sent);
		// Rewards earlier on left the new player 10 tickets short of level 1's end.
		credited(() => ScoreManager.Instance.AddCredit("Rewards", "rewards", 9990, 0));
		NetworkCommunication.Instance.GetUserStart();
		Assert.True(StandInPlayer.RunUntil(() => SceneManager.Instance.Challenges != null, FRAMES));
		UserInfo();
		ScoreManager.Instance.ResetQueueCredit();
		Constants.IS_FIRST_TIME_TUTORIAL = false;
		BoosterManager.Instance.ActiveBooster = null;
		Gameover panel = GameScene();

		// The board plays once the round's credits are answered; its clips call the next step at the
		// end of the first and the level bar at the end of the second. The buttons follow the last.
		credited(() => EndRound(20));
		panel.scoreBoard.WaitForNextStep();
		StandInPlayer.RunSeconds(0.3f);
		panel.scoreBoard.UpdateLevelSlider();
		Assert.True(panel.levelup.isShow);
		Assert.False(panel.homeButton.gameObject.activeSelf);
		Assert.True(StandInPlayer.RunUntil(() => panel.homeButton.gameObject.activeSelf, FRAMES));

		// Level 2 unlocks no game or character; its booster is offered once the popup closes, and taken.
		Assert.True(StandInPlayer.RunUntil(() => popup.gameObject.activeSelf, 300));
		Assert.Equal(POPUP.BOOSTER_SUPER, popup.type);
		popup.ClickButton1();
		Assert.True(StandInPlayer.RunUntil(() => BoosterManager.Instance.ActiveBooster != null, FRAMES));
		LanlaTix.UserInfo user = UserInfo();
		Assert.NotEqual(0, user.currentBooster);
		// The server keeps the level by the client's rule: level 2 spans half as much again as level 1.
		Assert.Equal(25000, user.maxLevel);
	}

	[Fact]
	public void ShareButtonHandsTheScoreToFacebook()
	{
		ScoreManager.Instance.ResetQueueCredit();
		Constants.IS_FIRST_TIME_TUTORIAL = false;
		Gameover panel = GameScene();
		EndRound(30);
		Assert.True(StandInPlayer.RunUntil(() => panel.isReady, FRAMES));
		AccessToken.CurrentAccessToken = new AccessToken("fbtoken", "fb-ann");
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			panel.shareButton.onClick.Invoke();
		}
		finally
		{
			Console.SetOut(console);
			AccessToken.CurrentAccessToken = null;
		}
		Assert.Contains("FB: ShareLink https://share.games.example/s/rO Big Time - Play. Earn. Win! - I just scored 30 in Rover Ranger", log.ToString());
	}

	[Fact]
	public void OfflineStartPlaysOnTheSavedProfileAndChallengesAndKeepsTheRound()
	{
		// Online: a challenge credited earlier comes back with the user start data.
		SceneManager shell = BootToMenu(true);
		bool added = false;
		Await<Action<string>>(h => NetworkCommunication.OnAddedCreditSucceed += h, h => NetworkCommunication.OnAddedCreditSucceed -= h, game => added = true,
			() => NetworkCommunication.Instance.AddCredit(GAME, CHALLENGE, 1), () => added);
		NetworkCommunication.Instance.GetUserStart();
		Assert.True(StandInPlayer.RunUntil(() => shell.GetChallengeTimes(GameId.RoverRanger) == 1, FRAMES));
		string name = PlayerProfile.Name;
		long tickets = Encryption.DecryptLong("k", "s", PlayerProfile.DrawPoints);
		Assert.True(tickets >= 2500);

		// Mid-round (the shell in the game with no panel open) the app goes to the background: the
		// game pauses and the cache is written. Then the app quits.
		GameScene();
		Set(shell, "_currentscene", SCENE.GAME);
		PanelManager.Instance.CloseCurrentPanel();
		StandInPlayer.Pause(true);
		Assert.Equal(PANEL.PAUSE, PanelManager.Instance.type);
		StandInPlayer.Quit();

		// The next start (a new process reads the cache file) finds no server: the saved session
		// logs in from the cache.
		string dataPath = Application.persistentDataPath;
		StandInPlayer.Reset();
		Application.persistentDataPath = dataPath;
		Application.internetReachability = NetworkReachability.NotReachable;
		typeof(OfflineCache).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		shell = FirstScene(new GameInfo[0]);
		Assert.True(StandInPlayer.RunUntil(() => PanelManager.Instance.type == PANEL.GAME_SELECTION, 600));
		Assert.Equal(name, PlayerProfile.Name);
		Assert.Equal(tickets, Encryption.DecryptLong("k", "s", PlayerProfile.DrawPoints));

		// A round: its target is the saved one; passed, its challenge is kept for the next connection.
		GameScene();
		Assert.Equal(50, shell.GetChallengeNum());
		EndRound(60);
		Assert.True(StandInPlayer.RunUntil(() => OfflineCache.Instance.Data.QueueCredits != null && OfflineCache.Instance.Data.QueueCredits.Exists(e => e.StartsWith(CHALLENGE + "|")), 300));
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
