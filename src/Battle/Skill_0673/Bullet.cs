/*
 * Bullet skill that moves two cards from the deck to energy when IsBulletSkill accepts the state.
 * IsExecute moves NONE to BULLET_EXEC, Start records the current player and starts the
 * deck-to-energy flow, and Update advances that flow until END. Reset returns the skill to NONE,
 * while Stop leaves it at END.
 */
using UnityEngine;

namespace Battle.Skill_0673
{
	/// <summary>
	/// スキル実装クラス(弾	:	戦闘と防御の際、デッキの上から2枚をエナジーに置く)
	/// </summary>
	public class Bullet : DefaultBullet
	{
		/// <summary>
		/// Passed to DeckDrawToEnergy.StartFlow as the number of cards to move.
		/// </summary>
		private const int DRAW_NUM = 2; //ドロップ枚数

		/// <summary>
		/// 処理状態
		/// </summary>
		private enum STATE
		{
			NONE,
			BULLET_PLACE,
			BULLET_EXEC,
			DECK_DRAW,
			END
		}

		/// <summary>
		/// Null until Start assigns it, and IsSkillExecute reads it.
		/// </summary>
		private Player m_CurrentPlayer;
		private STATE m_State = STATE.NONE;				//状態
		private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

		/// <summary>
		/// 生成
		/// </summary>
		/// <returns></returns>
		public static SkillBase Create()
		{
			var skill = new Bullet();
			return skill;
		}

		/// <summary>
		/// スキル実行条件を満たしているかどうか
		/// </summary>
		protected override bool IsSkillExecute()
		{
			if( !IsBulletSkill( StateInfo ) )
			{
				return false;
			}
			
			// Besides IsBulletSkill, the hero must carry this color value and pass the feature
			// check below.
			if( m_CurrentPlayer.HeroCard.Color != "2" )
			{
				return false;
			}
			
			if( !CardTable.IsFeatureSaiyajin( m_CurrentPlayer.HeroCard.FeatureID ) )
			{
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// スキル演出再生
		/// </summary>
		protected override bool IsPlayEffectState()
		{
			return ( m_State == STATE.DECK_DRAW );
		}

		/// <summary>
		/// スキルを実行するかどうか
		/// </summary>
		/// <param name="state_info"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns></returns>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				//自分バトル設置時、エナジー追加
				if ( !IsBulletSkill( state_info ) )
				{
					return false;
				}
				
				// IsExecute moves the state forward itself, and it keeps returning true until
				// Start uses up BULLET_EXEC.
				m_State = STATE.BULLET_EXEC;
				return true;
			}
			else if( m_State == STATE.BULLET_EXEC )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// スキル開始
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;
			
			// Start only acts in BULLET_EXEC; in any other state it returns false and starts
			// nothing.
			if( m_State == STATE.BULLET_EXEC )
			{
				m_DeckDrawToEnergy.StartFlow(DRAW_NUM);
				m_State = STATE.DECK_DRAW;
				return true;
			}
			return false;
		}

		/// <summary>
		/// スキル実行
		/// </summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;
			
			switch( m_State )
			{
				case STATE.DECK_DRAW:
					if( m_DeckDrawToEnergy.UpdateFlow( phase, current_player, target_player ) )
					{
						m_State = STATE.END;
					}
					break;
				case STATE.END:
					is_end = true;
					break;
			}
			
			return is_end;
		}

		/// <summary>
		/// スキルを止める
		/// </summary>
		public override void Stop()
		{
			// Stop sets END rather than NONE, so IsExecute stays false until Reset runs.
			m_State = STATE.END;
		}

		/// <summary>
		/// リセット
		/// </summary>
		public override void Reset()
		{
			m_State = STATE.NONE;
		}
	}
}
