/*
 * An Image that each frame copies its color from a shared blink fader while blinking is on and it
 * has a sprite. The referenced Selectable must also be absent or interactable; otherwise the color
 * keeps its last value.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomImageBlink : CustomImage
{
	[SerializeField] private Selectable m_Selectable;
	[SerializeField] private bool m_IsBlinkEnable = true;

	public void SetBlinkEnable(bool enable)
	{
		m_IsBlinkEnable = enable;
	}

	public void SetReferenceSelectable( Selectable selectable )
	{
		m_Selectable = selectable;
	}

	protected virtual void Update()
	{
		if(m_IsBlinkEnable)
		{
			if(m_Selectable == null || (m_Selectable != null && m_Selectable.interactable))
			{
				if(this.sprite != null)
				{
					this.color = SingletonColorBlink.Instance.m_ColorFade.GetColor();
				}
			}
		}
	}
}
