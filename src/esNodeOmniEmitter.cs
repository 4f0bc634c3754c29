/*
 * Omnidirectional emitter with no chunks of its own beyond the emitter base.
 */
using UnityEngine;
using System;

public class esNodeOmniEmitter : esNodeEmitter
{
	public esNodeOmniEmitter() : base()
	{
	}

	public override bool ProcessSubChunk(IntPtr ptr)
	{
		if (base.ProcessSubChunk(ptr))
			return true;

		return false;
	}
}
