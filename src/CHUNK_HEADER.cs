/*
 * Four packed uints form a sixteen-byte chunk header with no padding between fields.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
public struct CHUNK_HEADER
{
	public uint chunk_id;				// チャンクID
	public uint chunk_size;				// チャンクサイズ（自身を含まない）
	public uint subchunk_num;			// サブチャンク数
	public uint reserve;							// 予約
}
