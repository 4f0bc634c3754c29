/*
 * Describes the packed binary header of a node, and the type codes that tag each node as an
 * emitter, particle or field variant.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;


/// <summary>
/// Sequential with Pack=1 leaves no padding, so the marshaled size is 4+4+32+4+4+4 = 52 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct NODE_CHUNK
{
	public uint node_id;
	public uint node_type;

	/// <summary>
	/// Marshaled inline as exactly 32 bytes rather than as a pointer.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst=32)]
	public byte[] node_name;

	public uint child_offset;
	public uint sibiling_offset;
	public uint parent_offset;
}

public enum NODE_ID : int
{
	NODE_BASE					= 1 << 24,		/**<	ベースとなるノード					*/
	EMITTER_BASE				= 2 << 24,		/**<	エミッタのベースとなるノード		*/
	/// <summary>
	/// The category sits in bits 24 and up and the subtype in bits 16 to 23. Here 0x02000000 |
	/// 0x00010000 = 0x02010000, and masking with 0xFF000000 gives EMITTER_BASE back.
	/// </summary>
	DIRECTIONAL_EMITTER			= NODE_ID.EMITTER_BASE | (0x1	<<16),	/**<	方向エミッタ					*/
	OMNI_EMITTER				= NODE_ID.EMITTER_BASE | (0x2	<<16),	/**<	Omni（全方位）エミッタ			*/
	SURFACEL_EMITTER			= NODE_ID.EMITTER_BASE | (0x3	<<16),	/**<	平面エミッタ						*/
	CIRCLE_EMITTER				= NODE_ID.EMITTER_BASE | (0x4	<<16),	/**<	円形エミッタ						*/

	PARTICLE_BASE				= 3 << 24,		/**<	パーティクルのベースとなるノード	*/
	SPRITE_PARTICLE				= NODE_ID.PARTICLE_BASE | (0x1	<<16),	/**<	スプライトパーティクル	*/
	LINE_PARTICLE				= NODE_ID.PARTICLE_BASE | (0x2	<<16),	/**<	ラインパーティクル	*/
	PLANE_PARTICLE				= NODE_ID.PARTICLE_BASE | (0x3	<<16),	/**<	平面パーティクル	*/
	MODEL_PARTICLE				= NODE_ID.PARTICLE_BASE | (0x4	<<16),	/**<	モデルパーティクル	*/

	FIELD_BASE					= 4 << 24,		/**<	フィールドのベースとなるノード		*/
	GRAVITY_FIELD				= NODE_ID.FIELD_BASE | (0x1	<<16),	/**<	重力フィールド					*/
	UNIFORM_FIELD				= NODE_ID.FIELD_BASE | (0x2	<<16),	/**<	すべての粒子に等しく影響するフィールド						*/
	RADIAL_FIELD				= NODE_ID.FIELD_BASE | (0x3	<<16),	/**<	ある中心位置から放射状に影響するフィールド					*/
	VORTEX_FIELD				= NODE_ID.FIELD_BASE | (0x4	<<16),	/**<	渦を巻くようなフィールド										*/
	DRAG_FIELD					= NODE_ID.FIELD_BASE | (0x5 << 16),	/**<	粒子の移動を阻害する摩擦力のようなフィールド				*/
	NOISE_FIELD					= NODE_ID.FIELD_BASE | (0x6 << 16)	/**<	ノイズを発生させるフィールド	*/

}
