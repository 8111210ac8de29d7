using System;
using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// The round being played, as the credit events report it: a play id, the whole seconds played,
	/// the character and the final score.
	/// </summary>
	public class GamePlayTracker
	{
		private static GamePlayTracker _instance;
		private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private int _gamePlayID;
		private int _gamePlayTime;
		private int _characterID;
		private long _gameScore;
		private float _elapsedTime;

		public static GamePlayTracker Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GamePlayTracker();
				}
				return _instance;
			}
		}

		public int GamePlayID
		{
			get { return _gamePlayID; }
		}

		public int GamePlayTime
		{
			get { return _gamePlayTime; }
			set { _gamePlayTime = value; }
		}

		public int CharacterID
		{
			get { return _characterID; }
		}

		public long GameScore
		{
			get { return _gameScore; }
			set { _gameScore = value; }
		}

		/// <summary>
		/// Starts a new round: a new play id (the start time in seconds, always above the last id),
		/// no time, no score, the current character.
		/// </summary>
		public void StartTrackinNewGame()
		{
			int id = (int)(DateTime.UtcNow - EPOCH).TotalSeconds;
			_gamePlayID = id > _gamePlayID ? id : _gamePlayID + 1;
			_characterID = (int)PlayerProfile.currentCharacter;
			ResetDataFromLastSpin();
		}

		/// <summary>
		/// Clears the time and score and keeps the play id (a slot spin within one session).
		/// </summary>
		public void ResetDataFromLastSpin()
		{
			_elapsedTime = 0f;
			_gamePlayTime = 0;
			_gameScore = 0;
		}

		public void AddElaspsedGameTime(float deltaTime)
		{
			_elapsedTime += deltaTime;
			_gamePlayTime = Mathf.FloorToInt(_elapsedTime);
		}
	}
}
