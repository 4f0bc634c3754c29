// Stand-in for the SpriteStudio player: the curve of a key (SsCurveParams) and the interpolation
// between two keys (SsInterpolation) that src/SsPoint.cs calls; the curve is not followed, the
// value runs straight from key to key.
using System;

[Serializable]
public class SsCurveParams
{
}

public static class SsInterpolation
{
	// The value at frame time between the keys at startTime (start) and endTime (end).
	public static int Interpolate(SsCurveParams curve, float time, int start, int end, int startTime, int endTime)
	{
		if (endTime <= startTime || time <= startTime) return start;
		if (time >= endTime) return end;
		return (int)(start + (end - start) * ((time - startTime) / (endTime - startTime)));
	}
}
