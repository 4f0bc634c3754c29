/*
 * Activated main-phase skill that breaks one of the owner's other Color "1" characters, then
 * breaks one opposing character. It grants a power-up if the own card it broke matches
 * TARGET_CHARA_ID. IsExecute checks that a candidate exists. Start prepares the own-side break
 * flow and preloads the remote choice from the log. Update fades in, highlights candidates, runs
 * both breaks, logs both indices and decides on the power-up. Stop reverts the power-up only if
 * the skill ended in UP_WAIT, using the player saved in Start.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0153
{
    public class Activated : SkillBase
    {
		/// <summary>
		/// UP_WAIT and EXEC both end Update; only UP_WAIT carries a power-up that Stop must remove.
		/// </summary>
		public enum STATE
		{
			NONE,
			FADE,
			BATTLE_BREAK,
			CHARA_BREAK,
			POWER_UP,
			UP_WAIT,
			EXEC,
		};
		
        public enum SKILL_PARAM_0153
		{
			SELECT_BREAK_INDEX		= SkillData.SKILL_PARAM_NUM,
			SELECT_CHARACTER_INDEX	= SkillData.SKILL_PARAM_NUM + 1,
		};
		
        public const int BREAK_NUM = 1;

        public const int POWER_UP_PARAM = 5000;
        /// <summary>
        /// IsTargetChara checks these names against the CharaID of the first card broken on the own
        /// side; any match grants the power-up.
        /// </summary>
        public readonly string[] TARGET_CHARA_ID = {
        	"人造人間17号",
        	"人造人間18号",
		};
		
		private STATE m_State;

        private int m_ExecTurn;
        
        /// <summary>
        /// Saved in Start so Stop can remove the power-up from the same player.
        /// </summary>
        private Player m_CurrentPlayer;
        
        private int m_SelectIndex;
		
		private BattleToBreak m_BattleToBreak = new BattleToBreak();
		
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
            return m_State == STATE.FADE;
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
                // This card must also be in the character position.
                if( Card.Info.Position != CardInfo.POSITION.CHARACTER  ) {
                	return SetReady( false );
                }
				// The skill is ready only if another own character with Color "1" passes
				// IsPlayerSkillBreak; this card itself is skipped by UID.
				if (current_player.CharacterCard.Count > 0) {
					foreach( CardInfo info in current_player.CharacterCard) {
						if (!IsPlayerSkillBreak(current_player, info) ) {
							continue;
						}
						if (info.UID == Info.UID) {
							continue;
						}
						if (info.Color == "1") {
	                		m_ExecTurn = state_info.Turn;
	                		return SetReady( true );
	                	}
					}
				}
				
				return SetReady( false );
    		}
            // Once running, the skill continues at end of turn or when IsEffectExitPos holds for
            // this card; in any other case readiness is cleared.
            if(!IsEndTurn( state_info ) && !IsEffectExitPos( Info ))
            {
                return SetReady( false );
            }
            return true;
        }

        public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
        {
            m_CurrentPlayer = current_player;
            if( m_State == STATE.NONE )
            {
				PlayLogInfo = log;

				bool is_play = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
				if( is_play == false )
				{
					// The own-side break flow starts here, before the fade. The remote side
					// preloads the chosen index from the log.
					m_BattleToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0153.SELECT_BREAK_INDEX];
				}
				m_BattleToBreak.StartFlow( is_play, BREAK_NUM, false, StateInfo.IsBattleChange );
				
				SetReady( false );
                m_State = STATE.FADE;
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
				case STATE.FADE:
					Field.Instance.m_FieldUI.FadeIn( 0.4f );
					for (int i = 0; i < current_player.CharacterCard.Count; ++i)
					{
						CardInfo info = current_player.CharacterCard[i];
						// Uses the same candidate test as IsExecute. Candidates go to BattleTop
						// and all other cards, this one included, are dimmed.
						if (info.UID != Info.UID && info.Color == "1" && IsPlayerSkillBreak( current_player, info ) ) {
							current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
						}
						else {
							current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
						}
					}
					Field.Instance.m_HandScrollList.End();
					
					m_State = STATE.BATTLE_BREAK;
					break;

				case STATE.BATTLE_BREAK:
					if( m_BattleToBreak.UpdateFlow( Info, current_player, target_player ) == true )
					{
						if ( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
						{
							// The own-side pick is stored but not sent yet. It goes out together
							// with the opposing pick, or alone when the opponent has no
							// characters.
							PlayLogInfo.Param[(int)SKILL_PARAM_0153.SELECT_BREAK_INDEX] = m_BattleToBreak.m_SelectCharaIndex[0];
						}
						
						// Own characters are restored before the highlight moves to the opposing
						// side.
						for( int i = 0; i < current_player.CharacterCard.Count; i++ )
	                    {
	                        current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
						 	current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
	                    }

						int effect_num = 0;
						// 相手キャラすべて
						for (int i = 0; i < target_player.CharacterCard.Count; ++i)
						{
							target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
							effect_num++;
						}

						// effect_num counts every opposing character, so one is broken whenever
						// any exist.
						if (effect_num > 0)
						{
							bool is_play = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
							if( is_play == false )
							{
								m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0153.SELECT_CHARACTER_INDEX];
							}
							m_TargetCharaToBreak.StartFlow( is_play, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
							m_State = STATE.CHARA_BREAK;
						}
						else
						{
							// If the opponent has no characters, the log is sent with
							// SELECT_CHARACTER_INDEX left as it was.
							if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
							{
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
							Field.Instance.m_FieldUI.FadeOut();
							m_State = STATE.POWER_UP;
						}
					}
					break;

				case STATE.CHARA_BREAK:
					if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) == true )
					{
						if ( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0153.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						Field.Instance.m_FieldUI.FadeOut();
						m_State     = STATE.POWER_UP;
					}
					break;

				case STATE.POWER_UP:
					// 効果範囲を戻す
					for (int i = 0; i < target_player.CharacterCard.Count; ++i)
					{
						target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
						target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
					}

					// Checks the first card chosen by the own-side break. On a name match,
					// POWER_UP_PARAM is applied for the current player and the skill stays in
					// UP_WAIT.
					if( IsTargetChara( m_BattleToBreak.m_SelectCard[0].Info, TARGET_CHARA_ID ) ) {
						CommonFieldPowerUp( current_player, POWER_UP_PARAM );
						m_State     = STATE.UP_WAIT;
					}
					else {
						m_State = STATE.EXEC;
					}
					break;

				case STATE.UP_WAIT:
				case STATE.EXEC:
					result     = true;
					break;
			}
			return result;
		}

        public override void Stop()
        {
			// Uses m_CurrentPlayer saved in Start, because Stop receives no player.
			if( m_State == STATE.UP_WAIT )
			{
                CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM );
			}
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }
		
		private bool IsTargetChara( CardInfo info, string[] target_id )
        {
            // Returns true at the first target name contained in the card's CharaID; an empty
            // array gives false.
            for( int i = 0; i < target_id.Length; i++ )
            {
                if( CardTable.IsContainChar(info.CharaID, target_id[i]) == true )
                {
                    return true;
                }
            }
            return false;
        }
    };
}
