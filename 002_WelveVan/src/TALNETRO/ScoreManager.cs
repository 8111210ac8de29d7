using System;
using System.Collections.Generic;
using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// Queue of the credit events of the round being played. The games queue their events during play
	/// and at game over; the game-over screen reads the score back and submits the queue to the server
	/// through NetworkCommunication.AddCredit. A batch that cannot be sent (offline, near the draw, or
	/// a failed request) is credited to the local profile and kept in OfflineCache.Data.QueueCredits,
	/// and SubmitLastQueue sends it after the next login.
	///
	/// One queued event is the string "eventId|num|score|gamePlayId|gamePlayTime|gameId|characterId|slots";
	/// a batch joins its events with '&' (NetworkCommunication.AddCredit(string) reads field 5 as the
	/// game name).
	/// </summary>
	public class ScoreManager
	{
		private const string OFFLINE_FILE = "bigtime-offline";
		private const string DATA_KEY_1 = "<data-key-1>";
		private const string DATA_KEY_2 = "<data-key-2>";

		private static ScoreManager _instance;

		// Raised once for every submitted batch: true when the server took it, false when it was kept
		// offline (or there was nothing to send).
		public static event Action<bool> OnAddCreditDone;

		private List<string> _roundEvents = new List<string>();
		private List<string> _pending = new List<string>();
		private List<List<string>> _waitingBatches = new List<List<string>>();
		private List<string> _sending;
		private long _inGameTickets;
		private float _scoreEventFactor = 1f;

		public static ScoreManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ScoreManager();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Ticket events queued per point of score at game over: floor(score * factor).
		/// </summary>
		public float ScoreEventFactor
		{
			get { return _scoreEventFactor; }
		}

		/// <summary>
		/// Tickets of this round's events that were shown during play (the in-game ticket counter).
		/// </summary>
		public long InGameTickets
		{
			get { return _inGameTickets; }
		}

		#region Queue
		public void QueueGameTickets(string eventId, long score, int gamePlayId, int gamePlayTime, int characterId, bool log = false, bool addFakeTickets = false)
		{
			Queue(CurrentGameId(), eventId, 1, score, gamePlayId, gamePlayTime, characterId, 0, log || addFakeTickets, null);
		}

		public void QueueGameTickets(string eventId, Vector3 position, long score, int gamePlayId, int gamePlayTime, int characterId, bool log = true, bool addFakeTickets = false)
		{
			Queue(CurrentGameId(), eventId, 1, score, gamePlayId, gamePlayTime, characterId, 0, log || addFakeTickets, new Vector3[] { position });
		}

		public void QueueGameTickets(string eventId, Vector3[] positions, long score, int gamePlayId, int gamePlayTime, int characterId, bool log = true, bool addFakeTickets = false)
		{
			Queue(CurrentGameId(), eventId, 1, score, gamePlayId, gamePlayTime, characterId, 0, log || addFakeTickets, positions);
		}

		public void QueueCredit(string eventId, bool addFakeTickets = false, bool log = false)
		{
			GamePlayTracker tracker = GamePlayTracker.Instance;
			Queue(CurrentGameId(), eventId, 1, tracker.GameScore, tracker.GamePlayID, tracker.GamePlayTime, tracker.CharacterID, 0, addFakeTickets || log, null);
		}

		public void QueueCredit(string eventId, Vector3 startPos, bool addFakeTickets = false)
		{
			GamePlayTracker tracker = GamePlayTracker.Instance;
			Queue(CurrentGameId(), eventId, 1, tracker.GameScore, tracker.GamePlayID, tracker.GamePlayTime, tracker.CharacterID, 0, true, new Vector3[] { startPos });
		}

		public void QueueCredit(string gameId, string eventId, bool addFakeTickets = false, bool log = false)
		{
			GamePlayTracker tracker = GamePlayTracker.Instance;
			Queue(gameId, eventId, 1, tracker.GameScore, tracker.GamePlayID, tracker.GamePlayTime, tracker.CharacterID, 0, addFakeTickets || log, null);
		}

		/// <summary>
		/// A slot result: amount is the tickets won (positive) or bet (negative).
		/// </summary>
		public void QueueCreditSlot(long amount, string eventId, int slots, int gamePlayId, int gamePlayTime)
		{
			Queue(CurrentGameId(), eventId, amount, amount, gamePlayId, gamePlayTime, GamePlayTracker.Instance.CharacterID, slots, false, null);
		}

		/// <summary>
		/// Score of the round's queued event eventId of game gameId (the highest one queued); 0 when
		/// none was queued.
		/// </summary>
		public long GetQueuedScore(string gameId, string eventId)
		{
			long score = 0;
			bool found = false;
			for (int i = 0; i < _roundEvents.Count; i++)
			{
				string[] fields = _roundEvents[i].Split('|');
				if (fields[0] == eventId && fields[5] == gameId)
				{
					long value = Convert.ToInt64(fields[2]);
					if (!found || value > score)
					{
						score = value;
						found = true;
					}
				}
			}
			return score;
		}

		public void SetCountTickets(long tickets)
		{
		}

		/// <summary>
		/// Drops the round: its queued events that were not submitted, its score and its in-game tickets.
		/// </summary>
		public void ResetQueueCredit()
		{
			_roundEvents.Clear();
			_pending.Clear();
			_inGameTickets = 0;
		}
		#endregion

		#region Submit
		/// <summary>
		/// Sends the events queued since the last submit as one batch.
		/// </summary>
		public void SubmitQueue()
		{
			List<string> batch = new List<string>(_pending);
			_pending.Clear();
			Send(batch);
		}

		/// <summary>
		/// Sends the events kept offline by earlier sessions (after login). isSubmitCredit also sends
		/// the events still queued in this session.
		/// </summary>
		public void SubmitLastQueue(bool isSubmitCredit = false)
		{
			List<string> batch = new List<string>();
			if (OfflineCache.Instance.Data.QueueCredits != null)
			{
				batch.AddRange(OfflineCache.Instance.Data.QueueCredits);
				if (CanSend())
				{
					OfflineCache.Instance.Data.QueueCredits.Clear();
					OfflineCache.Instance.SaveSerializeOnly(OFFLINE_FILE);
				}
				else
				{
					// Still offline: the cached events stay where they are.
					batch.Clear();
				}
			}
			if (isSubmitCredit)
			{
				batch.AddRange(_pending);
				_pending.Clear();
			}
			Send(batch);
		}

		/// <summary>
		/// Credits num times the value of eventId at once (rewards, daily deal, videos), apart from
		/// the round's queue.
		/// </summary>
		public void AddCredit(string gameId, string eventId, long num, int slots)
		{
			GamePlayTracker tracker = GamePlayTracker.Instance;
			List<string> batch = new List<string>();
			batch.Add(MakeEvent(eventId, num, 0, tracker.GamePlayID, tracker.GamePlayTime, gameId, tracker.CharacterID, slots));
			Send(batch);
		}
		#endregion

		#region Private
		private void Queue(string gameId, string eventId, long num, long score, int gamePlayId, int gamePlayTime, int characterId, int slots, bool showTicket, Vector3[] positions)
		{
			string creditEvent = MakeEvent(eventId, num, score, gamePlayId, gamePlayTime, gameId, characterId, slots);
			_roundEvents.Add(creditEvent);
			_pending.Add(creditEvent);
			if (showTicket)
			{
				_inGameTickets += EventValue(eventId) * num;
				if (positions != null && positions.Length > 0)
				{
					ForegroundManager.Instance.PlayFlyTicket(positions);
				}
			}
		}

		private static string MakeEvent(string eventId, long num, long score, int gamePlayId, int gamePlayTime, string gameId, int characterId, int slots)
		{
			return eventId + "|" + num + "|" + score + "|" + gamePlayId + "|" + gamePlayTime + "|" + gameId + "|" + characterId + "|" + slots;
		}

		private static string CurrentGameId()
		{
			GameInfo info = Constants.SINGLE_GAME_PLATFORM ? PlatformPanelManager.Instance.gameInfo : SceneManager.Instance.gameInfo;
			return info != null ? info.IdAsString : string.Empty;
		}

		private static long EventValue(string eventId)
		{
			long value;
			return TicketEvent.Events.TryGetValue(eventId, out value) ? value : 0;
		}

		private static bool CanSend()
		{
			return NetworkCommunication.Instance.isOnline && NetworkCommunication.Instance.registered && !ForegroundManager.Instance.SkipTransactions();
		}

		private void Send(List<string> batch)
		{
			if (batch.Count == 0)
			{
				RaiseDone(false);
				return;
			}
			if (_sending != null)
			{
				// One request at a time: NetworkCommunication keeps a single pending credit.
				_waitingBatches.Add(batch);
				return;
			}
			if (!CanSend())
			{
				KeepOffline(batch);
				RaiseDone(false);
				return;
			}
			_sending = batch;
			NetworkCommunication.OnAddedCreditSucceed += OnAddedCreditSucceed;
			NetworkCommunication.OnAddedCreditFailed += OnAddedCreditFailed;
			NetworkCommunication.Instance.AddCredit(string.Join("&", batch.ToArray()));
		}

		private void OnAddedCreditSucceed(string gameName)
		{
			FinishSending(true);
		}

		private void OnAddedCreditFailed()
		{
			FinishSending(false);
		}

		private void FinishSending(bool isSent)
		{
			NetworkCommunication.OnAddedCreditSucceed -= OnAddedCreditSucceed;
			NetworkCommunication.OnAddedCreditFailed -= OnAddedCreditFailed;
			List<string> batch = _sending;
			_sending = null;
			if (!isSent)
			{
				KeepOffline(batch);
			}
			RaiseDone(isSent);
			if (_waitingBatches.Count > 0)
			{
				List<string> next = _waitingBatches[0];
				_waitingBatches.RemoveAt(0);
				Send(next);
			}
		}

		/// <summary>
		/// Credits the batch to the local profile and keeps it in the offline cache for SubmitLastQueue.
		/// </summary>
		private void KeepOffline(List<string> batch)
		{
			long tickets = 0;
			long lifeTimeTickets = 0;
			for (int i = 0; i < batch.Count; i++)
			{
				string[] fields = batch[i].Split('|');
				long amount = EventValue(fields[0]) * Convert.ToInt64(fields[1]);
				tickets += amount;
				if (amount > 0 && fields[5].ToLower().IndexOf("slot") == -1)
				{
					lifeTimeTickets += amount;
				}
			}
			long drawPoints = Encryption.DecryptLong(DATA_KEY_1, DATA_KEY_2, PlayerProfile.DrawPoints) + tickets;
			long lifeTimePoints = Encryption.DecryptLong(DATA_KEY_1, DATA_KEY_2, PlayerProfile.LifeTimePoints) + lifeTimeTickets;
			PlayerProfile.DrawPoints = Encryption.Encrypt(DATA_KEY_1, DATA_KEY_2, drawPoints);
			PlayerProfile.LifeTimePoints = Encryption.Encrypt(DATA_KEY_1, DATA_KEY_2, lifeTimePoints);

			OfflineCacheData data = OfflineCache.Instance.Data;
			if (data.QueueCredits == null)
			{
				data.QueueCredits = new List<string>();
			}
			data.QueueCredits.AddRange(batch);
			data.DrawPoints = PlayerProfile.DrawPoints;
			data.LifeTimePoints = PlayerProfile.LifeTimePoints;
			OfflineCache.Instance.SaveSerializeOnly(OFFLINE_FILE);
		}

		private static void RaiseDone(bool isSendingData)
		{
			if (OnAddCreditDone != null)
			{
				OnAddCreditDone(isSendingData);
			}
		}
		#endregion
	}
}
