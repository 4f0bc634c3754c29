/// <summary>
/// Chunk class codes; only the direction class, value zero, is defined.
/// </summary>
public enum CHUNK_CLASS
{
	CLASS_DIRECTION			= 0,		// DIRECTION
}
