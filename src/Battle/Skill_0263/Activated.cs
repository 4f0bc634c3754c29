/*
 * An activated main-phase skill for a card in the character position: it first drops one life
 * card, then breaks one opposing character whose cost is at most TARGET_LEVEL_BORDER, with
 * CardInfo.POSITION.ENERGY passed to the break flow. Start begins the life drop, and Update steps
 * through LIFE_DROP, FADE, CHARA_BREAK and EXEC, returning true once the fade has ended and the
 * cards are restored. The acting side writes the chosen index into the play log, and the other
 * side reads it back from PlayLogInfo to replay the same choice. -1 is written when there is no
 * choice to make.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0263
    {
        public class Activated : SkillBase
		{
			public static new SkillBase Create()
			{
				return new Activated();
			}

			/// <summary>
			/// Costs above this are dimmed and skipped: a cost of 5 is dimmed, a cost of 3 stays
			/// selectable, and negative costs count as 0.
			/// </summary>
			private const int TARGET_LEVEL_BORDER = 3;

			public override SKILL_TYPE GetSkillType()		{ return SKILL_TYPE.ACTIVATED_MAIN; }
			public override void PlaySkillEffect()			{ EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f ); }
			public override bool IsPlayEffect()				{ return false; }
			/// <summary>
			/// Stays true after Update finishes, because nothing in Update returns the state to
			/// NONE; only Stop does.
			/// </summary>
			public override bool IsRunning( Player current_player, Player target_player ) {
				if(m_State != STATE.NONE)											return true;
				return false;
			}

			public enum SKILL_PARAM_0263  {
				SELECT_CHARACTER_INDEX = 3,
			}

			private enum STATE
			{
				NONE,
				LIFE_DROP,
				FADE,
				CHARA_BREAK,
				EXEC,
			}

			private STATE m_State = STATE.NONE;

			private StateInfo m_StateInfo;

			private LifeToDrop m_LifeToDrop = new LifeToDrop();

			private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				// Readiness is checked only while idle: main phase, this player's turn, and the
				// card in the character position.
				if(m_State == STATE.NONE) {
		if( state_info.Phase != StateInfo.PHASE.MAIN )					return SetReady(false);
		if( !IsCurrentTurn(state_info, current_player) )					return SetReady(false);
				if(Info.Position != CardInfo.POSITION.CHARACTER)		return SetReady(false);
				
                    m_StateInfo = state_info;
                    return SetReady(true);
				}

				// While busy, reaching the end of the turn aborts the skill back to NONE.
				if(IsEndTurn(state_info)) {
					Stop();
		return SetReady(false);
				}

				return SetReady(false);
			}
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
			{
				if(m_State == STATE.NONE)
				{
					PlayLogInfo = log;
		        		// When the acting player has exactly one life card left, the log is sent
		        		// at once with index -1, before the life drop begins.
		        		if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) && current_player.LifeCard.Count == 1 ){
						PlayLogInfo.Param[(int)SKILL_PARAM_0263.SELECT_CHARACTER_INDEX] = -1;
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
                    		// Drops one life card; Update waits for this flow to report done
                    		// before moving to FADE.
                    		m_LifeToDrop.StartFlow( 1 );
                    m_State = STATE.LIFE_DROP;
                    return true;
				}
				return false;
			}

			public override bool Update( PhaseBase phase, Player current_player, Player target_player ) 
			{
				bool result = false;
				switch( m_State )
				{
					case STATE.LIFE_DROP:
						if(m_LifeToDrop.UpdateFlow( phase, current_player, target_player )) {
            				m_State = STATE.FADE;
						}
						break;
            	
					case STATE.FADE:
	                int count = 0;
	        		for( int i = 0; i < target_player.CharacterCard.Count; ++i )
	        		{
// Mathf.Max clamps negative costs to 0 before the comparison with the border.
if( Mathf.Max( 0, target_player.CharacterCard[i].Cost ) > TARGET_LEVEL_BORDER ){
								target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true );
	                			continue;
			                }
		              
			        		target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
				            ++count;
			        	}

			            if( count > 0 )
			            {
			                Field.Instance.m_FieldUI.FadeIn( 0.4f );
			                Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
			                
			                Field.Instance.m_HandScrollList.End();
			                
							bool is_play_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

							// The replaying side takes the index from the log received in Start,
							// while the acting side chooses live.
							if (!is_play_player) {
                    	        m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0263.SELECT_CHARACTER_INDEX];
								}
							m_TargetCharaToBreak.StartFlow( is_play_player, 1, false, this.StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
			                m_State = STATE.CHARA_BREAK;
			            }
			            else
			            {
							// No eligible target: -1 is recorded, the log is added by the acting
							// side only, and the skill skips straight to EXEC.
							PlayLogInfo.Param[(int)SKILL_PARAM_0263.SELECT_CHARACTER_INDEX] = -1;
							if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) ) {
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
			                Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
			                m_State = STATE.EXEC;
			            }
						break;
					case STATE.CHARA_BREAK:
						if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
						{
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0263.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
		                	Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
		                	m_State = STATE.EXEC;
						}
						break;
					case STATE.EXEC:
						// Undoes both the layer change and the dimming from FADE, and flags each
						// card to refresh its parameters.
						if( !Field.Instance.m_FieldUI.IsFadeActive() ){
						for( int i = 0; i < target_player.CharacterCard.Count; ++i ){
		        			target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
							target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
							target_player.CharacterCard[i].IsUpdateParam = true;
						}
						result = true;
						}
		                break;
				}

				return result;
			}
			public override void Stop()
			{
				m_State = STATE.NONE;
			}
			public override void Reset()
			{
				Stop();
			}
		}
    }
}
