/*
 * Marks field nodes so that emitters skip them when building child runtimes.
 */
using UnityEngine;

public class ESSField : ESSNode
{
	public ESSField(){}

	public override bool IsField()
	{
		return true;
	}
}
