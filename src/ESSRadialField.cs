using UnityEngine;

public class ESSRadialField : ESSField {
  [SerializeField]
  protected esRadialField node;

  public override void SetNode( esNode _node ) {
    base.SetNode( _node );
    node = _node as esRadialField;
  }

  public override void Apply( RuntimeWork work ) {
    esRadialField node = this.node;
    float deltatime = this.unit_time;
    Vector3 pos = node.position;
    if( node.attach_trans == 0 ) {
      // When not attached, the field centre is given relative to this transform's position.
      pos -= this.transform.position;
    }
    float mag = node.magnitude * this.ecb.size_rate;
    for( ; work != null; work = work.Next ) {
      Vector3 vec = work.position - pos;
      // Force falls off as distance over size_rate raised to attenuation; for example attenuation
      // 2 at twice the distance gives a quarter of the push. A work exactly at the centre has no
      // direction and is left unmoved.
      if( vec.sqrMagnitude == 0.0f ) continue;
      float dist = 1.0f / Mathf.Pow( vec.magnitude / this.ecb.size_rate, node.attenuation );
      vec = vec.normalized * mag * dist * deltatime;
      work.position += vec;
    }
  }
}
