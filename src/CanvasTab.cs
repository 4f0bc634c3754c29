/*
 * Holds the serialized parts of one tab that CanvasTabList sizes, colors and reorders, plus the
 * 1-based id reported on click.
 */
using UnityEngine;
using UnityEngine.UI;

internal class CanvasTab : MonoBehaviour
{
	[SerializeField]public RectTransform		m_RectTrans;
	[SerializeField]public EventButtonScale		m_EventBtn;
	[SerializeField]public CustomImage			m_Bg;
	[SerializeField]public Text					m_Text;
	[SerializeField]public ContentSizeFitter	m_TextSizeFitter;
	[SerializeField]public RectTransform		m_TextRect;
	[SerializeField]public Shadow				m_TextShadow;

	public int m_TabId;
}
