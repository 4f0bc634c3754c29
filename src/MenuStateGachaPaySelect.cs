/*
 * Runs the screen where the player picks how many draws to make from the gacha chosen earlier,
 * then pays for and performs the draw. Start builds the pay set from the parent scene's
 * m_GachaIndex and m_GachaType and wires the buttons, and UpdateProc then moves the phase through
 * IN, UPDATE, START_CONFIRM, CONNECT and OUT to EXIT. The tap handlers act only in UPDATE: they
 * open a dialog or store m_ExecNum, and each dialog's close callback puts the phase back to
 * UPDATE. On a successful play request the cards are rolled on the client, added to the user's
 * card data, and paid for with jewels or money. The results are left in
 * m_ParentScene.m_GachaCardList for the GachaLotEffect state.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/**
 * メニュー画面のガチャ決定画面.
 */
public class MenuStateGachaPaySelect : MenuStateBase
{
	/// <summary>
	/// DIALOG and LINEUP_DIALOG have no case in UpdateProc, so the state only sits in them until a
	/// dialog callback sets UPDATE again.
	/// </summary>
	private enum PHASE
	{
		IN = 0,
		UPDATE,
		START_CONFIRM,//掘り出しガチャを始めますか？表示ステージ
		LINEUP,
		LINEUP_DIALOG,
		CONNECT,//通信ステージ
		DIALOG,
		OUT,
		EXIT,
	}

	private enum BTN
	{
		LineupButton = 0,
	}


	[SerializeField]
	private GachaPaySet m_GachaPayPrefab;
	/// <summary>
	/// Keys are the GameObject names of the GachaPayButtons, and the click handler looks up the
	/// clicked object's name, so a tap counts only when that name matches a key.
	/// </summary>
	private Dictionary<string, GachaPayButton> m_GachaBtnDic;
	/// <summary>
	/// The confirm, card-limit and lineup dialogs all share this field, and their close callbacks
	/// read the field rather than a local variable.
	/// </summary>
	private CanvasDialog m_CanvasDialog;
	/// <summary>
	/// TouchClickGachaStartBtn sets the draw count before entering START_CONFIRM, and CONNECT reads
	/// it for the request string, the number of rolls and the total cost.
	/// </summary>
	private int m_ExecNum;

	private static int m_DebugEffectRarity;

	/// <summary>
	/// When this is set, the OUT phase fades the menu instead of sliding the panel out.
	/// </summary>
	private bool m_IsFadeOut;

	private GachaPaySet m_GachaPaySet;

	private Dictionary<BTN, CanvasDummyButton> m_BtnEvent;

	/// <summary>
	/// If the menu fade-out has already finished the screen fades in, and otherwise it slides in;
	/// the IN phase waits for whichever of the two is running.
	/// </summary>
	private void Start()
	{
		if ( m_ParentScene.IsMenuFadeOutEnded() == true )
		{
			m_ParentScene.MenuFadeIn( 0.2f );
		}
		else {
			SlideIn( null, false );
		}

		m_ParentScene.SetReturnBtnEnable( false );
		m_ParentScene.SetUserStatusVisible( true );
		m_ParentScene.SetStateChangeButtonVisible( true );
		m_ParentScene.SetUserStatusVisible( true );

		// 選択できるガチャの数と種類を決定する
		GachaPaySet gachaSet = Instantiate( m_GachaPayPrefab );
		gachaSet.transform.SetParent( this.transform, false );
		T_gasha_data gashaData = GashaListDataManager.GetFromIdx( m_ParentScene.m_GachaIndex );
		// A jewel price above zero makes this a Genkidama gacha with its start and end times;
		// otherwise it is paid in Zenny with -1 for both times. The shown balance is capped, so a
		// jewel balance above GENKIDAMA_VIEW_MAX is passed as that maximum.
		if( gashaData.jewel > 0 ){
			string title = StringTable.Instance.GetText( "menu_gacha_title_rare" );
			if ( m_ParentScene.m_GachaType == GameDefine.GACHA_TYPE.EVENT ) { 
				title = StringTable.Instance.GetText( "menu_showngasha_text" );
			}
			gachaSet.Set( title, GachaPaySet.PayType.Genkidama, gashaData.jewel, Mathf.Min(UserStatusManager.data.jewel, GameDefine.GENKIDAMA_VIEW_MAX), 1, 10, m_ParentScene.m_GachaType, gashaData.start_at, gashaData.end_at );
		}
		else {
			gachaSet.Set( StringTable.Instance.GetText( "menu_gacha_title_normal" ), GachaPaySet.PayType.Zenny, gashaData.money, Mathf.Min(UserStatusManager.data.money, GameDefine.ZENNY_VIEW_MAX), 1, 10, m_ParentScene.m_GachaType, -1, -1 );
		}
		m_GachaPaySet = gachaSet;


		// 各ガチャのボタン取得
		GachaPayButton[] gachaBtn = gachaSet.GetComponentsInChildren<GachaPayButton>();
		foreach( GachaPayButton btn in gachaBtn ){
			// The dictionary is created lazily, so it stays null when no GachaPayButton exists,
			// and the click handler checks for that.
			if( m_GachaBtnDic == null ) m_GachaBtnDic = new Dictionary<string, GachaPayButton>();
			m_GachaBtnDic[ btn.name ] = btn;
			btn.m_EventBtn.SetPointerClickProc( TouchClickGachaStartBtn );
		}

		CanvasDummyButton[] pCanvasButtonParam = this.transform.GetComponentsInChildren<CanvasDummyButton>();
		if( ( pCanvasButtonParam != null ) && ( pCanvasButtonParam.Length > 0 ) ){
			foreach( CanvasDummyButton d in pCanvasButtonParam ){
				BTN type;
				// A button is registered only if its name is exactly "LineupButton" and that name
				// also parses as a BTN value.
				if( d.name == "LineupButton" && UtilityFunc.TryParse( d.name, out type ) == true ){
					if( m_BtnEvent == null){
						m_BtnEvent = new Dictionary<BTN, CanvasDummyButton>();
					}

					d.Instantiate ();
					m_BtnEvent[ type ] = d;
					EventButton btn =  m_BtnEvent[ type ].GetComponent< EventButton >();
					btn.SetPointerClickProc( TouchClickBtn );
				}
			}
		}

		// ラインナップボタン

		m_BtnEvent [BTN.LineupButton].m_CanvasButton.SetText (StringTable.Instance.GetText ("menu_showngasha_lineup"));

		// The lineup button stays visible only for event gachas.
		if ( m_ParentScene.m_GachaType != GameDefine.GACHA_TYPE.EVENT ) {
			m_BtnEvent [BTN.LineupButton].gameObject.SetActive (false);
		}
		// 初期ステート
		SetPhase( (int)PHASE.IN );
	}

	protected override void UpdateProc()
	{
		switch( (PHASE)GetPhase() ){
		case PHASE.IN://演出インステージ
			// UI buttons are enabled only after both the slide and the menu fade have finished.
			if( ( m_IsSlide == false ) && ( m_ParentScene.IsMenuFade() == false ) ){
				// ボタンを有効化.
				m_ParentScene.SetUIBtnEnable( true );

				// 更新ステージへ.
				SetPhase( (int)PHASE.UPDATE );
			}
			break;
		case PHASE.UPDATE://更新ステージ
			//タップされると次のステージへ
			break;
		case PHASE.START_CONFIRM://確認ステージ
			// The IsPhaseInit guard makes the dialog get built once when the phase is entered, not
			// on every frame.
			if (IsPhaseInit () == true) {
				UnityEngine.GameObject canvasDialog = Instantiate (m_ParentScene.m_CanvasDialogPrefab);
				canvasDialog.transform.SetParent (this.transform, false);
				m_CanvasDialog = canvasDialog.GetComponent<CanvasDialog> ();
				m_CanvasDialog.SetSortingLayer ("GUI");
				m_CanvasDialog.SetOrderInLayer (75);
				m_CanvasDialog.Init (StringTable.Instance.GetText ("menu_gacha_lot_start"), CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
				m_CanvasDialog.AddFade ();
				m_CanvasDialog.Open ();
				m_CanvasDialog.SetOnClickProc (
					(isYes) => {
						if( isYes ){
							// On Yes, the dialog is closed but not destroyed before the request is
							// sent. On No, the dialog is destroyed after its close animation and
							// the screen goes back to UPDATE.
							m_CanvasDialog.Close ( null );
							SetPhase( (int)PHASE.CONNECT );
						}else{
							m_CanvasDialog.Close(
								() => {
									Destroy( m_CanvasDialog.gameObject );
									SetPhase( (int)PHASE.UPDATE );
							} );
						}
				} );
			}
			break;
		case PHASE.CONNECT://通信ステージ
			if (IsPhaseInit () == true) {
				// The gacha id and the draw count are both sent as strings.
				string gachaId = GashaListDataManager.GetFromIdx (m_ParentScene.m_GachaIndex).gasha_id;
				string execNum = m_ExecNum.ToString();

				new ConnectGachaPlay (gachaId, execNum, 
					(ConnectBase connect, ResponseData response ) => {
						// Each roll comes from NormalGachaRaffle on the client. The card's new
						// flag is read before its binder entry is added, so the two steps must
						// stay in this order.
						if (response.result == true) {

							m_ParentScene.m_GachaCardList.Clear();
							for ( int i = 0; i < m_ExecNum; i++ ){
								// ガチャ演出で取得したカードの情報を保持する.
								M_card card = NormalGachaRaffle.Instance.Raffle();

								GachaLotEffect.CardRarity cardRarity = GachaLotEffect.GetCardRarity( card.rarity_id );

								bool isNewCard = UserCardDataManager.Get( card.id ) == null ? true : false;
								m_ParentScene.m_GachaCardList.Add( new GachaLotEffect.CardInfo( int.Parse(card.id), cardRarity, isNewCard, -1, null ) );

								// ガチャのカ結果をユーザーデータに反映させる
								T_card_binder_data binder = new T_card_binder_data();
								binder.user_has_card_id = UserCardDataManager.GetUserHasCardId();
								binder.card_id = card.id;
								binder.is_serial_code = string.Empty;
								binder.is_rental = false;
								binder.start_at = -1;
								binder.end_at = 0;
								UserCardDataManager.Get().Add( binder );
							}
							// Card data is saved once, after all m_ExecNum entries have been
							// added.
							UserCardDataManager.Save();

							T_gasha_data paidGasha = GashaListDataManager.GetFromIdx( m_ParentScene.m_GachaIndex );
							// The cost uses the same jewel-above-zero test as Start. For example,
							// 10 draws at 300 jewels take 3000 from the jewel balance.
							if( paidGasha.jewel > 0 ){
								UserStatusManager.data.jewel -= ( m_ExecNum * paidGasha.jewel );
							}else{
								UserStatusManager.data.money -= ( m_ExecNum * paidGasha.money );
							}
							UserStatusManager.Save();
							UserStatusView.status_update = true;

							// リクエストが来る前に表示する
							ReqChangeState( MenuSceneMain.MenuState.GachaLotEffect );
							StateOut();
						}else{
							// The phase stays in CONNECT until the error dialog's OK button sets
							// UPDATE.
							setErrorDialog( response.error );
						}
					} );
			}
			break;
		case PHASE.LINEUP://ラインナップステージ
			if (IsPhaseInit () == true) {
				// The lineup state is requested and m_IsFadeOut is set, so the OUT phase fades the
				// menu out.
				ReqChangeState( MenuSceneMain.MenuState.GachaLineup );
				m_IsFadeOut = true;
				StateOut ();
			}
			break;
		case PHASE.OUT:
			if( IsPhaseInit() ){
				// The panel slides out unless the next state is GachaLotEffect or m_IsFadeOut is
				// set; in those cases the whole menu fades.
				if ( m_ChangeState != MenuSceneMain.MenuState.GachaLotEffect && !m_IsFadeOut) {
					SlideOut (null);
				} else {
					m_ParentScene.MenuFadeOut (0.2f);
				}

			}
			// EXIT is entered only once both the slide and the menu fade have finished.
			if( ( m_IsSlide == false ) && ( m_ParentScene.IsMenuFade() == false ) ){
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
		// UI buttons are turned off first, so no tap is accepted while the screen leaves.
		m_ParentScene.SetUIBtnEnable( false );
		SetPhase( (int)PHASE.OUT );
	}
		
	/// <summary>
	/// Pressing OK destroys this dialog and returns to UPDATE, where the player can try again.
	/// </summary>
	private void setErrorDialog( string message ){
		UnityEngine.GameObject canvasDialog = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
		canvasDialog.transform.SetParent( this.transform, false );
		CanvasDialog canvasDialogScript = canvasDialog.GetComponent< CanvasDialog >();
		canvasDialogScript.SetSortingLayer( "GUI" );
		canvasDialogScript.SetOrderInLayer( 75 );
		canvasDialogScript.Init( message, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
		canvasDialogScript.AddFade();
		canvasDialogScript.Open();
		canvasDialogScript.SetOnClickProc ( () =>
			{
				canvasDialogScript.Close(
					() => {
						Destroy( canvasDialog );
						SetPhase( (int)PHASE.UPDATE );
					} );
			} );
	}
	// ガチャスタートボタンを押した.
	public void TouchClickGachaStartBtn( GameObject btn_obj, PointerEventData event_data )
	{
		// Taps outside UPDATE are ignored, which also blocks a second tap while a dialog or
		// request is pending.
		if( GetPhase() != (int)PHASE.UPDATE ){
			return;
		}

		if( m_GachaBtnDic != null && m_GachaBtnDic.ContainsKey( btn_obj.name ) ){
			GachaPayButton btn = m_GachaBtnDic[ btn_obj.name ];
			switch( btn.GetPayType() ){
			case GachaPayButton.PAY_TYPE.ZENNY:
			case GachaPayButton.PAY_TYPE.DAILY_POINT:
			case GachaPayButton.PAY_TYPE.GENKIDAMA:
				int execNum = btn.GetExexNum();
				// For example, a player holding 95 cards with a limit of 100 who picks 10 draws
				// gets 105 > 100, and sees the card-limit dialog. Exactly reaching the limit is
				// allowed.
				if( UserCardDataManager.GetNumHasCard() + execNum > GameDefine.CARD_HAS_MAX ){
					UnityEngine.GameObject canvasDialog = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
					canvasDialog.transform.SetParent( this.transform, false );
					m_CanvasDialog = canvasDialog.GetComponent< CanvasDialog >();
					m_CanvasDialog.SetSortingLayer( "GUI" );
					m_CanvasDialog.SetOrderInLayer( 75 );
					m_CanvasDialog.Init( StringTable.Instance.GetText( "menu_has_card_max" ), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
					m_CanvasDialog.AddFade();
					m_CanvasDialog.Open();
					m_CanvasDialog.SetOnClickProc (
						() => {
							m_CanvasDialog.Close(
								() => {
									Destroy( m_CanvasDialog.gameObject );
									SetPhase( (int)PHASE.UPDATE );
								});
						} );
					// The phase is set after the dialog opens, and DIALOG holds until the OK
					// callback sets UPDATE.
					SetPhase( (int)PHASE.DIALOG );

				}else{					
					m_ExecNum = execNum;
					SetPhase( (int)PHASE.START_CONFIRM );
				}

				break;
			}
		}
	}

	// ラインナップ
	public void TouchClickBtn( GameObject btn_obj, PointerEventData event_data ){
		if( GetPhase() != (int)PHASE.UPDATE ){
			return;
		}

		BTN type;
		if( UtilityFunc.TryParse( btn_obj.name, out type ) == false ){
			Debug.LogWarning( "TouchStartBtn invalid btn name: " + this.name );
			return;
		}

		switch( type ){
		case BTN.LineupButton:
			UnityEngine.GameObject canvasDialog = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
			canvasDialog.transform.SetParent( this.transform, false );
			m_CanvasDialog = canvasDialog.GetComponent< CanvasDialog >();
			m_CanvasDialog.SetSortingLayer( "GUI" );
			m_CanvasDialog.SetOrderInLayer( 75 );
			m_CanvasDialog.Init( StringTable.Instance.GetText("menu_gacha_lineup_text"), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
			m_CanvasDialog.AddFade();
			m_CanvasDialog.Open();
			m_CanvasDialog.SetOnClickProc ( () =>
				{
					m_CanvasDialog.Close(
						() => {
							Destroy( m_CanvasDialog.gameObject );
							SetPhase( (int)PHASE.UPDATE );
						} );
				} );
			// The lineup dialog only shows text; pressing OK destroys it and returns to UPDATE.
			SetPhase ( (int)PHASE.LINEUP_DIALOG );
			break;
		}
	}
}
