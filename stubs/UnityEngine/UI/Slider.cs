// Stand-in for the Unity engine: Slider, which keeps a clamped value and raises onValueChanged when it changes, and Scrollbar, which keeps nothing.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] protected float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		internal override void ResetClone()
		{
			base.ResetClone();
			m_OnValueChanged = new SliderEvent();
		}

		// Kept within minValue..maxValue; a change raises onValueChanged.
		public virtual float value
		{
			set
			{
				float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (m_Value == v) return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
		}
	}

	public class Scrollbar : Selectable
	{
		// No scroll view reads it back: a value set is not kept.
		public float value
		{
			set { }
		}

		// Nothing is laid out or drawn: a rebuild changes nothing.
		public virtual void Rebuild(CanvasUpdate executing)
		{
		}
	}
}
