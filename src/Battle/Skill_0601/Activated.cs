/*
 * Runs an activated main-phase skill that discards one hand card and then raises this card's power
 * by a fixed amount until the skill is stopped. IsExecute checks phase, turn, field position and
 * hand size. Start takes the discard index either from the player or from a replayed play log.
 * Update then steps FADE → HAND_DROP → UP_PARAM → UP_WAITING. The bonus is removed only by Stop
 * through PowerReset while the state is UP_WAITING, so m_State alone records whether the bonus is
 * applied.
 */
using UnityEngine;

namespace Battle.Skill_0601
{
	public class Activated : SkillBase
	{
		//----------------------------------
		// プロトタイプ形式
		//----------------------------------
		//
		//【起動】:自分のターンに１度だけ、手札１枚を捨て札にする。
		//　　　　そうした場合、このカードは即座に、パワー＋9000
		//
		//----------------------------------
		// [0]INFO_INDEX
		public enum SKILL_PARAM_0601
		{
			/// <summary>
			/// Param slot for the discarded hand index: written after a live choice, read back when
			/// replaying a log.
			/// </summary>
			SELECT_HAND_INDEX	= 3,
		}

		
		/// <summary>
		/// Added by CommonFieldPowerUp and subtracted in PowerReset; both use this one value so the
		/// card returns to its base power.
		/// </summary>
		private const int POWER_UP_PARAM = 9000;
		
		enum STATE
		{
			NONE,
			FADE,		//フェード待機
			HAND_DROP,	//捨て札選択
			UP_PARAM,	//パワーアップ
			UP_WAITING,	//パワーアップ(待機)
			END,		//終了
		}
		private STATE m_State = STATE.NONE;
		private int m_ExecTurn;
		Player m_CurrentPlayer;
		private HandToDrop m_HandToDrop = new HandToDrop();
		
		public Activated()
		{
		}
		
		public static SkillBase Create()
		{
			return new Skill_0601.Activated();
		}
		
		public override SKILL_TYPE GetSkillType()	{	return SKILL_TYPE.ACTIVATED_MAIN;	}


		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );
		}


		public override bool IsPlayEffect()
		{
			return false;
		}
		
		
		/// <summary>
		/// True in every state but NONE, including UP_WAITING, so the skill keeps running while the
		/// bonus is active.
		/// </summary>
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if ( m_State != STATE.NONE )
			{
				return true;
			}
			
			return false;
		}


		/// <summary>
		/// In NONE this checks start conditions. Once running, it returns true when the turn ends
		/// or the card leaves its effect position, and the following Start call sees a non-NONE
		/// state and tears the skill down.
		/// </summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if ( m_State == STATE.NONE )
			{
				//スキルが使用できる状態か
				if ( !IsEnableSkill( current_player, target_player ) )
				{
					return SetReady( false );
				}

				//メインフェーズか
				if ( state_info.Phase != StateInfo.PHASE.MAIN )
				{
					return SetReady( false );
				}
				
				//自分のプレイヤーのターン中か
				if ( !IsCurrentTurn( state_info, current_player ) )
				{
					return SetReady( false );
				}
				
				//場に出ているか
				if ( Info.Position != CardInfo.POSITION.CHARACTER )
				{
					return SetReady( false );
				}
				
				//手札があるか
				if ( current_player.HandCard.Count > 0 )
				{
					// Reached only with at least one hand card, because the skill needs something
					// to discard.
					m_ExecTurn = state_info.Turn;
					return SetReady( true );
				}
				
				return SetReady( false );
			}

			if ( IsEndTurn( state_info ) || IsEffectExitPos( Info ) )
			{
				return true;
			}

			return SetReady( false );
		}
		
		/// <summary>
		/// From NONE this begins the flow; from any other state it is the teardown path, calling
		/// Stop and returning false.
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;

			if ( m_State == STATE.NONE )
			{
				PlayLogInfo = log;

				//プレイヤー入力分か
				bool isPlayerLog = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

				if ( !isPlayerLog )
				{
					//プレイログ
					m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[ (int)SKILL_PARAM_0601.SELECT_HAND_INDEX ];
				}

				m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
				// The flag tells the flow whether to wait for input (live) or use the preset
				// m_SelectHandIndex (replay).
				m_HandToDrop.StartFlow( isPlayerLog );

				m_State = STATE.FADE;
				// Clearing readiness keeps the skill from being offered again while its flow runs.
				SetReady( false );

				return true;
			}
			else
			{
				Stop();
				return false;
			}

		}
		
		/// <summary>
		/// Each call advances at most one state, so from FADE it takes at least four calls (FADE,
		/// HAND_DROP, UP_PARAM, UP_WAITING) before it returns true.
		/// </summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;

			switch( m_State )
			{
			case STATE.FADE:
				Field.Instance.m_FieldUI.FadeIn( 0.4f );
				m_State = STATE.HAND_DROP;
				break;

			case STATE.HAND_DROP:
				if ( m_HandToDrop.UpdateFlow( Info, current_player ) )
				{
					Field.Instance.m_FieldUI.FadeOut();

					//ログデータ作成
					if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						// Only a live choice is logged; a replayed log already carries this index.
						PlayLogInfo.Param[ (int)SKILL_PARAM_0601.SELECT_HAND_INDEX ] = m_HandToDrop.m_SelectHandIndex;
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					m_State = STATE.UP_PARAM;
				}
				break;

			//パワーアップ
			case STATE.UP_PARAM:
				CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM );
				// UP_WAITING marks the bonus as applied; PowerReset looks for exactly this state.
				m_State = STATE.UP_WAITING;
				break;
			
			//パワーアップ(終了待ち)
			case STATE.UP_WAITING:
			case STATE.END:
				is_end = true;
				break;
			}
			
			return is_end;
		}
		
		public override void Stop()
		{
			// PowerReset must run before the state is cleared, because it decides whether to
			// subtract by reading the current state.
			PowerReset();
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}
		
		/// <summary>
		/// Subtracts the bonus only in UP_WAITING, then moves to END so a second call cannot
		/// subtract again; in any other state it does nothing.
		/// </summary>
		private	void	PowerReset()
		{
			if ( m_State == STATE.UP_WAITING )
			{
				CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM, null, false );
				m_State = STATE.END;
			}
		}
	}
}
