using System.IO;
using UnityEngine;

/// <summary>
/// Plain text files under Application.persistentDataPath, one per name.
/// </summary>
public class BaseSaveFileManager
{
	static string GetPath( string name )
	{
		return Path.Combine( Application.persistentDataPath, name );
	}

	protected static bool IsExists( string name )
	{
		return File.Exists( GetPath( name ) );
	}

	/// <summary>
	/// Writes the whole text, replacing the file; false when it can't be written.
	/// </summary>
	public static bool _Write( string name, string data )
	{
		try
		{
			Directory.CreateDirectory( Application.persistentDataPath );
			File.WriteAllText( GetPath( name ), data );
			return true;
		}
		catch( System.Exception e )
		{
			Debug.LogWarning( "Failed _Write " + name + " : " + e.Message );
			return false;
		}
	}

	/// <summary>
	/// The file's text, or string.Empty when it doesn't exist or can't be read.
	/// </summary>
	public static string _Read( string name )
	{
		string path = GetPath( name );
		if( !File.Exists( path ) ) return string.Empty;
		try
		{
			return File.ReadAllText( path );
		}
		catch( System.Exception e )
		{
			Debug.LogWarning( "Failed _Read " + name + " : " + e.Message );
			return string.Empty;
		}
	}

	/// <summary>
	/// True when the file is gone afterwards, including when there was none.
	/// </summary>
	protected static bool _Delete( string name )
	{
		try
		{
			File.Delete( GetPath( name ) );
			return true;
		}
		catch( System.Exception e )
		{
			Debug.LogWarning( "Failed _Delete " + name + " : " + e.Message );
			return false;
		}
	}
}
