/*
 * Runs an automatic skill that gives the owner a POWER_UP_PARAM field power bonus when a character
 * card is broken and the leader matches TARGET_CARD_CHARAID. The break can come from an attack or
 * from a skill break found by IsSkillBreak. IsExecute reports the trigger, Start sets m_IsExecute,
 * and a single Update call applies the bonus and finishes. At turn end, or when this card leaves
 * its effect position, IsExecute calls Stop, which removes the bonus and clears the flag.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_0504
	{
		//=====================================================
		/// <summary>
		/// 自動型。
		/// </summary>
		public class Automatic : SkillBase
		{
			//クウラ
			private const string TARGET_CARD_CHARAID = "クウラ";

			private const int POWER_UP_PARAM = 9000;

			/// <summary>
			/// Set by Start and cleared only by Stop; it marks both that the effect is playing and
			/// that the bonus is applied.
			/// </summary>
			private bool m_IsExecute;

			/// <summary>
			/// 開始プレイヤー
			/// </summary>
			private Player m_CurrentPlayer;

			/// <summary>
			/// 使ったターン
			/// </summary>
			private int m_ExecTurn;

			//=========================================================
			/// <summary>
			/// 生成
			/// </summary>
			public static SkillBase Create()
			{
				return new Automatic();
			}
			
			//=========================================================
			// SkillBase
			//=========================================================
			/// <summary>
			/// スキルタイプを返す
			/// </summary>
			public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.AUTOMATIC; }

			/// <summary>
			/// エフェクト中かどうか
			/// </summary>
			public override bool IsPlayEffect() { return m_IsExecute; }

			//=========================================================
			/// <summary>
			/// 実行
			/// </summary>
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new UnityEngine.Vector3(0,0,0) );
			}

			//=========================================================
			/// <summary>
			/// 実行する
			/// </summary>
			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				if( !m_IsExecute )
				{
					// Only a card in the CHARACTER position can trigger.
					if( Info.Position != CardInfo.POSITION.CHARACTER ){ return false; }

					//どちらかの攻撃でキャラカードが破壊された場合
					if( !IsAttackBreakSkill( state_info, current_player, target_player, current_player.AttackCard ) &&
						!IsSkillBreak( current_player, target_player ) )
					{
						return false;
					}

					//（CL）(SH)クウラがリーダー
					if( !CardTable.IsContainChar( current_player.HeroCard.CharaID, TARGET_CARD_CHARAID ) )
					{
						return false;
					}

					//記録
					m_ExecTurn = state_info.Turn;

					return true;
				}
				else
				{
					//ターン終了かどうか
					if( IsEndTurn( state_info ) || IsEffectExitPos( Info ) )
					{
						// Stop removes the bonus, and false is returned so the skill is not
						// started again.
						Stop();
						return false;
					}
				}
				
				return false;
			}
			
			/// <summary>
			/// スタート
			/// </summary>
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
			{
				m_CurrentPlayer = current_player;

				if( !m_IsExecute )
				{
					m_IsExecute = true;
					return true;
				}
				
				// Start has no effect while the skill is already active, so the bonus cannot be
				// armed twice.
				return false;
			}
			
			//=========================================================
			/// <summary>
			/// 更新処理
			/// </summary>
			public override bool Update( PhaseBase phase, Player current_player, Player target_player )
			{		
				bool is_end = true;
				
				// Applies the bonus and ends in the same call, since true is returned at once.
				CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM );
				
				return is_end;
			}

			//=========================================================
			/// アクティブスキル
			public override void Stop()
			{
				if( m_IsExecute )
				{
					// The bonus is removed from the player saved in Start, and only when it was
					// applied.
					CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM );
					m_IsExecute = false;
				}
			}
			public override void Reset()
			{
				Stop();
			}

			/// <summary>
			/// スキルブレイクが起こったかどうか
			/// </summary>
			private bool IsSkillBreak( Player current_player, Player target_player )
			{
				//カードがスキルブレイクした
				for( int i = 0; i < target_player.EnergyCard.Count; ++i )
				{
					//自分のところ
					CardInfo card = target_player.EnergyCard[i].IsAction( CardInfo.ACT_TYPE.BREAK );
					// A match needs a non-null result from IsAction(BREAK) whose PlayerType equals
					// that of the current player's hero card.
					if( card != null && card.PlayerType == current_player.HeroCard.PlayerType )
					{
						// Only energy cards whose previous position was CHARACTER count.
						if( target_player.EnergyCard[i].PrePosition != CardInfo.POSITION.CHARACTER )
						{
							continue;
						}

						// The returned card must also report a BREAKING action; a match ends the
						// scan with true.
						if( card.IsAction( CardInfo.ACT_TYPE.BREAKING ) != null )
						{
							return true;
						}
					}
				}

				return false;
			}
		}
    }
}
