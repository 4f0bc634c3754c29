/*
 * Runs a battle-time activated skill for a card in the HERO position. It is usable in a BATTLE
 * phase on the owner's turn or in a DEFENSE phase on the target player's turn, and it needs a
 * bullet card whose SysID equals TARGET_SYS_ID. Start sets BULLET_TO_ENERGY_IN, and Update then
 * selects that one bullet through m_BulletToEnergy, raises field power by POWER_UP_PARAM and waits
 * in UP_WAITING. PowerReset lowers the power by the same amount and sets END; it is triggered from
 * IsExecute when IsCurrentBattlePhase holds and from Reset. Stop only moves the state from END
 * back to NONE.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_0623
	{
		public class Activated : SkillBase //メインスキル
		{
			public enum SKILL_PARAM_0623
			{
				/// <summary>
				/// Param slots hold the bullet count at 3 and a single bullet index at 4, matching
				/// SELECT_NUM of 1.
				/// </summary>
				SELECT_BULLET_NUM = 3,
				SELECT_BULLET_INDEX,
			};
			
			private enum STATE
			{
				NONE,
				BULLET_TO_ENERGY_IN,
				BULLET_TO_ENERGY,
				UP_PARAM,
				UP_WAITING,
				END
			}

			private const int POWER_UP_PARAM = 15000; //15000上昇
            private const int SELECT_NUM = 1;
            private STATE m_State = STATE.NONE;
            /// <summary>
            /// The players are kept from Start so that PowerReset, which takes no parameters, can
            /// reverse the boost for the same players it was applied to.
            /// </summary>
            private Player m_CurrentPlayer = null;
			private Player m_TargetPlayer = null;

            private string TARGET_SYS_ID = "633";

			private BulletToEnergy m_BulletToEnergy = new BulletToEnergy();
					
			public Activated()
			{
			}

			static public SkillBase Create()
			{
				return new Activated();
			}
			
			public override SKILL_TYPE GetSkillType()
			{
			    return SKILL_TYPE.ACTIVATED_BATTLE;
			}

			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f);
			}

			public override bool IsPlayEffect()
			{
				return false; //独自演出
			}

			public override bool IsRunning( Player current_player, Player target_player )
			{
				if( m_State != STATE.NONE )
				{
					return true;
				}

				return false;
			}
			
			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				if( m_State == STATE.NONE )
				{
					if( !IsEnableSkill( current_player, target_player ) )
					{
						return SetReady( false );
					}
                    
                    // バトル中かどうかをチェックする
					if( state_info.Phase != Battle.StateInfo.PHASE.BATTLE && state_info.Phase != Battle.StateInfo.PHASE.DEFENSE)
                    {
						return SetReady( false );
					}

					// In DEFENSE the turn check uses target_player, and in BATTLE it uses
					// current_player.
					if( state_info.Phase == Battle.StateInfo.PHASE.DEFENSE )
                    {
						if( !IsCurrentTurn( state_info, target_player ) )
						{
							return SetReady( false );
						}
					}
						else
					{
						if( !IsCurrentTurn( state_info, current_player ) )
						{
							return SetReady( false );
						}
					}

					if( Info.Position != CardInfo.POSITION.HERO )
					{
						return SetReady( false );
					}
					
					// The skill is ready only if some bullet card has SysID equal to
					// TARGET_SYS_ID; the loop returns at the first match.
					for( int i = 0; i < current_player.BulletCard.Count; ++i )
					{
						if( current_player.BulletCard[i].SysID == TARGET_SYS_ID )
						{
							return SetReady( true );
						}
					}
					
					return SetReady( false );
				}
				else
				{
					// PowerReset acts only in UP_WAITING and then sets END, so repeated calls here
					// lower power just once.
					if( IsCurrentBattlePhase( state_info, current_player ) == true )
					{
						PowerReset();
					}
					
					// True is returned only after the boost has been removed (END) and the turn
					// has ended; every other running case clears readiness.
					if( m_State == STATE.END && IsEndTurn( state_info ) == true )
					{
						return true;
					}

					return SetReady( false );
				}
			}

			public override bool Start( Player current_player, Player target_player, PlayLogInfo log  )
			{
				// The players are stored before the state check, so even a failed Start overwrites
				// them.
				m_CurrentPlayer = current_player;
				m_TargetPlayer = target_player;

				if( m_State == STATE.NONE )
				{
					PlayLogInfo = log;
					
					m_State = STATE.BULLET_TO_ENERGY_IN;
					SetReady( false );
					return true;
				}

				// Stop only resets from END, so a Start arriving mid-flow leaves the state
				// unchanged and returns false.
				Stop();
				return false;
			}
			
			public override bool Update( PhaseBase phase, Player current_player, Player target_player )
			{
				bool ret = false;

				bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

				switch( m_State )
				{
					case STATE.BULLET_TO_ENERGY_IN:
					{
						//CurrentPlayerの「バレット」カードを決める
						m_BulletToEnergy.TypeClear();
						if( is_play_player_log)
						{
							m_BulletToEnergy.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
							m_BulletToEnergy.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_ID );
							m_BulletToEnergy.SelectCardListFlow.NeedNum = SELECT_NUM;
							m_BulletToEnergy.SelectCardListFlow.AddTargetID( TARGET_SYS_ID );
                        }
                        else
						{
							// 自分が使用していない時は指定された番号に移動		
							int bullet_num = Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_BULLET_NUM], 0, SELECT_NUM );
							m_BulletToEnergy.m_SelectNum = bullet_num;
							for( int i = 0; i < bullet_num; ++i )
							{
								m_BulletToEnergy.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_BULLET_INDEX + i] );
							}
						}

						m_BulletToEnergy.StartFlow( is_play_player_log, current_player, target_player, SelectCardToEnergy.TYPE.DEFAULT );
						m_State = STATE.BULLET_TO_ENERGY;
					}
					break;

					case STATE.BULLET_TO_ENERGY:
					{
                        if( m_BulletToEnergy.UpdateFlow( phase, StateInfo, Info ) == true )
						{
							if( is_play_player_log )
							{
							    // 選択したバレットカードを保存する
								int bullet_num = m_BulletToEnergy.m_SelectNum;
								PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_BULLET_NUM] = bullet_num;
								for( int i = 0; i < bullet_num; ++i )
								{
									PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_BULLET_INDEX + i] = m_BulletToEnergy.m_SelectIndex[i];
								}

								// 送信
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
                            
							m_State = STATE.UP_PARAM;
						}
					}
					break;

					case STATE.UP_PARAM:
					{
						BattleFieldPowerUp( StateInfo, current_player, target_player, POWER_UP_PARAM );
						// The state moves on immediately, so the boost is applied once and not
						// stacked on the next Update.
						m_State = STATE.UP_WAITING;
					}
					break;

					// From UP_WAITING on, Update reports completion while the boost stays in place
					// until PowerReset removes it.
					case STATE.UP_WAITING:
					case STATE.END:
					{
					    ret = true;
						break;
					}
				}

				return ret;
			}

			public override void Stop()
			{
				switch( m_State )
				{
					case STATE.END:
						m_State = STATE.NONE;
						break;
				}
			}

			public override void Reset()
			{
				// An active boost is removed before the state is forced to NONE, so an interrupted
				// skill does not leave power raised.
				PowerReset();
				m_State = STATE.NONE;
			}

			private void PowerReset()
			{
				if( m_State == STATE.UP_WAITING )
				{
					BattleFieldPowerDown( StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM );
					m_State = STATE.END;
				}
			}
		}
	}
}
