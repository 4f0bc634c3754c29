/*
 * Runs the card sort window. Init prepares the comparer list and the fade overlay, and lays out
 * one CardSortButton per entry of the default button list. Open and Close animate the overlay
 * colour and the window's vertical scale with LeanTween while tracking a VIEW_STATE. Pressing a
 * sort button calls SetSortType, which rebuilds an ordered list of CardSystemInfo comparers with
 * tie-breakers, and then calls the parent callback; callers read the list through
 * GetSortCompareList. Init must run before SetSortType or Open, because they use the list and the
 * overlay that Init sets up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// カードソート画面
/// </summary>
class CardSort : MonoBehaviour
{
    [SerializeField]
    private GameObject m_CardSortButtonPrefab;

    [SerializeField]
    private GameObject m_CanvasButtonPrefab;

    [SerializeField]
    private Canvas m_Canvas;

    [SerializeField]
    private RectTransform m_Rect;            //「ソート」と付いてる大元のRectTransform

    [SerializeField]
    private RectTransform m_WindowRect;      //ソート画面のRectTransform

    [SerializeField]
    private Sprite m_InactiveButtonSprite;

    [SerializeField]
    private Sprite m_InactiveButtonShadowSprite;

    [SerializeField]
    private Sprite m_ActiveButtonSprite;

    [SerializeField]
    private Sprite m_ActiveButtonShadowSprite;

    [SerializeField]
    private Sprite m_CloseButtonSprite;


    /// <summary>
    /// Default layout built once by the static constructor: LARGE size with the ten sort keys from
    /// STRIKE_ASC to COLOR_DESC. Each instance starts from it.
    /// </summary>
    static readonly ButtonList BUTTON_LIST_BASE;

    /// <summary>
    /// Duration, in seconds, of every fade and scale tween in Open and Close.
    /// </summary>
    private const float SCALE_TIME = 0.2f;   //ソート画面の出現・消去イベントのアニメーションにかかる時間


    /// <summary>
    /// String-table keys indexed by (int)SORT_BUTTON, so their order must match the enum from NONE
    /// to COLOR_DESC. InitButton reads button labels from it.
    /// </summary>
    public readonly string[]  BUTTON_LABEL = { "card_sort_button_none", "card_sort_strike_asc", "card_sort_strike_desc",
                                               "card_sort_level_asc", "card_sort_level_desc", "card_sort_card_id_asc",
                                               "card_sort_card_id_desc", "card_sort_power_asc", "card_sort_power_desc",
                                               "card_sort_color_asc", "card_sort_color_desc" };

    /// <summary>
    /// Window heights indexed by (int)SIZE_TYPE, one for each value before LENGTH; the default
    /// LARGE gives a window 540 high.
    /// </summary>
    private readonly float[] SIZE_LIST = { 180.0f, 
                                            280.0f, 
                                            400.0f, 
                                            540.0f };

    /// <summary>
    /// Half-transparent black that the overlay fades to in Open.
    /// </summary>
    private readonly Color FADE_COLOR = new Color(0, 0, 0, 0.5f);

    /// <summary>
    /// Currently chosen key; UpdateButtonSprite shows the button of this type as active. It starts
    /// as NONE.
    /// </summary>
    private SORT_BUTTON m_NowSort;

    //! ソート画面を開いているか、閉じているか
    //! デフォルトは「すでに閉じた状態」
    private VIEW_STATE m_ViewState = VIEW_STATE.CLOSE_DONE;

    //! シーン開始時点のソートの挙動
    private ButtonList m_ButtonList = BUTTON_LIST_BASE;

    //nullでない時はitemList[0]とitemList[1]に入れる中身を、sortが適用されるためにはどうしたらいいか
    //というのを説明するための配列
    private List<Func<CardSystemInfo, CardSystemInfo, int>> m_SortCompareList;

    //! ソートボタンを押した時に親へ渡す処理
    private UnityEngine.Events.UnityAction m_OnClickProc;


    //! ソートボタン群
    List<CardSortButton> m_SortBtnList = new List<CardSortButton>();


    //! 画面外のボタンを触れなくするために黒で塗る部分
    private CustomImage m_FadeImage;
    /// <summary>
    /// The overlay image and this RectTransform both come from this same object in Init, so the
    /// fade tints the whole sort screen's root.
    /// </summary>
    private RectTransform m_FadeRect;

    //子の戻るボタンのスクリプト参照
    private CanvasButton m_CloseButton;

    
    /// <summary>
    /// カードソートボタンの大きさの種類
    /// 1列dでn個, 2列d/2ずつ, 4列d/4ずつ, 6列d/6ずつ
    /// dは140のスプライトの大きさのボタン内に表示する文字列の横幅がちょうどいいサイズの大きさ
    /// </summary>
    public enum SIZE_TYPE
    {
        SINGLE,

        DOUBLE,

        MIDDLE,

        LARGE,

        /// <summary>
        /// Count marker rather than a layout; SIZE_LIST has no entry for it.
        /// </summary>
        LENGTH,
    }

    /// <summary>
    /// カード一覧画面のソートボタンの種類
    /// カードソート・グループ系から確認とったやつ
    /// </summary>
    public enum SORT_BUTTON
    {
        NONE,

        STRIKE_ASC,

        STRIKE_DESC,

        LEVEL_ASC,

        LEVEL_DESC,

        CARD_ID_ASC,

        CARD_ID_DESC,

        POWER_ASC,

        POWER_DESC,

        COLOR_ASC,

        COLOR_DESC,

        /// <summary>
        /// Count marker after the last real key; BUTTON_LABEL has no label at this index.
        /// </summary>
        MAX,
    }

    /// <summary>
    /// ソート画面を開いているか、又は閉じているか
    /// </summary>
    public enum VIEW_STATE
    {
        /// <summary>
        /// CLOSE and OPEN hold while a tween is running; the _DONE values are set only in the tween
        /// completion callbacks.
        /// </summary>
        CLOSE,

        CLOSE_DONE,

        OPEN,

        OPEN_DONE,
    }

    /// <summary>
    /// fieldsortinfo参照
    /// ソート画面挙動を持つインスタンス
    /// </summary>
    public class ButtonList
    {
        //ボタンの配置の仕方

        public SIZE_TYPE m_Size;

        
        public List<SORT_BUTTON> m_List;


        /// <summary>
        /// The parameterless constructor is private, so every ButtonList is created with both a
        /// size and a list.
        /// </summary>
        private ButtonList() { }
        public ButtonList(SIZE_TYPE size, List<SORT_BUTTON> list)
        {
            m_Size = size;
            m_List = list;
        }
    }

    /// <summary>
    /// ソート挙動のデフォルトをstaticで持つ
    /// </summary>
    static CardSort()
    {
        // LARGE places two buttons per line; with ten keys this gives five lines.
        SIZE_TYPE size_type = SIZE_TYPE.LARGE;

        //ボタンに表示する額配列
        List<SORT_BUTTON> sort_list = new List<SORT_BUTTON>();
        sort_list.Add(SORT_BUTTON.STRIKE_ASC);
        sort_list.Add(SORT_BUTTON.STRIKE_DESC);
        sort_list.Add(SORT_BUTTON.LEVEL_ASC);
        sort_list.Add(SORT_BUTTON.LEVEL_DESC);
        sort_list.Add(SORT_BUTTON.CARD_ID_ASC);
        sort_list.Add(SORT_BUTTON.CARD_ID_DESC);
        sort_list.Add(SORT_BUTTON.POWER_ASC);
        sort_list.Add(SORT_BUTTON.POWER_DESC);
        sort_list.Add(SORT_BUTTON.COLOR_ASC);
        sort_list.Add(SORT_BUTTON.COLOR_DESC);

        BUTTON_LIST_BASE = new ButtonList(size_type, sort_list);
    }

    /// <summary>
    /// 常にソート画面を開いた時点が挙動が初期化されるので、次回起動用に
    /// </summary>
    public void Init()
    {
        // 検索順を決めるための配列
        m_SortCompareList = new List<Func<CardSystemInfo, CardSystemInfo, int>>();

        //いっぱいいっぱいまで使うと、canvasのno Group判定にひっかかる？
        m_Canvas.overrideSorting = true;

        //フェード画像
        m_FadeImage = gameObject.GetComponent<CustomImage>();
        // The overlay starts fully transparent and hidden; Open activates it and fades it to
        // FADE_COLOR.
        m_FadeImage.color = new Color(0, 0, 0, 0);
        m_FadeImage.gameObject.SetActive(false);
        m_FadeRect = gameObject.GetComponent<RectTransform>();

        //ウィンドウサイズを設定
        m_WindowRect.sizeDelta = new Vector2(0, SIZE_LIST[(int)m_ButtonList.m_Size]);

        // ボタンを初期化
        InitButton();
    }

    /// <summary>
    /// ソートのボタンをクリックした時の処理
    /// </summary>
    /// <param name="proc">ボタンをクリックしたら実行する処理</param>
    public void SetOnClickSortButton(UnityEngine.Events.UnityAction proc)
    {
        m_OnClickProc = proc;
    }

    /// <summary>
    /// 選択項目の切り替え
    /// </summary>
    public void SetSortType(SORT_BUTTON type)
    {
        // Every comparer is inserted at index 0, so the last one inserted ends up first. For
        // POWER_DESC the final order is Leader desc, Power desc, Color asc, Id asc, Scaned desc,
        // Friend asc, Limited asc. COLOR_ASC gives Color asc, Leader desc, Id asc, then the same
        // last three. CARD_ID_* gives just its id comparer followed by those three.
        m_NowSort = type;

        m_SortCompareList.Clear();

        //未所持はいつも一番後ろ
        m_SortCompareList.Insert(0, CardSystemInfo.CompareLimitedAsc);
        m_SortCompareList.Insert(0, CardSystemInfo.CompareFriendAsc);
        m_SortCompareList.Insert(0, CardSystemInfo.CompareScanedDesc);

        switch (type) {
            case SORT_BUTTON.STRIKE_ASC:
            case SORT_BUTTON.STRIKE_DESC:
            case SORT_BUTTON.LEVEL_ASC:
            case SORT_BUTTON.LEVEL_DESC:
            case SORT_BUTTON.POWER_ASC:
            case SORT_BUTTON.POWER_DESC:
                m_SortCompareList.Insert(0, CardSystemInfo.CompareIdAsc);
                m_SortCompareList.Insert(0, CardSystemInfo.CompareColorAsc);
                break;

            case SORT_BUTTON.COLOR_ASC:
            case SORT_BUTTON.COLOR_DESC:
                m_SortCompareList.Insert(0, CardSystemInfo.CompareIdAsc);
                m_SortCompareList.Insert(0, CardSystemInfo.CompareLeaderDesc);
                break;

            case SORT_BUTTON.CARD_ID_ASC:
            case SORT_BUTTON.CARD_ID_DESC:
                break;

            default:
                // NONE and MAX also reach GetSortCompareFunc below, which returns null, and that
                // null is then placed at the head of the list.
                Debug.LogWarning("OnClickSortButton Type:" + type);
                break;
        }

        m_SortCompareList.Insert(0, GetSortCompareFunc(type));

        // いつでも、リーダー > 項目 > レアリティ > ID の順になるように
        if (type != SORT_BUTTON.CARD_ID_ASC &&
            type != SORT_BUTTON.CARD_ID_DESC &&
            type != SORT_BUTTON.COLOR_ASC &&
            type != SORT_BUTTON.COLOR_DESC) {
            m_SortCompareList.Insert(0, CardSystemInfo.CompareLeaderDesc);
        }
    }

    /// <summary>
    /// ソート画面を開く演出
    /// </summary>
    public void Open(UnityEngine.Events.UnityAction on_complete_proc = null)
    {
        //前の演出をキャンセル
        if (LeanTween.isTweening(m_FadeImage.gameObject)) {
            // This stops a fade still running from Close, whose completion would otherwise hide
            // the overlay after it has been shown again.
            LeanTween.cancel(m_FadeImage.gameObject);
        }

        m_FadeImage.gameObject.SetActive(true);
        LeanTween.color(m_FadeRect, FADE_COLOR, SCALE_TIME).setEase(LeanTweenType.easeOutQuad);

        //演出前のサイズを消去
        m_WindowRect.localScale = new Vector3(1.0f, 0f, 1.0f);

        //本体のアクティブをオンにする
        if (gameObject.activeSelf == false) {
            // The object may have been deactivated at the end of a previous Close, and it must be
            // active for the window and buttons to show.
            gameObject.SetActive(true);
        }

        // Sprites are refreshed on every open so the button for m_NowSort appears active.
        UpdateButtonSprite();

        //演出中の状態に
        m_ViewState = VIEW_STATE.OPEN;

        // The window grows from zero height to full scale over SCALE_TIME. The completion callback
        // snaps the scale to exactly one, sets OPEN_DONE and then runs the optional caller
        // callback.
        LeanTween.scale(m_WindowRect.gameObject, Vector3.one, SCALE_TIME).setEase(LeanTweenType.easeOutQuad).setOnComplete(
            () =>
            {
                m_WindowRect.localScale = Vector3.one;

                //演出完了状態
                m_ViewState = VIEW_STATE.OPEN_DONE;

                if (on_complete_proc != null) {
                    on_complete_proc();
                }
                return;
            }
        );
    }

    /// <summary>
    /// ソート画面を閉じる演出
    /// </summary>
    public void Close(UnityEngine.Events.UnityAction on_complete_proc = null)
    {

        //前の演出をキャンセル
        if (LeanTween.isTweening(m_FadeImage.gameObject)) {
            LeanTween.cancel(m_FadeImage.gameObject);
        }

        // The overlay fades to transparent and is deactivated only once that fade ends.
        LeanTween.color(m_FadeRect, new Color(0, 0, 0, 0), SCALE_TIME).setEase(LeanTweenType.easeOutQuad).setOnComplete(
            () =>
            {
                m_FadeImage.gameObject.SetActive(false);
                return;
            }
        );

        //演出中の状態に
        m_ViewState = VIEW_STATE.CLOSE;

        // The window collapses to zero height. At the end this whole object is deactivated, the
        // state becomes CLOSE_DONE, and the caller's callback runs last.
        LeanTween.scale(m_WindowRect.gameObject, new Vector3(1.0f, 0f, 1.0f), SCALE_TIME).setEase(LeanTweenType.easeOutQuad).setOnComplete(
            () =>
            {
                m_WindowRect.localScale = new Vector3(1.0f, 0f, 1.0f);
                gameObject.SetActive(false);
                m_ViewState = VIEW_STATE.CLOSE_DONE;

                if (on_complete_proc != null) {
                    on_complete_proc();
                }
                return;
            }
        );
    }

    public void UpdateButtonSprite()
    {
        // Before Init, or while the list is still empty, every button gets the inactive sprites.
        // After any SetSortType the list holds at least four entries, so the else branch runs.
        if (m_SortCompareList == null || m_SortCompareList.Count <= 0) {
            foreach (CardSortButton sort_btn in m_SortBtnList) {
                sort_btn.m_ButtonImage.sprite = m_InactiveButtonSprite;
                sort_btn.m_ButtonImageBlink.sprite = m_InactiveButtonShadowSprite;
            }
        }
        else {
            foreach (CardSortButton sort_btn in m_SortBtnList) {

                SORT_BUTTON cur_btn = sort_btn.GetButtonType();

                //現在使っている挙動のボタンは押せない挙動
                var is_active = cur_btn == m_NowSort;

                Sprite button_sprite;
                Sprite shadow_sprite;

                // Only the button whose type equals m_NowSort gets the active pair; every other
                // button gets the inactive pair.
                if (is_active) {
                    button_sprite = m_ActiveButtonSprite;
                    shadow_sprite = m_ActiveButtonShadowSprite;
                }
                else {
                    button_sprite = m_InactiveButtonSprite;
                    shadow_sprite = m_InactiveButtonShadowSprite;
                }
                sort_btn.m_ButtonImage.sprite = button_sprite;
                sort_btn.m_ButtonImageBlink.sprite = shadow_sprite;
            }
        }
    }

    public List<Func<CardSystemInfo, CardSystemInfo, int>> GetSortCompareList()
    {
        // This returns the live list rather than a copy, so the next SetSortType changes what
        // callers already hold.
        return m_SortCompareList;
    }

    /// <summary>
    /// ソートボタン押した時の処理
    /// </summary>
    void OnSortButtonClick(CardSortButton btn )
    {
        // The comparer list is rebuilt before the parent is told, so the parent can read
        // GetSortCompareList right away. The parent callback has no null check, so
        // SetOnClickSortButton must be called before any button is pressed.
        SetSortType(btn.GetButtonType());

        // 親の追加処理。必ずカードソートを開いてる親の処理に渡す
        m_OnClickProc();
    }

    /// <summary>
    /// Collapses the window to zero height up front so the first Open can scale it up.
    /// </summary>
    void Awake()
    {
        //close_buttonがnullでないときの画像
       m_CloseButtonSprite = m_InactiveButtonSprite;

        //演出前のサイズを消去
        m_WindowRect.localScale = new Vector3(1.0f, 0f, 1.0f);
    }

    /// <summary>
    /// ソートボタンを配置する
    /// </summary>
    void InitButton()
    {      
        //ボタンの配置方法
        SIZE_TYPE type = m_ButtonList.m_Size;

        //配置するボタンの数
        int max_row = m_ButtonList.m_List.Count;

        //スプライト内に収める文字列
        StringTable str_table = StringTable.Instance;

        // Buttons are reused by index, and new ones are instantiated under the window only when
        // more are needed, so repeated Init calls do not duplicate buttons.
        for (int row = 0, max = max_row; row < max; ++row) {

            //ソートボタンの種類取得
            var btn = m_ButtonList.m_List[row];

            CardSortButton sort_button = null;

            //必要ボタン数と生成済みボタン数を比較し、ボタン生成する？しない？
            if (row >= m_SortBtnList.Count) {

                //ボタン生成処理      
                //------------------------------------------------
                var sort_btn = UnityEngine.Object.Instantiate(m_CardSortButtonPrefab);
                //ソートプレハブをm_windowを親に生成
                sort_btn.transform.SetParent(m_WindowRect, false);
                //cardsortbuttonpでボタン押したときの処理登録
                sort_button = sort_btn.GetComponent<CardSortButton>();
                // Each new button reports clicks to OnSortButtonClick with itself; that is how its
                // type reaches SetSortType.
                sort_button.SetOnClickProc(OnSortButtonClick);
                m_SortBtnList.Add(sort_button);
                //------------------------------------------------
            }
            else {
                //生成済みの場合のボタン参照取得
                sort_button = m_SortBtnList[row];

                if (sort_button.gameObject.activeSelf == false) {
                    sort_button.gameObject.SetActive(true);
                }
            }

            //ボタン内のテキスト設定
            sort_button.SetSortButton(btn, str_table.GetText(BUTTON_LABEL[(int)btn]));

            //ボタンの座標を設定
            //-------------------------
            Vector2 pos = Vector2.zero;
            switch (type) {
                // A single line centred on zero. For four buttons the offset is -1.5, giving x at
                // -1.5, -0.5, 0.5 and 1.5 button widths.
                case SIZE_TYPE.SINGLE:
                    //単体同士の距離
                    var display_offset = (max_row - 1) * -0.5f; 

                    //1列のセンターに持ってくるための幅y、単体のx値 * ボタンの配置で設定したインデックス
                    pos.x = (display_offset + row) * sort_button.m_ButtonImageRect.sizeDelta.x;

                    break;
                case SIZE_TYPE.DOUBLE:
                    // Each line holds ceil(count/2) buttons, on two lines unless that is one per
                    // line. For five buttons: three per line, x at -1, 0, 1 widths, y +0.5 height
                    // for indices 0 to 2 and -0.5 for indices 3 and 4.
                    int row_num1 = max_row / 2;

                    if (max_row % 2 != 0) {
                        row_num1++;
                    }

                    //1列に並べるボタンの数
                    var column_num1 = 2;
                    if (row_num1 <= 1) {
                        column_num1 = 1;
                    }

                    //何段目に所属するか
                    var column_index1 = row / row_num1;

                    //現在のボタンが横n列のうちどこに所属するか
                    float anchor_offset1 = (row_num1 - 1) * -0.5f;
                    float pos_offset1 = ((column_num1 - 1) * 0.5f);

                    pos.x = (anchor_offset1 + row % row_num1) * sort_button.m_ButtonImageRect.sizeDelta.x;
                    pos.y = (pos_offset1 - column_index1) * sort_button.m_ButtonImageRect.sizeDelta.y;


                    break;
                case SIZE_TYPE.MIDDLE:
                case SIZE_TYPE.LARGE:
                    // Two buttons per line and ceil(count/2) lines. The default ten buttons use x
                    // at -0.5 and 0.5 widths and y at 2, 1, 0, -1, -2 heights, centred on zero.
                    int row_num = 2;
                    int column_num = max_row / row_num;
                    if (max_row % row_num != 0) {
                        column_num++;
                    }

                    //何段目に所属するか
                    var column_index = row / row_num;
                    
                    //現在のボタンが横n列のうちどこに所属するか
                    float anchor_offset = (row_num - 1) * -0.5f;
                    float pos_offset = ((column_num - 1) * 0.5f);

                    pos.x = (anchor_offset + row % row_num) * sort_button.m_ButtonImageRect.sizeDelta.x;
                    pos.y = (pos_offset - column_index) * sort_button.m_ButtonImageRect.sizeDelta.y;
                    break;
            }
            // The position goes onto the button's image RectTransform, whose size also served as
            // the grid step above.
            sort_button.m_ButtonImageRect.anchoredPosition = pos;
            //-------------------------
        }

        //使わなくなったボタンを無効化する
        for (int row = max_row, max = m_SortBtnList.Count; row < max; ++row) {
            // Extra buttons stay instantiated but hidden; the reuse branch above reactivates them
            // if the list grows again.
            m_SortBtnList[row].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ListViewSortData1の要素参照
    /// 挙動インスタンスから探索順を格納する列を作る
    /// </summary>
    private Func<CardSystemInfo, CardSystemInfo, int> GetSortCompareFunc(SORT_BUTTON type)
    {
        // Maps each key to its single comparer; NONE and MAX log a warning and return null.
        switch (type) {
            case SORT_BUTTON.STRIKE_ASC:
                return CardSystemInfo.CompareStrikeAsc;
            case SORT_BUTTON.STRIKE_DESC:
                return CardSystemInfo.CompareStrikeDesc;
            case SORT_BUTTON.LEVEL_ASC:
                return CardSystemInfo.CompareLevelAsc;
            case SORT_BUTTON.LEVEL_DESC:
                return CardSystemInfo.CompareLevelDesc;
            case SORT_BUTTON.CARD_ID_ASC:
                return CardSystemInfo.CompareIdAsc;
            case SORT_BUTTON.CARD_ID_DESC:
                return CardSystemInfo.CompareIdDesc;
            case SORT_BUTTON.POWER_ASC:
                return CardSystemInfo.ComparePowerAsc;
            case SORT_BUTTON.POWER_DESC:
                return CardSystemInfo.ComparePowerDesc;
            case SORT_BUTTON.COLOR_ASC:
                return CardSystemInfo.CompareColorAsc;
            case SORT_BUTTON.COLOR_DESC:
                return CardSystemInfo.CompareColorDesc;

            default:
                Debug.LogWarning("Failed GetSortFunc !!!!! type:" + type);
                return null;
        }
    }
}
