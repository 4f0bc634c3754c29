// Stand-in for the Unity engine: the namespace UnityEngine.Serialization, which src/ imports; nothing in it is used.
using System;

namespace UnityEngine.Serialization
{
	public class FormerlySerializedAsAttribute : Attribute
	{
	}
}
