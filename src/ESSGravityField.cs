/*
 * Applies one constant acceleration, direction times magnitude, to each particle in a work list.
 * Velocity gains the acceleration, and position gains half of it times dt.
 */
using UnityEngine;

public class ESSGravityField : ESSField
{
	[SerializeField]
	protected esGravityField node;


	public ESSGravityField(){}


	public override void SetNode( esNode _node )
	{
		base.SetNode( _node );
		node = _node as esGravityField;
	}


	public override void Apply( RuntimeWork work )
	{
		// リソースノードを取得
		esGravityField gravityField = node;
		
		// １フレーム当たりの時間を取得
		float dt = unit_time;
		Vector3 direction = gravityField.direction;

		// When attach_rotate is 0, the direction goes through the inverse of this transform's
		// rotation.
		if( gravityField.attach_rotate == 0 )
		{
			direction = transform.InverseTransformDirection( direction );
		}

		// These values are the same for every particle, so they are computed once outside the
		// loop.
		Vector3 mass = direction*gravityField.magnitude*dt*ecb.size_rate;
		Vector3 force = mass*dt*0.5f;
		while( work != null )
		{
			work.velocity += mass;
			work.position += force;
			work = work.Next;
		}
	}
}
