using UnityEngine;

/// <summary>
/// A particle effect that switches its GameObject on to play and off again when it has played
/// for duration seconds (0 keeps it on), so pools can take the inactive ones.
/// </summary>
public class AutoActiveParticle : MonoBehaviour
{
	public float duration = 1f;

	private float _timeLeft;
	private bool _isPlaying;

	public void ToggleParticle(bool isOn)
	{
		_isPlaying = isOn;
		_timeLeft = duration;
		gameObject.SetActive(isOn);
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < systems.Length; i++)
		{
			if (isOn)
				systems[i].Play();
			else
				systems[i].Stop();
		}
	}

	public void CleanupParticle()
	{
		ToggleParticle(false);
	}

	void Update()
	{
		if (_isPlaying && duration > 0f)
		{
			_timeLeft -= Time.deltaTime;
			if (_timeLeft <= 0f)
				CleanupParticle();
		}
	}
}
