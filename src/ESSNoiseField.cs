/*
 * Jitters every work in the chain by a random offset: each axis takes MyRandom.value centred by
 * subtracting 0.5, times magnitude, unit_time and that axis's weight, and the whole vector is then
 * scaled by size_rate.
 */
using UnityEngine;

public class ESSNoiseField : ESSField {
  [SerializeField]
  protected esNoiseField node;

  public override void SetNode( esNode _node ) {
    base.SetNode( _node );
    node = _node as esNoiseField;
  }

  public override void Apply( RuntimeWork work ) {
    esNoiseField node = this.node;
    // Magnitude times unit_time is computed once for the whole chain.
    float mag = node.magnitude * this.unit_time;
    for( ; work != null; work = work.Next ) {
      Vector3 vec = new Vector3( ( MyRandom.value - 0.5f ) * mag * node.axis_x, ( MyRandom.value - 0.5f ) * mag * node.axis_y, ( MyRandom.value - 0.5f ) * mag * node.axis_z );

      // アーティストがエミッタデータを作るメリットを重視して、
      // エミッタデータのサイズ制作はマクロではなくミクロにして、
      // msg処理部での一括SCALE処理をやめた。
      // そのかわりここの式でSとS_INVした。
      // Node上、SCALE_X,SCALE_YとX,Y,Zの積算値をValueにする。
      // それにSIZE_RATEを掛けている。
      vec *= ecb.size_rate;

      work.position += vec;
    }
  }
}
