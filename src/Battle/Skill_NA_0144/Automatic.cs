/*
 * Implements an automatic skill that fires outside its owner's turn. It fires when the opponent's
 * count of selectable energy rises above the lowest value recorded since the last reset. IsExecute
 * keeps two baselines: the smallest selectable-energy count and the total energy count. A rise
 * caused by new energy entering play resets both baselines instead of firing. After firing, Start
 * routes to either local selection or log waiting, and Update moves up to one opponent energy to
 * the drop zone. AIPlayLog supplies the chosen PosIndex in ADD0, and SetEvertInfo lets the next
 * rise pass without firing.
 */
using UnityEngine;

namespace Battle.Skill_NA_0144
{
	using Battle.SelectCardList;

	/// <summary>
	/// オート
	/// 自分のターン以外で、相手の選択できるエネルギーの数が増えた時、相手のエネルギー１枚までを選び、ドロップゾーンに置く。
	/// </summary>
	public class Automatic : SkillBase
	{
		public enum SKILL_PARAM_SUB
		{
			SELECT_INDEX_1 = SkillParam.PARAM_SUB.ADD0,
		}

		// ----- -----
		private enum STATE
		{
			NONE = 0,

			EXEC, // 実行

			ENERGY_SELECT, // ドロップゾーンに移動するエネルギーを選択
			ENERGY_SELECT_WAIT, // 移動するエネルギー選択終了待ち
			ENERGY_SELECT_OUT, // 選択したエネルギー移動中
			ENERGY_CONNECT_WAITING, // エネルギーの通信待ち
			ENERGY_MOVE,

			END, // 終了
		}

		private const int SELECT_NUM = 1; // 選択する枚数
		private STATE m_State;
		private EnergyToDrop m_EnergyToDrop = new EnergyToDrop();
		private Player m_CurrentPlayer;
		private int m_EnergyNum;
		private int m_AllEnergyNum;
		private bool m_IsEvert;


		//コンストラクタ.
		public Automatic() : base() { }


		//生成.
		public static SkillBase Create()
		{
			return new Automatic();
		}


		//スキルの種類を取得.
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}


		//スキルエフェクト.
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}
		public override bool IsPlayEffect()
		{
			return true;
		}


		//スキルの実行条件.
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// エンドフェイズで選択できるエネルギー数の記録をリセット.
			if (state_info.Phase == StateInfo.PHASE.END) {
				// This runs in the END phase whatever the state, so the next check records a fresh
				// baseline.
				m_EnergyNum = -1;
			}

			// 停止中だったら.
			if (m_State == STATE.NONE) {
				// The skill stays inactive on the owner's turn, off the character position, and in
				// the draw, charge and start phases.
				if (IsCurrentTurn(state_info, current_player)) return false;
				if (Info.Position != CardInfo.POSITION.CHARACTER) return false;
				if (state_info.Phase == StateInfo.PHASE.DRAW
				 || state_info.Phase == StateInfo.PHASE.CHARGE
				 || state_info.Phase == StateInfo.PHASE.START) return false;

				// The total-count baseline starts at -1. Example: with a baseline total of 5 and 6
				// energy now, Reset clears both baselines and the skill does not fire; the next
				// call records 6.
				int allEnergyNum = target_player.EnergyCard.Count;

				// 全エネルギーの枚数が増えていたらリセット.
				if(-1 == m_AllEnergyNum)
					m_AllEnergyNum = allEnergyNum;
				if(allEnergyNum > m_AllEnergyNum){
					Reset();
					return false;
				}

				// 選択できるエネルギーの数が増えた時に発動する.
				int energyNum = target_player.GetSelectableEnergyCount();
				// The baseline follows the minimum. Example: with a baseline of 2, paying down to
				// 1 lowers it to 1. A later count of 2 then differs from 1 and fires the skill.
				if (m_EnergyNum == -1 || energyNum < m_EnergyNum) {
					m_EnergyNum = energyNum;
				}
				if (energyNum != m_EnergyNum) {
					// When SetEvertInfo has flagged the skill, the rise is absorbed: the baseline
					// is cleared for re-recording and the flag is consumed, with no trigger.
					if (m_IsEvert) {
						m_EnergyNum = -1;
						m_IsEvert = false;
					}
					else {
						m_State = STATE.EXEC;
						return true;
					}
				}

				return false;
			}
			// 実行中なら.
			else if (m_State == STATE.EXEC) {
				// EXEC keeps reporting true until Start moves the skill on.
				return true;
			}

			// 終了.
			if (IsEndTurn(state_info)) {
				// In the remaining states, the end of the turn returns the skill to idle.
				Reset();
			}

			return false;
		}



		//実行開始.
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Start only proceeds from EXEC; in every other state it returns false without
			// changing the state.
			m_CurrentPlayer = current_player;

			// 実行中だったら.
			if (m_State == STATE.EXEC) {
				this.PlayLogInfo = log;
				
				// エネルギーを選択.
				if (IsOperationPlayer(StateInfo, current_player)) {
					m_State = STATE.ENERGY_SELECT;
				}
				else {
					m_State = STATE.ENERGY_CONNECT_WAITING;
				}

				return true;
			}

			return false;
		}


		//更新.
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			switch (m_State) {
				// ドロップゾーンに置くエネルギーを選択.
				case STATE.ENERGY_SELECT:
					// With no opponent energy there is nothing to select, so the skill ends.
					if (target_player.EnergyCard.Count > 0) {
						// ログがない場合はプレイヤー操作として扱う.
						bool is_player_log = (PlayLogInfo == null) ? true : PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
						// 選択前の初期化.
						m_EnergyToDrop.TypeClear();
						if (is_player_log) {
							// プレイヤーが操作する場合は選択枚数を設定.
							m_EnergyToDrop.SelectCardListFlow.SetSelectType(TYPE.NUM_MIN_MAX);
							m_EnergyToDrop.SelectCardListFlow.MinNum = 0;
							m_EnergyToDrop.SelectCardListFlow.MaxNum = SELECT_NUM;
						}
						else {
							// プレイヤーでない場合は事前に操作者が処理した結果を参照する.
							m_EnergyToDrop.m_SelectNum = SELECT_NUM;
							// Replay preloads the index from ADD0 in place of an interactive
							// choice.
							m_EnergyToDrop.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM.ADD0]);
						}
						// ドロップゾーンに移動するエネルギーを選択.
						m_EnergyToDrop.StartFlow(is_player_log,
												target_player,
												current_player);
						m_State = STATE.ENERGY_SELECT_WAIT;
					}
					else {
						m_State = STATE.END;
					}
					break;


				// 移動するエネルギー選択終了待ち.
				case STATE.ENERGY_SELECT_WAIT:
					if (m_EnergyToDrop.UpdateFlow(phase, StateInfo, Info)) {
						if (target_player.DropCard.Count > 0) {
							// The last card in the opponent's drop zone is treated as the moved
							// energy and set to unrested, uncontrolled and moving. The energy
							// counter on screen is then refreshed.
							int last = target_player.DropCard.Count - 1;
									target_player.DropCard[last].SetState(CardInfo.STATE.REST, false);
									target_player.DropCard[last].SetState(CardInfo.STATE.CONTROL, false);
									target_player.DropCard[last].SetState(CardInfo.STATE.MOVE, true);
							}
							// エネルギー枚数の更新.
							Field.Instance.m_FieldUI.SetEnergyNumber(target_player.EnergyCard, target_player.HeroCard.PlayerType);
						m_State = STATE.END;
					}
					break;
					
				// エネルギー通信待ち.
				case STATE.ENERGY_CONNECT_WAITING:
					//プレイヤー或いは料率ロジック
					if(!Setting.Instance.m_IsPvp){
						//料率ロジックログの作成
						PlayLogInfo logInfo = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
						//料率ロジックログの登録
						if(logInfo != null){
							PlayLog.Instance.AddLog(logInfo);
						}
					}
					//↓ これより下は通信対戦と料率対戦の共通処理 (スキルログ以外は初めに共通処理を行う)
					//持ち時間のカウント開始
					if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()) {
						// The clock runs for this card's owner (Info.PlayerType) while the log is
						// awaited.
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if (log != null) {
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						// このスキル.
						if (log.LogType == PlayLogInfo.TYPE.SKILL) {
							this.PlayLogInfo = log;
							int target = PlayLogInfo.Param[(int)SKILL_PARAM.ADD0];
							// A target of -1 ends the skill. Any other value returns to
							// ENERGY_SELECT, which now replays because the stored log is not the
							// player's own.
							if (target != -1) {
								m_State = STATE.ENERGY_SELECT;
							}
							else {
								m_State = STATE.END;
							}
						}
						// それ以外（共通処理）.
						else {
							phase.CommonPlayLogSetting(log);
						}
						
					}
					break;


				// 終了.
				case STATE.END:
					is_end = true;
					break;
			}

			return is_end;
		}



		//リセット.
		public override void Reset()
		{
			// m_IsEvert is left as it is, so a pending flag survives a reset.
			m_State = STATE.NONE;
			m_EnergyNum = -1;
			m_AllEnergyNum = -1;
		}



		//AI用ログの追加処理.
		public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
		{
			base.AIPlayLog(ai_log, current_player, target_player);

			// -1 is kept only when the opponent has no energy; the waiting path reads it as a
			// decline.
			ai_log.Param[(int)SKILL_PARAM.ADD0] = -1;

			// The first selectable energy is preferred; otherwise the first energy is taken
			// whatever its state.
			for (int i = 0; i < target_player.EnergyCard.Count; i++) {
				if (target_player.EnergyCard[i].IsSelectableEnergy()) {
					ai_log.Param[(int)SKILL_PARAM.ADD0] = target_player.EnergyCard[i].PosIndex;
					break;
				}
			}

			//仕方がないので
			if(ai_log.Param[(int)SKILL_PARAM.ADD0] == -1){
				for(int i = 0; i < target_player.EnergyCard.Count; i++){
					ai_log.Param[(int)SKILL_PARAM.ADD0] = target_player.EnergyCard[i].PosIndex;
					break;
				}
			}
		}


		//反転情報を渡す.
		public override void SetEvertInfo()
		{
			// The flag is only taken while the skill is idle and is used up by the next detected
			// rise.
			if (m_State == STATE.NONE)
				m_IsEvert = true;
		}
	}
}
