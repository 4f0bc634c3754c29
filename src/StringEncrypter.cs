using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES (CBC) over UTF-8 text. The key and IV strings are folded into 32 and 16 bytes as
/// Security.AesCrypt does. zeroPadding: true pads with zero bytes, the form of the server's
/// requests and replies; false uses PKCS7, the form of the local saves.
/// </summary>
public static class StringEncrypter
{
	static Aes Create( string key, string iv, bool zeroPadding )
	{
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = zeroPadding ? PaddingMode.Zeros : PaddingMode.PKCS7;
		aes.Key = Fold( Encoding.UTF8.GetBytes( key ), 32 );
		aes.IV = Fold( Encoding.UTF8.GetBytes( iv ), 16 );
		return aes;
	}

	static byte[] Fold( byte[] value, int size )
	{
		byte[] result = new byte[size];
		for( int i = 0; i < value.Length; i++ ) result[i % size] = value[i];
		return result;
	}

	public static byte[] EncryptString( string text, string key, string iv, bool zeroPadding )
	{
		using( Aes aes = Create( key, iv, zeroPadding ) )
		using( ICryptoTransform encryptor = aes.CreateEncryptor() )
		{
			byte[] bytes = Encoding.UTF8.GetBytes( text );
			return encryptor.TransformFinalBlock( bytes, 0, bytes.Length );
		}
	}

	/// <summary>
	/// Decrypts Base64 text (the URL-safe '-' and '_' are accepted too). Text that isn't Base64 or
	/// doesn't decrypt with this key gives string.Empty.
	/// </summary>
	public static string DecryptString( string base64, string key, string iv, bool zeroPadding )
	{
		if( string.IsNullOrEmpty( base64 ) ) return string.Empty;
		try
		{
			byte[] bytes = Convert.FromBase64String( base64.Replace( '-', '+' ).Replace( '_', '/' ) );
			using( Aes aes = Create( key, iv, zeroPadding ) )
			using( ICryptoTransform decryptor = aes.CreateDecryptor() )
			{
				string text = Encoding.UTF8.GetString( decryptor.TransformFinalBlock( bytes, 0, bytes.Length ) );
				return zeroPadding ? text.TrimEnd( '\0' ) : text;
			}
		}
		catch( FormatException )
		{
			return string.Empty;
		}
		catch( CryptographicException )
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// The encrypted text as URL- and file-name-safe Base64 ('-' and '_' for '+' and '/').
	/// </summary>
	public static string GetEncryptString( string text, string key, string iv, bool zeroPadding )
	{
		return Convert.ToBase64String( EncryptString( text, key, iv, zeroPadding ) ).Replace( '+', '-' ).Replace( '/', '_' );
	}
}
