/*
 * An activated main-phase skill that drops two energy cards, then breaks every opposing character
 * with no choice, plus an attack skill set up through DefaultAttack. Start arms the state machine.
 * Update runs the energy-drop flow, raises all opposing characters and passes all of their indices
 * to the break flow, then restores the layers once the fade ends. Only the energy picks are
 * logged, because the break targets follow from the board.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0150
{
    public class Activated : SkillBase
    {
        /// <summary>
        /// Param slots hold the energy count, then two index slots. SELECT_ENERGY_INDEX_1 + i
        /// writes i=0 to INDEX_1 and i=1 to INDEX_2.
        /// </summary>
        public enum SKILL_PARAM_0150
        {
            SELECT_ENERGY_NUM       = SkillData.SKILL_PARAM_NUM,
            SELECT_ENERGY_INDEX_1   = SkillData.SKILL_PARAM_NUM + 1,
            SELECT_ENERGY_INDEX_2   = SkillData.SKILL_PARAM_NUM + 2,
        };

        private enum STATE
        {
            NONE,
            ENERGY_TO_DROP_IN,
            ENERGY_TO_DROP,
            CHARA_BREAK,
            FADEOUT,
            END
        };

        /// <summary>
        /// Both the readiness check and the playing side's selection use this count.
        /// </summary>
        private const int SELECT_ENERGY_NUM = 2;

        private STATE m_State;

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
                // With fewer than two energy cards, the skill cannot be activated.
                if( current_player.EnergyCard.Count < SELECT_ENERGY_NUM )
                {
                    return SetReady( false );
                }
                m_ExecTurn = state_info.Turn;
                return SetReady( true );
    		}
            // Once running, a recheck in the activation turn clears readiness; later turns
            // continue.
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
                    m_EnergyToDrop.TypeClear();
                    // The remote side replays the count and indices from the log. For example,
                    // count 2 with indices 0 and 4 preselects those two energy cards.
                    bool is_play_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                    if( is_play_player == true )
                    {
                        m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
                        m_EnergyToDrop.SelectCardListFlow.NeedNum = SELECT_ENERGY_NUM;
                    }
                    else
                    {
                        int num = PlayLogInfo.Param[(int)SKILL_PARAM_0150.SELECT_ENERGY_NUM];
                        m_EnergyToDrop.m_SelectNum = num;
                        for( int i = 0; i < num; i++ )
                        {
                            m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0150.SELECT_ENERGY_INDEX_1 + i] );
                        }
                    }
                    m_EnergyToDrop.StartFlow( is_play_player, current_player, target_player );
                    m_State = STATE.ENERGY_TO_DROP;
                    break;

                case STATE.ENERGY_TO_DROP:
                    if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) == true )
                    {
                        bool log_play  = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        if( log_play == true )
                        {
                            int ene_num = m_EnergyToDrop.m_SelectNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0150.SELECT_ENERGY_NUM] = ene_num;
                            for( int i = 0; i < ene_num; i++ )
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0150.SELECT_ENERGY_INDEX_1 + i] = m_EnergyToDrop.m_SelectIndex[i];
                            }
                            // Unlike the one-target variant, the log is sent right after the
                            // energy picks, because the break needs no further choice.
                            PlayLog.Instance.AddLog( PlayLogInfo );
						}
						
						// effect_num ends up equal to the number of opposing characters, so the
						// break runs whenever the opponent has any character.
						int effect_num = 0;
						// 相手キャラすべて
						for (int i = 0; i < target_player.CharacterCard.Count; ++i)
						{
							target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
							effect_num++;
						}

						if (effect_num > 0)
						{
							for( int i = 0; i < target_player.CharacterCard.Count; i++ )
							{
								CardInfo card_info = target_player.CharacterCard[i];
								// IndexOf on the same list gives back i, so slots 0 to n-1 hold 0
								// to n-1. For example, three characters select indices 0, 1 and 2.
								m_TargetCharaToBreak.m_SelectCharaIndex[i] = target_player.CharacterCard.IndexOf(card_info);
							}
							Field.Instance.m_FieldUI.FadeIn( 0.4f );
							// Passes false where other calls pass the playing-side check, along
							// with the full count, so both clients break using the preset indices.
							m_TargetCharaToBreak.StartFlow( false, target_player.CharacterCard.Count, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
							m_State     = STATE.CHARA_BREAK;							
						}
						else
						{
                        	// With no opposing characters, nothing was raised and no fade was
                        	// started, so the skill goes straight to END.
                        	m_State     = STATE.END;
						}
                    }
                    break;

                case STATE.CHARA_BREAK:
                    if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) == true )
				    {
						Field.Instance.m_FieldUI.FadeOut();
						m_State = STATE.FADEOUT;
				    }
                    break;

				case STATE.FADEOUT:
					// Waits until the fade has finished, then resets the layer and dim flag of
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
            // Returns the skill to idle; there is no power change to revert.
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
            // Same setup as the other attack skills: the constants, a leader target, zero and the
            // hand draw type go to DefaultAttack.
            skill.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
            return skill;
        }
    };
}
