/*
 * Defines two skills. Automatic, accepted only on its owner's turn, stands the card up by clearing
 * REST and CONTROL and setting MOVE, then waits for the move to finish. It then applies a +5000
 * field power-up, which PowerReset removes at the turn-end check in IsExecute or in Stop. Attack
 * reuses DefaultAttack with a queue of one hand draw and one deck-to-energy draw, and grants
 * +10000 only when the card sent to energy passes a color check.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle.Skill_0451 {
	// 自動：能力
	// 自分のターン中、このカードを起こし、
	// ターン終了時まで、パワー+5000する。
	public class Automatic: SkillBase {
		const int POWER_UP_PARAM = 5000;

		private enum STATE {
			NONE = 0,
			ACTIVE,
			UP_PARAM,
			UP_PARAM_WAIT,
			END,
		}

		/// <summary>
		/// Moves through ACTIVE, UP_PARAM and UP_PARAM_WAIT, and reaches END once the power is
		/// removed or the turn did not match; only Stop brings it back to NONE.
		/// </summary>
		private STATE m_State = STATE.NONE;

		private Player m_CurrentPlayer;
		
		public static SkillBase Create() {
			return new Automatic();
		}

		// スキル種類
		public override SKILL_TYPE GetSkillType() {
			return SKILL_TYPE.AUTOMATIC;
		}

		// 効果演出を再生
		public override void PlaySkillEffect() {
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}
		
		// 効果音を再生を外部化するかどうか
		public override bool IsPlayEffect() { return m_State == STATE.ACTIVE; }

		// この処理が開始できるか             
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {
			// An idle skill checked off-turn jumps to END, so it will not start again until Stop
			// resets it. Outside NONE it never starts, but each call still checks UP_PARAM_WAIT so
			// the boost is removed at turn end.
			if (m_State == STATE.NONE) { // 常駐処理
				if (!IsCurrentTurn(state_info, current_player)) { // ターンが違ったら終了扱い
					m_State = STATE.END;
					return false;
				}

				return true;
			} else { // 戦闘開始型処理
				// ターン終了時
				if (m_State == STATE.UP_PARAM_WAIT && IsEndTurn(state_info)) {
					PowerReset();
				}

				return false;
			}
		}
		
		// 常駐型処理を実行
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
			m_CurrentPlayer = current_player;
			if (m_State == STATE.NONE) { // 常駐処理
				m_State = STATE.ACTIVE;
				return true;
			}

			return false;
		}

		// 常駐型処理実行
		public override bool Update(PhaseBase phase, Player current_player, Player target_player) {
			bool ret = false;

			switch(m_State) {
			// アニメを行う
			case STATE.ACTIVE: {
				Info.SetState(CardInfo.STATE.REST, false);
				Info.SetState(CardInfo.STATE.CONTROL, false);
				Info.SetState(CardInfo.STATE.MOVE, true);

				m_State = STATE.UP_PARAM;
			}
			break;

			case STATE.UP_PARAM: {
				// The power-up waits until the stand-up move has cleared MOVE, which can take
				// several calls.
				if (!Info.IsState(CardInfo.STATE.MOVE)) {
					CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM);
					m_State = STATE.UP_PARAM_WAIT;
				}
			}
			break;

			// Update reports done from both the waiting and ended states; the boost itself stays
			// until PowerReset.
			case STATE.UP_PARAM_WAIT:
			case STATE.END: {
				ret = true;
			}
			break;
			}

			return ret;
		}

		// リセット
		public override void Stop() {
			PowerReset();
			m_State = STATE.NONE;
		}
		
		// リセット
		public override void Reset() {
			Stop();
		}

		// パワーリセット
		private void PowerReset() {
			// Acting only in UP_PARAM_WAIT and then moving to END stops the 5000 from being
			// removed twice when both the turn-end check and Stop reach here.
			if (m_State == STATE.UP_PARAM_WAIT) {
				CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, null, false);
				m_State = STATE.END;
			}
		}
	}
	
	// 攻撃：効果
	// カードを1枚引き、デッキから1枚をエナジーに置く。
	// エナジーに置いたカードの色が条件を満たせば、パワー+10000する。
	public class Attack: DefaultAttack {
		public const int POWER_UP_PARAM = 10000;
		
		public static SkillBase Create() {
			Attack inst = new Attack();
			inst.SetParam(new List<DrawParam>(DRAW_PARAM), POWER_UP_PARAM, TARGET_TYPE.LEADER, 0);
			return inst;
		}

		private CardInfo m_DrawCardInfo;

		// 常駐型処理実行
		public override bool Update(PhaseBase phase, Player current_player, Player target_player) {
			bool ret = false;
			// DRAW takes the next queued DrawParam, and each draw ends in MOVE_WAIT; once the
			// queue is empty, UP applies the bonus once and returns true.
			switch (m_DefState) {
			// カードを引く
			case DEF_STATE.DRAW: {
				if (m_DrawParamQueue.Count > 0) {
					m_DrawParam = m_DrawParamQueue.Dequeue();
				}
				// 引く処理
				if (m_DrawParam.m_Card > 0) {
					switch (m_DrawParam.m_Type) {
					case DRAW_TYPE.HAND:
						current_player.Deck.Draw(current_player.HandCard, m_DrawParam.m_Card);
						// After a hand draw every hand card is renumbered 0 to Count-1, with
						// PosNum set to the new count, and is flagged MOVE so MOVE_WAIT waits for
						// the layout animation.
						for (int i = 0; i < current_player.HandCard.Count; ++i) {
							current_player.HandCard[i].PosIndex = i;
							current_player.HandCard[i].PosNum = current_player.HandCard.Count;
							current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
							current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
						}
						Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);
						m_DefState = DEF_STATE.MOVE_WAIT;
						break;
					case DRAW_TYPE.ENERGY:
						m_DeckDrawToEnergy.StartFlow(m_DrawParam.m_Card);
						m_DefState = DEF_STATE.DRAW_ENERGY;
						break;
					}
					phase.CheckDeckOut(current_player, target_player);
				} else {
					// An entry with zero cards is skipped without any waiting.
					m_DefState = (m_DrawParamQueue.Count > 0) ? DEF_STATE.DRAW : DEF_STATE.UP;
				}
				break;
			}

			// デッキからドロー＝>エナジー
			case DEF_STATE.DRAW_ENERGY: {
				if (m_DeckDrawToEnergy.UpdateFlow(phase, current_player, target_player)) {
					// The card recorded is the last element of EnergyCard after the flow
					// completes, and UP tests its Color.
					m_DrawCardInfo = current_player.EnergyCard[current_player.EnergyCard.Count - 1];
					m_DefState = DEF_STATE.MOVE_WAIT;
				}
				break;
			}
			
			// 移動終了を待つ
			case DEF_STATE.MOVE_WAIT: {
				bool wait = false;
				if (m_DrawParam.m_Card > 0) {
					for (int i = 0; i < current_player.HandCard.Count; ++i) {
						if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE)) {
							wait = true;
							break;
						}
					}
				}
				if (!wait) {
					m_DefState = (m_DrawParamQueue.Count > 0) ? DEF_STATE.DRAW : DEF_STATE.UP;
				}
				break;
			}

			case DEF_STATE.UP: {
				// With this DRAW_PARAM queue the energy entry is processed before UP, so
				// m_DrawCardInfo has been set by DRAW_ENERGY when its color is compared here.
				m_UpFlag = (m_DrawCardInfo.Color == "2");
				if ((m_UpParam > 0) && m_UpFlag) {
					// パワーアップ
					CommonFieldPowerUp(aip, m_UpParam);
				}
				ret = true;
				m_DefState = DEF_STATE.UP_WAITING;
				break;
			}
			}
			return ret;
		}
		
		private static readonly DrawParam[] DRAW_PARAM = {
			new DrawParam(1, DRAW_TYPE.HAND),
			new DrawParam(1, DRAW_TYPE.ENERGY),
		};
    }
}
