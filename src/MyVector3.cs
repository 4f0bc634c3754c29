/*
 * Plain x, y, z float struct copied to and from Unity's Vector3.
 */
using UnityEngine;

public struct MyVector3
{
	public float x;
	public float y;
	public float z;

	public MyVector3( Vector3 org )
	{
		x = org.x;
		y = org.y;
		z = org.z;
	}

	public Vector3 ToVector3()
	{
		return new Vector3( x, y, z );
	}
}
