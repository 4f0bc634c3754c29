/*
 * Draws a RectTransform's outline with Gizmos on the z = 0 plane, optionally in a given color.
 */
using UnityEngine;

/// <summary>
/// RectTransform系拡張メソッド群.
/// </summary>
public static class RectTransformExtensions
{
	/// <summary>
	/// RECTTRANSFORMをもとにGIXMO描画を行います。
	/// </summary>
	/// <param name="rect_trans">Rect trans.</param>
	/// <param name="center">If set to <c>true</c> center.</param>
    public static void DrawGizmoRect(this RectTransform rect_trans, bool center = false, Color color = default(Color))
    {
		float left, right, bottom, top;
		// With center set, the pivot offset is removed: world position (100, 50), pivot (0.5, 0.5)
		// and sizeDelta (40, 20) give x 80 to 120 and y 40 to 60. Otherwise the world position is
		// taken as the bottom-left corner.
		if(center)
		{
			var pivot = (Vector2)rect_trans.position;
			pivot.x -= rect_trans.pivot.x * rect_trans.sizeDelta.x;
			pivot.y -= rect_trans.pivot.y * rect_trans.sizeDelta.y;

			left = pivot.x;
			right = pivot.x + rect_trans.sizeDelta.x;
			bottom = pivot.y;
			top = pivot.y + rect_trans.sizeDelta.y;
		}
		else
		{
			left = rect_trans.position.x;
			right = rect_trans.position.x + rect_trans.sizeDelta.x;
			bottom = rect_trans.position.y;
			top = rect_trans.position.y + rect_trans.sizeDelta.y;
		}

		var prev_color = Color.clear;
		// default(Color) is transparent black and means no color was given. Any other color
		// applies only to these four lines, and the previous Gizmos color is put back afterwards.
		if(color != default(Color))
		{
			prev_color = Gizmos.color;
			Gizmos.color = color;
		}

		Gizmos.DrawLine(new Vector3(left, top), new Vector3(right, top));
		Gizmos.DrawLine(new Vector3(right, top), new Vector3(right, bottom));
		Gizmos.DrawLine(new Vector3(right, bottom), new Vector3(left, bottom));
		Gizmos.DrawLine(new Vector3(left, bottom), new Vector3(left, top));

		if(color != default(Color))
			Gizmos.color = prev_color;
    }
}
