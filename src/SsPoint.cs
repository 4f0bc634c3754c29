/*
 * Integer 2D point used as an interpolatable key value: GetInterpolated builds a fresh point and
 * fills it through Interpolate, which sets each axis from SsInterpolation and returns itself.
 * CreateArray returns arrays with every slot holding a new point rather than null.
 */
using System;


[System.Serializable]
public class SsPoint : SsInterpolatable
{
	public int X = 0;
	public int Y = 0;

	public SsPoint()
	{
	}

	public SsPoint(SsPoint r)
	{
		X = r.X;
		Y = r.Y;
	}

	public override string ToString()
	{
		return "X: " + X + ", Y: " + Y;
	}

	static public SsPoint[] CreateArray(int num)
	{
		SsPoint[] val = new SsPoint[num];
		for (int i = 0; i < val.Length; i++)
		{
			val[i] = new SsPoint();
		}
		return val;
	}


	//SsInterpolatable
	public SsPoint Clone()
	{
		return new SsPoint(this);
	}

	public SsInterpolatable GetInterpolated(SsCurveParams curve, float time, SsInterpolatable start, SsInterpolatable end, int startTime, int endTime)
	{
		SsPoint result = new SsPoint();
		return result.Interpolate(curve, time, start, end, startTime, endTime);
	}

	public SsInterpolatable Interpolate(SsCurveParams curve, float time, SsInterpolatable start_, SsInterpolatable end_, int startTime, int endTime)
	{
		// These casts throw InvalidCastException if either key is not an SsPoint.
		SsPoint start = (SsPoint)start_;
		SsPoint end = (SsPoint)end_;
		X = SsInterpolation.Interpolate(curve, time, start.X, end.X, startTime, endTime);
		Y = SsInterpolation.Interpolate(curve, time, start.Y, end.Y, startTime, endTime);
		return this;
	}

	public void Scale(float s)
	{
		// The int cast truncates toward zero, e.g. X=5 scaled by 0.5 gives 2, and -5 gives -2.
		X = (int)(X * s);
		Y = (int)(Y * s);
	}

} // class SsPoint
