/*
 * Draws each live particle as a transformed copy of a template mesh inside one shared dynamic
 * mesh. CreateVert reads the template from the node and tiles numMaxWork+1 copies of its vertices,
 * UVs, colors and offset triangles. NodeStart then builds the Mesh, but only if a template was
 * loaded. UpdateRuntime moves, spins, scales, recolors and scrolls each work and retires timed-out
 * ones. Draw rebuilds every copy's vertices from that state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class ESSModelParticle : ESSParticle {
	[SerializeField]	
	private int 		mggVertNum;
	[SerializeField]	
	private int 		mggTriNum;
	[SerializeField]	
	private Vector3[]	mggVerts;
	[SerializeField]	
	private Vector2[]	mggUvs;
	[SerializeField]	
	private Color[]    mggColors;
	[SerializeField]
	private int[]		mggTris;

	public Mesh mesh;
	[SerializeField]
	private Vector3[] vertices; 
	[SerializeField]
	private Vector2[] uvs;
	[SerializeField]
	private Color[] colors; 
	[SerializeField]
	private int[] triangles; 

	[SerializeField]
	protected esModelParticle node;
	public override void     SetNode(esNode _node) { base.SetNode(_node); node = _node as esModelParticle ; }

	public override void CreateVert() {
		// Leaves the buffers empty when no node or template mesh is set, which makes NodeStart
		// skip mesh creation.
		if( node == null ) return;
		
		Mesh src = node.mesh;
		if( src == null ) {
			return;
		}

		// 設定されているメッシュをカスタムバッファから走査
		mggVerts     = src.vertices;
		mggUvs       = src.uv;
		mggTris      = src.triangles;
		mggVertNum   = mggVerts.Length;
		mggTriNum    = mggTris.Length;
		// Per-vertex template colors are read from the template's tangents, mapping xyzw to rgba;
		// a template without tangents falls back to white.
		mggColors    = System.Array.ConvertAll(src.tangents, t => new UnityEngine.Color(t.x, t.y, t.z, t.w) );
		if ( mggColors.Length <= 0) {
			mggColors = System.Array.CreateInstance (typeof(Color), mggVertNum) as Color[];
			for (int i = 0; i < mggVertNum; ++i) {
				mggColors [i] = Color.white;
			}
		}

		// Room for numMaxWork+1 copies; the overflow check in Draw stops before the last copy.
		int 	numMaxVert		         = numMaxWork+1;
		int     total_verts			     = mggVertNum * numMaxVert;
		int     total_triangle		     = mggTriNum  * numMaxVert;

		vertices = System.Array.CreateInstance(typeof(Vector3), total_verts)  as Vector3[];
		uvs      = System.Array.CreateInstance(typeof(Vector2), total_verts)  as Vector2[];
		colors   = System.Array.CreateInstance(typeof(Color), total_verts)    as Color[];
		triangles = System.Array.CreateInstance(typeof(int),   total_triangle)as int[];

		// バッファに最大ワーク数分の頂点をコピー
		for( int i=0; i<numMaxVert; i ++ ) {
			int v = i * mggVertNum;

			System.Array.Copy( mggVerts, 0, vertices, v, mggVertNum );
			System.Array.Copy( mggUvs,   0, uvs,      v, mggVertNum );
			System.Array.Copy( mggColors,0, colors,   v, mggVertNum );
		}

		// 最大ワーク数分の三角形を構築し、設定
		// テンプレートメッシュを移動
		for( int i=0; i<numMaxVert; i ++ ) {
			// Each copy's indices are shifted by its vertex start. Example: a 24-vertex template
			// puts copy 2 at vertices 48..71, so index 5 becomes 53.
			int vstart = mggVertNum * i;
			int tstart = src.triangles.Length * i;
			
			Int32[] add = System.Array.ConvertAll(src.triangles, (i2 => { return i2 + vstart;})  );
			System.Array.Copy( add, 0, triangles, tstart, src.triangles.Length );
		}
	}

	public override void NodeStart () {
		base.NodeStart ();

		// エディタ上の初期化で、インポート初期化を行う前に切り替えた場合は何もしない
		if( mggVertNum <= 0 ) return;

		mesh = new Mesh();
		mesh.MarkDynamic();
		
		MeshFilter mf  = GetComponent<MeshFilter>();
		mf.sharedMesh  = mesh;
		mf.sharedMesh.name = "ModelParticleBuffer";

		mesh.vertices  = vertices;
		mesh.uv        = uvs;
		mesh.triangles = triangles;

		mesh.colors    = colors;

		// Colors and UVs are uploaded once here; afterwards Draw refreshes colors only with color
		// animation and UVs only with scroll on.
		if( node.color_animation == 0 ) {
			hasColorChange = false;
		}
		if( node.texture.enable_scroll == 0 ) {
			hasUVChange = false;
		}
	}

	private bool hasColorChange = true;
	private bool hasUVChange    = true;

	public override void Draw () {
		base.Draw ();

		if( this.mesh==null ) return;
		
		//----------------------------------
		int work_idx = 0;

		// 各ビルボードのノードを順番に処理
		for( LinkedListNode<Runtime> C_ = runtimes.First; C_ != null; C_ = C_.Next ) {

			Runtime runtime = C_.Value;

			//	---------------------------------------------
			//	ランタイムのワークを一つずつ処理。
			for( RuntimeWork work = runtime.active_works.First; work != null; work = work.Next ) {
				RuntimeWork w = work.Value;

				// At most numMaxWork copies are written: with V template vertices the loop stops
				// once work_idx reaches V × numMaxWork; the break leaves only this runtime's loop.
				if( work_idx + mggVertNum >= vertices.Length ) {
					Debug.LogWarning("Meshバッファが溢れました。");
					break;
				}

				//----------------------------------
				// 座標変換計算
				for( int i=0; i<mggVertNum; i ++ ) {
					// Each template vertex is scaled per axis, then rotated by the work's
					// rotation, then moved to the work position, so scale acts in the model's own
					// axes.
					Vector3 v = mggVerts[i];
					// スケーリング
					v.Scale( w.scale );
					
					// 回転
					v = w.rotate * v;
					
					// 位置補正
					v += w.position;
					
					vertices[work_idx + i] = v;
				}

				// テクスチャUV座標
				if (hasUVChange) {
					for (int i = 0; i < mggVertNum; i++) {
						// Scroll shifts every template UV by the work's accumulated offset, with u
						// negated.
						uvs [work_idx + i] = mggUvs [i] + new Vector2 (-w.scroll_u, w.scroll_v);
					}
				}

				// 色
				if (hasColorChange) {
					for (int i = 0; i < mggVertNum; i++) {
						Color c = mggColors [i];
						// Template color is tinted component-wise by the work color.
						colors [work_idx + i] = c * w.color;
					}
				}

				work_idx += mggVertNum;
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

		// Unused copies collapse onto the last written vertex so their triangles have zero area.
		for( int i=work_idx; i<vertices.Length; i ++ ) {
			vertices[i] = last_vert;
		}
		
		mesh.vertices = vertices;

		if( hasColorChange ) mesh.colors   = colors;
		if( hasUVChange    ) mesh.uv       = uvs;
		if( ecb.CalcAABBEveryFrame ) {
			mesh.RecalculateBounds();
		}
	}


	//----------------------------------------------------------------------
	//パーティクルの生成
	public override void InitParticle ( ref CreateParam param ) {
		// Sets a new work's starting state; time starts at minus the start delay, so the work
		// waits in runtime.works until ESSNode.UpdateEffect activates it.
		RuntimeWork work = param.work;
		
		//ライフタイム
		work.time      = -node.start_time;
		
		//スケール
		work.scale = node.scale_start;
		
		// 色
		work.color = node.color_start;

		work.position  = param.position + param.parent_position;
		
		//平行移動させる
		work.position += node.translate * ecb.size_rate;
		
		// inheritance_rate is a percentage of the parent velocity added to the emitter velocity.
		work.velocity  = param.parent_velocity * node.inheritance_rate / 100.0f;
		work.velocity += param.velocity;
		
		//回転
		if( node.rotate_random != 0 ) {
			work.rotate = MyRandom.rotationUniform;
		}
		else {
			work.rotate = node.rot_quat;
		}

		if( node.rotate_random_axis != 0 ) {
			// The axis is stored in xyz, with the spin speed packed into w below; UpdateRuntime
			// reads both from this one Vector4.
			work.rotate_axis = MyRandom.onUnitSphere;
		}
		else {
			work.rotate_axis = node.rotate_axis;
		}
		
		work.rotate_axis.w = node.rotate_speed;
	}

	//-----------------------------------------------
	//パーティクルの更新
	public override bool UpdateRuntime ( Runtime runtime ) {
		// A negative life disables timeout: t stays 0, so scale and color stay at their start
		// values.
		float   recp_life;
		float   life;	
		if( node.life >= 0.0f ) { 
			life      = node.life;
			recp_life = 1.0f/life;
		}
		else {
			life      = float.MaxValue;
			recp_life = 0.0f;
		}
		
		Vector3 scale_start,		scale_end;
		
		float size_rate = ecb.size_rate;
		scale_start  = node.scale_start  * size_rate;
		scale_end    = node.scale_end    * size_rate;
		
		for( RuntimeWork work = runtime.active_works.First; work != null; ) {
			RuntimeWork w = work.Value;
			// The next node is read first because the current work may be removed below.
			work = work.Next;
			
			w.time += unit_frame;
			
			float t = w.time * recp_life;
			
			//----------------------------------
			// 増減分を計算
			Vector3 move = w.velocity * unit_time;
			w.position += move;

			// タイムアウト
			if( w.time > life ) { 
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
			
			//回転
			{
				// Spins by speed × seconds degrees about the stored axis; multiplying on the right
				// applies the turn in the work's own local frame. Example: speed 90 at unit_time
				// 1/60 turns 1.5° per update.
				Quaternion rot = Quaternion.AngleAxis( w.rotate_axis.w * unit_time, (Vector3)w.rotate_axis );
				w.rotate = w.rotate * rot;
			}
				
			// Scale ends are scaled by the root size rate; t runs from 0 toward 1 over the
			// lifetime.
			w.scale = Vector3.Lerp( scale_start, scale_end, t );

			// 色
			w.color = Vector4.Lerp( node.color_start, node.color_end, t );

			// テクスチャ
			w.scroll_u += node.texture.scroll_u * (unit_time);
			w.scroll_v += node.texture.scroll_v * (unit_time);				
		}
		return false;
	}
}
