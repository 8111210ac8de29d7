using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// Blurs what its camera shows behind a panel. Blur and UnBlur move the blur strength to 1 or
	/// to 0 over the given seconds.
	/// </summary>
	public class BlurOptimizedCamera : MonoBehaviour
	{
		private float _blur;
		private float _target;
		private float _speed;

		public float blur
		{
			get { return _blur; }
		}

		public void Blur(float time)
		{
			Move(1f, time);
		}

		public void UnBlur(float time)
		{
			Move(0f, time);
		}

		private void Move(float target, float time)
		{
			_target = target;
			if (time <= 0f)
			{
				_blur = target;
				_speed = 0f;
			}
			else
			{
				_speed = Mathf.Abs(target - _blur) / time;
			}
		}

		void Update()
		{
			if (_blur != _target)
			{
				float step = _speed * Time.deltaTime;
				_blur = Mathf.Abs(_target - _blur) <= step ? _target : _blur + Mathf.Sign(_target - _blur) * step;
			}
		}
	}
}
