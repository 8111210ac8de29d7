using System;
using Newtonsoft.Json;

/// <summary>
/// The draw's pots as the server last sent them, and the average ticket count of the players.
/// </summary>
public class Pots
{
	private static Pots _instance;

	public static Pots Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Pots();
			}
			return _instance;
		}
	}

	public Pot[] AllPots { get; set; }
	public long AvgTicket { get; set; }
	public bool AllowDraws { get; set; }

	/// <summary>
	/// The next pot to be drawn that is not the charity pot; an empty pot (no PotId) when none.
	/// </summary>
	[JsonIgnore]
	public Pot CurrentPot
	{
		get { return Find(false); }
	}

	[JsonIgnore]
	public Pot CharityPot
	{
		get { return Find(true); }
	}

	private Pot Find(bool isCharity)
	{
		Pot found = null;
		if (AllPots != null)
		{
			for (int i = 0; i < AllPots.Length; i++)
			{
				Pot pot = AllPots[i];
				bool charity = pot.Type != null && pot.Type.ToLower().IndexOf("charity") != -1;
				if (charity != isCharity)
				{
					continue;
				}
				if (found == null || (found.EndTime < DateTime.UtcNow && pot.EndTime >= DateTime.UtcNow)
					|| (pot.EndTime >= DateTime.UtcNow && pot.EndTime < found.EndTime))
				{
					found = pot;
				}
			}
		}
		return found != null ? found : new Pot();
	}
}
