/*
 * Pushes every work in the chain by a constant displacement of direction times magnitude, scaled
 * by unit_time and size_rate, added straight to position rather than velocity.
 */
using UnityEngine;

public class ESSUniformField : ESSField
{
	/// ノードデータ
	//============================================================
	[SerializeField]
	protected esUniformField	node;
	//============================================================
	
	public override void SetNode( esNode _node )
	{
		base.SetNode( _node );
		node = _node as esUniformField;
	}
	

	public override void Apply( RuntimeWork work )
	{
		esUniformField node = this.node;
		float tm = this.unit_time;

		Vector3 v = node.direction*node.magnitude;
		v = v * tm * ecb.size_rate;

		// Unless attached to rotation, the direction is taken as world space and brought into
		// local space.
		if( node.attach_rotate == 0 )
		{
			v = transform.InverseTransformDirection( v );
		}
		
		for( ;work!=null;work=work.Next )
		{
			work.position += v;
		}
	}
}
