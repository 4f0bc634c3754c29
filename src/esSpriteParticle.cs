/*
 * Holds a billboard particle's settings read from chunk data. ProcessSubChunk tries the base
 * class, then its own fields by chunk id, then the texture, and stops at the first that takes the
 * chunk at ptr. PostProcess runs once after loading and adjusts the values. It applies the chaos
 * modes to size and twist angle, and turns off animations whose start equals their end, setting
 * end to start. It makes twist and its values agree, and scales colours from 0..255 to 0..1.
 */
using UnityEngine;
using System;

//------------------------------------------------------------------
// esSpriteParticle
// ビルボードパーティクル
//-----------------------------------------------------------------
public class esSpriteParticle : esParticle
{
	public float size;
	public float size_chaos;
	/// <summary>
	/// The two chaos-mode fields are private and only control PostProcess.
	/// </summary>
	int size_chaos_mode;
	public int aspect_animation;
	public float aspect_start;
	public float aspect_end;
	public int scale_animation;
	public float scale_start;
	public float scale_end;
	public int twist_enable;
	public float twist_angle;
	public float twist_chaos;
	int twist_chaos_mode;
	public float twist_angle_speed;
	public int twist_angle_random_reverse;
	public int color_animation;
	public Vector4 color_start;
	public Vector4 color_end;


	//---------------------------------------------
	// 付加チャンクの処理
	//---------------------------------------------
	public override bool ProcessSubChunk(IntPtr ptr)
	{
		// Base chunks are tried first, before this class's ids.
		if( base.ProcessSubChunk( ptr ) )
		{
			return true;
		}

		NODE_ID myNodeID = NODE_ID.SPRITE_PARTICLE;
		// size, size_chaos and size_chaos_mode are matched by these chunk ids together with
		// NODE_ID.SPRITE_PARTICLE.
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDE_DIRECTIONAL_DIRECTION, ref size, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDE_DIRECTIONAL_SPREAD, ref size_chaos, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDE_DIRECTIONAL_SPREAD_VARIATION, ref size_chaos_mode, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_SPRITE_ENABLE_ASPECT, ref aspect_animation, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_SPRITE_ASPECT_START, ref aspect_start, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_SPRITE_ASPECT_END, ref aspect_end, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_SPRITE_ENABLE_SCALE, ref scale_animation, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_SPRITE_SCALE_START, ref scale_start, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_SPRITE_SCALE_END, ref scale_end, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_SPRITE_ENABLE_TWIST, ref twist_enable, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_SPRITE_TWIST_ANGLE, ref twist_angle, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_SPRITE_TWIST_ANGLE_CHAOS, ref twist_chaos, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_SPRITE_TWIST_ANGLE_CHAOS_MODE, ref twist_chaos_mode, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_SPRITE_TWIST_ANGLE_SPEED, ref twist_angle_speed, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_SPRITE_TWIST_RANDOM_REVERSE, ref twist_angle_random_reverse, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_SPRITE_ENABLE_COLOR, ref color_animation, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcVec4( myNodeID, CHUNK_ID.IDP_SPRITE_COLOR_START, ref color_start, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcVec4( myNodeID, CHUNK_ID.IDP_SPRITE_COLOR_END, ref color_end, ptr ) )
		{
			return true;
		}
		// These blend and depth fields are inherited from esParticle.
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_SPRITE_ENABLE_ALPHA_BLEND, ref alpha_blend_enable, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_SPRITE_ENABLE_ALPHA_TEST, ref alpha_test, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_SPRITE_ALPHA_BLEND, ref alpha_blend_mode, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_SPRITE_ENABLE_Z_TEST, ref z_test, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_SPRITE_ENABLE_Z_WRITE, ref z_write, ptr ) )
		{
			return true;
		}
		// Texture chunks are tried last.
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

		// Mode 1 lowers the base by size_chaos. Mode 2 also doubles the range, so size 6 with
		// chaos 1 becomes 5 with range 2, spanning 5 to 7.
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

		// Twist angle follows the same modes: angle 30 with chaos 10 in mode 2 becomes 20 with
		// range 20.
		if( twist_chaos_mode == 0 ){}
		if( twist_chaos_mode == 1 )
		{
			twist_angle -= twist_chaos;
		}
		if( twist_chaos_mode == 2 )
		{
			twist_angle -= twist_chaos;
			twist_chaos *= 2.0f;
		}

		// An equal start and end turn the animation off, and when it is off, end is set to start.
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

		// The order matters. Twist off first zeroes angle, speed and chaos. The next check then
		// turns twist off whenever all three are zero, including loaded data that had twist on
		// with nothing to animate.
		if( twist_enable == 0 )
		{
			twist_angle = 0;
			twist_angle_speed = 0;
			twist_chaos = 0;
		}
		if( twist_angle == 0 && twist_angle_speed == 0 && twist_chaos == 0 )
		{
			twist_enable = 0;
		}

		// Rescales 0..255 colours to 0..1; 128 becomes about 0.502.
		color_start /= 255.0f;
		color_end /= 255.0f;
	}
}
