/*
 * Renders each live particle of its runtimes as one textured quad in a single dynamic mesh owned
 * by this component. CreateVert sizes the vertex, UV, color and index buffers from numMaxWork.
 * NodeStart must follow it, because it hands those buffers to a new Mesh and caches the scale
 * factors and change flags that InitParticle and UpdateRuntime rely on. UpdateRuntime moves, ages,
 * scales, twists, colors and animates the texture window of each work. Draw then writes the
 * results into the buffers, either as camera-facing corners or, with a billboard shader, as shared
 * centers plus corner offsets in uv2.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ESSSpriteParticle : ESSParticle
{
	/// バッファ
	//============================================================
	public	Mesh				mesh;
	[SerializeField]
	private Vector3[]			vertices = null;
	[SerializeField]
	private Vector2[]			uvs = null;
	[SerializeField]
	private Vector2[]			uv2s = null;
	[SerializeField]
	private Color[]				colors = null;
	[SerializeField]
	private int[]				triangles = null;
	/// <summary>
	/// When false, the color buffer keeps what CreateVert wrote and is never re-uploaded; NodeStart
	/// clears it when node.color_animation is 0.
	/// </summary>
	private bool				hasColorChange = true;
	private bool				hasUVChange = true;
	/// <summary>
	/// Set only for a static all-white start color, in which case NodeStart never gives the mesh a
	/// color channel.
	/// </summary>
	private bool				isWhiteSprite = false;
	/// <summary>
	/// Set in NodeStart when twist speed, scale animation, aspect animation and size chaos are all
	/// zero.
	/// </summary>
	private bool				isConstantSize = false;
	/// <summary>
	/// Start and end scales per axis, with the aspect ratio folded into y; cached by NodeStart and
	/// read by InitParticle and UpdateRuntime.
	/// </summary>
	private float				scale_x_start = 0;
	private float				scale_y_start = 0;
	private float				scale_x_end = 0;
	private float				scale_y_end = 0;
	//============================================================

	/// ノードデータ
	//============================================================
	[SerializeField]
	protected esSpriteParticle	node;
	//============================================================

	public override void SetNode( esNode _node )
	{
		base.SetNode( _node );
		node = _node as esSpriteParticle;
	}

	public override void CreateVert()
	{
		// One quad per work plus one spare: numMaxWork 9 gives 10 quads, 40 vertices and 60
		// indices.
		int runtime_num = numMaxWork + 1;
		int vert_num = 4 * runtime_num;
		int tri_num = 6 * runtime_num;

		vertices = System.Array.CreateInstance( typeof(Vector3), vert_num ) as Vector3[];
		uvs = System.Array.CreateInstance( typeof(Vector2), vert_num ) as Vector2[];
		colors = System.Array.CreateInstance( typeof(Color), vert_num ) as Color[];
		triangles = System.Array.CreateInstance( typeof(int), tri_num ) as int[];

		Color c = new Color( node.color_start.x, node.color_start.y, node.color_start.z, node.color_start.w );

		// The placeholder corners span plus and minus hsize on every axis, so the
		// RecalculateBounds in NodeStart starts from a box of that half-size.
		float  hsize = (BoundingBoxSize*ecb.size_rate);
		for( int i = 0 ; i < runtime_num ; i++ )
		{
			int vi = i * 4;
			vertices[vi ]   = new Vector3(-hsize,  hsize,  hsize);
			vertices[vi+1]	= new Vector3( hsize,  hsize, -hsize);
			vertices[vi+2]	= new Vector3(-hsize, -hsize, -hsize);
			vertices[vi+3]	= new Vector3( hsize, -hsize,  hsize);
			// These defaults equal the full texture window (0,0,1,1) as Draw maps it.
			uvs[vi+0]		= new Vector2(0, 1);
			uvs[vi+1]		= new Vector2(1, 1);
			uvs[vi+2]		= new Vector2(0, 0);
			uvs[vi+3]		= new Vector2(1, 0);
			colors[vi+0]	= c;
			colors[vi+1]	= c;
			colors[vi+2]	= c;
			colors[vi+3]	= c;
		}
		for( int i = 0 ; i < runtime_num ; i++ )
		{
			int vi = i*4;
			int ti = i*6;
			// Two triangles per quad, (0,1,2) and (2,1,3), sharing the 1-2 diagonal; Draw and
			// DrawBillboard must keep the same corner order.
			triangles[ti+0] = vi+0;
			triangles[ti+1] = vi+1;
			triangles[ti+2] = vi+2;
			triangles[ti+3] = vi+2;
			triangles[ti+4] = vi+1;
			triangles[ti+5] = vi+3;
		}

		float s = Mathf.Sin( Mathf.Deg2Rad*node.twist_angle );
		float c2 = Mathf.Cos( Mathf.Deg2Rad*node.twist_angle );
		// Initial billboard offsets use the start scale and aspect, rotated by the node's twist
		// angle; DrawBillboard replaces them every frame.
		float extra_size = node.size + (node.size_chaos / 2);
		float x = node.scale_start * extra_size;
		float y = node.scale_start * node.aspect_start * extra_size;
		Vector2 tangent = new Vector2(c2, -s) * x;
		Vector2 binormal = new Vector2(s, c2) * y;

		// The uv2 buffer exists only in this mode, and DrawBillboard writes into it
		// unconditionally.
		if( isBillboardShader )
		{
			uv2s = System.Array.CreateInstance( typeof(Vector2), vert_num ) as Vector2[];
			for( int i = 0 ; i < runtime_num ; i++ )
			{
				int vi = i * 4;
				uv2s[vi+0]	= -tangent + binormal; 
				uv2s[vi+1]	=  tangent + binormal; 
				uv2s[vi+2]	= -tangent - binormal; 
				uv2s[vi+3]	=  tangent - binormal;
			} 
		}

	}

	/// 初期設定
	//============================================================
	public override void NodeStart()
	{
		base.NodeStart();

		/// メッシュを生成する
		mesh = new Mesh();
		mesh.MarkDynamic();	/// 頂点バッファの更新頻度を高くする

		/// メッシュの各種データ編集する
		MeshFilter mf = gameObject.GetComponent<MeshFilter>();
		mf.sharedMesh = mesh;
		mf.sharedMesh.name = "ModelParticleBuffer";
		
		mesh.vertices = vertices;
		mesh.uv = uvs;
		// Static color: the buffer keeps the start color from CreateVert, and for pure white the
		// mesh gets no color channel at all.
		if( node.color_animation == 0 )
		{
			hasColorChange = false;
			if( node.color_start == Vector4.one )
				isWhiteSprite = true;
		}
		if( !isWhiteSprite )	mesh.colors = colors;
		if( isBillboardShader ) mesh.uv2 = uv2s;
		mesh.triangles = triangles;

		mesh.RecalculateBounds();
		
		/// UV更新チェック
		if( node.texture.enable_scroll==0 && node.texture.enable_cropping==0 && node.texture.enable_animation==0 && node.texture.random_flip_u==0 && node.texture.random_flip_v==0 )
		{
			// Without scrolling, cropping, animation or random flips, every particle keeps the
			// full window, so Draw skips UV updates.
			hasUVChange = false;
		}

		/// スケール固定チェック	
		scale_x_start = node.scale_start;
		scale_y_start = node.scale_start * node.aspect_start;
		scale_x_end   = node.scale_end;
		scale_y_end   = node.scale_end * node.aspect_end;
		if( node.twist_angle_speed==0 && node.scale_animation==0 && node.aspect_animation==0 && node.size_chaos == 0 )
		{
			isConstantSize = true;
		}
	}
	//============================================================

	/// 描画
	//============================================================
	public override void Draw()
	{
		base.Draw();
		
		if( mesh == null )	return;

		if( isBillboardShader )
		{
			/// ビルボードシェーダ使用時
			DrawBillboard();
			return;
		}

		// Camera axes are taken into this object's local space because the vertices are written in
		// mesh space.
		Camera c = Camera.main;
		
		Vector3 right = c.transform.right;
		Vector3 up = c.transform.up;
		right = myTrans.InverseTransformDirection( right );
		up = myTrans.InverseTransformDirection( up );
		
		int vi = 0; /// vertexIndex
		
		for( LinkedListNode<Runtime> _rt = runtimes.First ; _rt!=null ; _rt=_rt.Next )
		{
			Runtime rt = _rt.Value;
			/// パーティクルの描画
			for( RuntimeWork w = rt.active_works.Last ; w!=null ; w=w.Previous )
			{
				RuntimeWork work = w.Value;
				// With 40 vertices, a quad at vi 36 is refused, so at most numMaxWork quads are
				// written; break leaves only this runtime's loop.
				if( vi+4 >= vertices.Length )
				{
					Debug.LogWarning( "Meshバッファが溢れました。" );
					break;
				}
				
				// Twist rotates the quad within the camera plane: at 90 degrees tangent becomes
				// -up*size.x and binormal becomes right*size.y.
				float s = Mathf.Sin( Mathf.Deg2Rad * work.twist );
				float c2 = Mathf.Cos( Mathf.Deg2Rad * work.twist );
				
				Vector3 tangent = right*c2 + up*(-s);
				Vector3 binormal = right*s + up*c2;

				// size holds half-extents, so each corner lies size.x along tangent and size.y
				// along binormal from the center.
				tangent *= work.size.x;
				binormal *= work.size.y;

				Vector3 pos = work.position;
				
				vertices[vi+0] = pos - tangent + binormal; 
				vertices[vi+1] = pos + tangent + binormal; 
				vertices[vi+2] = pos - tangent - binormal; 
				vertices[vi+3] = pos + tangent - binormal;
				
				if( hasUVChange )
				{
					// st holds left, top, right, bottom with v counted top-down; 1-v converts it,
					// so st (0,0,1,1) gives corner 0 the UV (0,1) and corner 3 the UV (1,0).
					uvs[vi +0].x = work.st.x;
					uvs[vi +0].y = 1-work.st.y;
					uvs[vi +1].x = work.st.z;
					uvs[vi +1].y = 1-work.st.y;
					uvs[vi +2].x = work.st.x;
					uvs[vi +2].y = 1-work.st.w;
					uvs[vi +3].x = work.st.z;
					uvs[vi +3].y = 1-work.st.w;
				}
				
				if( hasColorChange )
				{
					colors[vi+0] = work.color;
					colors[vi+1] = work.color;
					colors[vi+2] = work.color;
					colors[vi+3] = work.color;
				}
				vi += 4;
			}
		}

		// With no quads written, the renderer is hidden and the mesh is left untouched.
		if( vi == 0 )
		{
			rendr.enabled = false;
			return;
		}
		rendr.enabled = true;
		
		
		/// 余っている分は最後の頂点座標のところで
		Vector3 v = Vector3.zero;
		if( vi > 0 ) v = vertices[vi-1];
		// Spare quads collapse onto the last written vertex, giving zero-area triangles and
		// keeping stale positions out of the bounds.
		for( int i = vi ; i < vertices.Length ; i++ )
		{
			vertices[i] = v;
		}
		
		/// メッシュを再構築
		mesh.vertices = vertices;
		// Channels flagged static were uploaded in NodeStart and are not resent.
		if( hasColorChange ) mesh.colors = colors;
		if( hasUVChange ) mesh.uv = uvs;
		// Otherwise the bounds stay as last computed.
		if( ecb.CalcAABBEveryFrame )
			mesh.RecalculateBounds();
	}

	/// ビルボード表示
	public void DrawBillboard()
	{
		// Billboard path: all four vertices sit on the particle center and the corner offsets
		// travel in uv2, so the quad gets its extent only from the shader; twist and size are
		// applied here in two dimensions.
		int vi = 0; /// vertexIndex
		
		for( LinkedListNode<Runtime> _rt = runtimes.First ; _rt!=null ; _rt=_rt.Next )
		{
			Runtime rt = _rt.Value;
			/// パーティクルの描画
			for( RuntimeWork w = rt.active_works.Last ; w!=null ; w=w.Previous )
			{
				RuntimeWork work = w.Value;
				if( vi+4 >= vertices.Length )
				{
					Debug.LogWarning( "Meshバッファが溢れました。" );
					break;
				}
				
				Vector3 pos = work.position;
				vertices[vi+0] = pos; 
				vertices[vi+1] = pos; 
				vertices[vi+2] = pos; 
				vertices[vi+3] = pos;

				float s = Mathf.Sin( Mathf.Deg2Rad * work.twist );
				float c = Mathf.Cos( Mathf.Deg2Rad * work.twist );
				
				// Only the x and y of these vectors survive the assignment to uv2.
				Vector3 tangent = new Vector3(c, -s) * work.size.x;
				Vector3 binormal = new Vector3(s, c) * work.size.y;

				uv2s[vi+0] = -tangent + binormal; 
				uv2s[vi+1] =  tangent + binormal; 
				uv2s[vi+2] = -tangent - binormal; 
				uv2s[vi+3] =  tangent - binormal; 

				if( hasUVChange )
				{
					uvs[vi +0].x = work.st.x;
					uvs[vi +0].y = 1-work.st.y;
					uvs[vi +1].x = work.st.z;
					uvs[vi +1].y = 1-work.st.y;
					uvs[vi +2].x = work.st.x;
					uvs[vi +2].y = 1-work.st.w;
					uvs[vi +3].x = work.st.z;
					uvs[vi +3].y = 1-work.st.w;
				}

				if( hasColorChange )
				{
					colors[vi+0] = work.color;
					colors[vi+1] = work.color;
					colors[vi+2] = work.color;
					colors[vi+3] = work.color;
				}

				vi += 4;
			}
		}

		if( vi == 0 )
		{
			rendr.enabled = false;
			return;
		}
		rendr.enabled = true;
		
		
		/// 余っている分は最後の頂点座標のところで
		Vector3 v = Vector3.zero;
		if( vi > 0 ) v = vertices[vi-1];
		for( int i = vi ; i < vertices.Length ; i++ )
		{
			vertices[i] = v;
			// Zeroing uv2 keeps the collapsed spare quads from being expanded by the shader.
			uv2s[i] = Vector2.zero;
		}

		/// メッシュを再構築
		mesh.vertices = vertices;
		// uv2 is sent every frame because it carries each particle's shape.
		mesh.uv2 = uv2s;
		if( hasColorChange ) mesh.colors = colors;
		if( hasUVChange ) mesh.uv = uvs;
		if( ecb.CalcAABBEveryFrame )
			mesh.RecalculateBounds();
	}
	//============================================================

	/// パーティクルを初期化する
	//============================================================
	public override void InitParticle( ref CreateParam param )
	{
		// Fills a fresh work from the spawn parameters; position and velocity combine the parent's
		// values with this node's offset and inheritance rate.
		RuntimeWork work = param.work;
		
		// The clock starts at minus start_time, so life runs out start_time later.
		work.time = -node.start_time;
		work.color			= node.color_start;
		work.position		= param.position + param.parent_position;
		work.position		+= node.translate * ecb.size_rate;
		// inheritance_rate is a percentage: 50 passes on half of the parent's velocity.
		work.velocity		= param.parent_velocity * node.inheritance_rate/100.0f;
		work.velocity		+= param.velocity;
		
		// Half of a random size between size and size plus size_chaos: size 10, chaos 4 and a draw
		// of 0.5 give 6. size.z keeps this unscaled half-size for UpdateRuntime.
		float size = (node.size + node.size_chaos * MyRandom.value) / 2;
		work.size.x		= size * scale_x_start;
		work.size.y		= size * scale_y_start;
		work.size.z		= size;	/// 非変形時のサイズ
		
		work.twist		= node.twist_angle + node.twist_chaos * MyRandom.value;
		
		// With random reverse on, about half the particles get the flag and twist the other way.
		if( node.twist_angle_random_reverse != 0 && MyRandom.value > 0.5f )
		{
			work.flag |= RuntimeWork.FLAG.TWISTS_REVERSE;
		}
		if( (work.flag & RuntimeWork.FLAG.TWISTS_REVERSE) != 0 )
		{
			work.twist_speed  = -node.twist_angle_speed;
		}else{
			work.twist_speed  = node.twist_angle_speed;
		}
		
		// アニメーションテクスチャの開始フレームをランダムに
		if( node.texture.enable_animation != 0 )
		{
			work.tex_time = 0;
			work.tex_no = 0;
			if( node.texture.animation_random != 0 )
			{
				// Random starting frame in the key list.
				work.tex_no = MyRandom.Range(0,node.texture.animation_num-1); 
			}
			
			esTexture.key k = node.texture.animtion_keys[work.tex_no];
			work.st.x = k.l;
			work.st.y = k.t;
			work.st.z = k.r;
			work.st.w = k.b;
			
		}else if( node.texture.enable_cropping != 0 )	// クロッピング有効
		{
			// Crop rectangle as left, top, right, bottom: u, v, u plus width, v plus height.
			work.st.x = node.texture.cropping_u;
			work.st.y = node.texture.cropping_v;
			work.st.z = node.texture.cropping_u + node.texture.cropping_w;
			work.st.w = node.texture.cropping_v + node.texture.cropping_h;
			
		}else{
			work.st = new Vector4( 0,0,1,1 );
		}
		
		// テクスチャのランダム反転
		if( node.texture.random_flip_u == 2 || (node.texture.random_flip_u == 1 && MyRandom.value > 0.5f) )
		{
			// Flip mode 2 always flips and mode 1 flips half the time; swapping the edges mirrors
			// the window, and the flag lets UpdateRuntime reapply the flip.
			work.flag |= RuntimeWork.FLAG.TEXTURE_FLIP_U;
			float tmp = work.st.x;
			work.st.x = work.st.z;
			work.st.z = tmp;
		}
		if( node.texture.random_flip_v == 2 || (node.texture.random_flip_v == 1 && MyRandom.value > 0.5f) )
		{
			work.flag |= RuntimeWork.FLAG.TEXTURE_FLIP_V;
			float tmp = work.st.y;
			work.st.y = work.st.w;
			work.st.w = tmp;
		}
	}
	//============================================================

	/// ランタイムを更新する
	/// true で ランタイムとワークを解放する
	//============================================================
	public override bool UpdateRuntime ( Runtime runtime )
	{
		float life;
		float inv_life;
		// Negative life means endless: inv_life 0 keeps ratio at 0, so the particle holds its
		// start scale and color.
		if( node.life >= 0 )
		{
			life = node.life;
			inv_life = 1.0f / life;
		}else{
			life = float.MaxValue;
			inv_life = 0;
		}
		
		// The scale end points include the size_rate factor.
		float  s_x = 1, s_y = 1, e_x = 1, e_y = 1;		// スケール
		float hsize = ecb.size_rate;
		s_x = scale_x_start * hsize;
		s_y = scale_y_start * hsize;
		e_x = scale_x_end * hsize;
		e_y = scale_y_end * hsize;

		RuntimeWork w = runtime.active_works.First;
		while( w != null )
		{
			RuntimeWork work = w.Value;
			// Next is taken before the current work can be removed from the list.
			w = w.Next;
			
			// time advances by unit_frame, while position uses unit_time.
			work.time += unit_frame;

			float  ratio = work.time *inv_life;
			
			// 位置
			Vector3 dt = work.velocity * unit_time;
			work.position += dt;
			
			// 寿命切れ				
			if( work.time >= life )
			{
				/// スポーンランタイムがあるなら子を生成
				if( runtime.spawn_runtime != null )
				{
					// On death, the work can seed particles in the spawn runtime, which must
					// belong to a particle node; the work is then unlinked and handed to
					// ecb.FreeWork before any other update.
					ESSParticle p = runtime.spawn_runtime.essNode as ESSParticle;
					if( p == null )
					{
						Debug.LogError( "スポーンランタイムがパーティクルではありません。" );
					}else{
						p.CreateSpawnParticle( runtime, work );
					}
				}
				
				runtime.active_works.Remove( work );
				ecb.FreeWork( work );
				continue;
			}
			
			// スケール
			float rev_ratio = 1.0f-ratio;
			// Linear blend from start to end scale: life 60 at time 30 gives half of each,
			// multiplied by the unscaled half-size in size.z.
			float cur_scale_x = s_x*rev_ratio + e_x*ratio;
			float cur_scale_y = s_y*rev_ratio + e_y*ratio;
			
			work.size.x = work.size.z * cur_scale_x;
			work.size.y = work.size.z * cur_scale_y;
			
			// 捻り（回転ではなく捻り）
			work.twist += work.twist_speed * unit_time;
			
			// 色
			work.color = Vector4.Lerp( node.color_start, node.color_end, ratio );
			
			// テクスチャアニメーション
			if( node.texture.enable_animation != 0 )
			{
				List<esTexture.key> keys = node.texture.animtion_keys;
				
				// tex_time counts frames on the current key, and reaching the key's time advances
				// to the next key. At the end it wraps when looping, or stays on the last key with
				// SKIP_ANIMATION set so it stops advancing.
				if( (work.flag & RuntimeWork.FLAG.SKIP_ANIMATION) == 0 )	// スキップ中じゃない
				{
					work.tex_time += unit_frame;
					if( work.tex_time >= keys[work.tex_no].time )
					{
						work.tex_time = 0;
						work.tex_no++;
						if( work.tex_no >= node.texture.animation_num )
						{
							if( node.texture.animation_loop != 0 )
							{
								work.tex_no = 0;
							}else{
								work.tex_no = node.texture.animation_num-1;
								work.flag |= RuntimeWork.FLAG.SKIP_ANIMATION;		// これつけないと最後のパラパラが延々と
							}
						}
					}
				}
				
				// The window is rebuilt from the key each frame, which is why the flips recorded
				// at spawn are reapplied.
				esTexture.key k = keys[work.tex_no];
				work.st.x = k.l;
				work.st.y = k.t;
				work.st.z = k.r;
				work.st.w = k.b;
				
				if( (work.flag & RuntimeWork.FLAG.TEXTURE_FLIP_U) != 0 )
				{
					float tmp = work.st.x;
					work.st.x = work.st.z;
					work.st.z = tmp;
				}
				if( (work.flag & RuntimeWork.FLAG.TEXTURE_FLIP_V) != 0 )
				{
					float tmp = work.st.y;
					work.st.y = work.st.w;
					work.st.w = tmp;
				}
			}
			// テクスチャスクロール
			else if( node.texture.enable_scroll != 0 )
			{
				// Scrolling shifts both edges by the same amount; on a flipped axis the step is
				// negated.
				float su = node.texture.scroll_u * unit_time;
				float sv = node.texture.scroll_v * unit_time;

				
				if( (work.flag & RuntimeWork.FLAG.TEXTURE_FLIP_U) != 0 )
				{
					su = -su;
				}
				
				if( (work.flag & RuntimeWork.FLAG.TEXTURE_FLIP_V) != 0 )
				{
					sv = -sv;
				}
				
				work.st.x += su;
				work.st.y += sv;
				work.st.z += su;
				work.st.w += sv;
			}
		}
		// This method never asks for the runtime to be released; expired works are freed above.
		return false;
	}

}
