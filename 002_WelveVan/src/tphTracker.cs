using UnityEngine;

/// <summary>
/// Counts the points a game reports during play (the "TPH Tracker" object of a game scene).
/// </summary>
public class tphTracker : MonoBehaviour
{
	private int _tickets;

	public void AddTicketsToTracker(int amount)
	{
		_tickets += amount;
	}
}
