/*
 * An attack skill that makes the opponent discard one energy card. It then grants a field power-up
 * of POWER_UP_PARAM when the opponent is left at or below the border set in Create. Update runs
 * IN, the pick states and CONNECT_WAITING, using the same log and replay handshake as the other
 * discard skills here. UP then applies the power-up and hands control back through m_DefState
 * without calling Stop. Stop returns the state to IN for the next activation.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0576	//得点減済み
{
	//---------------------------------------------------------------------------
	/*!	
	*	@brief		アタック
	*
	*	@date		2016/02
	*
	*	@attention	特になし
	*/
	//---------------------------------------------------------------------------

	public class Attack : DefaultAttack
	{
		//スキルパラメータ
		public enum SKILL_PARAM_0576
		{
			/// <summary>
			/// Log slots: count at 3, the single index at 4, the random flag at 5.
			/// </summary>
			SELECT_ENERGY_NUM	= 3,	//エネルギーを減らした枚数
			SELECT_ENERGY_INDEX	,	//選択エネルギーindex
			USED_RANDOM			,	//乱数使用？
		}
		//手数第一
		private const int	SELECT_NUM		= 1;	//手数の数
		private const int	ENERGY_BORDER	= 3;	//手数の数

		private const int POWER_UP_PARAM	= 10000;

		protected enum STATE
		{
			/// <summary>
			/// IN is the first member, so a new instance starts here without explicit
			/// initialisation.
			/// </summary>
			IN,		//初期化段階 .開始時とアップ後に初期化 
			ENERGY_TO_DROP,
			TIME_OUT_AFTER,
			CONNECT_WAITING,
			UP,
		}

		private enum USED_RANDOM
		{
			NO,
			YES,
		}

		private STATE m_State;
		private EnergyToDrop m_EnergyToDrop = new EnergyToDrop();

		//---------------------------------------------------------------------
		// 生成
		//---------------------------------------------------------------------
		public Attack() : base()
		{
		}

		public static SkillBase Create()
		{
			Attack skill = new Attack();
			// ENERGY_BORDER is the energy border that UP compares against as
			// m_EnergyBorder. The other slots follow DefaultAttack.SetParam.
			skill.SetParam( 0, POWER_UP_PARAM, TARGET_TYPE.NONE, ENERGY_BORDER, DRAW_TYPE.HAND );
			return skill;
		}

		//-----------------------------------------------------------------------------
		//!ディフェンスのタイミングのチェック
		//-----------------------------------------------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// The activation checks run only while DefState is NONE. After that, the end-type
			// branch decides whether the skill stays live.
			if ( m_DefState == DEF_STATE.NONE )
			{
				// 指定スキル以外は処理しない
				if ( ! IsExecuteAttackSkill( state_info, current_player ) ) return false;

				// 発動のために必要な条件があるか
				if ( !IsEnableSkill( current_player, target_player ) ) return false;

				// 緑カードの場合のみ発動する
				if ( current_player.HeroCard.Color != "2" ) return false;

				// ターゲットタイプ
				switch( m_TargetType )
				{
					case TARGET_TYPE.LEADER:
						if ( ! IsLeaderAttack( current_player, target_player ) )
							return false;
						break;
					case TARGET_TYPE.BATTLE:
						if ( ! IsBattleAttack( current_player, target_player ) )
							return false;
						break;
				}

				m_StateInfo = state_info;
				aip = current_player;
				return true;
			}

			// Returns false only when both the end-type test and the exit-position test fail. Any
			// other end type keeps returning true.
			switch( m_EndType )
			{
				case END_TYPE.BATTLE_END:
					if ( ! IsCurrentBattlePhase( state_info, current_player, null ) && ! IsEffectExitPos( Info ) )
						return false;
					break;
				case END_TYPE.TURN_END:
					if ( ! IsEndTurn( state_info ) && ! IsEffectExitPos( Info ) )
						return false;
					break;
			}

			return true;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool b = false;
			switch (m_State)
			{
			case STATE.IN:
				//エネルギーを減らせるなら
				if (target_player.EnergyCard.Count > 0)
				{
					OpponentSelectIn(current_player, target_player);//カットイン対象プレイヤーを指定する。
					m_EnergyToDrop.TypeClear();//共通エネルギードロップをクリア

					// The active-turn side waits for the other side's log. The other side builds a
					// new SKILL log and picks one card from the target's energy.
					if (IsActiveTurnPlayer(StateInfo, current_player))
					{
						// ターンかけているので通信待ち
						m_State = STATE.CONNECT_WAITING;
					}
					else
					{
						// ロジック側が離席の場合は決定
						PlayLogInfo = new PlayLogInfo(StateInfo);
						PlayLogInfo.LogType		= PlayLogInfo.TYPE.SKILL;

						m_EnergyToDrop.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
						m_EnergyToDrop.SelectCardListFlow.NeedNum = SELECT_NUM;
						m_EnergyToDrop.StartFlow(true, target_player, current_player);
						m_State = STATE.ENERGY_TO_DROP;
					}
				}
				else
				{
					// With no opponent energy the discard is skipped, but UP still checks the
					// border. Example: 0 energies is within a border of 3, so the power-up
					// applies.
					m_State	= STATE.UP;
				}
				break;

			case STATE.ENERGY_TO_DROP:
			case STATE.TIME_OUT_AFTER:
				// The random fallback fires once, on timeout, for the log owner. The selection
				// size of 1 matches SELECT_NUM.
				if( m_State != STATE.TIME_OUT_AFTER
				 && SingletonMonoBehaviour<ChessClock>.Instance.IsTimeOut( target_player.HeroCard.PlayerType )
				 && PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
				{
					//乱数使用フラグの設定
					int[] r = RandomSelectIndex(target_player.EnergyCard.Count,1);
					//乱数で生成したパラメーターを用いて選択カードを配布
					m_EnergyToDrop.SelectCardListFlow.SelectCardClear();
					for (int i = 0; i < SELECT_NUM; i++)
					{
						m_EnergyToDrop.SelectCardListFlow.SetRandomCard(target_player.EnergyCard[r[i]].Card);
					}

					PlayLogInfo.Param[(int)SKILL_PARAM_0576.USED_RANDOM] = (int)USED_RANDOM.YES;
					m_EnergyToDrop.SelectCardListFlow.RandomCardSetFinish();
					m_State = STATE.TIME_OUT_AFTER;
				}
				if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) )
				{
					OpponentSelectEnd(current_player, target_player);
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						int num								= m_EnergyToDrop.m_SelectNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_0576.SELECT_ENERGY_NUM] = num;
						for( int i = 0; i < num; i++ )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0576.SELECT_ENERGY_INDEX + i] = m_EnergyToDrop.m_SelectIndex[i];
						}
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					// Both the picking side and the replaying side reach UP once the flow
					// finishes.
					m_State			= STATE.UP;
				}
				break;

			case STATE.CONNECT_WAITING:
				// 通信相手が降参でエラーがあった時に終了する
				if( !Setting.Instance.m_IsPvp )
				{
					// Outside PvP, each pass queues a zero-count log, so the wait can close
					// without a discard.
					PlayLogInfo				log		= new PlayLogInfo( StateInfo.Clone() );
					log.LogStateInfo.PlayPlayerID	= target_player.Info.ID;
					log.LogType						= PlayLogInfo.TYPE.SKILL;
					log.Param[(int)SKILL_PARAM_0576.SELECT_ENERGY_NUM]		= 0;
					PlayLog.Instance.AddLog( log );
				}
				if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart( target_player.HeroCard.PlayerType );
				}
				PlayLogInfo				pLog		= PlayLog.Instance.GetLog();
				if (pLog != null)
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					if (pLog.LogType == PlayLogInfo.TYPE.SKILL)
					{
						PlayLogInfo = pLog;
						//乱数使用チェック
						if (PlayLogInfo.Param[(int)SKILL_PARAM_0576.USED_RANDOM] == (int)USED_RANDOM.YES)
						{
							// The result is discarded. The call mirrors the deciding side's
							// timeout selection with the same arguments.
							RandomSelectIndex(target_player.EnergyCard.Count, SELECT_NUM);
						}
						int num										= PlayLogInfo.Param[(int)SKILL_PARAM_0576.SELECT_ENERGY_NUM];
						m_EnergyToDrop.m_SelectNum					= num;
						for( int i = 0; i < num; i++ )
						{
							m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0576.SELECT_ENERGY_INDEX + i] );
						}

						m_EnergyToDrop.StartFlow( false, target_player, current_player );
						m_State						= STATE.ENERGY_TO_DROP;
					}
					else
					{
						phase.CommonPlayLogSetting(pLog);
					}
				}
				break;

			case STATE.UP:
				//手数の条件チェック
				m_UpFlag = target_player.EnergyCard.Count <= m_EnergyBorder;

				// Example: the opponent had 4 energies and discarded 1, leaving 3, which is within
				// the border of 3, so aip gets +10000. With 5 before, 4 remain and there is no
				// power-up.
				if ( m_UpParam > 0 && m_UpFlag )
				{
					CommonFieldPowerUp( aip, m_UpParam );
				}

				// Stopはせずに終了
				m_DefState = DEF_STATE.UP_WAITING;
				// UP returns true on its first pass. The state stays UP until Stop resets it to
				// IN.
				b = true;
				break;
			}

			return b;
		}
		public override void Stop()
		{
			// Going back to IN before base.Stop makes the next activation start with a fresh
			// discard.
			m_State = STATE.IN;
			base.Stop();
		}
	}
}
