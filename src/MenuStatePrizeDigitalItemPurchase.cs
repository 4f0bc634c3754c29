/*
 * Shows the detail page of one digital item inside the prize exchange menu and carries out its
 * purchase. Start takes the item ID, category and flags that the item list state stored as state
 * parameters. It fills a MenuDigitalItemPurchaseInfo from that category's table, writes the texts,
 * loads the item sprite and wires the child buttons whose names match BTN. UpdateProc steps
 * through the PHASE values, and clicks and the return button act only in UPDATE. A purchase runs a
 * confirm dialog, then ConnectBuyDigitalItem. On success it records the item in its category
 * manager, deducts the zenny cost and shows a notice before returning to the list; on failure it
 * shows the server error and heads to Home.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


// 景品交換ステート中のデジタルアイテム詳細画面

public class MenuStatePrizeDigitalItemPurchase : MenuStateBase
{

    [SerializeField] private Text m_ItemName;                       // デジタルアイテムの名前

    [SerializeField] private Text m_Explanatory;                    // デジタルアイテムの説明

    [SerializeField] private Text m_Condition;                      // デジタルアイテムの条件

    [SerializeField] private Text m_ZennyValue;                     // デジタルアイテムの購入値段

    [SerializeField] private Text m_GenkiDamaValue;                 // デジタルアイテムの購入値段

    /// <summary>
    /// This is the frame around the item picture. The sprite callback sizes it to LIST and, for
    /// menu_char only, moves its image origin.
    /// </summary>
    [SerializeField] private MenuDigitalItem m_DigitaiItemPrefab;   // 枠プレハブ

    [SerializeField] private CustomImage m_ItemSprite;              // デジタルアイテム画像

    /// <summary>
    /// デジタルアイテムのスプライト管理
    /// </summary>
    [SerializeField] private MenuDigitalItemSpriteManager m_DigitalItemSpriteManager;

    /// <summary>
    /// 解放条件の説明文
    /// </summary>
    [SerializeField] private Text m_InfoNeedCondition;

    /// <summary>
    /// ゼニーの説明文
    /// </summary>
    [SerializeField] private Text m_InfoNeedZenny;

    /// <summary>
    /// 元気玉の説明文
    /// </summary>
    [SerializeField] private Text m_InfoNeedGenkiDama;

    /// <summary>
    /// 購入ゼニーボタンに表示する文
    /// </summary>
    [SerializeField] private Text m_ButtonZenny;

    /// <summary>
    /// 購入元気玉ボタンに表示する文
    /// </summary>
    [SerializeField] private Text m_ButtonGenkiDama;

    /// <summary>
    /// 必要なゼニーを表示しているゲームオブジェクトのプレハブ
    /// </summary>
    [SerializeField] private GameObject m_NeedZennyPrefab;

    /// <summary>
    /// 必要な元気玉を表示しているゲームオブジェクトのプレハブ
    /// </summary>
    [SerializeField] private GameObject m_NeedGenkiDamaPrefab;

    /// <summary>
    /// Created on the first child button whose name parses to BTN, and keyed by that value. It
    /// stays null when no child name matches, yet later code indexes it by BTN.money.
    /// </summary>
    private Dictionary<BTN, EventButtonScale> m_BtnEvent = null;    // ボタンイベント

    /// <summary>
    /// Filled in Start only when the passed item ID is non-empty; otherwise it stays null.
    /// </summary>
    private MenuDigitalItemPurchaseInfo m_ItemPurchaseInfo = null;  // 購入予定アイテムの情報

    private CanvasDialog m_ConfirmDialog = null;                    // 購入ボタン押下時のダイアログ

    private CanvasDialog m_InfoDialog = null;                       // 購入後のダイアログ

    /// <summary>
    /// Set on each click and read later inside the purchase callbacks. Its ToString result goes to
    /// the server as the cost type, so the BTN member names are part of the request.
    /// </summary>
    private BTN m_Select = BTN.money;                               // 選択ボタン

    private string m_Category;                                      // どのデジタルアイテムかのカテゴリー

    /// <summary>
    /// Kept as the raw parameter string. Only the exact value "False" locks the zenny button; any
    /// other value, including null, leaves it as set up.
    /// </summary>
    private string m_IsUnlock;                                      // 解除条件が達成しているか

    /// <summary>
    /// True only when leaving toward the item list, either through the return button or after the
    /// success notice. EXIT changes the tab index only while this is false.
    /// </summary>
    private bool m_IsReturn = false;                                // デジタルアイテム一覧に戻るかのフラグ

    /// <summary>
    /// ボタン
    /// </summary>
    enum BTN
    {
        /// <summary>
        /// Member names must match the child button GameObject names, because Start and OnClickItem
        /// map buttons by parsing their names.
        /// </summary>
        money = 0,
        jewel,
    }

    // フェイズ.
    enum PHASE
    {
        /// <summary>
        /// Phases run in this order: IN until the slide-in ends, UPDATE while idle, CONNECT_WAIT
        /// during a request, then OUT and EXIT on leaving.
        /// </summary>
        IN = 0,
        UPDATE,
        CONNECT_WAIT,
        OUT,
        EXIT,
    }

    // 初期化.
    private void Start()
    {
        // アウトゲーム用UI表示.
        SlideIn(null, false);
        m_ParentScene.SetReturnBtnEnable(true);         // もどるボタン設定
        m_ParentScene.SetStateChangeButtonVisible(true);    // 状態遷移ボタン設定 孫のクラスで設定変更
        m_ParentScene.SetUserStatusVisible(true);   // プレイヤーパラメータ

        // These values come from the item list state, which stores them under the
        // MenuStatePrizeDigitalItem keys before switching here.
        string id = MenuSceneMain.Instance.GetTakeStateParam(MenuStatePrizeDigitalItem.PURCHASE_ITEMID_KEY, true);
        m_Category = string.Empty;
        m_Category = MenuSceneMain.Instance.GetTakeStateParam(MenuStatePrizeDigitalItem.PURCHASE_CATEGORY_KEY, true);
        m_IsUnlock = "False";
        m_IsUnlock = MenuSceneMain.Instance.GetTakeStateParam(MenuStatePrizeDigitalItem.PURCHASE_UNLOCK_KEY, true);
        // If either flag holds, both purchase buttons are hidden and disabled below; isNotPurchase
        // also hides the cost displays.
        bool isPurchased = MenuSceneMain.Instance.GetTakeStateParam(MenuStatePrizeDigitalItem.PURCHASE_PURCHASED_KEY, true) == "Ture";
        bool isNotPurchase = MenuSceneMain.Instance.GetTakeStateParam(MenuStatePrizeDigitalItem.PURCHASE_NOTPURCHASE_KEY, true) == "Ture";

        // An empty ID skips all item setup and only logs an error, leaving m_ItemPurchaseInfo
        // null.
        if (id.Length != 0)
        {
            m_ItemPurchaseInfo = new MenuDigitalItemPurchaseInfo();
            // The category string picks both the table and the SetParam overload. An unlisted
            // category keeps the constructor defaults.
            if (m_Category == "battle_bg")
            {
                m_ItemPurchaseInfo.SetParam(DigitalItemBattleBgTable.Get(id));
            }
            else if (m_Category == "battle_effect")
            {
                m_ItemPurchaseInfo.SetParam(DigitalItemBattleEffectTable.Get(id));
            }
            else if (m_Category == "menu_char")
            {
                m_ItemPurchaseInfo.SetParam(DigitalItemMenuCharTable.Get(id));
            }
            else if (m_Category == "matching_message")
            {
                m_ItemPurchaseInfo.SetParam(DigitalItemMatchingMessageTable.Get(id));
            }
            else if (m_Category == "card_sleeve")
            {
                m_ItemPurchaseInfo.SetParam(DigitalItemCardSleeveTable.Get(id));
            }
            else if (m_Category == "deck_slot")
            {
                m_ItemPurchaseInfo.SetParam(DigitalItemDeckSlotTable.Get(id));
            }
            // Carriage returns and line feeds are removed from the name text so it shows on one
            // line in m_ItemName.
            string itemName = StringTable.Instance.GetText(m_ItemPurchaseInfo.name_text_id);
            itemName = itemName.Replace("\n", string.Empty);
            itemName = itemName.Replace("\r", string.Empty);
            m_ItemName.text = itemName;
            m_Explanatory.text = StringTable.Instance.GetText(m_ItemPurchaseInfo.info_text_id);
            // A positive remaining count appends a formatted suffix to the condition text. Zero
            // means the target is met or the condition type has no count, and then no suffix is
            // shown.
            int clearNum = getClearNum(m_ItemPurchaseInfo);
            string clearCondition = string.Empty;
            if (clearNum > 0)
            {
                clearCondition = string.Format(StringTable.Instance.GetText("meun_purchase_next_clear_vaule"), clearNum);
            }
            m_Condition.text = StringTable.Instance.GetText(m_ItemPurchaseInfo.condition_text_id) + clearCondition;
            m_ZennyValue.text = m_ItemPurchaseInfo.money.ToString();
            m_GenkiDamaValue.text = m_ItemPurchaseInfo.jewel.ToString();
            // The sprite loads by item ID and category. The callback may run after Start returns,
            // and only then are the sprite and frame set up.
            m_DigitalItemSpriteManager.LoadAsyncWithCache(m_ItemPurchaseInfo.id,
                delegate (Sprite sprite)
                {
                    m_ItemSprite.sprite = sprite;
                    m_DigitaiItemPrefab.SetSize(MenuDigitalItem.SIZE_TYPE.LIST);
                    // menu_charはメニューキャラだけ枠が特殊
                    if (m_Category == "menu_char")
                    {
                        M_menu_char param = DigitalItemMenuCharTable.Get(m_ItemPurchaseInfo.id);
                        // Menu characters take their frame image origin from the table's
                        // small_uv_pos_x and small_uv_pos_y, which are read again by ID because
                        // the info object does not store them.
                        m_DigitaiItemPrefab.SetPosImageLeftUp(new Vector2(param.small_uv_pos_x, param.small_uv_pos_y));
                    }

                },
                m_Category,
                null
                );
        }
        else
        {
            Debug.LogError("存在しないアイテム。。。");
        }
        m_Select = BTN.money;
        // Only children whose name parses to a BTN value are registered; a repeated name keeps the
        // last button found.
        var buttons = transform.GetComponentsInChildren<EventButtonScale>();
        if (buttons != null && buttons.Length > 0)
        {
            foreach (var button in buttons)
            {
                BTN ebtn;
                if (UtilityFunc.TryParse(button.name, out ebtn, true))
                {
                    if (m_BtnEvent == null)
                    {
                        m_BtnEvent = new Dictionary<BTN, EventButtonScale>();
                    }

                    m_BtnEvent[ebtn] = button;

                    if (isPurchased || isNotPurchase)
                    {
                        m_BtnEvent[ebtn].gameObject.SetActive(false);
                        m_BtnEvent[ebtn].interactable = false;
                    }
                    else
                    {
                        // Buttons become clickable and routed to OnClickItem only when the item is
                        // neither purchased nor purchased-but-not-received.
                        m_BtnEvent[ebtn].interactable = true;
                        m_BtnEvent[ebtn].SetPointerClickProc(OnClickItem);
                    }
                }
            }
        }

        m_InfoNeedCondition.text = StringTable.Instance.GetText("meun_purchase_need_condition");
        m_InfoNeedZenny.text = StringTable.Instance.GetText("meun_purchase_need_money");
        m_InfoNeedGenkiDama.text = StringTable.Instance.GetText("meun_purchase_need_jewel");
        m_ButtonZenny.text = StringTable.Instance.GetText("meun_purchase_buy_money");
        m_ButtonGenkiDama.text = StringTable.Instance.GetText("meun_purchase_buy_jewel");

        // 持っているゼニーより必要なゼニーが多い場合、ボタンは押せない
        if (m_ItemPurchaseInfo != null && UserStatusManager.data.money < m_ItemPurchaseInfo.money)
        {
            // With less zenny held than the cost, the zenny button stays visible but cannot be
            // clicked. The jewel button keeps the state set in the loop above.
            m_BtnEvent[BTN.money].interactable = false;
        }

        // 達成条件未達成の場合は、ボタンは押せない
        if (m_IsUnlock == "False")
        {
            m_BtnEvent[BTN.money].interactable = false;
        }

        // 購入済み未入手の場合は、ゼニー、元気玉が不要なのでそれらは表示に必要ない
        if (isNotPurchase)
        {
            m_NeedZennyPrefab.SetActive(false);
            m_NeedGenkiDamaPrefab.SetActive(false);
        }
        // Reset on entry so EXIT applies the tab index change unless a later step sets the flag.
        m_IsReturn = false;
    }

    // 更新.
    protected override void UpdateProc()
    {
        switch ((PHASE)GetPhase())
        {
            // イン
            case PHASE.IN:
                // Inアニメ終了
                if (!m_IsSlide)
                {
                    // UI buttons come back on only after the slide-in animation finishes, and then
                    // idle handling starts.
                    m_ParentScene.SetUIBtnEnable(true);
                    SetPhase(PHASE.UPDATE);
                }
                break;
            // 更新
            case PHASE.UPDATE:
                // Re-applied every frame so the return and state change buttons reappear once a
                // request finishes.
                m_ParentScene.SetReturnBtnEnable(true);
                m_ParentScene.SetStateChangeButtonVisible(true);
                break;
            // 購入通信待ち
            case PHASE.CONNECT_WAIT:
                // Hiding these while a request is pending keeps the state from being left before
                // the server answers.
                m_ParentScene.SetReturnBtnEnable(false);
                m_ParentScene.SetStateChangeButtonVisible(false);
                break;
            // アウト
            case PHASE.OUT:
                if (IsPhaseInit())
                {
                    // SlideOut starts once on entering OUT; the phase then waits for m_IsSlide to
                    // clear.
                    SlideOut(null);
                }
                // Outアニメ終了
                if (!m_IsSlide)
                {
                    SetPhase(PHASE.EXIT);
                }
                break;
            // 終了
            case PHASE.EXIT:
                if (IsPhaseInit())
                {
                    if (!m_IsReturn)
                    { 
                        // Reached when leaving without m_IsReturn, for example after a failed
                        // purchase or through another state change request. It sets the tab
                        // manager's ItemIndex to 1.
                        MenuDigitalItemTabManager.Instance.ItemIndex = 1;
                    }
                    SetFinishState(true);
                }
                break;
        }
    }

    // ステートアウトリクエスト.
    public override void StateOut()
    {
        // UI buttons are disabled first so no further input arrives while the slide-out runs.
        m_ParentScene.SetUIBtnEnable(false);
        SetPhase(PHASE.OUT);
    }

    // もどるボタンをおした時の挙動関数.
    public override void ProcReturnBtn()
    {
        // 更新フェイズのみ
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            // Return presses during slide-in, a pending request or leaving are ignored.
            return;
        }
        // Set before StateOut so EXIT skips the tab index change.
        m_IsReturn = true;
        ReqChangeState(MenuSceneMain.MenuState.PrizeDigitalItem);
        StateOut();
    }

    /// <summary>
    /// 解放条件の達成値を計算して返す
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private int getClearNum(MenuDigitalItemPurchaseInfo info)
    {
        int clearNum = 0;
        // Type 1 counts all matches played, type 2 counts wins and type 3 counts ranked match
        // wins; any other type gives 0. For example, type 1 with clear_val "10" and 3 wins plus 4
        // losses yields 10 - 7 = 3, and Mathf.Max turns a passed target into 0. A non-empty
        // clear_val that is not numeric makes int.Parse throw FormatException.
        switch (info.condition_type_id)
        {
            case 1:
                int curVal1 = 0;
                if (info.clear_val != string.Empty)
                {
                    curVal1 = int.Parse(info.clear_val);
                }
                clearNum = Mathf.Max(0, curVal1 - (UserStatusManager.data.win_count + UserStatusManager.data.lose_count));
                break;
            case 2:
                int curVal2 = 0;
                if (info.clear_val != string.Empty)
                {
                    curVal2 = int.Parse(info.clear_val);
                }
                clearNum = Mathf.Max(0, curVal2 - UserStatusManager.data.win_count);
                break;
            case 3:
                int curVal3 = 0;
                if (info.clear_val != string.Empty)
                {
                    curVal3 = int.Parse(info.clear_val);
                }
                clearNum = Mathf.Max(0, curVal3 - UserStatusManager.data.ranked_match_win_count);
                break;
            default:
                break;
        }
        return clearNum;
    }

    /// <summary>
    /// ボタンを押し込んで購入よ！
    /// </summary>
    /// <param name="obj">オブジェクト</param>
    /// <param name="eventdata">イベント</param>
    public void OnClickItem(GameObject obj, UnityEngine.EventSystems.PointerEventData eventdata)
    {
        BTN btn;
        // Clicks are logged and dropped if the object's name is not a BTN value or if the phase is
        // not UPDATE, such as during a pending request.
        if (!UtilityFunc.TryParse(obj.name, out btn, true) || GetPhase() != (int)PHASE.UPDATE)
        {
            Debug.LogWarning("onclick StartBtn btn: " + base.name);
            return;
        }

        // Stored because the server call reads the payment choice later, from inside the nested
        // callbacks.
        m_Select = btn;

        // 確認ダイアログの文言、支払い方法で変わる
        string addtext = string.Empty;
        if (btn == BTN.money)
        {
            addtext = StringTable.Instance.GetText("meun_purchase_ask_money");
        }
        else
        {
            addtext = StringTable.Instance.GetText("meun_purchase_ask_jewel");
        }
        // The confirm dialog is built once from the parent scene's prefab, parented to this state
        // without keeping its world position, and reused on later clicks. Init runs every time
        // because the text depends on the button pressed.
        if (m_ConfirmDialog == null)
        {
            GameObject objDigitalItemDialog = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
            objDigitalItemDialog.transform.SetParent(transform, false);
            m_ConfirmDialog = objDigitalItemDialog.GetComponent<CanvasDialog>();
            m_ConfirmDialog.SetSortingLayer("GUI");
            m_ConfirmDialog.SetOrderInLayer(25);
        }
        m_ConfirmDialog.Init(addtext, CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
        m_ConfirmDialog.AddFade();
        m_ConfirmDialog.Open();
        m_ConfirmDialog.SetOnClickProc((bool isYes) =>
        {
            if (isYes)
            {
                // The request starts only in the close callback, so nothing is sent until the
                // dialog has closed.
                m_ConfirmDialog.Close(() =>
                {
                    // CONNECT_WAIT blocks further clicks and the return button until the response
                    // arrives.
                    SetPhase(PHASE.CONNECT_WAIT);

                    string costType = string.Empty;
                    costType = m_Select.ToString(); 
                    // Sends the category, the item ID and the payment name; the callback decides
                    // the rest of the flow from response.result.
                    new ConnectBuyDigitalItem(m_Category, m_ItemPurchaseInfo.id, costType, delegate (ConnectBase connect, ResponseData response)
                    {
                        if (response.result)
                        {
                            if (m_InfoDialog == null)
                            {
                                GameObject objDigitalItemDialog = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
                                objDigitalItemDialog.transform.SetParent(transform, false);
                                m_InfoDialog = objDigitalItemDialog.GetComponent<CanvasDialog>();
                                m_InfoDialog.SetSortingLayer("GUI");
                                m_InfoDialog.SetOrderInLayer(25);
                            }

                            // 成功
                            switch (m_Category)
                            {
                                case "battle_bg":
                                    DigitalItemBattleBgManager.SetBuy(m_ItemPurchaseInfo.id);
                                    DigitalItemBattleBgManager.Save();
                                    break;
                                case "battle_effect":
                                    DigitalItemBattleEffectManager.SetBuy(m_ItemPurchaseInfo.id);
                                    DigitalItemBattleEffectManager.Save();
                                    break;
                                case "menu_char":
                                    DigitalItemMenuCharManager.SetBuy(m_ItemPurchaseInfo.id);
                                    DigitalItemMenuCharManager.Save();
                                    break;
                                case "matching_message":
                                    DigitalItemMatchingMessageManager.SetBuy(m_ItemPurchaseInfo.id);
                                    DigitalItemMatchingMessageManager.Save();
                                    break;
                                case "card_sleeve":
                                    DigitalItemCardSleeveManager.SetBuy(m_ItemPurchaseInfo.id);
                                    DigitalItemCardSleeveManager.Save();
                                    break;
                                case "deck_slot":
                                    DigitalItemDeckSlotManager.SetBuy(m_ItemPurchaseInfo.id);
                                    DigitalItemDeckSlotManager.Save();
                                    break;
                            }
                            // Deducts the item's zenny cost from the stored status, saves it and
                            // raises UserStatusView.status_update.
                            UserStatusManager.data.money -= m_ItemPurchaseInfo.money;
                            UserStatusManager.Save();
                            UserStatusView.status_update = true;
                            m_InfoDialog.Init(StringTable.Instance.GetText("meun_purchase_buy_item"), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
                            m_InfoDialog.AddFade();
                            m_InfoDialog.SetOnClickProc(() =>
                            {
                                // OK on the notice returns to the item list, with m_IsReturn set
                                // so EXIT leaves the tab index alone.
                                m_IsReturn = true;
                                ReqChangeState(MenuSceneMain.MenuState.PrizeDigitalItem);
                                StateOut();
                                m_InfoDialog.Close(null);
                            }
                            );
                            m_InfoDialog.Open();
                            DSM.Play("SE", "39_itembuying");
                            // 元に戻す
                            SetPhase(PHASE.UPDATE);
                        }
                        else
                        {
                            // 失敗
                            GameObject objDigitalItemDialog = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
                            // Each failure builds a new dialog with the same prefab and layer
                            // settings and shows the error text from the response.
                            objDigitalItemDialog.transform.SetParent(transform, false);
                            CanvasDialog dialog = objDigitalItemDialog.GetComponent<CanvasDialog>();
                            dialog.SetSortingLayer("GUI");
                            dialog.SetOrderInLayer(25);
                            dialog.Init(response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
                            dialog.AddFade();
                            dialog.Open();

                            dialog.SetOnClickProc(() =>
                            {
                                // Failure sends the menu to Home. m_IsReturn stays false, so EXIT
                                // also sets the tab index.
                                ReqChangeState(MenuSceneMain.MenuState.Home);
                                StateOut();
                            }

                            );
                        }
                    });
                });
            }
            else
            {
                // Choosing No only closes the dialog; the phase stays UPDATE, so another purchase
                // can be tried.
                m_ConfirmDialog.Close(null);
            }
        });
    }

    /// <summary>
    /// 破棄されるときに呼ばれます
    /// スプライトをアンロードします。
    /// </summary>
    public override void Destroy()
    {
        // When this state is destroyed, the sprite loaded in Start is released through the sprite
        // manager's static Unload.
        MenuDigitalItemSpriteManager.Unload(m_ItemSprite.sprite);
    }
}
