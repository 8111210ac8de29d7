// Stand-in for the Unity engine: Random, seedable and deterministic.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_rng = new System.Random(0);

		public static void InitState(int seed) { s_rng = new System.Random(seed); }

		/// <summary>Upper bound excluded (as Unity); returns min when max &lt;= min.</summary>
		public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
		/// <summary>Both bounds included.</summary>
		public static float Range(float min, float max) => min + (max - min) * value;
		public static float value => (float)(s_rng.Next(0, 16777217) / 16777216.0);
	}
}
