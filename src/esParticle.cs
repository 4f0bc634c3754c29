/*
 * Base for particle nodes: holds blend, alpha-test and depth settings and a texture object, reads
 * transform, z bias, life and timing under the particle-base class, and in PostProcess appends the
 * texture's messages to errStr.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class esParticle : esNode
{
	public int alpha_test;
	public int alpha_blend_enable;
	public int alpha_blend_mode;
	public int z_test;
	public int z_write;
	
	public int runtime_order;
	public esTexture texture = new esTexture();

	public esParticle() : base()
	{
	}

	public override bool IsParticle()
	{
		return true;
	}

	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if (base.ProcessSubChunk(ptr))
			return true;

		NODE_ID node_id = NODE_ID.PARTICLE_BASE;

		// Particle Node
		if (CheckAndProcVec3(node_id, CHUNK_ID.IDN_COLOR, ref this.translate, ptr))
			return true;
		if (CheckAndProcVec3(node_id, CHUNK_ID.IDN_HIDE, ref this.rotate, ptr))
			return true;
		// z_bias uses the emitter speed chunk id, distinguished by the particle-base class bits.
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_SPEED, ref z_bias, ptr))
			return true;

		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDN_IGNORE, ref this.life, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_START_TIME, ref this.start_time, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_INHERITANCE_RATE, ref this.inheritance_rate, ptr))
			return true;

		return false;
	}

	public override void PreProcess()
	{
		base.PreProcess();
		// A fresh key list on each PreProcess drops keys from any earlier parse.
		this.texture.animtion_keys = new List<esTexture.key>();
	}

	public override void PostProcess()
	{
		base.PostProcess();
		this.errStr.AddRange(this.texture.PostProcess());
	}
}
