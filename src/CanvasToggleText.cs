/*
 * Holds a toggle, its label and the label's size fitter under one root rect for other code to
 * configure.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasToggleText : MonoBehaviour
{
	[SerializeField] public RectTransform m_RootRect;
	[SerializeField] public Toggle m_Toggle;
	[SerializeField] public Text m_Text;
	[SerializeField] public ContentSizeFitter m_TextContentSizeFitter;
}
