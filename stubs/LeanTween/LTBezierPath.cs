// Stand-in for the LeanTween plug-in: LTBezierPath, cubic Bézier curves given as groups of four
// points (start, control, control, end), read at a ratio along the whole path.
using UnityEngine;

public class LTBezierPath
{
	Vector3[] pts;

	public LTBezierPath(Vector3[] pts)
	{
		this.pts = (Vector3[])pts.Clone();
	}

	public Vector3 point(float ratio)
	{
		int curves = pts.Length / 4;
		float u = Mathf.Clamp01(ratio) * curves;
		int i = Mathf.Clamp((int)u, 0, curves - 1);
		u -= i;
		Vector3 p0 = pts[i * 4], p1 = pts[i * 4 + 1], p2 = pts[i * 4 + 2], p3 = pts[i * 4 + 3];
		float v = 1f - u;
		return (v * v * v) * p0 + (3f * v * v * u) * p1 + (3f * v * u * u) * p2 + (u * u * u) * p3;
	}
}
