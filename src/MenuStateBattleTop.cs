/*
 * Builds the battle menu's horizontal list of tutorial buttons from the BTN values, then runs the
 * screen as a phase machine that UpdateProc polls. Start fills index-aligned name and sprite
 * lists, creates the button list and sizes it for either a scrolling or a fixed layout.
 * OnUpdateItem attaches tip objects to list items as they are refreshed, and TouchClickBtn maps a
 * clicked item back to a BTN through its parent's name. A click either opens a confirm dialog that
 * fades out and loads the battle scene, or requests another menu state and calls StateOut, which
 * moves through OUT to EXIT. Clicks, the return button and StartBattle only act while the phase is
 * UPDATE.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Menu state battle top.
/// </summary>
public class MenuStateBattleTop : MenuStateBase
{
	[SerializeField] private GameObject m_BattleButtonListPrefab;
	[SerializeField] private GameObject m_BattleButtonListItemSlimPrefab;
	[SerializeField] private GameObject m_CanvasTextWindowPrefab;
	[SerializeField] private Sprite m_TimeLimitBgSprite;
	[SerializeField] private GameObject m_MenuButtonTipsPrefab;
	[SerializeField] private GameObject m_CanvasAgreementDialogPrefab;
	[SerializeField] private GameObject m_CanvasModeOutlineDialogPrefab;
	[SerializeField] private EventButton m_ArrowBtnLeft;
	[SerializeField] private EventButton m_ArrowBtnRight;
	[SerializeField] private List<Transform> m_LastSiblingTrans;
	/// <summary>
	/// Read from SoloAdventureManager in Start, together with m_IsEnableTournament from
	/// TournamentListDataManager.
	/// </summary>
	private bool m_IsEnableSoloAdventure;		// ソロアドベンチャーが解放されているか
	private bool m_IsEnableTournament;			// ALTERNATIVE EVOLUTION が解放されているか
	private CanvasButtonList m_BattleButtonList;
	/// <summary>
	/// True when there are more than four buttons. It decides the list height and spacing, the
	/// anchors, and whether the scrollbar, the arrow buttons and dragging are active.
	/// </summary>
	private bool m_EnableScroll;
	private bool m_EnableTournament;			// 大会選択で閲覧出来る状態か
	/// <summary>
	/// Chooses how the OUT phase leaves the screen: a menu fade when true, a slide-out otherwise.
	/// Only ChangeMissionSelect and ChangeTournamentMode set it.
	/// </summary>
	private bool m_IsFadeOut;

	/// <summary>
	/// ボタンオブジェクト群
	/// </summary>
	private Dictionary<int, BtnObj> m_BtnObjDic = new Dictionary<int, BtnObj>();

	/// <summary>
	/// Declaration order gives both the list item index and the index into the sprite arrays. Start
	/// uses each member's name as its button name and TouchClickBtn parses it back, so renaming a
	/// member changes what a click does. BTN_NUM is only a count and never becomes a button.
	/// </summary>
	private enum BTN
	{
		TUTORIAL_BATTLE_BEGINNER1 = 0,	// チュートリアル：初級①
		TUTORIAL_BATTLE_BEGINNER2,		// チュートリアル：初級②
		TUTORIAL_BATTLE_BEGINNER3,		// チュートリアル：初級③
		TUTORIAL_BATTLE_INTERMEDIATE1,	// チュートリアル：中級①
		TUTORIAL_BATTLE_INTERMEDIATE2,	// チュートリアル：中級②
		TUTORIAL_BATTLE_EXPERT,			// チュートリアル：上級

		TUTORIAL_BATTLE_ADD_MISSION1,	// チュートリアル：追加ミッション①
		TUTORIAL_BATTLE_ADD_MISSION2,	// チュートリアル：追加ミッション②
		TUTORIAL_BATTLE_ADD_MISSION3,	// チュートリアル：追加ミッション③
		TUTORIAL_BATTLE_ADD_FREEBATTLE,	// チュートリアル：追加フリーバトル
		BTN_NUM,
	};

	#region Sprite List
	/// <summary>
	/// Both arrays are indexed by (int)BTN in Start, so the inspector must supply at least BTN_NUM
	/// entries in each, in enum order.
	/// </summary>
	[SerializeField] private Sprite[]	 m_SpriteList = new Sprite[(int)BTN.BTN_NUM];
	[SerializeField] private Sprite[]	 m_EffectSpriteList = new Sprite[(int)BTN.BTN_NUM];
	/// <summary>
	/// Badge sprite that Start gives only to the free-battle button; every other button gets null.
	/// </summary>
	[SerializeField] private Sprite		 m_NewSprite;
	#endregion

	/// <summary>
	/// Stored through SetPhase and compared as an int through GetPhase. Cases that open a popup or
	/// dialog check IsPhaseInit, so each opens once per entry into its phase rather than every
	/// frame.
	/// </summary>
	private enum PHASE
	{
		IN = 0,				// 初期化中
		UPDATE,				// 更新中
		SOLO_ADVENTURE_POPUP,	// 未解放ポップアップ
		TOURNAMENT_AGREEMENT, // 大会規約
		TOURNAMENT_POPUP,	// 未解放ポップアップ
		DIALOG,				// ダイアログ出力中
		OUT,				// 終了処理
		TUTORIAL_CONFIRM,	// チュートリアル初級導入確認
		TUTORIAL_FADE,		// チュートリアル初級導入確認フェード終了待ち
		TUTORIAL_COMINGSOON,//　チュートリアル英語(非対応)
		EXIT,				// 終了
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		// メニュー背景を移動する
		if(m_ParentScene.IsMenuFadeOutEnded())
		{
			// Fades the menu back in only when an earlier fade-out has fully finished.
			m_ParentScene.MenuFadeIn(0.2f);
		}

		// メインメニューをスライドインさせる
		SlideIn();

		// 戻るボタンを可能にする
		m_ParentScene.SetReturnBtnEnable(true);

		// ステート切り替えボタンを可能にする.
		m_ParentScene.SetStateChangeButtonVisible(true);

		// ユーザーステータスを表示
		m_ParentScene.SetUserStatusVisible(true);

		// フェーズを変更する
		SetPhase(PHASE.IN);

		// ソロアドベンチャーが解放されているか確認します
		m_IsEnableSoloAdventure = SoloAdventureManager.IsOpenAdventure();

		// 大会情報を読み込んでオープン中のものがあるか確認します
		m_IsEnableTournament = TournamentListDataManager.IsOpen();

		// These four lists are passed to Init index-aligned, so each loop pass must add exactly
		// one entry to every list.
		List<string> button_name_list = new List<string> ();
		List<Sprite> texture_list = new List<Sprite> ();
		List<Sprite> effect_sprite_list = new List<Sprite> ();
		List<Sprite> new_sprite_list = new List<Sprite> ();

		// Enum.GetValues returns the members in value order, which here is declaration order, so
		// list position matches the BTN value.
		foreach(BTN value in System.Enum.GetValues(typeof(BTN)))
		{
			switch(value)
			{
			case BTN.TUTORIAL_BATTLE_ADD_FREEBATTLE:
				new_sprite_list.Add (m_NewSprite);
				break;
			// The continue skips the three Adds below the switch, so BTN_NUM adds nothing to any
			// list. The ten real members give ten entries.
			case BTN.BTN_NUM:
				continue;
			default:
				new_sprite_list.Add (null);
				break;
			}
			// The enum name becomes the item's name, which TouchClickBtn later parses back into a
			// BTN.
			button_name_list.Add (value.ToString ());
			texture_list.Add (m_SpriteList [(int)value]);
			effect_sprite_list.Add (m_EffectSpriteList[(int)value]);
		}

		// With the current ten buttons this is true (10 > 4), so the scrolling layout is used.
		m_EnableScroll = button_name_list.Count > 4;


		// 初期化
		GameObject list_go = GameObject.Instantiate(m_BattleButtonListPrefab);
		// Passing false keeps the prefab's local layout values instead of its world position.
		list_go.transform.SetParent(this.transform, false);

		m_BattleButtonList = list_go.GetComponent<CanvasButtonList>();

		// Registered before Init, so items built during Init are already passed to OnUpdateItem.
		m_BattleButtonList.SetOnItemUpdate(new UnityEngine.Events.UnityAction<int, GameObject>(
			this.OnUpdateItem));

		m_BattleButtonList.m_InfiniteScroll.SetItemPrefab(m_BattleButtonListItemSlimPrefab);

		RectTransform rect = m_BattleButtonList.m_InfiniteScroll.GetComponent<RectTransform> ();
		if(m_EnableScroll)
		{
			// Scrolling layout: height 406 with a 356 interval. The fixed layout below pairs
			// height 378 with a 274 interval.
			rect.sizeDelta = new Vector2(rect.sizeDelta.x, 406.0f);
			m_BattleButtonList.SetIntervalButtonWidth(356.0f);
		}
		else
		{
			rect.sizeDelta = new Vector2(rect.sizeDelta.x, 378.0f);
			m_BattleButtonList.SetIntervalButtonWidth(274.0f);
		}

		// コールバック登録
		m_BattleButtonList.SetOnClickProc(new UnityEngine.Events.UnityAction<GameObject, UnityEngine.EventSystems.PointerEventData>(TouchClickBtn));
		m_BattleButtonList.Init(button_name_list, texture_list.ToList(), effect_sprite_list.ToList (), new_sprite_list.ToList());

		// ボタン数が4以下なら横スクロールバーを出さない
		if(!m_EnableScroll)
		{
			// Without scrolling, the list is anchored and pivoted at its parent's centre and
			// nudged 12 units left.
			rect.anchorMin = Vector2.one * 0.5f;
			rect.anchorMax = Vector2.one * 0.5f;
			rect.pivot = Vector2.one * 0.5f;
			m_BattleButtonList.m_CustomScrollRect.m_MyRect.anchoredPosition = new Vector2(-12.0f, m_BattleButtonList.m_CustomScrollRect.m_MyRect.anchoredPosition.y);
		}

		// ボタン位置微調整
		m_BattleButtonList.m_CustomScrollRect.content.anchoredPosition = new Vector2(0.0f, 21.0f);
		// Dragging stays off while the menu slides in. The IN phase turns it back on only when
		// m_EnableScroll is true.
		m_BattleButtonList.m_CustomScrollRect.horizontal = false;
		m_BattleButtonList.m_CustomScrollRect.horizontalScrollbar.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0.0f, 7.0f);

		// 左右オートスクロール可能か
		m_ArrowBtnLeft.SetPointerClickProc(delegate(){
			this.AutoScroll(true);
		});

		m_ArrowBtnRight.SetPointerClickProc(delegate(){
			this.AutoScroll(false);
		});

		// スクロールバー表示
		m_BattleButtonList.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(m_EnableScroll);
		m_ArrowBtnLeft.gameObject.SetActive (m_EnableScroll);
		m_ArrowBtnRight.gameObject.SetActive (m_EnableScroll);
		// Disabling the component removes drag scrolling as well as the hidden scrollbar.
		m_BattleButtonList.m_CustomScrollRect.enabled = m_EnableScroll;

		// The list was parented to this transform above, so moving these transforms to last
		// sibling makes them draw over it. Later entries in the list end up on top.
		if(m_LastSiblingTrans != null && m_LastSiblingTrans.Count > 0)
		{
			foreach(var item in m_LastSiblingTrans){
				item.SetAsLastSibling ();
			}
		}
	}

	/// <summary>
	/// ボタンオブジェクト
	/// </summary>
	private class BtnObj
	{
		/// <summary>
		/// Holds the objects that belong to one list item. OnUpdateItem creates each one once per
		/// reduced index and keeps it in m_BtnObjDic for the life of this state.
		/// </summary>
		public GameObject m_Obj = null;
		public CanvasTextWindow m_CanvasTextWindow = null;
		public CanvasButton m_CanvasButton = null;
		public MenuButtonTips m_ButtonTips = null;
	};

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void UpdateProc()
	{
		// Polled every frame. Phases that show UI act on their first frame; OUT and TUTORIAL_FADE
		// keep polling until their fades finish.
		switch((PHASE)GetPhase())
		{
		// Waits for both the slide-in and the menu fade to end, then enables the UI and enters
		// UPDATE.
		case PHASE.IN:
			// スライドインが終了したら更新に移行
			if(!m_IsSlide && !m_ParentScene.IsMenuFade())
			{
				// ボタンをタッチ出来るようにする
				m_ParentScene.SetUIBtnEnable(true);
				m_BattleButtonList.m_CustomScrollRect.horizontal = m_EnableScroll;
				// 更新処理へ
				SetPhase(PHASE.UPDATE);
			}
			break;
		case PHASE.UPDATE:
			// 更新
			break;
		case PHASE.SOLO_ADVENTURE_POPUP:
			// Closing the popup calls ChangeMissionSelect, which sets m_IsFadeOut and moves to
			// OUT. TOURNAMENT_POPUP below works the same way and calls ChangeTournamentMode.
			if(IsPhaseInit())
			{
				// OPEN POPUP.
				GameObject obj = GameObject.Instantiate(m_CanvasModeOutlineDialogPrefab);
				obj.transform.SetParent(this.transform, false);
				CanvasModeOutlinePopup popup = obj.GetComponent<CanvasModeOutlinePopup>();
				popup.SetOutlineType(CanvasModeOutlinePopup.OUTLINE_TYPE.SOLO_ADVENTURE);
				popup.Open();
				popup.SetClosedProc((bool is_toggle_on)=>
					{
						// ステート変更、遷移
						ChangeMissionSelect();
					});
			}
			break;
		case PHASE.TOURNAMENT_POPUP:
			if(IsPhaseInit())
			{
				// OPEN POPUP.
				GameObject obj = GameObject.Instantiate(m_CanvasModeOutlineDialogPrefab);
				obj.transform.SetParent(this.transform, false);
				CanvasModeOutlinePopup popup = obj.GetComponent<CanvasModeOutlinePopup>();
				popup.SetOutlineType(CanvasModeOutlinePopup.OUTLINE_TYPE.TAIKAI);
				popup.Open();
				popup.SetClosedProc((bool is_toggle_on)=>
					{
						// ステート変更、遷移
						ChangeTournamentMode();
					});
			}
			break;
		case PHASE.OUT:
			// Starts the fade or the slide once on entry. The check below runs every frame until
			// both the slide and the fade are done.
			if(IsPhaseInit())
			{
				if(m_IsFadeOut)
				{
					m_ParentScene.MenuFadeOut(0.2f);
				}
				else
				{
					SlideOut();
				}
			}
			if(!m_IsSlide && !m_ParentScene.IsMenuFade())
			{
				SetPhase(PHASE.EXIT);
			}
			break;
		// Entered from TouchClickBtn for the five beginner and intermediate stages, after the
		// tutorial stage has been set.
		case PHASE.TUTORIAL_CONFIRM:
			{
				if(IsPhaseInit())
				{
					// Show Warning Text.
					GameObject dialog_go = GameObject.Instantiate(m_ParentScene.m_CanvasDialogPrefab);
					dialog_go.transform.SetParent(this.transform, false);
					CanvasDialog dialog = dialog_go.GetComponent<CanvasDialog>();
					dialog.SetSortingLayer("Top");
					dialog.SetOrderInLayer(GameDefine.SORT_ORDER_SYSTEM);
					dialog.AddFade();
					dialog.Init(StringTable.Instance.GetText("menu_tutorial_confirm"),
						CanvasDialog.BTN_TYPE.YES_NO,
						CanvasDialog.SIZE_TYPE.MIDIUM);
					dialog.Open();
					dialog.SetOnClickProc((bool is_yes)=>{
						// Clears the handler first so that a second click while the dialog closes
						// does nothing.
						dialog.SetOnClickProc((System.Action)null);
						if(is_yes)
						{
							// Input is disabled before the close animation so that no other button
							// can start a transition during the fade.
							m_ParentScene.SetUIBtnEnable(false);
							dialog.Close(()=>{
								// Fade Out.
								m_ParentScene.MenuFadeOut(0.2f);
								DSM.FadeOut(0.2f);
								GameObject.Destroy(dialog_go);
								// TUTORIAL_FADE then polls each frame until the menu fade-out
								// ends.
								SetPhase(PHASE.TUTORIAL_FADE);
							});
						}
						else
						{
							dialog.Close(()=>{
								GameObject.Destroy(dialog_go);
								// Choosing No returns to UPDATE. The tutorial stage set by the
								// click is not reset here.
								SetPhase(PHASE.UPDATE);
							});
						}
					});
				}
				break;
			}
		case PHASE.TUTORIAL_COMINGSOON:
			{
				if(IsPhaseInit())
				{
					// Show Warning Text.
					GameObject dialog_go = GameObject.Instantiate(m_ParentScene.m_CanvasDialogPrefab);
					dialog_go.transform.SetParent(this.transform, false);
					CanvasDialog dialog = dialog_go.GetComponent<CanvasDialog>();
					dialog.SetSortingLayer("Top");
					dialog.SetOrderInLayer(GameDefine.SORT_ORDER_SYSTEM);
					dialog.AddFade();
					dialog.Init(StringTable.Instance.GetText("menu_english_only"),
						CanvasDialog.BTN_TYPE.OK,
						CanvasDialog.SIZE_TYPE.MIDIUM);
					dialog.Open();
					// OK clears its own handler, closes the dialog and returns to UPDATE.
					dialog.SetOnClickProc(()=>{
						dialog.SetOnClickProc((System.Action)null);
						dialog.Close(()=>{
							GameObject.Destroy(dialog_go);
							SetPhase(PHASE.UPDATE);
						});
					});
				}
				break;
			}
		case PHASE.TUTORIAL_FADE:
			{
				// Starts the battle on the first frame after the menu fade-out has ended.
				if(m_ParentScene.IsMenuFadeOutEnded())
				{
					// チュートリアルバトル開始
					TutorialBattleStart();
				}
			}
			break;
		case PHASE.EXIT:
			// SetFinishState is called once, on entry to EXIT.
			if(IsPhaseInit())
			{
				// 終了
				SetFinishState(true);
			}
			break;
		}
	}

	/// <summary>
	/// Raises the state out event.
	/// </summary>
	public override void StateOut()
	{
		// UI input is turned off before the phase changes, so no click lands between the state
		// request and the exit.
		m_ParentScene.SetUIBtnEnable(false);
		// 終了処理へ
		SetPhase(PHASE.OUT);
	}

	/// <summary>
	/// Raises the return button event.
	/// </summary>
	public override void ProcReturnBtn()
	{
		// 更新中以外は無視
		if(GetPhase() != (int)PHASE.UPDATE)
		{
			// Ignoring the return button outside UPDATE stops a second state request during a
			// transition or while a dialog is open.
			return;
		}

		// ロビーへ戻る
		ReqChangeState(MenuSceneMain.MenuState.Home);

		// ステートアウト
		StateOut();
	}

	/// <summary>
	/// Returns early only when the phase is not UPDATE and scrolling is disabled; otherwise it
	/// starts the auto scroll in the requested direction.
	/// </summary>
	private void AutoScroll(bool left)
	{
		// 更新中以外は無視
		if(GetPhase() != (int)PHASE.UPDATE && !m_EnableScroll)
		{
			return;
		}

		// left = true; は左へautoscroll
		if(left)
		{
			m_BattleButtonList.m_CustomScrollRect.StartAutoScrollLeft();
		}
		else
		{
			m_BattleButtonList.m_CustomScrollRect.StartAutoScrollRight();
		}
	}
		

	/// <summary>
	/// Called by the button list when an item refreshes. The cache is keyed by idx modulo the
	/// button count, for example 12 % 10 = 2, while the tip switch below uses idx as is, so an idx
	/// of 10 or more reaches the default case and only logs a warning.
	/// </summary>
	private void OnUpdateItem(int idx, GameObject go)
	{
		// Inactive items are skipped, so no tip objects are created for them.
		if(!go.activeSelf)
		{
			return;
		}

		BtnObj btn_obj = null;

		int num = idx % m_BattleButtonList.GetButtonNum ();

		// プレハブが存在しているかチェック
		if(!m_BtnObjDic.ContainsKey(num))
		{
			BtnObj b_obj = new BtnObj();

			b_obj.m_Obj = go;

			// 説明ウインドウ
			GameObject tips_window_go = GameObject.Instantiate(m_CanvasTextWindowPrefab);
			b_obj.m_CanvasTextWindow = tips_window_go.GetComponent<CanvasTextWindow>();
			// The window's background is re-parented under the button, 171 units above it.
			b_obj.m_CanvasTextWindow.m_BgRect.SetParent(b_obj.m_Obj.transform, false);
			b_obj.m_CanvasTextWindow.m_BgRect.anchoredPosition = new Vector2(0, 171.0f);
			b_obj.m_CanvasTextWindow.m_BgImage.sprite = m_TimeLimitBgSprite;
			b_obj.m_CanvasTextWindow.m_BgImage.color = new Color(0.75f, 0, 0, 0.625f);
			b_obj.m_CanvasTextWindow.SetWidth (246.0f);

			// ボタン
			b_obj.m_CanvasButton = go.GetComponent<CanvasButton>();

			// Select Tips.
			GameObject select_tips_go = GameObject.Instantiate(m_MenuButtonTipsPrefab);
			b_obj.m_ButtonTips = select_tips_go.GetComponent<MenuButtonTips>();
			b_obj.m_ButtonTips.m_BgRect.SetParent(b_obj.m_Obj.transform, false);
			b_obj.m_ButtonTips.SetOffset(MenuButtonTips.OFFSET_TYPE.FAR);
			b_obj.m_ButtonTips.SetWidth(MenuButtonTips.WIDTH_TYPE.DEFAULT);

			// The first item seen for a reduced index becomes its cached object; later refreshes
			// reuse it.
			m_BtnObjDic[num] = b_obj;
			btn_obj = m_BtnObjDic[num];

		}
		// Update
		else if(m_BtnObjDic.ContainsKey(num))
		{
			btn_obj = m_BtnObjDic[num];
		}

		// 再生成中になることがあるため、チェック
		if(btn_obj == null)
		{
			return;
		}

		// Both overlays are hidden on every refresh before this item's tip text is set.
		btn_obj.m_CanvasTextWindow.gameObject.SetActive(false);
		btn_obj.m_ButtonTips.gameObject.SetActive(false);

		// ボタン番号
		BTN type = (BTN)idx;

		// Interactable is reset on each refresh.
		btn_obj.m_CanvasButton.m_EventBtn.interactable = true;

		switch(type)
		{
		case BTN.TUTORIAL_BATTLE_BEGINNER1:
			btn_obj.m_ButtonTips.SetTipsText (MenuButtonTips.TEXT.TUTORIAL);
			break;
		case BTN.TUTORIAL_BATTLE_BEGINNER2:
			btn_obj.m_ButtonTips.SetTipsText (MenuButtonTips.TEXT.TUTORIAL);
			break;
		case BTN.TUTORIAL_BATTLE_BEGINNER3:
			btn_obj.m_ButtonTips.SetTipsText (MenuButtonTips.TEXT.TUTORIAL);
			break;
		case BTN.TUTORIAL_BATTLE_INTERMEDIATE1:
			btn_obj.m_ButtonTips.SetTipsText (MenuButtonTips.TEXT.TUTORIAL);
			break;
		case BTN.TUTORIAL_BATTLE_INTERMEDIATE2:
			btn_obj.m_ButtonTips.SetTipsText (MenuButtonTips.TEXT.TUTORIAL);
			break;
		case BTN.TUTORIAL_BATTLE_EXPERT:
			btn_obj.m_ButtonTips.SetTipsText (MenuButtonTips.TEXT.TUTORIAL);
			break;
		case BTN.TUTORIAL_BATTLE_ADD_MISSION1:
			btn_obj.m_ButtonTips.SetTipsText (MenuButtonTips.TEXT.TUTORIAL);
			break;
		case BTN.TUTORIAL_BATTLE_ADD_MISSION2:
			btn_obj.m_ButtonTips.SetTipsText (MenuButtonTips.TEXT.TUTORIAL);
			break;
		case BTN.TUTORIAL_BATTLE_ADD_MISSION3:
			btn_obj.m_ButtonTips.SetTipsText (MenuButtonTips.TEXT.TUTORIAL);
			break;
		case BTN.TUTORIAL_BATTLE_ADD_FREEBATTLE:
			btn_obj.m_ButtonTips.SetTipsText (MenuButtonTips.TEXT.TUTORIAL);
			break;

		default:
			Debug.LogWarning("Failed OnUpdateItem !!!!! idx:" + idx);
			break;
		}
	}

	/// <summary>
	/// Raises the buttone vent.
	/// </summary>
	/// <param name="btn_obj">Button object.</param>
	/// <param name="event_data">Event data.</param>
	public void TouchClickBtn(GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data)
	{
		BTN type = BTN.BTN_NUM;
		// The clicked object's parent carries the enum name given in Start. A failed parse,
		// BTN_NUM, or any phase other than UPDATE logs a warning and ignores the click.
		if(!UtilityFunc.TryParse(btn_obj.transform.parent.name, out type, true)
			|| type == BTN.BTN_NUM
			|| GetPhase() != (int)PHASE.UPDATE)
		{
			Debug.LogWarning("TouchStartBtn invalid btn name: " + name);
			return;
		}
		switch(type)
		{
		// The first five stages go through the confirm dialog. Expert and the three additional
		// missions go straight to a random battle, and free battle goes to CPU selection.
		case BTN.TUTORIAL_BATTLE_BEGINNER1:
			TutorialApplication.SetTutorialStage(TutorialApplication.TutorialStage.Beginner1);
			SetPhase(PHASE.TUTORIAL_CONFIRM);
			break;
		case BTN.TUTORIAL_BATTLE_BEGINNER2:
			TutorialApplication.SetTutorialStage(TutorialApplication.TutorialStage.Beginner2);
			SetPhase(PHASE.TUTORIAL_CONFIRM);
			break;
		case BTN.TUTORIAL_BATTLE_BEGINNER3:
			TutorialApplication.SetTutorialStage(TutorialApplication.TutorialStage.Beginner3);
			SetPhase(PHASE.TUTORIAL_CONFIRM);
			break;
		case BTN.TUTORIAL_BATTLE_INTERMEDIATE1:
			TutorialApplication.SetTutorialStage(TutorialApplication.TutorialStage.Intermediate1);
			SetPhase(PHASE.TUTORIAL_CONFIRM);
			break;
		case BTN.TUTORIAL_BATTLE_INTERMEDIATE2:
			TutorialApplication.SetTutorialStage(TutorialApplication.TutorialStage.Intermediate2);
			SetPhase(PHASE.TUTORIAL_CONFIRM);
			break;
		case BTN.TUTORIAL_BATTLE_EXPERT:
			TutorialApplication.SetTutorialStage(TutorialApplication.TutorialStage.Advanced);
			// StartBattle checks the phase again; that check passes here because the click was
			// only accepted in UPDATE.
			StartBattle(GameDefine.BATTLE_TYPE.RANDOM);
			break;
		case BTN.TUTORIAL_BATTLE_ADD_MISSION1:
			TutorialApplication.SetTutorialStage(TutorialApplication.TutorialStage.Additional_Mission1);
			StartBattle (GameDefine.BATTLE_TYPE.RANDOM);
			break;
		case BTN.TUTORIAL_BATTLE_ADD_MISSION2:
			TutorialApplication.SetTutorialStage(TutorialApplication.TutorialStage.Additional_Mission2);
			StartBattle (GameDefine.BATTLE_TYPE.RANDOM);
			break;
		case BTN.TUTORIAL_BATTLE_ADD_MISSION3:
			TutorialApplication.SetTutorialStage(TutorialApplication.TutorialStage.Additional_Mission3);
			StartBattle (GameDefine.BATTLE_TYPE.RANDOM);
			break;
		case BTN.TUTORIAL_BATTLE_ADD_FREEBATTLE:
			// チュートリアルデッキへ遷移させます
			TutorialApplication.SetTutorialStage(TutorialApplication.TutorialStage.Additional_FreeBattle);
			// フリーバトルCPU選択へ移行.
			ReqChangeState(MenuSceneMain.MenuState.FreeBattleSelectCpu);
			// ステートアウト.
			StateOut();
			break;
		default:
			Debug.LogError("Button Error!!!");
			break;
		}
	}

	// チュートリアルバトル開始
	void TutorialBattleStart()
	{
		// Applies the tutorial battle settings before LoadLevel replaces the scene.
		TutorialApplication.SetTutorialBattleSetting();
		// スタート
		Application.LoadLevel("BattleScene");
	}

	/// <summary>
	/// ミッション選択へ変更する
	/// </summary>
	private void ChangeMissionSelect()
	{
		// Reached when the solo-adventure popup closes. Setting m_IsFadeOut makes OUT fade the
		// menu instead of sliding it out.
		ReqChangeState(MenuSceneMain.MenuState.BattleMissionSelect);
		m_IsFadeOut = true;
		m_ParentScene.m_BattleType = GameDefine.BATTLE_TYPE.MISSION;
		StateOut();
	}

	/// <summary>
	/// 大会モードへ変更する
	/// </summary>
	private void ChangeTournamentMode()
	{
		ReqChangeState(MenuSceneMain.MenuState.TournamentTop);
		m_IsFadeOut = true;
		m_ParentScene.m_BattleType = GameDefine.BATTLE_TYPE.TOURNAMENT;
		StateOut();
	}

	/// <summary>
	/// バトル開始
	/// </summary>
	/// <param name="type">Type.</param>
	public void StartBattle(GameDefine.BATTLE_TYPE type)
	{
		// Outside UPDATE the request is ignored and no state change is made.
		if(GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}
		switch(type){
		// A random battle goes to deck selection with the Random matching type. Battle types other
		// than RANDOM and FRIEND do nothing and leave the phase at UPDATE.
		case GameDefine.BATTLE_TYPE.RANDOM:
			ReqChangeState(MenuSceneMain.MenuState.BattleDeckSelect);
			m_ParentScene.m_BattleType = type;
			MenuStateBattleMatching.s_MatchingType = MenuStateBattleMatching.MATCHING_TYPE.Random;
			StateOut();
			break;
		case GameDefine.BATTLE_TYPE.FRIEND:
			// A friend battle sets m_isBattle before opening the friend list, which sets
			// FriendWait matching.
			m_ParentScene.m_isBattle = true;
			ReqChangeState(MenuSceneMain.MenuState.FriendList);
			m_ParentScene.m_BattleType = GameDefine.BATTLE_TYPE.FRIEND;
			MenuStateBattleMatching.s_MatchingType = MenuStateBattleMatching.MATCHING_TYPE.FriendWait;
			StateOut();
			break;
		}
	}
}
