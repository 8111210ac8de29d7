using UnityEngine;

/// <summary>
/// One tutorial finger. It walks through the hint's positions, gliding there when the hint says
/// lerp and jumping otherwise, rests stopFor seconds at each, and starts over when it loops.
/// </summary>
public class FingerContainer : MonoBehaviour
{
	public float moveTime = 0.5f;

	private GameHelpFinger _finger;
	private Vector3[] _positions;
	private float _stopFor;
	private int _index;
	private float _time;
	private bool _isPlaying;

	public void Initialize(GameHelpFinger finger, float stopFor)
	{
		_finger = finger;
		_positions = finger.Positions;
		_stopFor = stopFor;
		_index = 0;
		_time = 0f;
		_isPlaying = false;
		if (finger.Scale != Vector3.zero)
			transform.localScale = finger.Scale;
		if (_positions != null && _positions.Length > 0)
			transform.localPosition = _positions[0];
	}

	public void Play()
	{
		_index = 0;
		_time = 0f;
		_isPlaying = _positions != null && _positions.Length > 0;
	}

	public void StopUpdate()
	{
		_isPlaying = false;
	}

	void Update()
	{
		if (!_isPlaying)
			return;
		_time += Time.deltaTime;
		if (_time < _stopFor)
			return;

		int next = _index + 1;
		if (next >= _positions.Length)
		{
			if (!_finger.loop)
			{
				_isPlaying = false;
				return;
			}
			next = 0;
		}

		float t = _finger.lerp && moveTime > 0f ? Mathf.Clamp01((_time - _stopFor) / moveTime) : 1f;
		transform.localPosition = Vector3.Lerp(_positions[_index], _positions[next], t);
		if (t >= 1f)
		{
			_index = next;
			_time = 0f;
		}
	}
}
