using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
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

	public override void Dispose()
	{
		List<Exception> errors = new List<Exception>(StandInPlayer.Errors);
		base.Dispose();
		Assert.Empty(errors);
	}

	static T Part<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The game scene as the shell holds it once the game's bundle is loaded: MidgroundCanvas with the
	/// inactive Gameover and the parts its inspector holds, the game's GameInfo and the
	/// PlatformGameScene that SceneManager adds (both set by the bundle flow).
	/// </summary>
	static Gameover GameScene(SceneManager shell)
	{
		Transform canvas = new GameObject("MidgroundCanvas").transform;
		GameObject root = new GameObject("Gameover");
		root.transform.SetParent(canvas, false);
		root.SetActive(false);
		Gameover panel = root.AddComponent<Gameover>();
		Transform t = root.transform;
		panel.overlay = Part<Animator>(t, "Overlay");
		panel.header = new GameObject("Header").transform;
		panel.header.SetParent(t, false);
		panel.bestScoreText = Part<Text>(t, "BestScore");
		panel.homeButton = Part<Button>(t, "Home");
		panel.restartButton = Part<Button>(t, "Restart");
		panel.freeStuffButton = Part<Button>(t, "FreeStuff");
		panel.freeButton = Part<Button>(t, "Free");
		panel.shareButton = Part<Button>(t, "Share");
		panel.loading = new GameObject("Loading");
		panel.noConnection = new GameObject("NoConnection");
		panel.proTip = Part<ProTip>(t, "ProTip").gameObject;
		panel.challenge = Part<ShowEndGamePopup>(t, "Challenge");
		panel.levelup = Part<ShowEndGamePopup>(t, "LevelUp");

		ScoreBoard board = Part<ScoreBoard>(t, "ScoreBoard");
		board.myAnimator = board.GetComponent<Animator>();
		board.scoreParticle = Part<AutoActiveParticle>(board.transform, "Particle");
		board.autoUpdateText = Part<AutoUpdateTextField>(board.transform, "Tickets");
		board.levelSlider = Part<LevelSlider>(board.transform, "Level");
		board.totalScore = Part<TotalScore>(board.transform, "Total");
		board.totalScore.totalTicket = Part<Text>(board.totalScore.transform, "TotalTicket");
		panel.scoreBoard = board;

		Transform leaders = Part<CanvasRenderer>(t, "Leaders").transform;
		LeaderboardContent content = Part<LeaderboardContent>(leaders, "Content");
		content.scrollRect = leaders.gameObject.AddComponent<ScrollRect>();
		content.layout = content.GetComponent<VerticalLayoutGroup>();
		content.myRectTransform = content.gameObject.AddComponent<RectTransform>();
		content.loader = new GameObject("Loader");
		content.leaderInfoPools = new GameObject[0];
		content.leaderInfoPrefab = new GameObject("LeaderInfo");
		content.leaderInfoPrefab.AddComponent<LeaderInfo>().userImage = Part<Image>(content.leaderInfoPrefab.transform, "Photo");
		content.leaderInfoPrefab.GetComponent<LeaderInfo>().imageDefault = new GameObject("Default");
		panel.leaderContent = content;

		GameInfo info = (GameInfo)RuntimeHelpers.GetUninitializedObject(typeof(GameInfo));
		info.Id = GameId.RoverRanger;
		Set(shell, "_currentGameInfo", info);
		Set(shell, "_scene", shell.gameObject.AddComponent<PlatformGameScene>());
		return panel;
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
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
		SceneManager shell = new GameObject("SceneManager").AddComponent<SceneManager>();
		shell.enabled = false;
		shell.gamesToLoad = new GameInfo[0];
		shell.extraAssets = new AssetInfo[0];
		NetworkTests.LoginGuest();
		// The user's start data brings the challenge counts (its "specialE" part).
		NetworkCommunication.Instance.GetUserStart();
		Assert.True(StandInPlayer.RunUntil(() => shell.Challenges != null, 120));
		// No code of the repo fills the profile's name from the user info (the missing strip did), so
		// the test puts the server's name there.
		LanlaTix.UserInfo user = NetworkTests.UserInfo();
		PlayerProfile.FirstName = user.name;
		PlayerProfile.LastName = user.lastName;
		PlayerProfile.Name = user.name + " " + user.lastName;
		ScoreManager.Instance.ResetQueueCredit();
		Constants.IS_FIRST_TIME_TUTORIAL = false;
		BoosterManager.Instance.ActiveBooster = null;
		Gameover panel = GameScene(shell);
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
}
