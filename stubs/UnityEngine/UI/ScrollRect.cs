// Stand-in for the Unity engine: ScrollRect, whose content follows a drag; velocity is only the value set, nothing moves the content between frames (no inertia, no elastic pull), and no input device drives it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic
		}

		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] Scrollbar m_HorizontalScrollbar;
		[SerializeField] Scrollbar m_VerticalScrollbar;

		Vector2 m_Velocity;
		Vector2 m_PointerStartCursor;
		Vector2 m_ContentStartPosition;

		internal override void ResetClone()
		{
			base.ResetClone();
			m_Velocity = Vector2.zero;
		}

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public bool horizontal
		{
			get { return m_Horizontal; }
			set { m_Horizontal = value; }
		}

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		public MovementType movementType
		{
			get { return m_MovementType; }
			set { m_MovementType = value; }
		}

		// Nothing springs, glides or scrolls by wheel here: these settings are not kept.
		public float elasticity
		{
			set { }
		}

		public bool inertia
		{
			set { }
		}

		public float decelerationRate
		{
			set { }
		}

		public float scrollSensitivity
		{
			set { }
		}

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public Scrollbar horizontalScrollbar
		{
			get { return m_HorizontalScrollbar; }
		}

		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
		}

		public override bool IsActive()
		{
			return base.IsActive() && (object)m_Content != null;
		}

		// Nothing is laid out here: a rebuild changes nothing.
		public virtual void Rebuild(CanvasUpdate executing)
		{
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			m_PointerStartCursor = eventData.position;
			m_ContentStartPosition = m_Content.anchoredPosition;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
		}

		// The content follows the pointer on the scrolling axes.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			SetContentAnchoredPosition(m_ContentStartPosition + (eventData.position - m_PointerStartCursor));
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
			if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
			m_Content.anchoredPosition = position;
		}

		protected virtual void LateUpdate()
		{
		}

		public float horizontalNormalizedPosition
		{
			get { return NormalizedPosition(0); }
		}

		// 0 at the content's start (left or bottom) and 1 at its end, in the view's space; content smaller than the view is widened to it around its pivot.
		float NormalizedPosition(int axis)
		{
			var view = (RectTransform)transform;
			float viewMin = view.rect.min[axis], viewSize = view.rect.size[axis], min = 0f, max = 0f;
			if ((object)m_Content != null)
			{
				var corners = new Vector3[4];
				m_Content.GetWorldCorners(corners);
				min = float.MaxValue;
				max = float.MinValue;
				foreach (Vector3 c in corners)
				{
					float p = view.InverseTransformPoint(c)[axis];
					min = Mathf.Min(min, p);
					max = Mathf.Max(max, p);
				}
				float excess = viewSize - (max - min);
				if (excess > 0)
				{
					min -= excess * m_Content.pivot[axis];
					max += excess * (1 - m_Content.pivot[axis]);
				}
			}
			if (max - min <= viewSize) return viewMin > min ? 1 : 0;
			return (viewMin - min) / (max - min - viewSize);
		}
	}
}
