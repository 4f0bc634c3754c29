/*
 * Counterattack skill that calls AttackInvalid on the opposing player and then lets its owner pick
 * up to one rested energy card, clearing that card's REST state. Start moves NONE to EXEC, and
 * Update then steps through EXEC, ENERGY_SELECT, ENERGY_SELECT_WAIT, ENERGY_SELECT_OUT,
 * ENERGY_MOVE and END. It returns true once and drops back to NONE. The chosen energy card's
 * PosIndex, or -1 for no pick, goes into slot 3 of the play log.
 */
using UnityEngine;

namespace Battle.Skill_NA_0063
{
	public class CounterAttack : DefaultCounterAttackInvalid
	{
		#region [FIELD]

		protected enum SKILL_PARAM_0063
		{
			SELECT_INDEX	= 3,
		}

		private const int SELECT_NUM		= 1;

		enum STATE
		{
			NONE = 0,
			EXEC,
			ENERGY_SELECT,
			ENERGY_SELECT_WAIT,
			ENERGY_SELECT_OUT,
			ENERGY_MOVE,
			END,
		}
		private STATE m_State;
		private Player m_TargetPlayer;

		private	int		m_SelectNum					= 0;
		private Card 	m_SelectCard				= null;

		#endregion

		#region [CALLBACK_FUNCTION]

		public static SkillBase Create()
		{
			return new CounterAttack();
		}
		
		// スキルエフェクトを再生するか
		public override bool IsPlayEffect()
		{
			return true;
		}

		// 実行できるか
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_TargetPlayer != null )
			{
				if( IsEndTurn( state_info ) )
				{
					m_TargetPlayer.IsCharacterAttackInvalid = false;
					m_TargetPlayer = null;
				}
			}

			if( m_State == STATE.NONE )
			{
				if( !IsEnableSkill( current_player, target_player ) ) return false;
				return true;
			}

			return false;
		}

		// スキルの発動を開始
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE )
			{
				PlayLogInfo = log;

				Info.IsUpdateParam = true;

				m_State = STATE.EXEC;
				return true;
			}
			return false;
		}

		// スキルの発動を更新
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool ret = false;

			switch( m_State )
			{
				case STATE.EXEC:
					// Applies the base class's attack invalidation to the opponent before the
					// energy choice begins.
					AttackInvalid( target_player );
					m_State = STATE.ENERGY_SELECT;
					break;

				case STATE.ENERGY_SELECT:
					PlayLogInfo = new PlayLogInfo( StateInfo );
					PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
					int rest = 0;
					// Clears dimming on every energy card and counts the rested ones; with none
					// rested, no selection is shown and -1 is logged.
					for( int i=0 ; i<current_player.EnergyCard.Count ; i++ )
					{
						current_player.EnergyCard[i].SetState( CardInfo.STATE.DIM, false );
						current_player.EnergyCard[i].SetState( CardInfo.STATE.LIST_DIM, false );
						
						if( current_player.EnergyCard[i].IsState( CardInfo.STATE.REST ) ) rest++;

						current_player.EnergyCard[i].IsUpdateParam = true;
					}

					if( rest > 0 )
					{
						// 選択ダイアログを表示
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

						// The selection list is limited to one card from the rested energy cards,
						// and the hand scroll list is ended while it is shown.
						Field.Instance.m_SelectCardListFlow.TypeClear();
						Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_ENERGY_REST );
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );

						Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY, null );
						Field.Instance.m_HandScrollList.End();

						m_State = STATE.ENERGY_SELECT_WAIT;
					}
					else
					{
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0063.SELECT_INDEX] = -1;
							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						m_State = STATE.END;
					}
					break;

				case STATE.ENERGY_SELECT_WAIT:

					// The chess clock runs while the player chooses and is stopped once the
					// selection finishes.
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					if( Field.Instance.m_SelectCardListFlow.Update() )
					{
						ChessClock.Instance.StopTime();
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
						// ENERGY_SELECT_OUT has no case, so Update idles there until this Out
						// callback sets ENERGY_MOVE.
						Field.Instance.m_SelectCardListFlow.Out( () => 
						{ 
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								// Starts at -1 so an empty selection logs no index; if a card was
								// picked, its PosIndex replaces the -1.
								PlayLogInfo.Param[(int)SKILL_PARAM_0063.SELECT_INDEX] = -1;
								
								m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
								if( m_SelectNum > 0 )
								{
									m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard( 0 );
									
									PlayLogInfo.Param[(int)SKILL_PARAM_0063.SELECT_INDEX] = m_SelectCard.Info.PosIndex;
								}
							}
							
							m_State = STATE.ENERGY_MOVE;
						});
						m_State = STATE.ENERGY_SELECT_OUT;
					}

					break;

				case STATE.ENERGY_MOVE:
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					// For a picked card, REST is cleared, MOVE is set and SkillReset is called on
					// it.
					if( m_SelectNum > 0 )
					{
						m_SelectCard.Info.SetState( CardInfo.STATE.REST, false );
						m_SelectCard.Info.SetState( CardInfo.STATE.MOVE, true );
						m_SelectCard.Info.SkillReset();
					}
					
					// Refreshes the energy count shown for this player after the change.
					Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard, Info.PlayerType );
	
					m_State = STATE.END;
					break;

				case STATE.END:
					// END drops back to NONE within the same call, so the skill can pass IsExecute
					// again.
					m_State = STATE.NONE;
					ret = true;
					break;
			}

			return ret;
		}

		#endregion
	}
}
