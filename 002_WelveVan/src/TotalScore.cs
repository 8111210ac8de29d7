using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

/// <summary>
/// The game-over total: the round's score as tickets, with the booster mark.
/// </summary>
public class TotalScore : MonoBehaviour
{
	public Text totalTicket;
	public GameObject booster;

	private long _allTickets;

	public long allTickets
	{
		get { return _allTickets; }
	}

	public void Init(long score)
	{
		_allTickets = score;
		if (totalTicket != null)
			totalTicket.text = TALNETRO.Conversion.AddCommas(score);
		if (booster != null)
			booster.SetActive(PlayerProfile.BonusScores > 1f || PlayerProfile.BonusTickets > 1f);
	}

	public void HideBooster()
	{
		if (booster != null)
			booster.SetActive(false);
	}
}
