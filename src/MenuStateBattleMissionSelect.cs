/*
 * Shows the solo adventure missions that are open now as a row of banner buttons, each able to
 * open its reward list or to move on to the enemy deck screen. UpdateProc runs a phase machine. It
 * fetches adventure data, fills m_ViewDataDic, m_ButtonNames and m_SpriteDic, and builds the list
 * in Init once the load counter is zero. It then slides or fades in, waits for input in UPDATE,
 * and slides or fades out before marking the state finished. Every touch handler acts only in
 * UPDATE, so input during a transition, an open outline or an error is ignored.
 */
using LitJson;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class MenuStateBattleMissionSelect : MenuStateBase
{
    /// <summary>
    /// Phases run top to bottom on success. ERROR is reached from the fetch or from Init, and
    /// SHOW_OUTLINE is left again through UPDATE when its popup closes.
    /// </summary>
    private enum PHASE
    {
        CONNECT_GET_SOLO_ADVENTURE,
        RESOURCE_LOAD_WAIT,
        IN,
        UPDATE,
        SHOW_OUTLINE,
        ERROR,
        OUT,
        EXIT,
    }

    [SerializeField]
    private GameObject m_BattleButtonListPrefab;
	[SerializeField]
	private GameObject m_SoloAdventureButtonPrefab;
    [SerializeField]
    private GameObject m_CanvasModeOutlineDialogPrefab;
    [SerializeField]
    private GameObject m_CanvasDialogScrollPrefab;

    [SerializeField]
    private CanvasDummyButton m_OutlineButtonDummy;   
    [SerializeField]
    private EventButton m_ArrowBtnLeft;
    [SerializeField]
    private EventButton m_ArrowBtnRight;
    [SerializeField]
    private List<Transform> m_LastSiblingTrans;

    private Dictionary<string, ViewData> m_ViewDataDic = new Dictionary<string, ViewData>(); // ボタンリスト名をキーにして演出情報のHashが入っている
    private Dictionary<string, Sprite> m_SpriteDic = new Dictionary<string, Sprite>(); // テクスチャファイル名keyにしたSprite配列

    private CanvasButtonList m_BattleButtonList = null;
    /// <summary>
    /// Holds the solo_adventure_id keys in fetch order. Init passes this list to the button list,
    /// and OnUpdateItem and the touch handlers read those ids back as keys into m_ViewDataDic.
    /// </summary>
    private List<string> m_ButtonNames = new List<string>(); // リストの並び順を緊張する必要があるので、ディクショナリとは別に用意

    private List<SoloAdventureButton> m_SoloAdventureBtnList = new List<SoloAdventureButton>();
    /// <summary>
    /// True only when more than two missions are open. It gates the scrollbar, the arrow buttons
    /// and AutoScroll, and it is applied to horizontal scrolling only once the IN phase ends.
    /// </summary>
    private bool m_IsEnableScroll = false;

    private string m_ErrorMessage = string.Empty;
    private int     m_LoadingResourceNum = 0;   // ロード中のリソース数

    /// <summary>
    /// m_IsFadeIn and m_IsFadeOut pick a menu fade instead of a slide for entering and leaving. A
    /// fade is used on entry when the menu had already faded out, and on exit when returning to
    /// BattleTop.
    /// </summary>
    private bool    m_IsFadeIn = false;
    private bool    m_IsFadeOut = false;

    /// <summary>
    /// Per-mission data bundled for one button: the server record, the master table row, the reward
    /// rows and the highest clear count among those rewards.
    /// </summary>
    private class ViewData
    {
        public T_solo_adventure_data m_Data = null;
        public M_solo_adventure m_TableData = null;
        public List<ResponseSoloAdventureRewardData.CustomRewardData> m_RewardDataList = null;
        public int m_RewardClearCountMax = 0;

        public ViewData(T_solo_adventure_data data, M_solo_adventure table_data, List<ResponseSoloAdventureRewardData.CustomRewardData> reward_data)
        {
            m_Data = data;
            m_TableData = table_data;
            m_RewardDataList = reward_data;
            m_RewardClearCountMax = 0;

            // The highest cleard_count becomes the star total. For rewards at 1, 3 and 5 clears
            // the max is 5. A null or empty list leaves it at 0.
            if (m_RewardDataList != null && m_RewardDataList.Count > 0)
            {
                for (int i = 0, max = m_RewardDataList.Count; i < max; ++i)
                {
                    if (m_RewardDataList[i].cleard_count > m_RewardClearCountMax)
                    {
                        m_RewardClearCountMax = m_RewardDataList[i].cleard_count;
                    }
                }
            }
        }
    }

    //　初期化
    void    Start ()
	{
        // When the previous screen left the menu faded out, this state fades back in; otherwise it
        // prepares the slide-in, which SlideIn starts once the list exists.
        if (m_ParentScene.IsMenuFadeOutEnded())
        {
            m_IsFadeIn = true;
        }

        if (!m_IsFadeIn)
        {
            SlideInReady(null);
        }
	    
        m_ParentScene.SetReturnBtnEnable(true);
        m_ParentScene.SetStateChangeButtonVisible(false);
        m_ParentScene.SetUserStatusVisible(true);

        // The fetch starts on the next UpdateProc. The selected id is reset to "-1" here, so the
        // scene holds no mission until TouchClickBtn picks one.
        SetPhase(PHASE.CONNECT_GET_SOLO_ADVENTURE);

        m_ParentScene.m_SoloAdventureId = "-1";
        m_ParentScene.m_BattleType = GameDefine.BATTLE_TYPE.MISSION;

        //　ルール確認ボタンのテキストを変更
        m_OutlineButtonDummy.m_CanvasButton.SetTextFromStringTable("word_rule_confirm", true); //「ルールを確認」
    }

    //　メインループ
    protected override void UpdateProc()
    {
        switch ((PHASE)GetPhase())
        {
            case PHASE.CONNECT_GET_SOLO_ADVENTURE:
                // IsPhaseInit keeps the request to a single send when the phase is entered. The
                // callback alone moves the phase on, to RESOURCE_LOAD_WAIT or ERROR.
                if (IsPhaseInit())
                {
                    // ソロ冒険デッキリスト取得情報取得
                    new ConnectGetSoloAdventureData((ConnectBase connect, ResponseData response) => {

                        // A successful response with no open adventure is still an error, shown
                        // with a fixed string instead of response.error.
                        if (response.result)
                        {
                            if (!SoloAdventureManager.IsOpenAdventure())
                            {
                                m_ErrorMessage = StringTable.Instance.GetText("menu_battle_mission_not_exist_mission");
                                SetPhase(PHASE.ERROR);
                            }
                            else
                            {
                                // テクスチャアセットバンドルのロード開始(ソロ冒険で利用されているもの)
                                StartAssetBundleResourcesLoad();

                                SetPhase(PHASE.RESOURCE_LOAD_WAIT);
                            }
                        }
                        else
                        {
                            m_ErrorMessage = response.error;
                            SetPhase(PHASE.ERROR);
                        }
                    });
                }
                break;

            case PHASE.RESOURCE_LOAD_WAIT:

                // アセットバンドルのロードを待つ
                if (m_LoadingResourceNum <= 0)
                {
                    // Init can itself switch to ERROR when a banner is missing. The check below
                    // stops that phase from being replaced by IN and keeps the list from sliding
                    // in.
                    Init();
                    if (GetPhase() == (int)PHASE.ERROR)
                    {
                        break;
                    }

                    if (m_IsFadeIn)
                    {
                        m_ParentScene.MenuFadeIn(0.2f);
                    }
                    else
                    {
                        SlideIn();
                    }

                    SetPhase(PHASE.IN);
                }
                break;

            case PHASE.IN:

                // The list stays unclickable and not scrollable until both the slide and the fade
                // finish. Only then are the buttons enabled and horizontal scrolling set from
                // m_IsEnableScroll.
                if (m_IsSlide == false && m_ParentScene.IsMenuFade() == false)
                {
                    // ボタンの操作を可能に
                    m_ParentScene.SetUIBtnEnable(true);

                    // スクロール可能状態に復帰
                    m_BattleButtonList.m_CustomScrollRect.horizontal = m_IsEnableScroll;
                    SetPhase(PHASE.UPDATE);
                }
                break;

            case PHASE.UPDATE:
                // ユーザー操作待ち
                break;

            case PHASE.ERROR:
                if (IsPhaseInit())
                {
                    // If the menu is faded out or fading out, it is faded in first so the error
                    // dialog is visible. Cancelling the pending slide-in keeps a later transition
                    // from this state from running it.
                    if (m_ParentScene.IsMenuFadeOut() || m_ParentScene.IsMenuFadeOutEnded())
                    {
                        m_ParentScene.MenuFadeIn(0.2f);
                    }
                    //このState内でボタンを押して遷移する可能性があるのでCancelSlideInReady()しておく
                    CancelSlideInReady();

                    GameObject instance = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
                    instance.transform.SetParent(transform, false);
                    CanvasDialog canvas_dialog = instance.GetComponent<CanvasDialog>();
                    canvas_dialog.SetSortingLayer("GUI");
                    canvas_dialog.SetOrderInLayer(75);
                    canvas_dialog.AddFade();
                    canvas_dialog.Init(m_ErrorMessage, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
                    canvas_dialog.Open();
                    // Closing the error dialog always leaves for BattleTop with a fade, as the
                    // return button does.
                    canvas_dialog.SetOnClickProc(()=> {
                        m_IsFadeOut = true;
                        ReqChangeState(MenuSceneMain.MenuState.BattleTop);
                        StateOut();
                    });
                }
                break;
            
            case PHASE.OUT:
                // The exit transition starts once on entering OUT. Later frames only poll until
                // both the slide and the fade have ended, then go to EXIT, which flags the state
                // as finished a single time.
                if (IsPhaseInit())
                {
                    if (m_IsFadeOut)
                    {
                        m_ParentScene.MenuFadeOut(0.2f);
                    }
                    else
                    {
                        SlideOut();
                    }
                }

                if (m_IsSlide == false && m_ParentScene.IsMenuFade() == false )
                {
                    SetPhase(PHASE.EXIT);
                }
                break;

            case PHASE.EXIT:
                if (IsPhaseInit())
                {
                    SetFinishState(true);
                }
                break;
        }
    }

    // State終了命令
    public override void StateOut()
    {
        m_ParentScene.SetUIBtnEnable(false);
        SetPhase(PHASE.OUT);
    }

    // 戻るボタンが押された
    public override void ProcReturnBtn()
    {
        // UPDATE以外は無視
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        // The return button leaves with a fade to BattleTop, while picking a mission slides out
        // through TouchClickBtn.
        m_IsFadeOut = true;
        ReqChangeState(MenuSceneMain.MenuState.BattleTop);
        StateOut();
    }

    private void StartAssetBundleResourcesLoad()
    {
        List<T_solo_adventure_data> adventure_data_list = SoloAdventureManager.data;
        int now_time = (int)GameTimer.GetNowTime();
        // A mission counts as open only strictly between start_at and end_at, compared with the
        // current time cast to int. A mission whose start_at equals now is skipped.
        List<T_solo_adventure_data> open_data = adventure_data_list.FindAll(_data => now_time > _data.start_at && now_time < _data.end_at);

        for (int i = 0, max = open_data.Count; i < max; ++i)
        {
            T_solo_adventure_data data = open_data[i];
            m_ViewDataDic[data.solo_adventure_id] = new ViewData(data, SoloAdventureTable.Get(data.solo_adventure_id), SoloAdventureManager.GetReward(data.solo_adventure_id));
            m_ButtonNames.Add(data.solo_adventure_id);

            // バナー画像のSpriteアセットバンドルを読み込み開始していなかったら
            string file_path = "image/battle_mode/";
            // Banners are cached by banner_image_id, so missions sharing an image load it once.
            // Resources.Load runs synchronously and returns null when no sprite is found at the
            // path, and that null is stored as it is.
            if (!m_SpriteDic.ContainsKey(data.banner_image_id))
            {
                string texture_name = data.banner_image_id;
                m_SpriteDic[texture_name] = null;
                var load_file_path = StringTable.Instance.GetBuiltInFilePath(file_path + data.banner_image_id);
                var texture = Resources.Load<Sprite>(load_file_path);
                m_SpriteDic[texture_name] = texture;
            }
        }
    }

    //　バナー画像ロード完了後の初期化
    private void Init()
    {
	    // Collects one sprite per entry of m_ViewDataDic. The first missing or null sprite stops
	    // the scan, and the whole screen turns into a load error instead of showing a partial
	    // list.
	    List<Sprite>	banner_image = new List<Sprite>();
	    
		//　ロードしてきたテクスチャデータを組み合わせて、ボタンに情報が設定された配列を作る
        bool is_invalid_data = false;
        foreach (ViewData data in m_ViewDataDic.Values)
        {
            // A missing key or a key whose sprite is null aborts here.
            if (m_SpriteDic.ContainsKey(data.m_Data.banner_image_id) && m_SpriteDic[data.m_Data.banner_image_id] != null)
            {
                banner_image.Add(m_SpriteDic[data.m_Data.banner_image_id]);
            }
            else
            {
                Debug.LogWarning("Failed AssetBundleLoad !!!!! image_id:" + data.m_Data.banner_image_id);
                is_invalid_data = true;
                break;
            }
        }

        if (is_invalid_data)
        {
            m_ErrorMessage = StringTable.Instance.GetText("menu_battle_mission_failed_load_texture"); ;
            SetPhase(PHASE.ERROR);
            return;
        }

        // With three or more missions the list scrolls. With one or two it is centred, its
        // scrollbar and arrows are hidden, and the scroll rect is disabled.
        m_IsEnableScroll = m_ButtonNames.Count > 2;

        //　ボタンリスト生成
        GameObject button_list = Instantiate(m_BattleButtonListPrefab);
        button_list.transform.SetParent(transform, false);

        m_BattleButtonList = button_list.GetComponent<CanvasButtonList>();

        // リストにボタンを追加する関数
        m_BattleButtonList.m_CustomScrollRect.m_MyRect.anchoredPosition = new Vector2(0f, -4f);
        m_BattleButtonList.m_CustomScrollRect.m_MyRect.sizeDelta = new Vector2(m_BattleButtonList.m_CustomScrollRect.m_MyRect.sizeDelta.x, 464f);
        m_BattleButtonList.m_InfiniteScroll.SetItemPrefab(m_SoloAdventureButtonPrefab);
        RectTransform rect = m_BattleButtonList.m_InfiniteScroll.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, 394f);
        m_BattleButtonList.SetIntervalButtonWidth(546f);

        m_BattleButtonList.SetOnClickProc(TouchClickBtn);
        m_BattleButtonList.SetOnItemUpdate(OnUpdateItem);
        
        // ボタンリスト初期化
        m_BattleButtonList.Init(m_ButtonNames, banner_image.ToList());

        // ソロ冒険のリストが2件以下の場合は特殊処理
        if (!m_IsEnableScroll)
        {
            // Centred anchors and pivot, plus the 20 unit x shift below, place the non-scrolling
            // buttons in the middle of the view.
            rect.anchorMin = Vector2.one * 0.5f;
            rect.anchorMax = Vector2.one * 0.5f;
            rect.pivot = Vector2.one * 0.5f;

            m_BattleButtonList.m_CustomScrollRect.m_MyRect.anchoredPosition = new Vector2(20f, m_BattleButtonList.m_CustomScrollRect.m_MyRect.anchoredPosition.y);
        }
        m_BattleButtonList.m_CustomScrollRect.content.anchoredPosition = Vector2.zero;
        // Horizontal scrolling is off until the IN phase has ended, so the list cannot be dragged
        // while it is sliding or fading in.
        m_BattleButtonList.m_CustomScrollRect.horizontal = false;
        m_BattleButtonList.m_CustomScrollRect.horizontalScrollbar.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -22f);
        // The arrows call AutoScroll, which repeats the UPDATE and scroll checks, so a tap while
        // hidden or mid-transition does nothing.
        m_ArrowBtnLeft.SetPointerClickProc(()=>
        {
            AutoScroll(true);
        });
        m_ArrowBtnRight.SetPointerClickProc(()=>
        {
            AutoScroll(false);
        });

        // Each listed Transform is moved to the end of its parent's children, in list order, so
        // they draw above the newly added button list.
        m_BattleButtonList.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(m_IsEnableScroll);
        m_ArrowBtnLeft.gameObject.SetActive(m_IsEnableScroll);
        m_ArrowBtnRight.gameObject.SetActive(m_IsEnableScroll);
        m_BattleButtonList.m_CustomScrollRect.enabled = m_IsEnableScroll;
        // Transformを一番前面にする
        if (m_LastSiblingTrans != null && m_LastSiblingTrans.Count > 0)
        {
            for (int i = 0, max = m_LastSiblingTrans.Count; i < max; ++i)
            {
                m_LastSiblingTrans[i].SetAsLastSibling();
            }
        }
    }
    
    //　オートスクロール
    private void AutoScroll(bool left)
    {
        // Arrow taps outside UPDATE or with scrolling disabled are dropped.
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        if (!m_IsEnableScroll)
        {
            return;
        }


        if (left)
        {
            m_BattleButtonList.m_CustomScrollRect.StartAutoScrollLeft();
        }
        else
        {
            m_BattleButtonList.m_CustomScrollRect.StartAutoScrollRight();
        }
    }
    
    //　ルール確認ボタンが押下された
    public void TouchSoloAdventureOutline()
    {
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        // SHOW_OUTLINE blocks every UPDATE-gated handler while the popup is open. The close
        // callback ignores the toggle value and only restores UPDATE.
        SetPhase(PHASE.SHOW_OUTLINE);

        GameObject outline_dialog = Instantiate(m_CanvasModeOutlineDialogPrefab);
        outline_dialog.transform.SetParent(transform, false);

        CanvasModeOutlinePopup outline = outline_dialog.GetComponent<CanvasModeOutlinePopup>();
        outline.SetOutlineType(CanvasModeOutlinePopup.OUTLINE_TYPE.SOLO_ADVENTURE);
        outline.SetToggleEnable(false);
        outline.Open();
        outline.SetClosedProc((is_toggle_on) => {
            SetPhase(PHASE.UPDATE);
        });
    }

    private void TouchClickRewardList(GameObject btn_obj, PointerEventData event_data)
    {
        // UPDATE以外は無視
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        // The reward button is a child of the list item, and the item's GameObject name is the
        // solo_adventure_id used as the dictionary key.
        string key = btn_obj.transform.parent.gameObject.name;
        if (m_ViewDataDic.ContainsKey(key))
        {
            ViewData data = m_ViewDataDic[key];

            string text = string.Empty;
            // Builds one header line per run of equal cleard_count, then one line per reward. For
            // counts 1, 1 and 3 the text is header(1), reward, reward, header(3), reward. A reward
            // with count 0 gets no header, since count_check starts at 0.
            int count_check = 0;
            foreach (var reward_data in data.m_RewardDataList)
            {
                if (count_check != reward_data.cleard_count)
                {
                    if (text != string.Empty)
                    {
                        text += "\n";
                    }
                    text += StringTable.Instance.GetFormat("menu_battle_mission_reward_topic", reward_data.cleard_count);
                    count_check = reward_data.cleard_count;
                }
                text += "\n" + reward_data.GetReceiveText(true);
            }

            GameObject instance = Instantiate(m_CanvasDialogScrollPrefab);
            instance.transform.SetParent(transform, false);
            CanvasDialogScroll canvas_dialog = instance.GetComponent<CanvasDialogScroll>();
            canvas_dialog.SetSortingLayer("GUI");
            canvas_dialog.SetOrderInLayer(75);
            canvas_dialog.AddFade();

            // ダイアログの背景だと中央寄せになってしまうので、テキスト設置用の空オブジェクトを追加する
            HyphenationJpn text_info = canvas_dialog.GetText(canvas_dialog.AddText(string.Empty));
            text_info.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;

            canvas_dialog.Init(text, CanvasDialogScroll.BTN_TYPE.OK, CanvasDialogScroll.SIZE_TYPE.MEDIUM);

            // 少しダイアログを大きくする
            canvas_dialog.m_BgRectTrans.sizeDelta += new Vector2(300, 50);
            // The background grows by 300 by 50 and the mask by 300 in width. The scroll view
            // moves by (155, -35), so the wider list text sits inside the enlarged frame.
            canvas_dialog.m_BgMaskTrans.sizeDelta += new Vector2(300, 0);
            canvas_dialog.m_BgMaskTrans.anchoredPosition = new Vector2(0, 10);
            canvas_dialog.m_Scroll.GetComponent<RectTransform>().anchoredPosition += new Vector2(155, -35);

            // タイトルオブジェクト
            GameObject obj_title = new GameObject("DialogTitle");
            // The title is a new Text placed 180 units up on the background. It copies font, size,
            // style, spacing and colour from the dialog's first text so it matches the dialog's
            // own styling.
            RectTransform rect_title = obj_title.AddComponent<RectTransform>();
            rect_title.SetParent(canvas_dialog.m_BgRectTrans, false);
            rect_title.anchoredPosition = new Vector2(0, 180);
            rect_title.sizeDelta = new Vector2(600, 74);

            Text text_title = canvas_dialog.GetText(0).GetComponent<Text>();
            Text text_comp = obj_title.AddComponent<Text>();
            text_comp.font = text_title.font;
            text_comp.fontSize = text_title.fontSize;
            text_comp.fontStyle = text_title.fontStyle;
            text_comp.lineSpacing = text_title.lineSpacing;
            text_comp.alignment = TextAnchor.MiddleCenter;
            text_comp.color = text_title.color;

            // The title names the mission through its table row's enemy deck name.
            text_comp.text = StringTable.Instance.GetFormat("menu_battle_mission_rewardlist_title", StringTable.Instance.GetText(data.m_TableData.enemy_deck_name_text_id));
            
            canvas_dialog.Open();
            canvas_dialog.SetOnClickProc(()=>
            {
                // The OK button closes the dialog and destroys its instance only after the close
                // finishes.
                canvas_dialog.Close(()=> {
                    Destroy(instance);
                });
            });
        }
        else
        {
            Debug.LogWarning("Failed TouchClickRewardList !!!!! dic_key:" + key);
        }

    }

    //　ソロ冒険が押下された
    private void TouchClickBtn(GameObject btn_obj, PointerEventData event_data)
    {
        // UPDATE以外は無視
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        string key = btn_obj.transform.parent.gameObject.name;
        if (m_ViewDataDic.ContainsKey(key))
        {
            ViewData data = m_ViewDataDic[key];
			// The chosen id is stored on the parent scene for the next state, which then replaces
			// this one with a slide-out because m_IsFadeOut stays false.
			m_ParentScene.m_SoloAdventureId = data.m_Data.solo_adventure_id;

            ReqChangeState(MenuSceneMain.MenuState.BattleMissionEnemyDeck);
            StateOut();
        }
        else
        {
            Debug.LogWarning("Failed TouchClickEvent !!!!! dic_key:" + key);
        }
    }

    private void OnUpdateItem(int idx, GameObject go)
    {
        // 非アクティブな要素の更新を防ぐ
        if (!go.activeSelf)
        {
            return;
        }

        SoloAdventureButton ui = null;

        // すでに生成されたボタンの情報を書き換える
        // クリックイベントは CanvasButtonList.OnClick で、ボタンリスト名をKeyに取得している
        // Uiオブジェクトの名前は ロード済み画像配列の配列番号を登録しているので、
        // この値から、引数にとった idxに含まれるボタンリストの名前でHashTableからボタンに必要な情報を取得する
        // テクスチャアセットの初期化が終わっていない場合は、アクティブにならないのでこの関数も呼ばれない。

        int buttonArrayNumber = idx % m_BattleButtonList.GetButtonNum();
        // Item objects are reused while scrolling. idx modulo the button count maps an item to its
        // slot, so with 3 buttons idx 5 maps to slot 2. A slot seen for the first time wires its
        // reward button once and is cached in m_SoloAdventureBtnList.
        if (buttonArrayNumber >= m_SoloAdventureBtnList.Count)
        {
            ui = go.GetComponent<SoloAdventureButton>();
            // Drags and pointer down and up events on the reward button are passed on to the
            // scroll rect, so a swipe that starts on the button can still scroll the list.
            ui.m_RewardConfirmButton.m_EventBtn.SetTargetDragEventThrow(m_BattleButtonList.m_CustomScrollRect.gameObject);
            ui.m_RewardConfirmButton.m_EventBtn.SetThrowEventFlag(typeof(IPointerDownHandler), true);
            ui.m_RewardConfirmButton.m_EventBtn.SetThrowEventFlag(typeof(IPointerUpHandler), true);
            ui.m_RewardConfirmButton.SetTextFromStringTable("menu_battle_mission_rewardlist_button", false);
            ui.m_RewardConfirmButton.m_EventBtn.SetPointerClickProc(TouchClickRewardList);
            m_SoloAdventureBtnList.Add(ui);
        }
        else
        {
            ui = m_SoloAdventureBtnList[buttonArrayNumber];
        }

        // go.name must be a key of m_ViewDataDic, which holds only solo_adventure_id values from
        // StartAssetBundleResourcesLoad.
        ViewData data = m_ViewDataDic[go.name];

        // Start and end are Unix times turned into DateTime, then shifted by the UTC offset in
        // seconds before the period is shown.
        long offset = UtilityFunc.GetUtcOffset();
        DateTime start = UtilityFunc.ConvertUnixTimeToDateTime(data.m_Data.start_at).AddSeconds(offset);
        DateTime end = UtilityFunc.ConvertUnixTimeToDateTime(data.m_Data.end_at).AddSeconds(offset);

        ui.SetShowPeriod(start, end);
        // Stars show the player's cleared count against the highest clear count that has a reward.
        ui.SetStarNum(data.m_Data.cleared_count, data.m_RewardClearCountMax);
    }
}
