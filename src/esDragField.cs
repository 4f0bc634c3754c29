/*
 * Reads a drag field's position vector and float magnitude from chunks tagged with the drag-field
 * class, after the shared field and node parsers have had first claim.
 */
using UnityEngine;
using System;

public class esDragField : esField
{
	public Vector3 position;
	public float magnitude;

	public esDragField()
	{
	}
	
	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if (base.ProcessSubChunk(ptr))
			return true;

		NODE_ID node_id = NODE_ID.DRAG_FIELD;

		// Field Node
		if (CheckAndProcVec3(node_id, CHUNK_ID.IDP_MODEL_NAME, ref position, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDP_MODEL_ENABLE_TEXTURE, ref magnitude, ptr))
			return true;

		return false;
	}
}
