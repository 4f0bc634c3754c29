/*
 * Holds two skills. Attack passes a draw of 0 and a power bonus of 5000 to DefaultAttack.
 * Automatic fires when the hero card has evolved, this card is in the CHARACTER position, the
 * hero's CharaID contains the TARGET_CARD_CHARAID name, and the player has at least three energy
 * cards. Start moves it to DRAW, and Update draws one card, then waits in MOVE_WAIT until no hand
 * card is still moving before reaching END.
 */
using UnityEngine;
using System;

namespace Battle.Skill_0253
{
	public class Attack : DefaultAttack
	{
		const int DRAW_NUM			= 0;
		const int POWER_UP_PARAM	= 5000;
		
		public Attack()
		{
		}
		
		public static SkillBase Create()
		{
			Attack attack = new Attack();
			attack.SetParam( DRAW_NUM, POWER_UP_PARAM, TARGET_TYPE.NONE );
			
			return attack;
		}
	}
	
	public class Automatic : SkillBase
	{
		protected enum STATE
		{
			NONE	= 0,
			
			EVOLUTION,
			EXEC_WAIT,
			
			DRAW,
			MOVE_WAIT,
			
			END,
		}
		
		private const int ENERGY_BORDER_NUM	= 3;
		private const int DRAW_NUM			= 1;
		
		private STATE	m_State;
		
		private string[]		TARGET_CARD_CHARAID	= new string[]{
			"孫悟飯",
		};
		
		
		public Automatic()
		{
		}
		
		public static SkillBase Create()
		{
			return new Automatic();
		}
		
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}
		
		
		//エフェクト再生
		public override bool IsPlayEffect()
		{
			// The effect plays only while the state is DRAW, which is after Start and before the
			// first Update.
			return ( m_State == STATE.DRAW );
		}
		
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0,0,0) );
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
			// The state is set to EVOLUTION tentatively and rolled back to NONE on any failed
			// check. Success leaves EXEC_WAIT, which keeps reporting true until Start. From DRAW
			// onward IsExecute reports false.
			if( m_State == STATE.NONE ) {
				
				// 悟飯が進化しているなら無条件に発動
				if( current_player.HeroCard.Card.IsEvolution() == false ) {
					return false;
				}
				m_State	= STATE.EVOLUTION;
				
				
				if( Info.Position != CardInfo.POSITION.CHARACTER ) {
					m_State	= STATE.NONE;
					return false;
				}
				
				if( IsTargetCharCard( current_player.HeroCard, TARGET_CARD_CHARAID ) == false ) {
					m_State	= STATE.NONE;
					return false;
				}
				
				if( current_player.EnergyCard.Count < ENERGY_BORDER_NUM ) {
					m_State	= STATE.NONE;
					return false;
				}
				
				m_State	= STATE.EXEC_WAIT;
				
				return true;
				
			} else if( m_State == STATE.EXEC_WAIT ) {
				return true;
			}
			
			return false;
		}
		
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			//発動
			if( m_State == STATE.EXEC_WAIT ) {
				m_State = STATE.DRAW;
				return true;
			}
			
			return false;
		}
		
		
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;
			
			switch( m_State ) {
				
				case STATE.DRAW:
					// After drawing, every hand card gets its new index and the total count and is
					// flagged MOVE, which MOVE_WAIT later polls.
					current_player.Deck.Draw( current_player.HandCard, DRAW_NUM );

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
					
					m_State = STATE.MOVE_WAIT;
				break;
				
				case STATE.MOVE_WAIT:
					bool is_wait = false;
					// The loop does not break on the first moving card; the result is the same,
					// only the work differs.
					for( int i = 0; i < current_player.HandCard.Count; ++i ) {
						if( current_player.HandCard[i].IsState( CardInfo.STATE.MOVE ) == true ) {
							is_wait = true;
						}
					}
					
					if( is_wait == false ) {
						m_State = STATE.END;
					}
				break;
				
				 
				case STATE.END:
					is_end = true;
				break;
			}
			
			return is_end;
		}
		
		//指定のキャラが含まれているか
		private bool IsTargetCharCard( CardInfo check_card, string[] CHARA_NAME_DEF )
		{
			//指定の名前が含まれている
			for( int i = 0; i < CHARA_NAME_DEF.Length; ++i ) {
				if( CardTable.IsContainChar( check_card.CharaID, CHARA_NAME_DEF[i] ) == true ) {
					return true;
				}
			}
			
			return false;
		}
	}
}
