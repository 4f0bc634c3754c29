// Stand-in for the SpriteStudio player: the curve of a key (SsCurveParams) and the interpolation
// between two keys (SsInterpolation) that src/SsPoint.cs calls.
using System;

[Serializable]
public class SsCurveParams
{
	public SsInterpolationType Type = SsInterpolationType.Linear;
	// Bezier / Hermite handles: times are frame offsets, values are value offsets.
	public float StartT;
	public float StartV;
	public float EndT;
	public float EndV;
}

public static class SsInterpolation
{
	// The value at frame time between the keys at startTime (start) and endTime (end).
	public static float Interpolate(SsCurveParams curve, float time, float start, float end, int startTime, int endTime)
	{
		if (endTime <= startTime) {
			return start;
		}
		float t = (time - startTime) / (endTime - startTime);
		if (t <= 0f) return start;
		if (t >= 1f) return end;
		SsInterpolationType type = curve != null ? curve.Type : SsInterpolationType.Linear;
		switch (type) {
		case SsInterpolationType.None:
			return start;
		case SsInterpolationType.Hermite: {
			float t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * start + (-2f * t3 + 3f * t2) * end
				+ (t3 - 2f * t2 + t) * curve.StartV + (t3 - t2) * curve.EndV;
		}
		case SsInterpolationType.Bezier:
			return Bezier(curve, time, start, end, startTime, endTime);
		default:
			return start + (end - start) * t;
		}
	}

	public static int Interpolate(SsCurveParams curve, float time, int start, int end, int startTime, int endTime)
	{
		return (int)Interpolate(curve, time, (float)start, (float)end, startTime, endTime);
	}

	// A cubic Bézier in (frame, value) through the two keys and their handles; the curve's
	// parameter is found for the frame by bisection, then its value is read.
	static float Bezier(SsCurveParams c, float time, float start, float end, int startTime, int endTime)
	{
		float x0 = startTime, x1 = startTime + c.StartT, x2 = endTime + c.EndT, x3 = endTime;
		float y0 = start, y1 = start + c.StartV, y2 = end + c.EndV, y3 = end;
		float lo = 0f, hi = 1f, u = 0.5f;
		for (int i = 0; i < 24; i++) {
			u = (lo + hi) * 0.5f;
			if (Cubic(x0, x1, x2, x3, u) < time) lo = u; else hi = u;
		}
		return Cubic(y0, y1, y2, y3, u);
	}

	static float Cubic(float a, float b, float c, float d, float u)
	{
		float v = 1f - u;
		return v * v * v * a + 3f * v * v * u * b + 3f * v * u * u * c + u * u * u * d;
	}
}
