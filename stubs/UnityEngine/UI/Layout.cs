// Stand-in for the Unity engine: ContentSizeFitter and HorizontalLayoutGroup, which size and place rects from their content; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// What a component reports to a ContentSizeFitter: its preferred size.
	interface ILayoutElement
	{
		float preferredWidth { get; }

		float preferredHeight { get; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		[SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
		[SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

		public FitMode horizontalFit
		{
			get { return m_HorizontalFit; }
		}

		public FitMode verticalFit
		{
			get { return m_VerticalFit; }
			set { m_VerticalFit = value; }
		}

		// The largest preferred size among the layout elements on the rect, or its current size when it has none.
		static float Preferred(RectTransform rect, int axis)
		{
			bool found = false;
			float size = 0f;
			foreach (Component c in rect.GetComponents<Component>())
			{
				if (!(c is ILayoutElement e) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
				found = true;
				size = Mathf.Max(size, axis == 0 ? e.preferredWidth : e.preferredHeight);
			}
			return found ? size : rect.rect.size[axis];
		}

		void Fit(int axis)
		{
			FitMode mode = axis == 0 ? m_HorizontalFit : m_VerticalFit;
			RectTransform rect = transform as RectTransform;
			if (mode == FitMode.Unconstrained || (object)rect == null) return;
			float size = mode == FitMode.MinSize ? 0f : Preferred(rect, axis);
			rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
		}

		public virtual void SetLayoutHorizontal()
		{
			Fit(0);
		}

		public virtual void SetLayoutVertical()
		{
			Fit(1);
		}

		// The layout step before the (absent) render: the rect follows its content every frame.
		void LateUpdate()
		{
			SetLayoutHorizontal();
			SetLayoutVertical();
		}
	}

	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour
	{
		[SerializeField] protected float m_Spacing;

		public float spacing
		{
			set { m_Spacing = value; }
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		// The layout step before the (absent) render: the active children stand left to right, spacing apart, at their own widths.
		void LateUpdate()
		{
			float x = 0f;
			foreach (Transform child in transform)
			{
				if (!(child is RectTransform r) || !child.gameObject.activeInHierarchy) continue;
				float width = r.rect.width;
				r.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, x, width);
				x += width + m_Spacing;
			}
		}
	}
}
