/*
 * Packed header layout: an eight-char id array then six uints with no padding, so field order must
 * match the stored bytes exactly.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
public struct ESW_HEADER
{
	[ MarshalAs( UnmanagedType.ByValArray, SizeConst = 8 )]
	public char[] id;
	public uint	file_version;	// ファイルバージョン
	public uint	file_size;		// ファイルサイズ
	public uint	header_size;	// ヘッダーサイズ
	public uint	chunk_num;		// チャンク数
	public uint	chunk_offset;	// エミッターチャンクの先頭へのオフセット
	public uint	reserve;		// 予約
};
