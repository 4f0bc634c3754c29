//============================================
//【場】英雄がカミなら、ドロップのスキルなしのカードを１枚まで場に出す
//============================================
using UnityEngine;
using LitJson;
using System;
namespace Battle
{
	namespace Skill_0727
	{
		/// <summary>
		/// Place skill that can bring at most one card from the drop zone onto the field. IsExecute
		/// moves NONE → PLACE_EXEC, Start moves PLACE_EXEC → IN, and Update either runs a live
		/// selection for the active player or waits for the other side's logged choice, ending at
		/// END.
		/// </summary>
		public class Place : DefaultPlace
		{
			private STATE m_State = STATE.NONE;
			/// <summary>
			/// Set in Start. IsSkillExecute reads its hero, so it depends on Start having stored a
			/// player first.
			/// </summary>
			private Player m_CurrentPlayer = null;
			private DropToBattle m_DropToBattle = new DropToBattle();

			private enum STATE
			{
				NONE,
				PLACE,
				PLACE_EXEC,
				IN,
				DROP_TO_BATTLE,
				CONNECT_WAITING,
				EXEC,
				END,
			};

			//スキルパラメータ
			private enum SKILL_PARAM_0727
			{
				/// <summary>
				/// Param layout: selection count at slot 3 with indices from slot 4, then drop
				/// count at slot 5 with indices from slot 6.
				/// </summary>
				SELECT_NUM			= 3,
				SELECT_INDEX		= 4,
				SELECT_DROP_NUM		= 5,
				SELECT_DROP_INDEX	= 6,
			};

			//選択Lv地点
			private const int SELECT_NUM = 1;
			/// <summary>
			/// Passed as TargetLevelBorder together with the TARGET_LEVEL selection type.
			/// </summary>
			private const int TARGET_LEVEL_BORDER = 0;

			static public SkillBase Create()
			{
				return new Place();
			}

			//効果発揮
			protected override bool IsSkillExecute()
			{
				//場カードではない
				if(!IsPlaceSkill(StateInfo)) return false;

				//カミではない
				if(!CardTable.IsFeatureKami(m_CurrentPlayer.HeroCard.FeatureID)) return false;

				return true;
			}

			protected override bool IsPlayEffectState()
			{
				return m_State == STATE.IN;
			}

			//実行チェック
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				switch(m_State)
				{
				case STATE.NONE:
					//場カードではない
					if(!IsPlaceSkill(state_info)) return false;

					// If the hero is not Kami, the state is left at PLACE, which the switch does
					// not handle, so IsExecute keeps returning false until Reset sets NONE.
					m_State = STATE.PLACE;
					if(!CardTable.IsFeatureKami(current_player.HeroCard.FeatureID)) return false;

					// PLACE_EXEC keeps IsExecute returning true until Start moves the state on.
					m_State = STATE.PLACE_EXEC;
					return true;
				case STATE.PLACE_EXEC:
					return true;
				}
				return false;
			}

			//開始
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				m_CurrentPlayer = current_player;
				if(m_State == STATE.PLACE_EXEC)
				{
					m_State = STATE.IN;
					return true;
				}
				return false;
			}

			//更新
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool is_done = false;

				switch(m_State)
				{
				case STATE.IN:
					// With an empty drop zone the run ends at once, and no log is written.
					if(current_player.DropCard.Count <= 0)
					{
						m_State = STATE.END;
						break;
					}

					m_DropToBattle.TypeClear();
					// The active turn player selects locally; the other side waits in
					// CONNECT_WAITING for the logged result.
					if(IsActiveTurnPlayer(StateInfo, current_player))
					{
						// プレイログ用情報生成
						PlayLogInfo = new PlayLogInfo(StateInfo);
						PlayLogInfo.LogType				= PlayLogInfo.TYPE.SKILL;

						// NUM_MIN_MAX with MinNum 0 and MaxNum 1 lets the player choose no card or
						// one card that has no skill and is within the level limit.
						m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
						m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);
						m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);

						m_DropToBattle.SelectCardListFlow.MinNum = 0;
						m_DropToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;
						m_DropToBattle.SelectCardListFlow.TargetLevelBorder = TARGET_LEVEL_BORDER;
				
						// The true argument starts a live selection, unlike the replay StartFlow
						// in CONNECT_WAITING.
						m_DropToBattle.StartFlow(true, current_player, target_player);
						m_State = STATE.DROP_TO_BATTLE;
					}
					else
					{
						m_State = STATE.CONNECT_WAITING;
					}
					break;
				case STATE.DROP_TO_BATTLE:
					if(m_DropToBattle.UpdateFlow(phase, StateInfo, Card.Info))
					{
						// プレイログ更新
						if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							// These writes are the layout that CONNECT_WAITING reads back on the
							// other side.
							int num = m_DropToBattle.m_SelectNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0727.SELECT_NUM]	= num;
							for(int i=0; i<num; i++)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0727.SELECT_INDEX + i]	= m_DropToBattle.m_SelectIndex[i];
							}
							int drop_num = m_DropToBattle.m_DropNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0727.SELECT_DROP_NUM]	= drop_num;
							for(int i=0; i<drop_num; i++)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0727.SELECT_DROP_INDEX + i]	= m_DropToBattle.m_DropIndex[i];
							}

							// プレイログに追加
							PlayLog.Instance.AddLog(PlayLogInfo);
						}

						m_State = STATE.END;
					}
					break;
				case STATE.CONNECT_WAITING:
					//スキル効果をCPU対戦用に待機
					if(!Setting.Instance.m_IsPvp)
					{
						// Outside PvP, a log with zero selections is pushed here, so GetLog below
						// finds it at once and the flow replays with nothing chosen (count clamps
						// to 0, drop count 0).
						PlayLogInfo play_log = new PlayLogInfo(StateInfo.Clone());
						play_log.LogStateInfo.PlayPlayerID	= current_player.Info.ID;
						play_log.LogType					= PlayLogInfo.TYPE.SKILL;
						play_log.Param[(int)SKILL_PARAM_0727.SELECT_NUM]	= 0;
						play_log.Param[(int)SKILL_PARAM_0727.SELECT_DROP_NUM]	= 0;
						PlayLog.Instance.AddLog(play_log);
					}

					// チェスクロック動作開始
					if( ChessClock.Instance.IsStop() )
					{
						// The clock starts only if stopped, so repeated waiting frames do not
						// restart it.
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					//対戦相手側の動作を反映
					PlayLogInfo connect_play_log = PlayLog.Instance.GetLog();
					// GetLog gives null until a log arrives; the state stays and retries on the
					// next frame.
					if(connect_play_log != null)
					{
						// チェスクロック動作停止
						ChessClock.Instance.StopTime();

						if(connect_play_log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = connect_play_log;
							// The replayed count is clamped to 0..SELECT_NUM; for example, a
							// logged 3 becomes 1.
							int num = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_0727.SELECT_NUM], 0, SELECT_NUM);
							m_DropToBattle.m_SelectNum	= num;
							for(int i=0; i<num; i++)
							{
								m_DropToBattle.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0727.SELECT_INDEX + i]);
							}
							int drop_num = PlayLogInfo.Param[(int)SKILL_PARAM_0727.SELECT_DROP_NUM];
							for(int i=0; i<drop_num; i++)
							{
								m_DropToBattle.AddDropIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0727.SELECT_DROP_INDEX + i]);
							}
							m_DropToBattle.StartFlow(false, current_player, target_player);
							m_State = STATE.DROP_TO_BATTLE;
						}
						else
						{
							// 共通プレイログ判定
							phase.CommonPlayLogSetting(connect_play_log);
						}
						break;
					}
					break;
				case STATE.END:
					is_done = true;
					break;
				}
				return is_done;
			}

			public override void Stop()
			{
				// Jumping to END makes the next Update report done.
				m_State = STATE.END;
			}

			public override void Reset()
			{
				// Reset goes through Stop and then to NONE, so IsExecute can begin a new run.
				Stop();
				m_State = STATE.NONE;
			}

			public override void AlreadyDone()
			{
				m_State = STATE.END;
			}
		}
	}
}
