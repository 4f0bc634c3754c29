// Stand-in for the Unity engine: ScrollRect, which moves its content by drags, velocity and elastic pull each LateUpdate and keeps its scrollbars in step; no input device drives it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped
		}

		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] float m_Elasticity = 0.1f;
		[SerializeField] bool m_Inertia = true;
		[SerializeField] float m_DecelerationRate = 0.135f;
		[SerializeField] float m_ScrollSensitivity = 1f;
		[SerializeField] Scrollbar m_HorizontalScrollbar;
		[SerializeField] Scrollbar m_VerticalScrollbar;

		Vector2 m_Velocity;
		bool m_Dragging;
		Vector2 m_PointerStartCursor;
		Vector2 m_ContentStartPosition;
		Vector2 m_PrevPosition;
		Vector2 m_PrevContentMin, m_PrevContentMax, m_PrevViewMin, m_PrevViewMax;
		Vector2 m_ContentMin, m_ContentMax, m_ViewMin, m_ViewMax;

		internal override void ResetClone()
		{
			base.ResetClone();
			m_Velocity = Vector2.zero;
			m_Dragging = false;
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

		public float elasticity
		{
			get { return m_Elasticity; }
			set { m_Elasticity = value; }
		}

		public bool inertia
		{
			get { return m_Inertia; }
			set { m_Inertia = value; }
		}

		public float decelerationRate
		{
			get { return m_DecelerationRate; }
			set { m_DecelerationRate = value; }
		}

		public float scrollSensitivity
		{
			get { return m_ScrollSensitivity; }
			set { m_ScrollSensitivity = value; }
		}

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		// A scrollbar set here moves the content when its value changes.
		public Scrollbar horizontalScrollbar
		{
			get { return m_HorizontalScrollbar; }
			set
			{
				if ((object)m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
				m_HorizontalScrollbar = value;
				if ((object)m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
			}
		}

		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
			set
			{
				if ((object)m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
				m_VerticalScrollbar = value;
				if ((object)m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
			}
		}

		protected RectTransform viewRect
		{
			get { return (RectTransform)transform; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if ((object)m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
			if ((object)m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
		}

		protected override void OnDisable()
		{
			if ((object)m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
			if ((object)m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
			m_Dragging = false;
			m_Velocity = Vector2.zero;
			base.OnDisable();
		}

		public override bool IsActive()
		{
			return base.IsActive() && (object)m_Content != null;
		}

		public virtual void Rebuild(CanvasUpdate executing)
		{
			if (executing != CanvasUpdate.PostLayout) return;
			UpdateBounds();
			UpdateScrollbars(Vector2.zero);
			UpdatePrevData();
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			UpdateBounds();
			m_PointerStartCursor = eventData.position;
			m_ContentStartPosition = m_Content.anchoredPosition;
			m_Dragging = true;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			m_Dragging = false;
		}

		// The content follows the pointer; past an end an elastic scroll only gives way by a rubber-band amount.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			UpdateBounds();
			Vector2 position = m_ContentStartPosition + (eventData.position - m_PointerStartCursor);
			Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
			position += offset;
			if (m_MovementType == MovementType.Elastic)
			{
				Vector2 viewSize = m_ViewMax - m_ViewMin;
				if (offset.x != 0) position.x = position.x - RubberDelta(offset.x, viewSize.x);
				if (offset.y != 0) position.y = position.y - RubberDelta(offset.y, viewSize.y);
			}
			SetContentAnchoredPosition(position);
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
			if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
			if (position != m_Content.anchoredPosition)
			{
				m_Content.anchoredPosition = position;
				UpdateBounds();
			}
		}

		// Each frame: inertia slows the content, an elastic scroll springs back inside its bounds, a clamped one stays there.
		protected virtual void LateUpdate()
		{
			if ((object)m_Content == null) return;
			UpdateBounds();
			float deltaTime = Time.unscaledDeltaTime;
			Vector2 offset = CalculateOffset(Vector2.zero);
			if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
			{
				Vector2 position = m_Content.anchoredPosition;
				for (int axis = 0; axis < 2; axis++)
				{
					if (m_MovementType == MovementType.Elastic && offset[axis] != 0)
					{
						float speed = m_Velocity[axis];
						position[axis] = Mathf.SmoothDamp(m_Content.anchoredPosition[axis], m_Content.anchoredPosition[axis] + offset[axis], ref speed, m_Elasticity, Mathf.Infinity, deltaTime);
						if (Mathf.Abs(speed) < 1) speed = 0;
						m_Velocity[axis] = speed;
					}
					else if (m_Inertia)
					{
						m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, deltaTime);
						if (Mathf.Abs(m_Velocity[axis]) < 1) m_Velocity[axis] = 0;
						position[axis] += m_Velocity[axis] * deltaTime;
					}
					else
					{
						m_Velocity[axis] = 0;
					}
				}
				if (m_MovementType == MovementType.Clamped)
				{
					offset = CalculateOffset(position - m_Content.anchoredPosition);
					position += offset;
				}
				SetContentAnchoredPosition(position);
			}
			if (m_Dragging && m_Inertia && deltaTime > 0f)
			{
				Vector3 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / deltaTime;
				m_Velocity = Vector3.Lerp(m_Velocity, newVelocity, deltaTime * 10);
			}
			if (m_ViewMin != m_PrevViewMin || m_ViewMax != m_PrevViewMax || m_ContentMin != m_PrevContentMin || m_ContentMax != m_PrevContentMax || m_Content.anchoredPosition != m_PrevPosition)
			{
				UpdateScrollbars(offset);
				UpdatePrevData();
			}
		}

		void UpdatePrevData()
		{
			m_PrevPosition = (object)m_Content == null ? Vector2.zero : m_Content.anchoredPosition;
			m_PrevViewMin = m_ViewMin;
			m_PrevViewMax = m_ViewMax;
			m_PrevContentMin = m_ContentMin;
			m_PrevContentMax = m_ContentMax;
		}

		// A scrollbar's size is the visible share of the content, its value the normalized position.
		void UpdateScrollbars(Vector2 offset)
		{
			Vector2 contentSize = m_ContentMax - m_ContentMin;
			Vector2 viewSize = m_ViewMax - m_ViewMin;
			if ((object)m_HorizontalScrollbar != null)
			{
				m_HorizontalScrollbar.size = contentSize.x > 0 ? Mathf.Clamp01((viewSize.x - Mathf.Abs(offset.x)) / contentSize.x) : 1;
				m_HorizontalScrollbar.value = horizontalNormalizedPosition;
			}
			if ((object)m_VerticalScrollbar != null)
			{
				m_VerticalScrollbar.size = contentSize.y > 0 ? Mathf.Clamp01((viewSize.y - Mathf.Abs(offset.y)) / contentSize.y) : 1;
				m_VerticalScrollbar.value = verticalNormalizedPosition;
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return NormalizedPosition(0); }
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return NormalizedPosition(1); }
			set { SetNormalizedPosition(value, 1); }
		}

		// 0 at the content's start (left or bottom) and 1 at its end.
		float NormalizedPosition(int axis)
		{
			UpdateBounds();
			float contentSize = m_ContentMax[axis] - m_ContentMin[axis];
			float viewSize = m_ViewMax[axis] - m_ViewMin[axis];
			if (contentSize <= viewSize) return m_ViewMin[axis] > m_ContentMin[axis] ? 1 : 0;
			return (m_ViewMin[axis] - m_ContentMin[axis]) / (contentSize - viewSize);
		}

		void SetHorizontalNormalizedPosition(float value)
		{
			SetNormalizedPosition(value, 0);
		}

		void SetVerticalNormalizedPosition(float value)
		{
			SetNormalizedPosition(value, 1);
		}

		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			if ((object)m_Content == null) return;
			UpdateBounds();
			float hiddenLength = (m_ContentMax[axis] - m_ContentMin[axis]) - (m_ViewMax[axis] - m_ViewMin[axis]);
			float contentMinPosition = m_ViewMin[axis] - value * hiddenLength;
			Vector3 local = m_Content.localPosition;
			float newLocal = local[axis] + contentMinPosition - m_ContentMin[axis];
			if (Mathf.Abs(newLocal - local[axis]) > 0.01f)
			{
				local[axis] = newLocal;
				m_Content.localPosition = local;
				m_Velocity[axis] = 0;
				UpdateBounds();
			}
		}

		static float RubberDelta(float overStretching, float viewSize)
		{
			return (1 - (1 / ((Mathf.Abs(overStretching) * 0.55f / viewSize) + 1))) * viewSize * Mathf.Sign(overStretching);
		}

		// The view's rect and the content's corners, both in the view's space; content smaller than the view is widened to it around its pivot.
		protected void UpdateBounds()
		{
			Rect view = viewRect.rect;
			m_ViewMin = view.min;
			m_ViewMax = view.max;
			if ((object)m_Content == null)
			{
				m_ContentMin = m_ContentMax = Vector2.zero;
				return;
			}
			var corners = new Vector3[4];
			m_Content.GetWorldCorners(corners);
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector3 c in corners)
			{
				Vector3 p = viewRect.InverseTransformPoint(c);
				min = Vector2.Min(min, p);
				max = Vector2.Max(max, p);
			}
			Vector2 pivot = m_Content.pivot;
			for (int axis = 0; axis < 2; axis++)
			{
				float excess = (m_ViewMax[axis] - m_ViewMin[axis]) - (max[axis] - min[axis]);
				if (excess <= 0) continue;
				min[axis] -= excess * pivot[axis];
				max[axis] += excess * (1 - pivot[axis]);
			}
			m_ContentMin = min;
			m_ContentMax = max;
		}

		// How far the content must move (after moving by delta) to lie inside the view on each scrolling axis.
		Vector2 CalculateOffset(Vector2 delta)
		{
			Vector2 offset = Vector2.zero;
			if (m_MovementType == MovementType.Unrestricted) return offset;
			Vector2 min = m_ContentMin + delta, max = m_ContentMax + delta;
			if (m_Horizontal)
			{
				if (min.x > m_ViewMin.x) offset.x = m_ViewMin.x - min.x;
				else if (max.x < m_ViewMax.x) offset.x = m_ViewMax.x - max.x;
			}
			if (m_Vertical)
			{
				if (max.y < m_ViewMax.y) offset.y = m_ViewMax.y - max.y;
				else if (min.y > m_ViewMin.y) offset.y = m_ViewMin.y - min.y;
			}
			return offset;
		}
	}
}
