/*
 * Runs a main-phase activated skill for a card in the HERO position. When the opponent has a
 * character at or below 12000 power, the player picks one to break; if the chosen card ends in
 * energy with cost 2 or more, the current player gets a 5000 field power-up. IsExecute gates the
 * start and later reports turn end. Start sets up the log and break flow. Update moves FADE →
 * BATTLE_BREAK → POWER_UP → EXEC. Stop removes the power only when m_IsPowerUp records that it was
 * applied.
 */
using UnityEngine;
using Battle;
namespace Battle.Skill_0538
{
	public class Activated : SkillBase
	{
		/// <summary>
		/// Index into PlayLogInfo.Param where the chosen break target is stored, so the other side
		/// can replay the same choice.
		/// </summary>
		public enum SKILL_PARAM_0538
		{
			SELECT_BREAK_INDEX		= 3,
		}
		
		public const int						BREAK_NUM = 1;
		/// <summary>
		/// Inclusive limit: a character with power 12000 can be targeted, one with 12001 cannot.
		/// </summary>
		public const int						TARGET_POWER_BORDER = 12000;
		/// <summary>
		/// Minimum cost of the broken card for the power-up to apply, checked after the break flow
		/// ends.
		/// </summary>
		public const int						TARGET_COST_BORDER = 2;
		public const int						POWER_UP_PARAM = 5000;
		
		public enum STATE
		{
			NONE,

			FADE,
			BATTLE_BREAK,
			POWER_UP,

			EXEC,
		}

		STATE					m_State;
		Player					m_CurrentPlayer;
		bool					m_IsPowerUp;				// true= スキルの力を得ている
		int						m_SelectIndex;				// 破壊選択

		TargetCharaToBreak		m_TargetCharaToBreak = new TargetCharaToBreak();

		//==========================================================
		//
		// 公開メソッド
		//
		//==========================================================
		public Activated()
		{

		}

		public static new SkillBase Create()
		{
			return new Activated();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0 );
		}
		
		public override bool IsPlayEffect()
		{
			return false;
		}

		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )		return true;
			
			return false;
		}

		/// <summary>
		/// While idle, each failed check also clears the ready flag through SetReady. Once running,
		/// it returns true only at turn end, so the following Start call reaches Stop and undoes
		/// the power-up.
		/// </summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				// 実行可能バトルフラグがたっていなければ抜ける
				if( !IsEnableSkill( current_player, target_player ) )		return ( SetReady( false ) );
				if( state_info.Phase != StateInfo.PHASE.MAIN )				return ( SetReady( false ) );
				if( !IsCurrentTurn( state_info, current_player ) )			return ( SetReady( false ) );

				if( Card.Info.Position != CardInfo.POSITION.HERO ) 			return ( SetReady( false ) );

				// One opposing character at or below TARGET_POWER_BORDER is enough to make the
				// skill ready.
				if( target_player.CharacterCard.Count > 0 )
				{
					foreach( CardInfo card in target_player.CharacterCard )
					{
						if( card.Power <= TARGET_POWER_BORDER )
						{
							return ( SetReady( true ) );	// 除去対象がいる
						}
					}
				}

				return ( SetReady( false ) );
			}

			else
			{
				if( !IsEndTurn( state_info ) )		return ( SetReady( false ) );
			}

			return true;
		}

		public override bool Start( Player current_player,
									Player target_player,
									PlayLogInfo log )							// true= 続けて動いて良い
		{
			m_CurrentPlayer = current_player;
			
			if( m_State == STATE.NONE )
			{
				m_IsPowerUp			= false;

				// ログのセットアップ
				PlayLogInfo = log;

				// play_own is true when this side makes the choice. Otherwise the index recorded
				// in the log is loaded before the flow starts, so the flow replays that choice.
				bool	play_own = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

				if( !play_own )
				{
					m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[ (int)SKILL_PARAM_0538.SELECT_BREAK_INDEX ];
				}
				
				// Starts a break flow for BREAK_NUM (1) card, with the ENERGY position passed as
				// the destination argument.
				m_TargetCharaToBreak.StartFlow( play_own, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
				SetReady( false );
			
				m_State = STATE.FADE;
				return true;
			}
			
			Stop();
			return false;
		}
		
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool		ret = false;
			
			switch( m_State )
			{
			case STATE.FADE:
				{
					// Targetable characters are raised to the BattleTop layer and the rest are
					// dimmed, using the same power test as IsExecute.
					Field.Instance.m_FieldUI.FadeIn( 0.4f );
					for( int i = 0; i < target_player.CharacterCard.Count; i++ )
					{
						CardInfo	card = target_player.CharacterCard[i];
						if( card.Power <= TARGET_POWER_BORDER )
						{
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
						}
						else
						{
							target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true );
						}
					}
					Field.Instance.m_HandScrollList.End();
					m_State = STATE.BATTLE_BREAK;
				}
				break;

			// 対象選択
			case STATE.BATTLE_BREAK:
				// UpdateFlow returns true once the break selection and its handling are finished.
				// Until then this state repeats each Update.
				if( m_TargetCharaToBreak.UpdateFlow(
						Info, current_player, target_player ) )
				{
					// Only the choosing side writes the index into the log, so a replaying side
					// never re-sends it.
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLogInfo.Param[ (int)SKILL_PARAM_0538.SELECT_BREAK_INDEX ] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					
					Field.Instance.m_FieldUI.FadeOut();
					// Every opposing character is reset to the Default layer and undimmed, whether
					// or not it was highlighted in FADE.
					for( int i = 0; i < target_player.CharacterCard.Count; i++ )
					{
						target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
						target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
					}

					// All three conditions are needed: a selection was made (index >= 0), its cost
					// is at least 2, and the card now sits in ENERGY. For example, a cost-1 card
					// goes straight to EXEC with no power-up.
					if( m_TargetCharaToBreak.m_SelectCharaIndex[0] >= 0 &&
						m_TargetCharaToBreak.m_SelectCard[0].Info.Cost >= TARGET_COST_BORDER &&
						m_TargetCharaToBreak.m_SelectCard[0].Info.Position == CardInfo.POSITION.ENERGY )
					{
						m_State = STATE.POWER_UP;
					}
					else				// 破壊できなかったので抜ける
					{
						m_State = STATE.EXEC;
					}
				}
				break;

			// 自分のパワー強化
			case STATE.POWER_UP:
				// m_IsPowerUp is set next so that Stop knows to call CommonFieldPowerDown with the
				// same amount.
				CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM );
				m_IsPowerUp	= true;
				m_State = STATE.EXEC;
				break;
				
			case STATE.EXEC:
				ret = true;
				break;
			}
			return ( ret );
		}
		
		/// <summary>
		/// Removes the power only if it was added. A skill that ended without the power-up just
		/// returns to NONE.
		/// </summary>
		public override void Stop()
		{
			if( m_IsPowerUp )		// 積んだパワーを戻す予約をしていた
			{
				CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM, null, false );
				m_IsPowerUp = false;
			}
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}
	}
}
