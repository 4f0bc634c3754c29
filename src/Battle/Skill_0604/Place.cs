/*
 * Runs a placement skill that raises this card's power when it is placed, with a larger bonus when
 * it came from the deck, and removes that same amount when stopped. IsExecute moves NONE to PLACE,
 * Start turns PLACE into UP_PARAM, and Update applies the bonus and stays in EXEC. From EXEC,
 * IsExecute reports true at turn end or when the card leaves, and Start then calls Stop to undo
 * the bonus.
 */
using UnityEngine;

namespace Battle.Skill_0604
{
	public class Place : DefaultPlace
	{
		//----------------------------------
		// プロトタイプ形式
		//----------------------------------
		//【配置】:場に出した時、パワー＋3000
		//
		//追加：デッキから場に出した時に、パワー＋8000となる
		//
		//----------------------------------
		// [0]INFO_INDEX
		// とくに無し
		
		
		enum STATE
		{
			NONE,
			PLACE,
			UP_PARAM,	//パワーアップ
			EXEC,		//効果使用
			END,
		}
		private STATE m_State = STATE.NONE;
		protected Player m_CurrentPlayer;
		/// <summary>
		/// Kept so that Stop subtracts exactly the amount that was added.
		/// </summary>
		private int m_PowerUpParam;

		private const int POWER_UP_PARAM = 3000;
		/// <summary>
		/// Added on top of POWER_UP_PARAM for deck placement: 3000 + 5000 = 8000.
		/// </summary>
		private const int RISE_POWER = 5000;

		
		public Place()
		{
		}
		
		public static SkillBase Create()
		{
			return new Skill_0604.Place();
		}


		protected override bool IsSkillExecute()
		{
			//キャラクターのプレイ効果はスキップしない(登場時コマンド)
			if ( !IsPlaceSkill( StateInfo ) )
			{
				return false;
			}

			return true;
		}

		protected override bool IsPlayEffectState()
		{
			return (m_State == STATE.UP_PARAM);
		}


		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if ( m_State == STATE.NONE )
			{
				//対象スキルか
				if ( !IsPlaceSkill( state_info ) )
				{
					return false;
				}
				
				m_State = STATE.PLACE;

				return true;
			}
			else if ( m_State == STATE.PLACE )
			{
				return true;
			}
			else if ( m_State == STATE.EXEC )
			{
				if ( IsEndTurn( state_info ) || IsEffectExitPos( Info ) )
				{
					return true;
				}
			}

			return false;
		}
		
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;

			if ( m_State == STATE.PLACE )
			{
				m_State = STATE.UP_PARAM;
				return true;
			}
			else if ( m_State == STATE.EXEC )
			{
				Stop();
				return false;
			}
		
			return false;
		}

		
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;

			switch( m_State )
			{
			//パワーアップ
			case STATE.UP_PARAM:
				m_PowerUpParam = POWER_UP_PARAM;
				if ( Info.PrePosition == CardInfo.POSITION.DECK )
				{
					m_PowerUpParam += RISE_POWER;
				}

				CommonFieldPowerUp( m_CurrentPlayer, m_PowerUpParam );
				m_State = STATE.EXEC;
				break;

			//効果使用
			case STATE.EXEC:
				is_end = true;
				break;
			}
			
			return is_end;
		}
		
		public override void Stop()
		{
			// Only EXEC has the bonus applied; the END set afterwards keeps a repeated Stop from
			// subtracting twice.
			if ( m_State == STATE.EXEC )
			{
				CommonFieldPowerDown( m_CurrentPlayer, m_PowerUpParam, null, false );

				m_PowerUpParam = 0;
			}

			m_State = STATE.END;
		}
		
		public override void Reset()
		{
			// Stop removes any applied bonus first; setting NONE afterwards allows the next
			// placement.
			Stop();
			m_State = STATE.NONE;
		}

		public override void AlreadyDone()
		{
			// An applied bonus keeps the state at EXEC so it can still be removed later.
			if ( m_State != STATE.EXEC )
			{
				m_State = STATE.END;
			}
		}
	}
}
