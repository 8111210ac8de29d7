// Stand-in for the Unity engine: Time, driven by StandInPlayer's fixed frame steps.
namespace UnityEngine
{
	public static class Time
	{
		static float s_timeScale = 1f;

		public static float deltaTime { get; private set; }
		/// <summary>
		/// Unsmoothed here, unlike Unity, which averages recent frames.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0 ? 0 : value; }
		}

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledTime += step;
			deltaTime = step * s_timeScale;
			time += deltaTime;
		}

		internal static void ResetAll()
		{
			s_timeScale = 1f;
			deltaTime = time = unscaledTime = 0;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
		}
	}
}
