// Stand-in for the Unity engine: Random, a seeded pseudo-random generator.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random();

		public static int seed
		{
			set { InitState(value); }
		}

		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}

		public static float value => (float)generator.NextDouble();

		// Both ranges exclude max (Unity's float range includes it, its int range does not).
		public static float Range(float min, float max)
		{
			return min + (float)generator.NextDouble() * (max - min);
		}

		public static int Range(int min, int max)
		{
			return max <= min ? min : generator.Next(min, max);
		}
	}
}
