/*
 * Reads a noise field's float magnitude and three integer per-axis settings under the noise-field
 * class, once the field and node parsers have declined the chunk.
 */
using UnityEngine;
using System;

public class esNoiseField : esField
{
	public int axis_x;
	public int axis_y;
	public int axis_z;
	public float magnitude;

	public esNoiseField() : base()
	{
	}
	
	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if (base.ProcessSubChunk(ptr))
			return true;

		// Each check returns true once its id matches, so at most one of these fields changes per
		// chunk.
		NODE_ID node_id = NODE_ID.NOISE_FIELD;

		// Field Node
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDF_NOISE_MAGNITUDE, ref magnitude, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDF_NOISE_AXIS_X, ref axis_x, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDF_NOISE_AXIS_Y, ref axis_y, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDF_NOISE_AXIS_Z, ref axis_z, ptr))
			return true;

		return false;
	}
}
