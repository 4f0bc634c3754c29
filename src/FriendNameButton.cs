/*
 * Shows one friend-name entry. SetSearchButton records the category and parameter, sets the text
 * and its colours, and shrinks the font until the text fits the button image. A click hands the
 * button itself to the proc from SetOnClickProc, so the handler can read GetConditionParameter
 * from it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <para> フレンド名称の一覧で表示するボタンの制御をまとめて行う</para>
/// </summary>
public class FriendNameButton : MonoBehaviour
{
    [SerializeField]
    public CustomImage m_ButtonImage;

    [SerializeField]
    public CustomImageBlink m_ButtonImageBlink;

    [SerializeField]
    public RectTransform m_ButtonImageRect;

    [SerializeField]
    public Text m_Text;

    [SerializeField]
    private Shadow m_Shadow;

    [SerializeField]
    private ContentSizeFitter m_TextFitter;

    [SerializeField]
    private RectTransform m_TextRect;

    [SerializeField]
    public EventButtonScale m_EventButtonScale;

    /// <summary>
    /// The font steps down from 28 one size at a time and never goes below 23; TEXT_FRAME_WIDTH is
    /// the width kept free between the text and the button edge.
    /// </summary>
    private const int TEXT_SIZE_DEFAULT = 28;
    private const int TEXT_SIZE_MIN    = 23;
    private const int TEXT_FRAME_WIDTH = 48;

    private UnityEngine.Events.UnityAction<FriendNameButton> m_OnClickProc;

    //! 現在のボタンの状態
    private FriendName.CATEGORY m_Category;
    private string m_CondtionParameter;

    /// <summary>
    /// クリック時の挙動を設定する
    /// </summary>
    /// <param name="proc">設定する挙動</param>
    public void SetOnClickProc(UnityEngine.Events.UnityAction<FriendNameButton> proc)
    {
        m_OnClickProc = proc;
    }

    /// <summary>
    /// ボタンの状態を表示する
    /// </summary>
    /// <param name="category">表示する項目のカテゴリ</param>
    /// <param name="parameter">表示する項目の値</param>
    /// <param name="text">ボタンに表示するフレンド名</param>
    public void SetSearchButton(FriendName.CATEGORY category, string parameter, string text, FriendName.TextColorSet text_color)
    {
        // An unchanged button keeps its layout, so a refresh does not rerun the font-shrink loop.
        if (m_Category == category && m_CondtionParameter == parameter &&
            m_Text.text == text) {
            return;
        }
        // Before the first call the category is its enum default and the parameter is null, so a
        // first call with those values and matching text returns early.
        m_Category = category;
        m_CondtionParameter = parameter;

        m_Text.text = text;

        // テキストと影の色を設定
        m_Text.color  = text_color.m_TextColor;
        m_Shadow.effectColor = text_color.m_ShadowColor;

        // テキストをフレームのサイズに合わせて、最小サイズまで1ずつ縮める
        var font_size = TEXT_SIZE_DEFAULT;
        m_Text.fontSize = font_size;
        // Forcing the fitter's horizontal layout here resizes m_TextRect at once, so the loop
        // reads the width for the current font size.
        m_TextFitter.SetLayoutHorizontal();

        // Example: a 300-wide button leaves 252 for the text; a 280-wide text shrinks until it is
        // under 252 or the size reaches 23, even if it still overflows.
        while (m_TextRect.rect.width >= m_ButtonImageRect.rect.width - TEXT_FRAME_WIDTH &&
               font_size > TEXT_SIZE_MIN) {
            font_size--;
            m_Text.fontSize = font_size;
            m_TextFitter.SetLayoutHorizontal();
        }
    }

    /// <summary>
    /// ボタンに表示する項目の値を返す
    /// </summary>
    /// <returns>現在表示している項目の値</returns>
    public string GetConditionParameter()
    {
        return m_CondtionParameter;
    }

    private void Awake()
    {
        // ボタンのクリック時の挙動を設定
        m_EventButtonScale.SetPointerClickProc(OnClick);
        m_EventButtonScale.SetDragCheckMagnitudeSQR(400.0f);
    }

    private void OnClick()
    {
        if (m_OnClickProc != null) {
            m_OnClickProc(this);
        }
    }
}
