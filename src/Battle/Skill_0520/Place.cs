/*
 * Runs a card skill that fires when the card is placed and the current player's hero card has
 * Color "4". The skill then lets one of the target player's characters be chosen and handed to
 * TargetCharaToRest. IsExecute arms it (NONE to PLACE_EXEC), Start moves it to FADE, and Update is
 * polled until it returns true. The acting side picks the card itself and sends its choice in
 * play-log param 3. The other side waits in CHARA_REST_WAITING for that SKILL log, and outside PvP
 * it builds the log itself through SetAILog. Stop and Reset return the state to NONE so the skill
 * can arm again.
 */
using UnityEngine;

namespace Battle.Skill_0520
{
	public class Place : DefaultPlace
	{
		public static SkillBase Create()
		{
			return new Place();
		}

		/// <summary>
		/// Same two checks as the NONE branch of IsExecute, but it reads StateInfo and
		/// m_CurrentPlayer, which Start assigns.
		/// </summary>
		protected override bool IsSkillExecute()
		{
			if (!IsPlaceSkill(StateInfo)) { return false; }
			if (m_CurrentPlayer.HeroCard.Color != "4") { return false; }
			return true;
		}

		protected override bool IsPlayEffectState()
		{
			return true;
		}

		//==============================

		private const int LEVEL_BORDER = 2;
		private const int SELECT_NUM = 1;

		public enum SKILL_PARAM_0520
		{
			/// <summary>
			/// Param slot 3 of the play log carries the chosen character's index. CHARA_REST and
			/// SetAILog write it, and CHARA_REST_WAITING reads it back.
			/// </summary>
			SELECT_CHARACTER_INDEX = 3,
		}

		//==============================
		enum STATE
		{
			NONE = 0,
			PLACE,
			PLACE_EXEC,
			FADE,
			CHARA_REST,
			CHARA_REST_WAITING,
			END,
		};
		private STATE m_State;
		private Player m_CurrentPlayer;
		private int m_ExecTurn = 0;
		/// <summary>
		/// Set once a waiting pass has pushed its AI log, so the log is added only once while the
		/// skill stays in CHARA_REST_WAITING.
		/// </summary>
		private bool m_IsAILogAdded = false;
		//==============================
		TargetCharaToRest m_TargetCharaToRest = new TargetCharaToRest();
		//==============================

		//==============================
		// 処理リターン
		//==============================
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// Only NONE can arm the skill. PLACE_EXEC keeps reporting true until Start advances
			// it, and every later state returns false, so the skill is not re-triggered until Stop
			// resets it.
			if (m_State == STATE.NONE)
			{
				if (!IsPlaceSkill(state_info)) { return false; }
				m_State = STATE.PLACE;
				if (current_player.HeroCard.Color != "4")
				{
					m_State = STATE.END;
					return false;
				}
				m_ExecTurn = state_info.Turn;
				m_State = STATE.PLACE_EXEC;
				return true;
			}

			if (m_State == STATE.PLACE_EXEC)
			{
				return true;
			}

			return false;
		}

		//==============================
		// 処理開始
		//==============================
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Stored before the state check because IsSkillExecute reads m_CurrentPlayer.
			m_CurrentPlayer = current_player;

			if (m_State == STATE.PLACE_EXEC)
			{
				m_State = STATE.FADE;
				return true;
			}
			return false;
		}

		//==============================
		// 更新
		//==============================
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_confirm = false;

			switch (m_State)
			{
				//==================
				case STATE.FADE:
					{
						int charge_cnt = 0;
						for (int i = 0; i < target_player.CharacterCard.Count; i++)
						{
							// A card is eligible if it is not REST and its Cost is at most
							// LEVEL_BORDER (2, inclusive). Eligible cards move to the BattleTop
							// layer and the rest are dimmed. Example: untapped cards with costs 1,
							// 2 and 3 give charge_cnt 2, and the cost-3 card is dimmed.
							if (!target_player.CharacterCard[i].IsState(CardInfo.STATE.REST) &&
								target_player.CharacterCard[i].Cost <= LEVEL_BORDER)
							{
								target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
								charge_cnt++;
							}
							else
							{
								target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
							}
						}

						// Only the acting side creates a fresh log here; the waiting side later
						// replaces PlayLogInfo with the log it receives.
						if (StateInfo.PlayPlayerID == current_player.Info.ID)
						{
							PlayLogInfo = new PlayLogInfo(StateInfo);
							PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
						}

						if (charge_cnt > 0)
						{
							if (StateInfo.PlayPlayerID == current_player.Info.ID)
							{
								Field.Instance.m_FieldUI.FadeIn();
								m_TargetCharaToRest.StartFlow(true, false, SELECT_NUM);
								m_State = STATE.CHARA_REST;
							}
							else
							{
								m_IsAILogAdded = false;
								m_State = STATE.CHARA_REST_WAITING;
							}
						}
						else
						{
							// With no eligible card, selection is skipped, but END still restores
							// the layers and clears the dim.
							m_State = STATE.END;
						}
					}
					break;
				//==================
				case STATE.CHARA_REST_WAITING:
					// Outside PvP the opponent's choice is built locally. The log's PlayPlayerID
					// is set to the current player so the ID check in SetAILog passes, then the
					// log is queued so the GetLog below receives it.
					if (!Setting.Instance.m_IsPvp && !m_IsAILogAdded)
					{
						m_IsAILogAdded = true;
						PlayLogInfo ai_log = new PlayLogInfo(StateInfo.Clone());
						ai_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						ai_log.LogType = PlayLogInfo.TYPE.SKILL;
						SetAILog(current_player, target_player, ai_log);
						PlayLog.Instance.AddLog(ai_log);
					}

					if (ChessClock.Instance.IsStop())
					{
						ChessClock.Instance.CountStart(Info.PlayerType);
					}

					{
						// A non-SKILL log is passed to phase.CommonPlayLogSetting and waiting
						// continues. A SKILL log supplies the index from param 3 and starts the
						// flow in its non-interactive mode.
						PlayLogInfo log = PlayLog.Instance.GetLog();
						if (log != null)
						{
							ChessClock.Instance.StopTime();

							if (log.LogType == PlayLogInfo.TYPE.SKILL)
							{
								PlayLogInfo = log;
								m_TargetCharaToRest.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0520.SELECT_CHARACTER_INDEX];
								m_TargetCharaToRest.StartFlow(false, false, SELECT_NUM);
								m_State = STATE.CHARA_REST;
							}
							else
							{
								phase.CommonPlayLogSetting(log);
							}
						}
					}
					break;

				case STATE.CHARA_REST:
					if (m_TargetCharaToRest.UpdateFlow(Info, current_player, target_player))
					{
						// Only the acting side writes the chosen index back into param 3 and sends
						// the log.
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0520.SELECT_CHARACTER_INDEX] = m_TargetCharaToRest.m_SelectCharaIndex[0];
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						Field.Instance.m_FieldUI.FadeOut();
						m_State = STATE.END;
					}
					break;

				//==================
				case STATE.END:
					{
						// Cleanup waits until the fade has finished. It then resets every target
						// card's layer and dim flag, and only at that point does Update return
						// true.
						if(!Field.Instance.m_FieldUI.IsFadeActive())
						{
							for (int i = 0; i < target_player.CharacterCard.Count; i++)
							{
								target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
								target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
							}
							is_confirm = true;
						}
					}
					break;
			}

			return is_confirm;
		}

		//==============================
		// 処理停止
		//==============================
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		//==============================
		// リセット
		// 現在処理が何もしていない場合は、そのまま次に行く
		//==============================
		public override void Reset()
		{
			Stop();
		}

		//=====================
		// 処理完了
		//=====================
		public override void AlreadyDone()
		{
			// Jumping to END makes the next Update run the cleanup and confirm.
			m_State = STATE.END;
		}

		//==============
		// AIスキルの有用性確認
		public override void AutoSkillEvaluationData(Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data)
		{
			if (IsUseAISkill(ai_player, target_player))
			{
				// Adds 6 to card_point when at least one target character qualifies under
				// IsUseAISkill.
				data.card_point += 6;
			}
		}
		bool IsUseAISkill(Player ai_player, Player target_player)
		{
			bool charge = false;
			for (int i = 0; i < target_player.CharacterCard.Count; i++)
			{
				// Stricter than the FADE filter: cards with BREAK_DONE are also excluded.
				if (target_player.CharacterCard[i].Cost <= LEVEL_BORDER &&
					!target_player.CharacterCard[i].IsState(CardInfo.STATE.REST) && !target_player.CharacterCard[i].IsState(CardInfo.STATE.BREAK_DONE))
				{
					charge = true;
				}
			}

			return charge;
		}
		void SetAILog(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Runs only for an AI current player whose ID matches the log. It picks the eligible
			// card with the highest Power and stores its PosIndex, or -1 if none qualifies.
			// Example: powers 3000, 5000, 4000 pick the 5000 card; on a tie the first card is
			// kept.
			if (log.LogStateInfo.PlayPlayerID == current_player.Info.ID && current_player.IsAI())
			{
				log.Param[(int)SKILL_PARAM_0520.SELECT_CHARACTER_INDEX] = -1;
				int maxpower = 0;
				for (int i = 0; i < target_player.CharacterCard.Count; i++)
				{
					if (target_player.CharacterCard[i].Cost <= LEVEL_BORDER &&
						!target_player.CharacterCard[i].IsState(CardInfo.STATE.REST) && !target_player.CharacterCard[i].IsState(CardInfo.STATE.BREAK_DONE))
					{
						if ((maxpower == 0) || (maxpower < target_player.CharacterCard[i].Power))
						{
							log.Param[(int)SKILL_PARAM_0520.SELECT_CHARACTER_INDEX] = target_player.CharacterCard[i].PosIndex;
							maxpower = target_player.CharacterCard[i].Power;
						}
					}
				}
				// The fallback drops the BREAK_DONE exclusion so the filter matches the one used
				// in FADE. maxpower is still 0 here because the first pass matched nothing.
				if (log.Param[(int)SKILL_PARAM_0520.SELECT_CHARACTER_INDEX] == -1)
				{
					for (int i = 0; i < target_player.CharacterCard.Count; i++)
					{
						if (target_player.CharacterCard[i].Cost <= LEVEL_BORDER &&
							!target_player.CharacterCard[i].IsState(CardInfo.STATE.REST))
						{
							if ((maxpower == 0) || (maxpower < target_player.CharacterCard[i].Power))
							{
								log.Param[(int)SKILL_PARAM_0520.SELECT_CHARACTER_INDEX] = target_player.CharacterCard[i].PosIndex;
								maxpower = target_player.CharacterCard[i].Power;
							}
						}
					}
				}
			}
		}
	}
}
