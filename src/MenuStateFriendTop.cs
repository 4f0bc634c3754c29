/*
 * Friend menu hub. It finds the child EventButtonScale buttons, keys each by its parent object's
 * name read as a BTN value, and routes a tap to FriendList, FriendCode or FriendCardRentalSetting.
 * The state enters IN and moves to UPDATE once both the menu fade and the slide-in are done; only
 * then are taps accepted, and a tap requests the next state and calls StateOut. OUT fades the menu
 * for FriendCardRentalSetting and slides out for the other targets, then EXIT finishes the state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// フレンド管理画面.
/// </summary>
public class MenuStateFriendTop : MenuStateBase
{
	/// <summary>
	/// PHASE.
	/// </summary>
	private enum PHASE
	{
		IN = 0,			// イン演出.
		UPDATE,			// 処理中.
		OUT,			// アウト演出.
		EXIT			// 演出終了.
	}
	public enum BTN
	{
		NONE = 0,
		FRIEND_LIST,
		FRIEND_CODE,
		CARD_RENTAL,
	} 

	// ボタンイベント作成用.
	private Dictionary<BTN, EventButtonScale> m_BtnEvent = null;

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start() {

		// Arriving here clears the battle flag, so a later FriendList opens in normal mode.
		m_ParentScene.m_isBattle = false;

		// After a finished menu fade-out, such as the one OUT starts for FriendCardRentalSetting,
		// the menu fades back in over 0.2 seconds.
		if(m_ParentScene.IsMenuFadeOutEnded()) {
			m_ParentScene.MenuFadeIn(0.2f);
		}
		
		// スライドイン.
		SlideIn(null, false);

		// The return button is disabled here, and ProcReturnBtn does nothing.
		m_ParentScene.SetReturnBtnEnable(false);

		m_ParentScene.SetStateChangeButtonVisible(true);

		m_ParentScene.SetUserStatusVisible(true);

		EventButtonScale[] m_Buttons = transform.GetComponentsInChildren<EventButtonScale>();

		if (m_Buttons != null && m_Buttons.Length > 0) {
			foreach (EventButtonScale btn in m_Buttons) {
				BTN key;
				// Buttons whose parent name is not a BTN value are skipped. A later button with
				// the same key replaces the earlier one, and the dictionary stays null if no name
				// matches.
				if (UtilityFunc.TryParse(btn.transform.parent.name, out key, true)) {
					if (m_BtnEvent == null) {
						m_BtnEvent = new Dictionary<BTN, EventButtonScale>();
					}
					m_BtnEvent[key] = btn;
					// ボタン押下した処理を設定
					m_BtnEvent[key].SetPointerClickProc(TouchClickBtn);
				}
			}
		}

		SetPhase((int)PHASE.IN);
	} // Start().

	/// <summary>
	/// Updates the main state.
	/// </summary>
	override protected void UpdateProc() {

		switch(GetPhase()) {
			case (int)PHASE.IN:      // イン演出.

				// フェード中とスライド中でないなら.
				if(!m_ParentScene.IsMenuFade() && !m_IsSlide) {
					m_ParentScene.SetUIBtnEnable(true);
					SetPhase((int)PHASE.UPDATE);
				}

				break;

			case (int)PHASE.UPDATE:
				break;

			case (int)PHASE.OUT:

				// 移行演出開始.
				if(IsPhaseInit()) {
					// Going to FriendCardRentalSetting waits for the menu fade instead of the
					// slide, both when starting and when checking for EXIT.
					if (m_ChangeState == MenuSceneMain.MenuState.FriendCardRentalSetting) {
						m_ParentScene.MenuFadeOut(0.2f);
					}
					else {
						SlideOut(null);
					}
				}


				// スライド中でないなら.
				if (m_ChangeState == MenuSceneMain.MenuState.FriendCardRentalSetting) {
					if(!m_ParentScene.IsMenuFade()) {
						SetPhase((int)PHASE.EXIT);
					}
				} else {
					if(!m_IsSlide) {
						SetPhase((int)PHASE.EXIT);
					}
				}

				break;

			case (int)PHASE.EXIT:

				// 移行演出開始.
				if(IsPhaseInit()) {
					SetFinishState(true);
				}

				break;
		}
	}

	/// <summary>
	/// ステート終了要求.
	/// </summary>
	override public void StateOut() {

		m_ParentScene.SetUIBtnEnable(false);

		SetPhase((int)PHASE.OUT);
	}

	/// <summary>
	/// 戻るボタン入力されたときの処理.
	/// </summary>
	override public void ProcReturnBtn() {
	}

	/// <summary>
	/// ボタンが押された時の処理.
	/// </summary>
	/// <param name="btn_obj">Button object.</param>
	/// <param name="event_data">Event data.</param>
	public void TouchClickBtn(GameObject btn_obj, PointerEventData event_data) {
		BTN btn;
		// Taps are dropped with a warning when the parent name is not a BTN or the phase is not
		// UPDATE; NONE falls through to the default case and does nothing.
		if(!UtilityFunc.TryParse(btn_obj.transform.parent.name, out btn, true) || GetPhase() != (int)PHASE.UPDATE) {
			Debug.LogWarning("TouchStartBtn invalid btn name: " + this.name);
			return;
		}
		switch(btn) {
		case BTN.FRIEND_LIST:	// フレンド一覧.
			ReqChangeState(MenuSceneMain.MenuState.FriendList);

			StateOut();
			break;

		case BTN.FRIEND_CODE:	// フレンド検索.
			ReqChangeState(MenuSceneMain.MenuState.FriendCode);

			StateOut();
			break;
		case BTN.CARD_RENTAL:	// カード貸出管理.
			ReqChangeState(MenuSceneMain.MenuState.FriendCardRentalSetting);

			StateOut();
			break;
		default:
			break;
		}
	} // TouchClickBtn().
}
