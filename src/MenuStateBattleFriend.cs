/*
 * Shows the two friend-battle menu buttons, gives each one a tips label, and sends taps on to
 * other menu states. Start slides the panel in and sets phase IN. UpdateProc moves to UPDATE once
 * the slide ends, and ProcReturnBtn and StartBattle act only in UPDATE. Every exit calls
 * ReqChangeState first and then StateOut, which runs OUT (slide-out) and then EXIT, where
 * SetFinishState ends this state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuStateBattleFriend : MenuStateBase {
	private enum BTN {
		FRIEND = 0,
		FRIEND_CODE,

		NUM,
	}

	[SerializeField]
	private GameObject	m_MenuButtonTipsPrefab;
	[SerializeField]
	private GameObject[]	m_MenuButton = new GameObject[ ( int )BTN.NUM ];

	private enum PHASE {
		IN = 0,
		UPDATE,
		OUT,
		EXIT,
	}

	void Start() {
		// The menu fades in over 0.2 only when an earlier fade-out has ended.
		if( m_ParentScene.IsMenuFadeOutEnded() ){
			m_ParentScene.MenuFadeIn( 0.2f );
		}
		SlideIn( null, false );

		// 戻るボタンあり
		m_ParentScene.SetReturnBtnEnable( true );
		// 切替ボタンあり
		m_ParentScene.SetStateChangeButtonVisible( true );
		m_ParentScene.SetUserStatusVisible( true );

		// One tips object is made per BTN value and parented under the m_MenuButton entry at the
		// same index, so the array must hold NUM objects in BTN order.
		for( int i = 0; i < ( int )BTN.NUM; ++i ) {
			GameObject obj = Instantiate( m_MenuButtonTipsPrefab );
			MenuButtonTips tips = obj.GetComponent<MenuButtonTips>();
			tips.m_BgRect.SetParent( m_MenuButton[i].transform, false );
			tips.SetOffset( MenuButtonTips.OFFSET_TYPE.FAR );
			tips.SetWidth( MenuButtonTips.WIDTH_TYPE.LARGE );
			switch( ( BTN )i ) {
			case BTN.FRIEND:
				tips.SetTipsText( MenuButtonTips.TEXT.BATTLE_FRIEND );
				break;
			case BTN.FRIEND_CODE:
				tips.SetTipsText( MenuButtonTips.TEXT.BATTLE_FRIEND_CODE );
				break;
			}
		}

		SetPhase( PHASE.IN );
	}

	protected override void UpdateProc() {
		switch( ( PHASE )GetPhase() ) {
		case PHASE.IN:
			// UI buttons are enabled only after the slide-in has finished.
			if( !m_IsSlide ) {
				m_ParentScene.SetUIBtnEnable( true );
				SetPhase( PHASE.UPDATE );
			}
			break;
		case PHASE.UPDATE:
			break;
		case PHASE.OUT:
			if( IsPhaseInit() ) {
				SlideOut( null );
			}
			if( !m_IsSlide ) {
				// 次へ
				SetPhase( PHASE.EXIT );
			}
			break;
		case PHASE.EXIT:
			if( IsPhaseInit() ) {
				// 後始末完了
				SetFinishState( true );
			}
			break;
		}
	}

	public override void StateOut() {
		m_ParentScene.SetUIBtnEnable( false );
		SetPhase( PHASE.OUT );
	}

	public override void ProcReturnBtn() {
		if( GetPhase() != ( int )PHASE.UPDATE ){
			return;
		}

		//! 前に戻る.
		ReqChangeState( MenuSceneMain.MenuState.BattleTop );
		StateOut();
	}

	public void TouchClickBattleBunner( GameObject btn_obj, PointerEventData event_data ) {
	}

	public void StartBattleFriend()
	{
		// Clears any stored friend id, so the code input screen, which prefills only a non-empty
		// id, opens with an empty field.
		m_ParentScene.m_ChalengFriendId = null;
		ReqChangeState(MenuSceneMain.MenuState.BattleFriendCodeInput);
		StateOut();
	}

	public void StartBattleFriendCodeInput()
	{
		ReqChangeState(MenuSceneMain.MenuState.ChallengeList);
		StateOut();
	}

	public void StartBattle( GameDefine.BATTLE_TYPE type ) {
		if( GetPhase() != ( int )PHASE.UPDATE ){
			return;
		}

		// Only FRIEND is handled. Any other type logs a warning and leaves the phase at UPDATE.
		if( type == GameDefine.BATTLE_TYPE.FRIEND ){
			m_ParentScene.m_isBattle = true;
			ReqChangeState( MenuSceneMain.MenuState.FriendList );
			m_ParentScene.m_BattleType = GameDefine.BATTLE_TYPE.FRIEND;
			// NOTE:
			// モードをセットしておく
			// Matching && FriendList
			MenuStateBattleMatching.s_MatchingType = MenuStateBattleMatching.MATCHING_TYPE.FriendWait;
			StateOut();
		} else {
			Debug.LogWarning( "Failed StartBattle !!!!! type:" + type );
		}
	}
}
