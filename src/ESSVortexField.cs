/*
 * Bends the velocity of each work in the chain around an axis through a center point.
 */
using UnityEngine;

public class ESSVortexField : ESSField
{
	/// ノードデータ
	//============================================================
	[SerializeField]
	protected esVortexField	node;
	//============================================================
	
	public override void SetNode( esNode _node )
	{
		base.SetNode( _node );
		node = _node as esVortexField;
	}
	
	
	public override void Apply( RuntimeWork work )
	{
		esVortexField node = this.node;
		float tm = this.unit_time;
		
		Vector3 pos = node.position;
		Vector3 axis = node.axis;
		
		// When not attached, the stored center is offset by this transform's world position.
		if( node.attach_trans == 0 )
		{
			pos -= transform.position;
		}
		if( node.attach_rotate == 0 )
		{
			axis = transform.InverseTransformDirection( axis );
		}
		
		
		for( ;work!=null;work=work.Next )
		{
			Vector3 v = work.position - pos;
			// The first term is the tangential swirl; crossing with the axis again gives a term
			// pointing toward the axis, scaled by the squared axis length, so works are both spun
			// and drawn in.
			Vector3 tmp = Vector3.Cross( axis, v );
			v = tmp * tm;
			work.velocity += v;
			tmp = Vector3.Cross( axis, tmp );
			v = tmp * tm;
			work.velocity += v;
		}
	}

}
