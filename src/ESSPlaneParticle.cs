/*
 * Renders a group of plane particles as one dynamic mesh of quads. CreateVert preallocates vertex,
 * UV, colour and index arrays sized for numMaxWork + 1 quads. NodeStart builds the Mesh from these
 * arrays, decides whether colours and UVs can ever change, and caches the start and end scales.
 * InitParticle sets up each new work. UpdateRuntime ages, moves, spins, scales, colours and
 * animates active works, and removes expired ones after spawning their children. Draw writes one
 * quad per active work into the shared arrays and uploads them. InitParticle and UpdateRuntime
 * read the cached scales, so sizes come out zero unless NodeStart has run first.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// NodeStart and Draw fetch these components, so Unity adds them along with this one.
/// </summary>
[RequireComponent( typeof( MeshFilter ) )]
[RequireComponent( typeof( MeshRenderer ) )]

public class ESSPlaneParticle : ESSParticle {
  // 面バッファ.
  public Mesh mesh;

  // 面ハンドル.
  [SerializeField]
  private Vector3[] vertices;
  [SerializeField]
  private Vector2[] uvs;
  [SerializeField]
  private Color[] colors;
  [SerializeField]
  private int[] triangles;

  // ホワイトスプライトフラグ
  bool isWhiteSprite;

  // ループフラグ待遇(最適化用)
  private bool hasColorChange = true;
  /// <summary>
  /// Both flags start true; NodeStart clears one when the node never changes that channel, and Draw
  /// then neither rewrites nor re-uploads it.
  /// </summary>
  private bool hasUVChange = true;

  // スケールXYパラメタ(最適化用)
  private float scale_x_start;
  /// <summary>
  /// The Y scales fold in the aspect ratio: scale 2 with aspect 0.5 gives x 2 and y 1.
  /// </summary>
  private float scale_y_start;
  private float scale_x_end;
  private float scale_y_end;

  [SerializeField]
  protected esPlaneParticle node;

  public override void SetNode( esNode _node ) {
    base.SetNode( _node );
    node = _node as esPlaneParticle;
  }

  // ワーク数によって面数が変わるのでプロトタイプとして
  // 最大面数のバッファを作っておく。
  public override void CreateVert() {
    // Holds one quad beyond numMaxWork: numMaxWork 9 gives 10 quads, 40 vertices and 60 indices.
    int tsize = numMaxWork + 1;
    int vsize = 4 * tsize;
    int dsize = 6 * tsize;
    vertices = System.Array.CreateInstance( typeof( Vector3 ), vsize ) as Vector3[];
    uvs = System.Array.CreateInstance( typeof( Vector2 ), vsize ) as Vector2[];
    colors = System.Array.CreateInstance( typeof( Color ), vsize ) as Color[];
    triangles = System.Array.CreateInstance( typeof( int ), dsize ) as int[];
    // Every vertex starts at color_start, which is the colour a sprite keeps when colours are
    // never re-uploaded.
    Color col = new Color( node.color_start.x, node.color_start.y, node.color_start.z, node.color_start.w );
    for( int i = 0; i < tsize; i++ ) {
      int v = i * 4;
      // The corner order is top-left, top-right, bottom-left, bottom-right, matching the corners
      // Draw writes.
      uvs[ v + 0 ] = new Vector2( 0.0f, 1.0f );
      uvs[ v + 1 ] = new Vector2( 1.0f, 1.0f );
      uvs[ v + 2 ] = new Vector2( 0.0f, 0.0f );
      uvs[ v + 3 ] = new Vector2( 1.0f, 0.0f );
      colors[ v + 0 ] = col;
      colors[ v + 1 ] = col;
      colors[ v + 2 ] = col;
      colors[ v + 3 ] = col;
    }
    for( int i = 0; i < tsize; i++ ) {
      int v = i * 4;
      int w = i * 6;
      // Each quad is two triangles, (0,1,2) and (2,1,3), offset by its first vertex. These indices
      // never change, so Draw rewrites only vertex data.
      triangles[ w + 0 ] = v;
      triangles[ w + 1 ] = v + 1;
      triangles[ w + 2 ] = v + 2;
      triangles[ w + 3 ] = v + 2;
      triangles[ w + 4 ] = v + 1;
      triangles[ w + 5 ] = v + 3;
    }
  }

  // パーティクルの最適化に必要。
  // GameObjectが有効になった時にMesh、MeshFilterを生成する。
  public override void NodeStart() {
    base.NodeStart ();
    mesh = new Mesh();
    // The mesh is marked dynamic because Draw re-uploads its vertices every frame.
    mesh.MarkDynamic();
    MeshFilter m = GetComponent< MeshFilter >();
    m.sharedMesh = mesh;
    m.sharedMesh.name = "ParticleBuffer";
    mesh.vertices = vertices;
    mesh.uv = uvs;
    mesh.triangles = triangles;

    // 色情報を作るか？
    if( node.color_animation == 0 ) {
      this.hasColorChange = false;

      // 白なら不要な色情報は作らない
      if( node.color_start == Vector4.one ) {
        this.isWhiteSprite = true;
      }
    }
    if( !isWhiteSprite ) {
      mesh.colors = colors;
    }

    // UVs change only through scroll, cropping, animation or random flips. With all of these off,
    // every quad keeps the full 0 to 1 UVs set in CreateVert.
    if( node.texture.enable_scroll == 0 && node.texture.enable_cropping == 0 && node.texture.enable_animation == 0 && node.texture.random_flip_u == 0 && node.texture.random_flip_v == 0) {
      this.hasUVChange = false;
    }
    scale_x_start = node.scale_start;
    scale_y_start = node.scale_start * node.aspect_start;
    scale_x_end = node.scale_end;
    scale_y_end = node.scale_end * node.aspect_end;
  }

  public override void Draw() {
    base.Draw ();
    // Nothing is drawn until NodeStart has created the mesh.
    if( mesh == null ) {
      return;
    }

    Camera cam = Camera.main;
    Vector3 camUP = cam.transform.up;
    Vector3 camRT = cam.transform.right;
    camUP = myTrans.InverseTransformDirection( camUP );
    camRT = myTrans.InverseTransformDirection( camRT );

    int wvertCount = 0;
    // All runtimes share one mesh. Each runtime's active works are walked from Last to First, so
    // the most recently added works take the lower vertex slots.
    for( LinkedListNode<Runtime> addr = runtimes.First; addr != null; addr = addr.Next ){
      Runtime runtime = addr.Value;
      for( RuntimeWork workIt = runtime.active_works.Last ; workIt != null ; workIt = workIt.Previous ) {
        RuntimeWork work = workIt.Value;

        // With 40 vertices this check fires at wvertCount 36, so the spare quad is never written
        // and at most numMaxWork quads are drawn. The break leaves only the inner loop, so later
        // runtimes hit the same check.
        if( wvertCount + 4 >= vertices.Length ) {
          Debug.LogWarning( "Meshバッファが溢れました。" );
          break;
        }


        // スプライトの原点を中心に置く場合の頂点計算
        float sx = work.size.x;
        float sy = work.size.y;
        vertices[ wvertCount + 0 ] = new Vector3( -sx, sy, 0.0f );
        vertices[ wvertCount + 1 ] = new Vector3( sx, sy, 0.0f );
        vertices[ wvertCount + 2 ] = new Vector3( -sx, -sy, 0.0f );
        vertices[ wvertCount + 3 ] = new Vector3( sx, -sy, 0.0f );

        // スプライトの回転と位置を行列で書き込み
        for( int v = 0; v < 4; v++ ) {
          // Corners are rotated by the work's rotation and then moved to its position in mesh
          // space.
          vertices[ wvertCount + v ] = work.rotate * vertices[ wvertCount + v ] + work.position;
        }

        // UVの書き込み
        if( hasUVChange ) {
          // V is written as 1 - t because st measures top and bottom downward while mesh UVs count
          // up; st (0,0,1,1) gives top-left UV (0,1), the same as CreateVert.
          uvs[ wvertCount + 0 ].x = work.st.x;
          uvs[ wvertCount + 0 ].y = 1.0f - work.st.y;
          uvs[ wvertCount + 1 ].x = work.st.z;
          uvs[ wvertCount + 1 ].y = 1.0f - work.st.y;
          uvs[ wvertCount + 2 ].x = work.st.x;
          uvs[ wvertCount + 2 ].y = 1.0f - work.st.w;
          uvs[ wvertCount + 3 ].x = work.st.z;
          uvs[ wvertCount + 3 ].y = 1.0f - work.st.w;
        }

        // 些細な色変化による再計算をHasColorで減らす
        if( hasColorChange ) {
          colors[ wvertCount + 0 ] = work.color;
          colors[ wvertCount + 1 ] = work.color;
          colors[ wvertCount + 2 ] = work.color;
          colors[ wvertCount + 3 ] = work.color;
        }

        wvertCount += 4;
      }
    }

    // Earlier frames' quads stay in the buffer, so the renderer is switched off when no work is
    // active.
    if( wvertCount == 0 ) {
      rendr.enabled = false; // 描画対象がいなければ描画をやめる
      return;
    } else {
      rendr.enabled = true;  // あれば描画開始 
    }

    // 最後尾の頂点データを末尾以降にコピー　
    Vector3 lastVec = new Vector3( );
    if( wvertCount > 0 ) {
      lastVec = vertices[ wvertCount - 1 ];
    }
    for( int i = wvertCount; i < vertices.Length; i++ ) {
      vertices[ i ] = lastVec;
    }

    mesh.vertices = vertices;
    if( hasColorChange ) {
      mesh.colors = colors;
    }
    if( hasUVChange ) {
      mesh.uv = uvs;
    }
    if( ecb.CalcAABBEveryFrame ) {
      mesh.RecalculateBounds();
    }
  }

  // パーティクル生成時の初期化を行う
  public override void InitParticle( ref CreateParam param ) {
    // ワークを取得
    RuntimeWork w = param.work;

    // 開始時間を取得
    w.time = -node.start_time;

    // 色
    w.color = node.color_start;

    // 位置の初期化
    w.position = param.position + param.parent_position;
    // Position is the given offset plus the parent position, plus translate times size_rate. The
    // velocity below treats inheritance_rate as a percentage of the parent velocity, so 100
    // carries it over in full.
    w.position += node.translate * this.ecb.size_rate;

    // 速度初期化
    w.velocity = param.parent_velocity * node.inheritance_rate / 100.0f;
    w.velocity += param.velocity;

    // 回転軸
    if( node.rotate_random != 0 ) {
      // rotate_random replaces the node's fixed start rotation with a random one.
      w.rotate = MyRandom.rotationUniform;
    } else {
      w.rotate = node.rot_quat;
    }

    // 回転方向
    if( node.rotate_random_axis != 0 ) {
      w.rotate_axis = MyRandom.onUnitSphere;
    } else {
      w.rotate_axis = node.rotation_axis;
    }
    // The w slot carries the spin speed; UpdateRuntime turns the work by w times unit_time degrees
    // about the xyz axis each frame.
    w.rotate_axis.w = node.rotate_speed; // w*時間を回転角とする

    // スケール
    float sx;
    // size.z keeps the base half size: size plus a random share of size_chaos, halved. x and y
    // multiply it by the start scales, so size 4, no chaos, scale 1 and aspect 2 give half extents
    // of 2 by 4.
    sx = ( node.size + node.size_chaos * MyRandom.value ) / 2.0f;
    w.size.x = sx * scale_x_start;
    w.size.y = sx * scale_y_start;
    w.size.z = sx;

    // UV
    if( node.texture.enable_animation != 0 ) {
      w.tex_time = 0.0f;
      w.tex_no = 0;
      if( node.texture.animation_random != 0 ) {
        // With random start, the first frame comes from MyRandom.Range; otherwise animation begins
        // at frame 0.
        w.tex_no = MyRandom.Range( 0, node.texture.animation_num - 1 );
      }
      // st holds the left, top, right and bottom edges of the texture rect.
      esTexture.key k = node.texture.animtion_keys[ w.tex_no ];
      w.st.x = k.l;
      w.st.y = k.t;
      w.st.z = k.r;
      w.st.w = k.b;
    } else if( node.texture.enable_cropping != 0 ) {
      // Cropping turns origin and extent into edges: u 0.25 with width 0.5 gives left 0.25 and
      // right 0.75.
      w.st.x = node.texture.cropping_u;
      w.st.y = node.texture.cropping_v;
      w.st.z = node.texture.cropping_u + node.texture.cropping_w;
      w.st.w = node.texture.cropping_v + node.texture.cropping_h;
    } else {
      w.st = new Vector4( 0.0f, 0.0f, 1.0f, 1.0f );
    }

    // ランダムフリップ
    if( node.texture.random_flip_u == 2 || (node.texture.random_flip_u == 1 && MyRandom.value > 0.5f) ) {
      w.flag |= RuntimeWork.FLAG.TEXTURE_FLIP_U;
      float tw = w.st.x;
      w.st.x = w.st.z;
      w.st.z = tw;
    }
    if( node.texture.random_flip_v == 2 || (node.texture.random_flip_v == 1 && MyRandom.value > 0.5f) ) {
      w.flag |= RuntimeWork.FLAG.TEXTURE_FLIP_V;
      float tw = w.st.y;
      w.st.y = w.st.w;
      w.st.w = tw;
    }
  }

  public override bool UpdateRuntime( Runtime runtime ) {
    // 次の分岐で毎フレーム割り算しないように予め計算。
    float life, life_inv;
    // A negative life never expires. life becomes float.MaxValue and life_inv becomes 0, so lp
    // stays 0 and scale and colour keep their start values.
    if( node.life >= 0.0f ) {
      life = node.life;
      life_inv = 1.0f / life;
    } else {
      life = float.MaxValue; // トゥームになることはないのでMAX秒とする。
      life_inv = 0.0f;
    }

    // スケールXYパラメタ計算
    float sxs, sys, sxe, sye;
    // Start and end scales are multiplied by size_rate once per call rather than once per work.
    float srate = this.ecb.size_rate;
    sxs = scale_x_start * srate;
    sys = scale_y_start * srate;
    sxe = scale_x_end   * srate;
    sye = scale_y_end   * srate;

    RuntimeWork it = runtime.active_works.First;
    while( it != null ) {
      RuntimeWork work = it.Value;
      // Next is saved first because the work may be removed and freed below. Each work then ages
      // by unit_frame, gets lp as its life fraction (life 2 at time 0.5 gives 0.25), and moves by
      // its velocity before the expiry check, so a dying work spawns from its final position.
      it = it.Next;

      // 寿命の更新
      work.time += this.unit_frame;

      // LiveRateは毎フレーム割り算しないように外で演算しておく。
      float lp = work.time * life_inv;

      // 動きを更新前の位置から求める。
      Vector3 velvec = work.velocity * this.unit_time;

      // 位置の更新
      work.position += velvec;

      // 寿命を過ぎているならば削除
      if( work.time >= life ) {
        // An expiring work first spawns a child at its position and velocity through the spawn
        // runtime's node; it then leaves active_works and is handed back through ecb.FreeWork.
        if( runtime.spawn_runtime != null ) {
          ESSParticle spawn = runtime.spawn_runtime.essNode as ESSParticle;
          if( spawn == null ) {
            Debug.LogError( "スポーンランタイムがパーティクルではありません。" );
          } else {
            spawn.CreateSpawnParticle( runtime, work );
          }
        }

        // 死んだのでリストから外す。
        runtime.active_works.Remove( work );

        // バッファを開放
        ecb.FreeWork( work );
      } else {
        // 回転を処理
        Quaternion quat = Quaternion.AngleAxis( work.rotate_axis.w * this.unit_time, work.rotate_axis );
        // Spin builds up as a rotation of rotate_axis.w times unit_time degrees about the axis,
        // applied on the right of the current rotation.
        work.rotate = work.rotate * quat;

        // 大きさを処理
        float ilp = 1.0f - lp;
        // Scale blends linearly from start to end by lp: start 1, end 3 and lp 0.25 give 1.5,
        // which then multiplies the base half size kept in size.z.
        float sx = sxs * ilp + sxe * lp;
        float sy = sys * ilp + sye * lp;
        work.size.x = work.size.z * sx;
        work.size.y = work.size.z * sy;

        // 色を処理
        work.color = Vector4.Lerp( this.node.color_start, this.node.color_end, lp );

        // UV 
        if( node.texture.enable_animation != 0 ) {
          // A frame advances when tex_time reaches the current key's time. Past the last frame it
          // either loops to 0 or holds the last frame and sets SKIP_ANIMATION, which stops the
          // timer.
          var anim = node.texture.animtion_keys;

          //スキップアニメーションが有効ならアニメーションタイムは更新しない。
          if( ( work.flag & RuntimeWork.FLAG.SKIP_ANIMATION ) == 0 ) {
            work.tex_time += this.unit_frame;
            if( work.tex_time >= anim[ work.tex_no ].time ) {
              work.tex_time = 0.0f;
              work.tex_no++;
              if( work.tex_no >= node.texture.animation_num ) {
                if( node.texture.animation_loop != 0 ) {
                  work.tex_no = 0;
                } else {
                  work.tex_no = node.texture.animation_num - 1;
                  work.flag |= RuntimeWork.FLAG.SKIP_ANIMATION;
                }
              }
            }
          }
          // The rect is reloaded from the key each frame, so the stored flip bits are reapplied by
          // swapping its edges again.
          esTexture.key k = anim[ work.tex_no ];
          work.st.x = k.l;
          work.st.y = k.t;
          work.st.z = k.r;
          work.st.w = k.b;

          // ランダムフリップ
          if( ( work.flag & RuntimeWork.FLAG.TEXTURE_FLIP_U ) != 0 ) {
            float tw = work.st.x;
            work.st.x = work.st.z;
            work.st.z = tw;
          }
          if( ( work.flag & RuntimeWork.FLAG.TEXTURE_FLIP_V ) != 0 ) {
            float tw = work.st.y;
            work.st.y = work.st.w;
            work.st.w = tw;
          }
        } else if( node.texture.enable_scroll != 0 ) {
          // Scroll shifts the whole rect by speed times unit_time, with the sign reversed on a
          // flipped axis; scroll_u 0.5 with unit_time 0.1 moves u by 0.05.
          float du = node.texture.scroll_u * this.unit_time;
          float dv = node.texture.scroll_v * this.unit_time;
          // ランダムフリップ
          if( ( work.flag & RuntimeWork.FLAG.TEXTURE_FLIP_U ) != 0 ) {
            du = -du;
          }
          if( ( work.flag & RuntimeWork.FLAG.TEXTURE_FLIP_V ) != 0 ) {
            dv = -dv;
          }
          work.st.x += du;
          work.st.y += dv;
          work.st.z += du;
          work.st.w += dv;
        }
      }
    }
    // Always returns false, so plane particle runtimes never report their own end here.
    return false;
  }
}
