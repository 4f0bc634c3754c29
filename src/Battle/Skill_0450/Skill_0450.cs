/*
 * Defines three skills for one card. Activated runs in the battle or defense phase: Start picks a
 * hand card, either from the log or chosen for the AI by SetAILog. Update then steps through a
 * fade, the hand-to-energy move, a +5000 field power-up and a finish step, and m_ContinueCnt
 * counts each boost so Stop can remove all of them. Eternity only toggles a flag between an
 * attacking start and the end of the battle phase, and Evolution configures DefaultEvolution for a
 * life border of 3 and one hand draw. Each GetEvaluationDataList returns a one-entry list scoring
 * 5 when the AI should use the skill, or null.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle.Skill_0450 {
	// 起動：能力
	// バトル中、パワー+5000する。
	// 使用時、手札を1枚エネルギーに置く（必須）
	public class Activated: SkillBase {
		/// <summary>
		/// Slot in PlayLogInfo.Param that carries the chosen hand card's index; SetAILog or Update
		/// writes it, and Start reads it back when IsPlayPlayerLog is false.
		/// </summary>
		public enum SKILL_PARAM_0450 {
			SELECT_HAND_INDEX       = 3,
			
		}

		const int POWER_UP_PARAM		= 5000;

		/// <summary>
		/// The order is NONE, FADE, HAND_ENERGY, UP_PARAM, EXEC and back to NONE; IsRunning reports
		/// any state other than NONE as running.
		/// </summary>
		private enum STATE {
			NONE = 0,
			FADE,
			HAND_ENERGY,
			UP_PARAM,
			EXEC,
		};

		private STATE m_State;
		private Player m_CurrentPlayer;
		private Player m_TargetPlayer;
		/// <summary>
		/// Counts +5000 boosts applied and not yet removed; Stop issues one BattleFieldPowerDown
		/// per count, so two uses in one battle give 2 and remove 10000 in total.
		/// </summary>
		private int m_ContinueCnt = 0;
		/// <summary>
		/// One flow object shared by Start, which starts the selection, and Update, which drives it
		/// until the chosen hand card has moved to energy.
		/// </summary>
		private HandToEnergy m_HandToEnergy = new HandToEnergy();

		public static SkillBase Create() {
			return new Activated();
		}

		public override SKILL_TYPE GetSkillType() {
			return SKILL_TYPE.ACTIVATED_BATTLE;
		}

		public override void PlaySkillEffect() {
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0f);
		}
		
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

		/// <summary>
		/// Accepts only while idle, with the skill enabled, the phase BATTLE or DEFENSE, and the
		/// turn check passing (current_player in BATTLE, target_player in DEFENSE). The card must
		/// also be in the HERO position with at least one card in hand. Each rejection while idle
		/// first runs BattleEndCheck, which calls Stop when boosts are recorded and
		/// IsCurrentBattlePhase returns true. A call while running just returns SetReady(false).
		/// </summary>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {
			if (m_State == STATE.NONE) {
				
				// 無効化されているかで実行判定
				if (!IsEnableSkill(current_player, target_player)) {
					BattleEndCheck(state_info, current_player);
					return SetReady(false);
				}
				
				if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE) {
					BattleEndCheck(state_info, current_player);
					return SetReady(false);
				}
				if (state_info.Phase != StateInfo.PHASE.DEFENSE) {
					if (!IsCurrentTurn(state_info, current_player)) {
						BattleEndCheck(state_info, current_player);
						return SetReady(false);
					}
				} else {
					if (!IsCurrentTurn(state_info, target_player)) {
						BattleEndCheck(state_info, current_player);
						return SetReady(false);
					}
				}
				if (Info.Position == CardInfo.POSITION.HERO) {
					if (current_player.HandCard.Count < 1) { // 手札１枚以上
						BattleEndCheck(state_info, current_player);
						return SetReady(false);
					}
				} else {
					BattleEndCheck(state_info, current_player);
					return SetReady(false);
				}
				
				return SetReady(true);
			}
			
			return SetReady(false);
		}

		// 起動型処理開始
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
			// Players are stored before the idle check so Stop's power-downs can use them; when
			// the skill is already running, Start calls Stop instead, removing every applied
			// boost, and returns false.
			m_CurrentPlayer = current_player;
			m_TargetPlayer = target_player;
			if (m_State == STATE.NONE) {
				// The log is kept for Update to fill and submit; SetAILog may write the AI's pick
				// into it first, and when IsPlayPlayerLog is false the flow takes its hand index
				// from that log rather than from a selection.
				PlayLogInfo = log;

				SetAILog(current_player, target_player, log);
				
				bool execute = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					
				// ログから手札のインデックスを取得
				if (!execute) {
					// ログの実行結果が無い場合はAIの決定結果を渡す
					m_HandToEnergy.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0450.SELECT_HAND_INDEX];
				}

				// 手札のカードを選択
				m_HandToEnergy.StartFlow(null, execute);

				// Start returns true with readiness cleared and the state at FADE, and Update
				// advances from there.
				m_State = STATE.FADE;
				SetReady(false);
				return true;
			}

			Stop();
			return false;
		}
		
		// 起動型処理実行
		public override bool Update(PhaseBase phase, Player current_player, Player target_player) {
			// Each call handles one state; HAND_ENERGY can span many calls until UpdateFlow
			// reports completion, and only the EXEC call returns true, putting the skill back to
			// NONE.
			bool ret = false;

			switch (m_State) {
				// 画面フェードイン
				case STATE.FADE: {
					Field.Instance.m_FieldUI.FadeIn(0.4f);
					m_State = STATE.HAND_ENERGY;
				}
				break;

				// 選択した手札をエネルギーに変更
				case STATE.HAND_ENERGY: {
					if (m_HandToEnergy.UpdateFlow(Info, current_player)) {
						Field.Instance.m_FieldUI.FadeOut(null);
						// Only a locally played log gets the final selected index written back and
						// is submitted with AddLog; otherwise the log keeps the index it already
						// held.
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) {
							// プレイヤーのログは新規に　相手のログは前回の結果を
							PlayLogInfo.Param[(int)SKILL_PARAM_0450.SELECT_HAND_INDEX] = m_HandToEnergy.m_SelectHandIndex;
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						m_State = STATE.UP_PARAM;
					}
				}
				break;
				
				// パワーアップ処理で割り込む
				case STATE.UP_PARAM: {
					// Every pass through here pairs one +5000 boost with one increment of
					// m_ContinueCnt, which Stop later undoes one by one.
					BattleFieldPowerUp(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM);
					m_ContinueCnt++;
					m_State = STATE.EXEC;
				}
				break;

				case STATE.EXEC: {
					m_State = STATE.NONE;
					ret = true;
				}
				break;

			}
			return ret;
		}

		public override void Stop() {
			// Removes 5000 once per recorded boost, then zeroes the count so a second Stop or
			// Reset removes nothing.
			for (int i = 0; i < m_ContinueCnt; ++i) {
				BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM);
			}
			m_ContinueCnt = 0;
			SetReady(false);
			m_State = STATE.NONE;
		}

		public override void Reset() {
			Stop();
		}

		// バトルが終了しているか
		private void BattleEndCheck(StateInfo state_info, Player current_player) {
			// 継続回数が残っているかどうか
			if (m_ContinueCnt > 0) {
				// バトルが終了しているかどうか
				if (IsCurrentBattlePhase(state_info, current_player, null)) {
					// パラメータを戻す
					Stop();
				}
			}
		}

		/// <summary>
		/// Attack branch: when the AI attacks with its HERO-position card and the opponent has at
		/// most 6 life cards, the skill scores 5. It also needs an unused hand card of cost 1 or
		/// less and power 8000 or less, and this card's power must be below 20000.
		/// </summary>
		public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList(Battle.Player ai_player, Battle.Player target_player, bool is_last) {
			// 攻撃時
			if (ai_player.AttackCard != null && ai_player.AttackCard.Position == CardInfo.POSITION.HERO) {
				// 攻撃時（使用省エネ）
				bool isNeedLog = false;
				// 状況による判定ではなく、手札に使用コストが小さいものが有ればそれを起動
				if (target_player.LifeCard.Count <= 6) {
					for (int n = 0; n < ai_player.HandCard.Count; ++n) {
						if (!ai_player.HandCard[n].IsUse() && ai_player.HandCard[n].Cost <= 1 && ai_player.HandCard[n].Power <= 8000) {
							isNeedLog = true;
						}
					}
				}
				if (isNeedLog && Info.Power < 20000) {
					// 使ってほしい能力
					List<ThinkingRoutineBase.EvaluationData> dataList = new List<ThinkingRoutineBase.EvaluationData>();
					ThinkingRoutineBase.EvaluationData data = new ThinkingRoutineBase.EvaluationData();
					data.SetDefault(ai_player);
					data.card_point = 5f;
					dataList.Add(data);
					return dataList;
				}
			}
			// ガード時
			else if (target_player.TargetCard != null && target_player.TargetCard.Position == CardInfo.POSITION.HERO) {
				// ガード時（確定ガード／手札枚数によりより安全を優先）
				int def_minus_attack = target_player.AttackTotalPower - target_player.TargetTotalPower;
				// Guard branch: with AttackTotalPower minus TargetTotalPower at 0 or more, each
				// PRESSURE hand card adds 5000, and the skill scores 5 as soon as that sum exceeds
				// the gap. A gap of 0 needs one such card, and a gap of 7000 needs two (10000 >
				// 7000). Otherwise the method falls through to null.
				if (def_minus_attack >= 0) {
					int pressure_count = 0;
					for (int n = 0; n < ai_player.HandCard.Count; ++n) {
						if (ai_player.HandCard[n].IsState(CardInfo.STATE.PRESSURE)) {
							pressure_count += POWER_UP_PARAM;
						}
						if (def_minus_attack < pressure_count) {
							// 使ってほしい能力
							List<ThinkingRoutineBase.EvaluationData> dataList = new List<ThinkingRoutineBase.EvaluationData>();
							ThinkingRoutineBase.EvaluationData data = new ThinkingRoutineBase.EvaluationData();
							data.SetDefault(ai_player);
							data.card_point = 5f;
							dataList.Add(data);
							return dataList;
						}
					}
				}
			}
			return null;
		}

		// 自分用のログの場合
		private void SetAILog(Player current_player, Player target_player, PlayLogInfo log) {
			// Acts only for a log played by current_player when that player is AI. On its own turn
			// it takes the first unused card of cost 0 or less, else the first unused one of cost
			// 1 or less and power 8000 or less. On the other turn it takes the first PRESSURE card
			// of cost 0 or less, else of cost 1 or less. The card's PosIndex, not the loop index,
			// is stored, and with no match the slot keeps its value.
			if (log.LogStateInfo.PlayPlayerID == current_player.Info.ID && current_player.IsAI()) {
				if (current_player.Info.ID == StateInfo.GetCurrentPlayerID()) {
					// 支払手札がなるべく安い物
					for (int i = 0; i < current_player.HandCard.Count; ++i) {
						if (!current_player.HandCard[i].IsUse() && current_player.HandCard[i].Cost <= 0) {
							log.Param[(int)SKILL_PARAM_0450.SELECT_HAND_INDEX] = current_player.HandCard[i].PosIndex;
							return;
						}
					}
					for (int i = 0; i < current_player.HandCard.Count; ++i) {
						if (!current_player.HandCard[i].IsUse() && current_player.HandCard[i].Cost <= 1 && current_player.HandCard[i].Power <= 8000) {
							log.Param[(int)SKILL_PARAM_0450.SELECT_HAND_INDEX] = current_player.HandCard[i].PosIndex;
							return;
						}
					}
				} else {
					// 次フェーズのバトルアタックを想定
					for (int i = 0; i < current_player.HandCard.Count; ++i) {
						if (current_player.HandCard[i].IsState(CardInfo.STATE.PRESSURE) && current_player.HandCard[i].Cost <= 0) {
							log.Param[(int)SKILL_PARAM_0450.SELECT_HAND_INDEX] = current_player.HandCard[i].PosIndex;
							return;
						}
					}
					for (int i = 0; i < current_player.HandCard.Count; ++i) {
						if (current_player.HandCard[i].IsState(CardInfo.STATE.PRESSURE) && current_player.HandCard[i].Cost <= 1) {
							log.Param[(int)SKILL_PARAM_0450.SELECT_HAND_INDEX] = current_player.HandCard[i].PosIndex;
							return;
						}
					}
				}
			}
		}
	}
	
	// エタニティ
	// 攻撃中、バトルが終了するまで有効となる。
	public class Eternity: SkillBase {
		/// <summary>
		/// Set by the first Start and cleared by the next Start, Stop or Reset; it selects which
		/// check IsExecute applies and is also the IsPlayEffect answer.
		/// </summary>
		private bool m_IsExecute;

		public static SkillBase Create() {
			return new Eternity();
		}

		// スキル種類
		public override SKILL_TYPE GetSkillType() {
			return SKILL_TYPE.ETERNITY;
		}

		// 効果音を再生を外部化するかどうか
		public override bool IsPlayEffect() { return m_IsExecute; }

		// 効果演出を再生
		public override void PlaySkillEffect() {
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f), 0f);
		}

		// この処理が開始できるか             
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {
			// While inactive, runs only for an enabled skill whose card is attacking; once active,
			// it stays executable until IsCurrentBattlePhase returns false.
			if (!m_IsExecute) { // 常駐処理
				if (!IsEnableSkill(current_player, target_player)) {
					return false;
				}
				if (!IsAttack(current_player, Info)) {
					return false;
				}
				return true;
			} else { // 戦闘開始型処理
				if (!IsCurrentBattlePhase(state_info, current_player, null)) { // バトルパートが終了
					return false;
				}
				return true;
			}
		}

		// 常駐型処理を実行
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
			// Start always returns false; the first call marks the skill active and the next call
			// clears it through Stop.
			if (!m_IsExecute) { // 常駐処理
				m_IsExecute = true;
			} else { // その他
				// パラメータを戻す
				Stop();
			}

			return false;
		}

		public override void Stop() {
			m_IsExecute = false;
		}
		
		// リセット
		public override void Reset() {
			Stop();
		}
	}

	// 進化：自分のライフが3枚以下の場合
	// カードを1枚引く。
	public class Evolution: DefaultEvolution {
		private const int DRAW_NUM = 1;
		private const int LIFE_BORDER = 3;

		public static SkillBase Create() {
			Evolution inst = new Evolution();
			// Configures the base evolution with a life border of 3 and one card drawn to hand.
			inst.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);
			return inst;
		}

		// この処理が開始できるか
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {
			// Readiness needs an idle state, an enabled skill, a life count not above m_LifeBorder
			// and a card that is not attacking. SetEvolutionPossible is called only when readiness
			// flips: false when a ready skill is rejected, true when an unready one is accepted. A
			// non-idle call returns false without touching readiness.
			if (m_State == STATE.NONE) {
				// 無効化されているかで実行判定
				if (!IsEnableSkill(current_player, target_player)) {
					if (IsReady) {
						Card.SetEvolutionPossible(false);
					}
					return SetReady(false);
				}
				// ライフが規定枚数以下
				if (current_player.LifeCard.Count > m_LifeBorder) {
					if (IsReady) {
						Card.SetEvolutionPossible(false);
					}
					return SetReady(false);
				}
				// 攻撃中は進化不可
				if (IsAttack(current_player, Info)) {
					if (IsReady) {
						Card.SetEvolutionPossible(false);
					}
					return SetReady(false);
				}
				if (!IsReady) {
					Card.SetEvolutionPossible(true);
				}
				return SetReady(true);
			}
			return false;
		}

		/// <summary>
		/// Scores 5 whenever this card is in the REST state.
		/// </summary>
		public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList(Battle.Player ai_player, Battle.Player target_player, bool is_last) {
			// 待機状態なら使ってほしい能力
			if (Info.IsState(CardInfo.STATE.REST)) {
				List<ThinkingRoutineBase.EvaluationData> dataList = new List<ThinkingRoutineBase.EvaluationData>();
				ThinkingRoutineBase.EvaluationData data = new ThinkingRoutineBase.EvaluationData();
				data.SetDefault(ai_player);
				data.card_point = 5f;
				dataList.Add(data);
				return dataList;
			}
			// 相手の攻撃でライフが尽きる場合
			if (ai_player.Info.ID != StateInfo.GetCurrentPlayerID() && target_player.AttackCard != null && target_player.TargetCard != null && target_player.TargetCard.Position == CardInfo.POSITION.HERO) {
				// On the opponent's turn, while the opponent attacks a HERO-position target, the
				// skill scores 5 if the AI's life count minus the attacker's Strike is 0 or less;
				// for example, 2 life and Strike 2 leaves 0.
				int life_rest = ai_player.LifeCard.Count - target_player.AttackCard.Strike;
				if (life_rest <= 0) {
					List<ThinkingRoutineBase.EvaluationData> dataList = new List<ThinkingRoutineBase.EvaluationData>();
					ThinkingRoutineBase.EvaluationData data = new ThinkingRoutineBase.EvaluationData();
					data.SetDefault(ai_player);
					data.card_point = 5f;
					dataList.Add(data);
					return dataList;
				}
			}
			return null;
		}
	}
}
