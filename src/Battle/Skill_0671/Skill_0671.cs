/*
 * Defines four skills. The automatic skill makes the opponent put up to two energy cards into the
 * drop. The activated battle skill puts two of the user's own energy cards and then up to two of
 * the opponent's into the drop, and the attack skill applies its power-up only when the user has
 * more energy than the opponent. The automatic and activated skills are state machines advanced by
 * Update: the choosing side runs an EnergyToDrop flow and writes the picks into PlayLogInfo.Param,
 * while the other side waits in CONNECT_WAITING, reads the next log from PlayLog and replays the
 * same indices. When the opponent's chess clock runs out, random picks replace their choice and
 * the log is flagged so the waiting side repeats the random call.
 */
using UnityEngine;

namespace Battle.Skill_0671
{
	/// <summary>
	/// スキル実装クラス(自動:相手のエナジー2枚をドロップに置く)
	/// </summary>
	public class Automatic : Battle.Skill_0594.AutomaticCoopWait
	{
		/// <summary>
		/// Upper limit on picks; GetSelectAbleNum lowers it to the opponent's energy count, so one
		/// opponent energy gives one pick.
		/// </summary>
		private const int SELECT_ENERGY_NUM = 2;        //エナジーから選択する数

		/// <summary>
		/// Log slots: 3 holds the pick count, 4 and 5 the picked indices, and 6 the random flag.
		/// </summary>
		public enum SKILL_PARAM_0671						//スキルパラメータ
		{
			SELECT_ENERGY_NUM = 3,      //選択したエナジーの枚数
			SELECT_ENERGY_INDEX_1,		//エナジーから選んだカードのインデックス 1枚目
			SELECT_ENERGY_INDEX_2,		//エナジーから選んだカードのインデックス 2枚目
			USED_RANDOM,                //操作時間制限超えたかどうか
		}

        /// <summary>
        /// Values written to and compared against the USED_RANDOM log slot.
        /// </summary>
        public enum USED_RANDOM
        {
            NO,
            YES
        };

		/// <summary>
		/// 処理状態
		/// </summary>
		private enum STATE
		{
			/// <summary>
			/// IN waits and branches; ENERGY_TO_DROP and TIME_OUT_AFTER run the local pick;
			/// CONNECT_WAITING replays the opponent's logged pick; EXEC ends the skill.
			/// </summary>
			NONE,
			IN,
			ENERGY_TO_DROP,
			TIME_OUT_AFTER,
			CONNECT_WAITING,
			EXEC,
		}

		private STATE m_State = STATE.NONE;	//状態
		/// <summary>
		/// One flow is reused across runs; TypeClear is called on it in IN before each pick is set
		/// up.
		/// </summary>
		private EnergyToDrop m_EnergyToDrop = new EnergyToDrop();	//エナジー→ドロップ制御用

		/// <summary>
		/// 生成
		/// </summary>
		/// <returns></returns>
		public static SkillBase Create()
		{
			var skill = new Automatic();
			return skill;
		}

		/// <summary>
		/// スキルタイプ取得
		/// </summary>
		/// <returns></returns>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}

		/// <summary>
		/// スキル演出再生
		/// </summary>
		public override bool IsPlayEffect()
		{
			// The skill effect is requested only while the state is IN.
			return m_State == STATE.IN;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0.0f,0.0f,0.0f), 0.0f);
		}

		/// <summary>
		/// スキルを実行するかどうか
		/// </summary>
		/// <param name="state_info"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns></returns>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player)
		{
			// 待機状態
			if (m_State == STATE.NONE)
			{
				// While idle the skill is offered whenever IsEnableSkill allows it, and once
				// started IsExecute always returns false.
				if (!IsEnableSkill(current_player, target_player))
				{
					return false;
				}

                return true;
			}

			return false;
		}

		/// <summary>
		/// スキル開始
		/// </summary>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <param name="log"></param>
		/// <returns>成功すればtrue、失敗したらfalse</returns>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if (m_State == STATE.NONE)
			{
				ResetTime();

				m_State = STATE.IN;
				return true;
			}
			
			Stop();
			return false;
		}
		
		/// <summary>
		/// スキル実行
		/// </summary>
		/// <param name="phase"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns></returns>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			switch (m_State)
			{
				case STATE.IN:
					// On the active turn player's side the skill stays in IN, counting time, until
					// IsWaitComplete passes for SELECT_ENERGY_NUM; only then does it go on.
					if ( IsActiveTurnPlayer( StateInfo, current_player ) )
					{
						if( !IsWaitComplete( SELECT_ENERGY_NUM ) )
						{
							CountTime();
							break;
						}
						else
						{
							CountStop();
						}
					}

					// With no opponent energy there is nothing to pick, so the skill goes straight
					// to EXEC.
					if (target_player.EnergyCard.Count > 0)
					{
						OpponentSelectIn(current_player, target_player, true);
						// PlayLogInfo is cleared and filled again later, with a new log on the
						// picking side or with the received log in CONNECT_WAITING.
						PlayLogInfo = null; 

						m_EnergyToDrop.TypeClear();
						// The active turn player's side does not pick and waits for the opponent's
						// log; the other side builds a new SKILL log and starts a pick on
						// target_player's energy with NeedNum set by GetSelectAbleNum.
						if (IsActiveTurnPlayer(StateInfo, current_player))
						{
							m_State = STATE.CONNECT_WAITING;
						}
						else
						{
							PlayLogInfo = new PlayLogInfo( StateInfo );
							PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
							m_EnergyToDrop.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
							m_EnergyToDrop.SelectCardListFlow.NeedNum = GetSelectAbleNum(target_player);
							m_EnergyToDrop.StartFlow(true, target_player, current_player);
							m_State = STATE.ENERGY_TO_DROP;
						}
					}
					else
					{
						m_State = STATE.EXEC;
					}
					break;

				case STATE.ENERGY_TO_DROP:
				case STATE.TIME_OUT_AFTER:
					// The timeout branch fires at most once, since TIME_OUT_AFTER skips it, and
					// only on the side that writes the log and only when target_player's clock has
					// run out.
					if( m_State != STATE.TIME_OUT_AFTER && 
						SingletonMonoBehaviour<ChessClock>.Instance.IsTimeOut( target_player.HeroCard.PlayerType ) && 
						PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						// Example: with 3 opponent energy GetSelectAbleNum gives 2, so
						// RandomSelectIndex is asked for 2 of 3 and those cards replace the
						// current selection.
						int[] selected_index = RandomSelectIndex( target_player.EnergyCard.Count, GetSelectAbleNum( target_player ) );

						m_EnergyToDrop.SelectCardListFlow.SelectCardClear();
						for( int i = 0; i < GetSelectAbleNum( target_player ); i ++ )
						{
							m_EnergyToDrop.SelectCardListFlow.SetRandomCard( target_player.EnergyCard[ selected_index[ i ] ].Card );
						}
						// This flag makes the waiting side call RandomSelectIndex with the same
						// arguments when it replays the log.
						PlayLogInfo.Param[ (int)SKILL_PARAM_0671.USED_RANDOM ] = (int)USED_RANDOM.YES;
						m_EnergyToDrop.SelectCardListFlow.RandomCardSetFinish();
						m_State = STATE.TIME_OUT_AFTER;
					}
					// The normal pick and the timed-out pick both end through UpdateFlow, and the
					// log is written only after it reports done.
					if (m_EnergyToDrop.UpdateFlow(phase, StateInfo, Info))
					{
						OpponentSelectEnd(current_player, target_player);
						//Playlog設定
						bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

						if ( is_play_player_log )
						{
							// The count goes to slot 3 and each index to slot 4 + i, so two picks
							// fill slots 4 and 5.
							int select_num = m_EnergyToDrop.m_SelectNum;
							PlayLogInfo.Param[ (int)SKILL_PARAM_0671.SELECT_ENERGY_NUM ] = select_num;
							for ( int i = 0; i < select_num; ++i  )
							{
								PlayLogInfo.Param[ (int)SKILL_PARAM_0671.SELECT_ENERGY_INDEX_1 + i ] = m_EnergyToDrop.m_SelectIndex[ i ];
							}

							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						m_State = STATE.EXEC;
					}
					break;
				case STATE.CONNECT_WAITING:
					if ( IsActiveTurnPlayer( StateInfo, current_player ) )
					{
						// Here the wait is checked with IsWaitComplete(1), one less than the value
						// used in IN.
						if( !IsWaitComplete( SELECT_ENERGY_NUM - 1 ) )
						{
							CountTime();
							break;
						}
						else
						{
							CountStop();
						}
					}

					// Outside PvP a SKILL log for target_player with a count of 0 is added, so
					// GetLog below has a log to return and the replay loop adds no indices.
					if (!Setting.Instance.m_IsPvp)
					{
						PlayLogInfo playlogInfo = new PlayLogInfo(StateInfo.Clone());
						playlogInfo.LogStateInfo.PlayPlayerID = target_player.Info.ID;
						playlogInfo.LogType = PlayLogInfo.TYPE.SKILL;
						playlogInfo.Param[(int)SKILL_PARAM_0671.SELECT_ENERGY_NUM] = 0;
						PlayLog.Instance.AddLog(playlogInfo);
					}

                    // Starts target_player's clock if it is stopped, so the opponent's picking
                    // time is measured while this side waits.
                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(target_player.HeroCard.PlayerType);
                    }
					
					// GetLog is checked every frame, and null means keep waiting in
					// CONNECT_WAITING.
					PlayLogInfo   retLog = PlayLog.Instance.GetLog();

					if (retLog != null)
					{
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						if (retLog.LogType == PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = retLog;
							// RandomSelectIndex is called again with the picking side's arguments;
							// its return value is thrown away because the indices come from the
							// log.
							if( PlayLogInfo.Param[ (int)SKILL_PARAM_0671.USED_RANDOM ] == (int)USED_RANDOM.YES )
							{
								RandomSelectIndex( target_player.EnergyCard.Count, GetSelectAbleNum( target_player ) );
							}
							// Example: a count of 2 with slot 4 = 0 and slot 5 = 3 adds indices 0
							// and 3, which StartFlow(false) then replays.
							int select_num = PlayLogInfo.Param[ (int)SKILL_PARAM_0671.SELECT_ENERGY_NUM ];
							m_EnergyToDrop.m_SelectNum = select_num ;
							for ( int i = 0; i < select_num; ++ i)
							{
								m_EnergyToDrop.AddSelectIndex(PlayLogInfo.Param[ (int)SKILL_PARAM_0671.SELECT_ENERGY_INDEX_1 + i ]);
							}

							m_EnergyToDrop.StartFlow(false, target_player, current_player);
							m_State = STATE.ENERGY_TO_DROP;
						}
						else
						{
							// Logs of any other type go to the phase's common handler, and the
							// skill keeps waiting.
							phase.CommonPlayLogSetting(retLog);
						}
					}
					
					break;
				case STATE.EXEC:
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
			m_State = STATE.NONE;
		}

		/// <summary>
		/// リセット
		/// </summary>
		public override void Reset()
		{
			Stop();
		}

		private int GetSelectAbleNum( Player target_player )
		{
			// Same as min(energy count, 2): 0 energy gives 0, and 5 gives 2.
			return (target_player.EnergyCard.Count < SELECT_ENERGY_NUM) ? target_player.EnergyCard.Count : SELECT_ENERGY_NUM;
		}
	}

	/// <summary>
	/// スキル実装クラス(発動:自分と相手のエナジー2枚ずつをドロップに置く)
	/// </summary>
	public class Activated : SkillBase
	{
		/// <summary>
		/// Fixed count of the user's own energy to pick; IsExecute refuses the skill when fewer are
		/// available.
		/// </summary>
		private const int SELECT_ENERGY_NUM = 2;		//エナジーから選択する数
		private const int SELECT_ENEMY_ENERGY_NUM = 2;  //相手のエナジーから選択する数

		public enum SKILL_PARAM_0671						//スキルパラメータ
		{
			/// <summary>
			/// Log slots: 3 own count, 4 and 5 own indices, 6 enemy count, 7 and 8 enemy indices, 9
			/// random flag.
			/// </summary>
			SELECT_ENERGY_NUM = 3,      //選択したエナジーの枚数
			SELECT_ENERGY_INDEX_1,		//エナジーから選んだカードのインデックス 1枚目
			SELECT_ENERGY_INDEX_2,		//エナジーから選んだカードのインデックス 2枚目
			SELECT_ENEMY_ENERGY_NUM,	//相手の選択したエナジーの枚数
			SELECT_ENEMY_ENERGY_INDEX_1,	//相手のエナジーから選んだカードのインデックス 1枚目
			SELECT_ENEMY_ENERGY_INDEX_2, //相手のエナジーから選んだカードのインデックス 2枚目
			USED_RANDOM,                //操作時間制限超えたかどうか
		}

        public enum USED_RANDOM
        {
            NO,
            YES
        };

		/// <summary>
		/// 処理状態
		/// </summary>
		private enum STATE
		{
			/// <summary>
			/// IN, then ENERGY_TO_DROP, then either CONNECT_WAITING or ENEMY_ENERGY_TO_DROP (with
			/// TIME_OUT_AFTER after a timeout), then END.
			/// </summary>
			NONE,
			IN,
			ENERGY_TO_DROP,
			CONNECT_WAITING,
			ENEMY_ENERGY_TO_DROP,
			TIME_OUT_AFTER,
			END,
		}

		private STATE m_State = STATE.NONE;				//状態
		/// <summary>
		/// Used first, for the user's own two energy cards.
		/// </summary>
		private EnergyToDrop		m_EnergyToDrop = new EnergyToDrop();	//エナジー→ドロップ
		/// <summary>
		/// Used second, for the opponent's energy, either picked locally or replayed from the log.
		/// </summary>
		private EnergyToDrop		m_EnemyEnergyToDrop = new EnergyToDrop();//相手のエナジーからドロップ

		/// <summary>
		/// 生成
		/// </summary>
		/// <returns></returns>
		public static SkillBase Create()
		{
			var skill = new Activated();
			return skill;
		}

		/// <summary>
		/// スキルタイプ取得
		/// </summary>
		/// <returns></returns>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_BATTLE;
		}

		/// <summary>
		/// スキル演出再生
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0.0f);
		}

		public override bool IsPlayEffect()
		{
			return false;
		}

		/// <summary>
		/// スキル実行中
		/// </summary>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns></returns>
		public override bool IsRunning(Player current_player, Player target_player)
		{
			return (m_State != STATE.NONE);
		}

		/// <summary>
		/// スキル実行条件を満たしているかどうか
		/// </summary>
		/// <param name="state_info"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns></returns>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if (m_State == STATE.NONE)
			{
				if (!IsEnableSkill(current_player, target_player))
				{
					return SetReady(false);
				}

				// Allowed only in BATTLE or DEFENSE; in DEFENSE the turn must belong to
				// target_player, and in BATTLE to current_player.
				if ((state_info.Phase != StateInfo.PHASE.BATTLE) && (state_info.Phase != StateInfo.PHASE.DEFENSE))
				{
					return SetReady(false);
				}

				if ( state_info.Phase != StateInfo.PHASE.DEFENSE &&  !IsCurrentTurn(state_info, current_player))
				{
					return SetReady(false);
				}
				else if ( state_info.Phase == StateInfo.PHASE.DEFENSE && !IsCurrentTurn(state_info, target_player))
				{
					return SetReady(false);
				}

				// The card must sit in the HERO position.
				if (Info.Position != CardInfo.POSITION.HERO)
				{
					return SetReady(false);
				}

				// Needs at least 2 own energy, so with 1 the skill is not offered.
				if (current_player.EnergyCard.Count < SELECT_ENERGY_NUM)
				{
					return SetReady(false);
				}

				return SetReady(true);
			}
			else
			{
				// While running, true is returned at the end of the turn; otherwise readiness is
				// cleared.
				if (IsEndTurn(state_info))
				{
					return true;
				}

				return SetReady(false);
			}
		}

		/// <summary>
		/// スキル開始
		/// </summary>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <param name="log"></param>
		/// <returns>成功すればtrue、失敗したらfalse</returns>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if (m_State == STATE.NONE)
			{
				PlayLogInfo = log;
				m_State = STATE.IN;
				SetReady( false );
				return true;
			}

			Stop();
			return false;
		}

		/// <summary>
		/// スキル実行
		/// </summary>
		/// <param name="phase"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns></returns>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			switch(m_State)
			{
				case STATE.IN:
					m_EnergyToDrop.TypeClear();

					// The picking side needs exactly SELECT_ENERGY_NUM cards, while the replaying
					// side loads the logged count and indices into the flow.
					bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

					if ( is_play_player_log )
					{
						m_EnergyToDrop.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
						m_EnergyToDrop.SelectCardListFlow.NeedNum = SELECT_ENERGY_NUM;
					}
					else
					{
						int select_num = PlayLogInfo.Param[ (int)SKILL_PARAM_0671.SELECT_ENERGY_NUM ];
						m_EnergyToDrop.m_SelectNum = select_num ;
						for ( int i = 0; i < select_num; ++ i)
						{
							m_EnergyToDrop.AddSelectIndex(PlayLogInfo.Param[ (int)SKILL_PARAM_0671.SELECT_ENERGY_INDEX_1 + i ]);
						}
					}
					// is_play_player_log tells StartFlow which of the two setups above it was
					// given.
					m_EnergyToDrop.StartFlow(is_play_player_log, current_player, target_player);
					m_State = STATE.ENERGY_TO_DROP;
					break;
					
				case STATE.ENERGY_TO_DROP:
					if (m_EnergyToDrop.UpdateFlow(phase, StateInfo, Info))
					{
						//Playlog設定
						bool is_play_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

						// Own picks go to slots 3 to 5, and this log is added before the
						// opponent's pick begins.
						if ( is_play_log )
						{
							int select_num = m_EnergyToDrop.m_SelectNum;
							PlayLogInfo.Param[ (int)SKILL_PARAM_0671.SELECT_ENERGY_NUM ] = select_num;
							for ( int i = 0; i < select_num; ++i  )
							{
								PlayLogInfo.Param[ (int)SKILL_PARAM_0671.SELECT_ENERGY_INDEX_1 + i ] = m_EnergyToDrop.m_SelectIndex[ i ];
							}

							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						//相手にもエナジーがあるなら選択
						if (target_player.EnergyCard.Count > 0)
						{
							OpponentSelectIn(current_player, target_player, false);
							PlayLogInfo = null; 
							m_EnemyEnergyToDrop.TypeClear();
							// Roles swap for the second pick: the side that chose its own energy
							// now waits for the opponent's log, and the side that replayed the
							// first pick builds a new SKILL log and picks from target_player's
							// energy.
							if ( is_play_log )
							{
								m_State = STATE.CONNECT_WAITING;
							}
							else
							{
								PlayLogInfo = new PlayLogInfo( StateInfo );
								PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
								m_EnemyEnergyToDrop.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
								m_EnemyEnergyToDrop.SelectCardListFlow.NeedNum = GetSelectAbleNum(target_player);
								m_EnemyEnergyToDrop.StartFlow(true, target_player, current_player);
								m_State = STATE.ENEMY_ENERGY_TO_DROP;
							}
						}
						else
						{
							m_State = STATE.END;
						}
					}
					break;

				case STATE.ENEMY_ENERGY_TO_DROP:
				case STATE.TIME_OUT_AFTER:
					// Works like the automatic skill's timeout, but on the enemy flow: it fires at
					// most once, on the logging side, after target_player's clock runs out.
					if( m_State != STATE.TIME_OUT_AFTER && 
						SingletonMonoBehaviour<ChessClock>.Instance.IsTimeOut( target_player.HeroCard.PlayerType ) && 
						PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						int[] selected_index = RandomSelectIndex( target_player.EnergyCard.Count, GetSelectAbleNum( target_player ) );

						m_EnemyEnergyToDrop.SelectCardListFlow.SelectCardClear();
						for( int i = 0; i < GetSelectAbleNum( target_player ); i ++ )
						{
							m_EnemyEnergyToDrop.SelectCardListFlow.SetRandomCard( target_player.EnergyCard[ selected_index[ i ] ].Card );
						}
						PlayLogInfo.Param[ (int)SKILL_PARAM_0671.USED_RANDOM ] = (int)USED_RANDOM.YES;
						m_EnemyEnergyToDrop.SelectCardListFlow.RandomCardSetFinish();
						m_State = STATE.TIME_OUT_AFTER;
					}

					if (m_EnemyEnergyToDrop.UpdateFlow(phase, StateInfo, Info))
					{
						OpponentSelectEnd(current_player, target_player);
						//Playlog設定
						bool is_play_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

						if ( is_play_log )
						{
							// Enemy picks go to slot 6 for the count and slot 7 + i for each
							// index.
							int select_num = m_EnemyEnergyToDrop.m_SelectNum;
							PlayLogInfo.Param[ (int)SKILL_PARAM_0671.SELECT_ENEMY_ENERGY_NUM ] = select_num;
							for ( int i = 0; i < select_num; ++i  )
							{
								PlayLogInfo.Param[ (int)SKILL_PARAM_0671.SELECT_ENEMY_ENERGY_INDEX_1 + i ] = m_EnemyEnergyToDrop.m_SelectIndex[ i ];
							}

						    PlayLog.Instance.AddLog( PlayLogInfo );
						}

						m_State = STATE.END;
					}
					break;
				case STATE.CONNECT_WAITING:
					// Outside PvP a SKILL log for target_player is added, so GetLog below can
					// return one.
					if (!Setting.Instance.m_IsPvp)
					{
						PlayLogInfo playlogInfo = new PlayLogInfo(StateInfo.Clone());
						playlogInfo.LogStateInfo.PlayPlayerID = target_player.Info.ID;
						playlogInfo.LogType = PlayLogInfo.TYPE.SKILL;
						playlogInfo.Param[(int)SKILL_PARAM_0671.SELECT_ENERGY_NUM] = 0;
						PlayLog.Instance.AddLog(playlogInfo);
					}

                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(target_player.HeroCard.PlayerType);
                    }
					PlayLogInfo   retLog = PlayLog.Instance.GetLog();

					if (retLog != null)
					{
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						if (retLog.LogType == PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = retLog;
							if( PlayLogInfo.Param[ (int)SKILL_PARAM_0671.USED_RANDOM ] == (int)USED_RANDOM.YES )
							{
								RandomSelectIndex( target_player.EnergyCard.Count, GetSelectAbleNum( target_player ) );
							}
							// Example: a count of 1 in slot 6 with slot 7 = 2 adds index 2, which
							// StartFlow(false) then replays.
							int select_num = PlayLogInfo.Param[ (int)SKILL_PARAM_0671.SELECT_ENEMY_ENERGY_NUM ];
							m_EnemyEnergyToDrop.m_SelectNum = select_num;
							for(int i = 0; i < select_num; ++ i)
							{
								m_EnemyEnergyToDrop.AddSelectIndex( PlayLogInfo.Param[ (int)SKILL_PARAM_0671.SELECT_ENEMY_ENERGY_INDEX_1 + i] );
							}
							m_EnemyEnergyToDrop.StartFlow(false, target_player, current_player);
							m_State = STATE.ENEMY_ENERGY_TO_DROP;
						}
						else
						{
							// Logs of any other type go to the phase's common handler, and waiting
							// continues.
							phase.CommonPlayLogSetting(retLog);
						}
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
			m_State = STATE.NONE;
		}

		/// <summary>
		/// リセット
		/// </summary>
		public override void Reset()
		{
			m_State = STATE.NONE;
		}

		private int GetSelectAbleNum( Player target_player )
		{
			// Same as min(target energy, SELECT_ENERGY_NUM), for example 1 energy gives 1.
			return (target_player.EnergyCard.Count < SELECT_ENERGY_NUM) ? target_player.EnergyCard.Count : SELECT_ENERGY_NUM;
		}
	}

	/// <summary>
	/// スキル実装クラス(攻撃:自分のエナジーが相手より多い時、パワーアップ10000)
	/// </summary>
	public class Attack : DefaultAttack
	{
		/// <summary>
		/// Given to DefaultAttack.SetParam together with POWER_UP_PARAM, TARGET_TYPE.NONE, 0 and
		/// DRAW_TYPE.HAND.
		/// </summary>
		private const int DRAW_PARAM = 1;			//バトル時デッキをドロップに置く枚数
		private const int POWER_UP_PARAM = 10000;	//アップするパワー

		/// <summary>
		/// 生成
		/// </summary>
		/// <returns></returns>
		public static SkillBase Create()
		{
			var skill = new Attack();
			skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
			return skill;
		}

		/// <summary>
		/// スキル実行
		/// </summary>
		/// <param name="phase"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns></returns>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			// Only the UP step is replaced here; every other DefaultAttack state goes through
			// base.Update.
			if (m_DefState == DEF_STATE.UP)
			{
				// The bonus needs strictly more energy: 4 against 3 applies it, while 3 against 3
				// does not.
				m_UpFlag = (current_player.EnergyCard.Count > target_player.EnergyCard.Count);

				if ((m_UpParam > 0) && m_UpFlag)
				{
					CommonFieldPowerUp(aip, m_UpParam, null);
				}

				// UP finishes in this one call and moves on to UP_WAITING.
				is_end = true;
				m_DefState = DEF_STATE.UP_WAITING;
			}
			else
			{
				base.Update(phase, current_player, target_player);
			}

			return is_end;
		}
	}
}
