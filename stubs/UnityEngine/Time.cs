// Stand-in for the Unity engine: Time, advanced by a fixed step each frame of the stand-in's loop.
namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 60f;

		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get; private set; } = Step;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup => unscaledTime;

		internal static void Advance()
		{
			frameCount++;
			deltaTime = Step * timeScale;
			unscaledTime += Step;
			time += deltaTime;
		}

		internal static void ResetClock()
		{
			time = 0f;
			unscaledTime = 0f;
			frameCount = 0;
			timeScale = 1f;
			deltaTime = Step;
		}
	}
}
