/*
 * Main-phase activated skill. It runs a hand-to-drop flow restricted to skill-less hand cards
 * whose CharaID contains one of the TARGET_NAME names, draws one card, and then may run a rest
 * flow on one of the target player's characters that is not rested. Update advances one step per
 * call through FADE, HAND_DROP, DRAW, then CHARA_REST or EXEC directly, then EXEC. When
 * IsPlayPlayerLog is true, the choices are written to PlayLogInfo.Param slots 3 and 4 and sent
 * with AddLog. Otherwise those slots are read back so the flows replay the logged choices.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Skill_0247
{
	public class Activated : SkillBase
	{
		/// <summary>
		/// Indexes into PlayLogInfo.Param: slot 3 holds the chosen hand index and slot 4 the chosen
		/// character index, with -1 meaning no character.
		/// </summary>
		public enum SKILL_PARAM_0247 {
			SELECT_HAND_INDEX		= 3,
			SELECT_CHARACTER_INDEX	= 4,
		}
		
		const int DRAW_PARAM			= 1;
		
		
		
		private enum STATE
		{
			NONE,
			
			FADE,
			HAND_DROP,
			DRAW,
			
			CHARA_REST,
			
			EXEC,
			
			END,
		}

		STATE						m_State;
		/// <summary>
		/// The turn on which the skill became ready. While the state is not NONE, IsExecute returns
		/// true only after the turn number has changed.
		/// </summary>
		int							m_ExecTurn;
		StateInfo					m_StateInfo;

		HandToDrop					m_HandToDrop				= new HandToDrop();
		TargetCharaToDrop			m_TargetCharaToDrop			= new TargetCharaToDrop();
		TargetCharaToRest			m_TargetCharaToRest			= new TargetCharaToRest();

		/// <summary>
		/// Names matched with CardTable.IsContainChar against hand cards in IsExecute. Start copies
		/// the same list into HandToDrop.CharaIDList so the drop flow accepts the same cards.
		/// </summary>
		string[]					TARGET_NAME		= new string[]{ "東の界王神", "西の界王神", "南の界王神", "北の界王神" };
		
		public Activated()
		{
		}
		
		public static SkillBase Create()
		{
			return new Activated();
		}
		
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}
		
		//エフェクト再生
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		public override bool IsPlayEffect()
		{
			return false;
		}

		//発動中
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE ) {
				return true;
			}
			
			return false;
		}
		
		//発動可能
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE ) {
				
				if( IsEnableSkill( current_player, target_player ) == false ) {
					return false;
				}
				
				if( state_info.Phase != global::Battle.StateInfo.PHASE.MAIN )	{
					return SetReady( false );
				}

				if( IsCurrentTurn( state_info, current_player ) == false )	{
					return SetReady( false );
				}

				if( Info.Position != CardInfo.POSITION.CHARACTER ) {
					return SetReady( false );
				}
				
				// The break at the match leaves only the inner name loop, and the outer loop keeps
				// scanning. The result is the same; only the amount of work changes.
				if( current_player.HandCard.Count > 0 ) {
					
					bool isCondition = false;
					foreach( CardInfo check_info in current_player.HandCard ) {
						foreach( string name in TARGET_NAME ) {
							if( CardTable.IsContainChar( check_info.CharaID, name ) == true && IsNonSkill( check_info ) == true ) {
								isCondition = true;
								break;
							}
						}
					}

					if( isCondition == true) {
						m_ExecTurn = state_info.Turn;
						m_StateInfo = state_info;
						return SetReady( true );
					}
				}
			
			} else {
				//無効な間
				if( m_ExecTurn != state_info.Turn ) {
					// Once the state has left NONE, a different turn makes IsExecute report true.
					// On the same turn it falls through to SetReady(false).
					return true;
				}
			}
			
			return SetReady( false );
		}
		
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE ) {
				
				//プレイログ情報
				PlayLogInfo = log;
				// When the log is not the player's own, the logged hand index is loaded before
				// StartFlow so the flow replays that choice instead of asking.
				bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
				
				if( is_play_player_log == false ) {
					m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[ (int)SKILL_PARAM_0247.SELECT_HAND_INDEX ];
				}

				m_HandToDrop.TargetType	= HandToDrop.TARGET.CHARA_NONSKILL;
				List<string> charaIDList	= new List<string>();
				foreach( string name in TARGET_NAME ) {
					charaIDList.Add( name );
				}
				m_HandToDrop.CharaIDList	= charaIDList;
				m_HandToDrop.StartFlow( is_play_player_log );
				// The next Update fades the field in and then hands control to the drop flow.
				m_State = STATE.FADE;
				
				SetReady( false );
				
				return true;
				
			} else {
				Stop();
			}
			
			return false;
		}
		
		
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;
			
			switch( m_State ) {
				
				case STATE.FADE:
					Field.Instance.m_FieldUI.FadeIn( 0.4f );
					m_State = STATE.HAND_DROP;
				break;
				
				case STATE.HAND_DROP:
					if( m_HandToDrop.UpdateFlow( Info, current_player ) == true ) {
						
						bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play_player_log == true ) {
							PlayLogInfo.Param[ (int)SKILL_PARAM_0247.SELECT_HAND_INDEX ] = m_HandToDrop.m_SelectHandIndex;
						}
						
						Field.Instance.m_FieldUI.FadeOut();
						m_State = STATE.DRAW;
					}
				break;
				
				case STATE.DRAW:
					// DRAW waits for the fade-out started in HAND_DROP to finish before drawing.
					if( Field.Instance.m_FieldUI.IsFadeActive() == true ) {
						break;
					}
					current_player.Deck.Draw( current_player.HandCard, DRAW_PARAM );
					
					//追加
					for( int i = 0; i < current_player.HandCard.Count; ++i ) {
						current_player.HandCard[i].PosIndex = i;
						current_player.HandCard[i].PosNum = current_player.HandCard.Count;

						current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, false );
						current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
					}
					
					//デッキパラメータ
					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType );

					//デッキアウトチェック
					phase.CheckDeckOut( current_player, target_player );

					//デッキ枚数が0枚オーバなら処理を抜ける
					if( current_player.Deck.GetRestNum() <= 0 ) {
						
						// When the deck is empty after the draw, no rest selection is offered and
						// only the log is sent.
						bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play_player_log == true ) {
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						
					} else {
						// Counts the target's characters that are not in REST and raises them to
						// the BattleTop layer so they stay visible over the fade.
						int restChara = 0;
						for( int i = 0; i < target_player.CharacterCard.Count; ++i ) {
							if( target_player.CharacterCard[i].IsState( CardInfo.STATE.REST ) == false ) {
								target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
								restChara ++;
							}
						}
						
						if( restChara > 0 ) {
							Field.Instance.m_FieldUI.FadeIn( 0.4f );
							
							bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
							if( is_play_player_log == false ) {
								// For a log that is not the player's own, the logged character
								// index from slot 4 is loaded so the rest flow replays it.
								m_TargetCharaToRest.m_SelectCharaIndex[0] = PlayLogInfo.Param[ (int)SKILL_PARAM_0247.SELECT_CHARACTER_INDEX ];
							}

							m_TargetCharaToRest.Card = Card;
							m_TargetCharaToRest.StartFlow( is_play_player_log, false, 1 );
							m_State = STATE.CHARA_REST;
							
						} else {
							// With no character that can be rested, slot 4 records -1 and the
							// skill moves to EXEC without a selection.
							PlayLogInfo.Param[ (int)SKILL_PARAM_0247.SELECT_CHARACTER_INDEX ] = -1;
							
							bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
							if( is_play_player_log == true ) {
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
							
							m_State = STATE.EXEC;
						}
					}
				break;
				
				case STATE.CHARA_REST:
					if( m_TargetCharaToRest.UpdateFlow( Info, current_player, target_player ) == true ) {
						
						bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( is_play_player_log == true ) {
							PlayLogInfo.Param[ (int)SKILL_PARAM_0247.SELECT_CHARACTER_INDEX ] = m_TargetCharaToRest.m_SelectCharaIndex[0];
							
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						
						m_State = STATE.EXEC;
					}
				break;
				
				
				case STATE.EXEC:
					// EXEC waits until the fade is inactive, returns every target character to the
					// Default layer, and ends the skill.
					if( Field.Instance.m_FieldUI.IsFadeActive() == false ) {
						
						for( int i = 0; i < target_player.CharacterCard.Count; ++i ) {
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
						}
						
						is_end = true;
					}
				break;
				
				case STATE.END:
					is_end = true;
				break;
			}

			return is_end;
		}
		
		//発動終了
		public override void Stop()
		{
			// Returning to NONE makes IsRunning false and lets IsExecute check the activation
			// conditions again.
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}
	}
}
