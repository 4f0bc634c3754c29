/*
 * Holds two skills of one card. Place, when the card is placed, draws one card to hand and waits
 * for the hand to finish moving. It then raises field power by 3000 and keeps that raise in EXEC
 * until end of turn or until IsEffectExitPos holds, when Start calls Stop to lower it. Attack asks
 * the local player to confirm, runs a HandToDrop flow over the hand and a BattleToActive flow over
 * the owner's rested characters, and records each choice in PlayLogInfo.Param. A remote or AI side
 * waits for a log in CONNECT_WAITING and replays the recorded choices; both skills are polled
 * through Update until it returns true.
 */
using UnityEngine;

namespace Battle.Skill_0424
{
	public class Place : DefaultPlace
	{
		private const int DRAW_NUM = 1;
		private const int POWER_UP_PARAM = 3000;
		private STATE m_State;
		private Player m_CurrentPlayer;

		public static SkillBase Create()
		{
			return new Place();
		}

		protected override bool IsSkillExecute()
		{
			if (!IsPlaceSkill(this.StateInfo))
			{
				return false;
			}
			return true;
		}

		protected override bool IsPlayEffectState()
		{
			return m_State == STATE.DRAW;
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if (m_State == STATE.NONE)
			{
				if (!IsPlaceSkill(state_info))
				{
					return false;
				}
				m_State = STATE.PLACE;
				return true;
			}
			else if (m_State == STATE.PLACE)
			{
				return true;
			}
			else if (m_State == STATE.EXEC)
			{
				// In EXEC the skill asks to run again at end of turn or when IsEffectExitPos holds
				// for its card; Start then stops it and the raise is lowered.
				if (IsEndTurn(state_info) || IsEffectExitPos(Info))
				{
					return true;
				}
			}
			return false;
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			// Only a PLACE state set by IsExecute begins the draw.
			if (m_State == STATE.PLACE)
			{
				m_State = STATE.DRAW;
				return true;
			}
			else if (m_State == STATE.EXEC)
			{
				Stop();
				return false;
			}
			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;
			switch (m_State)
			{
				case STATE.DRAW:
					{
						current_player.Deck.Draw(current_player.HandCard, DRAW_NUM);
						// Every hand card gets its slot index and the new hand size, has control
						// released and is set moving.
						for (int i = 0; i < current_player.HandCard.Count; i++)
						{
							current_player.HandCard[i].PosIndex = i;
							current_player.HandCard[i].PosNum = current_player.HandCard.Count;
							current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
							current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
						}
						// Refreshes the shown deck count and lets the phase check for an empty
						// deck before waiting.
						Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);
						phase.CheckDeckOut(current_player, target_player);
						m_State = STATE.MOVE_WAIT;
						break;
					}

				case STATE.MOVE_WAIT:
					{
						// Stays in MOVE_WAIT, polled each Update, until no hand card has MOVE set.
						bool isMoving = false;
						for (int i = 0; i < current_player.HandCard.Count; i++)
						{
							if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
							{
								isMoving = true;
								break;
							}
						}
						if (isMoving)
						{
							break;
						}
						m_State = STATE.UP_PARAM;
						break;
					}

				case STATE.UP_PARAM:
					// The raise comes only after the drawn card settles, and EXEC is set right
					// after it because Stop lowers power only from EXEC.
					CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM);
					m_State = STATE.EXEC;
					break;

				case STATE.EXEC:
					result = true;
					break;
			}
			return result;
		}

		public override void Stop()
		{
			if (m_State == STATE.EXEC)
			{
				CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM);
			}
			// Parks in END rather than NONE, which IsExecute does not accept; only Reset returns
			// the skill to NONE.
			m_State = STATE.END;
		}

		public override void Reset()
		{
			Stop();
			m_State = STATE.NONE;
		}

		public override void AlreadyDone()
		{
			// Leaves an active EXEC untouched so a later Stop can still lower its raise; any other
			// state is marked finished.
			if (m_State != STATE.EXEC)
			{
				m_State = STATE.END;
			}
		}

		public override void AutoSkillEvaluationData(Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data)
		{
			// Tells the AI evaluator that the skill adds DRAW_NUM, one card, to the hand.
			data.hand_num += DRAW_NUM;
		}

		public override int ExpectationPower()
		{
			// Reports 3000 in every state but END, including before the raise has happened.
			if (m_State != STATE.END)
			{
				return POWER_UP_PARAM;
			}

			return 0;
		}

		private enum STATE
		{
			NONE,
			PLACE,
			DRAW,
			MOVE_WAIT,
			UP_PARAM,
			EXEC,
			END,
		}
	}

	public class Attack : DefaultAttack
	{
		/// <summary>
		/// These are indices into PlayLogInfo.Param for the confirm answer, the dropped hand index,
		/// the number of characters chosen and the chosen character index.
		/// </summary>
		public enum SKILL_PARAM_0424{
			SELECT_CONFIRM = 3,
			SELECT_HAND_INDEX,
			SELECT_CHARACTER_NUM,
			SELECT_CHARACTER_INDEX,
		}

		private enum SELECT_TYPE{
			NO,
			YES,
		}

		private enum STATE
		{
			NONE,
			FADE,
			CONFIRM,
			CONFIRM_WAIT,
			HAND_DROP_IN,
			HAND_DROP,
			CHARA_ACTIVE_IN,
			CHARA_ACTIVE,
			CONNECT_WAITING,
			CLOSE,
			END,
		}

		private const int ACTIVE_NUM = 1;
		private STATE m_State;
		private HandToDrop m_HandToDrop = new HandToDrop();
		private BattleToActive m_BattleToActive = new BattleToActive();

		public static SkillBase Create()
		{
			return new Attack();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ATTACK;
		}

		public override bool IsPlayEffect()
		{
			return m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING;
		}

		public override bool IsRunning(Player current_player, Player target_player)
		{
			if (m_State != STATE.NONE)
			{
				return true;
			}
			return false;
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if (m_State == STATE.NONE)
			{
				if (!IsExecuteAttackSkill(state_info, current_player))
				{
					return false;
				}
				// Needs the hero to have the Kami feature and at least one card in hand.
				if (!CardTable.IsFeatureKami(current_player.HeroCard.FeatureID))
				{
					return false;
				}
				if (current_player.HandCard.Count < 1)
				{
					return false;
				}
				return true;
			}
			else
			{
				if (!IsCurrentBattlePhase(state_info, current_player, null))
				{
					return false;
				}
				return true;
			}
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			aip = current_player;
			if (m_State == STATE.NONE)
			{
				// The local player goes to the confirm dialog; otherwise the choices come from the
				// play log.
				m_State = this.StateInfo.IsPlayPlayer() ? STATE.FADE : STATE.CONNECT_WAITING;
				return true;
			}
			Stop();
			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;
			switch (m_State)
			{
				case STATE.FADE:
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
					Field.Instance.m_FieldUI.FadeIn(0.4f);

					// A fresh log record collects this run's choices; it is added to PlayLog once
					// the choices are complete.
					PlayLogInfo = new PlayLogInfo(this.StateInfo);
					PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

					m_State = STATE.CONFIRM;
					break;

				case STATE.CONFIRM:
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_Confirm"));
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
					Field.Instance.m_FieldUI.SetConfirmButtonActive(true);

					// Starts the clock for this card's player type if it is stopped, while the
					// player decides.
					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}

					// Red
					Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() =>
					{
						// The red button declines: the clock stops, NO is logged right away and
						// the dialog closes through CLOSE.
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						PlayLogInfo.Param[(int)SKILL_PARAM_0424.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
						PlayLog.Instance.AddLog(PlayLogInfo);
						m_State = STATE.CLOSE;
					});
					// Blue
					Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() =>
					{
						// The blue button accepts: YES is recorded but the log is only added after
						// the character step, and the drop flow starts with true, while the replay
						// in CONNECT_WAITING passes false.
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						PlayLogInfo.Param[(int)SKILL_PARAM_0424.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;

						m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
						m_HandToDrop.StartFlow(true);
						m_State = STATE.HAND_DROP_IN;
					});

					// No case handles CONFIRM_WAIT, so Update idles until one of the callbacks
					// changes m_State.
					m_State = STATE.CONFIRM_WAIT;
					break;
				case STATE.HAND_DROP_IN:
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					m_State = STATE.HAND_DROP;
					break;
				case STATE.HAND_DROP:
					// On completion the chosen hand index is stored in the log for replay.
					if (m_HandToDrop.UpdateFlow(Info, current_player))
					{
						PlayLogInfo.Param[(int)SKILL_PARAM_0424.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
						m_State = STATE.CHARA_ACTIVE_IN;
					}
					break;

				case STATE.CHARA_ACTIVE_IN:
					{
						int cardcnt = 0;
						for (int i = 0; i < current_player.CharacterCard.Count; i++)
						{
							// Only rested characters other than this card move to the BattleTop
							// layer and are counted; every other character is dimmed.
							if (current_player.CharacterCard[i].IsState(CardInfo.STATE.REST) && (current_player.CharacterCard[i].UID != Info.UID))
							{
								current_player.CharacterCard[i].Card.SetLayer(UnityEngine.LayerMask.NameToLayer("BattleTop"));
								cardcnt++;
								continue;
							}
							current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
						}

						if (cardcnt > 0)
						{
							bool isMyCard = this.StateInfo.IsPlayPlayer();
							// A replaying side takes the character index from the log before the
							// flow starts.
							if (!isMyCard) {
								m_BattleToActive.m_SelectCharaIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0424.SELECT_CHARACTER_INDEX];
							}
							m_BattleToActive.StartFlow(isMyCard, false);
							Field.Instance.m_HandScrollList.End();
							m_State = STATE.CHARA_ACTIVE;
						}
						else
						{
							// With no rested character to choose, the log is still added, with
							// index -1, when it is the playing player's log.
							if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0424.SELECT_CHARACTER_INDEX] = -1;
								PlayLog.Instance.AddLog(PlayLogInfo);
							}
							Field.Instance.m_FieldUI.FadeOut(null, 0f);
							m_State = STATE.END;
						}
						break;
					}

				case STATE.CHARA_ACTIVE:
					if (m_BattleToActive.UpdateFlow(Info, current_player, target_player))
					{
						// Only the playing player's side records the index and adds the log; a
						// replay just finishes.
						if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0424.SELECT_CHARACTER_INDEX] = m_BattleToActive.m_SelectCharaIndex;
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						Field.Instance.m_FieldUI.FadeOut(null, 0f);
						m_State = STATE.END;
					}
					break;

				case STATE.CONNECT_WAITING:
					// Outside PvP the opponent's choices are produced here by SetAILog and added
					// to PlayLog, and the code below then polls PlayLog.GetLog for a record.
					if (!Setting.Instance.m_IsPvp)
					{
						PlayLogInfo playloginfo = new PlayLogInfo(this.StateInfo.Clone());
						playloginfo.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						playloginfo.LogType = PlayLogInfo.TYPE.SKILL;
						SetAILog(current_player, target_player, playloginfo);
					}

					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}

					PlayLogInfo log = PlayLog.Instance.GetLog();
					if (log != null)
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						// A SKILL log carries this skill's choices; any other log type goes to the
						// phase's common handling while the state stays in CONNECT_WAITING.
						if (log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							this.PlayLogInfo = log;
							if (this.PlayLogInfo.Param[(int)SKILL_PARAM_0424.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
							{
								// Replays YES by restoring the dropped hand index and starting the
								// drop flow with false.
								m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0424.SELECT_HAND_INDEX];
								m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
								m_HandToDrop.StartFlow(false);
								m_State = STATE.HAND_DROP_IN;
							}
							else
							{
								m_State = STATE.END;
							}
						}
						else
						{
							phase.CommonPlayLogSetting(log);
						}
					}
					break;

				case STATE.CLOSE:
					Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

					m_State = STATE.END;
					break;
				case STATE.END:
					// Clears the BattleTop layer and dimming set in CHARA_ACTIVE_IN from every
					// character card, and repeats this on each poll until Stop.
					for (int i = 0; i < current_player.CharacterCard.Count; i++)
					{
						current_player.CharacterCard[i].Card.SetLayer(UnityEngine.LayerMask.NameToLayer("Default"));
						current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
					}

					result = true;
					break;
			}
			return result;
		}

		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}

		/// <summary>
		/// For an AI player, answers YES only when there is a rested character other than this card
		/// and an unused hand card cheap enough, and writes those choices into log before adding
		/// it.
		/// </summary>
		private void SetAILog(Player current_player, Player target_player, PlayLogInfo log)
		{
			if (current_player.IsAI())
			{
				bool existActive = false;
				int maxPower = 0;
				int maxIndex = 0;

				// Search the resting characters for the one with the highest power.
				for (int i = 0; i < current_player.CharacterCard.Count; i++)
				{
					// The skill's own card is skipped, matching the filter in CHARA_ACTIVE_IN.
					if (current_player.CharacterCard[i].UID != this.Info.UID)
					{
						if (current_player.CharacterCard[i].IsState(CardInfo.STATE.REST))
						{
							existActive = true;
							if (current_player.CharacterCard[i].Power > maxPower)
							{
								maxPower = current_player.CharacterCard[i].Power;
								maxIndex = i;
							}
						}
					}
				}

				// -1 marks that no unused hand card has been seen yet.
				int minIndex = 0;
				int minCost = -1;

				if (existActive)
				{
					// From your hand, search for the lowest cost of unused cards.
					for (int i = 0; i < current_player.HandCard.Count; i++)
					{
						if (!current_player.HandCard[i].IsUse())
						{
							// The lowest cost wins; on a tie the earlier index is kept.
							if ((minCost == -1) || (minCost > current_player.HandCard[i].Cost))
							{
								minCost = current_player.HandCard[i].Cost;
								minIndex = i;
							}
						}
					}

					if (minCost == -1)
					{
						existActive = false;
					}
				}

				if (existActive)
				{
					// The limit depends on the opponent's life: above 3 life cards only cost 0 or
					// 1 passes, otherwise up to cost 2. Example: 4 life with cheapest cost 2 gives
					// NO; 3 life with cost 2 gives YES.
					if (target_player.LifeCard.Count > 3)
					{
						if (minCost >= 2)
						{
							existActive = false;
						}
					}
					else
					{
						if (minCost >= 3)
						{
							existActive = false;
						}
					}

					// Save selected information in the log.
					log.Param[(int)SKILL_PARAM_0424.SELECT_CONFIRM] = (existActive) ? (int)SELECT_TYPE.YES : (int)SELECT_TYPE.NO;
					if (existActive)
					{
						log.Param[(int)SKILL_PARAM_0424.SELECT_HAND_INDEX] = minIndex;
						log.Param[(int)SKILL_PARAM_0424.SELECT_CHARACTER_NUM] = ACTIVE_NUM;
						// maxIndex is the CharacterCard index of the highest-power rested
						// character found above.
						log.Param[(int)SKILL_PARAM_0424.SELECT_CHARACTER_INDEX] = maxIndex;
					}
				}
			}
			else
			{
				// A non-AI player on this path logs NO.
				log.Param[(int)SKILL_PARAM_0424.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
			}
			PlayLog.Instance.AddLog(log);
		}
	}
}
