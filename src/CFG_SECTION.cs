/*
 * Marshalled as a uint version followed by 28 reserved chars, packed without padding.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
public struct CFG_SECTION
{
	public uint system_version;	// システムバージョン
	[ MarshalAs( UnmanagedType.ByValArray, SizeConst = 28 )]
	public char[] reserve;
}
