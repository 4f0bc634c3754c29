// Stand-in for the Unity engine: Time, advanced by a fixed step each frame of the stand-in's loop.
namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 60f;

		static float sceneStart;

		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get; private set; } = Step;
		public static float unscaledDeltaTime { get; private set; } = Step;
		public static float smoothDeltaTime => deltaTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime => time;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup => unscaledTime;
		public static float timeSinceLevelLoad => time - sceneStart;
		public static int captureFramerate { get; set; }

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = Step;
			deltaTime = Step * timeScale;
			unscaledTime += Step;
			time += deltaTime;
		}

		internal static void SceneLoaded()
		{
			sceneStart = time;
		}

		internal static void ResetClock()
		{
			time = 0f;
			unscaledTime = 0f;
			sceneStart = 0f;
			frameCount = 0;
			timeScale = 1f;
			deltaTime = Step;
			unscaledDeltaTime = Step;
			fixedDeltaTime = 0.02f;
		}
	}
}
