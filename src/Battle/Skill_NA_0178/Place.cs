/*
 * Runs a place skill that asks the acting player whether to discard one hand card. If one is
 * discarded, the player then picks one rested energy card through EnergyToActive. Start fades in
 * and opens CONFIRM on the acting side, whose buttons lead either down the discard path (FADE_IN,
 * HAND_TO_DROP, ENERGY_SELECT, ENERGY_SELECT_WAIT) or to FADE_OUT. The other side waits in
 * CONNECT_WAITING and replays the logged indices. Update returns true only from END, and the
 * choices travel in PlayLogInfo.Param at SELECT_DROP_INDEX and SELECT_ENERGY_INDEX, with -1
 * meaning none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_NA_0178 {
	public class Place : DefaultPlace {
		public enum SKILL_PARAM_SUB
		{
			SELECT_DROP_INDEX	= 3,
			SELECT_ENERGY_INDEX	= 4,
		}
		enum STATE
		{
			NONE,
			PLACE,
			CONFIRM,
			CONFIRM_WAIT,
			FADE_IN,
			HAND_TO_DROP,
			FADE_OUT,
			ENERGY_SELECT,
			ENERGY_SELECT_WAIT,
			ENERGY_SELECT_OUT,
			CONNECT_WAITING,
			END,
		}

		const int HAND_DROP_NUM		= 1;
		const int ENERGY_SELECT_NUM	= 1;

		STATE m_State;
		/// <summary>
		/// Set on every Start, even when Start does not begin the skill.
		/// </summary>
		protected Player m_CurrentPlayer			= null;
		int m_SelectNum;
		Card m_SelectCard;


		private MultiHandToDrop m_MultiHandToDrop		= new MultiHandToDrop();
		private EnergyToActive m_EnergyToActive			= new EnergyToActive();

		public Place() {
		}

		public static SkillBase Create() {
			return new Place();
		}

		protected override bool IsSkillExecute() {
			if( IsPlaceSkill( StateInfo ) == false ) {
				return false;
			}
			
			return true;
		}

		protected override bool IsPlayEffectState() {
			return ( m_State == STATE.CONFIRM ) || ( m_State == STATE.CONNECT_WAITING );
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ) {
			if( m_State == STATE.NONE ) {
				if( IsPlaceSkill( state_info ) == false ) {
					return false;
				}

				if( current_player.HandCard.Count < HAND_DROP_NUM ) {
					return false;
				}

				m_State	= STATE.PLACE;

				return true;
			}

			return false;
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) {
			m_CurrentPlayer			= current_player;

			if( m_State == STATE.PLACE ) {
				PlayLogInfo	= log;

				if( IsOperationPlayer( StateInfo, current_player ) == true ) {
					Field.Instance.m_FieldUI.FadeIn( 0.4f );

					m_State		= STATE.CONFIRM;
				}
				else {
					m_State		= STATE.CONNECT_WAITING;
				}

				return true;
			}

			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player ) {
			bool ret = false;

			switch( m_State ) {
				case STATE.CONFIRM:
				{
					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Hand_Drop" ) );
						
					Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
						
					Field.Instance.m_FieldUI.SetConfirmButtonActive( true );
						
					// The buttons only queue the next state: red ends through FADE_OUT and blue
					// proceeds through FADE_IN. Both stop the clock and call FadeOut with 0.2, and
					// Update idles in CONFIRM_WAIT until one is pressed.
					Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack( () => {
						ChessClock.Instance.StopTime();
						Field.Instance.m_FieldUI.FadeOut( null, 0.2f );
						
						m_State		= STATE.FADE_OUT;
					});
						
					Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack( () => {
						ChessClock.Instance.StopTime();
						Field.Instance.m_FieldUI.FadeOut( null, 0.2f );
						
						m_State		= STATE.FADE_IN;
					});
						
					m_State		= STATE.CONFIRM_WAIT;
					break;
				}
				
				case STATE.FADE_IN:
				{
					// A null log or the local player's own log means a live pick; otherwise the
					// discard flow replays.
					bool IsPlayLog		= ( PlayLogInfo == null ) ? true : PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						
					Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
						
					m_MultiHandToDrop.Clear();
					m_MultiHandToDrop.StartFlow( IsPlayLog, HAND_DROP_NUM );
						
					m_State		= STATE.HAND_TO_DROP;
					break;
				}
				
				case STATE.HAND_TO_DROP:
				{
					if( m_MultiHandToDrop.UpdateFlow( Info, current_player ) == true ) {
						OpponentSelectEnd( current_player, target_player );
						
						int select_num		= m_MultiHandToDrop.SelectNum;
							
						// The energy step runs only if exactly one card was discarded; any other
						// count ends the skill through FADE_OUT.
						if( select_num == HAND_DROP_NUM ) {
							m_State		= STATE.ENERGY_SELECT;
						}
						else {
							m_State		= STATE.FADE_OUT;
						}
					}
					break;
				}

				case STATE.ENERGY_SELECT:
				{
					bool IsOperation	= IsOperationPlayer( StateInfo, current_player );

					m_EnergyToActive.Clear();

					// On the replaying side the energy pick is preset from the log.
					if( IsOperation == false ) {
						m_EnergyToActive.m_SelectNum	= ENERGY_SELECT_NUM;
						m_EnergyToActive.AddSelectIndex( PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX ] );
					}

					int target_num			= 0;
					// Counts rested energy cards as candidates and clears dimming on every energy
					// card. With none rested, the local player's log records -1 and is sent before
					// the skill ends.
					for( int i = 0; i < current_player.EnergyCard.Count; ++i ) {
						if( current_player.EnergyCard[ i ].IsState( CardInfo.STATE.REST ) == true ) {
							target_num++;
						}

						current_player.EnergyCard[ i ].SetState( CardInfo.STATE.DIM, false );
						current_player.EnergyCard[ i ].SetState( CardInfo.STATE.LIST_DIM, false );
						current_player.EnergyCard[ i ].IsUpdateParam	= true;
					}

					//選択対象なし
					if( target_num <= 0 ) {
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true ) {
							PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX ]	= -1;
							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						m_State	= STATE.FADE_OUT;

						break;
					}

					m_EnergyToActive.StartFlow( IsOperation, ENERGY_SELECT_NUM );

					m_State	= STATE.ENERGY_SELECT_WAIT;
					break;
				}

				case STATE.ENERGY_SELECT_WAIT:
				// Only the local player's log gets the first selected energy index; with no log
				// nothing is recorded.
				if( m_EnergyToActive.UpdateFlow( phase, Card.Info, current_player ) == true ) {
					if( PlayLogInfo != null ) {
						bool IsPlayLog				= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

						if( IsPlayLog == true ) {
							PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX ]	= m_EnergyToActive.m_SelectIndex[ 0 ];
						}
					}

					m_State						= STATE.END;
				}
				break;

				case STATE.FADE_OUT:
				// Waits for any running fade to finish before hiding the confirm window and
				// ending.
				if( Field.Instance.m_FieldUI.IsFadeActive() == false ) {
					Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					m_State		= STATE.END;
				}
				break;

				case STATE.CONNECT_WAITING: {
					if( Setting.Instance.m_IsPvp == false ) {
						PlayLogInfo psnl_log	= Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill( current_player, this );

						if( psnl_log != null ) {
							PlayLog.Instance.AddLog( psnl_log );
						}
					}

					if( ChessClock.Instance.IsStop() == true ) {
						ChessClock.Instance.CountStart( current_player.HeroCard.PlayerType );
					}

					PlayLogInfo log	= PlayLog.Instance.GetLog();
					if( log != null ) {
						ChessClock.Instance.StopTime();

						if( log.LogType == PlayLogInfo.TYPE.SKILL ) {
							PlayLogInfo				= log;

							m_MultiHandToDrop.Clear();
							// Replay queues the saved drop index into the discard flow as a
							// non-live pick. A saved -1 means no card was discarded, so the skill
							// ends through FADE_OUT.
							m_MultiHandToDrop.m_SelectHandIndex.Add( PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_DROP_INDEX ] );
							m_MultiHandToDrop.StartFlow( false, 1 );

							if( PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_DROP_INDEX ] != -1 ) {
								m_State		= STATE.HAND_TO_DROP;
							}
							else {
								m_State		= STATE.FADE_OUT;
							}
						}
						else {
							phase.CommonPlayLogSetting( log );
						}
					}
					break;
				}

				case STATE.END:
					ret		= true;
					break;
			}

			return ret;
		}

		public override void Stop() {
			// Stop jumps to END so the next Update reports completion, while Reset returns to NONE
			// so the skill can arm again.
			m_State						= STATE.END;
		}

		public override void Reset() {
			m_State						= STATE.NONE;
		}

		public override void AlreadyDone() {
			m_State		= STATE.END;
		}
		
		public override void AIPlayLog( PlayLogInfo ai_log, Player current_player, Player target_player ) {
			base.AIPlayLog( ai_log, current_player, target_player );

			// Both indices start at -1, so every early return declines the skill. The AI declines
			// with two or fewer hand cards or with a full character area.
			ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_DROP_INDEX ]		= -1;
			ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX ]	= -1;
			
			//手札が２枚以下
			if( current_player.HandCard.Count <= 2 ) {
				return;
			}
			
			//キャラが４
			if( current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX ) {
				return;
			}
			
			// Picks the first energy card for which IsSelectableEnergy is false; when there is
			// none, no hand card is discarded either.
			foreach( CardInfo energy_info in current_player.EnergyCard ) {
				if( energy_info.IsSelectableEnergy() == false ) {
					ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX ]		= energy_info.PosIndex;
					break;
				}
			}

			//置いておきたいエネルギーがない場合は捨て札を選択しない
			if( ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX ] != -1 ) {
				List<CardInfo> cards				= new List<CardInfo>( current_player.HandCard );
				
				//進化条件満たしていたらベジータを使う
				if( current_player.HeroCard.IsState( CardInfo.STATE.EVOLUTION ) ) {
					foreach( CardInfo card in cards ) {
						//ベジータで発動する
						if( card.SysID == "174" ) {
							ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_DROP_INDEX ]		= card.PosIndex;
							return;
						}
					}
				}
				
				//余りカードを確認
				foreach( CardInfo card in cards ) {
					if( card.IsExtraCard() == true ) {
						ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_DROP_INDEX ]		= card.PosIndex;
						break;
					}
				}
				
				//余りカードがない場合
				if( ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_DROP_INDEX ] == -1 ) {
					cards.Sort( ( CardInfo x, CardInfo y ) => {
						return -( x.ComboPower.CompareTo( y.ComboPower ) );
						
					});
					
					foreach( CardInfo card in cards ) {
						//ベジータは合わない
						if( card.SysID == "172" || card.SysID == "173" ) {
							continue;
						}
						
						ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_DROP_INDEX ]		= card.PosIndex;
						break;
					}
				}
			}
			else {
				ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_DROP_INDEX ]		= -1;
			}
		}
	}
}
