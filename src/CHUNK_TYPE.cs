/// <summary>
/// Four value kinds numbered without gaps from 0 to 3.
/// </summary>
public enum CHUNK_TYPE
{
	TEXT							= 0,	// テキスト
	NUMERIC							= 1,	// 数値
	VECTOR3							= 2,	// ベクター３成分
	VECTOR4							= 3,	// ベクター４成分
}
