/*
 * Holds a particle texture's settings read from chunk data and works out how many tiles the image
 * is cut into. ProcessSubChunk fills one field per chunk id and appends an animation key for each
 * key chunk. PostProcess runs after loading. It tidies the scroll values, then sets divX and divY
 * from the cropping size or from the animation keys. It returns messages for key layouts that do
 * not fit an even grid, or an empty list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//------------------------------------------------------------------
// esTexture class
//-----------------------------------------------------------------
[Serializable]
public class esTexture
{
	public string tex_name;
	public int id;
	public int enable			= 0;
	public int min_filter		= 0;
	public int mag_filter		= 0;
	public int random_flip_u	= 0;
	public int random_flip_v	= 0;
	public int enable_cropping	= 0;
	public float cropping_u		= 0.0f;
	public float cropping_v		= 0.0f;
	public float cropping_w		= 0.0f;
	public float cropping_h		= 0.0f;
	public int enable_scroll	= 0;
	public float scroll_u		= 0.0f;
	public float scroll_v		= 0.0f;
	public int enable_animation	= 0;
	public int animation_loop	= 0;
	public float animation_time	= 0.0f;
	public int animation_num	= 0;
	public int animation_random	= 0;
	public int warp_mode_s		= 0;
	public int warp_mode_t		= 0;
	public int disable_mipmap	= 0;
	public int format			= 0;


	/// <summary>
	/// A key stores a rectangle as left, top, right and bottom edges plus a time; u 0.25, v 0, w
	/// 0.25, h 0.5 gives l 0.25, t 0, r 0.5, b 0.5.
	/// </summary>
	[Serializable]
	public struct key
	{
		public float time;
		public float l;
		public float t;
		public float r;
		public float b;

		public key( float _time, float u, float v, float w, float h )
		{
			time = _time;
			l = u;
			t = v;
			r = u+w;
			b = v+h;
		}
	}
	/// <summary>
	/// 1 means no split. CheckDivNum sets these to a value from 2 to 15 when a size matches a tile
	/// fraction.
	/// </summary>
	public int divX = 1;
	public int divY = 1;
	public List<key> animtion_keys = new List<key>();


	// 値のチェックと調整
	public List<string> PostProcess()
	{
		// Zero scroll on both axes turns scrolling off, and scrolling off clears both speeds.
		if( scroll_u == 0.0f && scroll_v == 0.0f )
		{
			enable_scroll = 0;
		}
		if( enable_scroll == 0 )
		{
			scroll_v = scroll_u = 0.0f;
		}
		
		return CheckDivNum();
	}


	// テクスチャの分割数を確認する
	List<string> CheckDivNum()
	{
		List<string> errors = new List<string>();
		// When cropping is on, only cropping_w and cropping_h set the grid, the animation keys are
		// not looked at, and no messages are produced.
		if( enable_cropping != 0 )
		{
			float bestX = 0.01f;
			for( int i = 2; i < 16; i++ )
			{
				// The width counts as 1/i within 0.01. For example 0.25 gives divX 4. The loop
				// keeps the i that matches most closely, and a width that matches nothing leaves divX
				// unchanged.
				float diffX = Mathf.Abs( cropping_w - ( 1.0f/i ) );
				if( diffX < bestX )
				{
					bestX = diffX;
					divX = i;
				}
			}
			// Height follows the same rule; cropping_h 0.333 is within 0.001 of 1/3 and sets divY
			// to 3.
			float bestY = 0.01f;
			for( int i = 2; i < 16; i++ )
			{
				float diffY = Mathf.Abs( cropping_h - ( 1.0f/i ) );
				if( diffY < bestY )
				{
					bestY = diffY;
					divY = i;
				}
			}
			return errors;
		}
		// A key of zero size, or with both sides over 0.55, is reported and skipped.
		if( enable_animation != 0 && animtion_keys.Count > 0 )
		{
			foreach( key anim in animtion_keys )
			{
				float width = anim.r - anim.l;
				float height = anim.b - anim.t;
				// A zero-size key adds two messages and is not used for the grid.
				if( width == 0.0f || height == 0.0f )
				{
					errors.Add( "サイズ０のテクスチャアニメーションキーがあります。" );
					errors.Add( "恐らく点滅を表現するためのものですが、再現できません。" );
					continue;
				}
				// Both sides must be over 0.55 to be reported, so a key 0.6 wide and 0.25 high
				// still reaches the tile check and sets divY to 4.
				if( width > 0.55f && height > 0.55f )
				{
					errors.Add( "幅や高さが0.5以上のテクスチャアニメーションキーがあります。" );
					errors.Add( "恐らく拡大縮小させるためのものですが、再現できません。" );
					continue;
				}
				// Only the nearest tile count matches, so a width of 1/12 is not also taken for 1/11 or 1/13.
				for( int i = 2; i < 16; i++ )
				{
					// A width of 0.2 passes both tests only at i 5, because 1/0.2 + 0.5 truncates
					// to 5.
					if( Mathf.Abs( width - ( 1.0f/i ) ) < 0.01f && i == (int)( 1.0f/width + 0.5f ) )
					{
						// The first matching key sets divX. A later key that needs a different
						// count adds a message and leaves divX unchanged. A width that matches no
						// i adds nothing.
						if( divX != 1 && divX != i )
						{
							errors.Add( "テクスチャアニメーションのサイズが統一されていません。" );
						}
						else
						{
							divX = i;
						}
					}
				}
				// Heights follow the same rules and set divY.
				for( int i = 2; i < 16; i++ )
				{
					if( Mathf.Abs( height - ( 1.0f/i ) ) < 0.01f && i == (int)( 1.0f/height + 0.5f ) )
					{
						if( divY != 1 && divY != i )
						{
							errors.Add( "テクスチャアニメーションのサイズが統一されていません。" );
						}
						else
						{
							divY = i;
						}
					}
				}
			}
		}
		return errors;
	}


	// 付加チャンクの処理
	public bool ProcessSubChunk( NODE_ID myNodeID, IntPtr ptr )
	{
		// Each check matches its chunk id together with the calling particle's myNodeID.
		if( esNode.CheckAndProcText( myNodeID, CHUNK_ID.IDE_CIRCLE_DIRECTION, ref tex_name, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDE_CIRCLE_RADIUS, ref id, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDE_CIRCLE_SPREAD, ref enable, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDE_CIRCLE_CREATE_EDGE_ONLY, ref min_filter, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDE_CIRCLE_CREATE_EQUALLY, ref mag_filter, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDE_CIRCLE_RADIUS_VARIATION, ref random_flip_u, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDE_CIRCLE_SPREAD_VARIATION, ref random_flip_v, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_TEXTURE_ENABLE_CROPPING, ref enable_cropping, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_TEXTURE_CROPPING_U, ref cropping_u, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_TEXTURE_CROPPING_V, ref cropping_v, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_TEXTURE_CROPPING_W, ref cropping_w, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_TEXTURE_CROPPING_H, ref cropping_h, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_TEXTURE_ENABLE_UV_SCROLL, ref enable_scroll, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_TEXTURE_SCROLL_U, ref scroll_u, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_TEXTURE_SCROLL_V, ref scroll_v, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_TEXTURE_ENABLE_ANIMATION, ref enable_animation, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_TEXTURE_ANIMATION_LOOP, ref animation_loop, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<float>( myNodeID, CHUNK_ID.IDP_TEXTURE_ANIMATION_TIME, ref animation_time, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_TEXTURE_ANIMATION_KEY_NUM, ref animation_num, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_TEXTURE_ANIMATION_RANDOM_KEY, ref animation_random, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_TEXTURE_WRAP_MODE_S, ref warp_mode_s, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_TEXTURE_WRAP_MODE_T, ref warp_mode_t, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_TEXTURE_FORMAT, ref format, ptr ) )
		{
			return true;
		}
		if( esNode.CheckAndProcNum<int>( myNodeID, CHUNK_ID.IDP_TEXTURE_DSIABLE_MIPMAP, ref disable_mipmap, ptr ) )
		{
			return true;
		}
		// A key chunk carries five floats (time, u, v, w, h), and each one appends a key, so keys
		// stay in stream order.
		float[] key_data = new float[5];
		if( esNode.CheckAndProcVec5( myNodeID, CHUNK_ID.IDP_TEXTURE_ANIMATION_KEY, ref key_data, ptr ) )
		{
			animtion_keys.Add( new key( key_data[0], key_data[1], key_data[2], key_data[3], key_data[4] ) );
			return true;
		}
		
		// false means no texture chunk id matched.
		return false;
	}
}
