/*
 * Holds a model particle's mesh reference, model name and symbol, level of detail, texture and
 * lighting switches, rotation, scale and color animation, plus UV scroll and render-state
 * settings. ProcessSubChunk lets the node and particle parsers try each chunk first, then matches
 * model-particle chunk ids, writing scroll values straight into the shared texture object.
 * PostProcess settles scale and color ranges so that a disabled or constant animation leaves end
 * equal to start, and rescales colors from 0–255 to 0–1.
 */
using UnityEngine;
using System;

public class esModelParticle : esParticle
{
	public string model_name;
	public string model_symbol;
	public int model_lod;
	public int enable_texture;	
	public int enable_lighting;

	public int rotate_animation;
	public Vector3 rotate_axis;
	public float rotate_speed;
	public int rotate_random;
	public int rotate_random_axis;

	public int scale_animation;
	public Vector3 scale_start;
	public Vector3 scale_end;

	public int color_animation;
	public Vector4 color_start;
	public Vector4 color_end;

	public Mesh mesh;
	
	public esModelParticle() : base()
	{
	}

	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if (base.ProcessSubChunk(ptr))
			return true;

		NODE_ID node_id = NODE_ID.MODEL_PARTICLE;

		// A text chunk must carry a zero type word; otherwise the name is left unchanged and the
		// later checks are tried.
		if (CheckAndProcText(node_id, CHUNK_ID.IDP_MODEL_NAME, ref model_name, ptr))
			return true;
		if (CheckAndProcText(node_id, CHUNK_ID.IDP_MODEL_SYMBOL, ref model_symbol, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_LOD, ref model_lod, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_ENABLE_TEXTURE, ref enable_texture, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_ENABLE_LIGHTING, ref enable_lighting, ptr))
			return true;

		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_ENABLE_ROTATE, ref rotate_animation, ptr))
			return true;
		if (CheckAndProcVec3(node_id, CHUNK_ID.IDP_MODEL_ROTATE_AXIS, ref rotate_axis, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDP_MODEL_ROTATE_ANGLE_AXIS, ref rotate_speed, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_RANDOM_ROTATE, ref rotate_random, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_RANDOM_AXIS, ref rotate_random_axis, ptr))
			return true;

		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_ENABLE_SCALE, ref scale_animation, ptr))
			return true;
		if (CheckAndProcVec3(node_id, CHUNK_ID.IDP_MODEL_SCALE_START, ref scale_start, ptr))
			return true;
		if (CheckAndProcVec3(node_id, CHUNK_ID.IDP_MODEL_SCALE_END, ref scale_end, ptr))
			return true;

		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_ENABLE_COLOR, ref color_animation, ptr))
			return true;
		if (CheckAndProcVec4(node_id, CHUNK_ID.IDP_MODEL_COLOR_START, ref color_start, ptr))
			return true;
		if (CheckAndProcVec4(node_id, CHUNK_ID.IDP_MODEL_COLOR_END, ref color_end, ptr))
			return true;

		// UV scroll values land in the texture object owned by esParticle rather than in fields of
		// this class.
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_ENABLE_UV_SCROLL, ref this.texture.enable_scroll, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDP_MODEL_SCROLL_U, ref this.texture.scroll_u, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDP_MODEL_SCROLL_V, ref this.texture.scroll_v, ptr))
			return true;

		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_ENABLE_ALPHA_BLEND, ref alpha_blend_enable, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_ENABLE_ALPHA_TEST, ref alpha_test, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_ALPHA_BLEND, ref alpha_blend_mode, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_ENABLE_Z_TEST, ref z_test, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_MODEL_ENABLE_Z_WRITE, ref z_write, ptr))
			return true;

		return false;
	}

	public override void PostProcess()
	{
		base.PostProcess();

		// Identical scale vectors, compared with Unity's approximate ==, disable scale animation
		// regardless of the file's flag.
		if (this.scale_start == this.scale_end)
			scale_animation = 0;

		if (scale_animation == 0)
		{
			this.scale_end = this.scale_start;
		}
		
		// Color is settled in the opposite order to scale, but the outcome matches: a disabled
		// flag copies start to end, and equal colors clear the flag.
		if (this.color_animation == 0)
			this.color_end = this.color_start;

		if (this.color_start == this.color_end)
			this.color_animation = 0;

		// Division comes after the comparisons, so e.g. a color of (255, 255, 255, 128) ends as
		// (1, 1, 1, about 0.502).
		this.color_end /= 255f;
		this.color_start /= 255f;
	}
}
