/*
 * Mirrors a set of UnityEngine.Debug's logging and drawing calls, and forwards each one only when
 * IsEnable returns true. The class sits in the global namespace, so an unqualified Debug elsewhere
 * in this program binds to it instead of to UnityEngine.Debug. Those calls then pass through the
 * same gate. Every method checks the gate on each call, so IsEnable switches them all on or off
 * together.
 */
using UnityEngine;

/// <summary>
/// UnityEngine.Debug のラッパー。IsEnable() が true の時のみ出力する
/// </summary>
public static class Debug
{
	public static void Break()
	{
		if( IsEnable() )
		{
			UnityEngine.Debug.Break();
		}
	}

	public static void ClearDeveloperConsole()
	{
		if( IsEnable() )
		{
			UnityEngine.Debug.ClearDeveloperConsole();
		}
	}

	public static void DrawLine( Vector3 start, Vector3 end, Color color, float duration = 0.0f, bool depthTest = true )
	{
		if( IsEnable() )
		{
			UnityEngine.Debug.DrawLine( start, end, color, duration, depthTest );
		}
	}

	public static void DrawRay( Vector3 start, Vector3 dir, Color color, float duration = 0.0f, bool depthTest = true )
	{
		if( IsEnable() )
		{
			UnityEngine.Debug.DrawRay( start, dir, color, duration, depthTest );
		}
	}

	public static void Log( object message )
	{
		if( IsEnable() )
		{
			UnityEngine.Debug.Log( message );
		}
	}

	public static void Log( object message, UnityEngine.Object context )
	{
		if( IsEnable() )
		{
			UnityEngine.Debug.Log( message, context );
		}
	}

	public static void LogError( object message )
	{
		if( IsEnable() )
		{
			UnityEngine.Debug.LogError( message );
		}
	}

	public static void LogError( object message, UnityEngine.Object context )
	{
		if( IsEnable() )
		{
			UnityEngine.Debug.LogError( message, context );
		}
	}

	public static void LogException( System.Exception exception )
	{
		if( IsEnable() )
		{
			UnityEngine.Debug.LogException( exception );
		}
	}

	public static void LogException( System.Exception exception, UnityEngine.Object context )
	{
		if( IsEnable() )
		{
			UnityEngine.Debug.LogException( exception, context );
		}
	}

	public static void LogWarning( object message )
	{
		if( IsEnable() )
		{
			UnityEngine.Debug.LogWarning( message );
		}
	}

	public static void LogWarning( object message, UnityEngine.Object context )
	{
		if( IsEnable() )
		{
			UnityEngine.Debug.LogWarning( message, context );
		}
	}

	/// <summary>
	/// Returns a constant false, so as written every wrapper above does nothing, including Break
	/// and the Draw calls, and nothing reaches the Unity console.
	/// </summary>
	private static bool IsEnable()
	{
		return false;
	}
}
