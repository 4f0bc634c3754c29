/*
 * Runs the defending side's interception phase of a battle as a state machine that advances one
 * step per frame. Init finds the attacker's attack and target cards, then picks SELECT for a
 * locally operated defender or SELECT_WAITING otherwise, and may first divert into an automatic
 * skill. Update runs one STATE body per call. The local defender acts through touch, drag and
 * button callbacks, while an AI or remote defender is replayed from PlayLog entries that the local
 * path also writes. A chosen card goes through EnergyPayFlow and then becomes a bullet, a
 * battle-area character or an extra card, with m_NextState holding where to resume once card
 * moves, skills or waits finish. When the phase reaches FINISH, Update returns true and End hands
 * back the phase stored in m_NextPhase.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// Derives from PhaseBase, and the player, UI, card-list, touch and drag fields used here
    /// without a declaration are inherited from it.
    /// </summary>
    public class PhaseDefense : PhaseBase
    {
		const int BULLET_BACKUP_MAX = 20;	// バレットエナジーがバレットに貯められる最大数

		/// <summary>
		/// 行動ステート
		/// </summary>
		public enum STATE
		{
			/// <summary>
			/// SELECT_WAITING is the loop in which a non-operated defender's actions arrive as play
			/// logs; the DEFENSE_SKILL pair serves both kinds of defender.
			/// </summary>
			SELECT_WAITING,		//!< 戦闘：相手の選択待ち
			DEFENSE_SKILL,      //!< 戦闘：スキル発動
			DEFENSE_SKILL_WAIT, //!< 発動：スキル実行待ち 

			START,              //!< 戦闘：開始
			SELECT,             //!< 迎撃：カード選択
			SELECT_DRAG,		//!< 迎撃：選択カードドラッグ中
			SELECT_DRAG_RET,	//!< 迎撃：選択カードドラッグ戻り
			BULLET_ENERGY,		//!< 迎撃：エナジー支払い
			EXTRA_ENERGY_DROP,	//!< 迎撃：エクストラ 迎撃エナジー支払い
			EXTRA_MOVE,			//!< 迎撃：エクストラ 移動
			EXTRA_SKILL_FLOW,	//!< 迎撃：エクストラ 発動

			/// <summary>
			/// These four states drive a two-button prompt; the _WAIT state does nothing, and a
			/// button callback or fade-out callback writes the next m_State.
			/// </summary>
			BULLET_CHARA_SELECT,//!< 迎撃：バレット or フィールドの選択 
			BULLET_CHARA_SELECT_WAIT,//!< 迎撃：バレット or フィールドの選択 終了待ち
			BULLET_CHARA_SELECT_CHARA,//!< 迎撃：バレット or フィールドの選択：フィールド　
			BULLET_CHARA_SELECT_BULLET,//!< 迎撃：バレット or フィールドの選択：バレット　

			/// <summary>
			/// The CHARA_DROP states run only when the battle area is full: show the window, pick a
			/// character, mark it dropped, then wait for moves before logging.
			/// </summary>
			CHARA_SET,			//!< 迎撃：キャラカード配置
			CHARA_DROP_WINDOW,	//!< 迎撃：キャラカード削除　ウィンドウ表示
			CHARA_DROP_SELECT,	//!< 迎撃：キャラカード削除　選択
			CHARA_DROP_MOVE,	//!< 迎撃：キャラカード削除　移動
			CHARA_DROP,			//!< 迎撃：キャラカード削除

			ENERGY_DROP,		//!< 迎撃：バレットドロップ チャージ
			BULLET_ENERGY_DROP,	//!< 迎撃：バレットドロップ

			/// <summary>
			/// Waits until hand and character cards stop moving, then jumps to m_NextState.
			/// </summary>
			BULLET_MOVE_WAIT,   //!< 迎撃：移動　待ち
			EVOLUTION,			//!< 迎撃：進化

			CANCEL_BULLET_MOVE_WAIT,//!< 迎撃：移動　待ち

			WAIT,				//!< 迎撃：移動後待ち
			END,				//!< 迎撃：終了処理
			FINISH,             //!< 迎撃：終了
		}

		/// <summary>
		/// Indices into PlayLogInfo.Param for a DEFENSE_BULLET log: the zone the bullet card came
		/// from and its index in that zone's list.
		/// </summary>
		public enum BULLET_PARAM
		{
			POSITION,				//!< ログ用　カード位置
			INDEX,					//!< ログ用　カード配列位置
		}

		/// <summary>
		/// Indices into PlayLogInfo.Param for DEFENSE_SELECT logs; EnergyDrop writes POSITION and
		/// INDEX, and SELECT_WAITING reads them back.
		/// </summary>
		public enum SELECT_PARAM
		{
			POSITION,				//!< ログ用　カード位置
			INDEX,					//!< ログ用　カード配列位置
			E_POSITION,				//!< ログ用　カード位置
			E_INDEX,				//!< ログ用　カード配列位置
		}

		/// <summary>
		/// Param index for DEFENSE_DROP logs: the slot in CharacterCard that was discarded, written
		/// in CHARA_DROP_MOVE and read when the log is replayed.
		/// </summary>
		private enum DROP_PARAM
		{
			CHARA_INDEX,			//!< ログ用　対象キャラカードインデックス
		}

		private STATE		m_State;
		/// <summary>
		/// Return address for the wait and skill states: BULLET_MOVE_WAIT, DEFENSE_SKILL and
		/// DEFENSE_SKILL_WAIT jump to it when they finish.
		/// </summary>
		private STATE		m_NextState;

		// 内部データ
		private CardInfo	m_SelectCard;			//!< 迎撃選択カード
		/// <summary>
		/// Scene Card objects bound in Init by matching UIDs against the attacker's AttackCard and
		/// TargetCard; set to null when those references go away or the card is discarded.
		/// </summary>
		private Card		m_AttackCard;			//!< 攻撃カード
		private Card		m_TargetCard;			//!< ターゲットカード
		private Card		m_DropCard;				//!< 削除の為のキャラカード

		/// <summary>
		/// Cached Info of the two cards above, re-read by UpdateAttackParam and UpdateTargetParam.
		/// </summary>
		private CardInfo	m_AttackCardInfo;
		private CardInfo	m_TargetCardInfo;

		/// <summary>
		/// Energy total returned by InitCombo; when it is above zero, ENERGY_DROP and
		/// EXTRA_ENERGY_DROP pass through WAIT so the energy cards finish moving first.
		/// </summary>
		private int			m_NeedEnergyNum;		//!< エナジー総額

		private EnergyPayFlow	m_EnergyPayFlow;		//!< エナジー支払いフロー
		private SkillFlow		m_SkillFlow;			//!< スキル発動フロー

		private ExtraSkillUseFlow	m_ExtraSkillFlow;	//!< スキル発動フロー

		//--------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PhaseDefense()
		{
			// All three flows are created once per instance and reused; each use starts with
			// InitCombo, CheckSkill/Start or Init, which reset them for the new action.
			m_EnergyPayFlow = new EnergyPayFlow();
			m_SkillFlow = new SkillFlow();
			m_ExtraSkillFlow = new ExtraSkillUseFlow();
		}

		//--------------------------------------------------
		// 現在の行動フェーズを取得
		public override int GetPhaseState()
		{
			// Exposes the current STATE as an int so code outside the phase can test it.
			return (int)m_State;
		}

		//--------------------------------------------------
		/// <summary>
		/// 相手からの警告カードか
		/// </summary>
		public bool IsAttackTarget( CardInfo info )
		{
			// Matches by UID, so a card counts if it is either the attack card or the target card;
			// SELECT and the hint frames use this to keep those cards out of bullet choice and
			// dragging. info must not be null.
			if( m_AttackCard != null && m_AttackCard.Info.UID == info.UID ) return true;
			if( m_TargetCard != null && m_TargetCard.Info.UID == info.UID ) return true;
			return false;
		}

		//--------------------------------------------------
		/// <summary>
		/// 初期化
		/// </summary>
		public override bool Init( bool is_play_player )
		{
			base.Init( is_play_player );

			DSM.Play( "SE", "33_turnchange" );

			// Binds each displayed card whose UID matches the attacker's target or attack card;
			// the else-if means one card binds to only one of the two roles.
			for( int i = 0; i < m_CardList.Count; i++ )
			{
				CardInfo info = m_CardList[i].GetCardInfo();

				if( m_CurrentPlayer.TargetCard != null && info.UID == m_CurrentPlayer.TargetCard.UID )
				{
					m_TargetCard = m_CardList[i];
					m_TargetCardInfo = m_TargetCard.Info;
				}
				else if( m_CurrentPlayer.AttackCard != null && info.UID == m_CurrentPlayer.AttackCard.UID )
				{
					m_AttackCard = m_CardList[i];
					m_AttackCardInfo = m_AttackCard.Info;
				}
			}

			// The defence total starts from the target card's own Power; BulletPlace later adds
			// each bullet's ComboPower to it.
			if( m_TargetCard != null ) m_CurrentPlayer.TargetTotalPower = m_TargetCardInfo.Power;

			// A locally operated defender gets interactive SELECT, otherwise the phase polls for
			// logs.
			m_State = IsPlayPlayer() ? STATE.SELECT : STATE.SELECT_WAITING;

			// A skill that triggers at phase start runs first; the chosen state is kept in
			// m_NextState so DEFENSE_SKILL_WAIT resumes it afterwards.
			if( m_SkillFlow.CheckSkill( m_StateInfo, m_CurrentPlayer, m_TargetPlayer ) )
			{
				m_SkillFlow.AutoStart();
				m_NextState = m_State;
				m_State = STATE.DEFENSE_SKILL_WAIT;
			}

			// The Next button is usable only when the local defender is in SELECT; while an
			// automatic skill is pending it stays invalid until DEFENSE_SKILL_WAIT sets it again.
			if( IsPlayPlayer() && m_State == STATE.SELECT )
			{
				m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
			}
			else
			{
				m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
			}

			m_FieldUI.ChangePlayerView( true );

			// The clock is stopped and loaded with the defender's allotted time; SELECT and
			// SELECT_WAITING start it on the defender's side when they find it stopped.
			ChessClock.Instance.StopTime();
			ChessClock.Instance.SetTime( m_TargetPlayerType, Defines.DEFENSE_ALLOTTED_TIME );

			// テロップ設定
			if( is_play_player ) SetTelopText( StringTable.Instance.GetText( "Phase_enemy_00" ) );

			// 降参確認中は閉じる
			if( !Field.Instance.m_GiveupConfirm.IsClosed() )
			{
				Field.Instance.m_GiveupConfirm.CloseAll();
				// m_CommonState returns to NONE so input that needs no open overlay, such as the
				// drop list or the energy list, works again.
				m_CommonState = COMMON_STATE.NONE;
			}

			// Detail画面が開いていたら閉じる
			if( !Field.Instance.m_CanvasCardDetail.IsClosed() )
			{
				Field.Instance.m_CanvasCardDetail.Close();
				m_CommonState = COMMON_STATE.NONE;
			}

			// パラメータ更新
			for( int i = 0; i < m_CurrentPlayer.HandCard.Count; i++ )
			{
				// Flags every hand and character card on both sides for a parameter refresh.
				m_CurrentPlayer.HandCard[i].IsUpdateParam = true;
			}
			for( int i = 0; i < m_CurrentPlayer.CharacterCard.Count; i++ )
			{
				m_CurrentPlayer.CharacterCard[i].IsUpdateParam = true;
			}
			for( int i = 0; i < m_TargetPlayer.HandCard.Count; i++ )
			{
				m_TargetPlayer.HandCard[i].IsUpdateParam = true;
			}
			for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; i++ )
			{
				m_TargetPlayer.CharacterCard[i].IsUpdateParam = true;
			}

			// Set here so End returns RESULT whether the phase ends by Next, by a DEFENSE_END log
			// or by a voided attack.
			m_NextPhase = StateInfo.PHASE.RESULT;

			return true;
		}
		//--------------------------------------------------
		/// <summary>
		/// 更新
		/// </summary>
		public override bool Update( bool next = false )
		{
			// 行動スキップ
			bool is_skip = false;

			STATE old_state = m_State;
			// Each call runs a single state body; most bodies change m_State, so one action spans
			// several frames.
			switch( m_State )
			{
			case STATE.SELECT_WAITING:
				{
					// While a tutorial dialog is showing, nothing else happens this frame.
					if( IsTutorialDialog( -1 ) ) break;

					// Outside PvP the thinking routine plays the defender and pushes its action
					// into the same PlayLog queue, so AI and remote moves share the replay code
					// below.
					if( !Setting.Instance.m_IsPvp )
					{
						PlayLogInfo log = Field.Instance.m_ThinkingRoutineManager.ThinkingDefense( m_TargetPlayer, m_SkillFlow );
						if( log != null ) PlayLog.Instance.AddLog( log );
					}

					// The defender's clock runs while waiting and stops as soon as a log entry is
					// taken.
					if( ChessClock.Instance.IsStop() ) ChessClock.Instance.CountStart( m_TargetPlayerType );

					// プレイログ更新
					PlayLogInfo play_log = PlayLog.Instance.GetLog();
					// When GetLog returns nothing, the state stays as it is and polls again next
					// frame.
					if( play_log != null )
					{
						ChessClock.Instance.StopTime();
						switch( play_log.LogType )
						{
						case PlayLogInfo.TYPE.DEFENSE_SELECT:	// 選択
							{
								// Only selections from the hand are handled here; the logged index
								// is used directly against HandCard.
								if( play_log.Param[ (int)SELECT_PARAM.POSITION ] == (int)CardInfo.POSITION.HAND )
								{
									int index = play_log.Param[ (int)SELECT_PARAM.INDEX ];
									m_SelectCard = m_TargetPlayer.HandCard[index];
									m_NeedEnergyNum = m_EnergyPayFlow.InitCombo( this, m_TargetPlayer, m_TargetPlayerType, m_TargetPlayer.HandCard[index], m_TargetPlayer.HandCard[index].Card, false, play_log );
									// Cards whose Type is "3" take the extra route; others are
									// placed as characters once cards stop moving, and CHARA_SET
									// then finishes the payment.
									if( m_SelectCard.Type == "3" )
									{
										m_State = STATE.EXTRA_ENERGY_DROP;
									}
									else
									{
										m_State = STATE.BULLET_MOVE_WAIT;
										m_NextState = STATE.CHARA_SET;
									}
								}
							}
							break;
						case PlayLogInfo.TYPE.DEFENSE_DROP:		//!< 削除
					   	    {
					   	        // Replays a battle-area discard: the logged CharacterCard slot
					   	        // picks the card, and CHARA_DROP moves it to the drop zone.
					   	        int index = play_log.Param[ (int)DROP_PARAM.CHARA_INDEX ];
					   	        m_DropCard = m_TargetPlayer.CharacterCard[index].Card;
					   	        m_State = STATE.CHARA_DROP;
					   	    }
					   	    break;
						case PlayLogInfo.TYPE.DEFENSE_BULLET:
							{
								// The bullet may come from the hand or the battle area; its Card
								// object is then found by UID in m_CardList for the move.
								if( play_log.Param[ (int)BULLET_PARAM.POSITION ] == (int)CardInfo.POSITION.HAND )
								{
									m_SelectCard = m_TargetPlayer.HandCard[play_log.Param[(int)BULLET_PARAM.INDEX]];
								}
								else if( play_log.Param[ (int)BULLET_PARAM.POSITION ] == (int)CardInfo.POSITION.CHARACTER )
								{
									m_SelectCard = m_TargetPlayer.CharacterCard[play_log.Param[(int)BULLET_PARAM.INDEX]];
								}

								Card card = null;
								for( int i = 0; i < m_CardList.Count; i++ )
								{
									if( m_CardList[i].GetCardInfo().UID == m_SelectCard.UID ) card = m_CardList[i];
								}

								// The replay passes the log to InitCombo, whereas the local paths
								// pass null.
								m_NeedEnergyNum = m_EnergyPayFlow.InitCombo( this, m_TargetPlayer, m_TargetPlayerType, m_SelectCard, card, false, play_log );
								m_State = STATE.BULLET_MOVE_WAIT;
								m_NextState = STATE.BULLET_ENERGY;
							}
							break;
						// Starts the logged skill on the hero or on the indexed character;
						// afterwards control returns to SELECT_WAITING.
						case PlayLogInfo.TYPE.ACTIVATED_SKILL:
							{
								if( play_log.Param[ (int)SkillBase.SKILL_PARAM.POSITION ] == (int)CardInfo.POSITION.HERO )
								{
									m_SkillFlow.Start( m_TargetPlayer.HeroCard.Card, play_log.Param[ (int)SkillBase.SKILL_PARAM.SKILL_INDEX ], m_TargetPlayer, play_log );
								}
								else if( play_log.Param[ (int)SkillBase.SKILL_PARAM.POSITION ] == (int)CardInfo.POSITION.CHARACTER )
								{
									// 特定のチャラのスキル
									int index = play_log.Param[ (int)SkillBase.SKILL_PARAM.INDEX ];
									m_SkillFlow.Start( m_TargetPlayer.CharacterCard[index].Card, play_log.Param[ (int)SkillBase.SKILL_PARAM.SKILL_INDEX ], m_TargetPlayer, play_log );
								}

								m_State = STATE.DEFENSE_SKILL_WAIT;
								m_NextState = STATE.SELECT_WAITING;
							}
							break;
						case PlayLogInfo.TYPE.EVOLUTION:
							{
								// Evolution and cooperation restart the defender's clock while the
								// skill flow runs, unlike the activated-skill case.
								ChessClock.Instance.CountStart( m_TargetPlayerType );
								m_SkillFlow.EvolutionStart( m_TargetPlayer.HeroCard.Card, m_TargetPlayer, play_log );
								m_State = STATE.DEFENSE_SKILL_WAIT;
								m_NextState = STATE.SELECT_WAITING;
							}
							break;
						case PlayLogInfo.TYPE.COOPERATION:
							{
								ChessClock.Instance.CountStart( m_TargetPlayerType );
								m_SkillFlow.CooperationStart( m_TargetPlayer.HeroCard.Card, m_TargetPlayer, play_log );
								m_State = STATE.DEFENSE_SKILL_WAIT;
								m_NextState = STATE.SELECT_WAITING;
							}
							break;
						// The defender passed; END then resets the view and prompt.
						case PlayLogInfo.TYPE.DEFENSE_END:	// 終了
							m_State = STATE.END;
							break;
						default:
							{
								// Any other log type goes to the shared handler in the base class.
								CommonPlayLogSetting( play_log );
							}
							break;
						}
					}
				}
				break;

			case STATE.DEFENSE_SKILL:
				{
					// Re-checks triggered skills after an action; if one fires it runs in
					// DEFENSE_SKILL_WAIT, which then resumes m_NextState, otherwise the Next
					// button is set and m_NextState resumes at once.
					if( m_SkillFlow.CheckSkill(  m_StateInfo, m_CurrentPlayer, m_TargetPlayer ) )
					{
						m_SkillFlow.AutoStart();
						m_State = STATE.DEFENSE_SKILL_WAIT;
					}
					else
					{
						if( IsPlayPlayer() )
						{
							m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
						}
						else
						{
							m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}
						m_State = m_NextState;
					}
				}
				break;
			case STATE.DEFENSE_SKILL_WAIT:
				{
					// スキル実行中
					if( m_SkillFlow.Update( this ) )
					{
						// 終了
						m_SkillFlow.End();

						// 警告表示更新
						UpdateAttackParam();
						// A skill may have removed the attack or target card, so the cached cards
						// are refreshed before they are checked.
						UpdateTargetParam();

						// 警告キャラカードが無ければ攻撃警告は無効
						if( m_CurrentPlayer.AttackCard == null || m_CurrentPlayer.TargetCard == null )
						{
							m_CurrentPlayer.ReqAttackInvalid = true;
						}

						// 警告解除
						if( m_CurrentPlayer.ReqAttackInvalid )
						{
							// A voided attack hides the arrow and both battle-area frames and ends
							// the phase with no further defence.
							Field.Instance.m_TargetArrow.ArrowEnable( false );
							Field.Instance.m_BattleAreaFrame[0].SetActive( false );
							Field.Instance.m_BattleAreaFrame[1].SetActive( false );
							m_State = STATE.END;
							m_NextPhase = StateInfo.PHASE.RESULT;
						}
						else
						{
							// 操作プレイヤーのターンならNext表示
							if( IsPlayPlayer() )
							{
								m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
							}
							else
							{
								m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
							}
							m_State = m_NextState;
						}

						//テロップを再表示させる
						m_TelopText = false;
					}
				}
				break;
			case STATE.SELECT:
				{
					if( IsTutorialDialog( -1 ) ) break;

					// テロップ表示
					if( !m_TelopText && IsPlayPlayer() )
					{
						// The prompt is shown once per entry into SELECT; m_TelopText guards it,
						// and it is cleared whenever the state leaves SELECT.
						SetTelopText( StringTable.Instance.GetText( "Phase_Defense_00" ) );
						m_FieldUI.SetTelopWindowEnable( true );
						// Hint frames mark the cards that may become bullets; the exit paths below
						// hide them again.
						UpdateBulletHintFrame( m_TargetPlayer, true );
						m_TelopText = true;
					}

					if( ChessClock.Instance.IsStop() ) ChessClock.Instance.CountStart( m_TargetPlayerType );

					// Starts the hand scroll list when it is not already waiting, so hand cards
					// can be tapped or dragged.
					if( !Field.Instance.m_HandScrollList.IsHandWait() )
					{
						Field.Instance.m_HandScrollList.Start( m_CardList, m_TargetPlayerType, true );
					}

					// タッチ操作
					TouchScreen.TouchInfo t = TouchScreen.Instance.GetTouchInfo( 0 );
					switch( t.state )
					{
					case TouchScreen.TouchState.Began:
						{
							// A press on a visible card shows its choice UI; only the defender's
							// own usable battle-area character arms a drag. A usable character is
							// one that is not resting, pressured, dimmed, part of the attack or in
							// FIELD state.
							Card card = GetTouchCard( t.pos );
							if( card != null )
							{
								CardInfo info = card.GetCardInfo();
								if( IsOpenCard( info, m_TargetPlayer ) )
								{
									SetChoice( card, false );
									if( info.IsState( CardInfo.STATE.TU_NON_BULLET ) ) break;

									// ドラッグ可能なキャラカードか
									if( info.PlayerID != m_StateInfo.GetCurrentPlayerID() &&
										!info.IsState( CardInfo.STATE.REST ) &&
										!info.IsState( CardInfo.STATE.PRESSURE ) &&
										!info.IsState( CardInfo.STATE.DIM ) &&
										!IsAttackTarget( info ) &&
										!info.IsState( CardInfo.STATE.FIELD ) &&
										info.Position == CardInfo.POSITION.CHARACTER )
									{
										m_DragCard = card;
										// The camera-to-card z distance makes ScreenToWorldPoint
										// land on the card's plane, so later movement is measured
										// in the same world units.
										m_StartTouchPos = m_MainCamera.ScreenToWorldPoint( new Vector3( t.pos.x, t.pos.y, Mathf.Abs( m_MainCamera.transform.position.z - m_DragCard.transform.position.z ) ) );
										m_IsTouch = true;
									}
								}
							}
						}
						break;
					case TouchScreen.TouchState.Moved:
						{
							if( m_IsTouch && m_DragCard != null )
							{
								Vector3 pos = m_MainCamera.ScreenToWorldPoint( new Vector3( t.pos.x, t.pos.y, Mathf.Abs( m_MainCamera.transform.position.z - m_DragCard.transform.position.z ) ) );
								Vector3 diff = pos - m_StartTouchPos;
								Card card = GetTouchCard( t.pos );
								// A drag starts only after the finger has moved more than 5 world
								// units while still over the same card; smaller movement stays a
								// tap.
								if( card != null && card.Info.UID == m_DragCard.Info.UID && diff.magnitude > 5.0f )
								{
									// ドラッグ開始
									m_DragCard = card;
									m_DragCard.Info.SetState( CardInfo.STATE.NON_SELECT, true );
									m_DragCard.Info.SetState( CardInfo.STATE.CONTROL, true );
									// The card moves to the top sorting and render layers so it
									// draws above the field while dragged.
									m_DragCard.SetSortingLayer( "SelectCard" );
									m_DragCard.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
									SetActiveChoice( false );
									m_IsDragCard = true;
									m_DragStartPos = m_DragCard.transform.position;
									m_State = STATE.SELECT_DRAG;
								}
							}
						}
						break;
					case TouchScreen.TouchState.None:
					case TouchScreen.TouchState.Ended:
						{
							// On release the card comes from the hand scroll list's drag when the
							// state is None, otherwise it is the card under the finger.
							Card card = ( t.state == TouchScreen.TouchState.None ) ? Field.Instance.m_HandScrollList.GetDragCard() : GetTouchCard( t.pos );
							if( card != null )
							{
								CardInfo info = card.GetCardInfo();
								if( IsOpenCard( info, m_TargetPlayer ) )
								{
									SetChoice( card, false );
								}

								// Only the defender's own selectable cards act: a hand or
								// character card becomes the bullet candidate and goes straight to
								// BULLET_ENERGY, and a tap on the own drop zone opens its list.
								if( info.PlayerID == m_TargetPlayer.Info.ID && info.IsSelectable() )
								{
									switch( info.Position )
									{
									case CardInfo.POSITION.CHARACTER:
									case CardInfo.POSITION.HAND:
										{
											// When IsSkillTap reports true, the tap selects
											// nothing.
											if( IsSkillTap( t, info ) ) break;
											if( info.IsState( CardInfo.STATE.TU_NON_BULLET ) ) break;

											if( !info.IsState( CardInfo.STATE.REST ) &&
												!info.IsState( CardInfo.STATE.PRESSURE ) &&
												!info.IsState( CardInfo.STATE.DIM ) &&
												!IsAttackTarget( info ) &&
												!info.IsState( CardInfo.STATE.FIELD ) )
											{
												m_SelectCard = info;
												Field.Instance.m_HandScrollList.End();
												SetActiveChoice( false );
												UpdateBulletHintFrame( m_TargetPlayer, false );
												DSM.Play( "SE", "15_cardmove" );
												// The local path passes null for the log; InitCombo
												// returns the energy total that is kept for the WAIT
												// decisions.
												m_NeedEnergyNum = m_EnergyPayFlow.InitCombo( this, m_TargetPlayer, m_TargetPlayerType, info, card, false, null );
												m_State = STATE.BULLET_ENERGY;
											}
										}
										break;
									case CardInfo.POSITION.DROP:
										{
											if( m_CommonState == COMMON_STATE.NONE )
											{
												SetActiveChoice( false );
												if( Field.Instance.m_CardListView.In( this, m_TargetPlayer, Defines.PLAYER.PLAY, CardInfo.POSITION.DROP ) )
												{
													m_CommonState = COMMON_STATE.LIST_VIEW;
												}
											}
										}
										break;
									}
								}
								else if( info.Position == CardInfo.POSITION.DROP && m_CommonState == COMMON_STATE.NONE )
								{
									// A tap on the other side's drop zone opens that side's list
									// instead.
									SetActiveChoice( false );
									if( Field.Instance.m_CardListView.In( this, m_TargetPlayer, Defines.PLAYER.ENEMY_1, CardInfo.POSITION.DROP ) )
									{
										m_CommonState = COMMON_STATE.LIST_VIEW;
									}
								}
							}

							// Every release resets the hand list selection and disarms any pending
							// drag.
							Field.Instance.m_HandScrollList.SelectReset();
							m_IsTouch = false;
							m_DragCard = null;
						}
						break;
					}

					// 迎撃終了
					if( next && m_State == STATE.SELECT )
					{
						// Ending the defence this way only counts while still in SELECT, so a
						// selection made earlier in this frame is not also ended; only the local
						// side writes DEFENSE_END, and the other side replays it.
						m_IsTouch = false;
						SetActiveChoice( false );
						UpdateBulletHintFrame( m_TargetPlayer, false );
						m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						Field.Instance.m_HandScrollList.End();
						ChessClock.Instance.StopTime();

						if( IsPlayPlayer() )
						{
							PlayLogInfo log = DefenseEndLog();
							PlayLog.Instance.AddLog( log );
						}

						m_State = STATE.END;
					}

					// テロップ非表示
					if( m_State != STATE.SELECT && IsPlayPlayer() )
					{
						// Leaving SELECT for any reason clears the prompt, and resetting the flag
						// lets it show again on return.
						SetTelopText( "" );
						m_FieldUI.SetTelopWindowEnable( false );
						m_TelopText = false;
					}
				}
				break;
			case STATE.SELECT_DRAG:
				{
					TouchScreen.TouchInfo t = TouchScreen.Instance.GetTouchInfo( 0 );
					switch( t.state )
					{
					case TouchScreen.TouchState.Moved:
						{
							// The card eases toward the finger. Each frame it covers 24×deltaTime
							// of the remaining gap, so at 60 fps that is 0.4 of the gap per frame.
							// It is held 30 units lower in z than where it started.
							Vector3 pos = m_MainCamera.ScreenToWorldPoint( new Vector3( t.pos.x, t.pos.y, Mathf.Abs( m_MainCamera.transform.position.z - m_DragCard.transform.position.z ) ) );
							Vector3 diff = pos - m_DragStartPos;
							diff = new Vector3( diff.x, diff.y, -30.0f );
							Vector3 move = ( m_DragStartPos + diff - m_DragCard.transform.position ) * ( 24.0f * Time.deltaTime );
							m_DragCard.transform.position += move;
							m_DragCard.GetCardInfo().SetState( CardInfo.STATE.NON_SELECT, true );

							// 迎撃エリア上なら選択可能
							GameObject area = GetTouchObject( t.pos, "ComboArea_Player" );
							if( area != null )
							{
								m_DragCard.Info.SetState( CardInfo.STATE.NON_SELECT, false );
							}
						}
						break;
					// Any touch state other than Moved ends the drag. A selectable drop starts
					// payment once moves settle. Otherwise DragCancel tweens the card home, and
					// SELECT_DRAG_RET idles until its callback sets SELECT.
					default:
						{
							m_DragCard.SetLayer( LayerMask.NameToLayer( "Default" ) );
							if( m_DragCard.Info.IsSelectable() )
							{
								m_DragCard.Info.SetState( CardInfo.STATE.CONTROL, false );
								UpdateBulletHintFrame( m_TargetPlayer, false );
								m_SelectCard = m_DragCard.GetCardInfo();
								Field.Instance.m_HandScrollList.End();
								DSM.Play( "SE", "15_cardmove" );
								m_NeedEnergyNum = m_EnergyPayFlow.InitCombo( this, m_TargetPlayer, m_TargetPlayerType, m_SelectCard, m_DragCard, false, null );
								m_IsTouch = false;
								m_State = STATE.BULLET_MOVE_WAIT;
								m_NextState = STATE.BULLET_ENERGY;
							}
							else
							{
								DragCancel();
								m_State = STATE.SELECT_DRAG_RET;
							}
						}
						break;
					}
				}
				break;
			case STATE.BULLET_ENERGY:
				{
					if( !m_TelopText && IsPlayPlayer() )
					{
						SetTelopText( StringTable.Instance.GetText( "Phase_Main_01" ) );
						m_TelopText = true;
					}

					// エナジー支払い
					EnergyPayFlow.ENERGY_PAY state = m_EnergyPayFlow.Update( next );
					if( state == EnergyPayFlow.ENERGY_PAY.CANCEL )
					{
						m_State = STATE.BULLET_MOVE_WAIT;
						m_NextState = STATE.SELECT;
						m_TelopText = false;
					}
					else if( state == EnergyPayFlow.ENERGY_PAY.COMPLETE )
					{
						if( m_SelectCard.Type == "3" )
						{
							m_State = STATE.EXTRA_ENERGY_DROP;
						}
						else if( m_TargetPlayer.IsOperationPlayer() && m_SelectCard.Position == CardInfo.POSITION.HAND && m_SelectCard.IsBattlePhasePlace )
						{
							m_State = STATE.BULLET_CHARA_SELECT;
						}
						else
						{
							// BulletPlace reads m_SelectCard, so it is cleared only afterwards;
							// BULLET_ENERGY_DROP then writes the payment log.
							BulletPlace();
							m_SelectCard = null;
							m_State = STATE.BULLET_MOVE_WAIT;
							m_NextState = STATE.BULLET_ENERGY_DROP;
						}
						m_TelopText = false;
					}
				}
				break;
			case STATE.BULLET_CHARA_SELECT:
				{
					// Sets up the two-button confirm with the large font; the callbacks only write
					// m_State, and the WAIT state idles until a button is pressed.
					string font_path = StringTable.Instance.GetBuiltInFilePath( "font/FOT-RodinNTLGPro-B_Big" );
					m_FieldUI.SetSkillButton1Font( Resources.Load( font_path ) as Font, 45 );
					m_FieldUI.SetSkillButton2Font( Resources.Load( font_path ) as Font, 45 );
					m_FieldUI.SetSkillButton1Text( StringTable.Instance.GetText( "Battle_Battle_Area" ) );
					m_FieldUI.SetSkillButton2Text( StringTable.Instance.GetText( "Battle_Energy_Bullet" ) );
					m_FieldUI.FadeIn( 0.4f );
					m_FieldUI.SetSkillConfirmActive( true, true, true, false );
					m_FieldUI.SetSkillButton1CallBack( () => {
						m_State = STATE.BULLET_CHARA_SELECT_CHARA;
					});
					m_FieldUI.SetSkillButton2CallBack( () => {
						m_State = STATE.BULLET_CHARA_SELECT_BULLET;
					});
					m_State = STATE.BULLET_CHARA_SELECT_WAIT;
				}
				break;
			case STATE.BULLET_CHARA_SELECT_CHARA:
				{
					// The fade-out callback restores button 2's small font and picks the next
					// state; a battle area already at CHARA_PLACE_MAX first needs a discard.
					m_FieldUI.FadeOut( () => {
						m_FieldUI.SetSkillButton2Font( Resources.Load( StringTable.Instance.GetBuiltInFilePath( "font/FOT-RodinNTLGPro-B" ) ) as Font, 17 );
						if( m_TargetPlayer.CharacterCard.Count >= Defines.CHARA_PLACE_MAX )
						{
							m_State = STATE.CHARA_DROP_WINDOW;
						}
						else
						{
							m_State = STATE.CHARA_SET;
						}
					}, 0.0f );
					m_FieldUI.SetSkillConfirmActive( false, false, false, false );
					// Idles in BULLET_CHARA_SELECT_WAIT until the fade-out callback sets the real
					// next state.
					m_State = STATE.BULLET_CHARA_SELECT_WAIT;
				}
				break;
			case STATE.BULLET_CHARA_SELECT_BULLET:
				{
					m_FieldUI.FadeOut( () => {
						m_FieldUI.SetSkillButton2Font( Resources.Load( StringTable.Instance.GetBuiltInFilePath( "font/FOT-RodinNTLGPro-B" ) ) as Font, 17 );
						BulletPlace();
						m_SelectCard = null;
						m_State = STATE.BULLET_MOVE_WAIT;
						m_NextState = STATE.BULLET_ENERGY_DROP;
					}, 0.0f );
					m_FieldUI.SetSkillConfirmActive( false, false, false, false );
					m_State = STATE.BULLET_CHARA_SELECT_WAIT;
				}
				break;
			case STATE.CHARA_SET:
				{
					// エナジー支払い
					EnergyPayFlow.ENERGY_PAY state = m_EnergyPayFlow.Update( next );
					if( state == EnergyPayFlow.ENERGY_PAY.COMPLETE )
					{		
						m_SelectCard.SetState( CardInfo.STATE.CONTROL, false );
						m_SelectCard.Position = CardInfo.POSITION.CHARACTER;
						// For example, with 2 characters the new card gets PosIndex 2 and PosNum
						// 3, and the loop below gives the other two PosNum 3 so the row lays out
						// for three. The card joins CharacterCard later, in EnergyDrop.
						m_SelectCard.PosIndex = m_TargetPlayer.CharacterCard.Count;
						m_SelectCard.PosNum = m_TargetPlayer.CharacterCard.Count+1;
						m_SelectCard.SetState( CardInfo.STATE.SELECT, false );
						m_SelectCard.SetState( CardInfo.STATE.MOVE, true );

						// 配置してバレットを貯めるカードを移動
						for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; i++ )
						{
							m_TargetPlayer.CharacterCard[i].PosNum = m_TargetPlayer.CharacterCard.Count + 1;
							m_TargetPlayer.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
						}

						EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE, m_SelectCard.Card.gameObject, m_SelectCard.Card.GetCardEffectRot(), 0.3f );
						DSM.PlayDelayed("SE", "18_cardset", 0.3f );

						m_State = STATE.BULLET_MOVE_WAIT;
						// ENERGY_DROP adds the card to CharacterCard and removes it from the hand
						// once moves finish.
						m_NextState = STATE.ENERGY_DROP;
					}
				}
				break;
			case STATE.CHARA_DROP_WINDOW:
				{
					m_SelectCard.SetState( CardInfo.STATE.SELECT, false );
					// The pending card is pulled forward and scaled to 0.7 while the confirm
					// window asks which character to discard.
					m_SelectCard.Card.SetMoveTween( new Vector3( 0.0f, 75.0f, -250.0f ), 0.3f );
					m_SelectCard.Card.SetScaleTween( new Vector3( 0.7f, 0.7f, 0.7f ), 0.3f );

					Field.Instance.m_FieldUI.FadeIn( 0.4f );
					Field.Instance.m_FieldUI.SetConfirmText(  StringTable.Instance.GetText( "Battle_Confirm_Drop_Battle" ) );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

					// キャラカードを手前へ
					for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; i++ )
					{
						// Characters move to BattleTop so they draw above the window and can be
						// tapped; CHARA_DROP_MOVE restores Default.
						m_TargetPlayer.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
					}

					m_State = STATE.CHARA_DROP_SELECT;
				}
				break;
			case STATE.CHARA_DROP_SELECT:
				{
					// The defender's clock restarts while they choose, and it stops again on
					// confirmation.
					if( ChessClock.Instance.IsStop() ) ChessClock.Instance.CountStart( m_TargetPlayerType );

					// タッチ操作
					TouchScreen.TouchInfo t = TouchScreen.Instance.GetTouchInfo( 0 );
					switch( t.state )
					{
					case TouchScreen.TouchState.Ended:
						{
							// タッチしたキャラカードを取得
							Card card = GetTouchCard( t.pos );
							if( card != null )
							{
								// 削除対象か
								for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; i++ )
								{
									if( card.Info.UID == m_TargetPlayer.CharacterCard[i].UID )
									{
										// Tapping one of the defender's characters selects it, and
										// tapping the same one again clears the choice; other taps
										// leave the choice as it is.
										m_DropCard = ( m_DropCard == null || m_DropCard.Info.UID != card.Info.UID ) ? card : null;
										break;
									}
								}

								SetSelectFrame( m_DropCard );
								m_FieldUI.SetNextButtonType( ( m_DropCard != null ) ? FieldUI.NEXT_TYPE.NEXT : FieldUI.NEXT_TYPE.INVALID, false );
							}
						}
						break;
					}

					// 決定
					if( Field.Instance.m_IsNextClick && m_DropCard != null )
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
						SetSelectFrame( null );
						Field.Instance.m_FieldUI.FadeOut();
						ChessClock.Instance.StopTime();

						m_State = STATE.CHARA_DROP;
					}
				}
				break;
			case STATE.CHARA_DROP:
				{
					m_DropCard.Info.SetState( CardInfo.STATE.CONTROL, false );
					// The discarded card is marked DROP but stays in CharacterCard until
					// CHARA_DROP_MOVE; its drop slot is the current end of DropCard.
					m_DropCard.Info.Position = CardInfo.POSITION.DROP;
					m_DropCard.Info.PosIndex = m_TargetPlayer.DropCard.Count;
					m_DropCard.Info.PosNum = m_TargetPlayer.DropCard.Count + 1;
					m_DropCard.Info.SetState( CardInfo.STATE.SELECT, false );
					m_DropCard.Info.SetState( CardInfo.STATE.REST, false );
					m_DropCard.Info.SetState( CardInfo.STATE.MOVE, true );

					int index = 0;
					// The remaining characters are reindexed and laid out for one fewer. For
					// example, dropping the middle one of 3 gives the others PosIndex 0 and 1 and
					// PosNum 2.
					for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; i++ )
					{
						if( m_TargetPlayer.CharacterCard[i].Position == CardInfo.POSITION.CHARACTER )
						{
							m_TargetPlayer.CharacterCard[i].PosIndex = index++;
							m_TargetPlayer.CharacterCard[i].PosNum = m_TargetPlayer.CharacterCard.Count-1;
							m_TargetPlayer.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
						}
					}

					m_State = STATE.CHARA_DROP_MOVE;
				}
				break;
			case STATE.CHARA_DROP_MOVE:
				{
					bool flg = false;
					// Waits until no character still has MOVE set.
					for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; i++ )
					{
						if( m_TargetPlayer.CharacterCard[i].IsState( CardInfo.STATE.MOVE ) )
						{
							flg = true;
							break;
						}
					}

					if( !flg )
					{
						for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; i++ )
						{
							m_TargetPlayer.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
						}

						PlayLogInfo log = new PlayLogInfo( m_StateInfo );
						log.LogType = PlayLogInfo.TYPE.DEFENSE_DROP;
						// The logged index is the CharacterCard slot still marked DROP, looked up
						// before AppendList and TrimList run; the replay in SELECT_WAITING indexes
						// that slot.
						for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; i++ )
						{
							if( m_TargetPlayer.CharacterCard[i].Position == CardInfo.POSITION.DROP )
							{
								log.Param[ (int)DROP_PARAM.CHARA_INDEX ] = i;
								break;
							}
						}

						// キャラカードを削除領域へ
						int from_index = m_TargetPlayer.AppendList( m_TargetPlayer.DropCard, m_TargetPlayer.CharacterCard, CardInfo.POSITION.DROP );

						// カード数増加演出
						LeanTween.value( m_Root, from_index, m_TargetPlayer.DropCard.Count, 0.1f )
							.setOnUpdate( Field.Instance.DropParamUpdate )
							.setOnUpdateParam( m_TargetPlayerType );

						m_TargetPlayer.TrimList( m_TargetPlayer.CharacterCard, CardInfo.POSITION.CHARACTER );

						// Only the operating side writes the log; the replaying side reaches this
						// code through DEFENSE_DROP.
						if( m_TargetPlayer.IsOperationPlayer() ) PlayLog.Instance.AddLog( log );

						// 攻撃／警告状態なら解除
						if( m_CurrentPlayer.AttackCard != null && m_CurrentPlayer.AttackCard.UID == m_DropCard.Info.UID )
						{
							int prev2 = m_CurrentPlayer.AttackTotalPower;
							m_CurrentPlayer.AttackTotalPower -= m_DropCard.Info.ComboPower;
							Field.Instance.PowerParamUpdateTween( (int)m_CurrentPlayerType, prev2, m_CurrentPlayer.AttackTotalPower );
							LeanTween.value( Field.Instance.m_StrikeParam[(int)m_CurrentPlayerType].gameObject, m_CurrentPlayer.AttackStrike, 0, 0.4f ).setOnUpdate( Field.Instance.StrikeParamUpdate ).setOnUpdateParam( (int)m_CurrentPlayerType );
							m_CurrentPlayer.AttackStrike = 0;
							m_CurrentPlayer.AttackCard = null;
							m_AttackCardInfo = null;
							m_AttackCard = null;
							Field.Instance.m_TargetArrow.Cancel();
						}

						if( m_CurrentPlayer.TargetCard != null && m_CurrentPlayer.TargetCard.UID == m_DropCard.Info.UID )
						{
							int prev2 = m_CurrentPlayer.TargetTotalPower;
							m_CurrentPlayer.TargetTotalPower -= m_DropCard.Info.ComboPower;
							Field.Instance.PowerParamUpdateTween( (int)m_TargetPlayerType, prev2, m_CurrentPlayer.TargetTotalPower );
							m_CurrentPlayer.TargetCard = null;
							m_TargetCardInfo = null;
							m_TargetCard = null;
							Field.Instance.m_TargetArrow.Cancel();
						}

						m_DropCard = null;
						// Local play returns to CHARA_SET to finish placing the pending card; the
						// replay returns to waiting, where the following DEFENSE_SELECT log places
						// it.
						m_State = (m_TargetPlayer.IsOperationPlayer()) ? STATE.CHARA_SET : STATE.SELECT_WAITING;
					}


				}
				break;
			case STATE.ENERGY_DROP:
				{
					// EnergyDrop finishes the placement and builds the DEFENSE_SELECT log; it also
					// writes m_NextState, which the lines below set again.
					PlayLogInfo log = EnergyDrop();
					if( m_TargetPlayer.IsOperationPlayer() ) PlayLog.Instance.AddLog( log );

					m_SelectCard = null;
					// When energy was paid, WAIT lets the cards stop moving before DEFENSE_SKILL;
					// when none was paid, the skill check runs next frame.
					m_State = ( m_NeedEnergyNum > 0 ) ? STATE.WAIT : STATE.DEFENSE_SKILL;
					m_NextState = ( m_TargetPlayer.IsOperationPlayer() ) ? STATE.SELECT : STATE.SELECT_WAITING;
				}
				break;
			case STATE.BULLET_ENERGY_DROP:
				{
					// BulletEnergyDrop, inherited from the base, builds the DEFENSE_BULLET log
					// from the payment flow.
					PlayLogInfo log = BulletEnergyDrop( PlayLogInfo.TYPE.DEFENSE_BULLET, m_StateInfo, m_TargetPlayer, m_EnergyPayFlow );
					if( IsPlayPlayer() ) PlayLog.Instance.AddLog( log );

					if( IsPlayPlayer() )
					{
						m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
						m_State = STATE.SELECT;
					}
					else
					{
						m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						m_State = STATE.SELECT_WAITING;
					}

					// The resume state is kept in m_NextState and DEFENSE_SKILL runs first, so
					// skills triggered by the new bullet resolve before control returns.
					m_NextState = m_State;
					m_State = STATE.DEFENSE_SKILL;
				}
				break;
			case STATE.BULLET_MOVE_WAIT:
				{
					// Both the hand and the character list must be still; bullet cards are not
					// checked.
					if( !IsCardMove( m_TargetPlayer.CharacterCard ) && !IsCardMove( m_TargetPlayer.HandCard ) )
					{
						m_State = m_NextState;
					}
				}
				break;
			case STATE.WAIT:
				{
					// 移動が終わるまで待ってからスキル確認へ
					if( !IsCardMove( m_TargetPlayer.CharacterCard ) && !IsCardMove( m_TargetPlayer.HandCard ) )
					{
						// WAIT does not read m_NextState itself; DEFENSE_SKILL resumes it.
						m_State = STATE.DEFENSE_SKILL;
					}
				}
				break;
			case STATE.EXTRA_ENERGY_DROP:
				{
					EnergyPayFlow.ENERGY_PAY state = m_EnergyPayFlow.Update( next );
					if( state == EnergyPayFlow.ENERGY_PAY.COMPLETE )
					{
						// Position is set to EXTRA before EnergyDrop, which finds the hand slot by
						// that position to log it and remove the card.
						m_SelectCard.Position = CardInfo.POSITION.EXTRA;
						PlayLogInfo log = EnergyDrop( true );
						if( m_TargetPlayer.IsOperationPlayer() ) PlayLog.Instance.AddLog( log );
						
						// When energy was paid, WAIT leads to DEFENSE_SKILL, which resumes
						// m_NextState, so EXTRA_MOVE still follows after any triggered skill.
						m_State = ( m_NeedEnergyNum > 0 ) ? STATE.WAIT : STATE.EXTRA_MOVE;
						m_NextState = STATE.EXTRA_MOVE;
					}
				}
				break;
			case STATE.EXTRA_MOVE:
				{
					m_SelectCard.SetState( CardInfo.STATE.CONTROL, false );
					m_SelectCard.SetState( CardInfo.STATE.SELECT, false );
					m_SelectCard.SetState( CardInfo.STATE.MOVE, true );

					// ExtraSkillUseFlow handles the extra card from here and shares m_SkillFlow
					// with this phase.
					m_ExtraSkillFlow.Init( this,
							m_StateInfo, m_SkillFlow,
							m_CurrentPlayer, m_TargetPlayer,
							m_TargetPlayerType,
							m_SelectCard
						);

					m_State = STATE.EXTRA_SKILL_FLOW;
				}
				break;
			case STATE.EXTRA_SKILL_FLOW:
				{
					// Polled until the flow reports done; then the Next button is restored and
					// selection resumes on the matching side.
					if( m_ExtraSkillFlow.Update( next ) )
					{
						m_TelopText = false;
						
						if( IsPlayPlayer() )
						{
							m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
						}
						else
						{
							m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}

						m_State = m_TargetPlayer.IsOperationPlayer() ? STATE.SELECT : STATE.SELECT_WAITING;
					}
				}
				break;
			case STATE.END:
				{
					// Undoes the view change made in Init; FINISH then makes Update return true.
					m_FieldUI.ChangePlayerView( false );
					if( IsPlayPlayer() )
					{
						SetTelopText( StringTable.Instance.GetText( "Phase_enemy_00" ) );
					}
					else
					{
						SetTelopText( "" );
					}
					
					m_State = STATE.FINISH;
				}
				break;
			case STATE.FINISH:
				// Stays in FINISH and keeps returning true until the caller calls End.
				is_skip = true;
				break;
			}

			// 攻撃ターゲットパラメータ更新
			if( IsUpdateTargetArraw )
			{
				// IsUpdateTargetArraw requests a one-shot refresh of the cached cards and the
				// arrow, and it is cleared once served.
				UpdateAttackParam();
				UpdateTargetParam();

				if( m_AttackCard != null && m_TargetCard != null )
				{
					// The arrow is drawn only while both cards are in the battle area; the target
					// marker sits 5 units lower in z than the target card.
					if( m_AttackCard.Info.Position == CardInfo.POSITION.CHARACTER && m_TargetCard.Info.Position == CardInfo.POSITION.CHARACTER )
					{
						Field.Instance.m_TargetArrow.SetPos( m_AttackCard.transform.position, m_TargetCard.transform.position );
						Field.Instance.m_TargetAnim.transform.position = new Vector3( m_TargetCard.transform.position.x, m_TargetCard.transform.position.y, m_TargetCard.transform.position.z - 5.0f );
					}
				}

				IsUpdateTargetArraw = false;
			}

			return is_skip;
		}

		//--------------------------------------------------
		/// <summary>
		/// 終了処理
		/// </summary>
		public override StateInfo.PHASE End()
		{
			// IsPlayPlayer reads m_TargetPlayer, so it can't be used after End until the player is
			// set again.
			m_TargetPlayer = null;
			m_SelectCard = null;

			// The defender's clock is reset to the full allotment, then the attacker's side is
			// selected and stopped, which leaves the clock paused on the attacker.
			ChessClock.Instance.SetTime( m_TargetPlayerType, Defines.DEFENSE_ALLOTTED_TIME );
			ChessClock.Instance.CountStart( m_CurrentPlayerType );
			ChessClock.Instance.StopTime();

			return m_NextPhase;
		}
		//--------------------------------------------------
		/// <summary>
		/// 終了化処理
		/// </summary>
		public override void Clear()
		{
			base.Clear();
		}

		//--------------------------------------------------
		/// <summary>
		/// 操作プレイヤーか（迎撃側）
		/// </summary>
		public override bool IsPlayPlayer()
		{
			// In this phase the defender, not the turn player, is the one whose input is taken.
			return m_TargetPlayer.IsOperationPlayer();
		}

		//--------------------------------------------------
		/// <summary>
		/// プレイログ用　処理終了情報設定
		/// </summary>
		private PlayLogInfo DefenseEndLog()
		{
			// Carries no parameters; the type alone tells the replaying side that the defender
			// passed.
			PlayLogInfo log = new PlayLogInfo( m_StateInfo );
			log.LogType = PlayLogInfo.TYPE.DEFENSE_END;

			return log;
		}

		//--------------------------------------------------
		/// <summary>
		/// エナジードロップ
		/// </summary>
		private PlayLogInfo EnergyDrop( bool is_extra = false )
		{
			// エナジーをチャージ
			PlayLogInfo log = new PlayLogInfo( m_StateInfo );
			// The log always records HAND as the source; the payment flow then writes its own part
			// of the log.
			log.LogType = PlayLogInfo.TYPE.DEFENSE_SELECT;
			log.Param[ (int)SELECT_PARAM.POSITION ] = (int)CardInfo.POSITION.HAND;
			m_EnergyPayFlow.SetPlayLogSelectEnergy( log );

			// 次の状態
			if( is_extra )
			{
				m_State = STATE.EXTRA_MOVE;
			}
			else
			{
				// Called from WAIT, it switches to DEFENSE_SKILL; called from ENERGY_DROP, the
				// caller sets the states after it returns.
				m_NextState = ( m_TargetPlayer.IsOperationPlayer() ) ? STATE.SELECT : STATE.SELECT_WAITING;
				if( m_State == STATE.WAIT ) m_State = STATE.DEFENSE_SKILL;
			}
			m_SelectCard.SetState( CardInfo.STATE.SELECT, false );

			if( !is_extra )
			{
				// A character placement joins CharacterCard here, while an extra card does not.
				m_TargetPlayer.CharacterCard.Add( m_SelectCard );
			}

			CardInfo.POSITION position = ( is_extra ? CardInfo.POSITION.EXTRA : CardInfo.POSITION.CHARACTER );
			// The card already has its new Position, so it is the first hand entry with that
			// position; its index is logged before removal, and the replay reads it as
			// SELECT_PARAM.INDEX.
			for( int i = 0; i < m_TargetPlayer.HandCard.Count; i++ )
			{
				if( m_TargetPlayer.HandCard[i].Position == position )
				{
					log.Param[ (int)SELECT_PARAM.INDEX ] = i;
					m_TargetPlayer.HandCard.Remove( m_TargetPlayer.HandCard[i] );
					break;
				}
			}

			if( !is_extra )
			{
				// ポジション変更したので残りカードを移動
				// とはいえスタックしてるだけで移動処理しない
				for( int i = 0; i < m_TargetPlayer.DropCard.Count; i++ )
				{
					m_TargetPlayer.DropCard[i].SetState( CardInfo.STATE.MOVE, true );
				}
			}

			return log;
		}

		//--------------------------------------------------
		/// <summary>
		/// 選択枠設定
		/// </summary>
		private void SetSelectFrame( Card card, int index = 0 )
		{
			// With a card, the frame is parented under it at a fixed local offset so it follows
			// the card; with null, the frame is hidden.
			if( card != null )
			{
				DSM.Play( "SE", "13_decide" );
				Field.Instance.m_SelectFrame[index].gameObject.SetActive( true );
				Field.Instance.m_SelectFrame[index].transform.localPosition = new Vector3( 0.0f, -0.5f, 0.0f );
				Field.Instance.m_SelectFrame[index].SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
				Field.Instance.m_SelectFrame[index].transform.SetParent( card.transform, false );
			}
			else
			{
				DSM.Play( "SE", "14_cancel" );
				Field.Instance.m_SelectFrame[index].gameObject.SetActive( false );
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// バレット配置処理
		/// </summary>
		private void BulletPlace()
		{
			// バレットに行くパターン
			// ・キャラカードからチャージ
			// ・フィールドレイヤー　←未使用
			// ・フィールドレイヤー状態でバレットチャージ

			bool is_character = ( m_SelectCard.Position == CardInfo.POSITION.CHARACTER );

			// バレットに配置
			m_SelectCard.SetState( CardInfo.STATE.CONTROL, false );
			m_SelectCard.SetState( CardInfo.STATE.SELECT, false );
			m_SelectCard.Position = CardInfo.POSITION.BULLET;
			// For example, with 2 bullets the card gets PosIndex 2 and PosNum 3, and the loop then
			// gives all three bullets PosNum 3.
			m_SelectCard.PosIndex = m_TargetPlayer.BulletCard.Count;
			m_SelectCard.PosNum = m_TargetPlayer.BulletCard.Count + 1;
			m_SelectCard.SetState( CardInfo.STATE.MOVE, true );
			m_SelectCard.IsUpdateParam = true;
			m_TargetPlayer.BulletCard.Add( m_SelectCard );

			for( int i = 0; i < m_TargetPlayer.BulletCard.Count; i++ )
			{
				m_TargetPlayer.BulletCard[i].PosNum = m_TargetPlayer.BulletCard.Count;
				m_TargetPlayer.BulletCard[i].SetState( CardInfo.STATE.MOVE, true );
			}

			// キャラカードからならキャラカード位置を更新
			if( is_character )
			{
				// A card taken from the battle area is not removed from CharacterCard here; only
				// the cards still in CHARACTER position are reindexed, for Count − 1.
				int index = 0;
				for( int i = 0; i < m_TargetPlayer.CharacterCard.Count; i++ )
				{
					if( m_TargetPlayer.CharacterCard[i].Position == CardInfo.POSITION.CHARACTER )
					{
						m_TargetPlayer.CharacterCard[i].PosIndex = index++;
						m_TargetPlayer.CharacterCard[i].PosNum = m_TargetPlayer.CharacterCard.Count - 1;
					}
				}
			}

			// The bullet's ComboPower is added to the defence total, and the on-screen value
			// tweens from the old total to the new one.
			int prev = m_CurrentPlayer.TargetTotalPower;
			m_CurrentPlayer.TargetTotalPower += m_SelectCard.ComboPower;
			Field.Instance.PowerParamUpdateTween( (int)m_TargetPlayerType, prev, m_CurrentPlayer.TargetTotalPower );
		}

		//--------------------------------------------------
		/// <summary>
		/// ドラッグ操作キャンセル
		/// </summary>
		private void DragCancel()
		{
			CardInfo info = m_DragCard.GetCardInfo();

			m_DragCard.SetSortingLayer( "Card" );
			m_DragCard.Info.SetState( CardInfo.STATE.NON_SELECT, false );
			// Tweens the card back to where the drag started; the completion callback clears the
			// drag flags and sets SELECT, which ends SELECT_DRAG_RET.
			m_DragCard.SetMoveTween( m_DragStartPos, 0.4f, 0.0f, true, () => {
				m_IsDragCard = false;
				m_DragCard.Info.SetState( CardInfo.STATE.CONTROL, false );
				m_State = STATE.SELECT;
			});
			// Rotation and scale return to what the card's position calls for, while the move
			// tween runs.
			m_DragCard.SetRotateTween( m_DragCard.GetPositionRotate( info, m_DragStartPos ), 0.3f );
			m_DragCard.SetScaleTween( m_DragCard.GetPositionScale( info ), 0.3f );
		}

		//--------------------------------------------------
		/// <summary>
		/// エナジーボタンクリック
		/// </summary>
		public override void EnergyClick( GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data )
		{
			// Opens the energy list only in SELECT, for the local defender, with no other overlay
			// open.
			if( m_State == STATE.SELECT && IsPlayPlayer() && m_CommonState == COMMON_STATE.NONE )
			{
				EnergyListView( btn_obj );
			}
		}
		//--------------------------------------------------
		/// <summary>
		/// ライフボタンクリック
		/// </summary>
		public override void LifeClick( GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data )
		{
			// Unlike the energy button, this does not check m_CommonState.
			if( m_State == STATE.SELECT && IsPlayPlayer() )
			{
				PlayerInfoView( btn_obj );
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// スキルボタンクリック
		/// </summary>
		public override void SkillClick( GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data )
		{
			// The skill, evolution and cooperation buttons act only in local SELECT; each hides
			// the hints, starts its flow through the base helper and keeps SELECT as the resume
			// state.
			if( m_State == STATE.SELECT && IsPlayPlayer() )
			{
				// バレットを溜められるカードパーツ明るく
				UpdateBulletHintFrame( m_TargetPlayer, false );

				// スキル処理開始
				SkillExecute( m_SkillFlow, m_TargetPlayer );
				
				m_State = STATE.DEFENSE_SKILL_WAIT;
				m_NextState = STATE.SELECT;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// 進化ボタンクリック
		/// </summary>
		public override void EvolutionClick( GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data )
		{
			if( m_State == STATE.SELECT && IsPlayPlayer() )
			{

				// バレットを溜められるカードパーツ明るく
				UpdateBulletHintFrame( m_TargetPlayer, false );

				// スキル処理開始
				EvolutionExecute( m_SkillFlow, m_TargetPlayer );
				
				m_State = STATE.DEFENSE_SKILL_WAIT;
				m_NextState = STATE.SELECT;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// 連携ボタンクリック
		/// </summary>
		public override void CooperationClick( GameObject btn_obj, UnityEngine.EventSystems.PointerEventData event_data )
		{
			if( m_State == STATE.SELECT && IsPlayPlayer() )
			{
				// バレットを溜められるカードパーツ明るく
				UpdateBulletHintFrame( m_TargetPlayer, false );

				// スキル処理開始
				CooperationExecute( m_SkillFlow, m_TargetPlayer );

				m_State = STATE.DEFENSE_SKILL_WAIT;
				m_NextState = STATE.SELECT;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// 攻撃／ターゲットカードのパラメータを更新する
		/// </summary>
		private void UpdateAttackParam()
		{
			// Drops the cached attack card when the attacker no longer has one, otherwise re-reads
			// its Info.
			if( m_CurrentPlayer.AttackCard == null ) m_AttackCard = null;
			if( m_AttackCard != null )
			{
				m_AttackCardInfo = m_AttackCard.Info;
			}
			else
			{
				m_AttackCardInfo = null;
			}
		}
		private void UpdateTargetParam()
		{
			int prev = m_CurrentPlayer.TargetTotalPower;
			// Same for the target; when a target still exists, m_TargetCard must already be bound
			// from Init.
			if( m_CurrentPlayer.TargetCard == null )
			{
				m_TargetCard = null;
				m_TargetCardInfo = null;
			}
			else
			{
				m_TargetCardInfo = m_TargetCard.Info;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// バレットを溜められるカードパーツ明るく / 暗く
		/// </summary>
		private void UpdateBulletHintFrame( Player player, bool enable )
		{
			// Every call first undims all hand cards and flags hand and character cards for a
			// refresh.
			for( int i = 0; i < player.HandCard.Count; i++ )
			{
				player.HandCard[i].SetState( CardInfo.STATE.DIM, false );
				player.HandCard[i].IsUpdateParam = true;
			}
			for( int i = 0; i < player.CharacterCard.Count; i++ )
			{
				player.CharacterCard[i].IsUpdateParam = true;
			}

			if( enable )
			{
				// Frames are reset, then handed out in order, first to eligible characters and
				// then to eligible hand cards; index counts the frames used, so m_HintFrame needs
				// one frame per eligible card.
				ClearHintFrame();

				int index = 0;
				for( int i = 0; i < player.CharacterCard.Count; i++ )
				{
					// 行動済み、封印、バレット不可ならスキップ
					if( player.CharacterCard[i].IsState( CardInfo.STATE.REST ) ||
						player.CharacterCard[i].IsState( CardInfo.STATE.PRESSURE ) ||
						player.CharacterCard[i].IsState( CardInfo.STATE.TU_NON_SELECT ) ||
						IsAttackTarget( player.CharacterCard[i] ) ||
						player.CharacterCard[i].IsState( CardInfo.STATE.FIELD ) )
					{

					}
					else
					{
						Field.Instance.m_HintFrame[index].gameObject.SetActive( true );
						LeanTween.cancel( Field.Instance.m_HintFrame[index].gameObject );
						LeanTween.value( Field.Instance.m_HintFrame[index].gameObject, 0.0f, 1.0f, 0.2f )
							.setOnUpdate( Field.Instance.m_HintFrame[index].SetAlpha );
						Field.Instance.m_HintFrame[index].transform.SetParent( player.CharacterCard[i].Card.transform, false );
						index++;
					}
				}
				for( int i = 0; i < player.HandCard.Count; i++ )
				{
					// バレットの条件を満たしていなければスキップ
					bool is_skill_ready = true;
					// For Type "3" cards, readiness comes from the SkillList loop: the result is
					// the last skill's IsReady, or false when the list is empty.
					if( player.HandCard[i].Type == "3" )
					{
						is_skill_ready = false;
						for( int j = 0; j < player.HandCard[i].SkillList.Count; j++ )
						{
							is_skill_ready = player.HandCard[i].SkillList[j].IsReady;
						}						
					}

					if( is_skill_ready && 
						player.IsOKPayComboCost( player.HandCard[i] ) &&
						!player.HandCard[i].IsState( CardInfo.STATE.PRESSURE ) &&
						!player.HandCard[i].IsState( CardInfo.STATE.TU_NON_SELECT ) &&
						!player.HandCard[i].IsState( CardInfo.STATE.FIELD )
					)
					{
						Field.Instance.m_HintFrame[index].gameObject.SetActive( true );
						LeanTween.cancel( Field.Instance.m_HintFrame[index].gameObject );
						LeanTween.value( Field.Instance.m_HintFrame[index].gameObject, 0.0f, 1.0f, 0.2f )
							.setOnUpdate( Field.Instance.m_HintFrame[index].SetAlpha );
						Field.Instance.m_HintFrame[index].transform.SetParent( player.HandCard[i].Card.transform, false );
						index++;
					}
					else
					{
						// Hand cards that fail are dimmed, and SELECT's DIM checks then treat them
						// as unusable.
						player.HandCard[i].SetState( CardInfo.STATE.DIM, true );
						player.HandCard[i].IsUpdateParam = true;
					}
				}
			}
			else
			{
				// Every frame fades from its current alpha to 0 over 0.2 s, then is hidden and
				// re-parented to m_HintFrameRoot; i is passed as the completion parameter so each
				// callback gets its own index.
				for( int i = 0; i < Field.Instance.m_HintFrame.Length; i++ )
				{
					LeanTween.cancel( Field.Instance.m_HintFrame[i].gameObject );
					LeanTween.value( Field.Instance.m_HintFrame[i].gameObject, Field.Instance.m_HintFrame[i].GetAlpha(), 0.0f, 0.2f )
						.setOnUpdate( Field.Instance.m_HintFrame[i].SetAlpha )
						.setOnCompleteParam( i )
						.setOnComplete( (object index)=>{
							Field.Instance.m_HintFrame[(int)index].gameObject.SetActive( false );
							Field.Instance.m_HintFrame[(int)index].SetLayer( LayerMask.NameToLayer( "Default" ) );
							Field.Instance.m_HintFrame[(int)index].transform.SetParent( Field.Instance.m_HintFrameRoot.transform, false );
						});
				}
			}
		}
		//--------------------------------------------------
		/// <summary>
		/// バレットを溜められるカードパーツ情報クリア
		/// </summary>
		private void ClearHintFrame()
		{
			// The instant form of the fade-out: it cancels tweens and returns every frame to the
			// root at once.
			for( int i = 0; i < Field.Instance.m_HintFrame.Length; i++ )
			{
				LeanTween.cancel( Field.Instance.m_HintFrame[i].gameObject );
				Field.Instance.m_HintFrame[i].SetAlpha( 0.0f );
				Field.Instance.m_HintFrame[i].gameObject.SetActive( false );
				Field.Instance.m_HintFrame[i].SetLayer( LayerMask.NameToLayer( "Default" ) );
				Field.Instance.m_HintFrame[i].transform.SetParent( Field.Instance.m_HintFrameRoot.transform, false );
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// チュートリアルダイアログチェック
		/// </summary>
		protected override bool CheckTutorialDialog( int step )
		{
			// 戦闘フェーズチュートリアルはtiming１固定
			return Field.Instance.m_ThinkingRoutineManager.SetUpDefenseTutorialDialog( m_CurrentPlayer );
		}

		//--------------------------------------------------
		/// <summary>
		/// スキル取り消し時用
		/// </summary>
		public override void CheckSkil()
		{
			// Same pattern as Init: a triggered skill runs now, and the current state is saved to
			// resume once it finishes.
			if( m_SkillFlow.CheckSkill( m_StateInfo, m_CurrentPlayer, m_TargetPlayer ) )
			{
				m_SkillFlow.AutoStart();
				m_NextState = m_State;
				m_State = STATE.DEFENSE_SKILL_WAIT;
			}
		}
    }
}
