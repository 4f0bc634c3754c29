/*
 * Shows the gacha result screen: the menu fades in, the screen waits in UPDATE for the OK button,
 * and then it asks for the pay-select state and fades out to EXIT. The hardware return button is
 * ignored here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/**
 * 掘り出し結果表示.
 */
public class MenuStateGachaResult : MenuStateBase
{
	[SerializeField]
	private GameObject m_OKBtnObj;
	private CanvasGroup m_OkBtnCanvasGroup;

	private enum PHASE
	{
		IN = 0,
		UPDATE,
		OUT,
		EXIT,
	}

	private void Start()
	{
		m_ParentScene.MenuFadeIn( 0.2f );
		m_ParentScene.SetReturnBtnEnable( false );
		m_ParentScene.SetUserStatusVisible( false );

		// ボタンの表示
		EventButtonScale okBtn = m_OKBtnObj.GetComponent< EventButtonScale >();
		// If a component is missing from the OK button object, that step is simply skipped.
		if( okBtn != null ){
			okBtn.SetPointerClickProc (TouchClickOkBtn);
		}
		CanvasGroup cg = m_OKBtnObj.GetComponent< CanvasGroup >();
		if( cg != null ){
			m_OkBtnCanvasGroup = cg;
		}

		// 初期ステート
		SetPhase( (int)PHASE.IN );
	}

	protected override void UpdateProc()
	{
		switch( (PHASE)GetPhase() ){
		case PHASE.IN:// (演出)入場ステージ
			if( m_ParentScene.IsMenuFade() == false ){
				// 更新ステージへ.
				SetPhase( (int)PHASE.UPDATE );
			}
			break;
		case PHASE.UPDATE://更新ステージ
			break;
		case PHASE.OUT:
			if( IsPhaseInit() ){
				m_ParentScene.MenuFadeOut( 0.2f );
			}
			// 退場時.
			if( m_ParentScene.IsMenuFade() == false ){
				SetPhase( (int)PHASE.EXIT );
			}
			break;
		case PHASE.EXIT:
			if( IsPhaseInit() ){
				SetFinishState( true );
			}
			break;
		}
	}

	public override void StateOut()
	{
		SetPhase( (int)PHASE.OUT );
	}

	public override void ProcReturnBtn()
	{
	}

	private void TouchClickOkBtn (GameObject obj, PointerEventData event_data)
	{
		// The next state is requested before the OUT fade starts, so it is already set when EXIT
		// finishes this state.
		ReqChangeState (MenuSceneMain.MenuState.GachaPaySelectNormal);
		StateOut ();
	}
}
