/*
 * Controls one button in the sort window. It stores which SORT_BUTTON it stands for, shows its
 * label shrunk to fit the frame, and reports clicks from its EventButtonScale to the callback
 * CardSort registers. The label fitting works the same way as in CardSearchButton, without the
 * colour handling.
 */
using UnityEngine;

/// <summary>
/// カードソート画面で使われるボタンプレハブの挙動
/// </summary>
class CardSortButton : MonoBehaviour
{

    [SerializeField]
    public CustomImage m_ButtonImage;

    [SerializeField]
    public CustomImageBlink m_ButtonImageBlink;

    [SerializeField]
    public RectTransform m_ButtonImageRect;

    [SerializeField]
    private UnityEngine.UI.Text m_Text;

    [SerializeField]
    private UnityEngine.UI.ContentSizeFitter m_TextFitter;

    [SerializeField]
    private RectTransform m_TextRect;

    [SerializeField]
    private EventButtonScale m_EventButtonScale;

    private const int TEXT_SIZE_DEFAULT = 28;
    private const int TEXT_SIZE_MIN = 23;
    private const int TEXT_FRAME_WIDTH = 48;


    private CardSort.SORT_BUTTON m_Btn;
    private UnityEngine.Events.UnityAction<CardSortButton> m_OnClickProc;


    public void SetOnClickProc(UnityEngine.Events.UnityAction<CardSortButton> proc)
    {
        m_OnClickProc = proc;
    }
    public void SetSortButton(CardSort.SORT_BUTTON btn, string text)
    {
        // The refit is skipped only when both the type and the label are unchanged; a new label
        // alone still triggers it.
        if (m_Btn == btn && m_Text.text == text) {
            return;
        }
        m_Btn = btn;


        //テキストをフレームのサイズに合わせて調整
        m_Text.text = text;
        var font_size = TEXT_SIZE_DEFAULT;
        m_Text.fontSize = font_size;
        m_TextFitter.SetLayoutHorizontal();

        // Shrinks the font one point at a time, from 28 down to no less than 23, until the text is
        // narrower than the button minus 48. The fitter re-measures the text after each change.
        while (m_TextRect.rect.width >= m_ButtonImageRect.rect.width - TEXT_FRAME_WIDTH &&
                font_size > TEXT_SIZE_MIN) {
            font_size--;
            m_Text.fontSize = font_size;
            m_TextFitter.SetLayoutHorizontal();
        }
    }

    /// <summary>
    /// cardsortのチェックボタンを押下したときの処理に登録させる
    /// </summary>
    public CardSort.SORT_BUTTON GetButtonType()
    {
        // CardSort reads this both to apply the clicked key and to pick this button's active or
        // inactive sprite.
        return m_Btn;
    }

    void Awake()
    {
        // Unlike CardSearchButton, no drag threshold is passed here.
        m_EventButtonScale.SetPointerClickProc(OnClick);
    }

    void OnClick()
    {
        if (m_OnClickProc != null) {
            m_OnClickProc(this);
        }
    }
}
