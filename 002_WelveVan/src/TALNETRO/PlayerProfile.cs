using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// The signed-in player's profile. Ticket counts and level values are kept encrypted (as the
	/// callers read and write them through Encryption).
	/// </summary>
	public static class PlayerProfile
	{
		private static LevelInfo _level = new LevelInfo();

		public static string Name { get; set; }
		public static string FirstName { get; set; }
		public static string LastName { get; set; }
		public static string FbId { get; set; }
		public static string LevelName { get; set; }

		// Encrypted values.
		public static string DrawPoints { get; set; }
		public static string LifeTimePoints { get; set; }
		public static string LastDrawCredit { get; set; }
		public static string BankTickets { get; set; }

		public static LevelInfo Level
		{
			get { return _level; }
			set { _level = value; }
		}

		public static CHARACTER currentCharacter { get; set; }
		public static CharacterData[] characterData { get; set; }
		public static LanlaTix.UserRefInfo userRefInfo { get; set; }
		public static string notificationString { get; set; }
		public static bool refUsed { get; set; }
		public static bool IsDailyViewed { get; set; }
		public static bool IsCharity { get; set; }

		/// <summary>
		/// Multiplier of the score tickets: the active booster's influence, 1 without one.
		/// </summary>
		public static float BonusScores
		{
			get { return BoosterMultiplier(); }
		}

		/// <summary>
		/// Multiplier of the tickets caught in play: the active booster's influence, 1 without one.
		/// </summary>
		public static float BonusTickets
		{
			get { return BoosterMultiplier(); }
		}

		/// <summary>
		/// Forgets the signed-in player (logout). The character list read from Resources is kept.
		/// </summary>
		public static void ResetParams()
		{
			Name = string.Empty;
			FirstName = string.Empty;
			LastName = string.Empty;
			FbId = string.Empty;
			LevelName = string.Empty;
			DrawPoints = string.Empty;
			LifeTimePoints = string.Empty;
			LastDrawCredit = string.Empty;
			BankTickets = string.Empty;
			_level = new LevelInfo();
			userRefInfo = null;
			notificationString = string.Empty;
			refUsed = false;
			IsDailyViewed = false;
			IsCharity = false;
		}

		private static float BoosterMultiplier()
		{
			Booster booster = BoosterManager.Instance.ActiveBooster;
			if (booster != null && booster.Active && booster.ExpirationTime > System.DateTime.UtcNow)
			{
				return booster.Influence;
			}
			return 1f;
		}
	}
}
