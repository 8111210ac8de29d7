using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A ticket count that counts up to its new value, or jumps there when not animated.
/// </summary>
public class AutoUpdateTextField : MonoBehaviour
{
	public Text text;
	public float duration = 0.5f;

	private long _value;
	private long _start;
	private long _target;
	private float _time;

	public void UpdateAverageTicket(long amount, bool isAnimate)
	{
		_start = _value;
		_target = amount;
		_time = 0f;
		if (!isAnimate)
		{
			_value = amount;
			Show();
		}
	}

	void Update()
	{
		if (_value != _target)
		{
			_time += Time.deltaTime;
			_value = _time >= duration ? _target : (long)Mathf.Lerp(_start, _target, _time / duration);
			Show();
		}
	}

	private void Show()
	{
		if (text != null)
			text.text = TALNETRO.Conversion.AddCommas(_value);
	}
}
