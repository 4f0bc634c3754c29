/*
 * Runs an activated main-phase skill as a state machine: the card moves itself from battle to the
 * drop pile, may return chosen drop cards to hand, then lowers one opposing character's power
 * until the turn changes. IsExecute gates the first start and, while running, keeps returning true
 * so that Start can restore power or stop the skill. Start either drives the choices locally or
 * waits for a play log from the other side, and Update advances the sub-flows each frame. Choices
 * travel through PlayLogInfo.Param, which AIPlayLog fills for a computer opponent, and the power
 * taken is stored so PowerReset can give it back.
 */
using System;
using System.Collections.Generic;

namespace Battle.Skill_NA_0161
{
	public class Activated : SkillBase
	{
		/// <summary>
		/// Indices into PlayLogInfo.Param: SELECT_NUM is 3 and the others follow as 4, 5 and 6. The
		/// two target slots hold drop-pile PosIndex values, SELECT_CHARACTER_INDEX holds an
		/// opposing character's PosIndex, and -1 marks an empty slot.
		/// </summary>
		public enum SKILL_PARAM_SUB
		{
			SELECT_NUM = 3,
			SELECT_TARGET_INDEX_1,
			SELECT_TARGET_INDEX_2,
			SELECT_CHARACTER_INDEX
		}

		/// <summary>
		/// Local play runs THIS_DROP, BATTLE_DROP, then either DROP_BATTLE or straight to
		/// POWER_DOWN, then CHECK_POWER and END. The other side starts in CONNECT_WAITING and joins
		/// at THIS_DROP once a log arrives. Only NONE counts as not running.
		/// </summary>
		private enum STATE
		{
			NONE,
			THIS_DROP,
			BATTLE_DROP,
			DROP_BATTLE,
			CONNECT_WAITING,
			POWER_DOWN,
			CHECK_POWER,
			END
		}

		/// <summary>
		/// Amount requested from CommonFieldPowerDownTarget; the amount actually applied comes back
		/// into m_PowerDownParam.
		/// </summary>
		private const int POWER_DOWN_PARAM = 10000;

		private const int SELECT_NUM = 1;

		private Activated.STATE m_State;

		private Player m_CurrentPlayer;

		private Player m_TargetPlayer;

		private Card m_TargetCard;

		/// <summary>
		/// Turn in which IsExecute armed the skill. The power-down holds while the turn is
		/// unchanged, and a different turn makes Start call Stop.
		/// </summary>
		private int m_ExecTurn;

		/// <summary>
		/// Power actually removed from m_TargetCard, kept so that PowerReset adds back exactly that
		/// much.
		/// </summary>
		private int m_PowerDownParam;

		/// <summary>
		/// Strings that IsSelectableCard looks for in a card's CharaID; a drop card matching either
		/// one may be chosen.
		/// </summary>
		private string TARGET_CHARA_ID = "孫悟空:Br";

		private string TARGET_CHARA_ID_2 = "ベジータ:Br";

		private BattleToDrop m_BattleToDrop = new BattleToDrop();

		private DropToHand m_DropToHand = new DropToHand();

		private CheckPower m_CheckPower = new CheckPower();

		public static SkillBase Create()
		{
			return new Activated();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, base.Card.gameObject, base.Card.GetCardEffectRot(), 0f);
		}

		public override bool IsPlayEffect()
		{
			return false;
		}

		public override bool IsRunning(Player current_player, Player target_player)
		{
			return this.m_State != Activated.STATE.NONE;
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// Every gate must pass, and the opposing characters' power must add up to more than
			// zero, so having no opposing characters also blocks the skill.
			if (this.m_State == Activated.STATE.NONE)
			{
				if (!base.IsEnableSkill(current_player, target_player))
				{
					return base.SetReady(false);
				}
				if (state_info.Phase != Battle.StateInfo.PHASE.MAIN)
				{
					return base.SetReady(false);
				}
				if (!base.IsCurrentTurn(state_info, current_player))
				{
					return base.SetReady(false);
				}
				if (this.Info.Position != CardInfo.POSITION.CHARACTER)
				{
					return base.SetReady(false);
				}
				bool has_selectable = false;
				for (int i = 0; i < current_player.DropCard.Count; i++)
				{
					if (this.IsSelectableCard(current_player.DropCard[i]))
					{
						has_selectable = true;
						break;
					}
				}
				int total_power = 0;
				for (int j = 0; j < target_player.CharacterCard.Count; j++)
				{
					total_power += target_player.CharacterCard[j].Power;
				}
				if (!has_selectable || total_power <= 0)
				{
					return base.SetReady(false);
				}
				// Stored so that later calls can tell whether the turn has moved on.
				this.m_ExecTurn = state_info.Turn;
				return base.SetReady(true);
			}
			else
			{
				// While running, returning true makes the caller call Start again; once the
				// lowered card has left the effect area, that Start call restores its power.
				if (this.m_TargetCard != null && base.IsEffectExitPos(this.m_TargetCard.Info))
				{
					base.SetReady(false);
					return true;
				}
				// In the same turn there is nothing to do and the power-down stays. In a later
				// turn this returns true so that Start can call Stop.
				if (this.m_ExecTurn == state_info.Turn)
				{
					return base.SetReady(false);
				}
				return true;
			}
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// On the first call the operating player makes the choices locally, and the other side
			// waits in CONNECT_WAITING for the matching log.
			if (this.m_State == Activated.STATE.NONE)
			{
				base.PlayLogInfo = log;
				this.m_CurrentPlayer = current_player;
				if (base.IsOperationPlayer(base.StateInfo, current_player))
				{
					this.m_State = Activated.STATE.THIS_DROP;
				}
				else
				{
					this.m_State = Activated.STATE.CONNECT_WAITING;
				}
				base.SetReady(false);
				return true;
			}
			// Repeat calls come from IsExecute returning true while the skill runs. They undo the
			// power-down if the target has left, and end the skill once the turn differs from
			// m_ExecTurn.
			if (this.m_TargetCard != null && base.IsEffectExitPos(this.m_TargetCard.Info))
			{
				this.PowerReset();
			}
			if (this.m_ExecTurn != base.StateInfo.Turn)
			{
				this.Stop();
			}
			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;
			switch (this.m_State)
			{
			case Activated.STATE.THIS_DROP:
				// Sends this card, at its PosIndex, from the battle area to the drop pile.
				this.m_BattleToDrop.StartFlow(false, this.Info.PosIndex, true, false, false);
				this.m_State = Activated.STATE.BATTLE_DROP;
				break;
			case Activated.STATE.BATTLE_DROP:
				// After the drop, the remaining characters are renumbered 0..Count-1 and set
				// moving to close the gap. For example, with three left, PosIndex becomes 0, 1 and
				// 2, and PosNum is 3 for each.
				if (this.m_BattleToDrop.UpdateFlow(base.Card.Info, current_player))
				{
					base.OpponentSelectIn(current_player, target_player, false);
					for (int i = 0; i < current_player.CharacterCard.Count; i++)
					{
						current_player.CharacterCard[i].PosIndex = i;
						current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count;
						current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true, true);
						current_player.CharacterCard[i].SetState(CardInfo.STATE.CONTROL, false, true);
					}
					// When no drop card was chosen but a character target was given, the
					// drop-to-hand flow is skipped.
					if (this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_NUM] == 0 && this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_CHARACTER_INDEX] != -1)
					{
						this.m_State = Activated.STATE.POWER_DOWN;
					}
					else
					{
						bool is_play_player = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
						this.m_DropToHand.TypeClear();
						// When the log came from the other player, their choices are replayed.
						// With SELECT_NUM 2, the indices are read from Param[4] and Param[5].
						if (!is_play_player)
						{
							this.m_DropToHand.m_SelectNum = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_NUM];
							for (int j = 0; j < this.m_DropToHand.m_SelectNum; j++)
							{
								this.m_DropToHand.AddSelectIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + j]);
							}
						}
						this.m_DropToHand.StartFlow(is_play_player, current_player, target_player);
						this.m_State = Activated.STATE.DROP_BATTLE;
					}
				}
				break;
			case Activated.STATE.DROP_BATTLE:
				if (this.m_DropToHand.UpdateFlow(phase, base.StateInfo, this.Info))
				{
					base.OpponentSelectEnd(current_player, target_player);
					// A -1 character index means no target was picked, so the power-down is
					// skipped.
					if (this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_CHARACTER_INDEX] != -1)
					{
						this.m_State = Activated.STATE.POWER_DOWN;
					}
					else
					{
						this.m_State = Activated.STATE.END;
					}
				}
				break;
			case Activated.STATE.CONNECT_WAITING:
				// Against the computer, the thinking routine produces the answer log for this
				// skill and queues it.
				if (!Setting.Instance.m_IsPvp)
				{
					PlayLogInfo playLogInfo = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
					if (playLogInfo != null)
					{
						PlayLog.Instance.AddLog(playLogInfo);
					}
				}
				// The opponent's clock runs while their choice is awaited, and it stops as soon as
				// any log arrives.
				if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(target_player.HeroCard.PlayerType);
				}
				PlayLogInfo log = PlayLog.Instance.GetLog();
				if (log != null)
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					if (log.LogType == Battle.PlayLogInfo.TYPE.SKILL)
					{
						base.PlayLogInfo = log;
						// A log that picked drop cards or a character starts the full flow, and
						// the character target is found by matching PosIndex with
						// SELECT_CHARACTER_INDEX. A log with nothing picked ends the skill.
						if (log.Param[(int)SKILL_PARAM_SUB.SELECT_NUM] > 0 || log.Param[(int)SKILL_PARAM_SUB.SELECT_CHARACTER_INDEX] != -1)
						{
							for (int m = 0; m < target_player.CharacterCard.Count; m++)
							{
								if (target_player.CharacterCard[m].PosIndex == this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_CHARACTER_INDEX])
								{
									this.m_TargetCard = target_player.CharacterCard[m].Card;
									break;
								}
							}
							this.m_State = Activated.STATE.THIS_DROP;
						}
						else
						{
							this.m_State = Activated.STATE.END;
						}
					}
					else
					{
						// Logs of any other type are passed to the phase's common handling.
						phase.CommonPlayLogSetting(log);
					}
				}
				break;
			case Activated.STATE.POWER_DOWN:
				// Applies the power-down to m_TargetCard and keeps the returned amount for
				// PowerReset. CheckPower then runs until it reports done.
				this.m_PowerDownParam = base.CommonFieldPowerDownTarget(base.StateInfo, current_player, target_player, POWER_DOWN_PARAM, this.m_TargetCard, true);
				this.m_CheckPower.StartFlow(this.m_TargetCard, current_player, target_player);
				this.m_State = Activated.STATE.CHECK_POWER;
				break;
			case Activated.STATE.CHECK_POWER:
				if (this.m_CheckPower.UpdateFlow())
				{
					this.m_State = Activated.STATE.END;
				}
				break;
			case Activated.STATE.END:
				result = true;
				break;
			}
			return result;
		}

		/// <summary>
		/// Undoes any power-down before returning to NONE, so both Reset and a turn change restore
		/// the target.
		/// </summary>
		public override void Stop()
		{
			this.PowerReset();
			this.m_State = Activated.STATE.NONE;
		}

		public override void Reset()
		{
			this.Stop();
		}

		public override bool IsPowerDownTarget(CardInfo info)
		{
			// Matched by UID, so only the card currently held in m_TargetCard answers true.
			return this.m_TargetCard != null && this.m_TargetCard.Info.UID == info.UID;
		}

		private void PowerReset()
		{
			// Gives back the stored m_PowerDownParam through both TargetUpAttackParam and
			// AddUpPower. Clearing m_TargetCard afterwards makes any further call do nothing, so
			// power is not restored twice.
			if (this.m_TargetCard != null)
			{
				base.TargetUpAttackParam(this.m_CurrentPlayer, this.m_PowerDownParam, this.m_TargetCard.Info);
				this.m_TargetCard.Info.AddUpPower(this.m_PowerDownParam);
				this.m_TargetCard.Info.IsUpdateParam = true;
				this.m_TargetCard = null;
			}
		}

		private void UpdateSelectCard(Card card)
		{
			// Toggles the selection: picking a different card replaces the old one and clears the
			// old card's frame, while picking the same card deselects it.
			if (this.m_TargetCard == null || this.m_TargetCard.Info.UID != card.Info.UID)
			{
				if (this.m_TargetCard != null)
				{
					base.SetSelectFrame(false, this.m_TargetCard, 0);
				}
				this.m_TargetCard = card;
			}
			else
			{
				base.SetSelectFrame(false, this.m_TargetCard, 0);
				this.m_TargetCard = null;
			}
		}

		/// <summary>
		/// Starts from an empty choice, with SELECT_NUM 0 and every slot -1. Among the selectable
		/// drop cards, the first slot takes a card with SysID 154, else 155, else 156, and the
		/// second slot does the same with 157, 158 and 159. The select_index checks keep the
		/// earliest SysID in each list.
		/// </summary>
		public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
		{
			base.AIPlayLog(ai_log, current_player, target_player);
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_NUM] = 0;
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = -1;
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_2] = -1;
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_CHARACTER_INDEX] = -1;
			List<CardInfo> drop_pile = new List<CardInfo>(current_player.DropCard);
			drop_pile.RemoveAll((CardInfo info) => !this.IsSelectableCard(info));
			int select_index_1 = -1;
			int found_index = drop_pile.FindIndex((CardInfo x) => x.SysID == "154");
			if (found_index != -1 && select_index_1 == -1)
			{
				select_index_1 = drop_pile[found_index].PosIndex;
			}
			found_index = drop_pile.FindIndex((CardInfo x) => x.SysID == "155");
			if (found_index != -1 && select_index_1 == -1)
			{
				select_index_1 = drop_pile[found_index].PosIndex;
			}
			found_index = drop_pile.FindIndex((CardInfo x) => x.SysID == "156");
			if (found_index != -1 && select_index_1 == -1)
			{
				select_index_1 = drop_pile[found_index].PosIndex;
			}
			int select_index_2 = -1;
			found_index = drop_pile.FindIndex((CardInfo x) => x.SysID == "157");
			if (found_index != -1 && select_index_2 == -1)
			{
				select_index_2 = drop_pile[found_index].PosIndex;
			}
			found_index = drop_pile.FindIndex((CardInfo x) => x.SysID == "158");
			if (found_index != -1 && select_index_2 == -1)
			{
				select_index_2 = drop_pile[found_index].PosIndex;
			}
			found_index = drop_pile.FindIndex((CardInfo x) => x.SysID == "159");
			if (found_index != -1 && select_index_2 == -1)
			{
				select_index_2 = drop_pile[found_index].PosIndex;
			}
			// Found indices are packed starting at SELECT_TARGET_INDEX_1. If only the second slot
			// found a card, it lands in Param[4] and SELECT_NUM becomes 1.
			if (select_index_1 != -1 || select_index_2 != -1)
			{
				int select_num = 0;
				if (select_index_1 != -1)
				{
					ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + select_num] = select_index_1;
					select_num++;
				}
				if (select_index_2 != -1)
				{
					ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + select_num] = select_index_2;
					select_num++;
				}
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_NUM] = select_num;
			}
			List<CardInfo> chara_list = new List<CardInfo>(target_player.CharacterCard);
			// Sorting by descending Power makes the strongest opposing character the target; with
			// no characters, the index stays -1.
			chara_list.Sort((CardInfo x, CardInfo y) => -x.Power.CompareTo(y.Power));
			if (chara_list.Count > 0)
			{
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_CHARACTER_INDEX] = chara_list[0].PosIndex;
			}
		}

		protected bool IsSelectableCard(CardInfo info)
		{
			return CardTable.IsContainChar(info.CharaID, this.TARGET_CHARA_ID, null) || CardTable.IsContainChar(info.CharaID, this.TARGET_CHARA_ID_2, null);
		}
	}
}
