/*
 * Runs an activated skill as a state machine driven by repeated Update calls during the battle or
 * defense phase. Once the card is at the hero position and its owner holds at least two energy
 * cards, Start chooses between two paths. If the log belongs to the local player, the player picks
 * the cards interactively; otherwise the choice is replayed from the play log. Both paths send two
 * energy cards to the drop area and then raise power by 5000 plus 5000 per character the owner has
 * on the field. The raise stays while the state is EXEC, and PowerUpReset takes it back at most
 * once.
 */
using UnityEngine;
using System;

namespace Battle.Skill_0511
{
	public class Activated_Battle : SkillBase
	{
		// 効果テキスト
		// バトルフェイズ中１回：

		// このキャラクターの上に置いてあるカード２枚をドロップに置く。

		// 【このキャラクターのパワー上昇】
		// ・上昇値：5000
		// ・条件：自分の場にいるキャラクターの数 [Ｎ] の値
		// ・対象：このキャラクター

		private const int SELECT_NUM		= 2;
		private const int POWER_UP_PARAM	= 5000;
		private const int RISE_UP_PARAM		= 5000;

		public enum SKILL_PARAM_0511
		{
			/// <summary>
			/// Play-log parameter slots holding the two chosen energy-list indices; the replay path
			/// reads slot 3 + i for i = 0 and 1.
			/// </summary>
			SELECT_ENERGY_INDEX		= 3,
			SELECT_ENERGY_INDEX_2	= 4,
		}

		private enum STATE
		{
			NONE,

			CONNECT_WAITING,
			CONNECT_MOVE,
			SELECT_IN,
			SELECT,
			ENERGY_DROP,
			UP_PARAM,
			EXEC,
			END,
		}
		/// <summary>
		/// NONE means idle; any other value makes IsRunning true and stops IsExecute and Start from
		/// setting the skill up again.
		/// </summary>
		private STATE				m_State;
		private Player				m_CurrentPlayer;
		private Player				m_TargetPlayer;

		/// <summary>
		/// Stores the exact amount added in UP_PARAM, so PowerUpReset removes the same amount even
		/// if the character count has changed since.
		/// </summary>
		private int					m_TotalPowerUp;

		/// <summary>
		/// In the replay path this is the last valid card moved, which CONNECT_MOVE watches; it
		/// stays null if both logged indices are out of range.
		/// </summary>
		private Card				m_SelectCard;
		//--------------------------------------------------------
		// C o n s t r u c t o r
		//--------------------------------------------------------
		public Activated_Battle() : base()
		{
		}
		// スキルインスタンスの作成
		public static SkillBase Create()
		{
			return ( new Activated_Battle() );
		}

		// スキルの種類を返す
		public override SKILL_TYPE GetSkillType()
		{
			return ( SKILL_TYPE.ACTIVATED_BATTLE );
		}

		//--------------------------------------------------------
		// エフェクトを発生しているか
		//--------------------------------------------------------
		public override bool IsPlayEffect()
		{
			// The effect plays only while entering the interactive selection or just before
			// replaying a logged use.
			return( m_State == STATE.SELECT_IN ||
					m_State == STATE.CONNECT_WAITING );
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play
			(
				EffectManager.EFFECT.SKILL_EXEC,
				Card.gameObject,
				Card.GetCardEffectRot()
			);
		}

		//--------------------------------------------------------
		// スキルを発動中か
		//--------------------------------------------------------
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )
			{
				return true;
			}

			return false;
		}

		// スキルを発動できるか
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				if( ! IsEnableSkill( current_player, target_player ) )
				{
					return( SetReady( false ) );
				}

				if( state_info.Phase != StateInfo.PHASE.BATTLE &&
					state_info.Phase != StateInfo.PHASE.DEFENSE )
				{
					return ( SetReady( false ) );
				}

				// In the defense phase the opponent is the turn player, so the turn check uses
				// target_player there and current_player in the battle phase.
				if( state_info.Phase != StateInfo.PHASE.DEFENSE )
				{
					if( ! IsCurrentTurn( state_info, current_player ) )
					{
						return ( SetReady( false ) );
					}
				}
				else
				{
					if( ! IsCurrentTurn( state_info, target_player ) )
					{
						return ( SetReady( false ) );
					}
				}

				if( Info.Position != CardInfo.POSITION.HERO )
				{
					return ( SetReady( false ) );
				}

				// Both paths move exactly SELECT_NUM energy cards, so fewer than two makes the
				// skill unavailable.
				if( current_player.EnergyCard.Count < SELECT_NUM )
				{
					return ( SetReady( false ) );
				}

				return( SetReady( true ) );
			}

			// Reached only while the skill is running: a boost still in EXEC is removed here and
			// the state moves to END.
			if( IsCurrentBattlePhase( state_info, current_player ) )
			{
				PowerUpReset();
			}

			// Until the turn ends, a running or finished skill reports not ready; at turn end it
			// returns true without calling SetReady.
			if( ! IsEndTurn( state_info ) )
			{
				return ( SetReady( false ) );
			}

			return( true );
		} 

		// スキルの開始
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer		= current_player;
			m_TargetPlayer		= target_player;

			if( m_State == STATE.NONE )
			{
				SetReady( false );

				PlayLogInfo				= log;
				// A log owned by the local player leads to interactive selection; any other log is
				// replayed from its stored indices.
				m_State					= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ? STATE.SELECT_IN : STATE.CONNECT_WAITING;

				return( true );
			}

			// Starting a skill that is already running stops it, which also removes any active
			// boost, and reports failure.
			Stop();
			return( false );
		}
		
		// スキル更新
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool			is_end			= false;
			switch( m_State )
			{
			case STATE.CONNECT_WAITING:
				m_SelectCard				= null;
				for( int i=0; i<SELECT_NUM; i++ )
				{
					int		index			= PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_ENERGY_INDEX + i];
					// Indices outside the energy list are skipped, so a bad log entry moves fewer
					// cards instead of throwing.
					if( index < 0 || index >= current_player.EnergyCard.Count )
					{
						continue;
					}
					m_SelectCard			= current_player.EnergyCard[index].Card;

					m_SelectCard.Info.Position		= CardInfo.POSITION.DROP;
 			        // Adding i gives the two cards consecutive drop slots; with 6 cards already in
 			        // the drop, they get 6 and 7.
 			        m_SelectCard.Info.PosIndex		= current_player.DropCard.Count + i;

					m_SelectCard.Info.SetState( CardInfo.STATE.CONTROL, false );
					m_SelectCard.Info.SetState( CardInfo.STATE.HIDE, false );
					m_SelectCard.Info.SetState( CardInfo.STATE.MOVE, true );
				}

				m_State					= STATE.CONNECT_MOVE;
				break;
			case STATE.CONNECT_MOVE:
				// Waits only on the last card moved; if none was moved, it goes straight on to
				// ENERGY_DROP.
				if( m_SelectCard != null && m_SelectCard.Info.IsState( CardInfo.STATE.MOVE ) )
				{
					break;
				}
				m_State				= STATE.ENERGY_DROP;
				break;

			case STATE.SELECT_IN:
				Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Drop" ) );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

				Field.Instance.m_SelectCardListFlow.TypeClear();
				Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
				Field.Instance.m_SelectCardListFlow.NeedNum			= SELECT_NUM;
				Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY, null );
				Field.Instance.m_HandScrollList.End();

				m_State				= STATE.SELECT;
				break;

			case STATE.SELECT:
				if( Field.Instance.m_SelectCardListFlow.Update() )
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					// The chosen indices are written into the log before AddLog, so the opponent's
					// replay can read them in CONNECT_WAITING; ENERGY_DROP is set only when this
					// callback runs.
					Field.Instance.m_SelectCardListFlow.OutDrop( delegate()
					{
					    if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					    {
						    for( int i=0; i< SELECT_NUM; i++ )
						    {
							    m_SelectCard			= Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
							    PlayLogInfo.Param[(int)SKILL_PARAM_0511.SELECT_ENERGY_INDEX + i] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex( i );
						    }

						    PlayLog.Instance.AddLog( PlayLogInfo );
  						}

					    m_State					= STATE.ENERGY_DROP;
  					} );
				}
				break;

			case STATE.ENERGY_DROP:
				// The lists are rebuilt from each card's Position, and the UI counts are read only
				// after both calls.
				int move_num			= current_player.AppendList( current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP );
				int	num					= current_player.TrimList(  current_player.EnergyCard, CardInfo.POSITION.ENERGY );

				Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, Info.PlayerType );
				Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );

				m_State					= STATE.UP_PARAM;
				break;

			case STATE.UP_PARAM:
				// With three characters on the field this gives 5000 + 3 × 5000 = 20000.
				m_TotalPowerUp			= POWER_UP_PARAM + current_player.CharacterCard.Count * RISE_UP_PARAM;
				BattleFieldPowerUp( StateInfo, m_CurrentPlayer, m_TargetPlayer, m_TotalPowerUp );

				m_State					= STATE.EXEC;
				break;

			case STATE.EXEC:
			case STATE.END:
				is_end					= true;
				break;

			}

			return( is_end );
		}

		// スキル停止
		public override void Stop()
		{
			PowerUpReset();
			m_State					= STATE.NONE;
		}

		// リセット
		public override void Reset()
		{
			Stop();
		}
		private void PowerUpReset()
		{
			// The EXEC check makes the removal happen at most once, because the state moves to END
			// right after.
			if( m_State == STATE.EXEC )
			{
				BattleFieldPowerDown( StateInfo, m_CurrentPlayer, m_TargetPlayer, m_TotalPowerUp );
				m_TotalPowerUp		= 0;
				m_State				= STATE.END;
			}
		}
	}
}
