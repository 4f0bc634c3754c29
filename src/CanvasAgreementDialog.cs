/*
 * Shows a terms-of-use popup whose text and "don't show again" flag name both come from the
 * agreement type. SetAgreementType fills the text, and Open plays a horizontal scale-in with a
 * fade. Agreeing sends the flag to the server: on success the popup closes with true, and on
 * failure an error dialog appears on top. Close plays the reverse tween, passes the agreement
 * result to the callback set by SetClosedProc, then destroys the popup. m_IsWait is shared by
 * these paths and makes Close return early while a tween or the error dialog is pending.
 */
using UnityEngine;
using UnityEngine.UI;

class CanvasAgreementDialog : MonoBehaviour {
    // 規約タイプ
    public enum AGREEMENT_TYPE {
        // 天界地
        TENKAITI = 0,
        // 対戦
        TAIKAI,
        // 数
        NUM,
    }
    /// <summary>
    /// Indexed by (int)AGREEMENT_TYPE, so TENKAITI reads entry 0 and TAIKAI reads entry 1.
    /// SHOW_FLAG_NAME follows the same order. NUM has no entry in either array.
    /// </summary>
    private readonly string[] AGREEMENT_TEXT_ID = new string[]
    {
        "menu_battle_rank_top_agree_rule",
        "menu_battle_tournament_rule",		
    };

    // 非表示フラグ
    private readonly string[] SHOW_FLAG_NAME = new string[]
    {
        "ranked_battle_terms_of_use",
        "tournament_terms_of_use",		
    };

    /// <summary>
    /// Instantiated by OnClickAgree only when the server rejects the flag update, to show
    /// response.error.
    /// </summary>
    [SerializeField]
    GameObject m_CanvasDialogPrefab = null;

    // CanvasAgreementDialogのルート
    [SerializeField]
    RectTransform m_Rect = null;
    // スクロールに使用するビューポート(CanvasViewport)
    [SerializeField]
    CustomScrollRect m_ScrollRect = null;
    // 文章を書くところ
    [SerializeField]
    RectTransform m_ContentRect = null;
    // マスクサイズ情報
    [SerializeField]
    ContentSizeFitter m_ContentSizeFietter = null;

    // テキスト
    [SerializeField]
    HyphenationJpn m_Text = null;

    // '同意する'ボタン
    [SerializeField]
    CanvasDummyButton m_AgreeBtn = null;
    // '同意しない'ボタン
    [SerializeField]
    CanvasDummyButton m_DissentBtn = null;

    // スケール情報
    [SerializeField]
    RectTransform m_ScaleRoot = null;

    // 背景
    [SerializeField]
    RectTransform m_Fade = null;

    // スケールの時間
    const float SCALE_TIME = 0.2f;
    // フェードの色
    readonly Color FADE_COLOR = new Color(0.0f, 0.0f, 0.0f, 0.3f);

    // 処理待ち
    bool m_IsWait = false;

    // 閉じた時に行う処理
    System.Action<bool> m_ClosedProc = null;

    /**
	* Start
	*/
    void Start() {  
        // ボタンラベル設定
        m_AgreeBtn.m_CanvasButton.SetTextFromStringTable("menu_rule_agree");
        m_DissentBtn.m_CanvasButton.SetTextFromStringTable("menu_rule_dissent");
    }

    /**
	 * 設定する規約タイプを設定
	 */
    public void SetAgreementType(AGREEMENT_TYPE type) {
        // Kept because OnClickAgree later uses it to choose the flag name.
        m_Type = type;

        // 改行挿入
        m_Text.SetText("\n" + StringTable.Instance.GetText(AGREEMENT_TEXT_ID[(int)m_Type]) + "\n");

        // Recomputes the content height now, because Open compares m_ContentRect.sizeDelta.y with
        // the viewport height. SetAgreementType must therefore run before Open.
        m_ContentSizeFietter.SetLayoutVertical();
    }

    /**
     * 同意/非同意したときのコールバック処理を設定
     */
    public void SetClosedProc(System.Action<bool> proc) {
        // The callback receives m_IsAgreeFinish. That is true after a successful agree and stays
        // false when the dialog is closed by dissent.
        m_ClosedProc = proc;
    }

    /**
     * 開く
     */
    public void Open() {
        // Blocks Close until the scale tween's completion handler clears it.
        m_IsWait = true;

        // スクロールが必要か
        bool is_need_scroll = m_ContentRect.sizeDelta.y > m_ScrollRect.m_MyRect.sizeDelta.y;

        // ポップアップが拡大する前にリスト初期化
        m_ScaleRoot.localScale = new Vector3(0, 1, 1);
        // Resets the text to the top and stops any leftover scroll motion, so each opening starts
        // from the beginning. Scrolling stays off while the popup scales in.
        m_ContentRect.anchoredPosition = Vector2.zero;
        m_ScrollRect.velocity = Vector2.zero;
        m_ScrollRect.vertical = false;
        // The bar is shown only when the text is taller than the viewport. For example, content
        // 900 high in a 600-high viewport shows the bar, while content 400 high hides it.
        m_ScrollRect.verticalScrollbar.gameObject.SetActive(is_need_scroll);

        // スケール
        if (LeanTween.isTweening(m_ScaleRoot.gameObject)) {
            // Cancels any tween still driving the scale so the new one starts cleanly from x = 0.
            LeanTween.cancel(m_ScaleRoot.gameObject);
        }
        LeanTween.scale(m_ScaleRoot, Vector3.one, SCALE_TIME)
            .setEase(LeanTweenType.easeOutBounce)
            .setOnComplete(() => {
                // Scrolling is turned on only after the popup has fully expanded, and only when
                // the text overflows.
                m_ScrollRect.enabled = is_need_scroll;
                // スクロールイネーブルがfalseだと稀にバーが表示されるので正しく埋める
                m_ScrollRect.vertical = is_need_scroll;

                m_IsWait = false;
            });

        // フェード
        if (LeanTween.isTweening(m_Fade.gameObject)) {
            LeanTween.cancel(m_Fade.gameObject);
        }
        // Fades the background to black at 30% alpha over the same 0.2 s as the scale.
        LeanTween.color(m_Fade, FADE_COLOR, SCALE_TIME);
    }

    /**
     * 閉じる
     */
    void Close() {
        // Ignored while opening, while the error dialog is up, or while a close is already
        // running, so the callback fires at most once per close tween.
        if (m_IsWait) {
            return;
        }

        m_ScrollRect.vertical = false;

        m_IsWait = true;


        // スケール
        if (LeanTween.isTweening(m_ScaleRoot.gameObject)) {
            LeanTween.cancel(m_ScaleRoot.gameObject);
        }
        LeanTween.scale(m_ScaleRoot, new Vector2(0, 1), SCALE_TIME)
            .setEase(LeanTweenType.easeOutBounce)
            .setOnComplete(() => {
                // The callback runs before Destroy, while the dialog object still exists.
                m_IsWait = false;

                if (m_ClosedProc != null) {
                    m_ClosedProc(m_IsAgreeFinish);
                }

                Destroy(gameObject);
            });

        // フェード
        if (LeanTween.isTweening(m_Fade.gameObject)) {
            LeanTween.cancel(m_Fade.gameObject);
        }        
        // Keeps the fade's RGB and drives only the alpha to 0.
        LeanTween.color(m_Fade, new Color(FADE_COLOR.r, FADE_COLOR.g, FADE_COLOR.b, 0.0f), SCALE_TIME);
    }

    /**
     * '同意する'ボタンを押したとき
     */
    public void OnClickAgree() {
        // 今後表示しないかを設定
        string showFlagName = SHOW_FLAG_NAME[(int)m_Type];
        // An empty flag name skips the server call: the warning is logged and the dialog is
        // treated as agreed.
        if (!string.IsNullOrEmpty(showFlagName)) {
            // Asks the server to set the named flag to false. The lambda runs when the response
            // arrives.
            new ConnectSetShowExplanation(showFlagName, false, (ConnectBase connect, ResponseData response) => {
                if (response.result) {
                    m_IsAgreeFinish = true;
                    Close();
                } else {
                    m_IsWait = true;
                    var go = Instantiate(m_CanvasDialogPrefab);
                    // Parents the error dialog next to this popup, with worldPositionStays false,
                    // so it shares the same canvas.
                    go.transform.SetParent(this.transform.parent, false);
                    var canvasDialog = go.GetComponent<CanvasDialog>();
                    canvasDialog.Init(response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
                    canvasDialog.AddFade();
                    canvasDialog.Open();
                    canvasDialog.SetOnClickProc(() => {
                        canvasDialog.Close(() => {
                            m_IsWait = false;
                            Destroy(go);
                        });
                    });
                }
            });
        } else {
            // Reached only for a type whose flag name is empty; agreement is still reported as
            // true.
            Debug.LogWarning("Failed OnClickAgree !!!!! type:" + m_Type);
            m_IsAgreeFinish = true;
            Close();
        }
    }

    /**
     * '同意しない'ボタンを押したとき
     */
    public void OnClickDissent() {
        // Leaves m_IsAgreeFinish false, so the closed callback receives false.
        Close();
    }
    // タイプ
    AGREEMENT_TYPE m_Type = AGREEMENT_TYPE.TENKAITI;
    // 同意したときにtrue
    bool m_IsAgreeFinish = false;
}
