using UnityEngine;

/// <summary>
/// The in-game bar of the foreground: tickets won this round and the booster glow.
/// </summary>
public class InGameUI : MonoBehaviour
{
	public AutoActiveParticle boosterParticle;

	private long _inGameTicket;

	public long inGameTicket
	{
		get { return _inGameTicket; }
	}

	/// <summary>
	/// Clears the round's tickets, for a restart or on the way home.
	/// </summary>
	public void ResetTicket(bool isRestart)
	{
		_inGameTicket = 0;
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
