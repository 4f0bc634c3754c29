/*
 * Holds a vortex field's centre position and axis, both read as three-component vectors from chunk
 * data. ProcessSubChunk tries the base class first, then its two ids under NODE_ID.VORTEX_FIELD.
 */
using UnityEngine;
using System;

//------------------------------------------------------------------
// esVortexField class
//-----------------------------------------------------------------
public class esVortexField : esField
{
	public Vector3 position;
	public Vector3 axis;


	//---------------------------------------------
	// 付加チャンクの処理
	//---------------------------------------------
	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if( base.ProcessSubChunk( ptr ) )
		{
			return true;
		}

		NODE_ID myNodeID = NODE_ID.VORTEX_FIELD;
		if( esNode.CheckAndProcVec3( myNodeID, CHUNK_ID.IDP_PLANE_ENABLE_ROTATE, ref position, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcVec3( myNodeID, CHUNK_ID.IDP_PLANE_ROTATE_AXIS, ref axis, ptr ) )
		{
			return true;
		}

		// A chunk that matches neither id returns false.
		return false;
	}
}
