/*
 * Runs a directional emitter. It uses the same timing, life and spawn-count rules as the circle
 * emitter, but aims each particle in a random direction inside a cone around the emitter's up
 * axis. InitEmitter fills the RuntimeWork, and UpdateRuntime advances position and spread and
 * spawns through each child runtime's Create. Both read node, which SetNode sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class ESSDirectionalEmittter : ESSEmitter
{
	[SerializeField]
	protected esNodeDirectionalEmitter node;


	public ESSDirectionalEmittter(){}


	public override void SetNode( esNode _node )
	{
		base.SetNode( _node );
		node = _node as esNodeDirectionalEmitter;
	}


	//-----------------------------------
	// ループとか含んだ終了判定処理
	//-----------------------------------
	public override bool UpdateRuntime( Runtime runtime )
	{
		// エミッターの生成位置初期化
		if( runtime.work == null )
		{
			Debug.LogError( "ESSCircleEmitter:ワークがありません。" );
			return false;
		}

		RuntimeWork my = runtime.work;
		
		// 時間を進める		
		my.time += unit_frame;
		if( my.time <= 0.0f )
		{
			return false;
		}

		// 時間に入っていたら停止
		if( node.life >= 0.0f && my.time >= node.life )
		{
			return true;
		}
		
		Vector3 add_position = my.velocity*unit_time;
		my.position += add_position;
		
		my.spread += node.spread_variation*unit_time;
		
		// なんか色々
		Runtime child_runtime = runtime.children.First;
		while( child_runtime != null )
		{
			Runtime next_child_runtime = child_runtime.Value;
			child_runtime = child_runtime.Next;

			// Each whole unit of amount spawns one particle, and the remainder carries over to the
			// next frame.
			next_child_runtime.amount += node.frequency*unit_frame;
			while( next_child_runtime.amount >= 1.0f )
			{
				next_child_runtime.amount--;
				next_child_runtime.count++;

				// カウント
					if( node.particle_max < 0 || next_child_runtime.works.Count +
					   next_child_runtime.active_works.Count >= node.particle_max )
					{
					    // A spawn is skipped when particle_max is negative or works plus
					    // active_works has reached it; a particle_max of 0 also skips every spawn.
					    continue;
				    }

				// 位置、回転、大きさ値のチェックと作成
				var cosThreeta = Mathf.Cos( Mathf.Deg2Rad*my.spread );
				// Drawing z evenly between cos(spread) and 1 spreads directions evenly over a
				// spherical cap, and r is the ring radius for that z. Spread 90 gives a
				// hemisphere; spread 0 gives straight up.
				var z = MyRandom.Range( cosThreeta, 1.0f );
				var r = Mathf.Sqrt( 1.0f - z*z );
				var phi = MyRandom.Range( 0.0f, ( 2.0f*Mathf.PI ) );
				var x = Mathf.Sin( phi );
				var y = Mathf.Cos( phi );
				
				// z goes into Y, so the cone opens around the up axis before my.rotate turns it.
				Vector3 up_vector = new Vector3( r*y, z, r*x ).normalized;
				
				// 振る
				up_vector = my.rotate*up_vector;
				
				// 現在のエミッターの速度を反映して速度を決定
				Vector3 velocity;
				Vector3 position;
				velocity = up_vector*(my.offset+my.offset_chaos*MyRandom.value);
				// The start position is offset along the direction by offset plus a random share
				// of offset_chaos, relative to parent_position.
				position = velocity;
				velocity = up_vector*(node.particle_speed+node.speed_chaos*MyRandom.value)*ecb.size_rate;
				
				CreateParam param;
				param = new CreateParam();
				param.position				= position;
				param.velocity				= velocity;
				param.parent_position		= my.position;
				param.parent_velocity		= my.velocity;
				param.runtime				= next_child_runtime;
				
				next_child_runtime.essNode.Create( ref param );
			}
		}

		return false;
	}



	//-----------------------------------
	// エミッターの初期化処理
	//-----------------------------------
	public override void InitEmitter( ref CreateParam param )
	{
		RuntimeWork my = param.work;
		
		// Velocity takes inheritance_rate percent of the parent velocity and then adds the spawn
		// velocity.
		my.time			= -node.start_time;
		my.position		= param.position + param.parent_position;
		my.position		+= node.translate*ecb.size_rate;
		my.velocity		= param.parent_velocity*node.inheritance_rate/100.0f;
		my.velocity		+= param.velocity;
		my.rotate		= node.rot_quat;

		// その他のパラメータをランタイムパラメータにセット
		my.spread			= node.spread;
		float scale = ecb.size_rate;
		my.offset			= node.particle_offset*scale;
		my.offset_chaos		= node.offset_chaos*scale;
	}
}
