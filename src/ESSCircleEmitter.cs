/*
 * Runs a circle-shaped emitter. InitEmitter fills the emitter's RuntimeWork from the node and the
 * spawn parameters. UpdateRuntime then advances that work each frame and spawns particles for its
 * child runtimes on a ring or disc. Both methods read node, so SetNode must run first. Each spawn
 * builds a CreateParam holding a local position and velocity plus the emitter's own position and
 * velocity, and passes it to the child node's Create.
 */
using UnityEngine;
using System.Collections.Generic;

public class ESSCircleEmitter : ESSEmitter
{
	[SerializeField]
	protected esNodeCircleEmitter node;


	public ESSCircleEmitter(){}


	public override void SetNode( esNode _node )
	{
		base.SetNode( _node );
		// node stays null if _node is not an esNodeCircleEmitter, and UpdateRuntime and
		// InitEmitter read it without a check.
		node = _node as esNodeCircleEmitter;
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
		// InitEmitter stores time as minus start_time, so the emitter does nothing until that
		// delay has passed.
		if( my.time <= 0.0f )
		{
			return false;
		}

		// 時間に入っていたら停止
		if( node.life >= 0.0f && my.time >= node.life )
		{
			// A negative life never ends the emitter; true here reports that it has finished.
			return true;
		}
		
		Vector3 add_position = my.velocity*unit_time;
		my.position += add_position;
		float scale = ecb.size_rate;
		
		my.spread	+= node.spread_variation*unit_time;
		
		// A positive radius_variation grows the radius from its start value each frame; a zero or
		// negative one resets it to the scaled node radius.
		if( node.radius_variation > 0.0f )
		{
				my.radius	+= node.radius_variation*unit_time;
		}
		else
		{
			my.radius	= node.radius*scale;
		}

		// offset and offset_chaos are read from the node again each frame, so a change to
		// size_rate applies while the emitter runs.
		my.offset	= node.particle_offset*scale;
		my.offset_chaos	= node.offset_chaos*scale;

		// なんか色々
		Runtime child_runtime = runtime.children.First;
		while( child_runtime != null )
		{
			Runtime next_child_runtime = child_runtime.Value;
			child_runtime = child_runtime.Next;

			next_child_runtime.amount += node.frequency*unit_frame;	// 粒子を作る量を聞いて
			// amount holds a fractional spawn count, and each whole unit spawns one particle. If
			// frequency*unit_frame is 0.4, the sums 0.4, 0.8, 1.2 give one spawn on the third
			// frame and leave 0.2.
			while( next_child_runtime.amount >= 1.0f )
			{
				next_child_runtime.amount--;
				next_child_runtime.count++;

				// count advances even when the cap skips a spawn. A particle_max of 0 or less
				// spawns nothing; otherwise works plus active_works may not exceed particle_max.
				if( node.particle_max <= 0 ||
					next_child_runtime.works.Count + next_child_runtime.active_works.Count >= node.particle_max )
				{
					continue;
				}

				// 位置、回転、大きさ値のチェックと作成
				float x, y;
				float r;
				float rate;
				Vector3 position;
				Vector3 velocity;
				Vector3 up_vector = Vector3.up;

				// 端から作成する場合
				r = my.radius;
				rate = MyRandom.Range( 0.0f, 360.0f );
				// rate is an angle in degrees. When edge_only is 0, a random radius fills the
				// disc. When edge_only and equally are set, the angle comes from count;
				// particle_max 4 gives 90, 180, 270 and 360.
				if( node.edge_only == 0 )
				{
					r *= MyRandom.value;
				}else
				// 均等配置の場合
				if( node.equally != 0 )
				{
					rate = 360.0f*next_child_runtime.count/node.particle_max;
				}

				position = Vector3.zero;
				velocity = Vector3.zero;
				
				x = Mathf.Sin(Mathf.Deg2Rad*rate);
				y = Mathf.Cos(Mathf.Deg2Rad*rate);
				// The point lies on the local XZ plane: angle 0 gives (0,0,r) and angle 90 gives
				// (r,0,0).
				position = new Vector3( x*r, 0.0f, y*r );
				
				// 構成軸
				Vector3 up_vector2 = Vector3.Cross( up_vector, position ).normalized;
				
				// 開き具合
				Quaternion rot = Quaternion.AngleAxis( my.spread, up_vector2 );
				// The up direction is tilted by spread about the tangent axis, so spread 0 keeps
				// it straight up.
				up_vector = rot*up_vector;

				// 振る
				position = my.rotate*position;
				// Position and direction are turned together, so the whole pattern follows
				// rot_quat.
				up_vector = my.rotate*up_vector;
				
				// 現在のエミッターの速度を反映して速度を決定
				velocity = up_vector*(my.offset+my.offset_chaos*MyRandom.value);
				
				position += velocity;
				
				// The particle's own speed is particle_speed plus up to speed_chaos, scaled by
				// size_rate. The emitter velocity is passed separately as parent_velocity.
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
		// Only the life check above returns true.
		return false;
	}



	//-----------------------------------
	// エミッターの初期化処理
	//-----------------------------------
	public override void InitEmitter( ref CreateParam param )
	{
		RuntimeWork my = param.work;
		
		my.time			= -node.start_time;
		// Velocity keeps inheritance_rate percent of the parent velocity (50 keeps half) and then
		// adds the spawn velocity.
		my.position		= param.position + param.parent_position;
		my.position		+= node.translate*ecb.size_rate;
		my.velocity		= param.parent_velocity*node.inheritance_rate/100.0f;
		my.velocity		+= param.velocity;
		my.rotate		= node.rot_quat;

		float scale = ecb.size_rate;

		// その他のパラメータをランタイムパラメータにセット
		my.spread			= node.spread;
		my.radius 			= node.radius*scale;
		my.offset			= node.particle_offset*scale;
		my.offset_chaos		= node.offset_chaos*scale;
	}
}
