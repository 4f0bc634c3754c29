/*
 * Adds circle-shaped emission settings to an emitter: a direction vector, spread and radius with
 * their variations, and integer edge-only and equal-spacing switches read under the circle-emitter
 * class. Emitter and node chunks are tried first, and PostProcess adds nothing beyond the
 * emitter's own adjustments.
 */
using UnityEngine;
using System;

public class esNodeCircleEmitter : esNodeEmitter
{
	public Vector3 direction;
	public float spread;
	public float spread_variation;
	public float radius;
	public float radius_variation;
	public int edge_only;
	public int equally;
	
	public esNodeCircleEmitter() : base()
	{
	}

	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if (base.ProcessSubChunk(ptr))
			return true;

		NODE_ID node_id = NODE_ID.CIRCLE_EMITTER;

		// Emitter Node
		if (CheckAndProcVec3(node_id, CHUNK_ID.IDE_CIRCLE_DIRECTION, ref direction, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_CIRCLE_SPREAD, ref spread, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_CIRCLE_SPREAD_VARIATION, ref spread_variation, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_CIRCLE_RADIUS, ref radius, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_CIRCLE_RADIUS_VARIATION, ref radius_variation, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDE_CIRCLE_CREATE_EDGE_ONLY, ref edge_only, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDE_CIRCLE_CREATE_EQUALLY, ref equally, ptr))
			return true;

		// Returns false when no circle-emitter chunk matches, leaving every field as it was.
		return false;
	}

	public override void PostProcess()
	{
		base.PostProcess();
	}
}
