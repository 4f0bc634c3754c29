/*
 * Base for field nodes: reports IsField as true and reads two integer settings under the
 * field-base class; subclasses call its ProcessSubChunk first and parse their own chunks only when
 * it returns false.
 */
using UnityEngine;
using System;

public class esField : esNode
{
	public int attach_trans;
	public int attach_rotate;

	public esField() : base()
	{
	}
	
	public override bool IsField() 
	{
		return true;
	}

	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if (base.ProcessSubChunk(ptr))
			return true;

		NODE_ID node_id = NODE_ID.FIELD_BASE;

		// Field Node
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDN_COLOR, ref attach_trans, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDN_HIDE, ref attach_rotate, ptr))
			return true;

		return false;
	}
}
