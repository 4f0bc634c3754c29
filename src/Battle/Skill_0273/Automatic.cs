/*
 * An automatic skill that draws one card for its owner when IsAttackBreakSkill and IsNonSkill hold
 * for the current attack card and that card's CharaID contains an entry of TARGET_CARD_CHARAID.
 * Start moves NONE to DRAW. Update then draws, lays out the hand, waits in MOVE_WAIT until no hand
 * card is still moving, and returns true from END. The turn saved in m_ExecTurn lets IsExecute
 * reset the skill to NONE once a different turn is seen, so it can fire again on a later turn.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0273
    {
        // 力を引き出すんだ
        public class Automatic : SkillBase
        {   
    		private const int DRAW_NUM = 1;     // 引く枚数

			public static new SkillBase Create()
			{
				return new Automatic();
			}
			
			public override SKILL_TYPE GetSkillType()		{ return SKILL_TYPE.AUTOMATIC; }
		
			public enum SKILL_PARAM_0273 {
		  		EXEC_TURN = 3,
			}

			protected enum STATE
			{
				NONE,
				DRAW,
		        	MOVE_WAIT,
				END
			}
			private STATE m_State = STATE.NONE;

			/// <summary>
			/// Turn of the last activation, compared in IsExecute to release the skill when the
			/// turn changes.
			/// </summary>
			private int m_ExecTurn;

		private string[] TARGET_CARD_CHARAID = { "孫悟飯" };

		    /// <summary>
		    /// The effect plays only while the draw is pending.
		    /// </summary>
		    public override bool IsPlayEffect() {
                return m_State == STATE.DRAW;
            }
		public override void PlaySkillEffect() {
                EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), 0.0f );
            }

			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				if(m_State == STATE.NONE)
				{
					if(Info.Position != CardInfo.POSITION.CHARACTER) {
						return false;
					}

					if(!IsAttackBreakSkill(state_info, current_player, target_player, current_player.AttackCard)) {
						return false;
					}

			if(!IsNonSkill( current_player.AttackCard ) ) {
				return false;
			}
	    	    // The loop has no braces, so the if is its only body; the first matching ID
	    	    // records the turn and returns true.
	    	    for(int i = 0; i < TARGET_CARD_CHARAID.Length; ++i)
		    	if(CardTable.IsContainChar(current_player.AttackCard.CharaID, TARGET_CARD_CHARAID[i]))
			    		{
						m_ExecTurn = state_info.Turn;
						return true;
					}
				return false;
				}

				// Any non-idle state, END included, is cleared only when the turn number changes,
				// and that call still returns false.
				if(m_ExecTurn != state_info.Turn) {
					m_State = STATE.NONE;
		return false;
	}
		return false;
			}
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				if(m_State == STATE.NONE)
				{
					m_State = STATE.DRAW;
					return true;
				}
				return false;
			}

			public override bool Update( PhaseBase phase, Player current_player, Player target_player )
			{
				bool result = false;
				switch( m_State )
				{
					case STATE.DRAW:
		    		// Draws DRAW_NUM cards into the hand, then renumbers every hand card so each
		    		// knows its slot; with 5 cards after the draw, slots run 0 to 4 and PosNum is
		    		// 5.
		    		current_player.Deck.Draw( current_player.HandCard, DRAW_NUM );
					for( int i = 0; i < current_player.HandCard.Count; ++i )
					{
						// カードに各情報をセットして移動先を作っておく
		    		    current_player.HandCard[i].PosIndex = i;
						current_player.HandCard[i].PosNum = current_player.HandCard.Count;
						current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, false );
						current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
					}

					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum( false ), current_player.HeroCard.PlayerType );

					// Checked right after the draw so the phase can handle an empty deck.
					phase.CheckDeckOut( current_player, target_player );

						m_State = STATE.MOVE_WAIT;
					break;
		        case STATE.MOVE_WAIT:
					bool move = false;
			    	// Stays in MOVE_WAIT while any hand card still has the MOVE state set.
			    	for(int i = 0; i < current_player.HandCard.Count; ++i)
				    if(current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
					{
					move = true;
					break;
					}
				if(!move) {
					m_State = STATE.END;
				}
					break;
					case STATE.END:
						result = true;
						break;
				}
				return result;
			}
			public override void Reset()
			{
				m_State = STATE.NONE;
			}
		}
    }
}
