// Stand-in for the Unity engine: InputField, which keeps its text (cut to characterLimit) and raises onEndEdit when it loses the selection; no keyboard types into it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] int m_CharacterLimit;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] protected string m_Text = string.Empty;

		internal override void ResetClone()
		{
			base.ResetClone();
			m_OnEndEdit = new SubmitEvent();
		}

		public Graphic placeholder
		{
			get { return m_Placeholder; }
		}

		public int characterLimit
		{
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				text = m_Text;
			}
		}

		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
		}

		// The text is kept cut to characterLimit (0: no limit).
		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? string.Empty;
				if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
				m_Text = v;
				UpdateLabel();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateLabel();
		}

		// The placeholder shows while the text is empty.
		void UpdateLabel()
		{
			if ((object)m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
		}

		// Leaving the field ends the edit.
		public override void OnDeselect(BaseEventData eventData)
		{
			m_OnEndEdit.Invoke(m_Text);
			base.OnDeselect(eventData);
		}
	}
}
