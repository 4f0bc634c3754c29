/*
 * Base for emitters: reads transform, life, timing and emission settings (offset, speed, their
 * chaos amounts and modes, maximum count and frequency) under the emitter-base class after the
 * node header chunks. PostProcess then shifts offset and speed down by their chaos amounts
 * according to each mode, and pushes speeds very close to zero out to ±0.0001.
 */
using UnityEngine;
using System;

public class esNodeEmitter : esNode
{
	public float particle_offset;
	public float offset_chaos;
	/// <summary>
	/// The two chaos modes are private and are read only by PostProcess.
	/// </summary>
	private int   offset_chaos_mode;
	public float particle_speed;
	public float speed_chaos;
	private int   speed_chaos_mode;
	public float particle_max;
	public float frequency;
	
	public esNodeEmitter() : base()
	{
	}
	
	public override bool IsEmitter() {
		return true;
	}

	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if (base.ProcessSubChunk(ptr))
			return true;

		NODE_ID node_id = NODE_ID.EMITTER_BASE;

		// Node Header
		if (CheckAndProcVec3(node_id, CHUNK_ID.IDN_COLOR, ref translate, ptr))
			return true;
		// This rotate and the translate above come from node-header chunk ids, told apart by the
		// emitter-base class bits.
		if (CheckAndProcVec3(node_id, CHUNK_ID.IDN_HIDE, ref rotate, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDN_IGNORE, ref life, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_START_TIME, ref start_time, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_INHERITANCE_RATE, ref inheritance_rate, ptr))
			return true;

		// Emitter Node
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_OFFSET, ref particle_offset, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_OFFSET_CHAOS, ref offset_chaos, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDE_OFFSET_CHAOS_MODE, ref offset_chaos_mode, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_SPEED, ref particle_speed, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_SPEED_CHAOS, ref speed_chaos, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDE_SPEED_CHAOS_MODE, ref speed_chaos_mode, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_MAX_COUNT, ref particle_max, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_FREQUENCY, ref frequency, ptr))
			return true;

		return false;
	}

	public override void PostProcess() {
		base.PostProcess();
		
		if (offset_chaos_mode == 0) { // 0:None, 1:-Half, 2:+-Full
		} else if (offset_chaos_mode == 1) { // 0:None, 1:-Half, 2:+-Full
			particle_offset = particle_offset - offset_chaos;
		} else if (offset_chaos_mode == 2) { // 0:None, 1:-Half, 2:+-Full
			// Full mode lowers the base and doubles the chaos, e.g. offset 10 with chaos 2 becomes
			// offset 8 with chaos 4.
			particle_offset = particle_offset - offset_chaos;
			offset_chaos = offset_chaos*2f;
		}

		if (speed_chaos_mode == 0) { // 0:None, 1:-Half, 2:+-Full
		} else if (speed_chaos_mode == 1) { // 0:None, 1:-Half, 2:+-Full
			particle_speed = particle_speed - speed_chaos;
		} else if (speed_chaos_mode == 2) { // 0:None, 1:-Half, 2:+-Full
			particle_speed = particle_speed - speed_chaos;
			speed_chaos = speed_chaos*2f;
		}

		// Exact zero is left alone; e.g. 0.00003 becomes 0.0001 and -0.00005 becomes -0.0001.
		if (particle_speed > 0f && particle_speed < 0.0001f) {
			particle_speed = 0.0001f;
		}
		if (particle_speed < 0f && particle_speed > -0.0001f) {
			particle_speed = -0.0001f;
		}
	}
}
