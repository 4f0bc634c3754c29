/*
 * Builds and runs a menu screen that shows the battle buttons as a horizontal button list and
 * sends each press on to another menu state or to a dialog. Start turns the BTN enum names and
 * m_SpriteList into list items, sets up scrolling and the arrow buttons, then enters PHASE.IN.
 * UpdateProc drives the phases: it waits for the slide-in, stays idle in UPDATE, opens the
 * TENKAITI dialogs once on phase entry, and finishes after the slide-out. Input is accepted only
 * in UPDATE. The chosen battle type and matching type are written to m_ParentScene and
 * MenuStateBattleMatching before StateOut runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class MenuStateBattleRankTop : MenuStateBase {

	//プレハブ
	[SerializeField] private GameObject m_BattleButtonListPrefab = null;
	[SerializeField] private GameObject m_BattleButtonListItemSlimPrefab = null;
	[SerializeField] private GameObject m_MenuButtonTipsPrefab = null;
	[SerializeField] private EventButton m_ArrowBtnLeft = null;
	[SerializeField] private EventButton m_ArrowBtnRight = null;
	[SerializeField] private List<Transform> m_LastSiblingTrans = null;
	[SerializeField] private GameObject m_TenkaitiPopupPrefab = null;
	[SerializeField] private GameObject m_TenkaitiAgreementPrefab = null;

	//画像
	[SerializeField] private Sprite[] m_SpriteList = new Sprite[(int)BTN.BTN_NUM];

	private CanvasButtonList m_BattleButtonList;
	/// <summary>
	/// Set in Start when there are more than four names. The five BTN values before BTN_NUM give 5
	/// &gt; 4, so this is currently true.
	/// </summary>
	private bool m_EnableScroll = false;
	/// <summary>
	/// Keyed by idx % button count, so a recycled list item reuses the tips object already made for
	/// its button. With 5 buttons, idx 7 maps to key 2.
	/// </summary>
	private Dictionary<int, MenuButtonTips> m_ButtonTipsDic = new Dictionary<int, MenuButtonTips>();

	/// <summary>
	/// UPDATE is the only phase in which clicks, the return button and battle starts are handled.
	/// The TENKAITI phases each open one dialog, and the dialog's close callback picks the next
	/// phase.
	/// </summary>
	private enum PHASE {
		IN = 0,			//フェードイン
		UPDATE = 1,		//更新
		TENKAITI_AGREEMENT,	//天下統一戦利用規約確認ダイアログ
		TENKAITI_POPUP,	//天下統一戦ダイアログ
		TENKAITI_NOT_HELD,	//天下統一戦未開催ダイアログ
		DIALOG,			//ダイアログ表示中
		OUT,			//フェードアウト
		EXIT,			//終了
	}

	private enum BTN {
		BATTLE = 0,
		FRIEND_BATTLE,
		TENKAITI,
		STAR_GET_LEADER,
		RANKING,
		BTN_NUM,
	}

	void Start() {

		if (m_ParentScene.IsMenuFadeOutEnded()) {
			m_ParentScene.MenuFadeIn();
		}
		SlideIn();

		m_ParentScene.SetReturnBtnEnable(true);
		m_ParentScene.SetStateChangeButtonVisible(true);
		m_ParentScene.SetUserStatusVisible(true);

		List<string> button_name_list = new List<string>();
		// Enum.GetValues returns the values in ascending order, so the names run BATTLE to
		// RANKING. TouchClickBtn later parses these names back into BTN, so they must stay exact
		// enum names.
		foreach (BTN val in Enum.GetValues(typeof(BTN))) {
			if (val == BTN.BTN_NUM) {
				continue;
			}
			button_name_list.Add(val.ToString());
		}

		List<Sprite> button_sprite_list = new List<Sprite>();
		button_sprite_list.AddRange(m_SpriteList);

		m_EnableScroll = (button_name_list.Count > 4);

		//勝負ボタンリスト生成
		GameObject battle_button_list_obj = UnityEngine.Object.Instantiate(m_BattleButtonListPrefab);
		battle_button_list_obj.transform.SetParent(this.transform, false);

		m_BattleButtonList = battle_button_list_obj.GetComponent<CanvasButtonList>();
		m_BattleButtonList.SetOnItemUpdate(OnUpdateItem);

		m_BattleButtonList.m_InfiniteScroll.SetItemPrefab(m_BattleButtonListItemSlimPrefab);
		RectTransform scroll_rect = m_BattleButtonList.m_InfiniteScroll.GetComponent<RectTransform>();
		// Both branches use the same height of 378. Only the button interval differs: 294 with
		// scrolling and 274 without.
		if (m_EnableScroll) {
			scroll_rect.sizeDelta = new Vector2(scroll_rect.sizeDelta.x, 378);
			m_BattleButtonList.SetIntervalButtonWidth(294);
		} else {
			scroll_rect.sizeDelta = new Vector2(scroll_rect.sizeDelta.x, 378);
			m_BattleButtonList.SetIntervalButtonWidth(274);
		}

		m_BattleButtonList.SetOnClickProc(TouchClickBtn);
		m_BattleButtonList.Init(button_name_list, button_sprite_list, null, null);

		// Without scrolling, the list is centred by anchors and pivot, then nudged 12 units left.
		if (!m_EnableScroll) {
			scroll_rect.anchorMin = Vector2.one * 0.5f;
			scroll_rect.anchorMax = Vector2.one * 0.5f;
			scroll_rect.pivot = Vector2.one * 0.5f;

			m_BattleButtonList.m_CustomScrollRect.m_MyRect.anchoredPosition = new Vector2(-12, m_BattleButtonList.m_CustomScrollRect.m_MyRect.anchoredPosition.y);
		}
		m_BattleButtonList.m_CustomScrollRect.content.anchoredPosition = new Vector2(0, 5);
		// Dragging stays off during the slide-in. PHASE.IN turns it back on, to m_EnableScroll,
		// once the slide ends.
		m_BattleButtonList.m_CustomScrollRect.horizontal = false;
		(m_BattleButtonList.m_CustomScrollRect.horizontalScrollbar.GetComponent<RectTransform>()).anchoredPosition
			= new Vector2(0, -8);

		m_ArrowBtnLeft.SetPointerClickProc(delegate() {
			AutoScroll(true);
		});

		m_ArrowBtnRight.SetPointerClickProc(delegate() {
			AutoScroll(false);
		});

		m_BattleButtonList.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(m_EnableScroll);
		m_ArrowBtnLeft.gameObject.SetActive(m_EnableScroll);
		m_ArrowBtnRight.gameObject.SetActive(m_EnableScroll);
		m_BattleButtonList.m_CustomScrollRect.enabled = m_EnableScroll;

		//表示順位於を末尾にするもの指定
		if (m_LastSiblingTrans != null && m_LastSiblingTrans.Count > 0) {
			foreach (Transform trans in m_LastSiblingTrans) {
				trans.SetAsLastSibling();
			}
		}

		SetPhase((int)PHASE.IN);
	}

	protected override void UpdateProc() {
		switch ((PHASE)GetPhase()) {
		case PHASE.IN:
			// PHASE.IN leaves only when m_IsSlide is false. The UI buttons become active at the
			// same moment as UPDATE.
			if (!m_IsSlide) {	//スライド移動終了時 
				m_ParentScene.SetUIBtnEnable(true);
				m_BattleButtonList.m_CustomScrollRect.horizontal = m_EnableScroll;
				SetPhase((int)PHASE.UPDATE);
			}
			break;

		case PHASE.UPDATE:
			break;

		case PHASE.TENKAITI_AGREEMENT:
			// IsPhaseInit limits the dialog creation to the first update of this phase, so only
			// one dialog is made.
			if (IsPhaseInit()) {
				//ダイアログ生成
				GameObject dialog_obj = UnityEngine.Object.Instantiate(m_TenkaitiAgreementPrefab);
				dialog_obj.transform.SetParent(this.transform, false);
				CanvasAgreementDialog dialog = dialog_obj.GetComponent<CanvasAgreementDialog>();
				dialog.SetAgreementType(CanvasAgreementDialog.AGREEMENT_TYPE.TENKAITI);
				dialog.Open();
				// Agreeing goes on to the explanation popup if its flag is set, and otherwise
				// straight to the rank battle. Declining loads MenuScene.
				dialog.SetClosedProc(delegate(bool is_agree) {
					if (is_agree) {
						if (UserStatusManager.data.is_shown_explanation_ranked_battle) {
							SetPhase((int)PHASE.TENKAITI_POPUP);
						} else {
							ChangeRankBattle();
						}
					} else {
						Application.LoadLevel("MenuScene");
					}
				});
			}
			break;

		case PHASE.TENKAITI_POPUP:
			if (IsPhaseInit()) {
				//ダイアログ生成
				GameObject dialog_obj = UnityEngine.Object.Instantiate(m_TenkaitiPopupPrefab);
				dialog_obj.transform.SetParent(this.transform, false);
				CanvasModeOutlinePopup dialog = dialog_obj.GetComponent<CanvasModeOutlinePopup>();
				dialog.SetOutlineType(CanvasModeOutlinePopup.OUTLINE_TYPE.TENKAITI);
				dialog.Open();
				// The toggle value is ignored here; closing the popup always starts the rank
				// battle.
				dialog.SetClosedProc(delegate(bool is_toggle_on) {
					ChangeRankBattle();
				});
			}
			break;

		case PHASE.TENKAITI_NOT_HELD:
			if (IsPhaseInit()) {
				//ダイアログ生成
				GameObject dialog_obj = UnityEngine.Object.Instantiate(m_TenkaitiPopupPrefab);
				dialog_obj.transform.SetParent(this.transform, false);
				CanvasModeOutlinePopup dialog = dialog_obj.GetComponent<CanvasModeOutlinePopup>();
				// The toggle is turned off for this dialog, and closing it only returns to UPDATE.
				dialog.SetOutlineType(CanvasModeOutlinePopup.OUTLINE_TYPE.TENKAITI_NOT_HELD);
				dialog.SetToggleEnable(false);
				dialog.Open();
				dialog.SetClosedProc(delegate(bool is_toggle_on) {
					SetPhase((int)PHASE.UPDATE);
				});
			}
			break;

		case PHASE.OUT:		//終了演出 
			// SlideOut starts once. The phase then waits for the slide to end before moving to
			// EXIT.
			if (IsPhaseInit()) {
				SlideOut();
			}
			if (!m_IsSlide) {
				SetPhase((int)PHASE.EXIT);
			}
			break;
		case PHASE.EXIT:		//終了 
			if (IsPhaseInit()) {
				SetFinishState(true);
			}
			break;
		}

	}

	public override void StateOut() {
		// UI buttons are disabled first so that no further presses arrive during the slide-out.
		m_ParentScene.SetUIBtnEnable(false);
		SetPhase((int)PHASE.OUT);
	}

	public override void ProcReturnBtn() {
		// Outside UPDATE, for example while a dialog is open or a slide is running, the press is
		// ignored. This avoids a second state change.
		if (GetPhase() != (int)PHASE.UPDATE) {
			return;
		}
		ReqChangeState(MenuSceneMain.MenuState.BattleTop);
		StateOut();
	}

	private void OnUpdateItem(int idx, GameObject go) {
		// Inactive items are skipped. A tips object is attached to the first item shown for its
		// index and reused after that.
		if (!go.activeSelf) {
			return;
		}
		int btn_idx = idx % m_BattleButtonList.GetButtonNum();

		MenuButtonTips button_tips = null;
		if (!m_ButtonTipsDic.ContainsKey(btn_idx)) {
			GameObject obj = UnityEngine.Object.Instantiate(m_MenuButtonTipsPrefab);
			button_tips = obj.GetComponent<MenuButtonTips>();
			button_tips.m_BgRect.SetParent(go.transform, false);
			button_tips.SetOffset(MenuButtonTips.OFFSET_TYPE.DEFAULT);
			button_tips.SetWidth(MenuButtonTips.WIDTH_TYPE.DEFAULT);
			m_ButtonTipsDic[btn_idx] = button_tips;
		} else {
			button_tips = m_ButtonTipsDic[btn_idx];
		}

		BtnObj btn_obj = new BtnObj();
		btn_obj.m_Obj = go;
		btn_obj.m_CanvasButton = go.GetComponent<CanvasButton>();

		switch((BTN)idx) {
		case BTN.BATTLE:
			button_tips.SetTipsText(MenuButtonTips.TEXT.RANDOM_BATTLE);
			break;
		case BTN.FRIEND_BATTLE:
			button_tips.SetTipsText(MenuButtonTips.TEXT.FRIEND_BATTLE);
			break;
		case BTN.TENKAITI:
			button_tips.SetTipsText(MenuButtonTips.TEXT.TENKAITI_LEAGUE);
			// The greyed-out look comes from setting the transition to None and darkening the
			// colour. The button still receives clicks; StartBattle then opens the
			// TENKAITI_NOT_HELD dialog.
			if (!UserStatusManager.data.is_ranked_battle) {
				// ボタングレーアウト
				btn_obj.m_CanvasButton.m_EventBtn.transition = Selectable.Transition.None;
				btn_obj.m_CanvasButton.m_BtnImage.color = new Color(0.3f, 0.3f, 0.3f);
			}
			break;
		case BTN.STAR_GET_LEADER:
			button_tips.SetTipsText(MenuButtonTips.TEXT.STAR_GET_LEADER);
			break;
		case BTN.RANKING:
			button_tips.SetTipsText(MenuButtonTips.TEXT.RANKING);
			break;
		}

	}

	/// <summary>
	/// Built fresh in each OnUpdateItem call, where only m_Obj and m_CanvasButton are filled.
	/// </summary>
	private class BtnObj {
		public GameObject m_Obj = null;
		public CanvasTextWindow m_CanvasTextWindow = null;
		public CanvasButton m_CanvasButton = null;
		public MenuButtonTips m_ButtonTips = null;
	}

	public void TouchClickBtn(GameObject btn_obj, PointerEventData  event_data) {
		BTN type = BTN.BTN_NUM;
		// The button is identified by its parent's name, parsed with case ignored. A name that
		// fails to parse, BTN_NUM, or a phase other than UPDATE only logs a warning.
		if (!UtilityFunc.TryParse(btn_obj.transform.parent.name, out type, true)
			|| type == BTN.BTN_NUM
			|| GetPhase() != (int)PHASE.UPDATE) {
			Debug.LogWarning("TouchStartBtn invalid btn name: " + this.name);
			return;
		}

		switch(type) {
		case BTN.BATTLE:
			StartBattle(GameDefine.BATTLE_TYPE.RANDOM);
			break;
		case BTN.FRIEND_BATTLE:
			ReqChangeState(MenuSceneMain.MenuState.BattleFriend);
			StateOut();
			break;
		case BTN.TENKAITI:
			StartBattle(GameDefine.BATTLE_TYPE.RANK);
			break;
		case BTN.STAR_GET_LEADER:
			ReqChangeState(MenuSceneMain.MenuState.BattleSpecialCard);
			StateOut();
			break;
		case BTN.RANKING:
			ReqChangeState(MenuSceneMain.MenuState.BattleRanking);
			StateOut();
			break;
		default:
			Debug.LogWarning("Failed TouchClickBtn !!!!! btn:" + type);
			break;
		}
	}

	// ランダム対戦開始
	public void StartBattleRandom() {
		StartBattle(GameDefine.BATTLE_TYPE.RANDOM);
	}

	// 対戦開始
	public void StartBattle(GameDefine.BATTLE_TYPE type) {
		// Every path, including RANK, is handled only in UPDATE. RANDOM and FRIEND store the
		// battle type and matching type before StateOut so the next state can read them.
		if (GetPhase() != (int)PHASE.UPDATE) {
			return;
		}
		switch (type) {
		case GameDefine.BATTLE_TYPE.RANDOM:
			ReqChangeState(MenuSceneMain.MenuState.BattleDeckSelect);
			m_ParentScene.m_BattleType = type;
			MenuStateBattleMatching.s_MatchingType = MenuStateBattleMatching.MATCHING_TYPE.Random;
			StateOut();
			break;
		case GameDefine.BATTLE_TYPE.FRIEND:
			//フレンドにデータ(この時点ではフレンド未定)
			m_ParentScene.m_isBattle = true;
			ReqChangeState(MenuSceneMain.MenuState.FriendList);
			m_ParentScene.m_BattleType = GameDefine.BATTLE_TYPE.FRIEND;
			MenuStateBattleMatching.s_MatchingType = MenuStateBattleMatching.MATCHING_TYPE.FriendWait;
			StateOut();
			break;
		case GameDefine.BATTLE_TYPE.RANK:
			// Rank check order: not held leads to TENKAITI_NOT_HELD; otherwise the terms flag
			// leads to TENKAITI_AGREEMENT; otherwise the explanation flag leads to TENKAITI_POPUP;
			// otherwise the rank battle starts at once.
			if (!UserStatusManager.data.is_ranked_battle) {
				SetPhase((int)PHASE.TENKAITI_NOT_HELD);
			} else {
				if (UserStatusManager.data.is_shown_explanation_ranked_battle_terms_of_use) {
					SetPhase((int)PHASE.TENKAITI_AGREEMENT);
				} else {
					if (UserStatusManager.data.is_shown_explanation_ranked_battle) {
						SetPhase((int)PHASE.TENKAITI_POPUP);
					} else {
						ChangeRankBattle();
					}
				}
			}
			break;
		}
	}

	// 天下統一戦開始
	private void ChangeRankBattle() {
		// Reached directly from StartBattle or from the close callbacks of the agreement and popup
		// dialogs. It moves to deck select with the RANK type and the Ranker matching type set.
		ReqChangeState(MenuSceneMain.MenuState.BattleDeckSelect);
		m_ParentScene.m_BattleType = GameDefine.BATTLE_TYPE.RANK;
		MenuStateBattleMatching.s_MatchingType = MenuStateBattleMatching.MATCHING_TYPE.Ranker;
		StateOut();
	}

	private void AutoScroll(bool left) {
		// The method returns early only when the phase is not UPDATE and scrolling is disabled at
		// the same time. Otherwise the list starts an auto-scroll in the given direction.
		if (GetPhase() != (int)PHASE.UPDATE
			&& !m_EnableScroll) {	//スライド 
			return;
		}
		if (left) {
			m_BattleButtonList.m_CustomScrollRect.StartAutoScrollLeft();
		} else {
			m_BattleButtonList.m_CustomScrollRect.StartAutoScrollRight();
		}
	}

}
