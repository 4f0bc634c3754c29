using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain holder of one banner's index, tween flag, UI references and URL.
/// </summary>
internal class BannerObj : MonoBehaviour
{
	public int m_Idx;
	public bool m_Tween = false;
	public RectTransform m_Rect = null;
	public Image m_Image = null;
	public Image m_EffectImage = null;
	public EventButtonScale m_Button = null;
	public string m_URL;
}
