/*
 * Drives one small search-condition button. It remembers the category and parameter it currently
 * shows, writes the label and its colours, and shrinks the font until the label fits inside the
 * button frame. Clicks arrive through the EventButtonScale hooked up in Awake and go to whatever
 * callback SetOnClickProc last stored. The button passes itself as the argument, so the receiver
 * can read GetCategory and GetConditionParameter.
 */
using UnityEngine;
using UnityEngine.UI;

//小ボタン
/// <summary>
/// <para> カード検索系で表示する小さいボタンの制御をまとめて行う</para>
/// </summary>
public class CardSearchButton : MonoBehaviour
{
    [SerializeField]
    public CustomImage m_ButtonImage;

    [SerializeField]
    public CustomImageBlink m_ButtonImageBlink;

    [SerializeField]
    public RectTransform m_ButtonImageRect;

    [SerializeField]
    private Text m_Text;

    [SerializeField]
    private Shadow m_Shadow;

    [SerializeField]
    private ContentSizeFitter m_TextFitter;

    [SerializeField]
    private RectTransform m_TextRect;

    [SerializeField]
    public EventButtonScale m_EventButtonScale;

    private const int TEXT_SIZE_DEFAULT = 28;
    private const int TEXT_SIZE_MIN    = 23;
    private const int TEXT_FRAME_WIDTH = 48;

    /// <summary>
    /// Stays null until SetOnClickProc is called; until then OnClick does nothing.
    /// </summary>
    private UnityEngine.Events.UnityAction<CardSearchButton> m_OnClickProc;

    //! 現在のボタンの状態
    private CardSearch.CATEGORY m_Category;
    /// <summary>
    /// Condition value currently shown; SetSearchButton compares it to detect a redraw with the
    /// same content.
    /// </summary>
    private string m_CondtionParameter;

    /// <summary>
    /// クリック時の挙動を設定する
    /// </summary>
    /// <param name="proc">設定する挙動</param>
    public void SetOnClickProc(UnityEngine.Events.UnityAction<CardSearchButton> proc)
    {
        m_OnClickProc = proc;
    }

    /// <summary>
    /// ボタンの状態を表示する
    /// </summary>
    /// <param name="category">表示する条件のカテゴリ</param>
    /// <param name="parameter">表示する条件の値</param>
    public void SetSearchButton(CardSearch.CATEGORY category, string parameter, string text, CardSearch.TextColorSet text_color)
    {
        // When category, parameter and label are all unchanged, only the colours are rewritten and
        // the font-fitting loop is skipped, since colours can differ between calls for the same
        // condition.
        if (m_Category == category && m_CondtionParameter == parameter &&
            m_Text.text == text) {
            m_Text.color  = text_color.m_TextColor;
            m_Shadow.effectColor = text_color.m_ShadowColor;
            return;
        }
        m_Category = category;
        m_CondtionParameter = parameter;

        //テキストをフレームのサイズに合わせて調整

        m_Text.text = text;

        // テキストと影の色を設定
        m_Text.color  = text_color.m_TextColor;
        m_Shadow.effectColor = text_color.m_ShadowColor;

        // Fitting restarts from the default size every time, so a shorter label can grow back
        // after a longer one had shrunk the font.
        var font_size = TEXT_SIZE_DEFAULT;
        m_Text.fontSize = font_size;
        m_TextFitter.SetLayoutHorizontal();

        // Each pass lowers the font by one and makes the fitter re-measure the text. It stops once
        // the text is narrower than the button width minus 48, or at size 23, where a long label
        // can still overflow. For example, a 200-wide button needs text under 152 wide.
        while (m_TextRect.rect.width >= m_ButtonImageRect.rect.width - TEXT_FRAME_WIDTH &&
               font_size > TEXT_SIZE_MIN) {
            font_size--;
            m_Text.fontSize = font_size;
            m_TextFitter.SetLayoutHorizontal();
        }
    }

    /// <summary>
    /// ボタンを表示しているカテゴリを返す
    /// </summary>
    /// <returns>現在表示しているカテゴリ</returns>
    public CardSearch.CATEGORY GetCategory()
    {
        return m_Category;
    }

    /// <summary>
    /// ボタンに表示する条件の値を返す
    /// </summary>
    /// <returns>現在表示している条件の値</returns>
    public string GetConditionParameter()
    {
        return m_CondtionParameter;
    }

    private void Awake()
    {
        // ボタンのクリック時の挙動を設定
        m_EventButtonScale.SetPointerClickProc(OnClick);
        // 400 is a squared distance, matching 20 units of pointer movement.
        m_EventButtonScale.SetDragCheckMagnitudeSQR(400.0f);
    }

    private void OnClick()
    {
        if (m_OnClickProc != null) {
            m_OnClickProc(this);
        }
    }
}
