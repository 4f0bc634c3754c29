/*
 * Shared random helpers over one lazily created System.Random, seeded from the low 16 bits of the
 * current tick count.
 */
using UnityEngine;

public static class MyRandom {
	public static float Range( float min, float max )
	{
		System.Random rnd = GetRand();
		return (float)rnd.NextDouble() * ( max-min ) + min;
	}

	public static int Range( int min, int max )
	{
		System.Random rnd = GetRand();
		// max is exclusive, as with System.Random.Next: Range(0,4) returns 0 to 3.
		return  rnd.Next( min, max );
	}

	/// <summary>
	/// Ranges from 0 up to but excluding 1.
	/// </summary>
	static public float value { get{ return (float)GetRand().NextDouble(); } }	/// 0.0〜1.0

	static public Vector3 onUnitSphere
	{
		get
		{
			Vector3 ret = new Vector3( Range(-0.5f,0.5f), Range(-0.5f,0.5f), Range(-0.5f,0.5f) );;
			ret.Normalize();
			return ret;
		}
	}

	static public Quaternion rotationUniform
	{
		get
		{
			// Random angle about a random axis.
			Quaternion res = Quaternion.AngleAxis( Range(0.0f,360.0f), onUnitSphere );
			return res;
		}
	}

	private static System.Random GetRand()
	{
		if( rnd == null ){
			rnd = new System.Random( (int)System.DateTime.Now.Ticks &0xFFFF );
		}
		
		return rnd;
	}
	
	private static System.Random rnd = null;

}
