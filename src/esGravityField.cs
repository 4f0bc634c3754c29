/*
 * Reads a gravity field's direction vector and float magnitude from chunks tagged with the
 * gravity-field class, only after the shared field and node parsers have declined the chunk.
 */
using UnityEngine;
using System;

public class esGravityField : esField
{
	public Vector3 direction;
	public float magnitude;

	public esGravityField() : base()
	{
	}
	
	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if (base.ProcessSubChunk(ptr))
			return true;

		NODE_ID node_id = NODE_ID.GRAVITY_FIELD;

		// Field Node
		if (CheckAndProcVec3(node_id, CHUNK_ID.IDE_DIRECTIONAL_SPREAD, ref direction, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_DIRECTIONAL_DIRECTION, ref magnitude, ptr))
			return true;

		return false;
	}
}
