/*
 * Runs the menu's initial step. Start creates a root object and a dialog on the Top sorting layer
 * and stores the current Unix time under login_time; successive updates then pass through
 * CHECK_NAME, CONNECT_GET_GACHA_LIST and EXIT. EXIT flags the information dialog, selects deck 1,
 * requests InitConnect unless a state is already requested, and finishes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;     

internal class MenuStateInit : MenuStateBase
{
	GameObject m_RootObj = null;

	// 各データのダウンロード
	private enum PHASE
	{
		CHECK_NAME = 0,
		CONNECT_GET_GACHA_LIST,
		UPDATE,
		OUT,
		EXIT,
	}

	private const float TIMEOUT_TIME = 60;
	private float m_TimeoutCnt = 0;
	private string m_ConnectErrorMessage = string.Empty;

	// 通信失敗時のダイアログ
	private CanvasDialog		m_CanvasDialog;
	
	// =========================================================================
	// MonoBehaviour methods
	
	private void Start( )
	{
		m_RootObj = new GameObject( );
		m_RootObj.name = "MenuStateInit_Root";
		GameObject dialog_obj = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
		dialog_obj.transform.SetParent(this.transform, false);
		m_CanvasDialog = dialog_obj.GetComponent<CanvasDialog>();
		m_CanvasDialog.SetSortingLayer( "Top" );
		m_CanvasDialog.SetOrderInLayer( GameDefine.SORT_ORDER_SYSTEM );

		// 最終ログイン時間
		PlayerPrefs.SetString("login_time",UtilityFunc.GetNowTimeUnix().ToString());

		SetPhase( (int)PHASE.CHECK_NAME );
	}

	public override void Destroy()
	{
		// Nulling the field after destroying makes a repeated Destroy call do nothing.
		if( m_RootObj != null ) {
			Destroy( m_RootObj );
			m_RootObj = null;
		}
	}

	protected override void UpdateProc( )
	{
		switch( (PHASE)GetPhase() ) {

		case PHASE.CHECK_NAME:
				SetPhase( (int)PHASE.CONNECT_GET_GACHA_LIST );
			break;
			
		case PHASE.CONNECT_GET_GACHA_LIST:
			if( IsPhaseInit() ) {
				// IsPhaseInit is true on the first update here, so this phase moves straight to
				// EXIT.
				SetPhase( (int)PHASE.EXIT);
			}
			break;
			
		case PHASE.UPDATE:
			break;
			
		case PHASE.OUT:
			break;
			
		case PHASE.EXIT:
			if( IsPhaseInit() )
			{
				// 情報ページを表示
				m_ParentScene.m_ViewInfomationDialog = true;
				DeckManager.Instance.SetActiveDeckId(1);
				// A state requested earlier is kept rather than replaced.
				if( m_ChangeState == MenuSceneMain.MenuState.None )
				{
					ReqChangeState( MenuSceneMain.MenuState.InitConnect );
				}
				SetFinishState( true );
			}
			break;
		}
	}

	public override void StateOut()
	{
	}

	public override void ProcReturnBtn( )
	{
	}
}
