// Stand-in for the Unity engine: Application; a scene load is handed to the host through StandInLoop.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = 18
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		static LogCallback registeredCallback;

		public static void RegisterLogCallback(LogCallback handler)
		{
			if (registeredCallback != null) logMessageReceived -= registeredCallback;
			registeredCallback = handler;
			if (handler != null) logMessageReceived += handler;
		}

		internal static void Report(LogType type, string message)
		{
			logMessageReceived?.Invoke(message, "", type);
		}

		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isMobilePlatform => false;
		public static string version => "1.0";
		public static string unityVersion => "stand-in";
		public static string productName => "Game";
		public static string persistentDataPath => System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin");
		public static string temporaryCachePath => System.IO.Path.GetTempPath();
		public static string dataPath => AppContext.BaseDirectory;
		public static string streamingAssetsPath => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static SystemLanguage systemLanguage => SystemLanguage.Japanese;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }

		public static string loadedLevelName => StandInLoop.LoadedScene;
		public static int loadedLevel => StandInLoop.LoadedSceneIndex;

		public static void LoadLevel(string name)
		{
			StandInLoop.RequestSceneLoad(name);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			StandInLoop.RequestSceneLoad(name);
			return new AsyncOperation { isDone = true };
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL " + url);
		}
	}
}
