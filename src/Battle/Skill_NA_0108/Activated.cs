/*
 * Runs a battle-time activated skill as a state machine advanced one step per Update call: discard
 * one hand card, look at up to two top deck cards, move the picked ones with the required feature
 * to the bullet area and the rest to the drop, then raise the attack or defence side's parameter
 * by each picked card's ComboPower. IsExecute decides when the skill may start. Start chooses
 * whether the local side acts at once or first waits for the other side's log. Choices travel
 * through PlayLogInfo.Param, so the choosing side records them and the other side replays them.
 * AIPlayLog fills the same slots for computer play.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_NA_0108
{
	//----------------------------------------------------
	//	名称		:	起動
	//	効果		:	
	//	選択方法	:	戦闘フェイズの攻撃中か防御フェイズの防御中に発動する。
	//					手札から1枚ドロップに送る。
	//					デッキの上から2枚見て、「フリーザ軍」特徴を持つカードを
	//					0～2枚選んで装備する。
	//					選ばれなかったカードはドロップに送る。
	//					選んだカードのコンボパワー分パラメータを上げる。
	//	補足		:	
	//----------------------------------------------------
	public class Activated : SkillBase
    {
		/// <summary>
		/// Param slots used by this skill: the hand index goes in 3, the pick count in 4, and the
		/// deck picks in SELECT_DECK_INDEX_1 and the slot after it (5 and 6), up to DECK_SELECT_NUM
		/// of them.
		/// </summary>
		public enum SKILL_PARAM_SUB
		{
			SELECT_HAND_INDEX = 3,
			SELECT_DECK_NUM = 4,
			SELECT_DECK_INDEX_1 = 5,
		}
		
		/// <summary>
		/// Steps of Update in order. DECK_SELECT_OUT has no case in Update, so the machine idles
		/// there until the selection list's Out callback moves it on to DECK_TO_DROP.
		/// </summary>
		private enum STATE
		{
			NONE,
			CONNECT_WAITING,
			HAND_TO_DROP_IN,
			HAND_TO_DROP,
			DECK_SELECT_IN,
			DECK_SELECT,
			DECK_SELECT_OUT,
			DECK_TO_DROP,
			DECK_TO_BULLET_IN,
			DECK_TO_BULLET,
			END,
		}
		
		private const int HAND_SELECT_NUM = 1;
		/// <summary>
		/// DECK_PREVIEW_NUM limits how many top cards are looked at, and DECK_SELECT_NUM limits how
		/// many of them may be kept.
		/// </summary>
		private const int DECK_PREVIEW_NUM = 2;
		private const int DECK_SELECT_NUM = 2;
		private const string TARGET_CHARA_FEATURE = "フリーザ軍";
		
		private STATE m_State;
		private HandToDrop m_HandToDrop = new HandToDrop();
		/// <summary>
		/// Number of top deck cards actually previewed. It is set in DECK_SELECT_IN, reused by
		/// DECK_TO_DROP, and is smaller than DECK_PREVIEW_NUM when the deck runs low.
		/// </summary>
		private int m_DeckDrawNum;
		/// <summary>
		/// Cards picked for the bullet area, filled from the local selection or from the replayed
		/// log. When it is empty, every previewed card goes to the drop and no parameter is raised.
		/// </summary>
		private List<Card> m_SelectCardList = new List<Card>();
		
		// 生成
		public static SkillBase Create()
		{
			return new Activated();
		}
		
		// スキル種別を返す
		public override SKILL_TYPE GetSkillType()
		{ 
			return SKILL_TYPE.ACTIVATED_BATTLE;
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
			// Checked only from the idle state. The card must be in the character position. In
			// BATTLE it must be current_player's turn, and in DEFENSE target_player's turn. The
			// card must also be attacking or targeted, and at least one hand card must exist to
			// discard.
			if(m_State == STATE.NONE){
				if(IsEnableSkill(current_player, target_player) == false){
					return SetReady(false);
				}
				if(state_info.Phase != StateInfo.PHASE.BATTLE &&
					state_info.Phase != StateInfo.PHASE.DEFENSE){
					return SetReady(false);
				}
				if(state_info.Phase == StateInfo.PHASE.BATTLE){
					if(IsCurrentTurn(state_info, current_player) == false){
						return SetReady(false);
					}
				}
				if(state_info.Phase == StateInfo.PHASE.DEFENSE){
					if(IsCurrentTurn(state_info, target_player) == false){
						return SetReady(false);
					}
				}
				if(Info.Position != CardInfo.POSITION.CHARACTER){
					return SetReady(false);
				}
				// 攻撃と防御中のみ
				bool attack = IsAttack(current_player, Card.Info);
				bool target = IsTarget(target_player, Card.Info);
				if(attack == false && target == false){
					return SetReady(false);
				}
				if(current_player.HandCard.Count < 1){
					return SetReady(false);
				}
				return SetReady(true);
			}
			// Once started, the skill stays out of NONE until the turn ends; Reset then returns it
			// to idle so it can fire again in a later turn.
			if(IsEndTurn(state_info)){
				Reset();
				return true;
			}
			return SetReady(false);
		}

		// 実行
		public override bool Start(Player current_player,
							Player target_player,
							PlayLogInfo log)
		{
			// A second Start is refused while a run is in progress.
			if(m_State != STATE.NONE){
				return false;
			}
			PlayLogInfo = log;
			SetReady(false);
			// The operating side goes straight to the discard; the other side first waits in
			// CONNECT_WAITING for the skill log carrying the choices.
			if(IsOperationPlayer(StateInfo, current_player) == true){
				m_State = STATE.HAND_TO_DROP_IN;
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
					// Only a SKILL log carries this skill's choices. Any other log goes to the
					// phase's common handling, and waiting continues on the next Update.
					if(pl.LogType == PlayLogInfo.TYPE.SKILL){
						PlayLogInfo = pl;
						m_State = STATE.HAND_TO_DROP_IN;
					}
					else {
						// 共通処理
						phase.CommonPlayLogSetting(pl);
					}
				}
				break;

			case STATE.HAND_TO_DROP_IN:
				bool is_player = IsOperationPlayer(StateInfo, current_player);
				// 選択タイプを初期化しておく
				m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
				if(is_player == true){
					// 自分のプレイログを作成し始める
					PlayLogInfo = new PlayLogInfo(StateInfo);
					PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
				}
				else {
					// 対戦相手のスキルログを読み込む
					int index = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX];
					m_HandToDrop.m_SelectHandIndex = index;
				}

				// 入場演出
				Field.Instance.m_FieldUI.FadeIn();

				m_HandToDrop.StartFlow(is_player);
				
				m_State = STATE.HAND_TO_DROP;
				break;
			case STATE.HAND_TO_DROP:
				if(m_HandToDrop.UpdateFlow(Info, current_player) == true){
					// The chosen hand index is written into the log only when the log belongs to
					// the local player, so a replayed log is left unchanged.
					bool is_player_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					
					// 退場演出
					Field.Instance.m_FieldUI.FadeOut();
					
					if(is_player_log == true){
						// プレイログにセット
						int index = m_HandToDrop.m_SelectHandIndex;
						PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX] = index;
					}
					m_State = STATE.DECK_SELECT_IN;
				}
				break;
				
			case STATE.DECK_SELECT_IN:
				bool is_player_log_deck = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
				
				// Example: a deck of 5 cards gives 2, a deck of 1 gives 1, and an empty deck gives
				// 0. Both the selection UI and DECK_TO_DROP use this count.
				m_DeckDrawNum = System.Math.Min(DECK_PREVIEW_NUM, current_player.Deck.GetRestNum(false));
				if(is_player_log_deck == true){
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
					
					Field.Instance.m_SelectCardListFlow.TypeClear();
					// The list allows 0 to DECK_SELECT_NUM picks among the top m_DeckDrawNum
					// cards, and only cards with TARGET_CHARA_FEATURE are pickable.
					Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
					Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
					Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);
					Field.Instance.m_SelectCardListFlow.MinNum = 0;
					Field.Instance.m_SelectCardListFlow.MaxNum = DECK_SELECT_NUM;
					Field.Instance.m_SelectCardListFlow.HeadDrawNum = m_DeckDrawNum;
					Field.Instance.m_SelectCardListFlow.AddTargetFeatureID(TARGET_CHARA_FEATURE);
					Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);
					m_State = STATE.DECK_SELECT;
				}
				else {
					// 対戦相手
					int num = Mathf.Clamp(PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM], 0, DECK_SELECT_NUM);
					List<CardInfo> log_deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
					m_SelectCardList.Clear();
					for(int i = 0; i < num; ++ i){
						int index = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i];
						if(index < 0 || index >= log_deck_list.Count){
							continue;
						}
						m_SelectCardList.Add(log_deck_list[index].Card);
					}
					m_State = STATE.DECK_TO_DROP;
				}
				break;
			case STATE.DECK_SELECT:
				// 選択中タイマー開始
				if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true){
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
				}
				if(Field.Instance.m_SelectCardListFlow.Update() == true){
					// 選択中タイマー停止
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					// The state becomes DECK_SELECT_OUT before Out is called, so the following
					// Updates do nothing while the list closes. The callback then writes the count
					// and each pick's index into slots 4 to 6, rebuilds m_SelectCardList from the
					// UI picks, queues the log and resumes at DECK_TO_DROP.
					m_State = STATE.DECK_SELECT_OUT;
					Field.Instance.m_SelectCardListFlow.Out(() => {
						int num = Field.Instance.m_SelectCardListFlow.GetSelectNum();
						PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = num;
						m_SelectCardList.Clear();
						for(int i = 0; i < num; ++ i){
							PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i] =
								Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
							m_SelectCardList.Add(Field.Instance.m_SelectCardListFlow.GetSelectCard(i));
						}
						PlayLog.Instance.AddLog(PlayLogInfo);
						m_State = STATE.DECK_TO_DROP;
					});
				}
				break;
			case STATE.DECK_TO_DROP:
				List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
				for(int i = 0; i < m_DeckDrawNum; ++ i){
					// Previewed cards are read from the front of the deck list. Each card not
					// picked (matched by UID) goes to the next free drop slot. Example: with 3
					// cards already dropped, an unpicked card gets PosIndex 3 and PosNum 4 and is
					// then appended.
					CardInfo deck_card = deck_list[i];
					bool is_select = m_SelectCardList.Exists(card => card.Info.UID == deck_card.UID);
					if(is_select == false){
						// ドロップに送る
						deck_card.SetState(CardInfo.STATE.CONTROL, false);
						deck_card.Position = CardInfo.POSITION.DROP;
						deck_card.PosIndex = current_player.DropCard.Count;
						deck_card.PosNum = current_player.DropCard.Count + 1;
						deck_card.SetState(CardInfo.STATE.SELECT, false);
						deck_card.SetState(CardInfo.STATE.HIDE, false);
						deck_card.SetState(CardInfo.STATE.MOVE, true);
						current_player.AppendList(current_player.DropCard, deck_card);
					}
				}
				// カウンタの更新は枚数が移動前に行う
				Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);
				m_State = STATE.DECK_TO_BULLET_IN;
				break;
			case STATE.DECK_TO_BULLET_IN:
				// Picked cards are appended after the existing bullet cards and staggered 0.5 s
				// apart. Example: with 2 bullet cards and 2 picks, the picks get PosIndex 2 and 3,
				// PosNum 4 for both, and delays of 0 and 0.5 s.
				int bullet_base = current_player.BulletCard.Count;
				for(int i = 0; i < m_SelectCardList.Count; ++ i){
					Card card = m_SelectCardList[i];
					float delay = i * 0.5f;	
					card.Info.SetState(CardInfo.STATE.CONTROL, false);
					card.Info.Position = CardInfo.POSITION.BULLET;
					card.Info.PosIndex = bullet_base + i;
					card.Info.PosNum = bullet_base +
						m_SelectCardList.Count;
					card.Info.SetState(CardInfo.STATE.MOVE, true);
					card.SetDelay(delay);
					current_player.AppendList(current_player.BulletCard, card.Info);
				}
				// デッキがなくなるかチェック
				phase.CheckDeckOut(current_player, target_player);
				
				// デッキを更新している
				List<CardInfo> deck_list_update = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
				// The remaining deck cards are renumbered from 0, with PosNum set to the new
				// count, closing the gaps left by the moved cards.
				for(int i = 0; i < deck_list_update.Count; ++ i){
					deck_list_update[i].PosIndex = i;
					deck_list_update[i].PosNum = deck_list_update.Count;
					deck_list_update[i].SetState(CardInfo.STATE.MOVE, true);
					deck_list_update[i].SetState(CardInfo.STATE.CONTROL, false);
				}
				
				// カウンタの更新
				Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
				
				m_State = STATE.DECK_TO_BULLET;
				break;
			case STATE.DECK_TO_BULLET:
				// The parameter raise waits until no picked card still has the MOVE state set.
				bool is_move_end = true;
				foreach(Card card in m_SelectCardList){
					if(card.Info.IsState(CardInfo.STATE.MOVE) == true){
						is_move_end = false;
						break;
					}
				}
				// Each picked card raises the parameter once by its own ComboPower. Example: picks
				// with 5000 and 10000 give two raises, first 5000 and then 10000.
				if(is_move_end == true){
					// 戦闘フェイズは攻撃力を上げる
					if(StateInfo.Phase == StateInfo.PHASE.BATTLE){
						foreach(Card card in m_SelectCardList){
							UpAttackParam(current_player, card.Info.ComboPower, card.Info);
						}
					}
					// 防御中は防御側を上げる
					else {
						foreach(Card card in m_SelectCardList){
							UpTargetParam(target_player, card.Info.ComboPower, card.Info);
						}
					}
					m_State = STATE.END;
				}
				break;
			case STATE.END:
				// END keeps returning true on every Update until Stop, Reset or the end-of-turn
				// branch in IsExecute returns the state to NONE.
				end = true;
				break;
			}
			
			return end;
		}
		
		// 途中停止
		public override void Stop()
		{
			m_State = STATE.NONE;
		}
		
		// 強制初期化
		public override void Reset()
		{
			// Stop and Reset only rewind the state machine; cards already moved and parameters
			// already raised stay as they are.
			m_State = STATE.NONE;
		}

		// AIプレイログを作る
		public override void AIPlayLog(PlayLogInfo ai_log,
								Player current_player, Player target_player)
		{
			base.AIPlayLog(ai_log, current_player, target_player);
			
			// Defaults are hand slot 0, no deck picks and a first deck index of -1; they remain
			// when the lists below are empty.
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX] = 0;
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = 0;
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = -1;
			
			// 手札は攻撃力が低いのを採用
			List<CardInfo> hand_list = new List<CardInfo>(current_player.HandCard);
			// The hand is copied, then sorted by Power and then by FreeCost. The PosIndex of the
			// first card after sorting becomes the discard, and the loop runs at most
			// HAND_SELECT_NUM times.
			hand_list.Sort((x, y) => {
				return x.Power.CompareTo(y.Power);
			});
			hand_list.Sort((x, y) => {
				return x.CostColor.FreeCost.CompareTo(y.CostColor.FreeCost);
			});
			for(int i = 0; i < Mathf.Min(hand_list.Count, HAND_SELECT_NUM); ++ i){
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX] = hand_list[i].PosIndex;
			}
			
			// デッキ
			List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
			// Only the first DECK_SELECT_NUM deck cards are considered, and those failing
			// IsSelectableCard are removed. Example: if only the second of the top two qualifies,
			// the count is 1 and slot 5 holds that card's PosIndex.
			if(deck_list.Count > DECK_SELECT_NUM){
				deck_list.RemoveRange(DECK_SELECT_NUM, deck_list.Count - DECK_SELECT_NUM);
			}
			deck_list.RemoveAll(info => IsSelectableCard(info) == false);
			for(int i = 0; i < Mathf.Min(deck_list.Count, DECK_SELECT_NUM); ++ i){
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i] = deck_list[i].PosIndex;
			}
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = Mathf.Min(deck_list.Count, DECK_SELECT_NUM);
		}
		
		/// <summary>
		/// Accepts a card only when CardTable.IsFeatureFurizaGun returns true for its FeatureID;
		/// AIPlayLog uses it to filter deck picks.
		/// </summary>
		protected bool IsSelectableCard(CardInfo info)
		{
			if(CardTable.IsFeatureFurizaGun(info.FeatureID) == false){
				return false;
			}
			return true;
		}
    }
}
