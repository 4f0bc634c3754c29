/*
 * Shows a popup window listing the names stored in FriendNameManager.data as a three-column grid
 * of buttons, with a count label and a close button below the grid. Init sets up the fade image
 * and calls InitButton, which rebuilds the buttons and computes the window height and control
 * positions that Init and DeleteBtn then apply. Open and Close tween the window's vertical scale
 * with LeanTween, fade the background on the main instance, and track progress in m_ViewState. A
 * button press on the main instance opens a FriendNameSub child with that button's text, created
 * on first use; on any other instance it runs the stored m_OnClickProc instead. The button whose
 * text equals m_SelectStr is drawn with the inactive sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// フレンド名称のメニュー
/// </summary>
public class FriendName : MonoBehaviour
{
    //アタッチしたprefab
    [SerializeField] private GameObject m_FriendNamePrefab;
    /// <summary>
    /// Instantiated on the first button press in OnSearchButtonClick and reused after that.
    /// </summary>
    [SerializeField] private GameObject m_FriendNameSubPrefab;
    [SerializeField] private GameObject m_FriendNameButtonPrefab;
    /// <summary>
    /// Instantiated once by SetScroll and parented to m_WindowRect; later enabling calls reactivate
    /// and refresh the same object.
    /// </summary>
    [SerializeField] private GameObject m_FriendNameScrollPrefab;
    [SerializeField] private GameObject m_CanvasToggleTextPrefab;
    [SerializeField] private Canvas m_Canvas;
    [SerializeField] private RectTransform m_Rect;
    /// <summary>
    /// Open and Close tween its Y scale between 0 and 1, and its height comes from m_WindowHeight;
    /// buttons are parented here.
    /// </summary>
    [SerializeField] private RectTransform m_WindowRect;
    /// <summary>
    /// Ordinary buttons get the active pair; the button whose text equals m_SelectStr gets the
    /// inactive pair.
    /// </summary>
    [SerializeField] private Sprite m_ActiveButtonSprite;
    [SerializeField] private Sprite m_ActiveButtonShadowSprite;
    [SerializeField] private Sprite m_InactiveButtonSprite;
    [SerializeField] private Sprite m_InactiveButtonShadowSprite;
    [SerializeField] private CanvasButton m_CloseButton;
    [SerializeField] private Text m_NumText;

    private const int CATEGORY_MAX = 10; //属性項目の数
    /// <summary>
    /// x is the spacing between column centers and y the row height, used both for the window
    /// height and for button positions.
    /// </summary>
    public readonly Vector2 BUTTON_SIZE = new Vector2(340f, 80f);
    /// <summary>
    /// Added to the total row height in InitButton; half the header is also kept free at the top
    /// when buttons are placed.
    /// </summary>
    public const float WINDOW_HEADER = 50f;
    public const float WINDOW_FOOTER = 120f;
    /// <summary>
    /// Shown as the limit beside FriendNameManager.data.Count in the count label.
    /// </summary>
    public const int MAX_NUM = 12;

    /// <summary>
    /// UpdateSearchButton casts a button index to this enum for the label, so index 0 gives LEVEL
    /// and 2 gives SKILL; indexes past 9 have no named member and ToString yields the number.
    /// </summary>
    public enum CATEGORY
    {
        LEVEL,     //レベル
        STRIKE,    //カード枚数
        SKILL,     //スキル
        COOPERATION, //協力スキル
        FEATURE,   //特徴
        CARD_TYPE,  //カードタイプ
        AGE,       //年代
        COLOR,     //色
        CHARACTER, //キャラクター
        CONDITION_CLEAR,//条件クリア
    }

    /// <summary>
    /// Keys of the search and condition dictionaries; ClearCondtions gives every member an empty
    /// condition list.
    /// </summary>
    public enum PARAM
    {
        LEVEL,
        STRIKE,
        SKILL,
        COOPERATION,
        FEATURE,
        CARD_TYPE,
        FRIEND_CARD, //フレンドカード
        TIME_LIMITED, //期間限定
        AGE,
        COLOR,
        CHARACTER
    }

    /// <summary>
    /// Holds a color id with the text and shadow colors passed to FriendNameButton.SetSearchButton.
    /// </summary>
    public class TextColorSet
    {
        public string m_ColorId;
        public Color m_TextColor;
        public Color m_ShadowColor;

        private TextColorSet()
        {
        }

        public TextColorSet(string color_id, Color text, Color shadow)
        {
            m_ColorId = color_id;
            m_TextColor = text;
            m_ShadowColor = shadow;
        }
    }

    /// <summary>
    /// Fallback when COLOR_LIST has no entry with the requested id: white text with a
    /// half-transparent black shadow.
    /// </summary>
    public static readonly TextColorSet DEFAULT_COLOR = new TextColorSet("0",
        new Color(1f, 1f, 1f, 1f),
        new Color(0f, 0f, 0f, 0.5f));

    /// <summary>
    /// Searched by m_ColorId in UpdateSearchButton.
    /// </summary>
    public static readonly List<TextColorSet> COLOR_LIST = new List<TextColorSet>()
    {
        new TextColorSet("1", new Color(0.85f, 0f, 0f),
            new Color(0f, 0f, 0f, 0.5f)),
        new TextColorSet("2", new Color(0f, 0.39f, 0.82f),
            new Color(0f, 0f, 0f, 0.5f)),
        new TextColorSet("3", new Color(0f, 0.7f, 0.13f),
            new Color(0f, 0f, 0f, 0.5f)),
        new TextColorSet("4", new Color(1f, 0.9f, 0.06f),
            new Color(0f, 0f, 0f, 0.5f)),
    };

    /// <summary>
    /// Duration in seconds of both the window scale tween and the background fade.
    /// </summary>
    private const float SCALE_TIME = 0.2f; //拡大にかかる時間

    /// <summary>
    /// Open sets OPEN and then OPEN_DONE when its tween completes; Close sets CLOSE and then
    /// CLOSE_DONE.
    /// </summary>
    private VIEW_STATE m_ViewState = VIEW_STATE.CLOSE_DONE;
    private CATEGORY m_ViewCategory; //現在表示している属性項目
    private int m_ButtonNum = 0; //表示しているボタン個数
    /// <summary>
    /// Reset to 3 in InitButton and used both for the row count and for button placement.
    /// </summary>
    private int m_ColumnNum = 3; //列数
    /// <summary>
    /// This and the next two values are computed in InitButton and applied to the window, close
    /// button and count label by Init and DeleteBtn.
    /// </summary>
    private float m_WindowHeight = 0;
    private float m_CloseButtonPosY = 0f;
    private float m_NumTextPosY = 0;
    /// <summary>
    /// Compared with button text by exact string equality to decide which button is shown selected.
    /// </summary>
    private string m_SelectStr;

    /// <summary>
    /// Passed on to FriendNameSub.Init.
    /// </summary>
    private MenuStateBattleFriendCodeInput m_MenuStateBattleFriendCodeInput = null; //参照する画面

    //---- 画面 ----
    private FriendName m_MainInstance = null; //属性一覧のインスタンス
    /// <summary>
    /// Open hides it if it is active.
    /// </summary>
    private FriendNameSub m_SubInstance = null; //属性カードのインスタンス
    private FriendNameScroll m_FriendNameScroll;
    /// <summary>
    /// Kept index-aligned with m_BtnObjectList; GetButton appends to both and InitButton destroys
    /// and clears both.
    /// </summary>
    private List<FriendNameButton> m_SearchBtnList = new List<FriendNameButton>(); //属性選択ボタンのプール
    private List<GameObject> m_BtnObjectList = new List<GameObject>();

    //一画面につき一個しか必要としないもの。m_Mainnstance内だけで参照する前提で扱っています。
    private MainInstancePropety m_MainProp
    {
        // Builds the bag on first access with empty collections and one empty condition list per
        // PARAM; callers reach it as m_MainInstance.m_MainProp.
        get
        {
            if (mainprop == null)
            {
                mainprop = new MainInstancePropety();
                mainprop.m_TargetCardList = new List<CardSystemInfo>();
                mainprop.m_SearchItemDic = new Dictionary<PARAM, List<string>>();
                mainprop.m_CheckConditionDic = new Dictionary<PARAM, List<string>>();
                mainprop.ClearCondtions();
            }

            return mainprop;
        }
    }

    /// <summary>
    /// State held only by the main instance: the click callback, the fade image and its rect, and
    /// the candidate and condition collections.
    /// </summary>
    private class MainInstancePropety
    {
        public UnityAction m_OnClickProc;
        public CustomImage m_FadeImage = null; //フェードイメージ
        public RectTransform m_FadeRect = null; //フェードイメージ
        public CanvasToggleText m_ToggleText = null; //何のボタンを押したのかわかるようにする表示
        public List<CardSystemInfo> m_TargetCardList = null; //リストの候補
        public Dictionary<PARAM, List<string>> m_SearchItemDic = null; //リスト内の候補
        public Dictionary<PARAM, List<string>> m_CheckConditionDic = null; //チェックされている条件

        /// <summary>
        /// Ensures every PARAM key exists and is empty; existing lists are cleared in place rather
        /// than replaced, so any reference to them sees the empty list.
        /// </summary>
        public void ClearCondtions()
        {
            foreach (PARAM param in Enum.GetValues(typeof(PARAM)))
            {
                if (m_CheckConditionDic.ContainsKey(param) == false)
                {
                    m_CheckConditionDic[param] = new List<string>();
                }
                else
                {
                    m_CheckConditionDic[param].Clear();
                }
            }
        }
    }

    private MainInstancePropety mainprop = null;

    public enum VIEW_STATE
    {
        CLOSE, CLOSE_DONE, OPEN, OPEN_DONE
    }

    /// <summary>
    /// Target of the fade-in, black at half alpha; Close fades to alpha 0.
    /// </summary>
    private readonly Color FADE_COLOR = new Color(0, 0, 0, 0.5f);
    private readonly Vector2 TOGGLE_OFS = new Vector2(250, -7);


    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(MenuStateBattleFriendCodeInput menu)
    {
        m_MenuStateBattleFriendCodeInput = menu;

        // With no prefab assigned, a copy of this object is made, parented under it and
        // deactivated.
        if (m_FriendNamePrefab == null)
        {
            m_FriendNamePrefab = GameObject.Instantiate(base.gameObject);
            m_FriendNamePrefab.transform.SetParent(this.transform, false);
            m_FriendNamePrefab.SetActive(false);
        }

        // InitButton reads m_MainInstance.m_MainProp, so this must be assigned before InitButton
        // runs.
        m_MainInstance = this;
        m_Canvas.overrideSorting = true;
        // The fade image is this object's own CustomImage, made transparent and hidden until Open
        // fades it in.
        m_MainProp.m_FadeImage = base.gameObject.GetComponent<CustomImage>();
        m_MainProp.m_FadeImage.color = new Color(0, 0, 0, 0);
        m_MainProp.m_FadeImage.gameObject.SetActive(false);
        m_MainProp.m_FadeRect = base.gameObject.GetComponent<RectTransform>();

        //表示数の計算
        InitButton();

        //数の表示
        m_NumText.rectTransform.anchoredPosition = new Vector2(350f, m_NumTextPosY);
        // Fills the count label with the number of stored names and MAX_NUM.
        m_NumText.text = StringTable.Instance.GetFormat("menu_friend_code_input_num", FriendNameManager.data.Count, MAX_NUM);
        //window領域サイズ
        m_WindowRect.sizeDelta = new Vector2(0f, m_WindowHeight);

        //close
        m_CloseButton.SetTextFromStringTable("word_close");
        // Uses the Y position InitButton just computed.
        m_CloseButton.m_Rect.anchoredPosition = new Vector2(0f, m_CloseButtonPosY);
    }

    /// <summary>
    /// サブシーンが押された時のコールバック設定
    /// </summary>
    /// <param name="proc"></param>
    public void SetOnClickSearchButton(UnityAction proc)
    {
        // The callback lives on the main instance; OnClickClose and clicks on a non-main instance
        // invoke it, so it must be set before either happens.
        m_MainInstance.m_MainProp.m_OnClickProc = proc;
    }

    //---- 開く処理 ----

    public void Open(string select_str, UnityAction on_complete_proc = null )
    {
        // Hides a visible sub window and resets any scroll view to the top and to rest before
        // showing.
        m_SelectStr = select_str;
        if (m_SubInstance != null && m_SubInstance.gameObject.activeSelf == true) m_SubInstance.gameObject.SetActive(false);
        if (m_FriendNameScroll != null)
        {
            m_FriendNameScroll.m_CustomScrollRect.verticalScrollbar.value = 1;
            m_FriendNameScroll.m_ContentRect.anchoredPosition = Vector2.zero;
            m_FriendNameScroll.m_CustomScrollRect.velocity = Vector2.zero;
        }
        
        //黒いback ground OBJ
        if (this == m_MainInstance)
        {
            // A running fade is cancelled so the new fade starts from the current color with no
            // competing tween.
            if (LeanTween.isTweening(m_MainProp.m_FadeImage.gameObject))
            {
                LeanTween.cancel(m_MainProp.m_FadeImage.gameObject);
            }

            m_MainProp.m_FadeImage.gameObject.SetActive(true);
            LeanTween.color(m_MainProp.m_FadeRect, FADE_COLOR, SCALE_TIME).setEase(LeanTweenType.easeOutCubic);
        }

        LeanTween.cancel(m_WindowRect.gameObject);
        // The window always starts collapsed so the tween grows it from zero height.
        m_WindowRect.localScale = new Vector3(1f, 0f, 1f); //初期スケール
        if (this.gameObject.activeSelf == false) this.gameObject.SetActive(true);
        //画面遷移
        m_ViewState = VIEW_STATE.OPEN;
        // OPEN_DONE and on_complete_proc wait for the tween to end; the scale is also set to
        // exactly one there.
        LeanTween.scale(m_WindowRect.gameObject, Vector3.one, SCALE_TIME).setEase(LeanTweenType.easeOutCubic).setOnComplete(
           () =>
           {
               m_WindowRect.localScale = Vector3.one;
               m_ViewState = VIEW_STATE.OPEN_DONE;

               if (on_complete_proc != null)
               {
                   on_complete_proc.Invoke();
               }
           });

        //ボタンのテキストやスプライト変更
        UpdateButtonSprite();
    }

    /// <summary>
    /// 閉じる処理
    /// </summary>
    public void Close(UnityAction on_complete_proc = null)
    {
        // State changes to CLOSE at once; the object is deactivated only when the scale tween
        // completes.
        m_ViewState = VIEW_STATE.CLOSE;
        //黒い back ground OBJ
        if (this == m_MainInstance)
        {
            if (LeanTween.isTweening(m_MainProp.m_FadeImage.gameObject))
            {
                LeanTween.cancel(m_MainProp.m_FadeImage.gameObject);
            }

            // Fades to transparent, then hides the fade object so it stops covering the screen.
            LeanTween.color(m_MainProp.m_FadeRect, new Color(0, 0, 0, 0), SCALE_TIME).setEase(LeanTweenType.easeOutCubic).setOnComplete(
                ()=>
                {
                    m_MainProp.m_FadeImage.gameObject.SetActive(false);
                });
        }

        LeanTween.scale(m_WindowRect.gameObject, new Vector3(1f, 0f, 1f), SCALE_TIME).setEase(LeanTweenType.easeOutCubic).setOnComplete(
            () =>
            {
                m_WindowRect.localScale = new Vector3(1f, 0f, 1f);
                // Deactivating here means a later Open must reactivate the object, which Open
                // does.
                this.gameObject.SetActive(false);
                m_ViewState = VIEW_STATE.CLOSE_DONE;

                if (on_complete_proc != null)
                {
                    on_complete_proc.Invoke();
                }
            });
    }

    /// <summary>
    /// ボタンのスプライト更新
    /// </summary>
    public void UpdateButtonSprite()
    {
        // Only the button whose text matches m_SelectStr gets the inactive sprites; with
        // m_SelectStr "abc", every other button gets the active ones.
        for (int i = 0; i < m_SearchBtnList.Count; ++i)
        {
            if( m_SearchBtnList[i].m_Text.text == m_SelectStr )
            { 
                m_SearchBtnList[i].m_ButtonImage.sprite = m_InactiveButtonSprite;
                m_SearchBtnList[i].m_ButtonImageBlink.sprite = m_InactiveButtonShadowSprite;
            }
            else
            {
                m_SearchBtnList[i].m_ButtonImage.sprite = m_ActiveButtonSprite;
                m_SearchBtnList[i].m_ButtonImageBlink.sprite = m_ActiveButtonShadowSprite;
            }
        }
    }

    //---- 条件指定フレンド名 ----

    /// <summary>
    /// ボタン削除処理
    /// </summary>
    public void DeleteBtn(string text)
    {
        // Removes the name and saves, then rebuilds the buttons and reapplies the window height,
        // close button and count label in the same way as Init.
        FriendNameManager.Delete(text);
        FriendNameManager.Save();

        InitButton();
        m_WindowRect.sizeDelta = new Vector2(0f, m_WindowHeight);
        m_CloseButton.m_Rect.anchoredPosition = new Vector2(0f, m_CloseButtonPosY);
        m_NumText.rectTransform.anchoredPosition = new Vector2(350f, m_NumTextPosY);
        m_NumText.text = StringTable.Instance.GetFormat("menu_friend_code_input_num", FriendNameManager.data.Count, MAX_NUM);
    }

    /// <summary>
    /// Records the choice and recolors the buttons, then closes through OnClickClose, which on the
    /// main instance runs the stored callback.
    /// </summary>
    public void SetString(string text)
    {
        m_SelectStr = text;
        UpdateButtonSprite();
        OnClickClose();
    }

    //---- リストのボタン管理用 ----

    /// <summary>
    /// 属性一覧ボタンが選択された時のコールバック
    /// </summary>
    /// <param name="btn">押されたボタン</param>
    private void OnSearchButtonClick(FriendNameButton btn)
    {
        // The main instance opens the sub window; any other instance hands control back through
        // the main instance's callback.
        var is_main = (m_MainInstance == this);
        if (is_main)
        {
            //条件が渡される
            var condition = btn.GetConditionParameter();

            //インスタンスがなかったら生成
            if (m_SubInstance == null)
            {
                // The prefab is active only for the Instantiate call, so the clone starts active
                // while the prefab stays inactive.
                m_FriendNameSubPrefab.SetActive(true);
                var add_obj = GameObject.Instantiate(m_FriendNameSubPrefab);
                m_FriendNameSubPrefab.SetActive(false);
                m_SubInstance = add_obj.GetComponent<FriendNameSub>();

                //位置の設定
                m_SubInstance.m_Rect.anchoredPosition3D = new Vector3(0f, 0f, -10f);
                // Parented under the window without keeping world position, at z -10, with
                // overrideSorting off so it sorts within this canvas.
                m_SubInstance.m_Rect.transform.SetParent(m_WindowRect, false);
                m_SubInstance.m_Canvas.overrideSorting = false;
                m_SubInstance.Init(m_MenuStateBattleFriendCodeInput, this);
                // The sub window's own button callback just closes it.
                m_SubInstance.SetOnClickSearchButton( () =>
                {
                    m_SubInstance.Close();
                });
            }

            if(m_SubInstance.gameObject.activeSelf == false) m_SubInstance.gameObject.SetActive(true);
            // Opens the sub window with the pressed button's text as its selection.
            m_SubInstance.Open( btn.m_Text.text );
        }
        else
        {
            // Non-main instances run the main instance's stored callback instead of opening
            // anything.
            m_MainInstance.m_MainProp.m_OnClickProc();                      //サブシーンも1つしかない前提で扱っているのでコールバック呼んだらそのサブシーン閉じてメイン戻ってもらう
        }
    }

    /// <summary>
    /// Closeボタンが押された時のコールバック
    /// </summary>
    public void OnClickClose()
    {
        // On the main instance, closing runs the same stored callback used for sub-window clicks.
        if (m_MainInstance == this)
        {
            //どっちも同じ処理なのでSubInstanceのClose使いまわす
            m_MainInstance.m_MainProp.m_OnClickProc();
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// 属性一覧の表示が完了した時
    /// </summary>
    void CompleteOpenProc()
    {
        // True beyond 12 buttons (3 columns times 4 rows); scrolling is turned on only here
        // because SetScroll leaves it off.
        if (IsNeedScroll(m_ViewCategory, m_ButtonNum))
        {
            m_FriendNameScroll.m_CustomScrollRect.vertical = true;		// スクロール可能にするが、表示後である必要がある。
        }
    }
    //---- 基盤 ----

    void Awake()
    {
        // Starts collapsed so the window is not shown at full size before the first Open.
        m_WindowRect.localScale = new Vector3(1f, 0f, 1f);
    }

    /// <summary>
    /// ボタンの初期化
    /// </summary>
    private void InitButton()
    {
        // Destroys every previously created button and empties both pools, so each rebuild
        // instantiates fresh buttons through GetButton.
        for (int i = 0; i < m_BtnObjectList.Count; i++) { Destroy(m_BtnObjectList[i]); }
        m_BtnObjectList.Clear();
        m_SearchBtnList.Clear();

        var is_main = (m_MainInstance == this);
        var inst = m_MainInstance.m_MainProp;
        //候補を取得
        List<string> item_list = new List<string>();
        // Copies the stored names so indexes match FriendNameManager.data during the rebuild.
        for (int i = 0; i < FriendNameManager.data.Count; i++)
        {
            item_list.Add(FriendNameManager.data[i]);
        }

        var str_table = StringTable.Instance;
        m_ButtonNum = item_list.Count;                //打鍵中のキーワード含めたボタンの数

        //行数の計算
        var row = 0;
        var is_scroll = false;
        m_ColumnNum = 3;
        // Rows are buttons divided by columns, rounded up: 7 names give 2 plus 1 for the
        // remainder, so 3 rows and a height of 3*80 + 120 + 50 = 410.
        row = m_ButtonNum / m_ColumnNum;
        if (m_ButtonNum % m_ColumnNum != 0)
        {
            row += 1;
        }
        m_WindowHeight = row * BUTTON_SIZE.y;
        m_WindowHeight += WINDOW_FOOTER + WINDOW_HEADER;

        //Closeの座標位置の調整
        m_CloseButtonPosY = (m_WindowHeight * -0.5f) + 60f;
        m_CloseButtonPosY += 15f;
        m_NumTextPosY = m_CloseButtonPosY;
        m_NumTextPosY -= 15f;

        //ボタンの設定
        for (int i = 0, max_num = m_ButtonNum; i < max_num; ++i)
        {
            var btn = GetButton(i);
            // Each button is placed now, and the one whose name equals m_SelectStr is drawn
            // selected.
            UpdateSearchButton(i, btn, true, item_list[i] == m_SelectStr);				// 同期的表示
        }
    }

    //---- FriendNameScroll関係 ----

    /// <summary>
    /// Scroll初期化の設定
    /// </summary>
    private void SetScroll(bool enable, int line_num = 0)
    {
        //スクロール領域にするか
        if (enable)
        {
            //既にあるかどうか
            var need_init = (m_FriendNameScroll == null);
            // The first enabling call creates the scroll view and runs Init; later calls
            // reactivate it and only refresh its items.
            if (need_init)
            {
                var add_obj = GameObject.Instantiate(m_FriendNameScrollPrefab);
                add_obj.transform.SetParent(m_WindowRect, false);
                m_FriendNameScroll = add_obj.GetComponent<FriendNameScroll>();
                // Items per row come from GetColumn, which matches the grid's column count.
                m_FriendNameScroll.m_InfiniteScroll.m_instantateItemPerpendicularCount = GetColumn(m_ViewCategory);
            }
            else
            {
                m_FriendNameScroll.gameObject.SetActive(true);
            }

            //コールバック設定
            m_FriendNameScroll.SetBtnUpdateProc(UpdateScrollItem);

            //一括で処理
            if (need_init)
            {
                m_FriendNameScroll.Init();
            }
            else
            {
                m_FriendNameScroll.RefreshItem();
            }


            // Scroll items report clicks through the same handler as grid buttons.
            m_FriendNameScroll.SetClickProc(OnSearchButtonClick);
            // line_num sizes the content area before the position is reset to the top.
            m_FriendNameScroll.ContentSizeStretch(line_num);
            m_FriendNameScroll.m_CustomScrollRect.verticalScrollbar.value = 1f;
            m_FriendNameScroll.m_ContentRect.anchoredPosition = Vector2.zero;
            m_FriendNameScroll.m_CustomScrollRect.velocity = Vector2.zero;
            m_FriendNameScroll.m_CustomScrollRect.vertical = false;		// スクロールは完了後に有効化する。
            // スクロール可能にするのは表示完了後。
        }
        else if (m_FriendNameScroll != null && m_FriendNameScroll.gameObject.activeSelf == true)
        {
            // Disabling only hides an existing, active scroll view; it is never destroyed.
            m_FriendNameScroll.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 属性一覧で表示する列数
    /// </summary>
    private int GetColumn(CATEGORY category)
    {
        // Returns 3 for every category.
        return 3;
    }

    /// <summary>
    /// FriendNameScrollを使用するか
    /// </summary>
    private bool IsNeedScroll(CATEGORY category, int btn_num)
    {
        // True past four full rows, e.g. 13 buttons with 3 columns, since 13 > 12.
        return btn_num > GetColumn(category) * 4;
    }

    private FriendNameButton GetButton(int idx)
    {
        FriendNameButton btn = null;
        // An index past the pool creates a button wired to OnSearchButtonClick and appends it to
        // both lists; otherwise the pooled button is reactivated. Right after InitButton clears
        // the pools, every call creates a new button.
        if (idx >= m_SearchBtnList.Count)
        {
            var add_obj = GameObject.Instantiate(m_FriendNameButtonPrefab);
            add_obj.transform.SetParent(m_WindowRect, false);
            btn = add_obj.GetComponent<FriendNameButton>();
            btn.SetOnClickProc(OnSearchButtonClick);
            m_SearchBtnList.Add(btn);
            m_BtnObjectList.Add(add_obj);
        }
        else
        {
            btn = m_SearchBtnList[idx];
            if (btn.gameObject.activeSelf == false) btn.gameObject.SetActive(true);
        }

        return btn;
    }

    /// <summary>
    /// スクロール内のコンテンツアイテム更新
    /// </summary>
    private void UpdateScrollItem(int idx, FriendNameButton btn)
    {
        // A negative index, or one at or past the CHARACTER candidate count in m_SearchItemDic,
        // hides the item; others are refreshed without repositioning or selection.
        var is_deactive = false;
        var _params = ConvertCategoryToParameter(m_ViewCategory);
        is_deactive = idx < 0;
        for (int i = 0, len = _params.Count; i < len && !is_deactive; ++i)
        {
            var max_num = m_MainInstance.m_MainProp.m_SearchItemDic[_params[0]].Count;
            is_deactive = idx >= max_num;
        }
        if (is_deactive)
        {
            btn.gameObject.SetActive(false);
        }
        else
        {
            UpdateSearchButton(idx, btn, false, false);
        }
    }

    //---- SearchButtonの処理 ----

    /// <summary>
    /// ボタンの情報更新処理
    /// </summary>
    /// <param name="idx">配列インデックス</param>
    /// <param name="btn">ボタン情報</param>
    /// <param name="calc_position">表示位置の計算するかどうか</param>
    /// <param name="is_select">選択中かどうか</param>
    private void UpdateSearchButton(int idx, FriendNameButton btn, bool calc_position, bool is_select)
    {
        // Reactivated first, since scroll updates may have hidden it.
        if (btn.gameObject.activeSelf == false) btn.gameObject.SetActive(true);

        //値の更新
        CATEGORY category = CATEGORY.LEVEL;
        var btn_text = string.Empty;
        var param_text = string.Empty;
        var set_color_id = string.Empty;
        // The label is the index cast to CATEGORY, so idx 2 gives "SKILL", while the parameter
        // text is the stored name at the same index.
        category = (CATEGORY)idx;
        btn_text = ((CATEGORY)idx).ToString();
        param_text = FriendNameManager.data[idx];

        //文字色情報の取得
        TextColorSet color_set = COLOR_LIST.Find((color) => { return color.m_ColorId == set_color_id; });
        if (color_set == null)
        {
            color_set = DEFAULT_COLOR;
        }

        // Passes the category, label, name and colors to the button.
        btn.SetSearchButton(category, btn_text, param_text, color_set);


        //スプライトの選択
        var btn_sprite = m_ActiveButtonSprite;
        var shadow_sprite = m_ActiveButtonShadowSprite;

        // A selected button gets the inactive sprite pair.
        if (is_select)
        {
            btn_sprite = m_InactiveButtonSprite;
            shadow_sprite = m_InactiveButtonShadowSprite;
        }

        btn.m_ButtonImage.sprite = btn_sprite;
        btn.m_ButtonImageBlink.sprite = shadow_sprite;

        if (calc_position)
        {
            //位置調整
            Vector2 pos = Vector2.zero;
            // Columns center on x=0: with 3 columns start_x is -1, so idx 4 is column 1, row 1,
            // giving x = 0; with height 410, y = 205 - 25 - 1.5*80 = 60.
            var row = idx / m_ColumnNum;

            var start_x = ((m_ColumnNum - 1) * -0.5f);

            var start_y = (m_WindowHeight * 0.5f);

            start_y -= WINDOW_HEADER * 0.5f; //ヘッダー

            pos.x = (start_x + (idx % m_ColumnNum)) * BUTTON_SIZE.x;
            pos.y = start_y - ((row + 0.5f) * BUTTON_SIZE.y);


            // Only the button image rect moves; the button's own transform stays where it was.
            btn.m_ButtonImageRect.anchoredPosition = pos;
        }
    }

    //---- その他 ----

    /// <summary>
    /// ボタンのidxから配列のidxに変換
    /// </summary>
    private void ConvertButtonIdxToParamIdx(ref PARAM result_param, ref int result_idx, CATEGORY category, int idx)
    {
        // Maps a flat index across the category's candidate lists, taken in order, to a param and
        // an index: lists of 3 and 5 with idx 4 skip the first and give the second param with
        // index 1. One param passes the index through unchanged. Out-of-range input only logs a
        // warning, and result_param keeps its incoming value if no list matches.
        Dictionary<PARAM, List<string>> dic = m_MainInstance.m_MainProp.m_SearchItemDic;
        List<PARAM> _params = ConvertCategoryToParameter(category);
        if (_params.Count == 1)
        {
            result_param = _params[0];
        }
        else
        {
            List<int> num_list = new List<int>();
            var sum_len = 0;
            foreach (PARAM param in _params)
            {
                int len = dic[param].Count;
                num_list.Add(len);
                sum_len += len;
            }
            if (idx >= sum_len)
            {
                Debug.LogWarning("Failed ConvertButtonIdxToParamIdx !!!!! category:" + category + " idx:" + idx + " _params:" + _params);
            }

            sum_len = 0;
            for (int i = 0, max_num = num_list.Count; i < max_num; ++i)
            {
                int len = num_list[i];

                if (idx - sum_len < len)
                {
                    result_param = _params[i];
                    idx -= sum_len;
                    break;
                }
                else
                {
                    sum_len += len;
                }
            }
        }
        result_idx = idx;
        if (result_idx >= dic[result_param].Count)
        {
            Debug.LogWarning("Failed ConvertButtonIdxToParamIdx !!!!! category:" + category + " idx:" + idx + " result_param:" + result_param);
        }
    }

    /// <summary>
    /// カテゴリからパラメータに変換
    /// </summary>
    private static List<PARAM> ConvertCategoryToParameter(CATEGORY category)
    {
        // Returns a new single-element list holding CHARACTER for every category.
        List<PARAM> ret_list = new List<PARAM>();
        ret_list.Add(PARAM.CHARACTER);
        return ret_list;
    }

    /// <summary>
    /// 選択中のカテゴリが条件あるかどうかを確認
    /// </summary>
    public static bool IsActiveSearchCategory(Dictionary<PARAM, List<string>> conditions, CATEGORY category)
    {
        // True when any of the category's params has a non-empty list; a missing key counts as
        // empty.
        var _params = ConvertCategoryToParameter(category);
        var is_active = false;
        foreach (PARAM param in _params)
        {
            is_active = conditions.ContainsKey(param) && conditions[param].Count > 0;
            if (is_active)
            {
                //一つでも条件があればactive
                break;
            }
        }

        return is_active;
    }

    /// <summary>
    /// 選択中のカテゴリに要素があるか確認
    /// </summary>
    public static bool IsExistSearchCategory(Dictionary<PARAM, List<string>> conditions, CATEGORY category)
    {
        //条件クリアは除く
        if (category == CATEGORY.CONDITION_CLEAR) return true;

        // CONDITION_CLEAR returned true above with no lookup; other categories use the same check
        // as IsActiveSearchCategory.
        var _params = ConvertCategoryToParameter(category);
        var is_exist = false;
        foreach (PARAM param in _params)
        {
            is_exist = conditions.ContainsKey(param) && conditions[param].Count > 0;
            if (is_exist)
            {
                //一つでも要素があればexist
                break;
            }
        }

        return is_exist;
    }
}
