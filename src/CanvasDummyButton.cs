/*
 * Creates a CanvasButton from a prefab via CanvasDummyRect and wires it to this object's required
 * EventButtonScale, whose target graphic becomes the button image. Its width callback resizes this
 * placeholder's rect to the text when m_Resize is on. Text comes from m_Text or a string table
 * label, applied in Awake or again through ResetText.
 */
using UnityEngine;
using UnityEngine.UI;
/** 
* @file		CanvasDummyButton.cs
* @brief	 ContentSizeFitterを自動で入れてCanvasButtonで作成して表示したい時用
* @date		2017-03-02
*/
[RequireComponent(typeof(EventButtonScale))]
public class CanvasDummyButton : CanvasDummyRect
{
	[SerializeField]
	private EventButtonScale m_EventButton;
	[SerializeField]
	private string m_Text;
	[SerializeField]
	private string m_TextLabel;
	[SerializeField]
	private bool m_Resize = true;

	public CanvasButton m_CanvasButton;

    public override void Instantiate()
    {
        // Once the base has created the instance, later calls return early from it, but the lines
        // below still fetch and wire the same CanvasButton again.
        base.Instantiate();

        m_CanvasButton = GetObjComponent< CanvasButton >();
        m_CanvasButton.m_EventBtn = m_EventButton;

		m_CanvasButton.m_EventBtn.targetGraphic = m_CanvasButton.m_BtnImage;
		m_CanvasButton.m_ChangeTextWidthProc = ChangeTextWidthProc;
    }

    protected override void Awake()
    {
        // base.Awake calls the virtual Instantiate, which runs this class's override and sets
        // m_CanvasButton before the check below.
        base.Awake();

        if (m_CanvasButton)
        {
            if (string.IsNullOrEmpty(m_Text) == false)
            {
                m_CanvasButton.SetText(m_Text, true);
            }
            if (string.IsNullOrEmpty(m_TextLabel) == false)
            {
                // This is applied after m_Text, so when both are set, the string table label is
                // what remains.
                m_CanvasButton.SetTextFromStringTable(m_TextLabel, true);
            }
        }
    }	

	public void ResetText()
	{
		if (string.IsNullOrEmpty(m_Text) == false)
		{
			m_CanvasButton.SetText(m_Text, true);
		}
		if (string.IsNullOrEmpty(m_TextLabel) == false)
		{
			m_CanvasButton.SetTextFromStringTable(m_TextLabel, true);
		}
	}

	public void SetText(string _text)
	{
		if(m_CanvasButton != null)
		{
			m_CanvasButton.SetText(_text, true);
		}
	}

	public void SetFont(Font _font)
	{
		if(m_CanvasButton != null)
		{
			m_CanvasButton.SetFont(_font);
		}
	}


	/**
	* @brief テキストの幅に合わせる
	* @param レクトトランス
	*/
	void ChangeTextWidthProc(RectTransform text_rect) {

		if (m_Resize)
		{
			// This resizes the placeholder's own m_Rect from the text rect, and only when m_Resize
			// is on.
			CanvasButton.ChangedTextWidth(ref m_Rect, text_rect);
		}
	}
}
