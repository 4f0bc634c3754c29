/*
 * Runs the tournament top menu as a phase machine that UpdateProc steps once per frame. Start
 * builds the effect sprite and the five result-slot sprites, wires the two buttons and the shared
 * dialog, and then enters CONNECT. CONNECT fetches tournament data and fills in the win/lose
 * marks, the counters, the opening-time text and the notice text. From IN the flow branches to one
 * of several paths: a win/lose animation, a ticket success or failure animation, a queue of reward
 * gacha reveals, retry dialogs that spend jewels, or the idle UPDATE phase where the buttons
 * respond. Exit paths request a new menu state and call StateOut, which slides the screen out and
 * reaches EXIT.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using LitJson;

/// <summary>
/// Phase handling (SetPhase, GetPhase, IsPhaseInit), m_ParentScene, m_IsSlide and the state-change
/// helpers all come from MenuStateBase.
/// </summary>
public class MenuStateTournamentTop : MenuStateBase {
	[SerializeField]
	private Text m_InfoText1 = null;
	[SerializeField]
	private Text m_InfoText2 = null;

	[SerializeField]
	private GachaLotEffect m_GachaLotEffectPrefab = null;

	[SerializeField]
	private GameObject m_CanvasModeOutlineDialogPrefab = null;

	/// <summary>
	/// Image that shows the current win count; its sprite is picked from m_WinNumberSprites using
	/// the count as the index.
	/// </summary>
	[SerializeField]
	private CustomImage m_WinNumRect = null;
	[SerializeField]
	private CustomImage m_LoseNumRect = null;
	
	/// <summary>
	/// Both arrays are indexed directly by a count, so index 0 shows zero. Each array must be
	/// longer than the largest count the server can report, or the lookups throw.
	/// </summary>
	[SerializeField]
	private Sprite[] m_WinNumberSprites = null;
	[SerializeField]
	private Sprite[] m_LoseNumberSprites = null;

	/// <summary>
	/// Screen positions of the five result slots, spaced 120 apart on one row. For example, the
	/// third result goes in slot 2 at (0, 35).
	/// </summary>
	private readonly int[] ISSUE_POS_X = {-240,-120,0,120,240};
	private readonly int[] ISSUE_POS_Y = {35,35,35,35,35};

	/// <summary>
	/// Positions over the win and lose counter images, where the victory and defeat number
	/// animations play.
	/// </summary>
	private readonly int WIN_NUM_POS_X = -48;
	private readonly int WIN_NUM_POS_Y = 120;
	private readonly int LOSE_NUM_POS_X = 94;
	private readonly int LOSE_NUM_POS_Y = 120;

	private const int ISSUE_MAX = 5;

	/// <summary>
	/// Result per slot: -1 means empty, 0 a win and 1 a loss. CONNECT fills it from the sheet data,
	/// and it decides which mark each slot sprite shows.
	/// </summary>
	private int[] m_IssueArray = new int[ISSUE_MAX];
	private MenuSprite[] m_IssueSpriteArray = new MenuSprite[ISSUE_MAX];

	private const float LEAVE_ROOM_TIMEOUT_TIME = 10.0f;

	/// <summary>
	/// One card won from a gacha request. Cards are queued in m_GashaDataList and revealed one at a
	/// time by the GASHA_LOAD_WAIT / GASHA_IN loop.
	/// </summary>
	private class GashaRewardData {
		public string m_card_id;
		public bool m_is_new;
		public GashaRewardData() {
			Clear();
		}
		public GashaRewardData( string card_id, bool is_new ) {
			m_card_id = card_id;
			m_is_new = is_new;
		}

		public void Clear() {
			m_card_id = string.Empty;
			m_is_new = false;
		}
	}

	/// <summary>
	/// Outcome of the battle the player just returned from, read once in CONNECT from
	/// Battle.Setting's finish data. At most one of these is true, and either one sends IN to
	/// WIN_LOSE_PRODUCTION.
	/// </summary>
	private bool m_IsWin = false;
	private bool m_IsLose = false;
	private int m_WinCount = 0;
	private int m_LoseCount = 0;
	/// <summary>
	/// Slot of the newest result, computed as win count + loss count - 1. It is used only when
	/// m_IsWin or m_IsLose is set.
	/// </summary>
	private int m_IssueIndex = 0;
	/// <summary>
	/// Sub-step inside the production phases. WIN_LOSE_PRODUCTION moves through 0, 2, 10, 12 and
	/// then -1; the ticket phases move from 0 to 2.
	/// </summary>
	private int m_ProductState = 0;

	/// <summary>
	/// Buttons keyed by BTN. The dictionary is created lazily, only when some child's name parses
	/// as a BTN.
	/// </summary>
	private Dictionary< MenuStateTournamentTop.BTN, CanvasDummyButton > m_BtnEvent = null;

	/// <summary>
	/// The shared dialog reused by every confirmation phase. Each phase calls Init again with its
	/// own text and button type before Open.
	/// </summary>
	private CanvasDialog m_CanvasDialog = null;

	private GachaLotEffect m_GachaLotEffect = null;

	private MenuSprite m_EffectSprite = null;

	private CanvasModeOutlinePopup m_CanvasModeOutlinePopup = null;

	private bool m_IsFadeIn = false;

	/// <summary>
	/// Time.time at which the current timed wait in a production phase began.
	/// </summary>
	private float	m_StartTime				= 0f;

	/// <summary>
	/// Queue of reward cards from the latest gacha response. Each GASHA_LOAD_WAIT entry takes index
	/// 0 and removes it.
	/// </summary>
	private List< GashaRewardData >	m_GashaDataList = null;

	/// <summary>
	/// Set by RETRY_GASHA_CONNECT so that GASHA_OUT reloads tournament data through CONNECT instead
	/// of going to GASHA_RETURN.
	/// </summary>
	private bool m_IsRetryGasha = false;

	/// <summary>
	/// Notice text to show on arrival. Empty means there is no notice or it was already dismissed;
	/// the field stays null until CONNECT succeeds.
	/// </summary>
	private string m_NoticeBody = null;

	private void Start() {
		// The menu is faded out instantly (0 s) so that CONNECT can fade it in after the data
		// arrives. UI buttons stay disabled until UPDATE.
		m_ParentScene.MenuFadeOut( 0.0f );
		m_IsFadeIn = true;
		m_ParentScene.SetStateChangeButtonVisible( true );
		m_ParentScene.SetUserStatusVisible( true );
		m_ParentScene.SetUIBtnEnable( false );

		m_ParentScene.m_BattleType = GameDefine.BATTLE_TYPE.TOURNAMENT;

		// A single reusable sprite plays every production animation. It stays hidden until
		// StartEffectAnim activates it.
		m_EffectSprite = MenuCommon.InstantiateMenuSsSprite().GetComponent< MenuSprite >();
		m_EffectSprite.SetPlayAtStart( false );
		m_EffectSprite.SetSortingLayer( "GUI" );
		m_EffectSprite.SetLayer( LayerMask.NameToLayer( "UI" ) );
		m_EffectSprite.transform.SetParent( transform, false );
		m_EffectSprite.gameObject.SetActive( false );
		
		// With SetAllChildren set, this puts the sprite and its children on GUI at order 50, below
		// the shared dialog, which sits at order 75.
		SortingLayer sl = m_EffectSprite.gameObject.AddComponent< SortingLayer >();
		
		sl.SetAllChildren = true;
		sl.LayerName = "GUI";
		sl.OrderInLayer = 50;
		
		// One static mark sprite per slot, placed at its fixed position and hidden until CONNECT
		// knows that slot's result.
		for( int i = 0; i < ISSUE_MAX; ++i ) {
			m_IssueSpriteArray[ i ] = MenuCommon.InstantiateMenuSsSprite().GetComponent< MenuSprite >();
			m_IssueSpriteArray[ i ].SetPlayAtStart( false );
			m_IssueSpriteArray[ i ].SetSortingLayer( "GUI" );
			m_IssueSpriteArray[ i ].SetLayer( LayerMask.NameToLayer( "UI" ) );
			m_IssueSpriteArray[ i ].transform.SetParent( transform, false );
			m_IssueSpriteArray[ i ].gameObject.SetActive( false );

			m_IssueSpriteArray[ i ].transform.localPosition = new Vector3( ISSUE_POS_X[ i ], ISSUE_POS_Y[ i ], 0 );
			
			SortingLayer sl2 = m_IssueSpriteArray[ i ].gameObject.AddComponent< SortingLayer >();
			
			sl2.SetAllChildren = true;
			sl2.LayerName = "GUI";
			sl2.OrderInLayer = 50;
		}

		// Buttons are matched by object name. A child whose name does not parse as a BTN gets no
		// handler.
		CanvasDummyButton[] buttons = transform.GetComponentsInChildren< CanvasDummyButton >();
		if( buttons != null && buttons.Length > 0 ) {
			foreach( CanvasDummyButton button in buttons ) {
				MenuStateTournamentTop.BTN btn;
				if( UtilityFunc.TryParse( button.name, out btn, true ) ) {
					if( m_BtnEvent == null ) {
						m_BtnEvent = new Dictionary< MenuStateTournamentTop.BTN, CanvasDummyButton >();
					}
					button.Instantiate();
					m_BtnEvent[ btn ] = button;
					EventButton eb = m_BtnEvent[ btn ].GetComponent< EventButton >();
					// Every button routes to TouchClickBtn, which works out which button was
					// pressed from the object's name again.
					eb.SetPointerClickProc( TouchClickBtn );
				}
			}
		}

		m_InfoText1.text = string.Empty;
		m_InfoText2.text = string.Empty;

		// VSButton and RuleButton must both be among the children. Otherwise m_BtnEvent is null or
		// lacks the key, and this indexing throws.
		m_BtnEvent[ BTN.VSButton ].m_CanvasButton.SetTextFromStringTable( "menu_tournament_vs", true );
		m_BtnEvent[ BTN.RuleButton ].m_CanvasButton.SetTextFromStringTable( "word_rule_confirm", true );

		for( int i = 0; i < ISSUE_MAX; ++i ) {
			m_IssueSpriteArray[ i ].gameObject.SetActive( false );
			m_IssueArray[ i ] = -1;
		}

		// The dialog is parented under this state and ordered above the effect sprites (75 against
		// 50).
		GameObject cd_obj = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
		cd_obj.transform.SetParent( transform, false );
		m_CanvasDialog = cd_obj.GetComponent< CanvasDialog >();
		m_CanvasDialog.SetSortingLayer( "GUI" );
		m_CanvasDialog.SetOrderInLayer( 75 );
		m_CanvasDialog.AddFade();

		m_GashaDataList = new List< GashaRewardData >();

		// StartLeaveRoom runs its callback synchronously, so the phase is already CONNECT when
		// Start returns.
		SetPhase( PHASE.LEAVE_ROOM );

		StartLeaveRoom( () => {
			SetPhase( PHASE.CONNECT );
		} );
	}

	protected override void UpdateProc()
	{
		// Phases with no case here (LEAVE_ROOM, RULE_VIEW, NEWS_VIEW, GASHA_LOAD_ERROR) do nothing
		// while active.
		switch( (PHASE)GetPhase() ) {
			case PHASE.CONNECT:
			{
				if( IsPhaseInit() ) {
					// Falls back to id "1" when the tournament list is missing or empty; otherwise
					// the first listed tournament is used.
					string tournament_id = "1";
					if( TournamentListDataManager.Get() != null && TournamentListDataManager.Get().Count > 0 ) {
						tournament_id = TournamentListDataManager.Get()[ 0 ].tournament_id;
					}
					
					// 大会情報取得
					new ConnectGetTournament( tournament_id, ( ConnectBase connect, ResponseData response ) =>
					{
						// On failure, the error dialog sends the player Home.
						if( response.result == true ) {

							// Slots are cleared before refilling, because CONNECT also runs again
							// after a retry gacha and must not keep the old marks.
							for( int i = 0; i < ISSUE_MAX; ++i ) {
								m_IssueArray[ i ] = -1;
							}

							List< T_tournament_sheet_data > td_list = TournamentSheetDataManager.Get();

							int td_size = td_list.Count;

							// Only the first five sheet entries are read. A result other than
							// "win" or "lose" leaves its slot empty.
							for( int i = 0; i < ISSUE_MAX && i < td_size; ++i ) {
								if( td_list[ i ].result == "win" ) {
									m_IssueArray[ i ] = 0;
								} else if( td_list[ i ].result == "lose" ) {
									m_IssueArray[ i ] = 1;
								}
							}

							// These server counts already include the battle just finished. That
							// is why the counter first shows count - 1 and the production then
							// advances it.
							m_WinCount = TournamentUserDataManager.Get().win_count;
							m_LoseCount = TournamentUserDataManager.Get().lose_count;

							m_IsWin = false;
							m_IsLose = false;

							// The finish data is cleared after it is read, so reloading or
							// re-entering this screen does not replay the win/lose animation.
							if( Battle.Setting.Instance != null ) {
								if( Battle.Setting.Instance.m_TournamentFinishData.result == "win" ) {
									m_IsWin = true;
								} else if( Battle.Setting.Instance.m_TournamentFinishData.result == "lose" ) {
									m_IsLose = true;
								}

								Battle.Setting.Instance.m_TournamentFinishData.Clear();
							}

							// Example: 2 wins and 1 loss give index 2, the slot at x = 0. With no
							// results the index is -1.
							m_IssueIndex = m_WinCount + m_LoseCount - 1;

							// A settled result is drawn as the last frame of the win or lose
							// animation, stopped there as a static mark.
							for( int i = 0;i < ISSUE_MAX; ++i ) {
								if( m_IssueArray[ i ] == 0 ) {
									m_IssueSpriteArray[ i ].gameObject.SetActive( true );
									m_IssueSpriteArray[ i ].ChangeAnime( "ssa/ANM_Tournament/assets/Tournament_win_anime_1_ssa", false );
									m_IssueSpriteArray[ i ].ResetPlay( false );
									m_IssueSpriteArray[ i ].Stop( m_IssueSpriteArray[ i ].GetEndFrame() );
								} else if( m_IssueArray[ i ] == 1 ) {
									m_IssueSpriteArray[ i ].gameObject.SetActive( true );
									m_IssueSpriteArray[ i ].ChangeAnime( "ssa/ANM_Tournament/assets/Tournament_lose_anime_1_ssa", false );
									m_IssueSpriteArray[ i ].ResetPlay( false );
									m_IssueSpriteArray[ i ].Stop( m_IssueSpriteArray[ i ].GetEndFrame() );
								} else {
									m_IssueSpriteArray[ i ].gameObject.SetActive( false );
								}
							}

							// The newest slot is hidden so that WIN_LOSE_PRODUCTION can reveal it
							// after its mark animation.
							if( m_IsWin || m_IsLose ) {
								m_IssueSpriteArray[ m_IssueIndex ].gameObject.SetActive( false );
							}

							// Example: just won with win_count 3 shows sprite 2 now; production
							// case 12 later switches it to sprite 3.
							if( m_IsWin ) {
								m_WinNumRect.sprite = m_WinNumberSprites[ m_WinCount - 1 ];
							} else {
								m_WinNumRect.sprite = m_WinNumberSprites[ m_WinCount ];
							}

							if( m_IsLose ) {
								m_LoseNumRect.sprite = m_LoseNumberSprites[ m_LoseCount - 1 ];
							} else {
								m_LoseNumRect.sprite = m_LoseNumberSprites[ m_LoseCount ];
							}

							// If no opening window contains the current time, the "not open" text
							// is used. If a window is found but its start_at is -1, the text stays
							// empty, as Start left it.
							int index = GetOpenTimeDataIndex();
							if( index != -1 ) {
								T_tournament_open_time_data ot_data = TournamentOpenTimeDataManager.Get()[ index ];
								if( ot_data != null && ot_data.start_at != -1 ) {
									long utc_offset = UtilityFunc.GetUtcOffset();
									// Both times are shifted by the offset from GetUtcOffset
									// before their month, day, hour and minute are formatted.
									DateTime start_date_time = UtilityFunc.ConvertUnixTimeToDateTime( ot_data.start_at ).AddSeconds( utc_offset );
									DateTime end_date_time = UtilityFunc.ConvertUnixTimeToDateTime( ot_data.end_at ).AddSeconds( utc_offset );
									m_InfoText1.text = string.Format( StringTable.Instance.GetText( "menu_tournament_opening_date" ), start_date_time.Month.ToString(), start_date_time.Day.ToString(), start_date_time.Hour, start_date_time.Minute, end_date_time.Hour, end_date_time.Minute );
								}
							} else {
								m_InfoText1.text = StringTable.Instance.GetText( "menu_battle_tournament_not_open" );
							}

							// Wins still needed, e.g. need_win_count 5 with 3 wins gives "2". The
							// value is not clamped, so it can be zero or negative once the goal is
							// met.
							m_InfoText2.text = string.Format( StringTable.Instance.GetText( "menu_tournament_acquisition" ), ( TournamentDataManager.Get().need_win_count - m_WinCount ).ToString() );

							m_NoticeBody = string.Empty;
							// Only a non-empty notice body is kept, so m_NoticeBody ends as either
							// real text or empty.
							if( TournamentNoticeDataManager.Get() != null ) {
								string body = TournamentNoticeDataManager.Get().body;
								if( body != null && body != string.Empty ) {
									m_NoticeBody = body;
								}
							}

							if( m_IsFadeIn == true ) {
								m_ParentScene.MenuFadeIn( 0.2f );
							}

							// IN then waits for the fade to finish before choosing the next phase.
							SetPhase( PHASE.IN );
						} else {
							setErrorDialog( response.error );
						}
					} );
				}
			} break;
			case PHASE.IN:
			{
				// フェードが終わるまで待つ
				if( m_IsSlide == false && m_ParentScene.IsMenuFade() == false ) {
					// A finish gacha is considered only once the tournament is decided, either by
					// enough wins or by enough losses.
					bool is_active_first_gasha = IsSuccessTournament() || IsFailTournament() ?
						IsActiveFirstGasha() :
						false;

					bool is_active_retry_gasha = IsActiveRetryGasha();
					bool is_fail_tournament = IsFailTournament();

					if ( m_IsWin ) {
						SetPhase( PHASE.WIN_LOSE_PRODUCTION );
					} else if ( m_IsLose ) {
						SetPhase( PHASE.WIN_LOSE_PRODUCTION );
					} else if ( is_active_first_gasha ) {
						SetPhase( PHASE.GASHA_CONFIRMATION );
					} else if ( is_active_retry_gasha ) {
						SetPhase( PHASE.RETRY_CONNECT );
					} else if ( is_fail_tournament ) {
						SetPhase( PHASE.RETRY_CONFIRMATION );
					}else {
						SetPhase( PHASE.UPDATE );
					}
				}
			} break;
			
			case PHASE.UPDATE:
			{
				// Controls are enabled only here; every other phase leaves them as they were, and
				// TouchClickBtn ignores clicks outside UPDATE.
				if( IsPhaseInit() ) {
					// 操作を有効にする
					m_ParentScene.SetUIBtnEnable( true );
					m_ParentScene.SetReturnBtnEnable( true );

					// The notice opens only when arriving from BattleTop and not yet dismissed.
					// Its close callback empties m_NoticeBody and re-enters UPDATE, so it shows
					// once per visit.
					if( m_NoticeBody != string.Empty &&		//お知らせ情報が登録されていて
						m_ParentScene.GetPrevState() == MenuSceneMain.MenuState.BattleTop ) {	//前の状態がバトルTOPの状態ならお知らせ情報を表示する

						GameObject dialog = Instantiate( m_CanvasModeOutlineDialogPrefab );
						dialog.transform.SetParent( transform, false );
						m_CanvasModeOutlinePopup = dialog.GetComponent< CanvasModeOutlinePopup >();
						m_CanvasModeOutlinePopup.SetOutlineType( CanvasModeOutlinePopup.OUTLINE_TYPE.TAIKAI_NOTICE );
						m_CanvasModeOutlinePopup.SetText( m_NoticeBody );
						m_CanvasModeOutlinePopup.SetToggleEnable( true );
						m_CanvasModeOutlinePopup.Open();
						m_CanvasModeOutlinePopup.SetClosedProc( ( bool is_toggle_on ) => {
							//閉じるボタンを押されたら情報をクリアして再更新

							m_NoticeBody = string.Empty;
							
							SetPhase( PHASE.UPDATE );
						} );
						
						// NEWS_VIEW has no case in UpdateProc, so the state idles until the
						// popup's close callback returns to UPDATE.
						SetPhase( PHASE.NEWS_VIEW );
					}
				}
			} break;

			case PHASE.WIN_LOSE_PRODUCTION:
			{
				// m_ProductState and m_StartTime are reset on entry, so the sequence always starts
				// at step 0.
				if( IsPhaseInit() ) {
					m_ProductState = 0;
					m_StartTime	= Time.time;
				}
				
				switch( m_ProductState ) {
					case 0:
					{
						// Step 0 waits a little over 1 s, then plays the win or lose mark
						// animation with its sound at the newest slot.
						if( Time.time - m_StartTime > 1.0f ) {
							if( m_IsWin ) {
								StartEffectAnim( "ssa/ANM_Tournament/assets/Tournament_win_anime_1_ssa" );
								
								DSM.Play( "SE", "92_TournamentWin" );
							} else {
								StartEffectAnim( "ssa/ANM_Tournament/assets/Tournament_lose_anime_1_ssa" );
								
								DSM.Play( "SE", "93_TournamentLose" );
							}
							
							// StartEffectAnim puts the sprite at the origin, so the slot position
							// has to be set after that call.
							m_EffectSprite.transform.localPosition = new Vector3( ISSUE_POS_X[ m_IssueIndex ], ISSUE_POS_Y[ m_IssueIndex ], 0 );
							
							m_ProductState = 2;
						}
					} break;
					case 2:
					{
						// When the mark animation ends, the slot's own static mark is shown and a
						// second 1 s wait starts.
						if( m_EffectSprite.IsAnimPlaying() == false ) {
							m_StartTime	= Time.time;

							m_EffectSprite.gameObject.SetActive( true );
							
							m_IssueSpriteArray[ m_IssueIndex ].gameObject.SetActive( true );
							
							m_ProductState = 10;
						}
					} break;
					case 10:
					{
						// Step 10 hides the counter image that changes, because the victory or
						// defeat animation plays over its position and draws the digits itself.
						if( Time.time - m_StartTime > 1.0f ) {
							if( m_IsWin ) {
								m_WinNumRect.gameObject.SetActive( false );
								
								StartEffectAnim( "ssa/ANM_Tournament/assets/Tournament_victory_anime_1_ssa" );	
								
								m_EffectSprite.transform.localPosition = new Vector3( WIN_NUM_POS_X, WIN_NUM_POS_Y, 0 );
							} else {
								m_LoseNumRect.gameObject.SetActive( false );
								
								StartEffectAnim( "ssa/ANM_Tournament/assets/Tournament_defeat_anime_1_ssa" );
								
								m_EffectSprite.transform.localPosition = new Vector3( LOSE_NUM_POS_X, LOSE_NUM_POS_Y, 0 );
							}
							
							DSM.Play( "SE", "100_TournamentSwitch" );
							
							// The animation has two texture parts. "TEX_tournament_1_r" gets the
							// old count (count - 1) and "TEX_tournament_1_r_1" gets the new count.
							// For example, win_count 3 puts sprites 2 and 3 into them.
							Sprite num_sprite = null;
							
							if( m_IsWin ) {
								num_sprite = m_WinNumberSprites[ m_WinCount - 1 ];
							} else {
								num_sprite = m_LoseNumberSprites[ m_LoseCount - 1 ];
							}
							
							SsPart part = m_EffectSprite.GetSsSprite().GetPart( "TEX_tournament_1_r" );
							
							// The material is copied before the texture is swapped, so the part's
							// original material object is left unchanged.
							Material material = new Material( part.GetMaterial() );
							
							material.SetTexture( "_MainTex", num_sprite.texture );
							
							part.ChangeMaterial( material );
							
							// The UV rectangle spans the whole number texture, using its pixel
							// width and height.
							part.SetUVs( 0, 0, num_sprite.texture.width, num_sprite.texture.height, num_sprite.texture.width, num_sprite.texture.height );
							
							num_sprite = null;
							
							if( m_IsWin ) {
								num_sprite = m_WinNumberSprites[ m_WinCount ];
							} else {
								num_sprite = m_LoseNumberSprites[ m_LoseCount ];
							}
							
							part = m_EffectSprite.GetSsSprite().GetPart( "TEX_tournament_1_r_1" );
							
							material = new Material( part.GetMaterial() );
							
							material.SetTexture( "_MainTex", num_sprite.texture );
							
							part.ChangeMaterial( material );
							
							part.SetUVs( 0, 0, num_sprite.texture.width, num_sprite.texture.height, num_sprite.texture.width, num_sprite.texture.height );
							
							m_ProductState = 12;
						}
					} break;
					case 12:
					{
						// Once the number animation ends, the counter image comes back already
						// showing the new count, and the effect sprite is hidden.
						if( m_EffectSprite.IsAnimPlaying() == false ) {
							
							if( m_IsWin ) {
								m_WinNumRect.sprite = m_WinNumberSprites[ m_WinCount ];
								m_WinNumRect.gameObject.SetActive( true );
							} else {
								m_LoseNumRect.sprite = m_LoseNumberSprites[ m_LoseCount ];
								m_LoseNumRect.gameObject.SetActive( true );
							}

							m_EffectSprite.gameObject.SetActive( false );
							
							m_ProductState = -1;
						}
					} break;
					
					// Next phase: a win that reaches need_win_count leads to ticket success; a
					// loss that reaches drop_lose_count leads to ticket failure; anything else
					// leads to UPDATE.
					case -1:
					{
						if( m_IsWin ) {
							if( IsSuccessTournament() ) {
								SetPhase( PHASE.TICKET_GET_PRODUCTION );
							} else {
								SetPhase( PHASE.UPDATE );
							}
						} else if( IsFailTournament() ) {
							SetPhase( PHASE.TICKET_FAIL_PRODUCTION );
						} else {
							SetPhase( PHASE.UPDATE );
						}
					} break;
				}
			} break;

			case PHASE.TICKET_GET_PRODUCTION:
			{
				if( IsPhaseInit() ) {
					m_StartTime = Time.time;
					m_ProductState = 0;
				}
				
				switch( m_ProductState ) {
					case 0:
					{
						// Same pattern as the win/lose step: a 1 s pause, then the success
						// animation and sound, then the timer restarts.
						if( Time.time - m_StartTime > 1.0f ) {
							StartEffectAnim( "ssa/ANM_Tournament/assets/Tournament_success_anime_1_ssa" );
							
							DSM.Play( "SE", "94_TournamentLottSuccess" );
							
							m_StartTime = Time.time;
							
							m_ProductState = 2;
						}
					} break;
					case 2:
					{
						// Both the animation end and at least 3 s since it began are required
						// before the flow moves to gacha confirmation.
						if( m_EffectSprite.IsAnimPlaying() == false && Time.time - m_StartTime > 3.0f ) {
							m_EffectSprite.gameObject.SetActive( false );

							SetPhase( PHASE.GASHA_CONFIRMATION );
						}
					} break;

					case 4:
					{
						if( m_EffectSprite.IsAnimPlaying() == false && Time.time - m_StartTime > 1.0f ) {
							m_EffectSprite.gameObject.SetActive( false );

							SetPhase( PHASE.GASHA_CONFIRMATION );
						}
					} break;

				}
			} break;

			case PHASE.TICKET_FAIL_PRODUCTION:
			{
				if( IsPhaseInit() ) {
					m_StartTime = Time.time;
					m_ProductState = 0;
				}
				
				switch( m_ProductState ) {
					case 0:
					{
						// Mirror of the success sequence, using the failure animation and sound.
						if( Time.time - m_StartTime > 1.0f ) {
							StartEffectAnim( "ssa/ANM_Tournament/assets/Tournament_failure_anime_1_ssa" );
							
							DSM.Play( "SE", "95_TournamentLottFailure" );
							
							m_StartTime = Time.time;
							
							m_ProductState = 2;
						}
					} break;
					case 2:
					{
						// Failure also goes to GASHA_CONFIRMATION. That phase then sends it to
						// RETRY_CONFIRMATION if no finish gacha is available.
						if( m_EffectSprite.IsAnimPlaying() == false && Time.time - m_StartTime > 3.0f ) {
							m_EffectSprite.gameObject.SetActive( false );
							
							SetPhase( PHASE.GASHA_CONFIRMATION );
						}
					} break;
					
					case 4:
					{
						if( m_EffectSprite.IsAnimPlaying() == false && Time.time - m_StartTime > 1.0f ) {
							m_EffectSprite.gameObject.SetActive( false );
							
							SetPhase( PHASE.GASHA_CONFIRMATION );
						}
					} break;
				}
			} break;

			case PHASE.GASHA_CONFIRMATION:
			{
				if( IsPhaseInit() ) {
					// When a finish gacha is available, the OK dialog leads to GASHA_CONNECT.
					// Otherwise the state goes straight on to retry, ticket confirmation or
					// UPDATE.
					bool is_active_first_gasha = IsActiveFirstGasha();

					if( is_active_first_gasha ) {
						m_CanvasDialog.Init( StringTable.Instance.GetText( "menu_battle_tournament_gasha" ), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
						m_CanvasDialog.Open();
						m_CanvasDialog.SetOnClickProc( () => {
							m_CanvasDialog.Close( () => {
								SetPhase( PHASE.GASHA_CONNECT );
							} );
						} );
					} else if( IsFailTournament() ) {
						SetPhase( PHASE.RETRY_CONFIRMATION );
					} else if( IsSuccessTournament() ) {
						SetPhase( PHASE.TICKET_CONFIRM );
					} else {
						SetPhase( PHASE.UPDATE );
					}
				}
			} break;
			
			case PHASE.GASHA_CONNECT:
			{
				if( IsPhaseInit() ) {
					// Defaults of gasha "1" and 3 draws apply unless an entry of type
					// "tournament_finish" exists; the first match in the list is used.
					string gasha_id = "1";
					int playable_count = 3;
					
					List< T_gasha_count_data > gcd_list = GashaCountDataManager.Get();
					
					if( gcd_list.Count > 0 ) {
						for( int i = 0; i < gcd_list.Count; ++i ) {
							if( gcd_list[ i ].type == "tournament_finish" ) {
								gasha_id = gcd_list[ i ].gasha_id;
								playable_count = gcd_list[ i ].playable_count;
								break;
							}
						}
					}

					// The queue is cleared before the request, so only the cards from this
					// response are revealed.
					m_GashaDataList.Clear();

					new ConnectTournamentPlayGasha( gasha_id, playable_count.ToString(), "tournament_finish", ( ConnectBase connect, ResponseData response ) => {
						if( response.result == true ) {
							JsonData json_data = response.dataJson;
							
							// If the response has no GashaRewardData array, the queue stays empty
							// and GASHA_LOAD_WAIT goes straight to GASHA_OUT.
							JsonData reward_data_array = json_data.GetField( "GashaRewardData" );

							if( reward_data_array != null ) {
								for( int i = 0; i < reward_data_array.Count; ++i ) {
									JsonData reward_data = reward_data_array[ i ];
									
									string card_id = string.Empty;
									string is_new = string.Empty;
									
									JsonData field_data = reward_data.GetField( "card_id" );
									if( field_data != null ) {
										card_id = field_data.ToString();
									}
									field_data = reward_data.GetField( "is_new" );
									if( field_data != null ) {
										is_new = field_data.ToString();
									}
									
									// A card counts as new only when the field's text equals
									// "true"; a missing field counts as not new.
									m_GashaDataList.Add( new GashaRewardData( card_id, ( is_new == "true" ? true : false ) ) );
								}
							}

							SetPhase( PHASE.GASHA_INIT );
						} else {
							setErrorDialog( response.error );
						}
					} );
				}
			} break;
			
			case PHASE.GASHA_INIT:
			{
				if( IsPhaseInit() ) {
					// Controls are disabled and the menu fades out over 0.2 s. The phase then
					// waits for the fade to finish.
					m_ParentScene.SetUIBtnEnable( false );
					m_ParentScene.MenuFadeOut( 0.2f );
				}
				
				if( m_ParentScene.IsMenuFade() == false ) {
					SetPhase( PHASE.GASHA_LOAD_WAIT );
				}
			} break;
			
			case PHASE.GASHA_LOAD_WAIT:
			{
				if( IsPhaseInit() ) {
					// An empty queue ends the reveal loop; on the first pass this also covers a
					// response that returned no cards.
					if( m_GashaDataList.Count <= 0 ) {
						SetPhase( PHASE.GASHA_OUT );
						return;
					}
					
					GashaRewardData gashaRewardData = m_GashaDataList[ 0 ];
					
					// An unknown card id opens the error dialog, which leads Home.
					M_card m_card = CardTable.Get( gashaRewardData.m_card_id );
					if( m_card == null ) {
						setErrorDialog( "エラーが発生しました。" );
						return;
					}
					
					GachaLotEffect.CardRarity rarity = GachaLotEffect.GetCardRarity( m_card.rarity_id );
					
					m_GachaLotEffect = Instantiate( m_GachaLotEffectPrefab );
					m_GachaLotEffect.transform.SetParent( transform, false );
					m_GachaLotEffect.Type = GachaLotEffect.GachaType.Rare;
					// The card id text must parse as an integer here, or Int32.Parse throws.
					m_GachaLotEffect.CardList.Add( new GachaLotEffect.CardInfo( Int32.Parse( gashaRewardData.m_card_id ), rarity, gashaRewardData.m_is_new ) );
					
					// The card is removed as soon as its effect is built, so each queued card is
					// shown exactly once.
					m_GashaDataList.RemoveAt( 0 );
				}
				
				// Loading is polled every frame after the setup above. A load failure opens the
				// error dialog and moves to GASHA_LOAD_ERROR.
				if( m_GachaLotEffect.IsLoaded() ) {
					m_ParentScene.MenuFadeIn( 0.2f );
					SetPhase( PHASE.GASHA_IN );
				} else if( m_GachaLotEffect.IsLoadFailed() ) {
					setErrorDialog( StringTable.Instance.GetText( "menu_gacha_lot_load_failed" ) );

					SetPhase( PHASE.GASHA_LOAD_ERROR );
				}
			} break;
			
			case PHASE.GASHA_IN:
			{
				if( m_ParentScene.IsMenuFade() == false ) {
					// When the reveal finishes, the screen is faded out instantly, the effect is
					// destroyed, and the state goes back to GASHA_LOAD_WAIT for the next card. For
					// example, three cards take three passes before GASHA_OUT.
					Action fin_proc = () => {
						m_ParentScene.MenuFadeOut( 0.0f );
						Destroy( m_GachaLotEffect.gameObject );
						SetPhase( PHASE.GASHA_LOAD_WAIT );
					};
					
					m_GachaLotEffect.StartEffect( fin_proc );

					SetPhase( PHASE.GASHA_PRODUCTION );
				}
			} break;
			
			// GASHA_PRODUCTION does nothing; fin_proc is what moves the state on.
			case PHASE.GASHA_PRODUCTION:
			{
			} break;
			
			case PHASE.GASHA_OUT:
			{
				if( IsPhaseInit() ) {
				}
				
				if( m_ParentScene.IsMenuFade() == false ) {
					// A retry gacha reloads everything through CONNECT, which also resets the
					// marks and counters and fades in. A finish gacha returns through
					// GASHA_RETURN.
					if( m_IsRetryGasha ) {
						m_IsRetryGasha = false;
						
						SetPhase( PHASE.CONNECT );
					} else {
						SetPhase( PHASE.GASHA_RETURN );
					}
				}
			} break;
			
			case PHASE.GASHA_RETURN:
			{
				if( IsPhaseInit() ) {
					// The last fin_proc left the menu faded out, so it fades back in before the
					// follow-up dialog.
					m_ParentScene.MenuFadeIn( 0.2f );
				}
				
				if( m_ParentScene.IsMenuFade() == false ) {
					// After a finish gacha, a successful tournament ends with the ticket dialog;
					// otherwise the player is offered a retry.
					if( IsSuccessTournament() ) {
						SetPhase( PHASE.TICKET_CONFIRM );
					} else {
						SetPhase( PHASE.RETRY_CONFIRMATION );
					}
				}
			} break;
			
			case PHASE.TICKET_CONFIRM:
			{
				if( IsPhaseInit() ) {
					// After the OK dialog, the player goes Home.
					string com_msg = StringTable.Instance.GetText( "menu_battle_tournament_ticket_conf" );
					
					m_CanvasDialog.Init( com_msg, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
					m_CanvasDialog.Open();
					m_CanvasDialog.SetOnClickProc( () => {
						m_CanvasDialog.Close( () => {
							ReqChangeState( MenuSceneMain.MenuState.Home );
							
							StateOut();
						} );
					} );
				}
			} break;

			case PHASE.TICKET_COMPLETED_OUT:
			{
				if( IsPhaseInit() ) {
					// Reached from VSButton when the player's tournament status is no longer
					// "playing"; after OK, goes Home.
					m_CanvasDialog.Init( StringTable.Instance.GetText( "menu_battle_tournament_finish" ), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
					m_CanvasDialog.Open();
					m_CanvasDialog.SetOnClickProc( () => {
						m_CanvasDialog.Close( () => {
							ReqChangeState( MenuSceneMain.MenuState.Home );
							
							StateOut();
						} );
					} );
				}
			} break;

			case PHASE.NOT_OPEN:
			{
				if( IsPhaseInit() ) {
					// Reached from VSButton when no opening window contains the current time;
					// after OK, goes Home.
					m_CanvasDialog.Init( StringTable.Instance.GetText( "menu_battle_tournament_not_open_info" ), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
					m_CanvasDialog.Open();
					m_CanvasDialog.SetOnClickProc( () => {
						m_CanvasDialog.Close( () => {
							ReqChangeState( MenuSceneMain.MenuState.Home );
							
							StateOut();
						} );
					} );
				}
			} break;

			case PHASE.RETRY_CONFIRMATION:
			{
				if( IsPhaseInit() ) {
					// The retry price is taken from TournamentDataManager and inserted into the
					// message.
					string com_msg = string.Format( StringTable.Instance.GetText( "menu_battle_tournament_retry" ), TournamentDataManager.Get().retry_jewel );
					
					m_CanvasDialog.Init( com_msg, CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM );
					m_CanvasDialog.Open();
					m_CanvasDialog.SetOnClickProc( ( bool is_yes ) => {
						m_CanvasDialog.Close( () => {
							if( is_yes == true ) {
								// The check uses >=, so an exact balance is enough, e.g. 50 jewels
								// against a retry_jewel of 50.
								bool is_jewel = UserStatusManager.data.jewel >= TournamentDataManager.Get().retry_jewel;
								if( is_jewel == true ) {
									SetPhase( PHASE.RETRY_GENKIDAMA_USE_CONFIRMATION );
								} else {
									SetPhase( PHASE.RETRY_GENKIDAMA_LACK );
								}
							} else {
								ReqChangeState( MenuSceneMain.MenuState.Home );
								
								StateOut();
							}
						} );
					} );
				}
			} break;

			case PHASE.RETRY_GENKIDAMA_USE_CONFIRMATION:
			{
				if( IsPhaseInit() ) {
					// The price shown falls back to 0 when tournament data is missing.
					int _num = 0;
					if(TournamentDataManager.Get() != null)
					{
						_num = TournamentDataManager.Get().retry_jewel;
					}
					string com_msg = string.Format( StringTable.Instance.GetText( "menu_battle_tournament_retry_conf" ), _num);
						
					m_CanvasDialog.Init( com_msg, CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM );
					m_CanvasDialog.Open();
					m_CanvasDialog.SetOnClickProc( ( bool is_yes ) => {
						m_CanvasDialog.Close( () => {
							if( is_yes == true ) {
								SetPhase( PHASE.RETRY_CONNECT );
							} else {
								ReqChangeState( MenuSceneMain.MenuState.Home );
								
								StateOut();
							}
						} );
					} );
				}
			} break;
			
			case PHASE.RETRY_CONNECT:
			{
				if( IsPhaseInit() ) {
					// With no tournament list entries the id sent is empty, unlike CONNECT, which
					// falls back to "1".
					string tournament_id = string.Empty;
					
					List< T_tournament_list_data > tld_list = TournamentListDataManager.Get();

					if( tld_list != null && tld_list.Count > 0 ) {
						tournament_id = tld_list[ 0 ].tournament_id;
					}
					
					new ConnectTournamentRetry( tournament_id, ( ConnectBase connect, ResponseData response ) => {
						if( response.result == true ) {
							// After a successful retry request, the player is told about the retry
							// gacha before it is requested.
							SetPhase( PHASE.RETRY_GASHA_CONFIRM );
						} else {
							setErrorDialog( response.error );
						}
					} );
				}
			} break;
			
			case PHASE.RETRY_GASHA_CONFIRM:
			{
				if( IsPhaseInit() ) {
					m_CanvasDialog.Init( StringTable.Instance.GetText( "menu_battle_tournament_retry_gasha" ), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
					m_CanvasDialog.Open();
					m_CanvasDialog.SetOnClickProc( () => {
						m_CanvasDialog.Close( () => {
							SetPhase( PHASE.RETRY_GASHA_CONNECT );
						} );
					} );
				}
			} break;
			
			case PHASE.RETRY_GASHA_CONNECT:
			{
				if( IsPhaseInit() ) {
					// Defaults of gasha "1" and 5 draws apply unless a "tournament_retry" entry
					// exists.
					string gasha_id = "1";
					int playable_count = 5;

					List< T_gasha_count_data > gcd_list = GashaCountDataManager.Get();

					if( gcd_list.Count > 0 ) {
						for( int i = 0; i < gcd_list.Count; ++i ) {
							if( gcd_list[ i ].type == "tournament_retry" ) {
								gasha_id = gcd_list[ i ].gasha_id;
								playable_count = gcd_list[ i ].playable_count;
								break;
							}
						}
					}
					
					m_GashaDataList.Clear();
					
					// The flag is set before the request, so that when the reveal loop ends,
					// GASHA_OUT reloads via CONNECT.
					m_IsRetryGasha = true;
					
					new ConnectTournamentPlayGasha( gasha_id, playable_count.ToString(), "tournament_retry", ( ConnectBase connect, ResponseData response ) => {
						if( response.result == true ) {
							JsonData json_data = response.dataJson;
							
							JsonData reward_data_array = json_data.GetField( "GashaRewardData" );
							
							if( reward_data_array != null ) {
								for( int i = 0; i < reward_data_array.Count; ++i ) {
									JsonData reward_data = reward_data_array[ i ];
									
									string card_id = string.Empty;
									string is_new = string.Empty;
									
									JsonData field_data = reward_data.GetField( "card_id" );
									if( field_data != null ) {
										card_id = field_data.ToString();
									}
									field_data = reward_data.GetField( "is_new" );
									if( field_data != null ) {
										is_new = field_data.ToString();
									}
									
									m_GashaDataList.Add( new GashaRewardData( card_id, ( is_new == "true" ? true : false ) ) );
								}
							}
							
							SetPhase( PHASE.GASHA_INIT );
						} else {
							setErrorDialog( response.error );
						}
					} );
				}
			} break;

			case PHASE.RETRY_GENKIDAMA_LACK:
			{
				if( IsPhaseInit() ) {
					// Shown when jewels are below retry_jewel; after OK, goes Home.
					m_CanvasDialog.Init( StringTable.Instance.GetText( "menu_battle_tournament_retry_lack" ), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
					m_CanvasDialog.Open();
					m_CanvasDialog.SetOnClickProc( () => {
						m_CanvasDialog.Close( () => {
							ReqChangeState( MenuSceneMain.MenuState.Home );
							
							StateOut();
						} );
					} );
				}
			} break;

			case PHASE.OUT:
			{
				// Slides the screen out once and waits for m_IsSlide to clear before EXIT.
				if( IsPhaseInit() ) {
					SlideOut( null );
				}

				if( m_IsSlide == false ) {
					SetPhase( PHASE.EXIT );
				}
			} break;

			case PHASE.EXIT:
			{
				if( IsPhaseInit() ) {
					// Marks this state finished. The next menu state was requested earlier with
					// ReqChangeState.
					SetFinishState( true );
				}
			} break;
		}
	}
	
	/// <summary>
	/// Callers request the next menu state with ReqChangeState first and then call this to disable
	/// controls and slide out.
	/// </summary>
	public override void StateOut()
	{
		m_ParentScene.SetUIBtnEnable( false );
		
		SetPhase( PHASE.OUT );
	}
	
	/// <summary>
	/// The return button works only in UPDATE and goes back to BattleTop.
	/// </summary>
	public override void ProcReturnBtn()
	{
		if( (PHASE)GetPhase() != PHASE.UPDATE ) {
			return;
		}
		
		ReqChangeState( MenuSceneMain.MenuState.BattleTop );
		
		StateOut();
	}

	// フェーズ
	private enum PHASE
	{
		/// <summary>
		/// Start sets this phase and leaves it within the same call, because StartLeaveRoom runs
		/// its callback at once.
		/// </summary>
		LEAVE_ROOM,							//入室しているルームがあったら退出する処理
		CONNECT,
		IN,
		UPDATE,
		/// <summary>
		/// RULE_VIEW and NEWS_VIEW have no case in UpdateProc. They idle while a popup is open, and
		/// buttons are ignored because TouchClickBtn requires UPDATE.
		/// </summary>
		RULE_VIEW,							//遊び方の表示フェーズ
		NEWS_VIEW,							//お知らせの表示フェーズ

		WIN_LOSE_PRODUCTION,				//勝ち負け演出

		TICKET_GET_PRODUCTION,				//ガチャ券入手演出
		TICKET_FAIL_PRODUCTION,				//ガチャ券入手失敗演出

		GASHA_CONFIRMATION,					//ガチャ確認表示

		GASHA_CONNECT,						//ガチャリクエスト

		GASHA_INIT,							//ガチャ用の初期化中
		GASHA_LOAD_WAIT,					//ガチャ用の素材ロード待ち
		GASHA_LOAD_ERROR,					//ガチャ用素材のロード失敗
		GASHA_IN,							//ガチャ演出開始
		GASHA_PRODUCTION,					//ガチャ演出実行中
		GASHA_OUT,							//ガチャ終了
		GASHA_RETURN,						//ガチャ演出から戻ってくる部分

		TICKET_CONFIRM,						//完了表示（成功）
		TICKET_COMPLETED_OUT,				//完了表示（終了）

		NOT_OPEN,							//未開催表示

		RETRY_CONFIRMATION,					//再挑戦表示

		RETRY_GENKIDAMA_USE_CONFIRMATION,	//元気玉使用するか表示
		RETRY_CONNECT,						//再挑戦リクエスト
		RETRY_GASHA_CONNECT,				//再挑戦ガチャリクエスト

		RETRY_GENKIDAMA_LACK,				//元気玉足りない確認

		RETRY_GASHA_CONFIRM,				//再挑戦ガチャ確認表示

		OUT,
		EXIT,
	}
	
	/// <summary>
	/// Values must match child button object names, which are parsed by UtilityFunc.TryParse.
	/// </summary>
	private enum BTN
	{
		VSButton = 0,
		RuleButton,
	}

	/// <summary>
	/// Selects which gacha count entry type IsActiveGasha looks for: "tournament_finish" or
	/// "tournament_retry".
	/// </summary>
	private enum GASHA_TYPE
	{
		FINISH = 0,
		RETRY,
	}
	
	/// <summary>
	/// Resets the animation, activates the sprite and moves it to the origin. Callers set its
	/// position afterwards when it should play elsewhere.
	/// </summary>
	private void StartEffectAnim( string path )
	{
		m_EffectSprite.gameObject.SetActive( true );
		m_EffectSprite.SetPlayAtStart( false );
		m_EffectSprite.ChangeAnime( path, false );
		m_EffectSprite.ResetPlay( false );
		m_EffectSprite.transform.localPosition = new Vector3( 0, 0, 0 );
	}

	/// <summary>
	/// Success means the win count has reached need_win_count (&gt;=).
	/// </summary>
	private bool IsSuccessTournament()
	{
		if( m_WinCount >= TournamentDataManager.Get().need_win_count ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Failure means the loss count has reached drop_lose_count (&gt;=). Success and failure are
	/// checked independently.
	/// </summary>
	private bool IsFailTournament()
	{
		if( m_LoseCount >= TournamentDataManager.Get().drop_lose_count ) {
			return true;
		}
		
		return false;
	}

	private bool IsActiveFirstGasha()
	{
		return IsActiveGasha( GASHA_TYPE.FINISH );
	}

	private bool IsActiveRetryGasha()
	{
		return IsActiveGasha( GASHA_TYPE.RETRY );
	}

	/// <summary>
	/// Returns true when any gacha count entry of the matching type has a positive playable_count.
	/// An empty list gives false.
	/// </summary>
	private bool IsActiveGasha( GASHA_TYPE type )
	{
		List< T_gasha_count_data > gcd_list = GashaCountDataManager.Get();

		if( gcd_list.Count > 0 ) {
			for( int i = 0; i < gcd_list.Count; ++i ) {
				if( gcd_list[ i ].playable_count > 0 ) {
					if( type == GASHA_TYPE.FINISH ) {
						if( gcd_list[ i ].type == "tournament_finish" ) {
							return true;
						}
					} else if( type == GASHA_TYPE.RETRY ) {
						if( gcd_list[ i ].type == "tournament_retry" ) {
							return true;
						}
					}
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Returns the index of the first window where start_at &lt; now &lt; end_at; both bounds are
	/// strict. For example, with start 1000, end 2000 and now 1000, the window does not count as
	/// open. Returns -1 when there is no match or no list.
	/// </summary>
	private int GetOpenTimeDataIndex()
	{
		int index = -1;
		
		long now = GameTimer.GetNowTime();
		
		List< T_tournament_open_time_data > ot_list= TournamentOpenTimeDataManager.Get();
		
		if( ot_list != null ) {
			int ot_size = TournamentOpenTimeDataManager.Get().Count;
			
			for( int i = 0; i < ot_size; ++ i ) {
				if( now > TournamentOpenTimeDataManager.Get()[ i ].start_at && now < TournamentOpenTimeDataManager.Get()[ i ].end_at ) {
					index = i;
					return index;
				}
			}
		}
		
		return index;
	}

	public void TouchClickBtn( GameObject btn_obj, PointerEventData event_data ) {
		
		BTN btn;
		// Clicks are ignored unless the name parses as a BTN and the phase is UPDATE.
		if( ! UtilityFunc.TryParse( btn_obj.name, out btn, true ) || (PHASE)GetPhase() != PHASE.UPDATE ) {
			Debug.LogWarning( "TouchStartBtn invalid btn name: " + name );
			return;
		}
		
		switch( btn ) {
			case BTN.VSButton: {

				bool is_ok_enemy = false;
				
				// Checks run in order: a status other than "playing" ends the tournament, no open
				// window blocks play, and otherwise the player proceeds to deck selection.
				if( TournamentUserDataManager.Get().status != "playing" ) {
					SetPhase( PHASE.TICKET_COMPLETED_OUT );
				} else if( GetOpenTimeDataIndex() == -1 ) {
					SetPhase( PHASE.NOT_OPEN );
				} else {
					is_ok_enemy = true;
				}

				if( is_ok_enemy ) {
					ReqChangeState( MenuSceneMain.MenuState.BattleDeckSelect );
					// The battle type and matching type are set so the following states run a
					// tournament battle.
					m_ParentScene.m_BattleType = GameDefine.BATTLE_TYPE.TOURNAMENT;
					MenuStateBattleMatching.s_MatchingType = MenuStateBattleMatching.MATCHING_TYPE.Tournament;
					StateOut();
				}
				
			} break;
			case BTN.RuleButton:
			{
				
				// The rules popup is shown without its toggle. Closing it returns to UPDATE from
				// RULE_VIEW.
				GameObject dialog = Instantiate( m_CanvasModeOutlineDialogPrefab );
				dialog.transform.SetParent( transform, false );
				m_CanvasModeOutlinePopup = dialog.GetComponent< CanvasModeOutlinePopup >();
				m_CanvasModeOutlinePopup.SetOutlineType( CanvasModeOutlinePopup.OUTLINE_TYPE.TAIKAI );
				m_CanvasModeOutlinePopup.SetToggleEnable( false );
				m_CanvasModeOutlinePopup.Open();
				m_CanvasModeOutlinePopup.SetClosedProc( ( bool is_toggle_on ) => {
					SetPhase( PHASE.UPDATE );
				} );
				
				SetPhase( PHASE.RULE_VIEW );
				
			} break;
		}
	}

	/// <summary>
	/// Builds its own dialog on the "Top" layer at order 301, above the shared dialog, so it shows
	/// even while a confirmation is open. Clicking OK always goes Home.
	/// </summary>
	private void setErrorDialog( string message ) {

		GameObject gameObject = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
		gameObject.transform.SetParent( transform, false );
		CanvasDialog cd = gameObject.GetComponent< CanvasDialog >();
		cd.SetSortingLayer( "Top" );
		cd.SetOrderInLayer( 301 );
		cd.Init( message, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM );
		cd.AddFade();
		cd.Open();
		cd.SetOnClickProc( () => {
			ReqChangeState( MenuSceneMain.MenuState.Home );
			StateOut();
		} );
	}

	/// <summary>
	/// Runs the callback immediately, so the caller continues in the same frame. A null callback is
	/// skipped.
	/// </summary>
	private void StartLeaveRoom( System.Action complete_proc ) {
		if(complete_proc != null)
		complete_proc();
	}
}
