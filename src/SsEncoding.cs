/*
 * Supplies Shift-JIS (code page 932) and UTF-8 encodings and re-encodes strings between encodings
 * via bytes.
 */
using System.Text;

public static class SsEncoding
{
	public static Encoding SJIS
	{
		get
		{
			return Encoding.GetEncoding( 932 );
		}
	}

	public static Encoding UTF8
	{
		get
		{
			return Encoding.GetEncoding( "utf-8" );
		}
	}

	public static string ConvertTo( Encoding srcEnc, Encoding dstEnc, string srcStr )
	{
		byte[] src = srcEnc.GetBytes( srcStr );
		byte[] dst = Encoding.Convert( srcEnc, dstEnc, src );
		// Sized from the converted bytes so GetChars fills it exactly, with no trailing null
		// chars.
		char[] retChar = new char[dstEnc.GetCharCount(dst, 0, dst.Length)];
		dstEnc.GetChars(dst, 0, dst.Length, retChar, 0);

		return new string( retChar );
	}
}
