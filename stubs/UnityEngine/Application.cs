// Stand-in for the Unity engine: Application; a scene load is handed to the host through StandInLoop.
using System;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		English,
		French,
		Italian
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

		public static bool isPlaying => true;
		public static string persistentDataPath => System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin");
		public static string dataPath => AppContext.BaseDirectory;
		public static string streamingAssetsPath => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		// The machine's UI language, among those the game's string tables read; any other reads as English.
		public static SystemLanguage systemLanguage => System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
		{
			"fr" => SystemLanguage.French,
			"it" => SystemLanguage.Italian,
			_ => SystemLanguage.English
		};
		public static int targetFrameRate { get; set; } = -1;

		public static string loadedLevelName => StandInLoop.LoadedScene;

		public static void LoadLevel(string name)
		{
			StandInLoop.RequestSceneLoad(name);
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL " + url);
		}
	}
}
