/*
 * Draws each live particle as a strip-shaped quad in one shared dynamic mesh and moves those
 * particles through their lifetime. CreateVert must run before NodeStart: it sizes the vertex, UV,
 * color and triangle buffers for numMaxWork+1 quads, and NodeStart hands them to a new Mesh. On
 * each update, UpdateRuntime moves works, blends length, widths and colors, steps texture frames
 * or scroll, and retires timed-out works. Draw then rewrites the quad corners from those values,
 * either on the CPU or, for a billboard shader, as endpoints plus tangents. InitParticle sets a
 * work's starting values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class ESSLineParticle : ESSParticle {

	public Mesh mesh;
	[SerializeField]
	private Vector3[] vertices; 
	[SerializeField]
	private Vector2[] uvs;
	[SerializeField]
	private Vector4[] tangents;
	[SerializeField]
	private Color[] colors; 
	[SerializeField]
	private int[] triangles; 

	/// <summary>
	/// Set only in NodeStart when colors never change and both start colors are exactly white; the
	/// colors array is then never given to the mesh.
	/// </summary>
	private bool isWhiteSprite = false;

	[SerializeField]
	protected esLineParticle node;
	public override void     SetNode(esNode _node) { base.SetNode(_node); node = _node as esLineParticle ; }

	public override void CreateVert() {
		// One spare quad beyond numMaxWork; the overflow check in Draw stops before the last quad,
		// so at most numMaxWork quads are ever written. Example: numMaxWork 10 gives 44 vertices
		// and 66 indices.
		int numMaxVert     = numMaxWork + 1;
		int total_verts    = 4 * numMaxVert;
		int total_triangle = 6 * numMaxVert;

		vertices  = System.Array.CreateInstance(typeof(Vector3), total_verts) as Vector3[];
		uvs       = System.Array.CreateInstance(typeof(Vector2), total_verts) as Vector2[];
		colors    = System.Array.CreateInstance(typeof(Color),   total_verts) as Color[];
		triangles = System.Array.CreateInstance(typeof(int),     total_triangle) as int[];

		Color inside  = node.inside_color_start;
		Color outside = node.outside_color_start;
		// Default UVs span the full texture with v flipped, matching what Draw writes for st = (0,
		// 0, 1, 1); colors start at the node's start colors so a mesh that never updates colors
		// still shows them.
		for( int i=0; i<numMaxVert; i ++ ) {
			int v = i * 4;
			uvs[v]   = new Vector2 (0.0f, 1.0f);
			uvs[v+1] = new Vector2 (1.0f, 1.0f);
			uvs[v+2] = new Vector2 (0.0f, 0.0f);
			uvs[v+3] = new Vector2 (1.0f, 0.0f);

			colors[v]   = outside;
			colors[v+1] = outside;
			colors[v+2] = inside;
			colors[v+3] = inside;
		}
			
		// Each quad uses two triangles (0,1,2) and (2,1,3) sharing the 1–2 diagonal. For quad 2, v
		// = 8 gives indices 8,9,10,10,9,11 at slots 12..17.
		for( int i=0; i<numMaxVert; i ++ ) {
			int v = i * 4;
			int t = i * 6;
			
			triangles[t+0] = v + 0;
			triangles[t+1] = v + 1;
			triangles[t+2] = v + 2;
			triangles[t+3] = v + 2;
			triangles[t+4] = v + 1;
			triangles[t+5] = v + 3;
		}

		// Tangents are only needed for the billboard path, where they carry the direction and
		// signed half-width per corner.
		if (isBillboardShader) {
			tangents     = System.Array.CreateInstance(typeof(Vector4), total_verts) as Vector4[];
		}
	}

	public override void NodeStart () {
		base.NodeStart ();

		mesh = new Mesh();
		// Marked dynamic because Draw rewrites vertices, and possibly colors and UVs, every frame.
		mesh.MarkDynamic();
		
		MeshFilter mf  = GetComponent<MeshFilter>();
		mf.sharedMesh  = mesh;
		mf.sharedMesh.name = "ModelParticleBuffer";
		
		mesh.vertices  = vertices;
		mesh.tangents  = tangents;
		mesh.uv        = uvs;
		mesh.triangles = triangles;

		// Colors are treated as static only when color animation is off; otherwise hasColorChange
		// stays true and Draw refreshes them each frame.
		if( node.color_animation == 0 ) {
			hasColorChange = false;
			if( node.inside_color_start == Vector4.one && node.outside_color_start == Vector4.one ) {
				isWhiteSprite = true;
			}
		}
		if( !isWhiteSprite ) {
			mesh.colors    = colors;
		}

		// UVs stay static only when every texture feature (scroll, crop, frame animation, and both
		// random flips) is off; with any of them on, per-work UVs are rewritten each frame.
		if( node.texture.enable_scroll==0 && node.texture.enable_cropping==0 && node.texture.enable_animation==0 && node.texture.random_flip_u==0 && node.texture.random_flip_v==0 ) {
			hasUVChange = false;
		}
	}

	private bool hasColorChange = true;
	private bool hasUVChange    = true;

	public override void Draw () {
		base.Draw ();

		// mesh is null until NodeStart runs.
		if( this.mesh==null ) return;

		if( isBillboardShader ) {
			DrawBillboard();
			return;
		}

		//----------------------------------
		Vector3 ca_up    = ecb.camTrans.up;
		// Camera basis and position are moved into this object's local space so they match the
		// local work positions written into the mesh.
		Vector3 ca_right = ecb.camTrans.right;
		Vector3 ca_pos   = ecb.camTrans.position;
		
		ca_up    = myTrans.InverseTransformDirection( ca_up    );	// ワールド -> ローカル
		ca_right = myTrans.InverseTransformDirection( ca_right );	// ワールド -> ローカル
		ca_pos   = myTrans.InverseTransformPoint( ca_pos   );	// ワールド -> ローカル
		
		int work_idx = 0;

		for( LinkedListNode<Runtime> C_ = runtimes.First; C_ != null; C_ = C_.Next ) {

			Runtime runtime = C_.Value;

			//-----------------------------------------------------
			//ランタイムのワークを一つずつ処理。
			for( RuntimeWork work = runtime.active_works.Last; work != null; work = work.Previous ) {

				RuntimeWork w = work.Value;

				// Leaves only the inner loop; the outer loop moves to the next runtime, which
				// fails the same check at once, so overflow drops the remaining works for this
				// frame.
				if( work_idx + 4 >= vertices.Length ) {
					Debug.LogWarning("Meshバッファが溢れました。");
					break;
				}

				//----------------------------------
				// 座標変換計算
				Vector3 dir, pos, velocity;
				// pos is the tail and dir is the head, length units along the normalized velocity.
				// With zero velocity both points coincide and cross becomes zero, so the quad
				// collapses.
				velocity = w.velocity.normalized;
				pos = w.position;
				dir = pos + velocity * w.length;
				
				Vector3 view = pos - ca_pos;

				// The side vector is perpendicular to both the motion and the line of sight, so
				// the strip turns about its motion axis to face the camera.
				Vector3 cross = - Vector3.Cross (velocity, view);
				cross.Normalize ();

				Vector3 offset;

				//一枚目の板ポリ
				offset  = cross * w.outside_width;
				vertices[work_idx + 0] = dir + offset;
				vertices[work_idx + 1] = dir - offset;

				offset  = cross * w.inside_width;
				vertices[work_idx + 2] = pos + offset;
				vertices[work_idx + 3] = pos - offset;

				// テクスチャUV座標
				if (hasUVChange) {
					// st is (left, top, right, bottom) in texture space; v is flipped with 1 - y.
					// Example: st = (0.25, 0, 0.75, 0.5) gives uv0 (0.25, 1), uv1 (0.75, 1), uv2
					// (0.25, 0.5), uv3 (0.75, 0.5).
					uvs[work_idx + 0].x = w.st.x;
					uvs[work_idx + 0].y = 1.0f - w.st.y;

					uvs[work_idx + 1].x = w.st.z;
					uvs[work_idx + 1].y = 1.0f - w.st.y;

					uvs[work_idx + 2].x = w.st.x;
					uvs[work_idx + 2].y = 1.0f - w.st.w;

					uvs[work_idx + 3].x = w.st.z;
					uvs[work_idx + 3].y = 1.0f - w.st.w;
				}

				//色
				if (hasColorChange) {
					colors[work_idx + 0] = w.outside_color;
					colors[work_idx + 1] = w.outside_color;
					colors[work_idx + 2] = w.inside_color;
					colors[work_idx + 3] = w.inside_color;
				}

				work_idx += 4;

			}
		}

		//メッシュに割り当てないと最終データが反映されない
		if( work_idx == 0 ) {
			// With no works the renderer is hidden and the mesh keeps last frame's data.
			rendr.enabled = false;
			return;
		}
		
		rendr.enabled = true;

		Vector3 last_vert;
		last_vert = Vector3.zero;

		if( work_idx>0 ) {
			last_vert = vertices[work_idx-1];
		}

		// 余った領域を詰める
		for( int i=work_idx; i<vertices.Length; i ++ ) {
			vertices[i] = last_vert;
		}
		
		mesh.vertices = vertices;

		if( hasColorChange ) mesh.colors   = colors;
		if( hasUVChange    ) mesh.uv       = uvs;
		// Bounds are only refreshed when the root asks for it; otherwise the mesh keeps its
		// earlier bounds.
		if( ecb.CalcAABBEveryFrame ) {
			mesh.RecalculateBounds();
		}
	}
		
	/// <summary>
	/// Same loop as Draw, but every corner of a quad sits on one endpoint and the sideways spread
	/// is left to the shader through the tangent channel.
	/// </summary>
	public void DrawBillboard() {

		//----------------------------------
		Vector3 ca_up    = ecb.camTrans.up;
		Vector3 ca_right = ecb.camTrans.right;
		Vector3 ca_pos   = ecb.camTrans.position;
		
		ca_up    = myTrans.InverseTransformDirection( ca_up    );	// ワールド -> ローカル
		ca_right = myTrans.InverseTransformDirection( ca_right );	// ワールド -> ローカル
		ca_pos   = myTrans.InverseTransformDirection( ca_pos   );	// ワールド -> ローカル
		
		int work_idx = 0;

		for( LinkedListNode<Runtime> C_ = runtimes.First; C_ != null; C_ = C_.Next ) {

			Runtime runtime = C_.Value;

			//-----------------------------------------------------
			//ランタイムのワークを一つずつ処理。
			for( RuntimeWork work = runtime.active_works.Last; work != null; work = work.Previous ) {

				RuntimeWork w = work.Value;

				if( work_idx + 4 >= vertices.Length ) {
					Debug.LogWarning("Meshバッファが溢れました。");
					break;
				}

				//----------------------------------
				// 座標変換計算
				{
					Vector3 velocity;
					velocity = w.velocity.normalized;
					Vector3 pos = w.position;
					Vector3 dir = pos + velocity * w.length;

					vertices[work_idx + 0] = dir;
					vertices[work_idx + 1] = dir;
					vertices[work_idx + 2] = pos;
					vertices[work_idx + 3] = pos;

					// Tangent xyz holds the unit motion direction and w holds the half-width,
					// positive for one side and negative for the other, so each endpoint pair can
					// be pushed apart along a view-dependent side vector.
					tangents[work_idx + 0] = new Vector4(velocity.x, velocity.y, velocity.z, w.outside_width);
					tangents[work_idx + 1] = new Vector4(velocity.x, velocity.y, velocity.z, -w.outside_width);
					tangents[work_idx + 2] = new Vector4(velocity.x, velocity.y, velocity.z, w.inside_width);
					tangents[work_idx + 3] = new Vector4(velocity.x, velocity.y, velocity.z, -w.inside_width);
				}

				// テクスチャUV座標
				if (hasUVChange) {
					uvs[work_idx + 0].x = w.st.x;
					uvs[work_idx + 0].y = 1.0f - w.st.y;

					uvs[work_idx + 1].x = w.st.z;
					uvs[work_idx + 1].y = 1.0f - w.st.y;

					uvs[work_idx + 2].x = w.st.x;
					uvs[work_idx + 2].y = 1.0f - w.st.w;

					uvs[work_idx + 3].x = w.st.z;
					uvs[work_idx + 3].y = 1.0f - w.st.w;
				}

				//色
				if (hasColorChange) {
					colors[work_idx + 0] = w.outside_color;
					colors[work_idx + 1] = w.outside_color;
					colors[work_idx + 2] = w.inside_color;
					colors[work_idx + 3] = w.inside_color;
				}

				work_idx += 4;

			}
		}

		//メッシュに割り当てないと最終データが反映されない
		if( work_idx == 0 ) {
			rendr.enabled = false;
			return;
		}
		
		rendr.enabled = true;

		Vector3 last_vert;
		last_vert = Vector3.zero;

		if( work_idx>0 ) {
			last_vert = vertices[work_idx-1];
		}

		// 余った領域を詰める
		for( int i=work_idx; i<vertices.Length; i ++ ) {
			
			vertices[i] = last_vert;
			// Padding corners get a zero half-width so the unused quads stay flat.
			tangents[i] = new Vector4(0, 1, 0, 0);
		}
		
		mesh.vertices = vertices; 
		mesh.tangents = tangents;

		if( hasColorChange ) mesh.colors   = colors;
		if( hasUVChange    ) mesh.uv       = uvs;
		if( ecb.CalcAABBEveryFrame ) {
			mesh.RecalculateBounds();
		}
	}

	/// <summary>
	/// Sets a newly created work's starting state; UpdateRuntime overwrites length, widths and
	/// colors with interpolated values on each update after that.
	/// </summary>
	public override void InitParticle ( ref CreateParam param ) {
		
		RuntimeWork work = param.work;
		
		//ライフタイム
		work.time   = -node.start_time;
		
		//長さ
		work.length = node.length_start;
	
		//太さ
		work.inside_width  = node.inside_width_start /2.0f;
		// Stored as half-widths to match the ±offset used by Draw.
		work.outside_width = node.outside_width_start/2.0f;

		//色
		work.inside_color  = node.inside_color_start;
		work.outside_color = node.outside_color_start;

		// Spawn position is the emitter-supplied position plus the parent's position, then shifted
		// by the node's translate scaled by the root size rate.
		work.position  = param.position + param.parent_position;
		
		//平行移動させる
		work.position += node.translate * ecb.size_rate;
		
		// inheritance_rate is a percentage. Example: parent velocity (2, 0, 0) at 50 adds (1, 0,
		// 0) before the emitter's own velocity is added.
		work.velocity  = param.parent_velocity * node.inheritance_rate / 100.0f;
		work.velocity += param.velocity;
		
		//----------------------------------
		// テクスチャ

		// テクスチャ アニメーション
		if( node.texture.enable_animation!=0 ) {
			// Frame animation starts at frame 0, or at a frame picked through MyRandom.Range when
			// random start is on, and takes its UV rectangle from that key.
			work.tex_time = 0.0f;
			work.tex_no   = 0;
			if( node.texture.animation_random!=0 ) {
				work.tex_no = MyRandom.Range( 0, node.texture.animation_num );
			}
			esTexture.key key = node.texture.animtion_keys[work.tex_no];
			
			work.st.x = key.l;
			work.st.y = key.t;
			work.st.z = key.r;
			work.st.w = key.b;
		}
		// テクスチャ クロップ
		else if( node.texture.enable_cropping != 0 ) {
			// Crop rectangle in (left, top, right, bottom) form. Example: u 0.25, w 0.5 gives x
			// 0.25 and z 0.75.
			work.st.x = node.texture.cropping_u;
			work.st.y = node.texture.cropping_v;
			work.st.z = node.texture.cropping_u + node.texture.cropping_w;
			work.st.w = node.texture.cropping_v + node.texture.cropping_h;
		}
		// クロップ、アニメーションを行わない
		else {
			work.st = new Vector4( 0, 0, 1, 1 );
		}

		// テクスチャ ランダムフリップ
		if( node.texture.random_flip_u == 2 || (node.texture.random_flip_u == 1 && MyRandom.value > 0.5f) ) {
			work.flag |= RuntimeWork.FLAG.TEXTURE_FLIP_U;
			float exch = work.st.x;
			work.st.x = work.st.z;
			work.st.z = exch;
		}
		// テクスチャ ランダムフリップ
		if( node.texture.random_flip_v == 2 || (node.texture.random_flip_v == 1 && MyRandom.value > 0.5f) ) {
			work.flag |= RuntimeWork.FLAG.TEXTURE_FLIP_V;
			float exch = work.st.y;
			work.st.y = work.st.w;
			work.st.w = exch;
		}
	}

	//-----------------------------------------------
	//パーティクルの生成
	public override bool UpdateRuntime ( Runtime runtime ) {
		
		float   recp_life;
		float   life;	
		// A negative life means the work never times out: life becomes float.MaxValue and
		// recp_life 0, so t stays 0 and every blended value stays at its start.
		if( node.life >= 0.0f ) { 
			life      = node.life;
			recp_life = 1.0f/life;
		}
		else {
			life      = float.MaxValue;
			recp_life = 0.0f;
		}
		
		float length_start, length_end;
		float in_width_start,  in_width_end;
		float out_width_start, out_width_end;
		
		float size_rate = ecb.size_rate;
		// End points of the blends are computed once per runtime, scaled by the root size rate and
		// halved for widths.
		length_start  = node.length_start  * size_rate;
		length_end    = node.length_end    * size_rate;
		in_width_start  = node.inside_width_start  * size_rate / 2.0f;
		out_width_start = node.outside_width_start * size_rate / 2.0f;
		in_width_end    = node.inside_width_end    * size_rate / 2.0f;
		out_width_end   = node.outside_width_end   * size_rate / 2.0f;
		
		for( RuntimeWork work = runtime.active_works.First; work != null; ) {
			RuntimeWork w = work.Value;
			// The next node is read before the current work may be removed below, so the walk
			// survives removal.
			work = work.Next;
			
			// time is counted in frames; unit_time is the same step in seconds (unit_frame / 60),
			// used for motion and scroll.
			w.time += unit_frame;
			
			float t = w.time * recp_life;
			
			//----------------------------------
			// 増減分を計算
			Vector3 move = w.velocity * unit_time;
			w.position += move;

			// タイムアウト
			if( w.time >= life ) { 
				// タイムアウト時、スポーンするかチェック
				if( runtime.spawn_runtime != null ) {
					ESSParticle particle = runtime.spawn_runtime.essNode as ESSParticle;
					
					if( particle == null ) {
						Debug.LogError( "スポーンランタイムがパーティクルではありません。" );
					}
					else {
						particle.CreateSpawnParticle(runtime, w);
					}
				}

				// ワーク削除
				runtime.active_works.Remove(w);
				ecb.FreeWork(w);
				continue;
			}

			// Linear blend from start to end over the lifetime. Example: length 2 → 0 at t = 0.25
			// gives 1.5.
			float inv_t = 1.0f - t;
			w.length = length_start * inv_t + length_end * t;
			w.inside_width = in_width_start * inv_t + in_width_end * t;
			w.outside_width = out_width_start * inv_t + out_width_end * t;
			w.inside_color = Vector4.Lerp(node.inside_color_start, node.inside_color_end, t);
			w.outside_color = Vector4.Lerp(node.outside_color_start, node.outside_color_end, t);
			
			//----------------------------------
			// テクスチャ
			// アニメーション
			if( node.texture.enable_animation != 0 ) {
				List<esTexture.key> keys = node.texture.animtion_keys;
				
				// Once SKIP_ANIMATION is set the frame counter stops and the work keeps showing
				// its last frame.
				if( (w.flag & RuntimeWork.FLAG.SKIP_ANIMATION) == 0 ) {
					w.tex_time += unit_frame;

					//--- 次のアニメーションへ変更
					if( w.tex_time >= keys[w.tex_no].time ) {
						w.tex_time = 0.0f;
						w.tex_no ++;
						
						if( w.tex_no >= node.texture.animation_num ) {
							if( node.texture.animation_loop != 0 ) {
								w.tex_no = 0;
							}
							else {
								w.tex_no = node.texture.animation_num-1;
								w.flag  |= RuntimeWork.FLAG.SKIP_ANIMATION;
							}
						}
					}
				}
				
				//--- UV値取得
				esTexture.key key = keys[w.tex_no];
				// The rectangle is reloaded from the key every update, so flips are reapplied from
				// the stored flags.
				w.st.x = key.l;
				w.st.y = key.t;
				w.st.z = key.r;
				w.st.w = key.b;

				// ランダムフリップ
				if( (w.flag & RuntimeWork.FLAG.TEXTURE_FLIP_U) != 0 ) {
					float exch = w.st.x;
					w.st.x = w.st.z;
					w.st.z = exch;
				}
				// ランダムフリップ
				if( (w.flag & RuntimeWork.FLAG.TEXTURE_FLIP_V) != 0 ) {
					float exch = w.st.y;
					w.st.y = w.st.w;
					w.st.w = exch;
				}
			}
			// スクロール
			else if( node.texture.enable_scroll!=0 ) {
				// Scroll adds a per-second offset to both edges, keeping the rectangle's size; a
				// flipped axis scrolls the other way so the motion matches the mirrored image.
				float u = node.texture.scroll_u * unit_time;
				float v = node.texture.scroll_v * unit_time;
				
				// フリップ
				if( (w.flag & RuntimeWork.FLAG.TEXTURE_FLIP_U) != 0 ) u = -u;
				if( (w.flag & RuntimeWork.FLAG.TEXTURE_FLIP_V) != 0 ) v = -v;

				w.st.x += u;
				w.st.y += v;
				w.st.z += u;
				w.st.w += v;
			}
				
		}
		// Always false; UpdateEffect ignores the result for particle nodes.
		return false;
	}
}
