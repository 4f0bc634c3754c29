/*
 * Implements an activated main-phase skill. On its owner's turn, while the card sits on the field
 * and at least one drop-zone card passes IsSelectableCard, the skill becomes ready. Running it
 * sends this card to the drop zone, then returns up to one qualifying drop-zone card to the field
 * in the acted (REST) state. Start picks a path: the operating side runs the moves locally, and
 * the other side waits for a skill log and replays it from the index in ADD0. Update steps through
 * the STATE machine, checks for interrupting skills and returns true only at END; Stop or Reset
 * returns it to NONE.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_NA_0142
{
	using Battle.SelectCardList;

	/// <summary>
	/// 起動メイン
	/// このカードを場からドロップゾーンに置く。その後、自分のドロップゾーンから色が"3"または"4"で特徴「サイヤ人」を持ち、コスト３以下かつ攻撃力10,000以下のカード１枚までを選び、行動済み状態で場に置く。
	/// </summary>
	public class Activated : SkillBase
	{
		public enum SKILL_PARAM_SUB
		{
			/// <summary>
			/// Log parameter slot for the chosen drop-zone card's PosIndex; Update and AIPlayLog
			/// address the same slot as SKILL_PARAM.ADD0.
			/// </summary>
			SELECT_TARGET_INDEX_1 = SkillParam.PARAM_SUB.ADD0,
		}

		// ----- -----

		enum STATE
		{
			NONE = 0,

			THIS_DROP, // このカードを場からドロップ
			BATTLE_DROP, // 場からドロップの終了待ち
			DROP_BATTLE, // ドロップゾーンからバトル
			CONNECT_WAITING, // 通信待ち
			FADE_OUT, // 見せてるカードのフェードアウト演出中

			SKILL_CHECK,
			SKILL_UPDATE, // 割り込むスキルを待つ

			END, // 終了
		}

		private const int SELECT_NUM = 1; // 選択する枚数
		private const int ENERGY_COST = 3; // ドロップゾーンの選択効果：コスト３以下
		private const int TARGET_POWER = 10000; // ドロップゾーンの選択効果：攻撃力10000以下
		private const string TARGET_FEATURE_ID = "サイヤ人";
		private STATE m_State;
		private BattleToDrop m_BattleToDrop = new BattleToDrop();
		private DropToBattle m_DropToBattle = new DropToBattle();
		private SkillFlow m_SkillFlow = new SkillFlow();
		private Player m_CurrentPlayer;
		private Player m_TargetPlayer;



		//コンストラクタ.
		public Activated() : base() { }


		//生成.
		public static SkillBase Create()
		{
			return new Activated();
		}



		//スキルの種類を取得.
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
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



		//スキルが動作中か.
		public override bool IsRunning(Player current_player, Player target_player)
		{
			// Every state other than NONE counts as running, END included, until Stop or Reset
			// clears it.
			if (m_State != STATE.NONE) return true;

			return false;
		}



		//スキルの実行条件.
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// 停止中だったら.
			if (m_State == STATE.NONE) {
				//０ターン目限定効果を踏まえての判定の時の処理
				if(current_player.HeroCard.SysID == "135" && current_player.GetCharacterCardCount() >= 3){
					// While the hero's SysID is "135" and three or more character cards are
					// counted, the skill is never ready.
					return SetReady(false);
				}
				
				//スキル発動回数
				if (!IsEnableSkill(current_player, target_player)) return SetReady(false);

				// The skill is ready only in the main phase, on the owner's turn, and while this
				// card is on a character position.
				if (state_info.Phase != StateInfo.PHASE.MAIN) return SetReady(false);
				if (!IsCurrentTurn(state_info, current_player)) return SetReady(false);
				if (Info.Position != CardInfo.POSITION.CHARACTER) return SetReady(false);

				// ドロップゾーンに選択するカードがあるかどうか.
				bool is_enable = false;
				// One passing card in the drop zone is enough; an empty drop zone leaves the skill
				// not ready.
				for (int i = 0; i < current_player.DropCard.Count; i++) {
					if (!IsSelectableCard(current_player.DropCard[i])) continue;

					is_enable = true;
					break;
				}
				if (!is_enable) return SetReady(false);

				return SetReady(true);
			}
			// 止めたいなら.
			else {
				// When called while running, IsExecute cancels the run by returning to NONE, yet
				// still reports true.
				Reset();
				return true;
			}
		}



		//実行開始.
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// 停止中だったら.
			if (m_State == STATE.NONE) {
				// Kept so that Update can later tell, through PlayLog.IsPlayPlayerLog, whether the
				// selection is interactive or replayed.
				this.PlayLogInfo = log;

				if (IsOperationPlayer(StateInfo, current_player)) {
					m_State = STATE.THIS_DROP;
				}
				else {
					m_State = STATE.CONNECT_WAITING;
				}
				
				// The ready flag is cleared as soon as a run begins.
				SetReady(false);

				return true;
			}
			// 止めたいなら.
			else {
				// Calling Start while the skill is already running stops it and reports that
				// nothing started.
				Stop();
				return false;
			}
		}




		//毎フレームの処理.

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;


			switch (m_State) {

				// このカードを場から、ドロップゾーンに移動.
				case STATE.THIS_DROP:
					// Starts moving this card out of its character slot (Info.PosIndex) to the
					// drop zone; the move finishes over later frames.
					m_BattleToDrop.StartFlow(false, Info.PosIndex, true, false);
					m_State = STATE.BATTLE_DROP;
					break;


				// 場からドロップの終了待ち.
				case STATE.BATTLE_DROP:
					if (m_BattleToDrop.UpdateFlow(Card.Info, current_player)) {
						// 移動時発動スキル確認と処理.
						OpponentSelectIn(current_player, target_player, false);
						// Decides whether the drop-zone choice is made interactively or taken from
						// the stored log.
						bool is_player_operation = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

						// ドロップゾーンから場に出すカードを選択.
						m_DropToBattle.TypeClear();
						// Builds the selection filter: 0 to 1 cards, cost 3 or less, the Saiyan
						// feature, power 10000 or less, and color "3" or "4". MinNum 0 lets the
						// player pick nothing.
						m_DropToBattle.SelectCardListFlow.SetSelectType(TYPE.NUM_MIN_MAX);
						m_DropToBattle.SelectCardListFlow.SetSelectType(TYPE.TARGET_LEVEL);
						m_DropToBattle.SelectCardListFlow.SetSelectType(TYPE.TARGET_FEATURE);
						m_DropToBattle.SelectCardListFlow.SetSelectType(TYPE.TARGET_POWER_BORDER);
						m_DropToBattle.SelectCardListFlow.SetSelectType(TYPE.TARGET_COLOR);
						m_DropToBattle.SelectCardListFlow.MinNum = 0;
						m_DropToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;
						m_DropToBattle.SelectCardListFlow.TargetLevelBorder = ENERGY_COST;
						m_DropToBattle.SelectCardListFlow.AddTargetFeatureID(TARGET_FEATURE_ID);
						m_DropToBattle.SelectCardListFlow.TargetPowerBorder = TARGET_POWER;
						m_DropToBattle.SelectCardListFlow.AddTargetColor("3");
						m_DropToBattle.SelectCardListFlow.AddTargetColor("4");
						//リプレイモードのための処理
						if(!is_player_operation){
							// For a replay, the choice is preloaded from the log; with SELECT_NUM
							// 1 only Param[ADD0] is read.
							m_DropToBattle.m_SelectNum = SELECT_NUM;
							for (int i = 0; i < SELECT_NUM; i++) {
								m_DropToBattle.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM.ADD0 + i]);
							}
						}
						m_DropToBattle.StartFlow(is_player_operation, current_player, target_player);

						m_State = STATE.DROP_BATTLE;
						
					}
					break;


				// ドロップゾーンからバトル.
				case STATE.DROP_BATTLE:
					if (m_DropToBattle.UpdateFlow(phase, StateInfo, Info)) {
						// Runs only if a card was actually placed. The placed card is taken to be
						// the last CharacterCard entry; it is rested, released from control and
						// flagged as moving.
						if(0 < m_DropToBattle.m_SelectNum){
							// 選択したカードを行動済みに設定する
							int last = current_player.CharacterCard.Count - 1;
							current_player.CharacterCard[last].SetState(CardInfo.STATE.REST, true);
							current_player.CharacterCard[last].SetState(CardInfo.STATE.CONTROL, false);
							current_player.CharacterCard[last].SetState(CardInfo.STATE.MOVE, true);
						}
						// 移動時発動スキル終了.
						OpponentSelectEnd(current_player, target_player);
						m_State = STATE.SKILL_CHECK;
					}
					break;
				
					
				// 通信待ち.
				case STATE.CONNECT_WAITING:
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
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(target_player.HeroCard.PlayerType);
					}
					// The waiting path polls each frame and stays in CONNECT_WAITING until a log
					// arrives. Outside PvP, a log from the thinking routine is queued first; the
					// clock then runs for target_player until the log is read.
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if (log != null) {
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						// このスキル.
						if (log.LogType == PlayLogInfo.TYPE.SKILL) {
							PlayLogInfo = log;
							// In the log, -1 in ADD0 means the skill is declined and ends. Any
							// other value replays the whole flow from THIS_DROP, and BATTLE_DROP
							// then takes the replay branch because this log is not the player's
							// own.
							if (log.Param[(int)SKILL_PARAM.ADD0] != -1) {
								m_State = STATE.THIS_DROP;
							}
							else {
								m_State = STATE.END;
							}
						}
						// それ以外（共通処理）.
						else {
							// Logs of other types are handed to the phase; the skill keeps waiting
							// for its own log.
							phase.CommonPlayLogSetting(log);
						}
					}
					break;


				// 見せてるカードのフェードアウト演出中.
				case STATE.FADE_OUT:
					if (!Field.Instance.m_FieldUI.IsFadeActive()) {
						m_State = STATE.END;
					}
					break;


				// 他スキルを割り込みをチェックする.
				case STATE.SKILL_CHECK:
					// If another skill interrupts, its counter runs in SKILL_UPDATE before END;
					// otherwise the skill ends at once.
					if (m_SkillFlow.CheckInterruptSkill(StateInfo, current_player, target_player)) {
						m_SkillFlow.StartAppearCounter(phase, StateInfo, current_player, target_player);
						m_State = STATE.SKILL_UPDATE;
					}
					else {
						m_State = STATE.END;
					}
					break;


				// 他スキルを割り込みを更新する.
				case STATE.SKILL_UPDATE:
					if (m_SkillFlow.UpdateCounter()) {
						m_State = STATE.END;
					}
					break;


				// 終了.
				case STATE.END:
					// END reports completion on every frame until the caller calls Stop or Reset.
					is_end = true;
					break;

			}

			return is_end;
		}



		//動作停止.
		public override void Stop()
		{
			m_State = STATE.NONE;
		}



		// スキルの状態を初期化.
		public override void Reset()
		{
			Stop();
		}



		//AI用ログの追加処理.
		public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
		{
			base.AIPlayLog(ai_log, current_player, target_player);

			// -1 is the "declined" value that the waiting path turns into END.
			ai_log.Param[(int)SKILL_PARAM.ADD0] = -1;

			// Works on a filtered copy of the drop zone, so the player's list is left unchanged. A
			// qualifying card with SysID "147" is preferred.
			List<CardInfo> dropList = new List<CardInfo>(current_player.DropCard);
			dropList.RemoveAll(info => !IsSelectableCard(info));
			int selectIndex = dropList.FindIndex(x => x.SysID == "147");
			if(selectIndex != -1){
				ai_log.Param[(int)SKILL_PARAM.ADD0] = dropList[selectIndex].PosIndex;
			}

			//仕方がないので
			if(ai_log.Param[(int)SKILL_PARAM.ADD0] == -1){
				// The fallback is the first qualifying card; IsExecute checks the same filter
				// before making the skill ready. The value written is the card's PosIndex, not its
				// index in the filtered list.
				ai_log.Param[(int)SKILL_PARAM.ADD0] = dropList[0].PosIndex;
			}
		}



		/// <summary>ドロップゾーンに選択できるカードか.</summary>
		protected bool IsSelectableCard(CardInfo info)
		{
			// All four tests must pass, and the bounds are inclusive: cost 3 with power 10000
			// qualifies, while cost 4 or power 10001 does not.
			if(info.Color != "3" && info.Color != "4")
				return false;

			if(!CardTable.IsFeatureSaiyajin(info.FeatureID))
				return false;

			if(info.Power > TARGET_POWER)
				return false;

			if(info.Cost > ENERGY_COST)
				return false;

			return true;
		}
	}
}
