/*
 * Reads a cone direction, spread and spread variation for a directional emitter, and after the
 * emitter's own post-processing folds wide cones back to 90 degrees or less.
 */
using UnityEngine;
using System;

public class esNodeDirectionalEmitter : esNodeEmitter
{
	public Vector3 cone_dir;
	public float spread;
	public float spread_variation;
	
	public esNodeDirectionalEmitter() : base()
	{
	}

	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if (base.ProcessSubChunk(ptr))
			return true;

		NODE_ID node_id = NODE_ID.DIRECTIONAL_EMITTER;

		// Emitter Node
		if (CheckAndProcVec3(node_id, CHUNK_ID.IDE_DIRECTIONAL_DIRECTION, ref cone_dir, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_DIRECTIONAL_SPREAD, ref spread, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_DIRECTIONAL_SPREAD_VARIATION, ref spread_variation, ptr))
			return true;

		return false;
	}

	public override void PostProcess()
	{
		base.PostProcess();
		
		// A spread above 90 is mirrored onto the reversed axis, e.g. 120 becomes 60 with cone_dir
		// negated; exactly 90 is kept.
		if (spread > 90.0f)
		{
			spread = 180.0f - spread;
			cone_dir *= -1.0f;
		}
	}
}
