/*
 * Holds a radial field's position, magnitude and attenuation read from chunk data. ProcessSubChunk
 * lets the base class try first, then matches its own three ids and returns true if any of them
 * took the chunk at ptr.
 */
using UnityEngine;
using System;

//------------------------------------------------------------------
// esRadialField class
//-----------------------------------------------------------------
public class esRadialField : esField
{
	public Vector3 position;
	public float magnitude;
	public float attenuation;


	//---------------------------------------------
	// 付加チャンクの処理
	//---------------------------------------------
	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if( base.ProcessSubChunk( ptr ) )
		{
			return true;
		}

		// Chunk ids are matched together with NODE_ID.RADIAL_FIELD.
		NODE_ID myNodeID = NODE_ID.RADIAL_FIELD;
		if( esNode.CheckAndProcVec3( myNodeID, CHUNK_ID.IDE_CIRCLE_DIRECTION, ref position, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDE_CIRCLE_RADIUS, ref magnitude, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDE_CIRCLE_SPREAD, ref attenuation, ptr ) )
		{
			return true;
		}

		return false;
	}
}
