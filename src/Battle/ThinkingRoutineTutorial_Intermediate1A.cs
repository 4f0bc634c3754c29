/*
 * Runs a fixed tutorial battle. It deals a preset board to each side, then moves a shared step
 * counter through a prepare stage and one turn in which the computer side makes three attacks,
 * each with a bullet choice, interleaved with player defenses and tutorial dialogs. The enemy half
 * advances through TutorialLog, which every log hook routes to and which polls
 * UpdateTutorialStep_Enemy once per frame until a step writes a log entry. The player half
 * advances through SetUpCommonTutorialStep and SetUpCommonTutorialDialog, which take the current
 * phase and phase state. Both halves read and write the static s_MainTurn and s_MainStep, so each
 * step waits for the side that handles it, and Init must run before either half so that this
 * shared state is reset.
 */
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	public class ThinkingRoutineTutorial_Intermediate1A : ThinkingRoutineBase
	{
		#region Define
		/// <summary>
		/// Steps of the prepare stage, used as s_MainStep values: TUTORIAL_1 is 0, TUTORIAL_2 is 1,
		/// and END is 2, where the player update hands over to TURN1.
		/// </summary>
		protected enum PREPARE_STEP
		{
			TUTORIAL_1,
			TUTORIAL_2,

			END,
			NUM
		}

		/// <summary>
		/// Script for turn 1, in the order the steps run. Values run from ATTACK_1 = 0 to
		/// CHAPTER_END = 13. Enemy steps write a log entry, dialog steps open a dialog, and DEFENSE
		/// steps wait for the player's defense.
		/// </summary>
		protected enum TURN1_STEP
		{
			ATTACK_1,
			TUTORIAL_3,
			BULLET_1,
			DEFENSE_1,
			ATTACK_2,
			TUTORIAL_4,
			BULLET_2,
			DEFENSE_2,
			ATTACK_3,
			BULLET_3,
			TUTORIAL_5,
			DEFENSE_3,

			END,
			CHAPTER_END,
			NUM
		}

		/// <summary>
		/// Compared with m_StateInfo.Turn by a direct cast, so a Turn value of 1 maps to TURN1 and
		/// 2 maps to END.
		/// </summary>
		protected enum TURN_STATE
		{
			PREPARE,
			TURN1,

			END
		}
		#endregion

		/// <summary>
		/// Card counts that SetUpPrepare deals in order from the front of the deck. The player side
		/// takes 2 + 2 + 2 + 1 = 7 cards, at indices 0 to 6.
		/// </summary>
		protected const int PLAYER_HAND_NUM = 2;
		protected const int PLAYER_LIFE_NUM = 2;
		protected const int PLAYER_ENERGY_NUM = 2;
		protected const int PLAYER_BATTLE_NUM = 1;

		protected const int ENEMY_HAND_NUM = 0;
		/// <summary>
		/// The enemy side deals life first and then battle characters, 2 + 3 = 5 cards, at indices
		/// 0 to 4.
		/// </summary>
		protected const int ENEMY_LIFE_NUM = 2;
		protected const int ENEMY_ENERGY_NUM = 0;
		protected const int ENEMY_BATTLE_NUM = 3;

		/// <summary>
		/// Static, so every instance of this class shares the turn, step and finish flag, and both
		/// sides of the tutorial advance the same script.
		/// </summary>
		static TURN_STATE s_MainTurn;
		static int s_MainStep;
		static bool s_IsFinishChapter;
		/// <summary>
		/// The previous step, phase and phase state are kept per instance and compared on each
		/// SetUpCommonTutorialStep call to tell whether the step or the phase changed.
		/// </summary>
		int m_MainPrevStep;
		StateInfo.PHASE m_MainPrevPhase;
		int m_MainPrevPhaseState;
		/// <summary>
		/// Set once any bullet step misses its expected phase. From then on, each later dialog step
		/// is skipped by advancing past it. Only Init clears it.
		/// </summary>
		bool m_IsBreakFlow;

		protected override void Init()
		{
			base.Init();

			s_MainTurn = TURN_STATE.PREPARE;
			s_MainStep = 0;
			s_IsFinishChapter = false;

			m_MainPrevStep = -1;
			// PHASE.NUM and -1 are sentinels that no real call supplies, so the first
			// SetUpCommonTutorialStep call reports both the step and the phase as new.
			m_MainPrevPhase = StateInfo.PHASE.NUM;
			m_MainPrevPhaseState = -1;
			m_IsBreakFlow = false;
		}

		protected override IEnumerator PrepareLog(PlayLogInfo log)
		{
			yield return TutorialLog(log);
		}

		protected override IEnumerator ChargeLog(PlayLogInfo log)
		{
			yield return TutorialLog(log);
		}

		protected override IEnumerator MainLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log, skill_flow);
		}

		protected override IEnumerator BattleLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log, skill_flow);
		}

		protected override IEnumerator BulletLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log, skill_flow);
		}

		protected override IEnumerator DefenseLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log, skill_flow);
		}

		protected override IEnumerator CounterAttackLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log, skill_flow);
		}

		protected override IEnumerator CounterPlaceLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log, skill_flow);
		}

		protected override IEnumerator BlockerSkillLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log, skill_flow);
		}

		protected IEnumerator TutorialLog(PlayLogInfo log, SkillFlow skill_flow = null)
		{
			// Runs the enemy step at least once, then once per frame while no step has written a
			// log type. A step that only redirects s_MainStep, such as a bullet step that jumps
			// ahead, leaves the type NONE and is followed next frame by the step it jumped to.
			do
			{
				UpdateTutorialStep_Enemy(log, skill_flow);
				yield return null;
			}
			while (log.LogType == PlayLogInfo.TYPE.NONE);

			// Marks the routine finished only after a log type was produced, so whatever consumes
			// m_State sees the written log.
			m_State = ThinkingRoutineBase.STATE.END;
		}

		// 先攻はプレイヤー
		public override bool IsPlayerFirst()
		{
			// Returns the opposite of the base class's answer.
			return (!base.IsPlayerFirst());
		}

		// チャージはプレイヤー
		public override bool IsPlayerCharge()
		{
			return true;
		}

		public override StateInfo.PHASE GetStartPhase()
		{
			return StateInfo.PHASE.MAIN;
		}

		public override bool IsTutorialFinish()
		{
			return s_IsFinishChapter;
		}

		public override bool HasNextTutorial()
		{
			return true;
		}

		/// <summary>
		/// Moves cards from the front of the deck list into zones by index, so the deck must
		/// already hold at least 7 cards for the player side or 5 for the enemy side.
		/// </summary>
		public override void SetUpPrepare()
		{
			List<CardInfo> deck = m_AIPlayer.Deck.GetCard(CardInfo.POSITION.DECK);

			int index = 0;
			// Both branches evolve the hero and set MOVE on it. Only the enemy branch then also
			// sets REST on the hero.
			if (m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY)
			{
				m_AIPlayer.SetEvert(CardInfo.STATE.EVOLUTION, true);
				m_AIPlayer.HeroCard.SetState(CardInfo.STATE.MOVE, true);
				m_AIPlayer.HeroCard.Card.ChangeEvolution();

				for (int i = 0; i < PLAYER_HAND_NUM; i++)
				{
					deck[index].Position = CardInfo.POSITION.HAND;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.HandCard, deck[index]);
					index++;
				}

				for (int i = 0; i < PLAYER_LIFE_NUM; i++)
				{
					deck[index].Position = CardInfo.POSITION.LIFE;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.LifeCard, deck[index]);
					index++;
				}

				for (int i = 0; i < PLAYER_ENERGY_NUM; i++)
				{
					deck[index].Position = CardInfo.POSITION.ENERGY;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.EnergyCard, deck[index]);
					index++;
				}

				for (int i = 0; i < PLAYER_BATTLE_NUM; i++)
				{
					deck[index].Position = CardInfo.POSITION.CHARACTER;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.CharacterCard, deck[index]);
					index++;
				}

				// Uses an exact type comparison, so a subclass of Skill_NA_0048.Place would not
				// match. This assumes the first character has at least one skill.
				if (m_AIPlayer.CharacterCard[0].SkillList[0].GetType() == typeof(Skill_NA_0048.Place))
				{
					(m_AIPlayer.CharacterCard[0].SkillList[0] as Skill_NA_0048.Place).AlreadyDone();
				}
			}
			else
			{
				m_AIPlayer.SetEvert(CardInfo.STATE.EVOLUTION, true);
				m_AIPlayer.HeroCard.SetState(CardInfo.STATE.MOVE, true);
				m_AIPlayer.HeroCard.Card.ChangeEvolution();
				m_AIPlayer.HeroCard.SetState(CardInfo.STATE.REST, true);

				for (int i = 0; i < ENEMY_LIFE_NUM; i++)
				{
					deck[index].Position = CardInfo.POSITION.LIFE;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.LifeCard, deck[index]);
					index++;
				}

				for (int i = 0; i < ENEMY_BATTLE_NUM; i++)
				{
					deck[index].Position = CardInfo.POSITION.CHARACTER;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.CharacterCard, deck[index]);
					index++;
				}
			}

		}

		public override bool SetUpCommonTutorialStep(StateInfo.PHASE phase, int phase_state)
		{
			// Restarts the step at 0 whenever the battle's turn number differs from the current
			// script turn. PREPARE is exempt, because it ends only when the player update switches
			// to TURN1 itself.
			if(s_MainTurn != TURN_STATE.PREPARE && s_MainTurn != (TURN_STATE)m_StateInfo.Turn)
			{
				s_MainTurn = (TURN_STATE)m_StateInfo.Turn;
				s_MainStep = 0;
			}

			bool init_step = (m_MainPrevStep != s_MainStep);
			bool init_phase = (m_MainPrevPhase != phase || m_MainPrevPhaseState != phase_state);

			m_MainPrevStep = s_MainStep;
			m_MainPrevPhase = phase;
			m_MainPrevPhaseState = phase_state;

			// Only the instance whose hero is on the PLAY side drives the player script and
			// returns true; the other instance returns false and changes nothing beyond the
			// previous-state fields.
			if (m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY)
			{
				UpdateTutorialStep_Player(phase, phase_state, init_step, init_phase);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Each dialog step fires only at its exact phase and phase state. s_MainStep advances
		/// before Open is called, so the step moves on whatever Open returns.
		/// </summary>
		public override bool SetUpCommonTutorialDialog(StateInfo.PHASE phase, int phase_state)
		{
			switch (s_MainTurn)
			{
				case TURN_STATE.PREPARE:
					switch ((PREPARE_STEP)s_MainStep)
					{
						case PREPARE_STEP.TUTORIAL_1:
							if (phase == StateInfo.PHASE.PREPARE && phase_state == 22)
							{
								// PREPARE with phase_state 22 both opens dialog 1 and, on a later
								// call, dialog 2, moving the step from 0 to 2 (END).
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 1, true);
							}
							break;
						case PREPARE_STEP.TUTORIAL_2:
							if (phase == StateInfo.PHASE.PREPARE && phase_state == 22)
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 2, true);
							}
							break;
					}
					break;
				case TURN_STATE.TURN1:
					switch ((TURN1_STEP)s_MainStep)
					{
						case TURN1_STEP.TUTORIAL_3:
							// After a broken flow, the dialog is skipped and the step moves on, so
							// the following enemy or defense step can still run.
							if(m_IsBreakFlow)
							{
								s_MainStep++;
							}
							else
							{
								if (phase == StateInfo.PHASE.BATTLE && phase_state == 29)
								{
									s_MainStep++;
									return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 3, true);
								}
							}
							break;
						case TURN1_STEP.TUTORIAL_4:
							if (m_IsBreakFlow)
							{
								s_MainStep++;
							}
							else
							{
								if (phase == StateInfo.PHASE.BATTLE && phase_state == 19)
								{
									s_MainStep++;
									return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 4, true);
								}
							}
							break;
						case TURN1_STEP.TUTORIAL_5:
							if (m_IsBreakFlow)
							{
								s_MainStep++;
							}
							else
							{
								if (phase == StateInfo.PHASE.BATTLE && phase_state == 19)
								{
									s_MainStep++;
									return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 5, true);
								}
							}
							break;
					}
					break;

			}
			return false;
		}

		void UpdateTutorialStep_Player(StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase)
		{
			switch (s_MainTurn)
			{
				case TURN_STATE.PREPARE:
					UpdateTutorialStepPrepare_Player(phase, phase_state, init_step, init_phase);
					break;
				case TURN_STATE.TURN1:
					UpdateTutorialStepTurn1_Player(phase, phase_state, init_step, init_phase);
					break;
			}
		}

		void UpdateTutorialStep_Enemy(PlayLogInfo log, SkillFlow skill_flow)
		{
			switch (s_MainTurn)
			{
				case TURN_STATE.PREPARE:
					UpdateTutorialStepPrepare_Enemy(log, skill_flow);
					break;
				case TURN_STATE.TURN1:
					UpdateTutorialStepTurn1_Enemy(log, skill_flow);
					break;
			}
		}

		// 準備状態のプレイヤーの挙動
		void UpdateTutorialStepPrepare_Player(StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase)
		{
			PREPARE_STEP step = (PREPARE_STEP)s_MainStep;
			switch (step)
			{
				case PREPARE_STEP.TUTORIAL_1:
					break;

				case PREPARE_STEP.TUTORIAL_2:
					break;
				case PREPARE_STEP.END:
					s_MainTurn = TURN_STATE.TURN1;
					s_MainStep = 0;
					break;
			}
		}
		
		void UpdateTutorialStepTurn1_Player(StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase)
		{
			// A step with no case here, such as an ATTACK or BULLET step, is left for the enemy
			// update or the dialog method to advance.
			switch ((TURN1_STEP)s_MainStep)
			{
				case TURN1_STEP.TUTORIAL_3:
					break;

				case TURN1_STEP.DEFENSE_1:
					// On DEFENSE with phase_state 26, every TU_NON_* restriction on both sides is
					// lifted before the script moves on to the next attack.
					if (phase == StateInfo.PHASE.DEFENSE && phase_state == 26)
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;

				case TURN1_STEP.TUTORIAL_4:
					break;

				case TURN1_STEP.DEFENSE_2:
					if (phase == StateInfo.PHASE.DEFENSE && phase_state == 26)
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;

				case TURN1_STEP.TUTORIAL_5:
					break;

				case TURN1_STEP.DEFENSE_3:
					if (phase == StateInfo.PHASE.DEFENSE && phase_state == 26)
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;

				// Sets the finish flag at the first END phase once the enemy has written MAIN_END.
				// IsTutorialFinish reports this flag.
				case TURN1_STEP.CHAPTER_END:
					if(phase == StateInfo.PHASE.END)
					{
						s_IsFinishChapter = true;
					}
					break;
			}
		}

		void UpdateTutorialStepPrepare_Enemy(PlayLogInfo log, SkillFlow skill_flow)
		{
		}

		/// <summary>
		/// Reads the phase from m_StateInfo itself, not from the caller, because the log hooks pass
		/// only the log and skill flow.
		/// </summary>
		void UpdateTutorialStepTurn1_Enemy(PlayLogInfo log, SkillFlow skill_flow)
		{
			StateInfo.PHASE phase = m_StateInfo.Phase;
			int phase_state = m_StateInfo.GetPhaseState();

			switch ((TURN1_STEP)s_MainStep)
			{
				case TURN1_STEP.ATTACK_1:
					// Finds the attacker by SysID and targets the player's hero. A missing SysID
					// leaves Find returning null.
					CardInfo yamcha = m_AIPlayer.CharacterCard.Find((CardInfo info) => { return info.SysID == "87"; });
					CardInfo panel_car = m_TargetPlayer.HeroCard;

					// Param holds attacker position and index, then target position and index, in
					// that order. The step then moves to TUTORIAL_3, which waits for the dialog
					// method.
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)yamcha.Position;
					log.Param[1] = yamcha.PosIndex;
					log.Param[2] = (int)panel_car.Position;
					log.Param[3] = panel_car.PosIndex;
					s_MainStep++;
					break;
				case TURN1_STEP.BULLET_1:
					// The bullet choice is written only in BATTLE with phase_state 19. Otherwise,
					// the script jumps straight to ATTACK_2, skipping DEFENSE_1, and the flow is
					// marked as broken.
					if (phase == StateInfo.PHASE.BATTLE && phase_state == 19)
					{
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = 0;
						s_MainStep++;
					}
					else
					{
						m_IsBreakFlow = true;
						// Example: s_MainStep goes from 2 (BULLET_1) to 4 (ATTACK_2), and the next
						// frame writes the second attack.
						s_MainStep = (int)TURN1_STEP.ATTACK_2;
					}
					break;

				case TURN1_STEP.ATTACK_2:
					CardInfo vegeta = m_AIPlayer.CharacterCard.Find((CardInfo info) => { return info.SysID == "71"; });
					CardInfo panel_truck = m_TargetPlayer.HeroCard;

					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)vegeta.Position;
					log.Param[1] = vegeta.PosIndex;
					log.Param[2] = (int)panel_truck.Position;
					log.Param[3] = panel_truck.PosIndex;
					s_MainStep++;
					break;

				case TURN1_STEP.BULLET_2:
					if (phase == StateInfo.PHASE.BATTLE && phase_state == 19)
					{
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = 0;
						s_MainStep++;
					}
					else
					{
						m_IsBreakFlow = true;
						s_MainStep = (int)TURN1_STEP.ATTACK_3;
					}
					break;

				case TURN1_STEP.ATTACK_3:
					CardInfo tenshinhan = m_AIPlayer.CharacterCard.Find((CardInfo info) => { return info.SysID == "42"; });
					CardInfo panel_cooler = m_TargetPlayer.HeroCard;

					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)tenshinhan.Position;
					log.Param[1] = tenshinhan.PosIndex;
					log.Param[2] = (int)panel_cooler.Position;
					log.Param[3] = panel_cooler.PosIndex;
					s_MainStep++;
					break;

				case TURN1_STEP.BULLET_3:
					if (phase == StateInfo.PHASE.BATTLE && phase_state == 19)
					{
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = 0;
						s_MainStep++;
					}
					else
					{
						m_IsBreakFlow = true;
						// Here the jump goes to END, skipping TUTORIAL_5 and DEFENSE_3, because
						// BULLET_3 comes before them in the enum.
						s_MainStep = (int)TURN1_STEP.END;
					}
					break;

				case TURN1_STEP.END:
					// Writing MAIN_END moves the step to CHAPTER_END, where the player update
					// waits for the END phase.
					log.LogType = PlayLogInfo.TYPE.MAIN_END;
					s_MainStep++;
					break;
			}
		}

		protected bool SetPayCardCostLog(PlayLogInfo log, CardInfo card_info)
		{
			// コスト支払おうとしてるカードならリストにいれちゃだめ。
			List<int> energy_card_list = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, card_info, false);

			// The flags are cleared first, so only the energy indices returned this time stay set.
			log.ClearFlag();
			foreach (int index in energy_card_list)
			{
				log.SetFlag(index, true);
			}

			// Succeeds when some energy was picked or the card costs nothing. Example: a zero-cost
			// card with an empty list still returns true.
			return (energy_card_list.Count > 0 || card_info.CostColor.TotalCost == 0);
		}

		protected bool SetPayComboCostLog(PlayLogInfo log, CardInfo card_info)
		{
			// コスト支払おうとしてるカードならリストにいれちゃだめ。
			List<int> energy_card_list = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, card_info, true);

			log.ClearFlag();
			foreach (int index in energy_card_list)
			{
				log.SetFlag(index, true);
			}

			// Same as the card cost version, but the zero check uses ComboCost.
			return (energy_card_list.Count > 0 || card_info.ComboCost == 0);
		}

		protected void SetCardControl(CardInfo card_info, bool control_enable)
		{
			// Each TU_NON_* state is the inverse of control_enable, so passing true lifts all five
			// restrictions and false applies them.
			card_info.SetState(CardInfo.STATE.TU_NON_ATTACK, !control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_TARGET, !control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_SELECT, !control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_BULLET, !control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_PLACE, !control_enable);
		}

		protected void SetCardControl(List<CardInfo> card_list, bool control_enable)
		{
			foreach (var card_info in card_list)
			{
				SetCardControl(card_info, control_enable);
			}
		}

		protected void SetCardControlAll(bool control_enable)
		{
			// 全部のカードをリストアップしとく
			List<CardInfo> card_list = new List<CardInfo>();
			// Collects hero, hand, energy, character, bullet and drop cards of both players. Life
			// cards are not included, so their flags stay as they are.
			card_list.Add(m_AIPlayer.HeroCard);
			card_list.AddRange(m_AIPlayer.HandCard);
			card_list.AddRange(m_AIPlayer.EnergyCard);
			card_list.AddRange(m_AIPlayer.CharacterCard);
			card_list.AddRange(m_AIPlayer.BulletCard);
			card_list.AddRange(m_AIPlayer.DropCard);
			card_list.Add(m_TargetPlayer.HeroCard);
			card_list.AddRange(m_TargetPlayer.HandCard);
			card_list.AddRange(m_TargetPlayer.EnergyCard);
			card_list.AddRange(m_TargetPlayer.CharacterCard);
			card_list.AddRange(m_TargetPlayer.BulletCard);
			card_list.AddRange(m_TargetPlayer.DropCard);

			SetCardControl(card_list, control_enable);
		}

		protected void SetCardControlExcept(List<CardInfo> except_list, bool control_enable)
		{
			// exceptリストを除く全部のカードをリストアップしとく
			List<CardInfo> card_list = new List<CardInfo>();
			card_list.Add(m_AIPlayer.HeroCard);
			card_list.AddRange(m_AIPlayer.HandCard);
			card_list.AddRange(m_AIPlayer.EnergyCard);
			card_list.AddRange(m_AIPlayer.CharacterCard);
			card_list.AddRange(m_AIPlayer.BulletCard);
			card_list.AddRange(m_AIPlayer.DropCard);
			card_list.Add(m_TargetPlayer.HeroCard);
			card_list.AddRange(m_TargetPlayer.HandCard);
			card_list.AddRange(m_TargetPlayer.EnergyCard);
			card_list.AddRange(m_TargetPlayer.CharacterCard);
			card_list.AddRange(m_TargetPlayer.BulletCard);
			card_list.AddRange(m_TargetPlayer.DropCard);

			// except_listに存在してないカードのみ
			card_list.RemoveAll(
				(CardInfo info) =>
				{
					// Matches by UID rather than by reference, so a different CardInfo object for
					// the same card is still excluded.
					return (except_list.Find((CardInfo info2) => { return (info.UID == info2.UID); }) != null);
				}
			);

			SetCardControl(card_list, control_enable);
		}

		protected void ClearCardControl(CardInfo card_info)
		{
			// Sets the same five states to false, which has the same effect as SetCardControl with
			// control_enable true.
			card_info.SetState(CardInfo.STATE.TU_NON_ATTACK, false);
			card_info.SetState(CardInfo.STATE.TU_NON_TARGET, false);
			card_info.SetState(CardInfo.STATE.TU_NON_SELECT, false);
			card_info.SetState(CardInfo.STATE.TU_NON_BULLET, false);
			card_info.SetState(CardInfo.STATE.TU_NON_PLACE, false);
		}

		protected void ClearCardControl(List<CardInfo> card_list)
		{
			foreach (var card_info in card_list)
			{
				ClearCardControl(card_info);
			}
		}

		protected void ClearCardControlAll()
		{
			// 全部のカードをリストアップしとく
			List<CardInfo> card_list = new List<CardInfo>();
			// Uses the same zones as SetCardControlAll, so life cards keep whatever restrictions
			// they already have.
			card_list.Add(m_AIPlayer.HeroCard);
			card_list.AddRange(m_AIPlayer.HandCard);
			card_list.AddRange(m_AIPlayer.EnergyCard);
			card_list.AddRange(m_AIPlayer.CharacterCard);
			card_list.AddRange(m_AIPlayer.BulletCard);
			card_list.AddRange(m_AIPlayer.DropCard);
			card_list.Add(m_TargetPlayer.HeroCard);
			card_list.AddRange(m_TargetPlayer.HandCard);
			card_list.AddRange(m_TargetPlayer.EnergyCard);
			card_list.AddRange(m_TargetPlayer.CharacterCard);
			card_list.AddRange(m_TargetPlayer.BulletCard);
			card_list.AddRange(m_TargetPlayer.DropCard);

			ClearCardControl(card_list);
		}
	}
}
