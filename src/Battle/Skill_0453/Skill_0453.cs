/*
 * Defines three skills. Attack reuses DefaultAttack with one hand draw and +5000 on the leader,
 * and Automatic moves one card from the deck to life through DeckDrawToLife, then shuffles the
 * life cards. Activated works in its owner's main phase with at least two energy cards. It sends
 * two energy cards to the drop pile and then runs the character-break flow on opposing characters
 * of cost 3 or less. The indices come either from the select-card UI or from replaying the energy
 * and character indices stored in the PlayLogInfo params.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0453 {
	// 攻撃：効果
	// 指定したカードにパワーアップ
	// ドローする。
	public class Attack: DefaultAttack {
		private const int DRAW_PARAM			= 1;
		private const int POWER_UP_PARAM		= 5000;
		
		public static SkillBase Create() {
			Attack inst = new Attack();
			inst.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
			return inst;
		}
	}
	
	// 自動：能力
	// カードを１枚引き、ライフとして送る。シャッフルも行う
	public class Automatic: SkillBase {
		private const int DRAW_NUM = 1;
		private enum STATE {
			NONE = 0,
			DRAW_LIFE,
			SHUFFLE_LIFE,
			END,
		}
		private STATE m_State;
		/// <summary>
		/// Number of cards passed to DeckDrawToLife.StartFlow; Create sets it to 1 through
		/// SetParam.
		/// </summary>
		protected int m_DrawCard;

		private DeckDrawToLife m_DeckDrawToLife = new DeckDrawToLife();

		public static SkillBase Create() {
			Automatic inst = new Automatic();
			inst.SetParam(DRAW_NUM);
			return inst;
		}

		public override SKILL_TYPE GetSkillType() {
			return SKILL_TYPE.AUTOMATIC;
		}

		protected void SetParam(int draw_card) {
			m_DrawCard = draw_card;
		}
		
		// 効果音を再生を外部化かどうか
		public override bool IsPlayEffect() { return m_State == STATE.DRAW_LIFE; }

		// この処理が開始できるか             
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {
			// A disabled skill is rejected before the state check; otherwise only an idle skill
			// may start.
			if (!IsEnableSkill(current_player, target_player)) {
				return false;
			}
			if (m_State == STATE.NONE) {
				return true;
			}
			return false;
		}
		
		// 常駐型処理を実行
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
			// Start on a skill that is not idle resets it to NONE and returns false.
			if (m_State == STATE.NONE) {
				m_DeckDrawToLife.StartFlow(m_DrawCard);
				m_State = STATE.DRAW_LIFE;
				return true;
			}
			Stop();
			return false;
		}

		// 常駐型処理実行
		public override bool Update(PhaseBase phase, Player current_player, Player target_player) {
			bool ret = false;
			switch (m_State) {
			// ライフにカードを加える
			case STATE.DRAW_LIFE: {
				if (m_DeckDrawToLife.UpdateFlow(phase, current_player, target_player)) {
					m_State = STATE.SHUFFLE_LIFE;
				}
				break;
			}
			// シャッフル
			case STATE.SHUFFLE_LIFE: {
				// Each position i is swapped with a random index j from 0 to num-1, since Range's
				// int upper bound is exclusive; with 3 life cards, three swaps run, and an empty
				// life list skips the loop.
				int num = current_player.LifeCard.Count;
				for (int i = 0; i < num; ++i) {
					int j = UnityEngine.Random.Range(0, num);
					CardInfo cache = current_player.LifeCard[i];
					current_player.LifeCard[i] = current_player.LifeCard[j];
					current_player.LifeCard[j] = cache;
				}
				m_State = STATE.END;
				break;
			}
			// END keeps returning true on every call until Stop puts the state back to NONE.
			case STATE.END: {
					ret = true;
				}
				break;
			}
			return ret;
		}

		// リセット
		public override void Stop() {
			m_State = STATE.NONE;
		}
	}
	
	// 起動：メイン
	// 自分のエナジーを２枚捨て札に置く。
	// その後、
	// 相手のコスト３以下のキャラを破壊する
	public class Activated: SkillBase {
		/// <summary>
		/// Param slots: the two energy indices sit at 3 and 4, and the SELECT_CHARA_NUM (4)
		/// character indices start at 5, filling slots 5 to 8.
		/// </summary>
		public enum SKILL_PARAM_0453 {
			SELECT_ENERGY_INDEX		= 3,
			SELECT_ENERGY_INDEX_2	= 4,
			SELECT_CHARA_INDEX		= 5,
		}

		const int ENERGY_NUM		= 2;
		const int SELECT_LEVEL		= 3;
		const int SELECT_CHARA_NUM	= 4;
		
		/// <summary>
		/// Local play goes IN, SELECT, CHARA_BREAKE; replay goes CONNECT_WAITING, CONNECT_MOVE,
		/// CHARA_BREAKE. Both paths continue to CHARA_BREAKE_SELECT when a target exists, then END.
		/// </summary>
		private enum STATE {
			NONE = 0,
			CONNECT_WAITING,
			CONNECT_MOVE,
			IN,
			SELECT,
			CHARA_BREAKE,
			CHARA_BREAKE_SELECT,
			END,
		};

		private STATE m_State;
		private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

		public static SkillBase Create() {
			return new Activated();
		}

		public override SKILL_TYPE GetSkillType() {
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		// 効果演出を再生
		public override void PlaySkillEffect() {
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}
		
		// 効果音を再生を外部化するかどうか
		public override bool IsPlayEffect() {
			return false;
		}
		
		// 処理中かどうか
		public override bool IsRunning(Player current_player, Player target_player) {
			if (m_State != STATE.NONE) {
				return true;
			}
			return false;
		}
		
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {
			// The disabled check returns false without clearing readiness, while the phase, turn,
			// HERO-position and energy-count checks each go through SetReady(false).
			if (m_State == STATE.NONE) {
				// 無効化されているかで実行判定
				if (!IsEnableSkill(current_player, target_player)) {
					return false;
				}
				if (state_info.Phase != StateInfo.PHASE.MAIN) {
					return SetReady(false);
				}

				if (!IsCurrentTurn(state_info, current_player)) {
					return SetReady(false);
				}
				if (Info.Position != CardInfo.POSITION.HERO) {
					return SetReady(false);
				}
				if (current_player.EnergyCard.Count < ENERGY_NUM) { // エナジー最低２枚
					return SetReady(false);
				}
				return SetReady(true);
			}
			return SetReady(false);
		}
		
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
			if (m_State == STATE.NONE) {
				PlayLogInfo = log;
				SetReady(false);
				// A locally played log opens the selection UI (IN); otherwise the indices stored
				// in the log are replayed (CONNECT_WAITING).
				m_State = (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) ? STATE.IN : STATE.CONNECT_WAITING;
				return true;
			}
			Stop();
			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player) {
			bool ret = false;

			switch (m_State) {
			case STATE.CONNECT_WAITING: {
				// EnergyCard->DropCard
				for (int i = 0; i < ENERGY_NUM; ++i) {
					// Each logged energy card is switched to the DROP position, with a PosIndex
					// continuing after the current drop count, then unhidden and set moving while
					// it is still in EnergyCard.
					int index = PlayLogInfo.Param[(int)SKILL_PARAM_0453.SELECT_ENERGY_INDEX + i];
					Card card = current_player.EnergyCard[index].Card;
					card.Info.Position = CardInfo.POSITION.DROP;
					card.Info.PosIndex = current_player.DropCard.Count + i;
					card.Info.SetState(CardInfo.STATE.CONTROL, false);
					card.Info.SetState(CardInfo.STATE.HIDE, false);
					card.Info.SetState(CardInfo.STATE.MOVE, true);
				}
				m_State = STATE.CONNECT_MOVE;
				break;
			}
			case STATE.CONNECT_MOVE: {
				bool wait = false;
				// Waits until no energy card already marked DROP is still moving.
				for (int i = 0; i < current_player.EnergyCard.Count; ++i) {
					if (current_player.EnergyCard[i].Position == CardInfo.POSITION.DROP 
					&& current_player.EnergyCard[i].IsState(CardInfo.STATE.MOVE)) {
						wait = true;
						break;
					}
				}
				if (wait == false) {
					m_State = STATE.CHARA_BREAKE;
				}
				break;
			}
			case STATE.IN: {
				// Opens a selection requiring exactly ENERGY_NUM (2) energy cards, with a confirm
				// prompt, and closes the hand scroll list.
				Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
				Field.Instance.m_FieldUI.SetConfirmWindowActive(true);				
				Field.Instance.m_SelectCardListFlow.TypeClear();
				Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
				Field.Instance.m_SelectCardListFlow.NeedNum = ENERGY_NUM;
				Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY, null);
				Field.Instance.m_HandScrollList.End();
				m_State = STATE.SELECT;
				break;
			}
			case STATE.SELECT: {
				if (Field.Instance.m_SelectCardListFlow.Update()) {
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					// The state advances only inside the OutDrop callback; the two chosen indices
					// are written to the log only for a locally played log.
					Field.Instance.m_SelectCardListFlow.OutDrop(() => {
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) {
							for (int i = 0; i < ENERGY_NUM; ++i) {
								PlayLogInfo.Param[(int)SKILL_PARAM_0453.SELECT_ENERGY_INDEX + i] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
							}
						}
						m_State = STATE.CHARA_BREAKE;
					});
				}
				break;
			}
			case STATE.CHARA_BREAKE: {
				// 捨て札に
				int nCountFrom = current_player.AppendList(current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP);
				int nCountTo = current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);
				
				Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, Info.PlayerType);
				Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);
				
				int nCount = 0;
				// Opposing characters of cost 3 or less are raised to the BattleTop layer and
				// counted, and the rest are dimmed; END undoes both for every character.
				for (int i = 0; i < target_player.CharacterCard.Count; ++i) {
					if (target_player.CharacterCard[i].Cost <= SELECT_LEVEL) {
						target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
						nCount++;
					} else {
						target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
					}
				}
				// With no eligible target the log is submitted here and the skill goes to END
				// without the break flow.
				if (nCount > 0) {
					// キャラが存在すれば
					Field.Instance.m_FieldUI.FadeIn(0.4f);
					bool execute = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					// On replay all four logged character slots are copied into the break flow
					// before it starts.
					if (!execute) {
						for (int i = 0; i < SELECT_CHARA_NUM; ++i) {
							m_TargetCharaToBreak.m_SelectCharaIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0453.SELECT_CHARA_INDEX + i];
						}
					}
					m_TargetCharaToBreak.StartFlow(
						execute,
						SELECT_CHARA_NUM,
						true,
						StateInfo.IsBattleChange,
						SELECT_LEVEL,
						CardInfo.POSITION.ENERGY
					);
					m_State = STATE.CHARA_BREAKE_SELECT;
				} else {
					if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) {
						PlayLog.Instance.AddLog(PlayLogInfo);
					}
					m_State = STATE.END;
				}
				break;
			}
			case STATE.CHARA_BREAKE_SELECT: {
				// Locally chosen character indices are written to slots 5 to 8, and the log is
				// submitted, only after the break flow completes.
				if (m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player)) {
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) {
							for (int i = 0; i < SELECT_CHARA_NUM; ++i) {
								PlayLogInfo.Param[(int)SKILL_PARAM_0453.SELECT_CHARA_INDEX + i] = m_TargetCharaToBreak.m_SelectCharaIndex[i];
							}
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						Field.Instance.m_FieldUI.FadeOut(null);
						m_State = STATE.END;
					}
				break;
			}
			case STATE.END: {
				for (int i = 0; i < target_player.CharacterCard.Count; ++i) {
					target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
					target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
				}
				Stop();
				ret = true;
				break;
			}
			}
			return ret;
		}

		public override void Stop() {
			m_State = STATE.NONE;
		}
		
		// リセット
		public override void Reset() {
			// Reset acts only on a running skill, returning it to NONE and clearing readiness.
			if (m_State != STATE.NONE) {
				Stop();
				SetReady(false);
			}
		}
	}
}
