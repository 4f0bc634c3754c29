/*
 * Plays the gacha draw effect for the cards held by the parent scene, then hands control back to
 * the menu. Start creates the effect, chooses the rare or normal variant and copies the drawn
 * cards. UpdateProc waits for loading, fades in, starts the effect, and leaves through the OUT and
 * EXIT phases when the effect's finish callback runs. A failed load shows an error dialog that
 * returns to the pay selection state.
 */
using UnityEngine;
using System.Collections.Generic;

/***
 * @brief ガシャの演出を行うステート
 */
public class MenuStateGachaLotEffect : MenuStateBase {
	enum PHASE {
		LOAD_WAIT,
		LOAD_ERROR,
		IN,
		UPDATE,
		OUT,
		EXIT,
	}
	
	[SerializeField]
	private GachaLotEffect m_GachaLotEffectPrefab;

	GachaLotEffect m_GachaLotEffect;

	void Start() {
		m_GachaLotEffect = Instantiate<GachaLotEffect>( m_GachaLotEffectPrefab );
		m_GachaLotEffect.transform.SetParent( transform, false );
		
		// EVENT gachas use the same Rare effect as RARE ones; every other type gets Normal.
		if(m_ParentScene.m_GachaType == GameDefine.GACHA_TYPE.RARE || m_ParentScene.m_GachaType == GameDefine.GACHA_TYPE.EVENT)
		{
			m_GachaLotEffect.Type = GachaLotEffect.GachaType.Rare;
		}
		else
		{
			m_GachaLotEffect.Type = GachaLotEffect.GachaType.Normal;
		}

		if( m_ParentScene.m_GachaCardList.Count > 0)
		{
			m_GachaLotEffect.CardList.AddRange( m_ParentScene.m_GachaCardList );
		}
		else
		{
			Debug.LogError("あり得ない筈。。");
		}
		
		m_ParentScene.SetReturnBtnEnable( false );
		m_ParentScene.SetStateChangeButtonVisible( false );
		m_ParentScene.SetUserStatusVisible( false );
		
		SetPhase( (int)PHASE.LOAD_WAIT );
	}
	
	protected override void UpdateProc() {
		switch( (PHASE)GetPhase() ) {
		case PHASE.LOAD_WAIT:
			if( m_GachaLotEffect.IsLoaded()) {
				m_ParentScene.MenuFadeIn( 0.2f );
				SetPhase( (int)PHASE.IN );
			}
			else if( m_GachaLotEffect.IsLoadFailed() ) {
				setErrorDialog( StringTable.Instance.GetText("menu_gacha_lot_load_failed") );
				// LOAD_ERROR has no case in UpdateProc, so the state waits there until the
				// dialog's OK calls StateOut.
				SetPhase( (int)PHASE.LOAD_ERROR );
			}
			break;
		// 表示ステート
		case PHASE.IN:
			// フェードインが終わったので終了
			if( m_ParentScene.IsMenuFade() == false ) {
				// 用意した演出の再生を開始
				System.Action finishCB = () => {
					// After a login-bonus draw the menu goes home, and the flag is cleared so that
					// later draws return to the pay selection.
					if(m_ParentScene.m_isLoginBonus)
					{
						ReqChangeState( MenuSceneMain.MenuState.Home );
						m_ParentScene.m_isLoginBonus = false;
					}
					else
					{
						ReqChangeState( MenuSceneMain.MenuState.GachaPaySelectNormal );

					}
					StateOut();
				};
				m_GachaLotEffect.StartEffect( finishCB );
				
				SetPhase( (int)PHASE.UPDATE );
			}
			break;
		case PHASE.UPDATE:
			break;
		// 退出ステート
		case PHASE.OUT:
			// Does not start a second fade-out when one is already running as this phase begins.
			if( IsPhaseInit() && m_ParentScene.IsMenuFadeOut() == false ) {
				m_ParentScene.MenuFadeOut( 0.2f );
			}
			
			if( m_ParentScene.IsMenuFade() == false ) {
				SetPhase( (int)PHASE.EXIT );
			}
			break;
		case PHASE.EXIT:
			if( IsPhaseInit() ) {
				SetFinishState(true);
			}
			break;
		}
	}

	public override void StateOut() {
		SetPhase( (int)PHASE.OUT );
	}
	/// <summary>
	/// Left empty, so the return button does nothing during the effect.
	/// </summary>
	public override void ProcReturnBtn() {
		
	}

	/**
	 * エラーダイアログの生成
	 */
	private void setErrorDialog( string message ) {
		var obj = Instantiate<GameObject>( m_ParentScene.m_CanvasDialogPrefab );
		obj.transform.SetParent( this.transform, false );
		
		var dialog = obj.GetComponent<CanvasDialog>();
		dialog.SetSortingLayer( "Top" );
		dialog.SetOrderInLayer( 301 );
		dialog.Init( message, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
		dialog.AddFade();
		dialog.Open();
		
		dialog.SetOnClickProc(() => {
			ReqChangeState( MenuSceneMain.MenuState.GachaPaySelectNormal );
			StateOut();
		});
	}
}
