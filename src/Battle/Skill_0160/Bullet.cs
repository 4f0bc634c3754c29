/*
 * Implements a bullet skill that takes one character with the Bo_Jack feature from the drop zone
 * and places it in the battle area. IsExecute latches the skill into BULLET_EXEC. Start then
 * routes the turn player to DROP_TO_BATTLE_IN and the other side to CONNECT_WAITING. Update either
 * configures a DropEnergyPayToBattle selection locally, or waits for the turn player's log and
 * replays its choices. When the flow finishes, the turn player writes the confirmation, the chosen
 * character indexes and the drop indexes into PlayLogInfo.Param. That log is what the other side
 * reads back.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0160
{
	//=============================================================================
	//バレットスキル
	//--自分の場のキャラが3体以下で、控え室にエナジーの枚数以下のコストの
	//--特徴[ボージャック一味]のキャラがいるなら発動可能。
	//--そのキャラ1枚を選び、戦闘エリアに置く。
	//=============================================================================

	//=============================================================================
	// メイン
	//=============================================================================
	public class Bullet : DefaultBullet
	{
		//---------------------------------------------------------------
		private enum STATE
		{
			/// <summary>
			/// NONE is the idle state that Reset returns to. BULLET_EXEC holds between IsExecute
			/// and Start. Update finishes once it reaches END.
			/// </summary>
			NONE = 0,
			BULLET_PLACE,
			BULLET_EXEC,
			DROP_TO_BATTLE_IN,
			DROP_TO_BATTLE,
			CONNECT_WAITING,
			END,
		};
		//---------------------------------------------------------------
		private const int PLACE_BORDER_NUM = 3;
		private const int SELECT_NUM = 1;
		//---------------------------------------------------------------
		private STATE m_State;
		/// <summary>
		/// Only Start assigns this field, and IsSkillExecute reads it, so IsSkillExecute depends on
		/// Start having already run.
		/// </summary>
		private Player m_CurrentPlayer;
		//---------------------------------------------------------------
		private DropEnergyPayToBattle m_DropEnergyPayToBattle = new DropEnergyPayToBattle();
		//---------------------------------------------------------------
		private enum SELECT_TYPE
		{
			NO = 0,
			YES = 1,
		}
		//---------------------------------------------------------------
		public enum SKILL_PARAM_0634
		{
			/// <summary>
			/// Slots in PlayLogInfo.Param: the confirm flag is at 3, the selected count at 4,
			/// character indexes start at 5, the drop count is at 6 and drop indexes start at 7.
			/// With the single selection SELECT_NUM allows, the one character index sits at 5.
			/// </summary>
			SELECT_CONFIRM = 3,
			SELECT_CHARACTER_NUM,
			SELECT_CHARACTER_INDEX,
			SELECT_DROP_NUM,
			SELECT_DROP_INDEX,
		}
		//=========================================================================
		// コンストラクタ
		//=========================================================================
		public static SkillBase Create()
		{
			return new Bullet();
		}

		//=========================================================================
		// スキル発動できる？
		//-------------------------------------------------------------------------
		protected override bool IsSkillExecute()
		{
			// Two limits apply. The field may hold at most PLACE_BORDER_NUM characters, so 3
			// passes and 4 returns false. At least one drop-zone card must also be eligible as
			// counted by GetSelectAbleNum.
			if (IsBulletSkill(StateInfo))
			{
				// 戦闘エリア制限
				if (m_CurrentPlayer.CharacterCard.Count > PLACE_BORDER_NUM)
				{
					return false;
				}

				// 選択可能数チェック
				if (GetSelectAbleNum(m_CurrentPlayer) < SELECT_NUM)
				{
					return false;
				}

				return true;
			}

			return false;
		}

		//=========================================================================
		// エフェクト再生状態？
		//-------------------------------------------------------------------------
		protected override bool IsPlayEffectState() 
		{ 
			// True while the selection is being prepared or while waiting on the other side's log,
			// the two states Start can choose.
			return m_State == STATE.DROP_TO_BATTLE_IN || m_State == STATE.CONNECT_WAITING; 
		}

		//=========================================================================
		// スキル発動できる？
		//-------------------------------------------------------------------------
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			//--------------------------------------------------------------
			// 初期状態
			if (m_State == STATE.NONE)
			{
				// スキル発動できる？
				if (IsBulletSkill(state_info))
				{
					// Once latched, later calls return true while in BULLET_EXEC. Any state other
					// than NONE or BULLET_EXEC returns false.
					m_State = STATE.BULLET_EXEC;
					return true;
				}
			}
			//--------------------------------------------------------------
			// 実行中
			else if (m_State == STATE.BULLET_EXEC)
			{
				return true;
			}

			return false;
		}
		//=========================================================================
		// スキル発動開始の準備
		//-------------------------------------------------------------------------
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// The player is stored even when the state check below fails.
			m_CurrentPlayer = current_player;
			//--------------------------------------------------------------
			// スキル実行状態？
			if (m_State == STATE.BULLET_EXEC)
			{
				bool is_active = IsActiveTurnPlayer(StateInfo, current_player);
				// The turn player chooses locally, and the other side waits for that player's log.
				m_State = is_active ? STATE.DROP_TO_BATTLE_IN : STATE.CONNECT_WAITING;

				return true;
			}

			return false;
		}

		//=========================================================================
		// スキル発動中
		//-------------------------------------------------------------------------
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			switch (m_State)
			{
			//--------------------------------------------------------------
			case STATE.DROP_TO_BATTLE_IN:
				{
					// Clears selection types left by any earlier run before the new ones are
					// added.
					m_DropEnergyPayToBattle.TypeClear();

					bool is_active = IsActiveTurnPlayer(StateInfo, current_player);
					if (is_active)
					{
						PlayLogInfo = new PlayLogInfo(StateInfo);
						PlayLogInfo.LogType = global::Battle.PlayLogInfo.TYPE.SKILL; 

						// 選択条件セット
						m_DropEnergyPayToBattle.SelectCardListFlow.SetSelectType(global::Battle.SelectCardList.TYPE.NUM_NEED);			// 枚数固定
						m_DropEnergyPayToBattle.SelectCardListFlow.SetSelectType(global::Battle.SelectCardList.TYPE.TARGET_LEVEL);		// 対象レベル有り
						m_DropEnergyPayToBattle.SelectCardListFlow.SetSelectType(global::Battle.SelectCardList.TYPE.TARGET_FEATURE);	// 対象特徴有り
						m_DropEnergyPayToBattle.SelectCardListFlow.NeedNum = SELECT_NUM;													// 枚数セット
						// The cost border is the energy count, the same rule GetSelectAbleNum
						// applies. With 4 energy, cards of cost 4 or less qualify.
						m_DropEnergyPayToBattle.SelectCardListFlow.TargetLevelBorder = current_player.EnergyCard.Count;					// コスト境界値セット
						m_DropEnergyPayToBattle.SelectCardListFlow.AddTargetFeatureID("ボージャック一味");									// 特徴追加
					}
					else
					{
						// The passive side replays the choice from PlayLogInfo, which
						// CONNECT_WAITING replaced with the received log before switching here.
						int num = PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_CHARACTER_NUM];
						m_DropEnergyPayToBattle.m_SelectNum = num;
						for (int i = 0; i < num; i++)
						{
							m_DropEnergyPayToBattle.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_CHARACTER_INDEX + i]);
						}

						int drop_num = PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_DROP_NUM];
						for (int i = 0; i < drop_num; i++)
						{
							m_DropEnergyPayToBattle.AddDropIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_DROP_INDEX + i]);
						}
					}

					// Both sides start the same flow. Only is_active and the indexes added above
					// differ.
					m_DropEnergyPayToBattle.StartFlow(is_active, current_player, target_player, is_confirm: true);
					m_State = STATE.DROP_TO_BATTLE;
				}
				break;
			//--------------------------------------------------------------
			case STATE.CONNECT_WAITING:
				// Outside PvP, a log with SELECT_CONFIRM set to NO is queued for current_player on
				// every Update spent in this state.
				if (!Setting.Instance.m_IsPvp)
				{
					PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
					log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					log.LogType    = global::Battle.PlayLogInfo.TYPE.SKILL; 
					log.Param[(int)SKILL_PARAM_0634.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
					PlayLog.Instance.AddLog(log);
				}

				// 止まっていたら起動
				if (ChessClock.Instance.IsStop())
				{
					// Restarts the clock if it is stopped, so time runs for this player while
					// waiting.
					ChessClock.Instance.CountStart(Info.PlayerType);
				}

				//------------------------------------
				PlayLogInfo log_recv = PlayLog.Instance.GetLog(); 
				if (log_recv != null)
				{
					// Any received log stops the clock. A SKILL log with YES is adopted and the
					// flow re-enters DROP_TO_BATTLE_IN; any other SKILL log ends the skill. Other
					// log types go to the phase's common handling, and waiting continues.
					ChessClock.Instance.StopTime();
					if (log_recv.LogType == global::Battle.PlayLogInfo.TYPE.SKILL)
					{
						if (log_recv.Param[(int)SKILL_PARAM_0634.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
						{
							PlayLogInfo = log_recv;
							m_State = STATE.DROP_TO_BATTLE_IN;
						}
						else
						{
							m_State = STATE.END;
						}
					}
					else
					{
						//--------------------------------------------------
						phase.CommonPlayLogSetting(log_recv); // 共通のログ処理
					}
				}
				break;
			//--------------------------------------------------------------
			case STATE.DROP_TO_BATTLE:
				//-----------------------------------------------------------------
				if (m_DropEnergyPayToBattle.UpdateFlow(phase, StateInfo, Info, PlayLogInfo))
				{
					// ログを残す
					if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
					{
						// Only the owner of PlayLogInfo writes the result. A declined selection
						// records just the confirm flag before the log is added.
						bool is_select = m_DropEnergyPayToBattle.m_IsSelectConfirm;
						PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_CONFIRM] = is_select ? (int)SELECT_TYPE.YES : (int)SELECT_TYPE.NO;

						if (is_select)
						{
							int select_num = m_DropEnergyPayToBattle.m_SelectNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_CHARACTER_NUM] = select_num;
							for (int i = 0; i < select_num; i++)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_CHARACTER_INDEX + i] = m_DropEnergyPayToBattle.m_SelectIndex[i];
							}

							int drop_num = m_DropEnergyPayToBattle.m_DropNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_DROP_NUM] = drop_num;
							for (int i = 0; i < drop_num; i++)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0634.SELECT_DROP_INDEX + i] = m_DropEnergyPayToBattle.m_DropIndex[i];
							}
						}

						PlayLog.Instance.AddLog(PlayLogInfo);
					}

					// END is reached on completion whether or not a card was chosen.
					m_State = STATE.END;
				}
			
			break;
			//--------------------------------------------------------------
			case STATE.END:
				// Every Update in END returns true until Reset sets NONE.
				is_end = true;
				break;
			}

			return is_end;
		}
		//=========================================================================
		// 特殊スキル中断
		//-------------------------------------------------------------------------
		public override void Stop()
		{
			// Jumping to END makes the next Update report the skill as finished.
			m_State = STATE.END;
		}
		//=========================================================================
		// リセット
		//-------------------------------------------------------------------------
		public override void Reset()
		{
			m_State = STATE.NONE;
		}

		//=========================================================================
		// 選択可能数取得
		//-------------------------------------------------------------------------
		private int GetSelectAbleNum(Player current_player)
		{
			int select_num = 0;

			// ドロップゾーン
			int select_border = current_player.EnergyCard.Count;
			// Counts drop cards whose cost is at most the energy count and that have the Bo_Jack
			// feature. With 3 energy and such cards costing 2, 3 and 5, the result is 2.
			for (int i = 0; i < current_player.DropCard.Count; i++)
			{
				if (select_border < current_player.DropCard[i].Cost)
				{
					continue;
				}

				// ボージャック一味のキャラを
				if (CardTable.IsFeatureBo_Jack(current_player.DropCard[i].FeatureID))
				{
					select_num++;
				}
			}

			return select_num;
		}
	}
}
