/*
 * Holds a line particle's length, width and color ranges, each with a start value, an end value
 * and an animation flag, plus blend, depth-test and texture settings read under the line-particle
 * class. ProcessSubChunk tries the inherited node and particle chunks first, then this class's
 * chunks in order, and offers anything left to the texture. PostProcess then turns each animation
 * off when start and end match, copies start into end for every non-animated range, and scales
 * colors from 0–255 to 0–1.
 */
using UnityEngine;
using System;

public class esLineParticle : esParticle
{
	public int length_animation;
	public float length_start;
	public float length_end;

	public int width_animation;
	public float inside_width_start;
	public float inside_width_end;
	public float outside_width_start;
	public float outside_width_end;

	public int color_animation;
	public Vector4 inside_color_start;
	public Vector4 inside_color_end;
	public Vector4 outside_color_start;
	public Vector4 outside_color_end;

	public esLineParticle() : base()
	{
	}

	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if (base.ProcessSubChunk(ptr))
			return true;

		NODE_ID node_id = NODE_ID.LINE_PARTICLE;

		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDE_SURFACE_HEIGHT, ref this.length_animation, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_SURFACE_DIRECTION, ref this.length_start, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_SURFACE_WIDTH, ref this.length_end, ptr))
			return true;

		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDE_SURFACE_CREATE_EDGE_ONLY, ref this.width_animation, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_SURFACE_WIDTH_VARIATION, ref this.inside_width_start, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDE_SURFACE_HEIGHT_VARIATION, ref this.inside_width_end, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDP_LINE_OUTSIDE_WIDTH_START, ref this.outside_width_start, ptr))
			return true;
		if (CheckAndProcNum<float>(node_id, CHUNK_ID.IDP_LINE_OUTSIDE_WIDTH_END, ref this.outside_width_end, ptr))
			return true;

		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_LINE_ENABLE_COLOR, ref color_animation, ptr))
			return true;
		if (CheckAndProcVec4(node_id, CHUNK_ID.IDP_LINE_COLOR_INSIDE_START, ref this.inside_color_start, ptr))
			return true;
		if (CheckAndProcVec4(node_id, CHUNK_ID.IDP_LINE_COLOR_INSIDE_END, ref this.inside_color_end, ptr))
			return true;
		if (CheckAndProcVec4(node_id, CHUNK_ID.IDP_LINE_COLOR_OUTSIDE_START, ref this.outside_color_start, ptr))
			return true;
		if (CheckAndProcVec4(node_id, CHUNK_ID.IDP_LINE_COLOR_OUTSIDE_END, ref this.outside_color_end, ptr))
			return true;

		// The render-state flags declared on esParticle are filled here from line-particle chunk
		// ids.
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_LINE_ENABLE_ALPHA_BLEND, ref this.alpha_blend_enable, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_LINE_ENABLE_ALPHA_TEST, ref this.alpha_test, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_LINE_ALPHA_BLEND, ref this.alpha_blend_mode, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_LINE_ENABLE_Z_TEST, ref this.z_test, ptr))
			return true;
		if (CheckAndProcNum<int>(node_id, CHUNK_ID.IDP_LINE_ENABLE_Z_WRITE, ref this.z_write, ptr))
			return true;

		// Chunks no check above claimed are offered to the texture with this node's class, and its
		// answer becomes the result.
		if (this.texture.ProcessSubChunk(node_id, ptr))
			return true;

		return false;
	}

	public override void PostProcess()
	{
		base.PostProcess();

		// Equal widths switch width animation off even when the file enabled it, e.g. inside 2→2
		// and outside 5→5 gives width_animation 0.
		if (this.inside_width_end == this.inside_width_start && this.outside_width_end == this.outside_width_start)
			width_animation = 0;

		// With animation off, each end width is overwritten by its start, so start and end always
		// agree for a static line.
		if (width_animation == 0)
		{
			this.inside_width_end = this.inside_width_start;
			this.outside_width_end = this.outside_width_start;
		}

		if (this.inside_color_end == this.inside_color_start && this.outside_color_end == this.outside_color_start)
			color_animation = 0;

		if (color_animation == 0)
		{
			this.inside_color_end = this.inside_color_start;
			this.outside_color_end = this.outside_color_start;
		}

		if (this.length_start == this.length_end)
			length_animation = 0;

		if (length_animation == 0)
		{
			this.length_end = this.length_start;
		}

		// Scaling runs after the equality checks, which therefore compare raw 0–255 values; e.g.
		// (255, 128, 0, 255) becomes about (1, 0.502, 0, 1).
		this.inside_color_end /= 255f;
		this.inside_color_start /= 255f;
		this.outside_color_end /= 255f;
		this.outside_color_start /= 255f;
	}
}
