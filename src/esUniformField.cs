/*
 * Holds a uniform field's direction and magnitude read from chunk data. ProcessSubChunk lets the
 * base class take the chunk first, then tries its two ids with NODE_ID.UNIFORM_FIELD and returns
 * false if neither matches.
 */
using UnityEngine;
using System;

//------------------------------------------------------------------
// esUniformField class
//-----------------------------------------------------------------
public class esUniformField : esField
{
	public Vector3 direction;
	public float magnitude;


	//---------------------------------------------
	// 付加チャンクの処理
	//---------------------------------------------
	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if( base.ProcessSubChunk( ptr ) )
		{
			return true;
		}

		NODE_ID myNodeID = NODE_ID.UNIFORM_FIELD;
		// The direction is read as a three-component vector.
		if( esNode.CheckAndProcVec3( myNodeID, CHUNK_ID.IDE_SURFACE_WIDTH, ref direction, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDE_SURFACE_DIRECTION, ref magnitude, ptr ) )
		{
			return true;
		}

		return false;
	}
}
