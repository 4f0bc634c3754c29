/*
 * Runs a bullet skill that draws one card to hand and then moves one card from the deck to energy.
 * It applies only when the owner's hero SysID matches TARGET_SYS_ID. IsExecute arms the skill to
 * BULLET_EXEC, Start caches the owner and starts the hand draw, and Update chains the energy draw
 * before reaching END. Stop forces END so the next Update finishes, while Reset returns to NONE so
 * the skill can fire again.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0586
{
	//ッ「[ONE'sTwilight]舞衣 ＬＶ４-３」 
	public class Bullet : DefaultBullet
	{
		//ステートタイプ.
		enum STATE
		{
			NONE = 0,
			BULLET_PLACE = 1,
			BULLET_EXEC = 2,
			DECK_DRAW = 3,
			DECK_DRAW_ENERGY = 4,
			END,
		}
		STATE m_State = STATE.NONE;
		
		readonly string TARGET_SYS_ID = "568";
		
		readonly int DRAW_NUM = 1;
		readonly int DRAW_ENERGY_NUM = 1;
		
		/// <summary>
		/// Assigned only in Start, so IsSkillExecute depends on Start having run first, because it
		/// reads the hero through this field.
		/// </summary>
		Player m_CurrentPlayer;
		
		DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();
		DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();
		
		//生成
		public static SkillBase Create()
		{
			return	new Bullet();
		}
		
		//侵入を置けるかチェック.
		protected override bool IsSkillExecute()
		{
			//キャラクターにいるか.
			if( IsBulletSkill( StateInfo ) == false )
			{
				return false;
			}
			
			//SysIDがターゲットなものか.
			if( m_CurrentPlayer.HeroCard.SysID != TARGET_SYS_ID )
			{
				return false;
			}
			
			return true;
		}
		
		//演出再生ができる状態かチェック.
		protected override bool IsPlayEffectState()
		{
			// The effect may play only during the hand draw.
			if( m_State == STATE.DECK_DRAW )
			{
				return true;
			}
			
			return false;
		}
		
		//対象フェイズで実行できる処理が存在するか
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			//実行できる状態なのか？
			if( m_State == STATE.NONE )
			{
				//条件式が合っているのか?
				if( IsBulletSkill( state_info  ) == false )
				{
					return false;
				}
				
				// Arming happens inside IsExecute, and later calls keep returning true until Start
				// moves the state past BULLET_EXEC.
				m_State = STATE.BULLET_EXEC;
				
				return true;
			}
			else
			if( m_State == STATE.BULLET_EXEC )
			{
				return true;
			}
			
			return false;
		}
		
		//フェイズ処理
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;
			
			// Start begins the draw only from BULLET_EXEC; in any other state it only records the
			// player and returns false.
			if( m_State == STATE.BULLET_EXEC )
			{
				m_DeckDrawToHand.StartFlow( DRAW_NUM );
				m_State = STATE.DECK_DRAW;
				return true;
			}
			
			return false;
		}
		
		//更新処理
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;
			
			switch( m_State )
			{
			case STATE.DECK_DRAW:
				{
					//デッキドロー
					if( m_DeckDrawToHand.UpdateFlow( phase, current_player, target_player ) == true )
					{
						// The energy draw starts only after the hand draw reports completion,
						// which keeps the two draws in order.
						m_DeckDrawToEnergy.StartFlow( DRAW_ENERGY_NUM );
						m_State = STATE.DECK_DRAW_ENERGY;
					}
				}
				break;
			case STATE.DECK_DRAW_ENERGY:
				{
					//デッキドローエナジー
					if( m_DeckDrawToEnergy.UpdateFlow( phase, current_player, target_player ) == true )
					{
						m_State = STATE.END;
					}
				}
				break;
			case STATE.END:
				{
					is_end = true;
				}
				break;
			default:
				break;
			}
			
			return is_end;
		}
		
		//処理を強制的に終了させたい場合.
		public override void Stop()
		{
			//アクティブに切り替え.
			m_State = STATE.END;
		}
		
		//フェイズの初期化処理
		public override void Reset()
		{
			m_State = STATE.NONE;
		}
	}
}
