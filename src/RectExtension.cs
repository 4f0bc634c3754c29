/*
 * Draws a Rect's outline with Gizmos on the z = 0 plane.
 */
using UnityEngine;

/// <summary>
/// RECT系拡張メソッド群
/// </summary>
public static class RectExtension
{
	/// <summary>
	/// RectオブジェクトをもとにGIZMO描画を行います。
	/// </summary>
	/// <param name="rect">Rect.</param>
	/// <param name="center">If set to <c>true</c> center.</param>
	public static void DrawGizmoRect(this Rect rect, bool center = false)
	{
		float left, right, bottom, top;

		// With center set, position is the middle: position (10, 20) and size (4, 6) give left 8,
		// right 12, bottom 17 and top 23. Otherwise position is the bottom-left corner.
		if(center)
		{
			var offset = rect.size * 0.5f;

			left = rect.position.x - offset.x;
			right = rect.position.x + offset.x;
			bottom = rect.position.y - offset.y;
			top = rect.position.y + offset.y;
		}
		else
		{
			left = rect.position.x;
			right = rect.position.x + rect.size.x;
			bottom = rect.position.y;
			top = rect.position.y + rect.size.y;
		}

		Gizmos.DrawLine(new Vector3(left, top), new Vector3(right, top));
		Gizmos.DrawLine(new Vector3(right, top), new Vector3(right, bottom));
		Gizmos.DrawLine(new Vector3(right, bottom), new Vector3(left, bottom));
		Gizmos.DrawLine(new Vector3(left, bottom), new Vector3(left, top));
	}
}
