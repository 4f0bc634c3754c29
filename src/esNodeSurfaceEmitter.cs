/*
 * Reads a surface emitter's direction, width and height with their variations, and an edge-only
 * switch under the surface-emitter class, after emitter and node chunks.
 */
using UnityEngine;
using System;

public class esNodeSurfaceEmitter : esNodeEmitter
{
	public Vector3 direction;
	
	public float width;
	public float width_variation;
	public float height;
	public float height_variation;
	public int edge_only;
	
	public esNodeSurfaceEmitter() : base()
	{
	}

	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if (base.ProcessSubChunk(ptr))
			return true;

		NODE_ID node_id = NODE_ID.SURFACEL_EMITTER;

		// Emitter Node
		if (CheckAndProcVec3(node_id, CHUNK_ID.IDE_SURFACE_DIRECTION, ref direction, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_SURFACE_WIDTH, ref width, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_SURFACE_WIDTH_VARIATION, ref width_variation, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_SURFACE_HEIGHT, ref height, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_SURFACE_HEIGHT_VARIATION, ref height_variation, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDE_SURFACE_CREATE_EDGE_ONLY, ref edge_only, ptr))
			return true;

		return false;
	}

	public override void PostProcess()
	{
		base.PostProcess();
		
		// The parsed direction is always replaced by Vector3.up here, so the value read from the
		// file does not survive post-processing.
		direction = Vector3.up;
	}
}
