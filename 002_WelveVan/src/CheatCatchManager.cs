using UnityEngine;

/// <summary>
/// Limits on what a client may claim: the most a completed challenge pays, and whether this client
/// version may start a game (the shell records its version in BigTimeCurrentVersion at start).
/// </summary>
public class CheatCatchManager
{
	private const long MAX_CHALLENGE_TICKETS = 2500;

	private static CheatCatchManager _instance;

	public static CheatCatchManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new CheatCatchManager();
			}
			return _instance;
		}
	}

	public long ChallengeTicketAmount
	{
		get { return MAX_CHALLENGE_TICKETS; }
	}

	public bool HasGoodVersion()
	{
		return PlayerPrefs.GetString("BigTimeCurrentVersion", string.Empty) != string.Empty;
	}
}
