/*
 * Holds the shared behaviour of particle nodes. Create takes a work from ecb and lets the subclass
 * fill it through InitParticle. It then files the work in the runtime's works list while its time
 * is negative (waiting to start), or in active_works otherwise. CreateRuntime builds a runtime,
 * links the first particle child as its spawn runtime, registers it and creates its first work.
 * CreateSpawnParticle runs when a work ends: it creates a particle in the spawn runtime at the
 * dying work's position and velocity, and for matching particle kinds aligns the child's random
 * flips and twist direction with the parent's.
 */
using UnityEngine;

public class ESSParticle : ESSNode {

  // スプライトを貼る際にアタッチする予定のShader
  public bool isBillboardShader;
  public float BoundingBoxSize = 5.0f;

  public override bool IsParticle() {
    return true;
  }

  public override void Draw() {
    base.Draw();
    // A nonzero z_bias moves this node's transform from the parent position toward the camera by
    // size_rate times z_bias; MoveTowards stops at the camera if it is closer than that.
    if( _node.z_bias != 0.0f ) {
      myTrans.position = Vector3.MoveTowards( parentTrans.position, ecb.camTrans.position, ecb.size_rate * _node.z_bias );
    }
  }

  /// <summary>
  /// Sorting order is runtime_order times unit, so order 3 with unit 10 gives 30. The same unit is
  /// passed down to every child node.
  /// </summary>
  public override void SetOrderInLayerWithRuntimeCreationOrder( int unit ) {
    GetComponent< Renderer >().sortingOrder = ( ( esParticle )_node ).runtime_order * unit;
    for( int i = 0; i < ChildNodes.Length; i++ ) {
      ChildNodes[ i ].SetOrderInLayerWithRuntimeCreationOrder( unit );
    }
  }

  public override void Create( ref CreateParam param ) {
    // ワークの作成
    RuntimeWork workspace = ecb.CreateWork();
    param.work = workspace;

    // ランタイムにバインド
    this.InitParticle( ref param );

    // アクティブフラグに応じて振り分ける
    if( workspace.time < 0.0f ) {
      param.runtime.works.AddLast( workspace );
    } else {
      param.runtime.active_works.AddLast( workspace );
    }
  }

  public override Runtime CreateRuntime( ref CreateParam param ) {
    // ランタイムの作成
    Runtime runtime = ecb.CreateRuntime();
    runtime.state = Runtime.AME_STATE.ACCEPT_KILL;

    // スポーンを持っているならスポーン用ランタイムを生成
    for( int i = 0; i < ChildNodes.Length; i++ ) {
      if( ChildNodes[ i ] is ESSParticle ){
        runtime.spawn_runtime = ChildNodes[ i ].CreateRuntimeGroup( ref param );
        break;
      }
    }

    AddEntry( runtime );

    // ワーク生成
    param.runtime = runtime;
    this.Create( ref param );

    return runtime;
  }

  // スポーン機能でパーティクルを生成
  public void CreateSpawnParticle( Runtime runtime, RuntimeWork work ) {
    // Only the parent position and velocity are filled in, so the spawned particle starts from the
    // dying work rather than from a fresh offset.
    CreateParam param = new CreateParam();

    // 可能な最大限の情報を取ってきておく
    param.runtime = runtime.spawn_runtime;
    param.parent_velocity = work.velocity;
    param.parent_position = work.position;

    // 親にルートフラグがたっているなら継承
    if( ( runtime.state & Runtime.AME_STATE.ROOT ) != 0 ){
      runtime.spawn_runtime.state |= Runtime.AME_STATE.ROOT;
    }

    // 生成
    this.Create( ref param );

    // スポーンパーティクルの親子かどうかを判定し、
    // 親のサブパラメータを子に継承
    if( runtime.essNode is ESSSpriteParticle && this is ESSSpriteParticle ) {
      esSpriteParticle parNode = runtime.essNode._node as esSpriteParticle;
      esSpriteParticle nowNode = this._node as esSpriteParticle;
      RuntimeWork parWork = work;
      RuntimeWork nowWork = param.work;

      // ランダムフリップ
      if( parNode.texture.random_flip_u == 1 && nowNode.texture.random_flip_u == 1 && ( ( parWork.flag ^ nowWork.flag ) & RuntimeWork.FLAG.TEXTURE_FLIP_U ) != 0 ) {
        nowWork.flag ^= RuntimeWork.FLAG.TEXTURE_FLIP_U;
        float tw = nowWork.st.x;
        nowWork.st.x = nowWork.st.z;
        nowWork.st.z = tw;
      }
      // The same for V, swapping st.y and st.w.
      if( parNode.texture.random_flip_v == 1 && nowNode.texture.random_flip_v == 1 && ( ( parWork.flag ^ nowWork.flag ) & RuntimeWork.FLAG.TEXTURE_FLIP_V ) != 0 ) {
        nowWork.flag ^= RuntimeWork.FLAG.TEXTURE_FLIP_V;
        float tw = nowWork.st.y;
        nowWork.st.y = nowWork.st.w;
        nowWork.st.w = tw;
      }

      // ランダムリバース
      if( parNode.twist_angle_random_reverse == 1 && nowNode.twist_angle_random_reverse == 1 && ( ( parWork.flag ^ nowWork.flag ) & RuntimeWork.FLAG.TWISTS_REVERSE ) != 0 ) {
        if( ( parWork.flag & RuntimeWork.FLAG.TWISTS_REVERSE ) != 0 ) {
          nowWork.flag |= RuntimeWork.FLAG.TWISTS_REVERSE;
        } else {
          nowWork.flag &= ~RuntimeWork.FLAG.TWISTS_REVERSE;
        }
      }
    } else if ( runtime.essNode is ESSLineParticle && this is ESSLineParticle ) {
      // Line particles align only the texture flips; the twist direction is not inherited.
      esLineParticle parNode = runtime.essNode._node as esLineParticle;
      esLineParticle nowNode = this._node as esLineParticle;
      RuntimeWork parWork = work;
      RuntimeWork nowWork = param.work;

      // ランダムフリップ
      if( parNode.texture.random_flip_u == 1 && nowNode.texture.random_flip_u == 1 && ( ( parWork.flag ^ nowWork.flag ) & RuntimeWork.FLAG.TEXTURE_FLIP_U ) != 0 ) {
        nowWork.flag ^= RuntimeWork.FLAG.TEXTURE_FLIP_U;
        float tw = nowWork.st.x;
        nowWork.st.x = nowWork.st.z;
        nowWork.st.z = tw;
      }
      if( parNode.texture.random_flip_v == 1 && nowNode.texture.random_flip_v == 1 && ( ( parWork.flag ^ nowWork.flag ) & RuntimeWork.FLAG.TEXTURE_FLIP_V ) != 0 ) {
        nowWork.flag ^= RuntimeWork.FLAG.TEXTURE_FLIP_V;
        float tw = nowWork.st.y;
        nowWork.st.y = nowWork.st.w;
        nowWork.st.w = tw;
      }
    }else if ( runtime.essNode is ESSPlaneParticle && this is ESSPlaneParticle ) {
      // Plane particles likewise align only the texture flips.
      esPlaneParticle parNode = runtime.essNode._node as esPlaneParticle;
      esPlaneParticle nowNode = this._node as esPlaneParticle;
      RuntimeWork parWork = work;
      RuntimeWork nowWork = param.work;

      // ランダムフリップ
      if( parNode.texture.random_flip_u == 1 && nowNode.texture.random_flip_u == 1 && ( ( parWork.flag ^ nowWork.flag ) & RuntimeWork.FLAG.TEXTURE_FLIP_U ) != 0 ) {
        nowWork.flag ^= RuntimeWork.FLAG.TEXTURE_FLIP_U;
        float tw = nowWork.st.x;
        nowWork.st.x = nowWork.st.z;
        nowWork.st.z = tw;
      }
      if( parNode.texture.random_flip_v == 1 && nowNode.texture.random_flip_v == 1 && ( ( parWork.flag ^ nowWork.flag ) & RuntimeWork.FLAG.TEXTURE_FLIP_V ) != 0 ) {
        nowWork.flag ^= RuntimeWork.FLAG.TEXTURE_FLIP_V;
        float tw = nowWork.st.y;
        nowWork.st.y = nowWork.st.w;
        nowWork.st.w = tw;
      }
    }
  }

  /// <summary>
  /// An empty hook. Subclasses fill the new work here, and Create calls it before choosing which
  /// list the work joins.
  /// </summary>
  public virtual void InitParticle( ref CreateParam param ) {
  }
}
