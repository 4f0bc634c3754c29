/*
 * Moves each particle in a linked work list along the unit direction from the field point to that
 * particle; a negative magnitude pulls particles in instead.
 */
using UnityEngine;

public class ESSDragField : ESSField
{
	[SerializeField]
	protected esDragField node;


	public ESSDragField(){}


	public override void SetNode( esNode _node )
	{
		base.SetNode( _node );
		node = _node as esDragField;
	}


	public override void Apply( RuntimeWork work )
	{
		// リソースノード
		esDragField dragField = node;
		
		// １フレーム当たりの時間を取得
		float dt = unit_time;

		// 空間情報をUnityのものに適応
		Vector3 position = dragField.position*ecb.size_rate;

		// When attach_trans is 0, the field point is shifted by minus this transform's position.
		if( dragField.attach_trans == 0 )
		{
			position -= this.transform.position;
		}
		
		// レベルのパーティクル全てに作用動作適用
		while( work != null )
		{
			// 方向
			Vector3 dir = work.position - position;
			// A particle sitting exactly on the field point normalizes to a zero direction and is
			// not moved.
			dir.Normalize();
			
			Vector3 mass = dir*dragField.magnitude*dt*ecb.size_rate;
			// Velocity gains a = magnitude*dt*size_rate along dir, and position gains a*dt/2.
			Vector3 force = mass*dt*0.5f;
			work.velocity += mass;
			work.position += force;
			
			// 次のホルダーを取得
			work = work.Next;
		}
	}
}
