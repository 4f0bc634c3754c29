/*
 * Runs several per-frame battle flows that are polled from Update methods and advance through enum
 * states: the defender's blocker-skill decision, a scrolling card-list overlay, and the cut-in
 * animation for cooperation. BlockerSkillFlow is started with both players and a SkillFlow. It
 * then either shows a confirm window and reads a touch selection for the local player, or reads
 * the other side's decision from PlayLog. It writes its own choice to the log as Param slots
 * before running the skill through SkillFlow. The shared helpers build PlayLogInfo entries, move
 * cards between hand, battle zone and drop, and start the matching SkillFlow routine for the card
 * in m_ChoiceCard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{	
	/// <summary>
	/// フェーズベース
	/// </summary>
	public partial class PhaseBase
	{
		/// <summary>
		/// Static, so one value is shared by every PhaseBase instance and outlives any single
		/// phase; it starts at NONE.
		/// </summary>
		public static COMMON_STATE m_CommonState = COMMON_STATE.NONE;

		#region ブロッカー処理
		/// <summary>
		/// ブロッカー処理フロー
		/// </summary>
		public class BlockerSkillFlow
		{
			/// <summary>
			/// Normal path: SKILL_CHECK, then USE_SELECT and SELECT_CARD for the local operator or
			/// LOG_WAIT for the other side, then PAY_COST, EXEC_SKILL and END; NONE does nothing.
			/// PAY_COST only writes the use log here and goes straight on to EXEC_SKILL.
			/// </summary>
			public enum STATE
			{
				NONE,
				SKILL_CHECK,
				LOG_WAIT,
				USE_SELECT,
				SELECT_CARD,
				PAY_COST,
				EXEC_SKILL,
				END
			}
			
			/// <summary>
			/// Update returns NONE while the flow is still running and one of the other two values
			/// only on the frame it reaches END.
			/// </summary>
			public enum FINISH_STATE
			{
				NONE,
				CANCEL,		// 続行
				SKILL_EXEC,	// スキル発動
			}

			/// <summary>
			/// Indexes into PlayLogInfo.Param: slot 0 holds the card's position, slot 1 its index
			/// in that position's list, and slot 2 is 1 when the skill was used or 0 when it was
			/// declined.
			/// </summary>
			public enum LOG_SKILL_EXEC
			{
				POSITION,
				INDEX,
				EXEC,
			}
			
			protected PhaseBase m_Phase = null;
			
			protected StateInfo			m_StateInfo		= null;
			protected Player m_AttackPlayer = null;
			protected Player m_DefensePlayer = null;
			protected STATE				m_State			= STATE.NONE;
			protected STATE				m_NextState		= STATE.NONE;
			protected FINISH_STATE		m_FinishState = FINISH_STATE.NONE;
			/// <summary>
			/// Raised by SetState and cleared by IsInit, so a state's setup block runs only on the
			/// first Update after entering that state.
			/// </summary>
			protected bool				m_IsInit		= false;
			protected PlayLogInfo		m_PlayLogInfo	= null;
			
			protected SkillFlow m_SkillFlow;
			protected EnergyPayFlow m_EnergyPayFlow = null;

			protected List<Card> m_HandCardList = null;
			protected CardInfo m_SelectCardInfo = null;
			protected Int32 m_NeedEnergyNum = 0;

			public BlockerSkillFlow()
			{
				m_EnergyPayFlow = new EnergyPayFlow();
			}
			
			/// <summary>
			/// Re-arms the setup flag even when st equals the current state, so re-entering a state
			/// repeats its setup.
			/// </summary>
			protected void SetState( STATE st )
			{
				m_IsInit	= true;
				m_State		= st;
			}
			
			/// <summary>
			/// Read-and-clear: only the first call after a SetState returns true, so two IsInit
			/// calls in one state would see different answers.
			/// </summary>
			protected Boolean IsInit()
			{
				Boolean isInit	= m_IsInit;
				m_IsInit		= false;
				return isInit;
			}
			
			/// <summary>
			/// Must be called before Update; it clears any earlier selection and log and defaults
			/// the result to CANCEL, so a flow that ends without running a skill reports CANCEL.
			/// </summary>
			public void Start( PhaseBase phase, SkillFlow skillFlow, StateInfo stateInfo, Player currentPlayer, Player targetPlayer )
			{
				m_Phase = phase;
				m_SkillFlow = skillFlow;
				m_StateInfo = stateInfo;
				m_AttackPlayer = currentPlayer;
				m_DefensePlayer = targetPlayer;
				m_PlayLogInfo = null;
				m_SelectCardInfo = null;
				m_FinishState = FINISH_STATE.CANCEL;
				// スキルログで制御しないように
				m_IsOutsideFlow = true;
				SetState( STATE.SKILL_CHECK );
			}

			// 戻り値がTrueになったらupdate終了
			public FINISH_STATE Update( Boolean next )
			{
				// Polled once per frame. After END has returned its result the state is NONE, and
				// every later call returns NONE until Start is called again.
				switch( m_State )
				{
				case STATE.SKILL_CHECK:
					if( CheckBlockerSkill() )
					{
						// Only the operating player gets the confirm window; for any other
						// defender the decision is taken from the play log.
						if( m_DefensePlayer.IsOperationPlayer() )
						{
							SetState( STATE.USE_SELECT );
						}
						else
						{
							SetState( STATE.LOG_WAIT );

						}
					}
					else
					{
						// No card can use a blocker skill, so the flow ends as CANCEL without
						// showing any UI.
						SetFinish( false );
					}
					break;
				case STATE.LOG_WAIT:
					if( IsInit() )
					{
					}
					// Outside PvP the thinking routine decides for the defender and appends that
					// decision to the log, so AI and remote opponents share the same log-reading
					// path below.
					if (!Setting.Instance.m_IsPvp)
					{
						PlayLogInfo logInfo = Field.Instance.m_ThinkingRoutineManager.ThinkingBlockerSkill(m_DefensePlayer, m_SkillFlow);
						if (logInfo != null)
						{
							PlayLog.Instance.AddLog(logInfo);
						}
					}
					// While no entry is available the state stays LOG_WAIT and polls again next
					// frame.
					PlayLogInfo info = PlayLog.Instance.GetLog();
					if( info != null )
					{
						if( info.Param[(int)LOG_SKILL_EXEC.EXEC] == 1 )
						{
							m_PlayLogInfo = info;
							// Rebuilds the choice from the log slots; for example,
							// POSITION=(int)CHARACTER and INDEX=2 select the third card in the
							// defender's CHARACTER list, so the index must be valid for the
							// defender's current lists.
							List<CardInfo> cardList = m_DefensePlayer.GetCardList( (CardInfo.POSITION)m_PlayLogInfo.Param[(int)LOG_SKILL_EXEC.POSITION] );
							m_SelectCardInfo = cardList[m_PlayLogInfo.Param[(int)LOG_SKILL_EXEC.INDEX]];
							SetState( STATE.PAY_COST );
						}
						else
						{
							SetFinish( false );
						}
					}
					break;
				case STATE.USE_SELECT:
					if( IsInit() )
					{
						// The callbacks run from the UI between Update calls: red logs a decline
						// and finishes as CANCEL, and blue moves to SELECT_CARD.
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Blocker_confirm" ) );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true, null );
						Field.Instance.m_FieldUI.SetConfirmButtonActive( true );
						Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack( () => { PlayLog.Instance.AddLog( LogSkillNoUse() ); SetFinish( false ); } );
						Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack( () => { SetState( STATE.SELECT_CARD ); } );
					}
					break;
				case STATE.SELECT_CARD:
					if( IsInit() )
					{
						// ブロッカーをタップしてねのテキスト
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Blocker_select" ) );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true, null );
						Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
						// ブロッカースキルを発動出来るユニット以外配置以外ディム
						for( Int32 i = 0; i < m_DefensePlayer.CharacterCard.Count; ++i )
						{
							// Uses the same IsExecuteBlockerSkill test as CheckBlockerSkill, so at
							// least one card is left undimmed whenever this state is reached.
							Boolean skill_ready = true;
							if( m_SkillFlow.IsExecuteBlockerSkill( m_DefensePlayer.CharacterCard[i].Card, m_DefensePlayer ) == null )
							{
								skill_ready = false;
							}
							m_DefensePlayer.CharacterCard[i].SetState( CardInfo.STATE.DIM, (skill_ready == false) );
							m_DefensePlayer.CharacterCard[i].IsUpdateParam = true;
						}
						
						Boolean hero_skill_ready = true;
						if( m_SkillFlow.IsExecuteBlockerSkill( m_DefensePlayer.HeroCard.Card, m_DefensePlayer ) == null )
						{
							hero_skill_ready = false;
						}
						m_DefensePlayer.HeroCard.SetState( CardInfo.STATE.DIM, (hero_skill_ready == false) );
						m_DefensePlayer.HeroCard.IsUpdateParam = true;

					}
					// 選択処理
					TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo( 0 );
					// A pick needs a press and a release on the same card: Began records the
					// candidate and Ended accepts it only if it is the same CardInfo reference.
					if( touch_info.state == TouchScreen.TouchState.Began )
					{
						Card card = m_Phase.GetTouchCard( touch_info.pos );
						if( card != null )
						{
							m_SelectCardInfo = card.Info;
						}
						else
						{
							m_SelectCardInfo = null;
						}
					}
					else if( touch_info.state == TouchScreen.TouchState.Ended )
					{
						// While the card detail canvas is open, releases are ignored and the
						// candidate stays as it was.
						if( Field.Instance.m_CanvasCardDetail.IsClosed() == false ) break;

						Card card = m_Phase.GetTouchCard( touch_info.pos );
						if( card != null )
						{
							// 無効なカードにしないと思うが正当性チェックで
							if( (m_SelectCardInfo != null) && ((object)(card.Info) == (object)m_SelectCardInfo) )
							{
								// 選択処理
								if( card.Info.PlayerID != m_DefensePlayer.Info.ID ) break;
								// Only the defender's own undimmed CHARACTER or HERO cards are
								// accepted; any other tap leaves the state unchanged so the player
								// can tap again.
								if( (card.Info.Position != CardInfo.POSITION.CHARACTER) && (card.Info.Position != CardInfo.POSITION.HERO) ) break;
								if( card.Info.IsState(CardInfo.STATE.DIM) ) break;
								
								m_SelectCardInfo = card.GetCardInfo(false);
								
								// カードのディム処理
								for( Int32 i = 0; i < m_DefensePlayer.CharacterCard.Count; ++i )
								{
									// Clears the dimming on every card before leaving, so no card
									// stays dimmed after the skill runs.
									m_DefensePlayer.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
									m_DefensePlayer.CharacterCard[i].IsUpdateParam = true;
								}
								m_DefensePlayer.HeroCard.SetState( CardInfo.STATE.DIM, false );
								m_DefensePlayer.HeroCard.IsUpdateParam = true;

								SetState( STATE.PAY_COST );
							}
						}

					}
					break;
				case STATE.PAY_COST:
					// The state changes first; the log built next still reads m_SelectCardInfo.
					// Only the local player's choice is added, because the other side's choice was
					// already read from the log in LOG_WAIT.
					SetState( STATE.EXEC_SKILL );

					PlayLogInfo log = LogSkillUse();
					if (m_DefensePlayer.IsOperationPlayer())
					{
						PlayLog.Instance.AddLog(log);
					}
					break;
				case STATE.EXEC_SKILL:
					if( IsInit() )
					{
						// CheckSkill runs again right before BlockerStart, and then
						// SkillFlow.Update is polled each frame until it reports completion, after
						// which End is called and the result becomes SKILL_EXEC.
						m_SkillFlow.CheckSkill( m_StateInfo, m_AttackPlayer, m_DefensePlayer );
						m_SkillFlow.BlockerStart( m_SelectCardInfo.Card, m_DefensePlayer, null );
					}
					if( m_SkillFlow.Update( m_Phase ) )
					{
						m_SkillFlow.End();
						SetFinish( true );
					}
					break;
				case STATE.END:
					// Every path reaches this state, so the confirm window and button are closed
					// whether the skill ran or not.
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false, null );
					Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
					SetState( STATE.NONE );
					return m_FinishState;
				}
				
				return FINISH_STATE.NONE;
			}

			protected void SetFinish( Boolean isExec )
			{
				if( isExec )
				{
					m_FinishState = FINISH_STATE.SKILL_EXEC;
				}
				else
				{
					m_FinishState = FINISH_STATE.CANCEL;
				}
				SetState( STATE.END );
			}

			// スキル可能かのチェック
			public Boolean CheckBlockerSkill()
			{
				// Fails fast when the attacking card's IsInvalidBlocker check or
				// SkillFlow.CheckSkill rules blocking out, then returns true at the first
				// character card, or else the hero, that has an executable blocker skill.
				if( m_AttackPlayer.AttackCard.IsInvalidBlocker() ) return false;

				if( m_SkillFlow.CheckSkill( m_StateInfo, m_AttackPlayer, m_DefensePlayer ) == false ) return false;

				// 自分のカード達が対象に出来るか調べる
				for( Int32 i = 0; i < m_DefensePlayer.CharacterCard.Count; ++i )
				{
					if( m_SkillFlow.IsExecuteBlockerSkill( m_DefensePlayer.CharacterCard[i].Card, m_DefensePlayer ) != null )
					{
						return true;
					}
				}
				if( m_SkillFlow.IsExecuteBlockerSkill( m_DefensePlayer.HeroCard.Card, m_DefensePlayer ) != null )
				{
					return true;
				}
				
				return false;
			}

			// スキルの使用ログ
			protected PlayLogInfo LogSkillUse()
			{
				// Finds the selected card by reference in its own position list; for example, a
				// selected hero found at i=0 gives POSITION=(int)HERO, INDEX=0, EXEC=1.
				PlayLogInfo log = new PlayLogInfo( m_StateInfo );
				
				// カード位置ログ
				List<CardInfo> cardInfoList	= m_DefensePlayer.GetCardList( m_SelectCardInfo.Position );
				for( Int32 i = 0; i < cardInfoList.Count; ++i )
				{
					if( (object)(cardInfoList[i]) == (object)m_SelectCardInfo )
					{
						log.Param[(int)LOG_SKILL_EXEC.POSITION] = (Int32)(cardInfoList[i].Position);
						log.Param[(int)LOG_SKILL_EXEC.INDEX] = i;
						break;
					}
				}
				log.Param[(int)LOG_SKILL_EXEC.EXEC] = 1;
				
				return log;
			}

			protected PlayLogInfo LogSkillNoUse()
			{
				PlayLogInfo log = new PlayLogInfo( m_StateInfo );
				log.LogType = PlayLogInfo.TYPE.BLOCKER_EXEC;
				log.Param[(int)LOG_SKILL_EXEC.EXEC] = 0;

				// Dropping the selection here means that the red-button path ends with no card
				// chosen.
				m_SelectCardInfo = null;

				return log;
			}

		}
		#endregion ブロッカー処理


		#region カードリスト表示
		/// <summary>
		/// カードリスト表示
		/// </summary>
		public class CardListView
		{
			/// <summary>
			/// NONE means the list is closed and WAIT means it is open and taking touches.
			/// </summary>
			public enum LIST_VIEW
			{
				NONE,
				WAIT,
				DETAIL
			}

			private PhaseBase m_Phase = null;

			private LIST_VIEW m_ViewState = LIST_VIEW.NONE;
			private Player m_ViewPlayer = null;
			private Defines.PLAYER m_ViewPlayerType = Defines.PLAYER.NONE;

			private Vector2 m_TouchStart = new Vector2();
			private float m_TouchTime = 0.0f;

			public bool IsAnim()
			{
				return Field.Instance.m_ScrollCardList.IsAnim();
			}

			public bool IsView()
			{
				return Field.Instance.m_ScrollCardList.IsView();
			}

			/// <summary>
			/// Acts only when the list is closed, so a second call while it is open returns false.
			/// All hand cards are dimmed; for ENERGY, unselectable cards are marked NON_SELECT and
			/// dimmed while selectable ones are undimmed. The state becomes WAIT whether or not the
			/// scroll list accepts, and the black backdrop fades in only when it does.
			/// </summary>
			public bool In( PhaseBase phase, Player player, Defines.PLAYER player_type, CardInfo.POSITION position )
			{
				if( m_ViewState == LIST_VIEW.NONE )
				{
					m_Phase = phase;
					m_ViewPlayer = player;
					m_ViewPlayerType = player_type;
					for( Int32 i = 0; i < m_ViewPlayer.HandCard.Count; ++i )
					{
						m_ViewPlayer.HandCard[i].SetState( CardInfo.STATE.LIST_DIM, true );
						m_ViewPlayer.HandCard[i].IsUpdateParam = true;
					}
					if( position == CardInfo.POSITION.ENERGY )
					{
						for( Int32 i = 0; i < m_ViewPlayer.EnergyCard.Count; ++i )
						{
							if( m_ViewPlayer.EnergyCard[i].IsSelectableEnergy() == false )
							{
								m_ViewPlayer.EnergyCard[i].SetState( CardInfo.STATE.NON_SELECT, true );
								m_ViewPlayer.EnergyCard[i].SetState( CardInfo.STATE.LIST_DIM, true );
							}
							else
							{
								m_ViewPlayer.EnergyCard[i].SetState( CardInfo.STATE.LIST_DIM, false );
							}
							m_ViewPlayer.EnergyCard[i].IsUpdateParam = true;
						}
					}

					m_ViewState = LIST_VIEW.WAIT;
					if( Field.Instance.m_ScrollCardList.In( m_Phase.m_CardList, m_ViewPlayerType, position, false ) )
					{
						Field.Instance.BlackBackIn();
						return true;
					}
				}
				return false;
			}


			/// <summary>
			/// While the list is open, a press on an open card makes it the phase's choice. When
			/// the scroll list's Update returns false, the list is closed through Out. Once the
			/// list reports it is out, the backdrop is removed, the dimming is cleared and the view
			/// returns to NONE.
			/// </summary>
			public void Update()
			{
				switch( m_ViewState )
				{
				case LIST_VIEW.WAIT:
					{
						// タッチ判定
						TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo( 0 );
						switch( touch_info.state )
						{
						case TouchScreen.TouchState.Began:
							Card card = m_Phase.GetTouchCard( touch_info.pos );
							if( card != null )
							{
								CardInfo info = card.GetCardInfo( false );
								if( m_Phase.IsOpenCard( info ) )
								{
									m_Phase.SetChoice( card, false );
								}
							}
							// Records when and where the press began.
							m_TouchTime = Time.time;
							m_TouchStart = touch_info.pos;
							break;
						case TouchScreen.TouchState.Ended:
							break;
						}

						if( Field.Instance.m_ScrollCardList.Update() == false )
						{
							Out( null );
						}

						if( Field.Instance.m_ScrollCardList.IsOut() )
						{
							Field.Instance.BlackBackOut();
							CommonListOut();
							m_ViewState = LIST_VIEW.NONE;

						}
						break;
					}
				}
			}
			
			/// <summary>
			/// Does nothing unless the list is open; comp_func is handed to the scroll list's Out.
			/// </summary>
			public void Out( System.Action comp_func = null )
			{
				if( m_ViewState == LIST_VIEW.WAIT )
				{
					Field.Instance.BlackBackOut();
					Field.Instance.m_ScrollCardList.Out( comp_func );
					CommonListOut();
					m_ViewState = LIST_VIEW.NONE;
				}
			}

			/// <summary>
			/// Clears the list flags on every energy and hand card of the viewed player, whichever
			/// position was opened.
			/// </summary>
			private void CommonListOut()
			{
				for( Int32 i = 0; i < m_ViewPlayer.EnergyCard.Count; ++i )
				{
					m_ViewPlayer.EnergyCard[i].SetState( CardInfo.STATE.LIST_DIM, false );
					m_ViewPlayer.EnergyCard[i].SetState( CardInfo.STATE.NON_SELECT, false );
				}

				for( Int32 i = 0; i < m_ViewPlayer.HandCard.Count; ++i )
				{
					m_ViewPlayer.HandCard[i].SetState( CardInfo.STATE.LIST_DIM, false );
					m_ViewPlayer.HandCard[i].IsUpdateParam = true;
				}
			}
		}
		#endregion カードリスト表示


		#region 共通処理

		/// <summary>
		/// Writes the log through ref. For a non-extra drop, selectCard is added to the battle zone
		/// before the hand is scanned, and the scan removes the first hand entry whose Position
		/// already equals the target, so the caller must have set that position. For example, with
		/// a hand of [A(HAND), B(CHARACTER), C(HAND)], B is removed and Param[1]=1. The hand is
		/// then laid out again, and a non-extra drop also marks every drop card as MOVE.
		/// </summary>
		protected static void CommonEnergyDrop( ref PlayLogInfo log, PlayLogInfo.TYPE logType, Player player, CardInfo selectCard, EnergyPayFlow energyPayFlow, bool is_extra = false )
		{
			log.LogType = logType;
			energyPayFlow.SetPlayLogSelectEnergy( log );

			selectCard.SetState( CardInfo.STATE.SELECT, false );
			if( !is_extra )
			{
				player.CharacterCard.Add( selectCard );
			}
			
			// ドロップ位置カードデータをリストから外す
			CardInfo.POSITION trg_pos = is_extra ? CardInfo.POSITION.EXTRA : CardInfo.POSITION.CHARACTER;
			for( Int32 i = 0; i < player.HandCard.Count; ++i )
			{
				if( player.HandCard[i].Position == trg_pos )
				{
					log.Param[0] = 2; // ハンド
					log.Param[1] = i;
					player.HandCard.Remove( player.HandCard[i] );
					break;
				}
			}
			
			player.RefreshPosition( CardInfo.POSITION.HAND );
			
			if( !is_extra )
			{
				for( Int32 i = 0; i < player.DropCard.Count; ++i )
				{
					player.DropCard[i].SetState( CardInfo.STATE.MOVE, true );
				}
				
			}
		}


		/// <summary>
		/// Looks in the hand first and then in the battle zone, removing the first BULLET card from
		/// each. If both hold one, both are removed and the log keeps the battle-zone values,
		/// because the second loop overwrites Param[0] and Param[1]. If neither holds one, those
		/// slots keep the values PlayLogInfo was built with.
		/// </summary>
		protected static PlayLogInfo BulletEnergyDrop( PlayLogInfo.TYPE logType, StateInfo stateInfo, Player player, EnergyPayFlow energyPayFlow )
		{
			PlayLogInfo log = new PlayLogInfo( stateInfo );
			log.LogType = logType;
			energyPayFlow.SetPlayLogSelectEnergy( log );
			
			// ハンドから探す
			for( Int32 i = 0; i < player.HandCard.Count; ++i )
			{
				if( player.HandCard[i].Position == CardInfo.POSITION.BULLET )
				{
					player.HandCard.Remove( player.HandCard[i] );
					log.Param[0] = 2; // ハンド
					log.Param[1] = i;
					break;
				}
			}
			
			// バトルゾーンから探す
			for( Int32 i = 0; i < player.CharacterCard.Count; ++i )
			{
				if( player.CharacterCard[i].Position == CardInfo.POSITION.BULLET )
				{
					player.CharacterCard.Remove( player.CharacterCard[i] );
					log.Param[0] = 3; // バトル
					log.Param[1] = i;
					break;
				}
			}
			return log;
		}
		
		
		protected void SkillExecute( SkillFlow skill_flow, Player player )
		{
			// スキル発動を開始
			PlayLogInfo log = new PlayLogInfo( m_StateInfo );
			log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
			// A hero needs no index, so Param[1] is set only for a character, where the card is
			// matched by UID against the battle zone.
			if( m_ChoiceCard.Info.Position == CardInfo.POSITION.HERO )
			{
				log.Param[0] = (Int32)CardInfo.POSITION.HERO;
			}
			else
			{
				log.Param[0] = (Int32)CardInfo.POSITION.CHARACTER;
				// バトルゾーンに何番目にあるか
				for( Int32 i = 0; i < player.CharacterCard.Count; ++i )
				{
					if( player.CharacterCard[i].UID == m_ChoiceCard.Info.UID )
					{
						log.Param[1] = i;
						break;
					}
				}
			}
			skill_flow.Start( m_ChoiceCard, -1, player, log );
		}

		/// <summary>
		/// Each of these wrappers builds a log tagged with its action type and passes it to the
		/// matching SkillFlow start routine, which does the actual work.
		/// </summary>
		protected void EvolutionExecute( SkillFlow skill_flow, Player player )
		{
			PlayLogInfo log = new PlayLogInfo( m_StateInfo );
			log.LogType = PlayLogInfo.TYPE.EVOLUTION;
			
			// 進化を開始
			skill_flow.EvolutionStart( m_ChoiceCard, player, log );
		}

		protected void CooperationExecute( SkillFlow skill_flow, Player player )
		{
			PlayLogInfo log = new PlayLogInfo( m_StateInfo );
			log.LogType = PlayLogInfo.TYPE.COOPERATION;
			skill_flow.CooperationStart( m_ChoiceCard, player, log );
		}

		protected void UpgradeExecute( SkillFlow skill_flow, Card skill_card, Card target_card, Player player )
		{
			PlayLogInfo log = new PlayLogInfo( m_StateInfo );
			log.LogType = PlayLogInfo.TYPE.UPGRADE;
			skill_flow.UpgradeStart( skill_card, target_card, player, log );
		}

		protected void UnionExecute( SkillFlow skill_flow, Card skill_card, Player player )
		{
			PlayLogInfo log = new PlayLogInfo( m_StateInfo );
			log.LogType = PlayLogInfo.TYPE.UNION;
			skill_flow.UnionStart( skill_card, player, log );
		}

		/// <summary>
		/// スキル使用できるかタップ判定
		/// </summary>
		protected Boolean IsSkillTap( TouchScreen.TouchInfo touch_info, CardInfo info )
		{
		    // Returns true only while a touch is active with a dragged card and the card has a
		    // ready ACTIVATED_BATTLE skill. The touch must also have moved at most 5 world units
		    // from m_StartTouchPos. The screen point is projected at the camera-to-card Z distance
		    // so it lands on the card's plane; for example, a camera at z=-10 and a card at z=0
		    // give a depth of 10.
		    if( !m_IsTouch || m_DragCard == null ) return false;
		    foreach( SkillBase skill in info.SkillList )
			{
                if( skill.GetSkillType() == SKILL_TYPE.ACTIVATED_BATTLE &&
				    skill.IsReady )
				{
                    Vector3 touch = m_MainCamera.ScreenToWorldPoint( new Vector3(touch_info.pos.x, touch_info.pos.y, Math.Abs(m_MainCamera.transform.position.z - m_DragCard.transform.position.z)) );
                    if( (touch - m_StartTouchPos).magnitude <= 5f )
					{
					    return true;
					}
				}
			}
		    return false;
		}


		/// <summary>
		/// Caches the text so GetNowTelopText returns whatever was last shown.
		/// </summary>
		protected void SetTelopText( String text )
		{
			m_NowTelopText = text;
			m_FieldUI.SetTelopText( m_NowTelopText );
		}


		public String GetNowTelopText()
		{
			return m_NowTelopText;
		}

		#endregion 共通処理

		#region 進化・合体

		public partial class CooperationFlow : EvertFlow
		{
			/// <summary>
			/// Drives EvertAnim; the fade tween started in Update sets it to CUT_IN_FADE when that
			/// tween completes.
			/// </summary>
			private COOPERATION			m_State = COOPERATION.NONE;
			private COOPERATION			m_NextState;
			private Boolean				m_IsAnim;
		    /// <summary>
		    /// Holds the two sound-effect play IDs started with the cut-in, which are faded out in
		    /// the OUT step.
		    /// </summary>
		    private int[] m_SoundPlayID = new int[ 2 ];


		    private GameObject m_CutInL;
			private GameObject m_CutInR;
			private GameObject m_CutInC;
			private SpriteRenderer m_CutInCRenderer = null;
			
			/// <summary>
			/// Initializes the base flow with the COOPERATION card state. When not skipping, it
			/// builds the left and right cut-ins, and the center one only for the two listed
			/// SysIDs. All of them stay inactive until Update shows them; when is_skip is true none
			/// are created.
			/// </summary>
			public override void Init( Player current_player, Player target_player, Defines.PLAYER player_type, CardInfo info, Boolean is_skip )
			{
				Init( current_player, target_player, player_type, info, CardInfo.STATE.COOPERATION, is_skip );

				if( is_skip == false )		// スキップ中でない
				{
					Field.Instance.m_CooperationFade.SetAlpha( 1.0f );
					m_Card.SetBackCardShow( false );
					// Update starts the cut-in once m_CardRotY reaches this limit.
					m_EvertLimit = 90.0f;
					m_IsAnim = false;

					{
						m_CutInL = new GameObject();
						SpriteRenderer spriteRenderer = m_CutInL.AddComponent<SpriteRenderer>();
						
						m_CutInL.transform.parent = Field.Instance.m_Root.transform;
						// The left sprite starts half a screen width to the right and the right
						// sprite half a width to the left; the Z values of -351, -350 and -349
						// keep the three sprites in a fixed depth order.
						m_CutInL.transform.localPosition = new Vector3( Screen.width / 2, 20f, -351.0f );
						m_CutInL.transform.localScale = new Vector3( 1.3f, 1.3f, 1f);
						m_CutInL.layer = LayerMask.NameToLayer("BattleTop");
						
						m_CutInL.name = "CutInL";
						spriteRenderer.sortingLayerName = "SelectCard";
						spriteRenderer.sprite = Field.Instance.m_CooperationCutInSprite[(Int32)m_CardInfo.PlayerType, 0];
						m_CutInL.SetActive(false);
					}

					{
						m_CutInR = new GameObject();
						SpriteRenderer spriteRenderer = m_CutInR.AddComponent<SpriteRenderer>();
						
						m_CutInR.transform.parent = Field.Instance.m_Root.transform;
						m_CutInR.transform.localPosition = new Vector3( -Screen.width / 2, 20f, -350.0f );
						m_CutInR.transform.localScale = new Vector3( 1.3f, 1.3f, 1f);
						m_CutInR.layer = LayerMask.NameToLayer("BattleTop");
						
						m_CutInR.name = "CutInR";
						spriteRenderer.sortingLayerName = "SelectCard";
						spriteRenderer.sprite = Field.Instance.m_CooperationCutInSprite[(Int32)m_CardInfo.PlayerType, 1];
						m_CutInR.SetActive(false);
					}

					if( info.SysID == "692" || info.SysID == "693" )
					{
						m_CutInC = new GameObject();
						m_CutInCRenderer = m_CutInC.AddComponent<SpriteRenderer>();
						
						m_CutInC.transform.parent = Field.Instance.m_Root.transform;
						m_CutInC.transform.localPosition = new Vector3( 0f, 20f, -349.0f );
						m_CutInC.transform.localScale = new Vector3( 0.5f, 0.5f, 0.5f );
						m_CutInC.layer = LayerMask.NameToLayer("BattleTop");
						
						m_CutInC.name = "CutInC";
						m_CutInCRenderer.sortingLayerName = "SelectCard";
						m_CutInCRenderer.sprite = Field.Instance.m_CooperationCutInSprite[(Int32)m_CardInfo.PlayerType, 2];
						Color basecolor = m_CutInCRenderer.color;
						// The center sprite starts fully transparent and is faded in by Update.
						m_CutInCRenderer.color = new Color( basecolor.r, basecolor.g, basecolor.b, 0.0f );
						m_CutInC.SetActive(false);


					}

				}
			}

			/// <summary>
			/// EvertUpdate runs first each frame and its result is returned unchanged. The m_IsAnim
			/// latch makes the cut-in start only once, on the first frame in SWIPE_AUTO_WAIT where
			/// the rotation has reached m_EvertLimit.
			/// </summary>
			public override Boolean Update()
			{
				Boolean isAnim = EvertUpdate();

				switch( m_DefState )
				{
				case EVERT.SWIPE_AUTO_WAIT:
					if( m_IsAnim == false &&
						m_CardRotY >= m_EvertLimit )
					{
						Field.Instance.m_SwipeAnim.SetRenderEnable( false );

						Texture tex1 = Field.Instance.m_CooperationCutInSprite[(Int32)m_CardInfo.PlayerType, 0].texture;
						Texture tex2 = Field.Instance.m_CooperationCutInSprite[(Int32)m_CardInfo.PlayerType, 1].texture;

						m_SoundPlayID[ 0 ] = DSM.Play( "SE", "106_Kyoto2" );
						m_SoundPlayID[ 1 ] = DSM.PlayDelayed("SE", "107_Kyoto3", 0.1f );

						
						m_CutInL.SetActive(true);
						m_CutInR.SetActive(true);
						if( m_CutInC != null )
						{
							m_CutInC.SetActive(true);
						}
						// Each side sprite moves to x=±60 in 0.15 s and then eases to x=30 over
						// 0.8 s.
						LeanTween.moveX( m_CutInL, 60f, 0.15f ).setOnComplete( () =>
						{
							LeanTween.moveX( m_CutInL, 30f, 0.8f );
						});
						LeanTween.moveX( m_CutInR, -60f, 0.15f ).setOnComplete( () =>
						{
							LeanTween.moveX( m_CutInR, 30f, 0.8f );

						});
						if( m_CutInC != null )
						{
							Color tmp_color = m_CutInCRenderer.color;
							// Fades the center sprite's alpha from 0 to 1 over 0.25 s while it
							// scales up to 1.6 over 0.15 s.
							LeanTween.value( m_CutInC, 0.0f, 1.0f, 0.25f ).setEase(LeanTweenType.linear).setOnUpdate((float value) => { m_CutInCRenderer.color = new Color( tmp_color.r, tmp_color.g, tmp_color.b, value ); } );
							LeanTween.scale( m_CutInC, new Vector3( 1.6f, 1.6f, 1.6f ), 0.15f );
						}
						
						TransitionFade CooperationFade = Field.Instance.m_CooperationFade;
						CooperationFade.SetAlpha( 1.0f );
						Single fade_delay = 0.05f;
						CooperationFade.SetVisible( true );
						CooperationFade.SetMaskTex( (SingletonMonoBehaviour<BattleResource>.Instance.GetSprite( SPRITE_NAME.CooperationFadeOut )).texture );
						// After a 0.05 s delay the mask fade runs from 1 to -1 over 0.4 s, and
						// only its completion hands control to EvertAnim through CUT_IN_FADE.
						LeanTween.value( CooperationFade.gameObject, 1.0f, -1.0f, 0.4f ).setDelay( fade_delay ).setOnUpdate(
							( Single val ) =>
							{
								CooperationFade.SetAlpha( val );
							} ).setOnComplete(
							() =>
							{
								m_State = COOPERATION.CUT_IN_FADE;
							} );
						
						m_IsAnim = true;
					}
					break;
				}

				return isAnim;
			}
			
			protected override void EvertAnim()
			{
				// CUT_IN_FADE hides the cut-ins, shows the card back and plays the fade-in mask
				// from -1 to 1 over 1.5 s before waiting in CUT_IN_WAIT.
				switch( m_State )
				{
				case COOPERATION.CUT_IN_FADE:
				{
					m_Card.SetBackCardShow( true );
					m_CutInL.SetActive(false);
					m_CutInR.SetActive(false);
					if( m_CutInC != null )
					{
						m_CutInC.SetActive(false);
					}
					
					TransitionFade CooperationFade = Field.Instance.m_CooperationFade;
					CooperationFade.SetMaskTex(
						(SingletonMonoBehaviour<BattleResource>.Instance.GetSprite( SPRITE_NAME.CooperationFadeIn )).texture );
					LeanTween.value( CooperationFade.gameObject, -1.0f, 1.0f, 1.5f ).setOnUpdate( (float val) => {CooperationFade.SetAlpha( val );} )
						.setEase( LeanTweenType.easeOutCubic );
					m_State = COOPERATION.CUT_IN_WAIT;
					break;
				}
				case COOPERATION.ANIM_START:
					Field.Instance.m_CooperationEffectFront.SetRenderEnable( true );
					Field.Instance.m_CooperationEffectBack.SetRenderEnable( true );
					Field.Instance.m_CooperationEffectFront.ResetPlay( false );
					Field.Instance.m_CooperationEffectBack.ResetPlay( false );

					// The m_IsEvolutionBgm flag keeps the battle music from being faded and
					// swapped again once the switch has already happened.
					if( Setting.Instance.m_IsEvolutionBgm == false )
					{
						DSM.FadeOutSlot( 5.0f, Setting.Instance.m_BattleBgmPlayID );
					}

					m_State = COOPERATION.OUT;
					break;		
				case COOPERATION.OUT:
					// Stays in OUT each frame until both effect layers have finished playing.
					if( Field.Instance.m_CooperationEffectBack.IsAnimPlaying() ) break;
					if( Field.Instance.m_CooperationEffectFront.IsAnimPlaying() ) break;

                    for( Int32 i = 0; i < m_SoundPlayID.Length; ++i )
                    {
                        DSM.FadeOutSlot( 1.0f, m_SoundPlayID[ i ] );
                    }

                    if( Setting.Instance.m_IsEvolutionBgm == false )
                    {
                        DSM.Stop( Setting.Instance.m_BattleBgmPlayID );
                        Setting.Instance.m_BattleBgmPlayID = DSM.Play( "BGM", "48_kakuseiBGM" );
                        DSM.FadeInSlot( 1.0f, Setting.Instance.m_BattleBgmPlayID );

                        Setting.Instance.m_IsEvolutionBgm = true;
                    }

					Field.Instance.SetCooperationAfterAnim( true );

					Field.Instance.m_CooperationEffectFront.SetRenderEnable( false );
					Field.Instance.m_CooperationEffectBack.SetRenderEnable( false );

					CardInfo tmpCardInfo = m_Card.GetCardInfo( false );
					// Returns the card to m_BackUpPos with the rotation and scale of its current
					// position over 0.6 s, while the field overlay fades from FADE_ALPHA to 0 over
					// 0.4 s and is then disabled.
					m_Card.SetMoveTween( m_BackUpPos, 0.6f, 0.0f, true, CardRetComplete );

					m_Card.SetRotateTween( m_Card.GetPositionRotate( tmpCardInfo ), 0.6f );

					m_Card.SetScaleTween( m_Card.GetPositionScale( tmpCardInfo ), 0.6f );
					LeanTween.value( m_Card.gameObject, Defines.FADE_ALPHA, 0.0f, 0.4f ).setOnUpdate(
						Field.Instance.m_FieldUI.SetFadeAlpha ).setOnComplete( () =>
					{
						Field.Instance.m_FieldUI.SetFadeActive( false );
					} );

					Field.Instance.m_CooperationFade.SetAlpha( 1.0f );
					// Hands control back to the base flow, which waits and then completes.
					m_DefState = EVERT.WAIT;
					m_DefNextState = EVERT.COMPLETE;
					break;
				}
			}
		}

		#endregion 進化・合体
	}
}
