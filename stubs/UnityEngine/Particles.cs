// Stand-in for the Unity engine: ParticleSystem and its main module; it plays from Play until Stop, or for its duration when it does not loop, and draws nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// The engine's default duration; scenes are not written.
		private const float Duration = 5f;

		private bool _isPlaying;
		private float _playedAt;
		private bool _loop = true;
		private MinMaxCurve _startSize = 1f;
		private MinMaxCurve _startDelay = 0f;
		private MinMaxGradient _startColor = Color.white;

		public bool isPlaying => _isPlaying && (_loop || Time.time < _playedAt + Duration);
		public MainModule main => new MainModule(this);
		public Color startColor { get { return _startColor.color; } set { _startColor = value; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
			{
				system._isPlaying = true;
				system._playedAt = Time.time;
			}
		}
		public void Stop() { _isPlaying = false; }
		public void Clear() { }

		internal override void ResetEngineState() { _isPlaying = false; }

		// A view onto the system: its setters write through, as in Unity.
		public struct MainModule
		{
			private readonly ParticleSystem _system;

			internal MainModule(ParticleSystem system) { _system = system; }

			public bool loop { get { return _system._loop; } set { _system._loop = value; } }
			public MinMaxCurve startSize { get { return _system._startSize; } set { _system._startSize = value; } }
			public MinMaxCurve startDelay { get { return _system._startDelay; } set { _system._startDelay = value; } }
			public MinMaxGradient startColor { get { return _system._startColor; } set { _system._startColor = value; } }
		}

		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant) { this.constant = constant; }

			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		public struct MinMaxGradient
		{
			public Color color;

			public MinMaxGradient(Color color) { this.color = color; }

			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}
	}
}
