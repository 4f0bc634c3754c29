/*
 * Empty Unity PropertyAttribute that tags a field and carries no settings of its own.
 */
using UnityEngine;

public class EnumFlagsAttribute : PropertyAttribute
{
	public EnumFlagsAttribute() { }
}
