/*
 * Implements a placement skill that removes one opponent character. When this card is placed, the
 * opponent's rested characters with cost 2 or less are lifted to a top layer and all others are
 * dimmed. If any qualify, one is chosen and sent to the drop zone, either interactively when this
 * client is the playing side or by replaying ADD0 from a skill log. The state moves from
 * PLACE_EXEC (IsExecute) to FADE (Start), then through CHARA_BREAK_WAIT and/or CHARA_BREAK to
 * EXEC, which restores layers and dimming once the fade ends. The local choice is written back
 * into the log, and AIPlayLog supplies one for the thinking routine.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_NA_0145
{
	/// <summary>
	/// 配置
	/// このカードの配置時、相手プレイヤーが持つコスト２以下の行動済キャラ１枚を選び、ドロップゾーンに置く。
	/// </summary>
	public class Place : DefaultPlace
	{
		public enum SKILL_PARAM_SUB
		{
			SELECT_CHARACTER_INDEX = SkillParam.PARAM_SUB.ADD0,
		}



		// -------------------------

		private const int TARGET_ENERGY_BORDER = 2; // 対象になるコスト上限
		private const int SELECT_NUM = 1; // キャラを選択できる数
		private STATE m_State;
		private Player m_CurrentPlayer;
		private StateInfo m_StateInfo;

		private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();



		//コンストラクタ.
		public Place() : base() { }


		//生成.
		public static SkillBase Create()
		{
			return new Place();
		}



		//スキルの実行条件.
		protected override bool IsSkillExecute()
		{
			// 配置スキルの時.
			if (!IsPlaceSkill(StateInfo)) return false;
			// 配置した瞬間チェック.
			if (!IsPlaceCheck(m_CurrentPlayer)) return false;

			return true;
		}
		protected override bool IsPlayEffectState()
		{
			// Every state other than NONE counts as an effect-playing state.
			return (m_State != STATE.NONE);
		}
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// Cached so that FADE can compare the playing player's ID with current_player.
			m_StateInfo = state_info;
			// 停止中か止めている状態だったら.
			if (m_State == STATE.NONE) {
				// 配置スキルの時.
				if (!IsPlaceSkill(state_info)) {
					return false;
				}
				// 配置.
				m_State = STATE.PLACE;
				// 配置した瞬間チェック.
				if (IsPlaceCheck(current_player)) {
					m_State = STATE.PLACE_EXEC;
					return true;
				}
				return false;
			}
			// 配置実行中なら.
			else if (m_State == STATE.PLACE_EXEC) {
				// 発動スキル確認.
				return IsPlaceCheck(current_player);
			}

			return false;
		}
		/// <summary>配置した瞬間チェック</summary>
		private bool IsPlaceCheck(Player current_player)
		{
			// This check always passes, so readiness depends only on IsPlaceSkill.
			return true;
		}



		//実行開始.
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;

			// 配置実行中だったら.
			if (m_State == STATE.PLACE_EXEC) {
				this.PlayLogInfo = log;

				m_State = STATE.FADE;

				return true;
			}

			return false;
		}


		//更新.
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			switch (m_State) {
				// 選択不可フィルターをかける.
				case STATE.FADE:
					// Mathf.Max clamps a negative cost to 0 so that such a card still qualifies.
					// Example: cost -1 counts as 0, which is 2 or less.
					int breakNum = 0;
					for (int i = 0; i < target_player.CharacterCard.Count; i++) {
						//　レベル(1以上でマイナスにならないように修正)
						if(Mathf.Max(0, target_player.CharacterCard[i].Cost) <= TARGET_ENERGY_BORDER && 
						   target_player.CharacterCard[i].IsState(CardInfo.STATE.REST))
						{
							target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
							breakNum++;
						}
						else{
							target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
						}
					}
					// When nothing qualifies, the skill goes straight to EXEC, skipping the choice
					// and only undoing the dimming.
					if(breakNum > 0){
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
						Field.Instance.m_HandScrollList.End(); //引く処理を行うとフィールド上を汚さないため
						//通信対戦で相手が操作している場合は操作完了を待つ.
						if(m_StateInfo.PlayPlayerID == current_player.Info.ID){
							Field.Instance.m_FieldUI.FadeIn(0.4f);
							PlayLogInfo = new PlayLogInfo(m_StateInfo);
							PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
							m_TargetCharaToDrop.StartFlow(true, SELECT_NUM, true, StateInfo.IsBattleChange);
							m_State = STATE.CHARA_BREAK;
						}
						else
							m_State = STATE.CHARA_BREAK_WAIT;
					}
					else
						m_State = STATE.EXEC;
					break;
					
					
				// 操作完了を待つ.
				case STATE.CHARA_BREAK_WAIT:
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
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if (log != null) {
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						// このスキル.
						if (log.LogType == PlayLogInfo.TYPE.SKILL) {
							this.PlayLogInfo = log;
							// For a replay, the chosen index is written into the selection before
							// the flow starts non-interactively.
							m_TargetCharaToDrop.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM.ADD0];
							m_TargetCharaToDrop.StartFlow(false, SELECT_NUM, true, StateInfo.IsBattleChange);
							m_State = STATE.CHARA_BREAK;
						}
						// それ以外（共通処理）.
						else {
							phase.CommonPlayLogSetting(log);
						}
					}
					break;
					
				
				// 相手が持つコスト２以下の行動済キャラ１枚を選び、ドロップゾーンに置く.
				case STATE.CHARA_BREAK:
					if (m_TargetCharaToDrop.UpdateFlow(Info, current_player, target_player))
					{
						// Only the local player's choice is written into ADD0 and added to the
						// play log.
						if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)){
							PlayLogInfo.Param[(int)SKILL_PARAM.ADD0] 									= m_TargetCharaToDrop.m_SelectCharaIndex[0];
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						Field.Instance.m_FieldUI.FadeOut(null, 0f);
						m_State = STATE.EXEC;
					}
					break;


				// 実行.
				case STATE.EXEC:
					// Waits for the fade to finish, then puts every opponent character and
					// drop-zone card back on "Default" and undims them, the removed card included.
					if (!Field.Instance.m_FieldUI.IsFadeActive()) {
						for (int i = 0; i < target_player.CharacterCard.Count; i++) {
							target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
							target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
						}

						for (int i = 0; i < target_player.DropCard.Count; i++) {
							target_player.DropCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
							target_player.DropCard[i].SetState(CardInfo.STATE.DIM, false);
						}

						m_State = STATE.END;
					}
					break;


				// 終了.
				case STATE.END:
					is_end = true;
					break;

			}

			return is_end;
		}



		//停止.
		public override void Stop()
		{
			m_State = STATE.NONE;
		}



		//リセット.
		public override void Reset()
		{
			Stop();
		}



		//通常進行のスキルが適用された時に動く処理.
		public override void AlreadyDone()
		{
			m_State = STATE.END;
		}
		
		
		



		//AI用ログの追加処理.
		public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
		{
			base.AIPlayLog(ai_log, current_player, target_player);
			// ADD0 defaults to 0. The opponent's qualifying characters are sorted by descending
			// power, and the first PosIndex is taken. Example: with powers 5000 and 8000, the 8000
			// card is chosen.
			ai_log.Param[(int)SKILL_PARAM.ADD0] = 0;
			List<CardInfo> charaList = new List<CardInfo>(target_player.CharacterCard);
			charaList.RemoveAll(info => !TargetCharaIsSelectableProc(info));
			charaList.Sort((x,y) => -x.Power.CompareTo(y.Power));
			
			for(int i = 0; i < Mathf.Min(charaList.Count, SELECT_NUM); i++){
				ai_log.Param[(int)SKILL_PARAM.ADD0 + i] = charaList[i].PosIndex;
			}
		}
		
		
		//対象となるキャラ絞りこみ処理
		protected bool TargetCharaIsSelectableProc(CardInfo targetCard)
		{
			// The card must be rested, with cost 2 or less: cost 2 passes and cost 3 fails. No
			// clamping is applied here.
			if(targetCard.Cost > TARGET_ENERGY_BORDER)
				return false;
			if(!targetCard.IsState(CardInfo.STATE.REST))
				return false;

			return true;
		}



		//状態.
		private enum STATE
		{
			NONE = 0,

			PLACE,
			PLACE_EXEC,
			FADE,
			CHARA_BREAK_WAIT,
			CHARA_BREAK,

			EXEC,

			END,
		}
	}
}
