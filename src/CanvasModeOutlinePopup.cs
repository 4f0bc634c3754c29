/*
 * Shows a text popup whose body comes from the string table, picked by an OUTLINE_TYPE or set
 * directly, with an optional checkbox and an OK button. Callers set the text and toggle before
 * Open, because Open reads the content height to decide whether scrolling is needed. Open widens
 * the panel from zero width with a bounce and fades in a dark backdrop. The OK button calls Close,
 * which runs the reverse tween, passes the checkbox state to the close callback and destroys the
 * popup. Both tweens share m_IsWait, so a close request made while one runs is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャンバスポップアップのアウトラインモードポップアップ.
/// </summary>
internal class CanvasModeOutlinePopup : MonoBehaviour
{
    /// <summary>
    /// アウトラインタイプ.
    /// </summary>
    public enum OUTLINE_TYPE
    {
        /// <summary>
        /// Values are cast to an index into OUTLINE_TEXT_ID, so a new type needs its key at the
        /// same position; NUM is a count and has no key.
        /// </summary>
        TENKAITI = 0,
        TENKAITI_NOT_HELD,
        SOLO_ADVENTURE,
        TAIKAI,
		TAIKAI_NOTICE,
		TITLE_CAUTION,

		NUM,
    }

    [SerializeField] private GameObject m_CanvasDialogPrefab = null;
    [SerializeField] private RectTransform m_Rect = null;
    [SerializeField] private CustomScrollRect m_ScrollRect = null;		// スクロールビュー
    [SerializeField] private RectTransform m_ContentRect = null;		// コンテント
    [SerializeField] private ContentSizeFitter m_ContentSizeFietter = null;
    [SerializeField] private HyphenationJpn m_Text = null;
    [SerializeField] private Toggle m_Toggle = null;		// 背景タップを消去処理するかどうか.
    [SerializeField] private Text m_ToggleText = null;
    [SerializeField] private CanvasDummyButton m_OkBtn = null;
    [SerializeField] private RectTransform m_ScaleRoot = null;
    [SerializeField] private RectTransform m_Fade = null;

    private const float SCALE_TIME = 0.2f;

    /// <summary>
    /// True from the start of an open or close tween until its completion callback; Close returns
    /// early while it is set, so OK presses during opening, or a second press during closing, do
    /// nothing.
    /// </summary>
    private bool m_IsWait = false;
    
    private readonly Color FADE_COLOR = new Color(0, 0, 0 , 0.3f);

    /// <summary>
    /// Each entry is the string-table key for the enum value at the same index; TAIKAI and
    /// TAIKAI_NOTICE share one key.
    /// </summary>
    private readonly string[] OUTLINE_TEXT_ID = {
        "menu_battle_rank_top_popup",
        "menu_battle_rank_top_popup_not_held",
        "menu_battle_solo_adventure_popup",
        "menu_battle_tournament_popup",
        "menu_battle_tournament_popup",
        "menu_title_caution_popup",
    };

    private readonly Vector2 POS_OK_BTN_DEFAULT = new Vector2(161.0f, -204.0f);		// お知らせ表示時のOKボタン座標.
    private readonly Vector2 POS_OK_BTN_CENTER = new Vector2(0.0f, -204.0f);		// 「背景タップで不表示にする」表示なしのときのの座標.

    /// <summary>
    /// ポップアップを閉じたときのコールバック(トグルが押された状態や押されていない状態が渡される、クリアイベント等用に作成).
    /// </summary>
    private System.Action<bool> m_ClosedProc;

    /// <summary>
    /// ポップアップを開いた際のアウトラインタイプ.
    /// </summary>
    private OUTLINE_TYPE m_Type;

    /// <summary>
    /// このスクリプトがアタッチされているGOの初期化.
    /// </summary>
    private void Start()
    {
        // 背景タップ時の表示/非表示トグルのテキストセット.
        m_ToggleText.text = StringTable.Instance.GetText("menu_battle_rank_top_toggle_label");
        m_OkBtn.m_CanvasButton.SetTextFromStringTable("word_ok", true);
    }
    
    /// <summary>
    /// 文章セットアップ.
    /// </summary>
    /// <param name="type">Type.</param>
    public void SetOutlineType(OUTLINE_TYPE type)
    {
        m_Type = type;
        // The text is padded with a blank line above and below; only TENKAITI through
        // TITLE_CAUTION have a key in the array.
        m_Text.SetText("\n" + StringTable.Instance.GetText(OUTLINE_TEXT_ID[(int)m_Type]) + "\n");

        // レイアウト更新.
        m_ContentSizeFietter.SetLayoutVertical();
    }

    /// <summary>.
    /// 文章テキストだけセットする.
    /// </summary>
    /// <param name="txt"></param>
    public void SetText(string txt)
    {
        // SetLayoutVertical follows so the content height is recalculated now, before Open
        // compares it with the viewport height.
        m_Text.SetText(txt);

        // レイアウト更新.
        m_ContentSizeFietter.SetLayoutVertical();
    }

    /// <summary>
    /// 背景タップで削除するトグルのセットアップ.
    /// </summary>
    /// <param name="enable"></param>
    public void SetToggleEnable(bool enable)
    {
        // Hiding the toggle does not change its value; the close callback still receives
        // m_Toggle.isOn.
        m_Toggle.gameObject.SetActive(enable);
        m_ToggleText.gameObject.SetActive(enable);

        RectTransform okBtnRect = m_OkBtn.GetComponent<RectTransform>();
        //座標をセット.
        if (enable){
            // With the toggle shown the OK button sits to the right at x 161; without it, it is
            // centred at x 0, both at y -204.
            okBtnRect.anchoredPosition = POS_OK_BTN_DEFAULT;
        } else {
            okBtnRect.anchoredPosition = POS_OK_BTN_CENTER;
        }
    }

    /// <summary>
    /// クローズ時のコールバックのセット.
    /// </summary>
    /// <param name="proc"></param>
    public void SetClosedProc(System.Action<bool> proc)
    {
        m_ClosedProc = proc;
    }

    /// <summary>
    /// ポップアップを開く.
    /// </summary>
    public void Open()
    {
        // Cleared only in the open tween's completion callback, which keeps Close blocked until
        // the panel is fully open.
        m_IsWait = true;

        // コンテント高さがビューポートの高さより大きければスクロール可能にする.
        bool isNeedScroll = m_ContentRect.sizeDelta.y > m_ScrollRect.m_MyRect.sizeDelta.y;

        //ポップアップを開くトゥイーン
        m_ScaleRoot.localScale = new Vector3(0.0f, 1.0f, 1.0f);
        // The content position and scroll velocity are reset so the text is shown from its initial
        // position.
        m_ContentRect.anchoredPosition = Vector2.zero;
        m_ScrollRect.velocity = Vector2.zero;

        // スクロールを一旦禁止する.
        m_ScrollRect.vertical = false;
        // isNeedScroll compares the content height with the scroll view height: 600 against 400
        // shows the scrollbar, 300 against 400 hides it. Vertical dragging stays off until the
        // tween ends.
        m_ScrollRect.verticalScrollbar.gameObject.SetActive(isNeedScroll);

        // A running scale tween is cancelled first so two tweens do not drive the same transform.
        if (LeanTween.isTweening(m_ScaleRoot.gameObject) == true) {
            LeanTween.cancel(m_ScaleRoot.gameObject);
        }
        // On completion the whole scroll rect is disabled when the text fits, so drags do nothing,
        // and m_IsWait is released.
        LeanTween.scale(m_ScaleRoot, Vector3.one, SCALE_TIME).setEase(LeanTweenType.easeOutBounce).setOnComplete(() => {
            // スクロール必要がなければスクロール自体を無効にする.
            m_ScrollRect.enabled = isNeedScroll;
            // 再開する.
            m_ScrollRect.vertical = isNeedScroll;
            m_IsWait = false;
        });

        //黒板表示
        if (LeanTween.isTweening(m_Fade.gameObject) == true) {
            LeanTween.cancel(m_Fade.gameObject);
        }
        // The backdrop fades toward black at 0.3 alpha over the same 0.2 seconds.
        LeanTween.color(m_Fade, FADE_COLOR, SCALE_TIME);
    }

    /// <summary>
    /// ポップアップを閉じる.
    /// </summary>
    private void Close()
    {
        if (m_IsWait == true)
        {
            return;
        }
        m_IsWait = true;

        //ポップアップを閉じるトゥイーン
        if (LeanTween.isTweening(m_ScaleRoot.gameObject) == true) {
            LeanTween.cancel(m_ScaleRoot.gameObject);
        }
        // Collapses the width back to zero. The callback runs and the object is destroyed only
        // after this finishes, so the callback sees the final toggle state.
        LeanTween.scale(m_ScaleRoot, new Vector2(0.0f, 1.0f), SCALE_TIME).setEase(LeanTweenType.easeOutBounce).setOnComplete(() => {

            m_IsWait = false;
            // 閉じたことのコールバック.
            if (m_ClosedProc != null)
            {
                // Receives whether the toggle was on when the popup finished closing.
                m_ClosedProc(m_Toggle.isOn);
            }

            //完全に非表示にする.
            Destroy(this.gameObject);
        });

        //黒板非表示
        if (LeanTween.isTweening(m_Fade.gameObject) == true) {
            LeanTween.cancel(m_Fade.gameObject);
        }
        // Fades the backdrop to the same colour with zero alpha, in parallel with the collapse.
        LeanTween.color(m_Fade, new Color(FADE_COLOR.r, FADE_COLOR.g, FADE_COLOR.b, 0f), SCALE_TIME);
    }

    /// <summary>
    /// OKボタン押下時のイベント.
    /// </summary>
    public void OnClickOk()
    {
        Close();
    }
}
