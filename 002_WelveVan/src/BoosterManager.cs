using System;

/// <summary>
/// The player's active booster (a ticket multiplier that runs for a while).
/// </summary>
public class BoosterManager
{
	private static BoosterManager _instance;

	public static BoosterManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new BoosterManager();
			}
			return _instance;
		}
	}

	public Booster ActiveBooster { get; set; }

	/// <summary>
	/// Time the active booster has left, "m:ss" (or "h:mm:ss" past an hour); "0:00" when none.
	/// </summary>
	public string GetActiveBoosterTimeString()
	{
		TimeSpan left = TimeSpan.Zero;
		if (ActiveBooster != null && ActiveBooster.ExpirationTime > DateTime.UtcNow)
		{
			left = ActiveBooster.ExpirationTime - DateTime.UtcNow;
		}
		if (left.TotalHours >= 1)
		{
			return string.Format("{0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
		}
		return string.Format("{0}:{1:00}", left.Minutes, left.Seconds);
	}

	/// <summary>
	/// Booster awarded on reaching a level: EPIC every 10th level, MEGA every 5th, SUPER every
	/// other even level, none otherwise.
	/// </summary>
	public BoosterType GetBoosterForNextLevel(long level)
	{
		if (level <= 0)
		{
			return BoosterType.NONE;
		}
		if (level % 10 == 0)
		{
			return BoosterType.EPIC;
		}
		if (level % 5 == 0)
		{
			return BoosterType.MEGA;
		}
		if (level % 2 == 0)
		{
			return BoosterType.SUPER;
		}
		return BoosterType.NONE;
	}

	/// <summary>
	/// Family name of the active booster in lower case ("super", "mega", "epic"); "none" without one.
	/// </summary>
	public string GetBoosterName()
	{
		if (ActiveBooster == null)
		{
			return BoosterType.NONE.ToString().ToLower();
		}
		return Booster.GetTypeFromString(ActiveBooster.Type.ToString()).ToString().ToLower();
	}
}
