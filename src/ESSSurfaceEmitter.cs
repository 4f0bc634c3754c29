/*
 * Drives a rectangular surface emitter. InitEmitter seeds a work with position, velocity, rotation
 * and scaled extents. Each UpdateRuntime moves that work, refreshes width, height and offsets,
 * then spawns particles into every child runtime. Spawn points are random within the width by
 * height rectangle on the local XZ plane, or on its edges, rotated by the node rotation and pushed
 * out along the rotated up axis, which is also their launch direction.
 */
using UnityEngine;

public class ESSSurfaceEmitter : ESSEmitter
{

	/// ノードデータ
	//============================================================
	[SerializeField]
	protected esNodeSurfaceEmitter node;
	//============================================================
	
	public override void SetNode( esNode _node )
	{
		base.SetNode( _node );
		node = _node as esNodeSurfaceEmitter;
	}
	

	public override bool UpdateRuntime(Runtime runtime)
	{
		if( runtime.work == null ){
			Debug.LogError( "ESSCircleEmitter:ワークがありません。" );
			return false;
		}
		
		RuntimeWork work = runtime.work;
		
		// time starts at minus start_time, so the emitter stays idle until it passes zero.
		work.time += unit_frame;
		
		/// まだ動かさない
		if( work.time <= 0 )
		{
			return false;
		}
		
		/// 時間切れ
		if( node.life >= 0 && work.time >= node.life )
		{
			// Returning true asks for release once life is reached; a negative life never ends.
			return true;
		}
		
		/// 位置更新
		Vector3 dt = work.velocity * unit_time;
		work.position += dt;
		
		/// エミッタのパラメータをワークに設定
		float hsize = ecb.size_rate;
		// With any positive variation, the extents keep growing from their current values each
		// frame; otherwise they are reset from the node on every update.
		if( node.width_variation > 0 || node.height_variation > 0 )
		{
			work.width += node.width_variation * unit_time;
			work.height += node.height_variation * unit_time;
		}else{
			work.width  = node.width * hsize;
			work.height = node.height * hsize;
		}
		work.offset = node.particle_offset * hsize;
		work.offset_chaos = node.offset_chaos * hsize;
		
		// 子ランタイム
		Runtime child_rt = runtime.children.First;
		while( child_rt != null )
		{
			Runtime rt = child_rt.Value;
			child_rt = child_rt.Next;
			
			/// パーティクル生成
			rt.amount += node.frequency * unit_frame;
			// Fractional spawn accumulator: a frequency of 0.5 with unit_frame 1 yields one
			// particle every second update. count rises even when the cap refuses a particle.
			while( rt.amount >= 1.0f )
			{
				rt.amount -= 1;
				rt.count++;
				// Nothing is created when particle_max is negative.
				if( node.particle_max>=0 && rt.works.Count+rt.active_works.Count<node.particle_max)
				{
					/// 生成できるようならパーティクル生成
					Vector3 v = Vector3.up;

					// パーティクル生成位置のランダム
					float x = work.width * MyRandom.value - work.width*0.5f;
					float z = work.height * MyRandom.value - work.height*0.5f;
					
					if( node.edge_only != 0 )
					{
						/// 外周のみ
						bool flagx = MyRandom.value > 0.5f;
						bool flagy = MyRandom.value > 0.5f;
						if( flagx )
						{
							// Edge mode pins either x to the left or right edge or z to the front
							// or back edge, picked at random.
							x = (work.width/2)*(flagy ? -1: 1);
						}else{
							z = (work.height/2)*(flagy ? -1: 1);
						}
					}
					
					Vector3 pos = new Vector3( x, 0, z );
					pos = work.rotate * pos;
					v = work.rotate * v;
					Vector3 tmp = v*(work.offset + work.offset_chaos*MyRandom.value);
					pos += tmp;
					
					tmp = v*(node.particle_speed+node.speed_chaos*MyRandom.value) * ecb.size_rate;
					CreateParam cp;
					cp = new CreateParam();
					// Parent position and velocity go in separately so the particle's InitParticle
					// can add them.
					cp.parent_position	= work.position;
					cp.parent_velocity	= work.velocity;
					cp.position			= pos;
					cp.velocity			= tmp;
					cp.runtime = rt;
					rt.essNode.Create(ref cp);
				}
			}
		}
		
		return false;	/// ずっとあるのでfalse固定
	}
	
	/// エミッタを初期化する
	//============================================================
	public override void InitEmitter( ref CreateParam param )
	{
		RuntimeWork work = param.work;
		work.time = -node.start_time;

		work.position		= param.position + param.parent_position;
		work.position		+= node.translate * ecb.size_rate;
		work.velocity		= param.parent_velocity * node.inheritance_rate/100.0f;
		work.velocity		+= param.velocity;

		work.rotate	= node.rot_quat;

		float hsize = ecb.size_rate;
		work.width = node.width*hsize;
		work.height = node.height*hsize;
		work.offset = node.particle_offset*hsize;
		work.offset_chaos = node.offset_chaos*hsize;
	}
	//============================================================
}
