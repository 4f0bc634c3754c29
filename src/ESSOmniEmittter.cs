/*
 * Drives an omnidirectional emitter. InitEmitter places a new emitter work from its parent's
 * position and velocity. UpdateRuntime then advances it each frame and, for every child runtime,
 * builds up a fractional emission count from frequency. Each whole unit spawns one particle in a
 * random direction through the child node's Create. Offsets, speeds and translation are all scaled
 * by size_rate.
 */
using UnityEngine;

public class ESSOmniEmittter : ESSEmitter {
  [SerializeField]
  protected esNodeOmniEmitter node;

  public override void SetNode( esNode _node ) {
    base.SetNode( _node );
    node = _node as esNodeOmniEmitter;
  }

  /// <summary>
  /// Returns true only when the emitter work has reached its life, which marks it for deletion;
  /// returns false while it waits to start, while it lives, and when the runtime has no work.
  /// </summary>
  public override bool UpdateRuntime( Runtime runtime ) {
    if( runtime.work == null ) {
      Debug.LogError( "ESSCircleEmitter:ワークがありません。" );
      return false;
    }
    RuntimeWork work = runtime.work;

    // 開始タイマー
    work.time += this.unit_frame;
    // Time starts at -start_time, so with start_time 3 and unit_frame 1 the emitter stays idle for
    // the first three frames.
    if( work.time <= 0.0f ) {
      return false;
    }

    // 寿命に達しているなら削除するため終了する。
    if( node.life >= 0.0f && work.time >= node.life ) {
      return true;
    }

    // 速度に従って位置を更新する。(emitterにはGravity力や回転影響はない。)
    Vector3 dist = work.velocity * this.unit_time;
    work.position += dist;

    // 放出オフセット・オフセットカオス
    float srate = this.ecb.size_rate;
    work.offset = node.particle_offset * srate;
    work.offset_chaos = node.offset_chaos * srate;

    // 子radiationの処理
    Runtime runtimeIter = runtime.children.First;
    while( runtimeIter != null ) {
      Runtime child = runtimeIter.Value;
      runtimeIter = runtimeIter.Next;

      // 放出個数を加算
      child.amount += node.frequency * this.unit_frame;

      // パーティクルを生成するタイミングか？
      while( child.amount >= 1.0f ) {
        child.amount--; // 放出個数を減算

        // 放出回数のインクリメント
        child.count++;

        // パーティクルの生成
        if( node.particle_max >= 0.0f &&
            child.works.Count + child.active_works.Count < node.particle_max ) {
          // One random unit direction serves both the start offset (offset plus a random share of
          // offset_chaos) and the launch velocity, so particles fly outward from where they
          // appear.
          Vector3 orgVec = MyRandom.onUnitSphere;
          Vector3 pos = orgVec * ( work.offset + work.offset_chaos * MyRandom.value );
          Vector3 vel = orgVec * ( node.particle_speed + node.speed_chaos * MyRandom.value ) * this.ecb.size_rate;

          // パーティクルの生成時パラメータを作る。
          CreateParam param = new CreateParam();
          param.parent_position   = work.position;
          param.parent_velocity   = work.velocity;
          param.position          = pos;
          param.velocity          = vel;
          param.runtime           = child;

          // 生成
          child.essNode.Create( ref param );
        }
      }
    }

    return false;
  }

  // emitterの初期化
  public override void InitEmitter( ref CreateParam param ) {
    // ワーク取得
    RuntimeWork w = param.work;

    // 開始時間取得
    w.time = -node.start_time;

    // 位置
    w.position = param.position + param.parent_position;
    // Position is the given offset plus the parent position, shifted by translate times size_rate.
    // The velocity below treats inheritance_rate as a percentage of the parent velocity, so 50
    // keeps half, and then adds the emitter's own velocity.
    w.position += node.translate * this.ecb.size_rate;

    // 速度初期化
    w.velocity = param.parent_velocity * node.inheritance_rate / 100.0f;
    w.velocity += param.velocity;

    // 回転　未使用
    w.rotate = node.rot_quat;

    // 放出オフセット・オフセットカオス
    float srate = this.ecb.size_rate;
    // UpdateRuntime recomputes these offsets every frame from the current size_rate.
    w.offset = node.particle_offset * srate;
    w.offset_chaos = node.offset_chaos * srate;
  }
}
