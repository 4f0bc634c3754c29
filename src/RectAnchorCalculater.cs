/*
 * Turns a RectTransform's current size and position into anchors relative to its nearest
 * RectTransform ancestor, so the rect stretches with that ancestor and stays where it is.
 * CalcAnchor does this for its own object, then, depending on target and relativeDepth, for
 * descendants or for ancestors; SetRectAnchor holds the math.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
class RectAnchorCalculater : MonoBehaviour {

	/// <summary>
	/// 計算対象.
	/// </summary>
	public enum CALC_TARGET {
		MINE,
		CHILD,
		PARENT,
	}

	/// <summary>
	/// 計算対象.
	/// </summary>
	public CALC_TARGET target;

	/// <summary>
	/// 計算対象までの間に、間に挟まっている階層がいくつあるか.
	/// </summary>
	public int relativeDepth = 1;

	/// <summary>
	/// Calc all.
	/// </summary>
	public void CalcAnchor()
	{
		RectTransform my_rect = GetComponent<RectTransform>();
		// The object itself is anchored first, even when relativeDepth is negative.
		SetRectAnchor(my_rect, FindParentRect(transform));

		if (relativeDepth < 0) {
			return;
		}

		if (target == CALC_TARGET.CHILD)
		{
			// SetRecursiveChildAnchor returns at depth 1, so relativeDepth 1 changes no children.
			SetRecursiveChildAnchor(my_rect, relativeDepth);

		}
		else if (target == CALC_TARGET.PARENT) {
			// max 0 means no limit, walking up until no ancestor rect is left. The first pass
			// re-anchors this object, so relativeDepth N anchors N - 1 ancestors.
			for (int cnt = 0, max = relativeDepth; cnt < max || max == 0; ++cnt)
			{
				RectTransform parent_rect = FindParentRect(my_rect);
				if (parent_rect != null)
				{
					SetRectAnchor(my_rect, parent_rect);
					my_rect = parent_rect;
				}
				else {
					// The topmost rect is anchored to the screen only if passes remain; e.g. N = 3
					// with one ancestor rect anchors it to the screen, while N = 2 leaves it.
					if (cnt + 1 < max || max == 0)
					{
						SetRectAnchor(my_rect, null);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Sets the recursive child anchor.
	/// </summary>
	/// <param name="p_rect">P rect.</param>
	static public void SetRecursiveChildAnchor(RectTransform p_rect, int depth)
	{
		// Depth counts down per level, so starting at 0 it never reaches 1 and every descendant is
		// visited. Children without a RectTransform are skipped along with their subtrees.
		if (depth == 1) {
			return;
		}

		int count = 0;
		int max = p_rect.childCount;
		foreach (Transform trans in p_rect.transform) {
			if (trans == null) {
				return;
			}
			RectTransform child_rect = trans.GetComponent<RectTransform>();
			if (child_rect == null) {
				continue;
			}

			count++;
			if (count > max) {
				return;
			}

			SetRectAnchor(child_rect, p_rect);
			SetRecursiveChildAnchor(child_rect, depth - 1);
		}
	}

	/// <summary>
	/// Sets the rect anchor.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="parent">Parent.</param>
	static public void SetRectAnchor(RectTransform target, RectTransform parent)
	{
		if (target == null) {
			return;
		}

		// 親の大きさを得る
		Rect parent_rect = new Rect(0, 0, Screen.width, Screen.height);
		Vector2 parent_pivot = new Vector2(0.5f, 0.5f);

		if (parent != null) {
			parent_rect = parent.rect;
			parent_pivot = parent.pivot;
		}

		// 対象の大きさを得る
		Rect target_rect = target.rect;
		Vector2 target_pivot = target.pivot;
		Vector2 size_ratio = Vector2.zero;

		// サイズ - [0:0.5][1:1]
		size_ratio.x = target_rect.width / parent_rect.width ;
		size_ratio.y = target_rect.height / parent_rect.height;

		// アンカー別の位置 - [0:0.5][0.5:1]
		Vector2 pos_ratio = new Vector2(-parent_rect.position.x, -parent_rect.position.y);
		pos_ratio += new Vector2(target.localPosition.x, target.localPosition.y);
		pos_ratio += new Vector2(
			target_rect.width * (0.5f - target_pivot.x),
			target_rect.height * (0.5f - target_pivot.y)
			);
		pos_ratio.x = pos_ratio.x / parent_rect.width;
		pos_ratio.y = pos_ratio.y / parent_rect.height;


		target.anchorMin = new Vector2(
			pos_ratio.x - (size_ratio.x * 0.5f),
			pos_ratio.y - (size_ratio.y * 0.5f)
			);
		target.anchorMax = new Vector2(
			pos_ratio.x + (size_ratio.x * 0.5f),
			pos_ratio.y + (size_ratio.y * 0.5f)
			);

		// Zero offsets make the rect exactly the anchor box.
		target.anchoredPosition = Vector2.zero;
		target.sizeDelta = Vector2.zero;
	}


	/// <summary>
	/// 親の RectTransform 探し
	/// </summary>
	/// <returns>The parent rect.</returns>
	/// <param name="trans">Trans.</param>
	static public RectTransform FindParentRect(Transform trans)
	{
		// Skips ancestors without a RectTransform; returns null when none exists.
		Transform parent = trans.parent;
		while (parent != null) {
			RectTransform parent_rect = parent.GetComponent<RectTransform>();
			if (parent_rect != null) {
				return parent_rect;
			}

			parent = parent.parent;
		}

		return null;
	}

}
