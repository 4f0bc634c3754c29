/*
 * Break skill that draws DRAW_NUM card through DeckDrawToHand on an opponent's attack while the
 * hero matches TARGET_CARD_CHARAID and the owner has no bullet cards. Start begins the draw and
 * enters DRAW, and Update waits for the flow before reaching EXEC. Start accepts both NONE and
 * EXEC, so later attacks can draw again.
 */
using UnityEngine;
namespace Battle.Skill_0433
{
	/*
	 ブレイク：
	相手のアタック時、あなたのヒーローが【シャンパ】でバレットがない場合、
	デッキの上からカードを１枚引く。
	 */

	public class Break : SkillBase
	{
		//---------------------------------------------------
		// 定数
		//---------------------------------------------------
		const string 		TARGET_CARD_CHARAID	= "シャンパ";
		const int 			DRAW_NUM			= 1;
		
		
		//---------------------------------------------------
		// 変数
		//---------------------------------------------------
		enum STATE 
		{
			NONE = 0,
			DRAW,
			EXEC,
		};

		STATE				m_State;
		DeckDrawToHand		m_DeckDrawToHand	= new DeckDrawToHand();

		//--------------------------------------------------
		//--------------------------------------------------
		public Break()
		{
		}

		//--------------------------------------------------
		//--------------------------------------------------
		public static SkillBase Create()
		{
			return new Break();
		}

		//---------------------------------------------------
		//---------------------------------------------------
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.BREAK;
		}

		//--------------------------------------------------------
		//--------------------------------------------------------
		public override bool IsPlayEffect()
		{
			return m_State == STATE.DRAW;
		}
		//--------------------------------------------------------
		//--------------------------------------------------------
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject );
		}
	
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// At the end of the turn, an active skill calls Stop and declines to trigger; this
			// class itself does not change m_State there.
			if( m_State == STATE.EXEC )
			{
				//終了ターン
				if( IsEndTurn( state_info ) )
				{
					Stop();
					return false;
				}
			}
			//相手フェイズが攻撃フェイズ
			if( !IsAttackBreakSkill( state_info, current_player, target_player ) )
			{
				return false;
			}
			//【シャンパ】がいる
			if( !CardTable.IsContainChar( current_player.HeroCard.CharaID , TARGET_CARD_CHARAID ) )
			{
				return false;
			}
			//バレットがない
			if( current_player.BulletCard.Count > 0) 
			{
				return false;
			}
			return true;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		public override bool Start( Player current_player, Player target_player , PlayLogInfo log)
		{
			// A Start during DRAW is ignored, so a draw in progress is not restarted.
			if( m_State == STATE.NONE || m_State == STATE.EXEC)
			{
				//デッキから手札にカードを１枚引きます
				m_DeckDrawToHand.StartFlow( DRAW_NUM );
				m_State = STATE.DRAW;
				return true;
			}
			return false;
		}

		//---------------------------------------------------
		// 更新
		//---------------------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool end = false;

			switch( m_State )
			{

				case STATE.DRAW:
				{
					// UpdateFlow returns true when the draw has finished; until then Update
					// returns false.
					if( m_DeckDrawToHand.UpdateFlow( phase , current_player, target_player ) )
					{
						m_State = STATE.EXEC;
					}
				}
				break;

				// EXEC makes Update return true and is also the state from which Start can begin a
				// new draw.
				case STATE.EXEC: 
					end = true;
					break;
			}
			return end;
		}
	}
}
