/*
 * Runs the battle ranking menu screen as a phase machine. On start it builds an error dialog, a
 * tab list and four view panels, then loads the league star ranking as the first view. Each
 * connect phase sends one server request. On success the matching panel parses the JSON, the tab
 * list is rebuilt from the panel's data keys, and SwitchView shows the panel. On failure an OK
 * dialog reopens the same phase to retry. Handlers act only in UPDATE, and the reward list appears
 * as an overlay view that hides the tabs and can toggle back to the previous view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// UpdateProc is the override that advances the phases below; m_ParentScene supplies fades, input
/// enabling and the dialog prefab.
/// </summary>
public class MenuStateBattleRanking : MenuStateBase {
	/// <summary>
	/// Phase values follow declaration order, so UPDATE is 5, the number the click handlers compare
	/// GetPhase against.
	/// </summary>
	private enum PHASE {
		CONNECT_USER_RESULT,
		CONNECT_RANKING_STAR,
		CONNECT_RANKING_WIN,
		CONNECT_REWARD_LIST,
		IN,
		UPDATE,
		VIEW_DIALOG,
		OUT,
		EXIT,
	}

	/// <summary>
	/// Values double as indexes into m_ViewSwitchBtns; BONUS has no switch button and is never used
	/// as an index.
	/// </summary>
	private enum VIEW {
		MY_RECORD,
		TOTAL_WIN,
		TENKAITI_LEAGUE,
		BONUS,
	}

	[SerializeField] private GameObject m_CanvasTabListPrefab;           // タブリストキャンバスプレハブ.
	[SerializeField] private GameObject m_CanvasCardDetailPrefab;        // カードディテールキャンバスプレハブ

	[SerializeField] private CanvasDummyButton m_BonusConfirmBtn; // 報酬受取確認ボタン

	[SerializeField] private GameObject m_SelectRoot;

	[SerializeField] private GameObject m_MyRecordPrefab; // 直近情報
	[SerializeField] private GameObject m_RankingTotalWinPrefab; // 累計勝利数ランキング
	[SerializeField] private GameObject m_RankingTenkaitiLeaguePrefab; // 転界ﾘｰｸﾞ
	[SerializeField] private GameObject m_RankingBonusConfirmPrefab; // 報酬受取確認
	[SerializeField] private CanvasDummyButton[] m_ViewSwitchBtns;

	private VIEW m_View;
	/// <summary>
	/// Holds the last non-bonus view; SwitchView returns here when the bonus view is toggled off.
	/// </summary>
	private VIEW m_ViewOld;
	/// <summary>
	/// Tab name passed to each panel's view setter; it is replaced by the panel's own tab name when
	/// that setter reports failure.
	/// </summary>
	private string m_ViewTab;
	private int m_DeckNum;
	private int m_DeckNumOld;
	/// <summary>
	/// Selected tab id, starting at 1; SetTabs resets it to 1 when a new tab list is too short for
	/// it.
	/// </summary>
	private int m_ActiveTab;

	private readonly Color BTN_COLOR_ACTIVE = new Color(0.5f,0.5f,0.5f,1.0f);
	private readonly Color BTN_COLOR_INACTIVE = new Color(0.12f,0.12f,0.12f,1.0f);

	/// <summary>
	/// Stays true until the first successful ranking load, which decides whether ConnectFinish
	/// plays the entry transition.
	/// </summary>
	private bool m_IsFirstConnect = true;

	private CanvasTabList m_CanvasTabList;

	/// <summary>
	/// Maps each view to its panel root so SwitchView can hide the old panel and show the new one.
	/// </summary>
	private Dictionary<VIEW, GameObject> m_ViewRootDic = new Dictionary<VIEW, GameObject>();
	private MyRecord m_MyRecord;
	private RankingTotalWin m_RankingTotalWin;
	private RankingTenkaitiLeague m_RankingTenkaitiLeague;
	private RankingBonusConfirm m_RankingBonusConfirm;

	private CanvasDialog m_CanvasDialog;

	/// <summary>
	/// True while a slide-in is readied but not yet played; failed loads cancel it, and the retry
	/// readies it again.
	/// </summary>
	private bool m_IsSlideIn = false;


	void Start () {
		m_ParentScene.SetUIBtnEnable(false);

		// Slide in only if the parent menu has not finished fading out; otherwise ConnectFinish
		// fades the menu back in instead.
		m_IsSlideIn = !m_ParentScene.IsMenuFadeOutEnded();

		if( m_IsSlideIn ){
			SlideInReady(null);
		}

		// ダイアログの生成
		GameObject dialog = Instantiate (m_ParentScene.m_CanvasDialogPrefab);
		dialog.transform.SetParent (this.transform, false);
		m_CanvasDialog = dialog.GetComponent<CanvasDialog> ();
		m_CanvasDialog.SetSortingLayer ("GUI");
		m_CanvasDialog.SetOrderInLayer (75);
		m_CanvasDialog.AddFade ();

		m_ActiveTab = 1;

		// Panels and the tab list must exist before the first connect phase, because its callback
		// calls into them.
		ViewInit();

		SetPhase( (int)PHASE.CONNECT_RANKING_STAR );
	}

	protected override void UpdateProc(){
		switch(GetPhase()){
		case (int)PHASE.CONNECT_USER_RESULT:
			// The request is sent only on entering the phase; the callback runs later, and on
			// failure the OK button re-enters this phase so the request is retried.
			if( IsPhaseInit() )
			{
				new ConnectGetBattleUserResultData(
					delegate( ConnectBase connect, ResponseData response ) {
						if (response.result) {
							m_MyRecord.ParseJson(response.dataJson);

							// タブ
							SetTabs( m_MyRecord.GetData());
							// Init must follow SetTabs so it receives the active tab name from the
							// rebuilt list.
							m_MyRecord.Init( m_CanvasTabList.GetActiveTabName() );

							ConnectFinish();
							// Forced so the panel is refreshed even when it is already the current
							// view.
							SwitchView(VIEW.MY_RECORD, true);
						}else{
							// The pending slide-in is cancelled while the error dialog is up and
							// readied again just before the retry.
							if( m_IsSlideIn ){
								CancelSlideInReady(null);
							}

							m_CanvasDialog.Init (response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
							m_CanvasDialog.Open ();
							// OKボタンが押されたら
							m_CanvasDialog.SetOnClickProc (delegate () {
								m_CanvasDialog.Close (delegate {
									if( m_IsSlideIn ){
										SlideInReady(null);
									}

									SetPhase( (int)PHASE.CONNECT_USER_RESULT );
								});
							});
						}
					}
				);
			}
			break;
		case (int)PHASE.CONNECT_RANKING_STAR:
			if( IsPhaseInit() ){
				new ConnectGetRankingStarCountData(
					ConnectGetRankingStarCountData.CreateRequest(0,100),
					delegate( ConnectBase connect, ResponseData response ) {
						if (response.result) {
							m_RankingTenkaitiLeague.ParseJson(response.dataJson);

							// タブ
							SetTabs( m_RankingTenkaitiLeague.GetData());
							m_RankingTenkaitiLeague.Init( m_CanvasTabList.GetActiveTabName() );

							ConnectFinish();

							// Scrolling stays off until the first frame of UPDATE re-enables it
							// for this view.
							m_RankingTenkaitiLeague.SetScrollEnable(false);
							SwitchView(VIEW.TENKAITI_LEAGUE, true);
						}else{
							if( m_IsSlideIn ){
								CancelSlideInReady(null);
							}

							m_CanvasDialog.Init (response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
							m_CanvasDialog.Open ();
							// OKボタンが押されたら
							m_CanvasDialog.SetOnClickProc (delegate () {
								m_CanvasDialog.Close (delegate {
									if( m_IsSlideIn ){
										SlideInReady(null);
									}

									SetPhase( (int)PHASE.CONNECT_RANKING_STAR );
								});
							});
						}
					}
				);
			}
			break;
		case (int)PHASE.CONNECT_RANKING_WIN:
			if( IsPhaseInit() ){
				new ConnectGetRankingWinCountTotalData(
					ConnectGetRankingWinCountTotalData.CreateRequest(0,100),
					delegate( ConnectBase connect, ResponseData response ) {
						if (response.result) {
							m_RankingTotalWin.ParseJson(response.dataJson);

							// タブ
							SetTabs( m_RankingTotalWin.GetData());
							m_RankingTotalWin.Init( m_CanvasTabList.GetActiveTabName() );

							ConnectFinish();

							m_RankingTotalWin.SetScrollEnable(false);
							SwitchView(VIEW.TOTAL_WIN, true);
						}else{
							if( m_IsSlideIn ){
								CancelSlideInReady(null);
							}

							m_CanvasDialog.Init (response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
							m_CanvasDialog.Open ();
							// OKボタンが押されたら
							m_CanvasDialog.SetOnClickProc (delegate () {
								m_CanvasDialog.Close (delegate {
									if( m_IsSlideIn ){
										SlideInReady(null);
									}

									SetPhase( (int)PHASE.CONNECT_RANKING_WIN );
								});
							});
						}
					}
				);
			}
			break;
		// Unlike the ranking loads, this skips ConnectFinish and all slide-in handling, going
		// straight to UPDATE before showing the bonus view.
		case (int)PHASE.CONNECT_REWARD_LIST:
			if( IsPhaseInit() ){
				new ConnectGetBattleRankUpReward(
					delegate( ConnectBase connect, ResponseData response ) {
						if (response.result) {
							m_RankingBonusConfirm.ParseJson(response.dataJson);
							m_RankingBonusConfirm.Init();

							SetPhase( (int)PHASE.UPDATE );
							// If the bonus view is already shown, this call toggles back to
							// m_ViewOld instead of showing it again.
							SwitchView(VIEW.BONUS, true);
						}else{
							m_CanvasDialog.Init (response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
							m_CanvasDialog.Open ();
							// OKボタンが押されたら
							m_CanvasDialog.SetOnClickProc (delegate () {
								m_CanvasDialog.Close (delegate {
									SetPhase( (int)PHASE.CONNECT_REWARD_LIST );
								});
							});
						}
					}
				);
			}
			break;
		case (int)PHASE.IN:
			// Waits until both the slide and any menu fade have finished before enabling input.
			if( !m_IsSlide && !m_ParentScene.IsMenuFade() ){
				m_ParentScene.SetUIBtnEnable(true);
				m_ParentScene.SetReturnBtnEnable (true);
				SetPhase( (int)PHASE.UPDATE );
			}
			break;
		case (int)PHASE.UPDATE:
			// Runs once on entering UPDATE and re-enables scrolling that the load callbacks
			// switched off; the other views need nothing here.
			if( IsPhaseInit() ){
				switch( m_View ){
				case VIEW.TENKAITI_LEAGUE:
					m_RankingTenkaitiLeague.SetScrollEnable(true);
					break;
				case VIEW.TOTAL_WIN:
					m_RankingTotalWin.SetScrollEnable(true);
					break;
				}
			}
			break;
		case (int)PHASE.OUT:
			// The slide-out starts once; the check below then waits on later calls until m_IsSlide
			// clears.
			if( IsPhaseInit() ){
				SlideOut(null);
			}

			if( !m_IsSlide ){
				SetPhase( (int)PHASE.EXIT) ;
			}
			break;
		case (int)PHASE.EXIT:
			if( IsPhaseInit() )
			{
				SetFinishState(true);
			}
			break;
		}
	}

	void OnDestroy(){
	}

	public override void StateOut(){
		// Input is disabled first so no handler can start a request during the exit.
		m_ParentScene.SetUIBtnEnable(false);
		SetPhase( (int)PHASE.OUT );
	}

	//戻るボタンが押された時の処理
	public override void ProcReturnBtn()
	{
		// Ignored outside UPDATE, for example while a request or transition is running.
		if( GetPhase() != (int)PHASE.UPDATE ){
			return;
		}

		// メニューに戻る
		ReqChangeState( MenuSceneMain.MenuState.BattleTop );
		StateOut();
	}

	/// <summary>
	/// Tab click callback registered in ViewInit; it refreshes the current view for the chosen tab
	/// without a new request.
	/// </summary>
	public void OnPointerClickMonthTab( int id ){
		if( GetPhase() != (int)PHASE.UPDATE ){
			return;
		}

		m_ActiveTab = id;
		m_CanvasTabList.SetActiveTab(m_ActiveTab);

		m_ViewTab = m_CanvasTabList.GetActiveTabName();
		SwitchView(m_View, true);
	}

	public void OnClickBonusConfirm(){
		// 5 is PHASE.UPDATE, so clicks are ignored while loading or transitioning.
		if( GetPhase() != 5 ){
			return;
		}

		SetPhase( (int)PHASE.CONNECT_REWARD_LIST );
	}

	public void OnClickMyRecord(){
		if( GetPhase() != 5 ){
			return;
		}

		// Every view button click refetches its data, even for the view already shown.
		SetPhase( (int)PHASE.CONNECT_USER_RESULT );
	}
	public void OnClickTenkaitiLeague(){
		if( GetPhase() != 5 ){
			return;
		}

		SetPhase( (int)PHASE.CONNECT_RANKING_STAR );
	}
	public void OnClickTotalWin(){
		if( GetPhase() != 5 ){
			return;
		}

		SetPhase( (int)PHASE.CONNECT_RANKING_WIN );
	}

	/// <summary>
	/// Hides the previous panel, shows the new one, recolors the switch buttons and tells the panel
	/// which tab to show; without force, a request for the current view does nothing.
	/// </summary>
	private void SwitchView( VIEW view, bool force = false ){
		if( m_View == view && !force ){ return; }

		VIEW viewOld = m_View;

		// Asking for BONUS while it is shown acts as a toggle: the tab list reappears and the view
		// reverts to m_ViewOld. Example: TOTAL_WIN, then BONUS, then BONUS ends on TOTAL_WIN with
		// viewOld set to BONUS.
		if( view == VIEW.BONUS && m_View == VIEW.BONUS ){
			m_CanvasTabList.gameObject.SetActive(true);
			m_View = view = m_ViewOld;
		}else if( view == VIEW.BONUS ){
			// The tab list is hidden for the bonus view, and m_ViewOld is left untouched so the
			// toggle can return to it.
			m_CanvasTabList.gameObject.SetActive(false);
			m_View = view;
		}else{
			m_View = m_ViewOld = view;
		}

		// On the first call viewOld is the default MY_RECORD, whose panel is already inactive.
		if( m_ViewRootDic.ContainsKey(viewOld) ){
			m_ViewRootDic[viewOld].SetActive(false);
		}
		if( m_ViewRootDic.ContainsKey(m_View) ){
			m_ViewRootDic[m_View].SetActive(true);
		}

		// BONUS has no switch button, so it is skipped when recoloring.
		if( viewOld != VIEW.BONUS ){
			m_ViewSwitchBtns[(int)viewOld].m_CanvasButton.m_BtnImage.color = BTN_COLOR_INACTIVE;
		}

		if( m_View != VIEW.BONUS ){
			if( !m_SelectRoot.activeSelf ){
				m_SelectRoot.SetActive(true);
			}
			m_ViewSwitchBtns[(int)m_View].m_CanvasButton.m_BtnImage.color = BTN_COLOR_ACTIVE;
		}else{
			if( m_SelectRoot.activeSelf ){
				m_SelectRoot.SetActive(false);
			}
		}

		// 表示タブ更新
		bool isSuccess = true;
		// Content is set for m_View after the toggle, which may differ from the view that was
		// requested.
		switch( m_View ){
		case VIEW.MY_RECORD:
			isSuccess = m_MyRecord.SetViewMyRecord(m_ViewTab);
			// If the panel reports it cannot show m_ViewTab, the tab name the panel chose is
			// adopted so later refreshes stay consistent.
			if( !isSuccess ){
				m_ViewTab = m_MyRecord.GetTabName();
			}
			break;
		case VIEW.TENKAITI_LEAGUE:
			// The ranking panels always open on their first rank-select button.
			isSuccess = m_RankingTenkaitiLeague.SetViewRank(m_ViewTab, m_RankingTenkaitiLeague.m_RankSelectBtns[0], true );
			if( !isSuccess ){
				m_ViewTab = m_RankingTenkaitiLeague.GetTabName();
			}
			break;
		case VIEW.TOTAL_WIN:
			isSuccess = m_RankingTotalWin.SetViewRank(m_ViewTab, m_RankingTotalWin.m_RankSelectBtns[0], true );
			if( !isSuccess ){
				m_ViewTab = m_RankingTotalWin.GetTabName();
			}
			break;
		case VIEW.BONUS:
			m_RankingBonusConfirm.SetView( RankingBonusConfirm.VIEW.TENKAITI_LEAGUE, true );
			break;
		}
	}

	// 終了時の処理
	private void ConnectFinish(){
		// Only the first successful load seeds m_ViewTab and plays the entry transition; later
		// loads go straight to UPDATE.
		if( m_IsFirstConnect ){
			m_IsFirstConnect = false;
			m_ViewTab = m_CanvasTabList.GetActiveTabName();

			// If the menu has already faded out, it fades back in with 0.2f; otherwise the
			// slide-in readied in Start is played.
			if( m_ParentScene.IsMenuFadeOutEnded() ){
				m_ParentScene.MenuFadeIn(0.2f);
			}else{
				SlideIn(null, true);
			}
			m_IsSlideIn = false;

			// IN waits for that transition to end before enabling buttons.
			SetPhase( (int)PHASE.IN );
		}else{
			SetPhase( (int)PHASE.UPDATE );
		}
	}

	private void ViewInit(){
		StringTable st = StringTable.Instance;

		// 報酬受取確認ボタンの表示
		m_BonusConfirmBtn.m_CanvasButton.SetText(st.GetText("menu_battle_ranking_bonus_button"), true);


		// ビュー切り替えボタン
		m_ViewSwitchBtns[(int)VIEW.MY_RECORD].m_CanvasButton.SetText( st.GetText("menu_battle_ranking_total_record_button"), false);
		m_ViewSwitchBtns[(int)VIEW.MY_RECORD].m_CanvasButton.m_BtnImage.color = BTN_COLOR_INACTIVE;

		m_ViewSwitchBtns[(int)VIEW.TENKAITI_LEAGUE].m_CanvasButton.SetText( st.GetText("menu_battle_ranking_tenkaiti_league_button"), false);
		m_ViewSwitchBtns[(int)VIEW.TENKAITI_LEAGUE].m_CanvasButton.m_BtnImage.color = BTN_COLOR_INACTIVE;

		m_ViewSwitchBtns[(int)VIEW.TOTAL_WIN].m_CanvasButton.SetText( st.GetText("menu_battle_ranking_total_win_button"), false);
		m_ViewSwitchBtns[(int)VIEW.TOTAL_WIN].m_CanvasButton.m_BtnImage.color = BTN_COLOR_INACTIVE;



		// タブ生成
		
		var canvasTabList = GameObject.Instantiate<GameObject>( m_CanvasTabListPrefab );
		canvasTabList.transform.SetParent( this.transform, false );
		m_CanvasTabList = canvasTabList.GetComponent<CanvasTabList>();
		m_CanvasTabList.SetDefaultTabMargin( 80f );
		m_CanvasTabList.SetTabClickEvent(OnPointerClickMonthTab);
		// As the first sibling, the tab list comes before the panels in the hierarchy and is drawn
		// beneath them.
		canvasTabList.transform.SetAsFirstSibling();

		// 直近情報
		var myRecord = GameObject.Instantiate<GameObject>(m_MyRecordPrefab);
		myRecord.transform.SetParent( this.transform, false );
		m_MyRecord = myRecord.GetComponent<MyRecord>();
		myRecord.SetActive( false );
		// Each panel starts inactive; SwitchView activates the one for the current view.
		m_ViewRootDic[VIEW.MY_RECORD] = myRecord;

		// 転界ﾘｰｸﾞ
		var tenkaitiLeague = GameObject.Instantiate<GameObject>(m_RankingTenkaitiLeaguePrefab);
		tenkaitiLeague.transform.SetParent( this.transform, false );
		m_RankingTenkaitiLeague = tenkaitiLeague.GetComponent<RankingTenkaitiLeague>();
		tenkaitiLeague.SetActive( false );
		m_ViewRootDic[VIEW.TENKAITI_LEAGUE] = tenkaitiLeague;

		// 累計勝利数ランキング
		var totalWin = GameObject.Instantiate<GameObject>(m_RankingTotalWinPrefab);
		totalWin.transform.SetParent( this.transform, false );
		m_RankingTotalWin = totalWin.GetComponent<RankingTotalWin>();
		totalWin.SetActive( false );
		m_ViewRootDic[VIEW.TOTAL_WIN] = totalWin;

		// 報酬受取確認
		var bonusConfirm = GameObject.Instantiate<GameObject>(m_RankingBonusConfirmPrefab);
		bonusConfirm.transform.SetParent( this.transform, false );
		m_RankingBonusConfirm = bonusConfirm.GetComponent<RankingBonusConfirm>();
		bonusConfirm.SetActive( false );
		m_ViewRootDic[VIEW.BONUS] = bonusConfirm;
	}

	/// <summary>
	/// Tab names are the data keys in the dictionary's enumeration order; the three overloads
	/// differ only in value type.
	/// </summary>
	private void SetTabs( Dictionary<string, MyRecord.Data> data){
		List<string> names = new List<string>();
		foreach( string key in data.Keys )
		{
			names.Add( key );
		}
		SetTabs(names);
	}

	private void SetTabs( Dictionary<string, RankingTenkaitiLeague.Data> data){
		List<string> names = new List<string>();
		foreach( string key in data.Keys )
		{
			names.Add( key );
		}
		SetTabs(names);
	}

	private void SetTabs( Dictionary<string, RankingTotalWin.Data> data){
		List<string> names = new List<string>();
		foreach( string key in data.Keys )
		{
			names.Add( key );
		}
		SetTabs(names);
	}

	private void SetTabs( List<string> tab_names ){
		// m_ActiveTab is 1-based: with 2 tabs, id 3 falls back to 1, while ids 1 and 2 are kept.
		if( m_ActiveTab > tab_names.Count ){
			m_ActiveTab = 1;
		}
		m_CanvasTabList.SetTabList( tab_names, m_ActiveTab );
	}

}
