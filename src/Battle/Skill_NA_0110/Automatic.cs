/*
 * Lets the operating side pick up to two opposing character cards and marks them NON_ACTIVE until
 * target_player's next charge phase. Update runs a state machine: wait for the other side's log if
 * needed, run the target selection flow, record the picks in PlayLogInfo.Param, then queue the
 * log. Each affected card gets an ExecutedList entry that moves from NONE to EXEC to END as its
 * effect is applied and removed. IsExecute performs the removals on every call, whatever m_State
 * is. TargetCharaSelectEndProc plays the per-card effect after selection, and AIPlayLog fills the
 * same Param slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_NA_0110
{
	//----------------------------------------------------
	//	名称		:	自動
	//	効果		:	相手のキャラを2枚まで選び、非アクティブにする。
	//					相手のターンのチャージフェイズで元に戻る。
	//	選択方法	:	相手のキャラから選択する。
	//	補足		:	
	//----------------------------------------------------
	public class Automatic : DefaultPlace
	{
		/// <summary>
		/// Param slots: the target count goes in 3 and the target indices in 4 and 5.
		/// </summary>
		public enum SKILL_PARAM_SUB
		{
			SELECT_TARGET_NUM = 3,
			SELECT_TARGET_INDEX_1 = 4,
		}
		
		private enum STATE
		{
			NONE,
			CONNECT_WAITING,
			TARGET_CHARA_TO_EFFECT_IN,
			TARGET_CHARA_TO_EFFECT,
			TARGET_CHARA_TO_EFFECT_OUT,
			END,
		}
		// スキルが実行された記録用列挙型
		private enum EXE_STATE
		{
			/// <summary>
			/// NONE marks a fresh entry, EXEC means NON_ACTIVE has been applied, and END means it
			/// has been removed again. The helpers below match entries by these values.
			/// </summary>
			NONE,
			EXEC,
			END,
		}
		private const int TARGET_SELECT_NUM = 2;
		
		private STATE m_State;
		private TargetCharaToCallback m_TargetCharaToCallback = new TargetCharaToCallback();
		private Player m_CurrentPlayer;
		private Player m_TargetPlayer;

		// 生成
		public static SkillBase Create()
		{
			return new Automatic();
		}
		
		// スキル種別を返す
		public override SKILL_TYPE GetSkillType()
		{ 
			return SKILL_TYPE.AUTOMATIC;
		}
		
		public override bool IsPlayEffect()
        {
			return true;
        }

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(
				EffectManager.EFFECT.SKILL_EXEC,
				Card.gameObject,
				Card.GetCardEffectRot());
		}

		// 実行可能か判定
		public override bool IsExecute(StateInfo state_info,
								Player current_player,
								Player target_player)
		{
			// 相手の番でチャージフェイズなら元に戻す
			if(ExecutedList.Count > 0){
				// Entries are scanned from the end because matching ones are removed inside the
				// loop. A card that left its effect position loses NON_ACTIVE at once, and in
				// target_player's charge phase every remaining entry is undone.
				for(int i = ExecutedList.Count - 1; i >= 0; --i){
					var info = ExecutedList[i].CardInfo;
					if(IsEffectExitPos(info) == true){
						RemoveExecutedSkillEffect(info);
						RemoveExecutedList(info);
					}
				}
				if(IsCurrentTurn(state_info, target_player) == true){
					if(state_info.Phase == StateInfo.PHASE.CHARGE){
						for(int i = ExecutedList.Count - 1; i >= 0; --i){
							RemoveExecutedSkillEffect(ExecutedList[i].CardInfo);
							RemoveExecutedList(ExecutedList[i].CardInfo);
						}
					}
				}
			}
			
			// Starting needs only an enabled skill and IsPlaceSkill. Once running, the only check
			// is whether this card left its position; that stops the state machine but leaves the
			// applied effects in ExecutedList.
			if(m_State == STATE.NONE){
				if(IsEnableSkill(current_player, target_player) == false){
					return false;
				}
				if(IsPlaceSkill(state_info) == false){
					return false;
				}
				return true;
			}
			if(IsEffectExitPos(Info) == true){
				// 効果終了
				Stop();
			}
			return false;
		}

		// 実行
		public override bool Start(Player current_player,
							Player target_player,
							PlayLogInfo log)
		{
			// Start is refused while a run is in progress. The operating side goes straight to
			// selection, and the other side waits for the log.
			if(m_State != STATE.NONE){
				return false;
			}
			PlayLogInfo = log;
			if(IsOperationPlayer(StateInfo, current_player) == true){
				m_State = STATE.TARGET_CHARA_TO_EFFECT_IN;
			}
			else {
				m_State = STATE.CONNECT_WAITING;
			}
			return true;
		}
		
		public override bool Update(PhaseBase phase,
							Player current_player,
							Player target_player)
		{
			bool end = false;
			switch(m_State){
			case STATE.CONNECT_WAITING:
				// プレイヤー情報が無ければ考える
				if(Setting.Instance.m_IsPvp == false){
					PlayLogInfo thinking_log;
					thinking_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
					if(thinking_log != null){
						PlayLog.Instance.AddLog(thinking_log);
					}
				}
				
				// 相手の順番になったら思考時間開始
				if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true){
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(current_player.HeroCard.PlayerType);
				}
				
				// 相手プレイ情報を取得
				PlayLogInfo pl;
				pl = PlayLog.Instance.GetLog();
				if(pl != null){
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					// Only a SKILL log carries the picks. Other logs go to the phase's common
					// handling, and waiting continues on the next Update.
					if(pl.LogType == PlayLogInfo.TYPE.SKILL){
						PlayLogInfo = pl;
						m_State = STATE.TARGET_CHARA_TO_EFFECT_IN;
					}
					else {
						// 共通処理
						phase.CommonPlayLogSetting(pl);
					}
				}
				break;
			case STATE.TARGET_CHARA_TO_EFFECT_IN:
				bool is_player = IsOperationPlayer(StateInfo, current_player);
				if(is_player == true){
					// 自分のプレイログを作成し始める
					PlayLogInfo = new PlayLogInfo(StateInfo);
					PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
				}
				else {
					// 対戦相手のスキルログを読み込む
					int num = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM], 0, TARGET_SELECT_NUM);
					m_TargetCharaToCallback.m_SelectNum = num;
					for(int i = 0; i < TARGET_SELECT_NUM; ++ i){
						int index = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + i];
						if(i < num){
							m_TargetCharaToCallback.m_SelectCharaIndex[i] = index;
						}
						else {
							m_TargetCharaToCallback.m_SelectCharaIndex[i] = -1;
						}
					}
				}
				// 相手のキャラを解析して選択フローに登録
				int selectable_num = 0;
				// Counts the cards that TargetCharaIsSelectableProc accepts. With none, the flow
				// is skipped and the player's log records zero targets with a first index of -1.
				foreach(CardInfo card_info in target_player.CharacterCard){
					if(TargetCharaIsSelectableProc(card_info) == true){
						++ selectable_num;
					}
				}
				if(selectable_num > 0){
					// 選択フローを開始して選択する
					m_TargetCharaToCallback.SetIsSelectableProc(TargetCharaIsSelectableProc);
					m_TargetCharaToCallback.SetSelectEndProc(TargetCharaSelectEndProc);
					m_TargetCharaToCallback.StartFlow(is_player, true, TARGET_SELECT_NUM);
					m_State = STATE.TARGET_CHARA_TO_EFFECT;
				}
				else {
					// 終了する
					if(is_player == true){
						PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM] = 0;
						PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = -1;
					}
					m_State = STATE.TARGET_CHARA_TO_EFFECT_OUT;
				}
				break;
			case STATE.TARGET_CHARA_TO_EFFECT:
				// When selection ends, the local player's log receives the count and indices. Each
				// picked card then gets an ExecutedList entry before its effect, because
				// AppendExecutedSkillEffect acts only on an existing NONE entry.
				if(m_TargetCharaToCallback.UpdateFlow(Info, current_player, target_player) == true){
					bool is_player_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					if(is_player_log == true){
						int num = m_TargetCharaToCallback.m_SelectNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM] = num;
						for(int i = 0; i < num; ++ i){
							int index = m_TargetCharaToCallback.m_SelectCharaIndex[i];
							PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + i] = index;
						}
					}
					for(int i = 0; i < m_TargetCharaToCallback.m_SelectNum; ++ i){
						CardInfo info = m_TargetCharaToCallback.m_SelectCard[i].Info;
						AppendExecutedList(info);
						AppendExecutedSkillEffect(info);
					}
					m_State = STATE.TARGET_CHARA_TO_EFFECT_OUT;
				}
				break;
			case STATE.TARGET_CHARA_TO_EFFECT_OUT:
				bool is_player_log_out = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
				// Only the side that made the choice queues the log; a replayed log is not sent
				// back.
				if(is_player_log_out == true){
					// 対戦相手に送るプレイログを送信
					PlayLog.Instance.AddLog(PlayLogInfo);
				}
				m_State = STATE.END;
				break;
			case STATE.END:
				end = true;
				break;
			}
			return end;
		}
		
		/// <summary>
		/// A target must not be an extra card and must not already be NON_ACTIVE, so cards already
		/// disabled are excluded from both live and AI selection.
		/// </summary>
		protected bool TargetCharaIsSelectableProc(CardInfo targetCard)
		{	
			if(targetCard.IsExtraCard() == true){
				return false;
			}
			if(targetCard.IsState(CardInfo.STATE.NON_ACTIVE) == true){
				return false;
			}
			return true;
		}
		
		// 効果を受けるカード群の選択完了後、エフェクトの演出、
		// エフェクトを受けさせるなどの処理を行う
		public IEnumerator TargetCharaSelectEndProc(TargetCharaToCallback skillFlow)
		{
			// Coroutine run after selection. It plays the effect and a sound for each picked card,
			// then waits 1.5 s once if at least one card was picked; with no picks it ends
			// immediately.
			int select_num = skillFlow.m_SelectNum;
			for(int i = 0; i < select_num; ++ i){
				Card card = skillFlow.m_SelectCard[i];
				EffectManager.Instance.Play(
					EffectManager.EFFECT.SKILL_DOWNER_FIELD,
					card.gameObject,
					card.GetCardEffectRot(),
					LayerMask.NameToLayer("BattleTop"));
				DSM.Play("SE", "21_skill_weak");
			}
			if(select_num > 0){
				yield return new WaitForSeconds(1.5f);
			}
		}
		
		// 途中停止
		public override void Stop()
		{
			// Only resets m_State; NON_ACTIVE marks on targets are undone by IsExecute, not here.
			m_State = STATE.NONE;
		}
		
		// 強制初期化
		public override void Reset()
		{
			Stop();
		}

		// スキルは発動しない
		public override void AlreadyDone()
		{
			// Jumps straight to END, so the next Update returns true without selecting or logging.
			m_State = STATE.END;
		}

		// AIプレイログを作る
		public override void AIPlayLog(PlayLogInfo ai_log,
								Player current_player, Player target_player)
		{
			base.AIPlayLog(ai_log, current_player, target_player);
			
			// These defaults of zero targets and a first index of -1 remain when no opposing card
			// is selectable.
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM] = 0;
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = -1;
			
			List<CardInfo> list = new List<CardInfo>(target_player.CharacterCard);
			list.RemoveAll(info => TargetCharaIsSelectableProc(info) == false);
			// The copied list is sorted by Power, highest first, and then with rested cards first.
			// The PosIndex of up to TARGET_SELECT_NUM leading cards goes to slots 4 and 5.
			// Example: three candidates give a count of 2.
			list.Sort((x, y) => {
				return -x.Power.CompareTo(y.Power);
			});
			list.Sort((x, y) => {
				return -x.IsState(CardInfo.STATE.REST).CompareTo(y.IsState(CardInfo.STATE.REST));
			});
			for(int i = 0; i < Mathf.Min(list.Count, TARGET_SELECT_NUM); ++ i){
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + i] = list[i].PosIndex;
			}
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM] = Mathf.Min(list.Count, TARGET_SELECT_NUM);
		}
		
		/// <summary>
		/// Adds a new entry, by default in NONE at turn 0, and returns it; several entries for the
		/// same card are allowed.
		/// </summary>
		protected ExecutedInfo AppendExecutedList(CardInfo info, int exe_state = (int)EXE_STATE.NONE, int exe_turn = 0)
		{
			ExecutedInfo executed = new ExecutedInfo();
			executed.State = exe_state;
			executed.Turn = exe_turn;
			executed.CardInfo = info;
			ExecutedList.Add(executed);
			return executed;
		}
		
		protected ExecutedInfo RemoveExecutedList(CardInfo info)
		{
			// Removes the first entry whose card UID matches and returns it, or returns null when
			// none matches.
			ExecutedInfo executed = ExecutedList.Find(exe => exe.CardInfo.UID == info.UID);
			if(executed != null){
				ExecutedList.Remove(executed);
			}
			return executed;
		}
		
		protected void AppendExecutedSkillEffect(CardInfo info)
		{
			// Uses the last NONE entry for the card, so the entry just appended is the one marked
			// EXEC; without such an entry nothing changes.
			ExecutedInfo executed = ExecutedList.FindLast(exe => exe.CardInfo.UID == info.UID && exe.State == (int)EXE_STATE.NONE);
			if(executed == null){
				return;
			}
			info.SetState(CardInfo.STATE.NON_ACTIVE, true);
			info.IsUpdateParam = true;
			executed.State = (int)EXE_STATE.EXEC;
		}
		
		protected void RemoveExecutedSkillEffect(CardInfo info)
		{
			// Undoes the effect only through an entry in EXEC and sets that entry to END, so an
			// entry already in END is not matched again.
			ExecutedInfo executed = ExecutedList.Find(exe => exe.CardInfo.UID == info.UID && exe.State == (int)EXE_STATE.EXEC);
			if(executed == null){
				return;
			}
			info.SetState(CardInfo.STATE.NON_ACTIVE, false);
			info.IsUpdateParam = true;
			// 次実行できるように
			executed.State = (int)EXE_STATE.END;
		}
	}
}
