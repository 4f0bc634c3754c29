// Stand-in for the Unity engine: Debug writes to the console.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		/// <summary>
		/// context is not used; Unity uses it to highlight that object in the editor when the
		/// message is picked.
		/// </summary>
		static void Write(LogType type, object message, Object context)
		{
			string prefix = type == LogType.Log ? "" : type + ": ";
			Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
			Application.Report(type, message == null ? "Null" : message.ToString());
		}

		public static void Log(object message) => Write(LogType.Log, message, null);
		public static void Log(object message, Object context) => Write(LogType.Log, message, context);
		public static void LogWarning(object message) => Write(LogType.Warning, message, null);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
		public static void LogError(object message) => Write(LogType.Error, message, null);
		public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception, null);
		public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception, context);

		/// <summary>
		/// Does nothing; Unity pauses the editor here.
		/// </summary>
		public static void Break()
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
		{
		}

		public static void ClearDeveloperConsole()
		{
		}
	}
}
