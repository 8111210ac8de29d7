using UnityEngine;
using TALNETRO;

/// <summary>
/// The in-game bar of the foreground: tickets won this round and the booster glow.
/// </summary>
public class InGameUI : MonoBehaviour
{
	public AutoActiveParticle boosterParticle;

	// The tickets shown during play, as ScoreManager counts them when they are queued.
	public long inGameTicket
	{
		get { return ScoreManager.Instance.InGameTickets; }
	}

	/// <summary>
	/// For a restart or on the way home; the count itself is cleared with ScoreManager's queue
	/// (ResetQueueCredit), which the callers reset first.
	/// </summary>
	public void ResetTicket(bool isRestart)
	{
	}

	public void ToggleBoosterParticle(bool isOn)
	{
		if (boosterParticle != null)
			boosterParticle.ToggleParticle(isOn);
	}

	public void RemoveBooseterParticle()
	{
		if (boosterParticle != null)
		{
			boosterParticle.CleanupParticle();
		}
	}
}
