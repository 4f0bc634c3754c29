/*
 * Defines three skills for one card. The main one is an activated main-phase skill that drops one
 * energy card, then lets the player break one opposing character whose cost is at most
 * LEVEL_BORDER. The attack and evolution skills only pass constants to their default bases.
 * Activated runs a state machine in Update after Start: the playing side records its picks into
 * PlayLogInfo.Param, and the other side reads the same slots back to replay them. Opposing
 * characters above the cost border are dimmed while the player chooses, and FADEOUT restores them.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0149
{
    public class Activated : SkillBase
    {
        /// <summary>
        /// Param slots after the shared ones hold the count of dropped energy, the energy indices
        /// starting at SELECT_ENERGY_INDEX, and the broken character's index. With one energy card,
        /// index i=0 lands at +1, just below SELECT_CHARACTER_INDEX.
        /// </summary>
        public enum SKILL_PARAM_0149
        {
            SELECT_ENERGY_NUM       = SkillData.SKILL_PARAM_NUM,
            SELECT_ENERGY_INDEX     = SkillData.SKILL_PARAM_NUM + 1,
            SELECT_CHARACTER_INDEX  = SkillData.SKILL_PARAM_NUM + 2,
        };

        private const int SELECT_ENERGY_NUM = 1;

		/// <summary>
		/// Opposing characters whose Cost is at most this value can be chosen. For example, a
		/// cost-2 card is raised and a cost-3 card is dimmed.
		/// </summary>
		private const int LEVEL_BORDER = 2;

		private enum STATE
        {
            NONE,
            ENERGY_TO_DROP_IN,
            ENERGY_TO_DROP,
            CHARA_BREAK,
            FADEOUT,
            END
        };

        private STATE m_State;

        /// <summary>
        /// The turn in which the skill last became ready. While running, IsExecute refuses during
        /// that same turn.
        /// </summary>
        private int m_ExecTurn;

        private EnergyToDrop m_EnergyToDrop = new EnergyToDrop();

        private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

        public Activated() { }

        public static SkillBase Create()
        {
            return new Activated();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
        }

        public override bool IsPlayEffect()
        {
            return false;
        }

        /// <summary>
        /// Reports the skill as busy from Start until Stop or Reset returns the state to NONE.
        /// </summary>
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
            // While idle, the skill is ready only if it is enabled, the phase is MAIN, it is the
            // owner's turn and there is at least one energy card to drop.
            if( m_State == STATE.NONE )
            {
                if(!IsEnableSkill( current_player, target_player ))
                {
                    return SetReady( false );
                }
                if( state_info.Phase != StateInfo.PHASE.MAIN )
                {
                    return SetReady( false );
                }
                if( !IsCurrentTurn( state_info, current_player ))
                {
                    return SetReady( false );
                }
                if( current_player.EnergyCard.Count < SELECT_ENERGY_NUM )
                {
                    return SetReady( false );
                }
                m_ExecTurn = state_info.Turn;
                return SetReady( true );
    		}
            // Once running, a recheck in the activation turn clears readiness; a later turn
            // returns true.
            if( m_ExecTurn == state_info.Turn )
            {
                return SetReady( false );
            }
            return true;
        }

        public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
        {
            if( m_State == STATE.NONE )
            {
                // The log is kept so Update can tell whether this client is the playing side.
                PlayLogInfo = log;
                m_State = STATE.ENERGY_TO_DROP_IN;
				SetReady( false );
				return true;
            }
            else
            {
                Stop();
                return false;
            }
        }

        public override bool Update( PhaseBase phase, Player current_player, Player target_player )
        {
            bool    result  = false;
            switch( m_State )
            {
                case STATE.ENERGY_TO_DROP_IN:
                    // The playing side must pick exactly SELECT_ENERGY_NUM cards. The other side
                    // preloads the count and indices from the log; for example, Param count 1 with
                    // index 3 selects energy index 3.
                    m_EnergyToDrop.TypeClear();
                    bool is_play_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                    if( is_play_player == true )
                    {
                        m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
                        m_EnergyToDrop.SelectCardListFlow.NeedNum = SELECT_ENERGY_NUM;
                    }
                    else
                    {
                        int num = PlayLogInfo.Param[(int)SKILL_PARAM_0149.SELECT_ENERGY_NUM];
                        m_EnergyToDrop.m_SelectNum = num;
                        for( int i = 0; i < num; i++ )
                        {
                            m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0149.SELECT_ENERGY_INDEX + i] );
                        }
                    }
                    m_EnergyToDrop.StartFlow( is_play_player, current_player, target_player );
                    m_State = STATE.ENERGY_TO_DROP;
                    break;

                case STATE.ENERGY_TO_DROP:
                    if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) == true )
                    {
                        // Picks are written into the log only on the playing side. The log is sent
                        // later, once the character choice is known as well.
                        bool log_play  = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        if( log_play == true )
                        {
                            int ene_num = m_EnergyToDrop.m_SelectNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0149.SELECT_ENERGY_NUM] = ene_num;
                            for( int i = 0; i < ene_num; i++ )
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0149.SELECT_ENERGY_INDEX + i] = m_EnergyToDrop.m_SelectIndex[i];
                            }
                        }
						
						int effect_num = 0;
						
						// 相手キャラでコストが高いのはディム表示
						for (int i = 0; i < target_player.CharacterCard.Count; ++i)
						{
							// A card with cost at or below LEVEL_BORDER goes to the BattleTop
							// layer and is counted; a more expensive card is dimmed.
							if (target_player.CharacterCard[i].Cost <= LEVEL_BORDER )
							{
								target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
								effect_num++;
							}
							else
							{
								target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
							}
						}
						
						// If at least one target qualifies, one character is broken and the remote
						// side takes its index from the log. This FadeIn is matched by the FadeOut
						// in CHARA_BREAK.
						if (effect_num > 0)
						{
							if( log_play == false )
							{
								m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0149.SELECT_CHARACTER_INDEX];
							}
							Field.Instance.m_FieldUI.FadeIn( 0.4f );
							m_TargetCharaToBreak.StartFlow( log_play, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
							m_State     = STATE.CHARA_BREAK;						
						}
						else
						{
		                    // With no eligible target, the playing side logs -1 as the character
		                    // index and sends the log. No fade was started, so FADEOUT can finish
		                    // at once.
		                    if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
		                    {
								PlayLogInfo.Param[(int)SKILL_PARAM_0149.SELECT_CHARACTER_INDEX] = -1;
		                        PlayLog.Instance.AddLog( PlayLogInfo );
		                    }
                        	m_State = STATE.FADEOUT;
						}
					}
                    break;

                case STATE.CHARA_BREAK:
                    if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) == true )
				    {
						if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
						{
							// The log is sent only after the break, so a single entry carries both
							// the energy pick and the character pick.
							PlayLogInfo.Param[(int)SKILL_PARAM_0149.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						Field.Instance.m_FieldUI.FadeOut();
						m_State = STATE.FADEOUT;
				    }
                    break;

				case STATE.FADEOUT:
					// Waits until the fade has finished, then resets the layer and dim state of
					// every opposing character.
					if( Field.Instance.m_FieldUI.IsFadeActive() == false )
					{
						// 効果範囲のを戻す
	                    for( int i = 0; i < target_player.CharacterCard.Count; i++ )
	                    {
	                        target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
							target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
	                    }
						m_State	= STATE.END;
					}
					break;

                case STATE.END:
                    result = true;
                    break;
            }
            return result;
        }

        public override void Stop()
        {
            // There is no power change to undo, so Stop only returns the skill to idle, which ends
            // IsRunning.
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }
    };

    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 5000;

        public Attack() { }

        public new static SkillBase Create()
        {
            Attack skill = new Attack();
            // All behaviour comes from DefaultAttack; this only passes the constants, a leader
            // target, zero and the hand draw type to SetParam.
            skill.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
            return skill;
        }
    };

    public class Evolution : DefaultEvolution
    {
        private const int LIFE_BORDER = 3;

        public Evolution() { }

        public new static SkillBase Create()
        {
            Evolution skill = new Evolution();
            // Likewise passes LIFE_BORDER, zero and the hand type to DefaultEvolution's SetParam.
            skill.SetParam( LIFE_BORDER, 0, TYPE.HAND );
            return skill;
        }
    };
}
