using System;
using TALNETRO;
using UnityEngine;
using Xunit;

/// <summary>
/// The round's ticket queue (TALNETRO.ScoreManager): read back at game over and sent to the server
/// stand-in as AddCredit batches.
/// </summary>
public class ScoreTests : EngineTest
{
	private const string GAME = "RoverRanger";
	private const string SCORE_EVENT = "RoverRanger-ScoreEvent";
	private const string TICKET_EVENT = "RoverRanger-TicketEvent";

	public ScoreTests()
	{
		ScoreManager.Instance.ResetQueueCredit();
	}

	/// <summary>A round as a game plays it: a ticket caught, then floor(score * factor) score events.</summary>
	private static void PlayRound(long score)
	{
		GamePlayTracker.Instance.GameScore = score;
		ScoreManager.Instance.QueueCredit(GAME, TICKET_EVENT, true);
		int scoreTickets = Mathf.FloorToInt(score * ScoreManager.Instance.ScoreEventFactor);
		for (int i = 0; i < scoreTickets; i++)
			ScoreManager.Instance.QueueCredit(GAME, SCORE_EVENT);
	}

	/// <summary>Submits and steps until ScoreManager reports the batch done; true when the server took it.</summary>
	private static bool Submit(Action submit)
	{
		bool? sent = null;
		Await<Action<bool>>(h => ScoreManager.OnAddCreditDone += h, h => ScoreManager.OnAddCreditDone -= h, isSent => sent = isSent, submit, () => sent.HasValue);
		return sent.Value;
	}

	[Fact]
	public void QueuedRoundIsReadBackAndSentAsOneCredit()
	{
		LoginGuest();
		long before = UserInfo().currentCredit;
		int requests = 0;
		PlayRound(7);
		Assert.Equal(7, ScoreManager.Instance.GetQueuedScore(GAME, SCORE_EVENT));
		Assert.Equal(TicketEvent.Events[TICKET_EVENT], ScoreManager.Instance.InGameTickets);
		Await<Action<string>>(h => NetworkCommunication.OnAddedCreditSucceed += h, h => NetworkCommunication.OnAddedCreditSucceed -= h, game => requests++,
			() => Assert.True(Submit(ScoreManager.Instance.SubmitQueue)), () => true);
		Assert.Equal(1, requests);
		long expected = 7 * TicketEvent.Events[SCORE_EVENT] + TicketEvent.Events[TICKET_EVENT];
		Assert.Equal(before + expected, UserInfo().currentCredit);
	}

	[Fact]
	public void SubmitSendsOnlyNewEventsAndResetDropsTheRound()
	{
		LoginGuest();
		PlayRound(3);
		Assert.True(Submit(ScoreManager.Instance.SubmitQueue));

		// Submitted events stay readable for the game-over screen but are not sent again.
		Assert.Equal(3, ScoreManager.Instance.GetQueuedScore(GAME, SCORE_EVENT));
		Assert.False(Submit(ScoreManager.Instance.SubmitQueue));

		ScoreManager.Instance.ResetQueueCredit();
		Assert.Equal(0, ScoreManager.Instance.GetQueuedScore(GAME, SCORE_EVENT));
		Assert.Equal(0, ScoreManager.Instance.InGameTickets);
	}

	[Fact]
	public void BatchKeptOfflineIsSentAfterTheNextLogin()
	{
		LoginGuest();
		long before = UserInfo().currentCredit;
		NetworkCommunication.Instance.isOnline = false;
		PlayRound(4);
		Assert.False(Submit(ScoreManager.Instance.SubmitQueue));
		Assert.Equal(5, OfflineCache.Instance.Data.QueueCredits.Count);

		NetworkCommunication.Instance.isOnline = true;
		Assert.True(Submit(() => ScoreManager.Instance.SubmitLastQueue()));
		Assert.Empty(OfflineCache.Instance.Data.QueueCredits);
		Assert.Equal(before + 4 + TicketEvent.Events[TICKET_EVENT], UserInfo().currentCredit);
	}
}
