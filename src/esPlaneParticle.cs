/*
 * Holds a plane particle's settings read from chunk data. ProcessSubChunk offers the chunk at ptr
 * first to the base class, then to its own fields by chunk id, then to the texture, and returns
 * true as soon as one of them takes it. PostProcess then adjusts the loaded values: it turns the
 * size chaos mode into a base size and range, switches off animations whose start equals their
 * end, and rescales colours from 0..255 to 0..1. It must run once, after all chunks, because a
 * second run would shift size and divide the colours again.
 */
using UnityEngine;
using System;

//------------------------------------------------------------------
// esPlaneParticle class
// 平面パーティクル
//-----------------------------------------------------------------
public class esPlaneParticle : esParticle
{
	public int rotate_animation;
	public Vector3 rotation_axis;
	public float rotate_speed;
	public int rotate_random;
	public int rotate_random_axis;
	public float size;
	public float size_chaos;
	/// <summary>
	/// This field is private and is read only by PostProcess.
	/// </summary>
	int size_chaos_mode;
	public int aspect_animation;
	public float aspect_start;
	public float aspect_end;
	public int scale_animation;
	public float scale_start;
	public float scale_end;
	public int color_animation;
	public Vector4 color_start;
	public Vector4 color_end;


	//---------------------------------------------
	// 付加チャンクの処理
	//---------------------------------------------
	public override bool ProcessSubChunk(IntPtr ptr)
	{
		// The base class gets the first chance, so its chunk ids take precedence over this class's
		// ids.
		if( base.ProcessSubChunk( ptr ) )
		{
			return true;
		}

		NODE_ID myNodeID = NODE_ID.PLANE_PARTICLE;
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_PLANE_ENABLE_ROTATE, ref rotate_animation, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcVec3( myNodeID, CHUNK_ID.IDP_PLANE_ROTATE_AXIS, ref rotation_axis, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_PLANE_ROTATE_ANGLE_SPEED, ref rotate_speed, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_PLANE_RANDOM_ROTATE, ref rotate_random, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_PLANE_RANDOM_AXIS, ref rotate_random_axis, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_PLANE_SIZE, ref size, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_PLANE_SIZE_CHAOS, ref size_chaos, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_PLANE_SIZE_CHAOS_MODE, ref size_chaos_mode, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_PLANE_ENABLE_ASPECT, ref aspect_animation, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_PLANE_ASPECT_START, ref aspect_start, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_PLANE_ASPECT_END, ref aspect_end, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_PLANE_ENABLE_SCALE, ref scale_animation, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_PLANE_SCALE_START, ref scale_start, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_PLANE_SCALE_END, ref scale_end, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_PLANE_ENABLE_COLOR, ref color_animation, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcVec4( myNodeID, CHUNK_ID.IDP_PLANE_COLOR_START, ref color_start, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcVec4( myNodeID, CHUNK_ID.IDP_PLANE_COLOR_END, ref color_end, ptr ) )
		{
			return true;
		}
		// These blend and depth settings are stored in fields inherited from esParticle.
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_PLANE_ENABLE_ALPHA_BLEND, ref alpha_blend_enable, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_PLANE_ENABLE_ALPHA_TEST, ref alpha_test, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_PLANE_ALPHA_BLEND, ref alpha_blend_mode, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_PLANE_ENABLE_Z_TEST, ref z_test, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_PLANE_ENABLE_Z_WRITE, ref z_write, ptr ) )
		{
			return true;
		}
		// Texture chunks are checked last, using this node's id.
		if( texture.ProcessSubChunk( myNodeID, ptr ) )
		{
			return true;
		}

		return false;
	}


	//---------------------------------------------
	// 読み込み後のデータを調整
	//---------------------------------------------
	public override void PostProcess()
	{
		base.PostProcess();

		// Mode 1 lowers the base by size_chaos. Mode 2 also doubles the range, so size 10 with
		// chaos 2 becomes base 8 with range 4, covering 8 to 12. Mode 0 and any other value change
		// nothing.
		if( size_chaos_mode == 0 ){}
		if( size_chaos_mode == 1 )
		{
			size -= size_chaos;
		}
		if( size_chaos_mode == 2 )
		{
			size -= size_chaos;
			size_chaos *= 2.0f;
		}

		// An equal start and end turn the flag off, and a flag that is off sets end to start, so
		// end can be used without checking the flag.
		if( aspect_end == aspect_start )
		{
			aspect_animation = 0;
		}
		if( aspect_animation == 0 )
		{
			aspect_end = aspect_start;
		}

		if( color_start == color_end )
		{
			color_animation = 0;
		}
		if( color_animation == 0 )
		{
			color_end = color_start;
		}

		if( scale_end == scale_start )
		{
			scale_animation = 0;
		}
		if( scale_animation == 0 )
		{
			scale_end = scale_start;
		}

		// Colours are loaded as 0..255 values and rescaled here; 255 becomes 1.
		color_end /= 255.0f;
		color_start /= 255.0f;
	}
}
