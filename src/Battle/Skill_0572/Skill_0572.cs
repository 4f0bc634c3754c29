/*
 * Defines two halves of one skill. Place runs only after IsExecute has moved it to PLACE_EXEC and
 * Start has moved it to IN. Its Update state machine then makes the opponent discard up to two
 * energy cards. The non-active side picks through an EnergyToDrop flow and logs the indices, while
 * the active side waits for that log and replays it. A chess-clock timeout replaces the pick with
 * random cards. Attack activates only when the opponent holds at most ENERGY_BORDER energy cards,
 * and two flags track its activation until Stop or the end-type check clears them.
 */
using System;
using System.Linq;

namespace Battle.Skill_0572	// 得点減済
{
	public class Place : DefaultPlace
	{
		/// <summary>
		/// Log slots start at 3. With two cards chosen, the count goes in Param[3], the indices in
		/// Param[4] and Param[5], and the random flag in Param[6].
		/// </summary>
		public enum SKILL_PARAM_0572
		{
			SELECT_ENERGY_NUM	= 3,	//エネルギーを減らした枚数
			SELECT_ENERGY_INDEX_1	,	//選択エネルギーindex1
			SELECT_ENERGY_INDEX_2	,	//選択エネルギーindex2
			USED_RANDOM		,	//乱数使用？
		}

		enum STATE
		{
			NONE				,

			// プレイ
			PLACE				,	//コマンドプレイ
			PLACE_EXEC			,	//コマンド実行

			// Start関数内の状態
			IN						,
			CONNECT_WAITING		,	//通信待ち

			// Update関数内の状態
			ENERGY_TO_DROP			,	//エネルギードロップ選択

			// タイムアウト関連
			TIME_OUT_AFTER		,	//タイムアウト後の処理

			// 終了
			END					,
		}

		enum USED_RANDOM
		{
			NO,
			YES,
		}

		/// <summary>
		/// Starts at NONE. IsExecute and Start advance it, Update drives it to END, and Stop or
		/// Reset bring it back to NONE.
		/// </summary>
		STATE		m_State;
		/// <summary>
		/// Set in Start and read by IsSkillExecute, so Start must run before IsSkillExecute is
		/// asked.
		/// </summary>
		Player		m_CurrentPlayer;
		/// <summary>
		/// Upper bound on discards. GetSelectAbleNum lowers it to the opponent's energy count when
		/// that is smaller.
		/// </summary>
		int			SELECT_NUM = 2;
		/// <summary>
		/// One flow serves both the local pick and the replayed pick. The IN state clears it with
		/// TypeClear before each activation.
		/// </summary>
		EnergyToDrop		m_EnergyToDrop	= new EnergyToDrop();
		//---------------------------------------------------------------------
		// 生成
		//---------------------------------------------------------------------
		public Place() : base()
		{
		}

		public static SkillBase Create()
		{
			return new Place();
		}

		//---------------------------------------------------------------------
		// スキル発動可能
		//---------------------------------------------------------------------
		protected override bool IsSkillExecute()
		{
			// 指定スキル以外は処理しない
			if ( ! IsPlaceSkill( StateInfo ) ) return false;

			// 緑カードの場合のみ発動する
			if ( m_CurrentPlayer.HeroCard.Color != "2" ) return false;

			return true;
		}

		//---------------------------------------------------------------------
		// 演出状態か
		//---------------------------------------------------------------------
		protected override bool IsPlayEffectState()
		{
			// True from the first state change onward. This includes the PLACE state that is left
			// behind when the color check fails.
			return m_State != STATE.NONE;
		}

		//---------------------------------------------------------------------
		//!ディフェンスのタイミングのチェック
		//---------------------------------------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Only a fresh NONE state runs the checks. PLACE_EXEC keeps answering true until Start
			// moves on, and every other state answers false.
			if ( m_State == STATE.NONE )
			{
				// 指定スキル以外は処理しない
				if ( ! IsPlaceSkill( state_info ) ) return false;

				// Set before the color check. A failed color check therefore leaves the state at
				// PLACE, and later calls fall to the final else and return false until Stop or
				// Reset restores NONE.
				m_State	= STATE.PLACE;

				// 緑カードの場合のみ発動する
				if ( current_player.HeroCard.Color != "2" ) return false;

				m_State	= STATE.PLACE_EXEC;

				return true;
			}
			else if ( m_State == STATE.PLACE_EXEC )
				return true;
			else
				return false;
		}

		//---------------------------------------------------------------------
		//!スキルの開始関数
		//!@param[in] current_player	発動プレイヤー
		//!@param[in] target_player		ターゲットプレイヤー
		//!@param[in] log				リプレイログ情報（参照渡し：出力）
		//---------------------------------------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer		= current_player;

			// Start succeeds only after IsExecute has reached PLACE_EXEC. m_CurrentPlayer is
			// stored either way.
			if ( m_State == STATE.PLACE_EXEC )
			{
				m_State	= STATE.IN;
				return true;
			}

			return false;
		}

		//---------------------------------------------------------------------
		//!スキルの更新関数
		//!@param[in] current_player	発動プレイヤー
		//!@param[in] target_player		ターゲットプレイヤー
		//!@param[in] log				リプレイログ情報（参照渡し：入力）
		//!@return 終了したかどうか
		//---------------------------------------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool b = false;
			switch( m_State )
			{
			// With no opponent energy the skill goes straight to END, and the next Update returns
			// true.
			case STATE.IN:
				// エネルギー減らす
				if (target_player.EnergyCard.Count > 0)
				{
					OpponentSelectIn(current_player, target_player);//カットイン対象プレイヤーを指定する。

					m_EnergyToDrop.TypeClear();	//共通エネルギードロップをクリア
					// The active-turn side does not pick; it waits in CONNECT_WAITING for the
					// other side's log. The other side builds a new SKILL log and opens the pick
					// over the target player's energy.
					if( IsActiveTurnPlayer( StateInfo, current_player ) )
					{
						// ターンかけているので通信待ち
						m_State		= STATE.CONNECT_WAITING;
					}
					else
					{
						// ロジック側が離席の場合は決定
						PlayLogInfo = new PlayLogInfo(StateInfo);
						PlayLogInfo.LogType		= PlayLogInfo.TYPE.SKILL;

						m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
						// Example: with one energy card the pick needs 1 card, with five it needs
						// 2.
						m_EnergyToDrop.SelectCardListFlow.NeedNum = GetSelectAbleNum(target_player);
						m_EnergyToDrop.StartFlow( true, target_player, current_player );
						m_State	= STATE.ENERGY_TO_DROP;
					}
				}
				else
				{
					m_State = STATE.END;
				}
				break;

			case STATE.ENERGY_TO_DROP:
			case STATE.TIME_OUT_AFTER:
				// The random branch runs at most once per pick. It fires only from ENERGY_TO_DROP,
				// when the target's clock has run out and this side owns the log. It then switches
				// to TIME_OUT_AFTER, where only UpdateFlow keeps running until the flow finishes.
				if( m_State != STATE.TIME_OUT_AFTER
				 && SingletonMonoBehaviour<ChessClock>.Instance.IsTimeOut( target_player.HeroCard.PlayerType )
				 && PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
				{
					//乱数使用フラグの設定
					int[] r=RandomSelectIndex(target_player.EnergyCard.Count,GetSelectAbleNum(target_player));
					//乱数で生成したパラメーターを用いて選択カードを配布

					m_EnergyToDrop.SelectCardListFlow.SelectCardClear();
					for (int i = 0; i < GetSelectAbleNum(target_player); i++)
					{
						m_EnergyToDrop.SelectCardListFlow.SetRandomCard(target_player.EnergyCard[r[i]].Card);
					}

					// Recorded so that the waiting side makes the same RandomSelectIndex call when
					// it replays this log.
					PlayLogInfo.Param[(int)SKILL_PARAM_0572.USED_RANDOM]=(int)USED_RANDOM.YES;
					m_EnergyToDrop.SelectCardListFlow.RandomCardSetFinish();
					m_State = STATE.TIME_OUT_AFTER;
				}
				// When the flow finishes, only the side that owns the log writes the count and
				// indices. Both sides then move to END.
				if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) )
				{
					OpponentSelectEnd(current_player, target_player);
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						int num								= m_EnergyToDrop.m_SelectNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_0572.SELECT_ENERGY_NUM] = num;
						for( int i = 0; i < num; i++ )
						{
							// Example: two picks at energy indices 0 and 2 are written as
							// Param[3]=2, Param[4]=0 and Param[5]=2.
							PlayLogInfo.Param[(int)SKILL_PARAM_0572.SELECT_ENERGY_INDEX_1 + i] = m_EnergyToDrop.m_SelectIndex[i];
						}
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					m_State			= STATE.END;
				}
				break;

			case STATE.CONNECT_WAITING:
				// 通信相手が降参でエラーがあった時に終了する
				if( !Setting.Instance.m_IsPvp )
				{
					// Outside PvP, each pass queues a SKILL log with a zero count. GetLog below
					// can then close the wait with no discards.
					PlayLogInfo				log		= new PlayLogInfo( StateInfo.Clone() );
					log.LogStateInfo.PlayPlayerID	= target_player.Info.ID;
					log.LogType						= PlayLogInfo.TYPE.SKILL;
					log.Param[(int)SKILL_PARAM_0572.SELECT_ENERGY_NUM]		= 0;
					PlayLog.Instance.AddLog( log );
				}
				// The clock is started for the target only when it is stopped, so repeated passes
				// do not restart it. It is stopped again once any log arrives.
				if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart( target_player.HeroCard.PlayerType );
				}
				PlayLogInfo				pLog		= PlayLog.Instance.GetLog();
				if (pLog != null)
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					// A log of another type goes to the phase's common handling, and the wait
					// continues on later passes.
					if (pLog.LogType == PlayLogInfo.TYPE.SKILL)
					{
						PlayLogInfo = pLog;
						//乱数使用チェック
						if(PlayLogInfo.Param[(int)SKILL_PARAM_0572.USED_RANDOM]==(int)USED_RANDOM.YES)
						{
							// The result is discarded. The call repeats the selection the deciding
							// side made on timeout, with the same arguments.
							RandomSelectIndex(target_player.EnergyCard.Count, GetSelectAbleNum(target_player));
						}
						int num										= PlayLogInfo.Param[(int)SKILL_PARAM_0572.SELECT_ENERGY_NUM];
						m_EnergyToDrop.m_SelectNum					= num;
						for( int i = 0; i < num; i++ )
						{
							m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0572.SELECT_ENERGY_INDEX_1 + i] );
						}

						// false is the value used on every path that preloads indices from a
						// received log. true is used where this side picks.
						m_EnergyToDrop.StartFlow( false, target_player, current_player );
						m_State						= STATE.ENERGY_TO_DROP;
					}
					else
					{
						phase.CommonPlayLogSetting(pLog);
					}
				}
				break;

			case STATE.END:
				b = true;
				break;
			}
			return b;
		}

		//---------------------------------------------------------------------
		//!スキルの停止関数
		//---------------------------------------------------------------------
		public override void Stop()
		{
			// Going back to NONE lets IsExecute run its checks again. Reset does the same through
			// this method.
			m_State		= STATE.NONE;
		}

		//---------------------------------------------------------------------
		//!スキルのリセット関数
		//---------------------------------------------------------------------
		public override void Reset()
		{
			Stop();
		}

		//---------------------------------------------------------------------
		//!スキル終了設定関数
		//----------------------------------------------------------------------
		public override void AlreadyDone()
		{
			// Jumps to END, so the next Update returns true without any discard.
			m_State = STATE.END;
		}

		int GetSelectAbleNum(Player target_player)
		{
			// Example: 1 energy card gives 1, and 2 or more give SELECT_NUM, which is 2.
			return target_player.EnergyCard.Count < SELECT_NUM ?
				target_player.EnergyCard.Count :
				SELECT_NUM;
		}
	}

	/// <summary>
	/// Attack skill gated on the opponent's energy count. Its draw and power values reach
	/// DefaultAttack through SetParam in Create.
	/// </summary>
	public class Attack : DefaultAttack
	{
		private const int DRAW_PARAM	= 1;
		private const int POWER_UP_PARAM	= 3000;
		//手数第一
		private const int	ENERGY_BORDER	= 3;	//手数の数

		//---------------------------------------------------------------------
		// 生成
		//---------------------------------------------------------------------
		public Attack() : base()
		{
		}

		public static SkillBase Create()
		{
			Attack skill = new Attack();
			// The fourth slot is 0 here. The energy limit is checked in IsExecute against
			// ENERGY_BORDER instead.
			skill.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND );
			return skill;
		}

		//-----------------------------------------------------------------------------
		//!ディフェンスのタイミングのチェック
		//-----------------------------------------------------------------------------
		private bool m_IsAttackDone		= false;
		private bool m_IsExecute		= false;
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if ( m_DefState == DEF_STATE.NONE && ! m_IsAttackDone )
			{
				// 指定スキル以外は処理しない
				if ( ! IsExecuteAttackSkill( state_info, current_player ) ) return false;

				// 発動のために必要な条件があるか
				if ( !IsEnableSkill( current_player, target_player ) ) return false;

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

				// Set before the energy test, so a rejected attack is not evaluated again until
				// the end-type branch below or Stop clears the flag. Example: 4 opponent energies
				// reject, and 3 or fewer accept.
				m_IsAttackDone	= true;

				// With more than ENERGY_BORDER opponent energy cards, the skill does not activate.
				if (target_player.EnergyCard.Count > ENERGY_BORDER)
				{//発動条件ではないので、終了
					return false;
				}

				m_IsExecute				= true;
				m_StateInfo = state_info;
				aip = current_player;//!<@brief 下部共通演出で使用
				return true;
			}
			else if ( m_DefState == DEF_STATE.NONE && m_IsExecute )
			{
				if ( IsEffectExitPos( Info ) )
				{
					Stop();
					return false;
				}
				return true;
			}

			// Reached after a rejected evaluation or once DefState has left NONE. While the
			// end-type test fails, false is returned and the flags stay set. An end type other
			// than the two listed passes straight through.
			switch( m_EndType )
			{
				case END_TYPE.BATTLE_END:
					if ( ! IsCurrentBattlePhase( state_info, current_player, null ) )
						return false;
					break;
				case END_TYPE.TURN_END:
					if ( ! IsEndTurn( state_info ) )
						return false;
					break;
			}

			// 終了
			if ( m_DefState == DEF_STATE.NONE )
			{
				m_IsAttackDone	= false;
				m_IsExecute				= false;
				return false;
			}
			return true;
		}

		public override void Stop()
		{
			m_IsAttackDone	= false;
			m_IsExecute		= false;
			// Both flags are cleared so that the next IsExecute evaluates from scratch.
			base.Stop();
		}
	}
}
