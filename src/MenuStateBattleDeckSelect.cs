/*
 * Runs the battle deck selection menu state as a phase machine driven by UpdateProc. It builds the
 * view on its first frame, slides in, and idles in UPDATE while tab, card and button taps open
 * panels whose close callbacks return to UPDATE. On leaving, it stores the chosen deck in
 * DeckManager and finishes. Tabs list date-enabled limited decks first and normal decks after, and
 * two fields record which one is chosen. UpdateDeckData rebuilds the card list, removes the leader
 * card, then filters and sorts. UpdateDeckView pushes the result to the scroll list and the leader
 * view.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


/// <summary>
/// デッキ選択ステート
/// </summary>
public class MenuStateBattleDeckSelect : MenuStateBase
{
    /// <summary>
    /// Most handlers act only in UPDATE; popups switch to VIEW_DIALOG so further taps are ignored
    /// until a close callback sets UPDATE again.
    /// </summary>
    enum PHASE
    {
        CONNECT_GET_DECK_DATA,  //デッキサーバーデータ取得
        IN,                     //インアニメーション
        UPDATE,                 //通常更新
        VIEW_DIALOG,            //ダイアログ表示中
        DECK_ERROR,             //デッキデータの整合性チェック失敗
        OUT,                    //アウトアニメーション
        TUTORIAL_CONFIRM,       //チュートリアル確認
        TUTORIAL_FADE,          //チュートリアルフェードアウト
        EXIT,                   //抜けるの待ち
    };
    #region 非シリアライズ
    /// <summary>
    /// Count of normal decks, filled by UpdateTabView; these tabs follow the limited tabs.
    /// </summary>
    private int m_DeckNum;//デッキの数
    /// <summary>
    /// Count of limited decks enabled at m_StateStartTime; tab ids 1 to this value address limited
    /// decks.
    /// </summary>
    private int m_LimitedDeckNum;

    /// <summary>
    /// 1-based normal deck number, or 0 while a limited deck is chosen.
    /// </summary>
    private int m_ActiveDeckTab;//現在表示対象のデッキ番号
    /// <summary>
    /// The chosen limited deck's m_Idx (not its tab position), or 0 when a normal deck is chosen;
    /// nonzero takes priority in UpdateDeckData and in the OUT phase.
    /// </summary>
    private int m_LimitedActiveDeckTab;

    private CanvasTabList m_DeckTabList;

    private CardScroll m_CardScroll;
    private CanvasCardDetail m_CanvasCardDetail;
    private CardItemizeDialog m_CardItemizeDialog;

    /// <summary>
    /// Working copy shown in the scroll list: deep-copied, expired cards and the leader removed,
    /// summed per type, filtered and sorted.
    /// </summary>
    private List<CardSystemInfo> m_DeckCardList;    //デッキカードリスト
    private CardSearch m_CardSearch;
    private CardSort m_CardSort;
    /// <summary>
    /// Copy of the deck's leader entry trimmed to one unique entry, or null when the deck has none.
    /// </summary>
    private CardSystemInfo m_DeckLeaderCardInfo;
    private CanvasCardEvent m_DeckLeaderCardEvent;
    //Fire0146:ほのかに遅延がある非同期カードスプライトロードの対策で入れた文字列変数
    //Sprite差し込み時と、差し込む前で判断を変えている。それの値格納用の場所
    private string m_DeckLeaderCardSpriteLoad = string.Empty;

    /// <summary>
    /// Loading dialog created in Start with a fade at order 75 on the GUI layer.
    /// </summary>
    private CanvasDialog m_CanvasDialog;        //表示安定用ダイアログ

    /// <summary>
    /// Captured once in Start so every date check in this state (limited deck enablement, card
    /// expiry) uses the same instant, keeping tab counts and tab lookups consistent.
    /// </summary>
    private long m_StateStartTime;

    /// <summary>
    /// Background frame found only on the tutorial free-battle path; non-null here is what makes
    /// the return button go to CPU selection.
    /// </summary>
    private GameObject m_DeckSelectFrame;
    #endregion

    #region シリアライズ

    [SerializeField]
    GameObject m_CanvasTabListPrefab;
    [SerializeField]
    GameObject m_CardListPrefab;
    [SerializeField]
    GameObject m_MenuCardPrefab;
    [SerializeField]
    GameObject m_CanvasCardDetailPrefab;
    [SerializeField]
    GameObject m_CardItemizeDialogPrefab;
    [SerializeField]
    GameObject m_CardSearchPrefab;
    [SerializeField]
    GameObject m_CardSortPrefab;
    /// <summary>
    /// Transforms moved to the end of their sibling order after Init creates its panels, so Unity
    /// draws them over those panels.
    /// </summary>
    [SerializeField]
    List<Transform> m_LastSiblingTrans;
    [SerializeField]
    EventButton m_ArrowBtnLeft;
    [SerializeField]
    EventButton m_ArrowBtnRight;
    [SerializeField]
    CanvasDummyButton m_CardItemizeButton;
    [SerializeField]
    CanvasDummyButton m_SearchButton;
    [SerializeField]
    CanvasDummyButton m_SortButton;
    [SerializeField]
    CanvasDummyButton m_DecideButton;
  
    /// <summary>
    /// 状態名表示テキスト
    /// </summary>
    [SerializeField]
    Text m_StateNameText;

    /// <summary>
    /// チュートリアルデッキ選択タブ
    /// </summary>
    [SerializeField]
    GameObject m_DeckSelectTab;
    /// <summary>
    /// チュートリアルデッキ選択トグル
    /// </summary>
    [SerializeField]
    UnityEngine.UI.Toggle[] m_DeckSelectToggle;
    /// <summary>
    /// チュートリアルデッキ選択ライト
    /// </summary>
    [SerializeField]
    GameObject[] m_DeckSelectLigth;
    #endregion


    #region 関数
    /// <summary>
    /// 開始
    /// </summary>
    void Start()
    {
        // Buttons stay disabled until the IN phase finishes its slide and fade.
        m_ParentScene.SetUIBtnEnable(false);
        SlideInReady();

        //ダイアログ(ローディング係数)の表示
        var dialog_go = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
        dialog_go.transform.SetParent(transform, false);
        m_CanvasDialog = dialog_go.GetComponent<CanvasDialog>();

        m_CanvasDialog.SetSortingLayer("GUI");
        // Order 75 is also used for the card detail panel.
        m_CanvasDialog.SetOrderInLayer(75);
        m_CanvasDialog.AddFade();
        //デッキカードの整合性用データ
        m_StateStartTime = GameTimer.GetNowTime();
        // ViewInit only sets the decide button's label; the heavier setup waits for Init on the
        // first update frame.
        ViewInit();

        SetPhase(PHASE.CONNECT_GET_DECK_DATA);

        // チュートリアル用処理
        if (TutorialApplication.SelectedStage == TutorialApplication.TutorialStage.Additional_FreeBattle)
        {
            // The frame lookup uses scene object names; the frame and its text are shown only if
            // the root is found.
            GameObject bg_root = GameObject.Find("Bg_Root");
            if (bg_root != null)
            {
                m_DeckSelectFrame = bg_root.transform.Find("Bg_DeckSelectBg").gameObject;
                if (m_DeckSelectFrame != null)
                {
                    m_DeckSelectFrame.SetActive(true);
                    GameObject deckSelectTextDummy = m_DeckSelectFrame.transform.Find("DeckSelectText").gameObject;
                    Text deckSelectText = deckSelectTextDummy.GetComponent<Text>();
                    deckSelectText.text = StringTable.Instance.GetText("menu_deck_select");
                }
            }
        
            // Tutorial free battle shows its own deck toggles, clears every light, and selects a
            // default deck.
            m_DeckSelectTab.SetActive(true);
            foreach (GameObject gameObject in m_DeckSelectLigth)
            {
                gameObject.SetActive(false);
            }
            TutorialApplication.SelectDeck = TutorialApplication.FreeBattleDeck.Goku;

            // The deck enum's integer value minus one is the slot in the toggle and light arrays;
            // for example, a value of 2 turns on slot 1.
            var tutorialDeckSelectIndex = (int)TutorialApplication.SelectDeck - 1;
            m_DeckSelectToggle[tutorialDeckSelectIndex].isOn = true;
            m_DeckSelectLigth[tutorialDeckSelectIndex].SetActive(true);
        }
        else
        {
            m_DeckSelectFrame = null;
            m_DeckSelectTab.SetActive(false);
            // Outside the tutorial free battle the choice is reset so no stale tutorial deck
            // carries over.
            TutorialApplication.SelectDeck = TutorialApplication.FreeBattleDeck.None;
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    protected override void UpdateProc()
    {
        switch ((PHASE)GetPhase())
        {
            case PHASE.CONNECT_GET_DECK_DATA:
                {
                    // Init runs on the first frame of this phase only, and the state moves to IN
                    // immediately after.
                    if (IsPhaseInit())
                    {
                        Init();
                        SlideIn(null, true);
                        SetPhase(PHASE.IN);
                    }
                }
                break;
            case PHASE.IN:
                {
                    // Waits until both the slide-in and the menu fade have ended before enabling
                    // buttons and horizontal scrolling.
                    if (!(m_IsSlide || m_ParentScene.IsMenuFade()))
                    {
                        m_ParentScene.SetUIBtnEnable(true);
                        m_CardScroll.m_CustomScrollRect.horizontal = true;
                        SetPhase(PHASE.UPDATE);
                    }
                }
                break;
            case PHASE.UPDATE:
                {
                    /* NOP */
                }
                break;
            case PHASE.OUT:
                {
                    if (IsPhaseInit())
                    {
                        // On the first OUT frame the selection is saved: a nonzero limited id
                        // wins, otherwise the normal deck number is stored.
                        SlideOut();
                        if (m_LimitedActiveDeckTab != 0)
                        {
                            DeckManager.Instance.SetLimitedActiveDeckId(m_LimitedActiveDeckTab);
                        }
                        else
                        {
                            DeckManager.Instance.SetActiveDeckId(m_ActiveDeckTab);
                        }
                    }
                    // Checked every frame, so EXIT follows once the slide-out ends.
                    if (!m_IsSlide)
                    {
                        SetPhase(PHASE.EXIT);
                    }
                }
                break;
            case PHASE.TUTORIAL_CONFIRM:    // 他機能解放前でのデッキ編成
                {
                    if (IsPhaseInit())
                    {
                        // The confirm dialog sits on the Top layer at system order, above the
                        // GUI-layer panels.
                        var dialog_go = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
                        dialog_go.transform.SetParent(transform, false);
                        var dialog = dialog_go.GetComponent<CanvasDialog>();
                        dialog.SetSortingLayer("Top");
                        dialog.SetOrderInLayer(GameDefine.SORT_ORDER_SYSTEM);
                        dialog.AddFade();
                        dialog.Init(StringTable.Instance.GetText("menu_tutorial_confirm"), CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
                        dialog.Open();
                        dialog.SetOnClickProc(delegate(bool is_yes)
                        {
                            // Clearing the click handler first means a repeated tap cannot run the
                            // close logic twice.
                            dialog.SetOnClickProc((System.Action)null);
                            if (is_yes)
                            {
                                // Yes disables buttons and starts 0.2 second fades before
                                // TUTORIAL_FADE; no returns to UPDATE after the close animation.
                                m_ParentScene.SetUIBtnEnable(false);
                                dialog.Close(delegate
                                {
                                    m_ParentScene.MenuFadeOut(0.2f);
                                    DSM.FadeOut(0.2f);
                                    Destroy(dialog_go);
                                    SetPhase(PHASE.TUTORIAL_FADE);
                                });
                            }
                            else
                            {
                                dialog.Close(delegate { Destroy(dialog_go); SetPhase(PHASE.UPDATE); });
                            }
                        });
                    }
                }
                break;
            case PHASE.TUTORIAL_FADE:
                {
                    // Polled each frame until the menu fade-out ends, then the battle scene is
                    // loaded.
                    if (m_ParentScene.IsMenuFadeOutEnded())
                    {
                        TutorialBattleStart();
                    }
                }
                break;
            case PHASE.EXIT:
                {
                    // SetFinishState is called once, on the first EXIT frame.
                    if (IsPhaseInit())
                    {
                        SetFinishState();
                    }
                }
                break;
        }
    }

    void OnDestroy()
    {
        // Pairs with the release done before each leader sprite swap in SetDeckLeaderCard, freeing
        // the sprite still shown.
        if (m_DeckLeaderCardEvent != null && m_DeckLeaderCardEvent.m_CardImage != null)
        {
            //最後に配置したリーダーカードを解放
            AssetBundleResourceCache.Release(m_DeckLeaderCardEvent.m_CardImage.sprite);
        }
    }

    /// <summary>
    /// ステート出力要求
    /// </summary>
    public override void StateOut()
    {
        // ギルド申請後の一時画面に遷移する場合のためメインの遷移条件を追加
        if (IsReqChangeState() && GetChangeState() != MenuSceneMain.MenuState.ChallengeList)
        {
            /* NOP */
        }
        // Scrolling and buttons are locked before OUT so no input lands during the slide-out.
        m_CardScroll.m_CustomScrollRect.horizontal = false;
        m_ParentScene.SetUIBtnEnable(false);
        SetPhase(PHASE.OUT);
    }

    /// <summary>
    /// 戻るボタン押下
    /// </summary>
    public  override void ProcReturnBtn()
    {
        // Back is ignored while a popup or transition is active.
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }
        switch (m_ParentScene.m_BattleType)
        {
            case GameDefine.BATTLE_TYPE.RANDOM:
            case GameDefine.BATTLE_TYPE.RANK:
                // For random and rank battles, only the tutorial free-battle path (with the frame
                // set) goes back to CPU selection, hiding the frame first.
                if (m_DeckSelectFrame != null)
                {
                    m_DeckSelectFrame.SetActive(false);
                    ReqChangeState(MenuSceneMain.MenuState.FreeBattleSelectCpu);
                }
                else
                {
                    ReqChangeState(MenuSceneMain.MenuState.BattleTop);
                }
                break;

            case GameDefine.BATTLE_TYPE.FRIEND:
                if (m_ParentScene.m_IsFriendCodeToBattle)
                {
                    ReqChangeState(MenuSceneMain.MenuState.BattleFriendCodeInput);
                }
                else
                {
                    ReqChangeState(MenuSceneMain.MenuState.ChallengeList);
                }
                break;

            case GameDefine.BATTLE_TYPE.MISSION:
                ReqChangeState(MenuSceneMain.MenuState.BattleTop);
                break;

            case GameDefine.BATTLE_TYPE.TOURNAMENT:
                ReqChangeState(MenuSceneMain.MenuState.TournamentTop);
                break;

            default:
                Debug.LogWarning("Failed ProcReturnBtn !!!!! BattleType:" + m_ParentScene.m_BattleType);
                ReqChangeState(MenuSceneMain.MenuState.BattleTop);
                break;
        }
        // StateOut runs after the request so the OUT and EXIT phases carry out the transition.
        StateOut();
    }

    /// <summary>
    /// デッキタブが押下された時
    /// </summary>
    /// <param name="id"></param>
    public void OnPointerClickDeckTab(int id)
    {
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        // Tabs 1 to m_LimitedDeckNum are limited decks. The loop counts only date-enabled ones to
        // map the tab position to a deck m_Idx; for example, tab 2 picks the second enabled deck.
        if(id <= m_LimitedDeckNum)
        {
            var limited_deck_list = DeckManager.Instance.GetLimitedDeck();
            var count = 0;
            var is_renew_deck = false;
            if (limited_deck_list != null)
            {
                foreach (var map_item in limited_deck_list)
                {
                    if (!map_item.Value.IsEnableDate(m_StateStartTime))
                    {
                        continue;
                    }

                    count++;
                    if (count == id)
                    {
                        is_renew_deck = true;
                        m_LimitedActiveDeckTab = map_item.Value.m_Idx;
                        break;
                    }
                }
            }
            // If no enabled limited deck matches the position, the choice falls back to normal
            // deck 1.
            m_ActiveDeckTab = 0;
            if (!is_renew_deck)
            {
                m_LimitedActiveDeckTab = 0;
                m_ActiveDeckTab = 1;
            }
        }
        else
        {
            m_LimitedActiveDeckTab = 0;
            // Normal tabs follow the limited ones; for example, with 2 limited tabs, tab 4 is
            // normal deck 2.
            m_ActiveDeckTab = id - m_LimitedDeckNum;
        }
        m_DeckTabList.SetActiveTab(id);
        UpdateDeckData();
        
        // カードリストの位置を一番左に
        var position = m_CardScroll.m_CustomScrollRect.content.anchoredPosition;
        m_CardScroll.m_CustomScrollRect.content.anchoredPosition = new Vector2(0, position.y);
        m_CardScroll.m_CustomScrollRect.velocity = Vector2.zero;
    }

    /// <summary>
    /// カードタップ
    /// </summary>
    public void OnCardClick(CanvasCard card)
    {
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        // The phase is set before opening so the detail panel's close callback can return to
        // UPDATE.
        SetPhase(PHASE.VIEW_DIALOG);
        {
            // The detail panel is created once and reused; its close handler always restores
            // UPDATE.
            if (m_CanvasCardDetail == null)
            {
                var go = Instantiate(m_CanvasCardDetailPrefab);
                go.transform.SetParent(transform, false);
                m_CanvasCardDetail = go.GetComponent<CanvasCardDetail>();
                m_CanvasCardDetail.SetSortingLayerName("GUI");
                m_CanvasCardDetail.SetOrderInLayer(75);
                m_CanvasCardDetail.SetOnClickProc(delegate () { m_CanvasCardDetail.Close(delegate { SetPhase(PHASE.UPDATE); }); });
            }

            // カード詳細更新
            m_CanvasCardDetail.SetHowGet(card.m_CardInfo);
            m_CanvasCardDetail.SetCardID(card.m_CardInfo.m_Card.id);
            m_CanvasCardDetail.Open();
        }
    }

    /// <summary>
    /// カード長押し
    /// </summary>
    /// <param name="card"></param>
    public void OnCardLongPress(CanvasCardEvent card)
    {
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        // Same as OnCardClick: the reused detail panel is shown for the pressed card.
        SetPhase(PHASE.VIEW_DIALOG);
        {
            if (m_CanvasCardDetail == null)
            {
                var go = Instantiate(m_CanvasCardDetailPrefab);
                go.transform.SetParent(transform, false);
                m_CanvasCardDetail = go.GetComponent<CanvasCardDetail>();
                m_CanvasCardDetail.SetSortingLayerName("GUI");
                m_CanvasCardDetail.SetOrderInLayer(75);
                m_CanvasCardDetail.SetOnClickProc(delegate () { m_CanvasCardDetail.Close(delegate { SetPhase(PHASE.UPDATE); }); });
            }

            // カード詳細更新
            m_CanvasCardDetail.SetHowGet(card.m_CardInfo);
            m_CanvasCardDetail.SetCardID(card.m_CardInfo.m_Card.id);
            m_CanvasCardDetail.Open();
        }
    }

    public void OnPointerClickFinishButton()
    {
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        // チュートリアルならば、デッキ出力の終了確認
        SetPhase(PHASE.TUTORIAL_CONFIRM);
    }

    /// <summary>
    /// カードアイテム化ダイアログボタン押下
    /// </summary>
    public void OnClickCardItemizeDialog()
    {
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        SetPhase(PHASE.VIEW_DIALOG);
        // Passes the current filtered and sorted list, which excludes the leader; the close
        // callback set in Init returns to UPDATE.
        m_CardItemizeDialog.SetCardList(m_DeckCardList);
        m_CardItemizeDialog.Open();
    }

    /// <summary>
    /// チュートリアルデッキ選択
    /// </summary>
    /// <param name="id"></param>
    public void OnSelectTab(int id)
    {
        if(GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        DSM.Play("SE", "13_decide");

        foreach (GameObject gameObject in m_DeckSelectLigth)
        {
            gameObject.SetActive(false);
        }

        // The tab id is cast directly to the tutorial deck enum, and its value minus one picks the
        // light to turn on.
        TutorialApplication.SelectDeck = (TutorialApplication.FreeBattleDeck)id;
        var tutorialDeckSelectIndex = (int)TutorialApplication.SelectDeck - 1;
        m_DeckSelectLigth[tutorialDeckSelectIndex].SetActive(true);
        // Rebuilds from the new tutorial deck, which UpdateDeckData uses only while no limited
        // deck is chosen.
        UpdateDeckData();
    }

#region カード検索関連
    /// <summary>
    /// カード検索ボタン
    /// </summary>
    public void OnClickCardSearchButton()
    {
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        // Created on first use. Its targets are every card summed per type plus all deck cards,
        // and its search button calls OnCardSearch.
        if (m_CardSearch == null)
        {
            var go = Instantiate(m_CardSearchPrefab);
            go.transform.SetParent(transform, false);
            m_CardSearch = go.GetComponent<CardSearch>();

            var targets = CardSystemInfo.GetSumEachCardList();
            targets.AddRange(DeckManager.Instance.GetAllDeckCard());
            m_CardSearch.SetSearchTargets(targets);
            m_CardSearch.Init();
            m_CardSearch.SetOnClickSearchButton(OnCardSearch);
        }

        SetPhase(PHASE.VIEW_DIALOG);
        m_CardSearch.Open();
    }

    private void OnCardSearch()
    {
        // Reapplies the deck data now that the search conditions have changed, then closes and
        // returns to UPDATE.
        UpdateDeckData();
        m_CardSearch.Close(delegate { SetPhase(PHASE.UPDATE); });
    }
#endregion

#region カード並び替え関連
    /// <summary>
    /// カード並び替えボタン
    /// </summary>
    public void OnClickCardSortButton()
    {
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        SetPhase(PHASE.VIEW_DIALOG);
        // The sort panel already exists from Init, and its sort button calls OnCardSort.
        m_CardSort.Open();
    }

    private void OnCardSort()
    {
        UpdateDeckData();
        m_CardSort.Close(delegate { SetPhase(PHASE.UPDATE); });
    }
#endregion

    #endregion

#region デッキリーダーカードビューモード
    private void SetDeckLeaderCard(CardSystemInfo info)
    {
        // With no leader, the leader view is hidden and the previous sprite is left as it is.
        if (info == null)
        {
            //リーダーカード無い場合、リーダーカードビューOFF
            m_DeckLeaderCardEvent.gameObject.SetActive(false);
            return;
        }
        else
        {
            //リーダーカードある場合、リーダーカードビューON
            if (!m_DeckLeaderCardEvent.gameObject.activeSelf)
            {
                m_DeckLeaderCardEvent.gameObject.SetActive(true);
            }
        }
        //---デッキ詳細外での使い回し回避のため、直コピーではなくディープコピー
        m_DeckLeaderCardEvent.m_CardInfo = new CardSystemInfo(info);
        //---リーダーカードのアイコンがカードタイプでなく、ユニークに置き換わるデコレーションONOFF
        var card_deco = m_DeckLeaderCardEvent.GetCardDecoration();
        if (card_deco != null)
        {
            card_deco.SetIconType(m_DeckLeaderCardEvent.m_CardInfo);
            // The shown count is the number of unique entries, which UpdateDeckData trims to at
            // most one.
            card_deco.SetCardNum(m_DeckLeaderCardEvent.m_CardInfo.m_UniqueData.Count);
        }
        else
        {
            Debug.LogWarning("decoration is null");
        }
        ///---リーダーカードの差換え処理
        AssetBundleResourceCache.Release(m_DeckLeaderCardEvent.m_CardImage.sprite);
        //Fire0146:ほのかに遅延がある非同期カードスプライトロードの対策で入れた文字列変数
        //Sprite差し込み時と、差し込む前で判断を変えている。値取得、格納を事前に済ませている
        m_DeckLeaderCardSpriteLoad = m_DeckLeaderCardEvent.m_CardInfo.m_Card.id;
        string load_id = m_DeckLeaderCardSpriteLoad;
        CardSpriteManager.LoadAsyncWithCache(m_DeckLeaderCardEvent.m_CardInfo.m_Card.id, delegate(Sprite sprite)
        {
            //Fire0146:ほのかに遅延がある非同期カードスプライトロードの対策で入れた文字列変数
            //Sprite差し込み時と、差し込む前で判断を変えている。
            if (m_DeckLeaderCardSpriteLoad == load_id)
            {
                m_DeckLeaderCardEvent.m_CardImage.sprite = sprite;
            }
            else
            {
                //  キーが一緒なので、無くてもリソースは正常開放されるが明示してみた、
                //  問題発生時は、割り込むタイミングだったことが明確にわかるようにしている。
                AssetBundleResourceCache.Release(sprite);
                Debug.LogWarning("<color=#a0ff00>Cancel LoadAsyncCache Sprite Set "
                    + "set_sprite:" + sprite.name + " "
                    + "card_evet:" + m_DeckLeaderCardEvent + " "
                    + "card_info:" + info + "</color>");
            }
        });
    }
#endregion
#region その他
    private void ViewInit()
    {
        m_DecideButton.m_CanvasButton.SetTextFromStringTable("word_decide");
    }
    /// <summary>
    /// The order matters: the sort panel must exist before UpdateDeckData reads its compare list,
    /// and UpdateTabView must set the chosen deck fields before the data is built.
    /// </summary>
    private void Init()
    {
        m_ParentScene.SetReturnBtnEnable(true);
        m_ParentScene.SetUserStatusVisible(true);
        m_ParentScene.SetStateChangeButtonVisible(true);

        // 並び替えパネル生成
        {
            var go = Instantiate(m_CardSortPrefab);
            go.transform.SetParent(transform, false);
            m_CardSort = go.GetComponent<CardSort>();
            m_CardSort.Init();
            m_CardSort.SetSortType(CardSort.SORT_BUTTON.LEVEL_ASC);
            m_CardSort.SetOnClickSortButton(OnCardSort);
        }

        // デッキデータ作成
        m_ActiveDeckTab = 1;
        // Creates the tab list and decides the active tab from DeckManager, overwriting the deck
        // fields.
        UpdateTabView(true);

        // カードリスト生成
        {
            var go = Instantiate(m_CardListPrefab);
            go.transform.localPosition = new Vector3(0, 24);
            go.transform.SetParent(transform, false);
            m_CardScroll = go.GetComponent<CardScroll>();
            m_CardScroll.m_MyRect.anchoredPosition3D = new Vector3(0, 0, -10);
            // The list and its scrollbar are fixed at 780 wide, keeping the original heights.
            m_CardScroll.m_MyRect.sizeDelta = new Vector2(780f, m_CardScroll.m_MyRect.sizeDelta.y);
            m_CardScroll.m_ScrollbarRect.sizeDelta = new Vector2(780f, m_CardScroll.m_ScrollbarRect.sizeDelta.y);

            // カードリストにマスク追加
            var go2 = new GameObject("DeckCardScrollMaskRoot");
            go2.transform.SetParent(transform, false);
            var maskRoot = go2.AddComponent<RectTransform>();
            // The mask root is 20 larger on each axis than the list; for example, 780 wide becomes
            // 800. The list is reparented under it so cards outside are clipped.
            maskRoot.sizeDelta = m_CardScroll.m_MyRect.sizeDelta + Vector2.one * 20;
            maskRoot.anchoredPosition3D = new Vector3(123f, 0f, -10f);

            // リパレントしてマスクコンポーネント追加
            m_CardScroll.m_MyRect.transform.SetParent(maskRoot, false);
            go2.AddComponent<CustomImage>();
            var mask = go2.AddComponent<Mask>();
            // The CustomImage supplies the graphic the Mask needs, and hiding it keeps only the
            // clipping effect.
            mask.showMaskGraphic = false;

            // The view refresh is skipped here because the leader card view does not exist yet;
            // UpdateDeckView(false) runs after it is created.
            UpdateDeckData(false);
            var num = m_DeckCardList.Count;
            m_CardScroll.Init(num, CanvasCard.SIZE_TYPE.LIST_SINGLE);
            m_CardScroll.SetClickProc(OnCardClick);
            m_CardScroll.SetLongPressProc(OnCardLongPress);
            m_CardScroll.SetCardList(m_DeckCardList);
            m_CardScroll.RefreshCard();
            // カードリストの位置を一番左に
            var position = m_CardScroll.m_CustomScrollRect.content.anchoredPosition;
            // Rebuilding the layout first gives the content its final size before the position is
            // reset to the left end.
            m_CardScroll.m_CustomScrollRect.Rebuild(UnityEngine.UI.CanvasUpdate.PostLayout);
            m_CardScroll.m_CustomScrollRect.content.anchoredPosition = new Vector2(0, position.y);
            m_CardScroll.m_CustomScrollRect.velocity = Vector2.zero;
            // Horizontal scrolling stays off until the IN phase enables it.
            m_CardScroll.m_CustomScrollRect.horizontal = false;
        }

        //デッキのリーダーカードの差し込み
        {
            var go = Instantiate(m_MenuCardPrefab);
            go.transform.SetParent(transform, false);
            m_DeckLeaderCardEvent = go.GetComponent<CanvasCardEvent>();
            m_DeckLeaderCardEvent.SetCardSize(CanvasCard.SIZE_TYPE.LEADER);
            m_DeckLeaderCardEvent.m_CardRect.anchoredPosition3D = new Vector3(-432, 0, -10);
            // The leader view responds to taps only, not long presses.
            m_DeckLeaderCardEvent.SetLongPressEnable(false);
            m_DeckLeaderCardEvent.SetPointerClickProc(OnCardClick);
            UpdateDeckView(false);
        }

        if (m_LastSiblingTrans != null && m_LastSiblingTrans.Count > 0)
        {
            foreach (var trans in m_LastSiblingTrans)
            {
                trans.SetAsLastSibling();
            }
        }

        //左右ボタン
        m_ArrowBtnLeft.SetPointerClickProc(delegate () { AutoScroll(m_ArrowBtnLeft, false); });
        m_ArrowBtnRight.SetPointerClickProc(delegate () { AutoScroll(m_ArrowBtnRight, true); });

        // カードリスト詳細ダイアログ作成
        {
            // The itemize dialog is created up front, and its close handler returns to UPDATE.
            var go = Instantiate(m_CardItemizeDialogPrefab);
            go.transform.SetParent(transform, false);
            m_CardItemizeDialog = go.GetComponent<CardItemizeDialog>();
            m_CardItemizeDialog.SetCardList(m_DeckCardList);
            m_CardItemizeDialog.SetCloseProc(delegate { SetPhase(PHASE.UPDATE); });
        }
    }

    private void UpdateDeckData(bool view_refresh = true)
    {
        // デッキデータ更新
        if (m_LimitedActiveDeckTab != 0)
        {
            var deck = DeckManager.Instance.GetLimitedDeck(m_LimitedActiveDeckTab);
            CardSystemInfo.DeepCopyList(out m_DeckCardList, deck != null ? deck.m_CardList : null);
        }
        else if (TutorialApplication.SelectedStage == TutorialApplication.TutorialStage.Additional_FreeBattle)
        {
            CardSystemInfo.DeepCopyList(out m_DeckCardList, DeckManager.Instance.GetDeck((int)TutorialApplication.SelectDeck));
        }
        else if (TutorialApplication.SelectedStage == TutorialApplication.TutorialStage.Additional_Mission2)
        {
            CardSystemInfo.DeepCopyList(out m_DeckCardList, DeckManager.Instance.GetDeck(2));
        }
        else
        {
            CardSystemInfo.DeepCopyList(out m_DeckCardList, DeckManager.Instance.GetDeck(m_ActiveDeckTab));
        }

        // Expiry is checked against the state start time, cast to int.
        m_DeckCardList = CardSystemInfo.RemoveExpiredCard(m_DeckCardList, (int)m_StateStartTime);

        //リーダーカードのデッキから除外用とビューモードの差し込み用データ
        var obj = m_DeckCardList.FindAll(delegate (CardSystemInfo info)
        {
            return info.m_Card.card_type_id == "1";
        });

        if (obj != null && obj.Count > 0)
        {
            m_DeckLeaderCardInfo = new CardSystemInfo(obj[0]);
            //もしリーダーカード枚数が2つ以上置いている場合、不正データとして処理する
            if (m_DeckLeaderCardInfo.m_UniqueData.Count > 1)
            {
                //リーダーカードが2枚以上置いている場合、
                //切り取って、１枚リーダーカードが置いてある状態にする
                m_DeckLeaderCardInfo.m_UniqueData.RemoveRange(1, m_DeckLeaderCardInfo.m_UniqueData.Count - 1);
            }
        }
        else
        {
            m_DeckLeaderCardInfo = null;
        }

        //リーダーカードがある場合、リーダーカードをデッキリストから除外
        if (m_DeckLeaderCardInfo != null)
        {
            // Removes every entry sharing the leader's id and all three flags, so the leader
            // appears only in its own view.
            m_DeckCardList.RemoveAll(delegate (CardSystemInfo info)
            {
                return info.m_Card.id == m_DeckLeaderCardInfo.m_Card.id
                    && info.m_IsFriendCard == m_DeckLeaderCardInfo.m_IsFriendCard
                    && info.m_IsScanedCard == m_DeckLeaderCardInfo.m_IsScanedCard
                    && info.m_IsTimeLimited == m_DeckLeaderCardInfo.m_IsTimeLimited;
            });
        }

        // Summing per type happens before search and sort so that filtering works on merged
        // entries.
        m_DeckCardList = CardSystemInfo.GetSumEachType(m_DeckCardList);


        
        // Search conditions apply only once the search panel has been created; sorting always uses
        // the sort panel created in Init.
        if (m_CardSearch != null)
        {
            CardSearch.SearchCondtions(ref m_DeckCardList, m_CardSearch.GetSearchConditions());
        }
        CardSystemInfo.CardSort(ref m_DeckCardList, m_CardSort.GetSortCompareList());

        if (view_refresh)
        {
            UpdateDeckView();
        }
    }

    /// <summary>
    /// The parameter is forwarded to ContentSizeStretch; Init passes false for its first fill.
    /// </summary>
    private void UpdateDeckView(bool check_normalize_position = true)
    {
        m_CardScroll.SetDataNum(m_DeckCardList.Count);
        m_CardScroll.SetCardList(m_DeckCardList);
        m_CardScroll.ContentSizeStretch(check_normalize_position);
        m_CardScroll.RefreshCard();

        // The scrollbar and arrows are shown only when the content is wider than the visible list.
        bool scroll_enable = m_CardScroll.m_ContentRect.rect.width > m_CardScroll.m_MyRect.rect.width;
        m_CardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(scroll_enable);
        m_ArrowBtnLeft.gameObject.SetActive(scroll_enable);
        m_ArrowBtnRight.gameObject.SetActive(scroll_enable);

        SetDeckLeaderCard(m_DeckLeaderCardInfo);
    }

    private void UpdateTabView(bool first = false)
    {
        StringTable st_text = StringTable.Instance;

        DeckManager deck_manager = DeckManager.Instance;

        var limited_deck_list = deck_manager.GetLimitedDeck();
        var list = new List<string>();
        // The format receives the 1-based deck number for each normal tab.
        string fmt = st_text.GetText("menu_card_list_tab_name_format");
        string limited_heading = "menu_card_list_limited_tab_name_";
        m_DeckNum = deck_manager.GetDeckNum();
        // Passes the state start time so the count matches the date filter used in the tab loops.
        m_LimitedDeckNum = deck_manager.GetLimitedDeckNum(true, (int)m_StateStartTime);

        var tab_id = 1;
        // When the active deck is limited, its tab position is found by counting enabled decks; if
        // it is not enabled, normal deck 1 is chosen at tab 1.
        if (deck_manager.IsActiveDeckLimited())
        {
            m_ActiveDeckTab = 0;
            m_LimitedActiveDeckTab = deck_manager.GetLimitedActiveDeckId();

            var count = 0;
            var is_renew_deck = false;
            if (limited_deck_list != null)
            {
                foreach (var map_item in limited_deck_list)
                {
                    if (!map_item.Value.IsEnableDate(m_StateStartTime))
                    {
                        continue;
                    }

                    count++;
                    if (map_item.Value.m_Idx == m_LimitedActiveDeckTab)
                    {
                        is_renew_deck = true;
                        tab_id = count;
                        break;
                    }
                }
            }
            if (!is_renew_deck)
            {
                m_ActiveDeckTab = 1;
                m_LimitedActiveDeckTab = 0;
            }
        }
        else
        {
            m_ActiveDeckTab = deck_manager.GetActiveDeckId();
            m_LimitedActiveDeckTab = 0;
            // The normal tab id is offset by the limited tabs; for example, 2 limited tabs and
            // active deck 3 give tab 5.
            tab_id = m_LimitedDeckNum + m_ActiveDeckTab;
        }

        if (limited_deck_list != null)
        {
            foreach (var map_item in limited_deck_list)
            {
                if (!map_item.Value.IsEnableDate(m_StateStartTime))
                {
                    continue;
                }
                // Each limited tab label comes from a string-table key built from the prefix plus
                // the deck's m_Idx.
                list.Add(st_text.GetText(limited_heading + map_item.Value.m_Idx.ToString()));
            }
        }
        for (int i = 0; i < m_DeckNum; i++)
        {
            list.Add(string.Format(fmt, (i + 1).ToString()));
        }
        // The tab list is created only on the first call and placed first among siblings so it is
        // drawn beneath later panels.
        if (first)
        {
            var go = Instantiate(m_CanvasTabListPrefab);
            go.transform.SetParent(transform, false);
            m_DeckTabList = go.GetComponent<CanvasTabList>();
            m_DeckTabList.SetTabClickEvent(OnPointerClickDeckTab);
            go.transform.SetAsFirstSibling();
        }
        m_DeckTabList.SetTabList(list, tab_id);
        if (first)
        {
            // The first call scrolls the tab strip to the active tab; later calls only refresh
            // whether it can scroll.
            m_DeckTabList.SetContentPositionFromId(tab_id);
        }
        else
        {
            m_DeckTabList.UpdateScrollEnable();
        }
    }

    private void AutoScroll(EventButton button, bool right)
    {
        // Outside UPDATE, or when the content is narrower than the list, the press is ignored and
        // its one-shot sound is suppressed.
        if (GetPhase() != (int)PHASE.UPDATE || m_CardScroll.m_ContentRect.rect.width < m_CardScroll.m_MyRect.rect.width )
        {
            button.SetNotPlayOnceSE();
        }
        else if (right)
        {
            m_CardScroll.m_CustomScrollRect.StartAutoScrollRight();
        }
        else
        {
            m_CardScroll.m_CustomScrollRect.StartAutoScrollLeft();
        }
    }

    // チュートリアル用処理
    void TutorialBattleStart()
    {
        // Tutorial battle settings are applied before the battle scene is loaded by name.
        TutorialApplication.SetTutorialBattleSetting();
        Application.LoadLevel("BattleScene");
    }
    #endregion
}
