/*
 * Runs a fixed two-turn tutorial script in place of normal opponent decision making, by overriding
 * the ThinkingRoutineBase hooks. Two static fields, the turn and the step index, are shared by
 * three paths that each act only on their own steps and then move the index on. The other side's
 * log hooks write scripted actions into the PlayLogInfo. The player-side update limits which cards
 * can be operated and waits for the expected action. The dialog hook opens numbered tutorial
 * dialogs whose close callback adds one to the step. SetUpCommonTutorialStep must be called as
 * turns change, so that a new turn number resets the step to 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Battle
{
	///------------------------------------------------------------------------------------------
	/// <summary>
	/// 	チュートリアルの思考ルーチンクラス（初級2）
	/// </summary>
	///------------------------------------------------------------------------------------------
	public class ThinkingRoutineTutorial_Beginner2 : ThinkingRoutineBase
	{
		/// <summary>
		/// Player-side deal counts, taken in this order from one running deck index in
		/// SetUpPrepare: 3 hand, 1 life, 4 energy, 2 battle, so the deck list must hold at least 10
		/// cards or indexing past its end throws.
		/// </summary>
		protected const int PLAYER_HAND_NUM		= 3;
		protected const int PLAYER_LIFE_NUM		= 1;
		protected const int PLAYER_ENERGY_NUM	= 4;
		protected const int PLAYER_BATTLE_NUM	= 2;

		/// <summary>
		/// Counts for the other side: 1 hand, 2 life and 4 energy, which use deck indices 0 to 6 in
		/// SetUpPrepare; no battle cards are dealt in that branch.
		/// </summary>
		protected const int ENEMY_HAND_NUM		= 1;
		protected const int ENEMY_LIFE_NUM		= 2;
		protected const int ENEMY_ENERGY_NUM	= 4;
		protected const int ENEMY_BATTLE_NUM	= 0;

		/// <summary>
		/// Compared with m_StateInfo.Turn through an int cast, so the declared order is the
		/// mapping: BEGIN=0, TURN1_ENEMY=1, TURN2_PLAYER=2, END=3.
		/// </summary>
		protected enum TURN_STATE {
			BEGIN,
			//----
			TURN1_ENEMY,
			TURN2_PLAYER,
			//----
			END
		};

		/// <summary>
		/// Script positions for turn 1, held as an int in s_MainStep. Dialog close callbacks only
		/// add one, so declaration order is the script order: closing TUTORIAL_1 lands on BULLET_1,
		/// and closing TUTORIAL_4 lands on DEFENSE_1. Inserting or reordering values changes where
		/// each callback lands. NUM is the terminal value set after END, and no case handles it.
		/// </summary>
		protected enum TURN1_STEP {
			PLACE_1,
			ATTACK_1,
			TUTORIAL_1,
			BULLET_1,
			TUTORIAL_2,
			TUTORIAL_3,
			TUTORIAL_4,
			DEFENSE_1,
			DEFENSE_1_WAIT,
			TUTORIAL_5,
			DEFENSE_1_END,
			TUTORIAL_6,
			ATTACK_2,
			BULLET_2,
			BULLET_2_END,
			TUTORIAL_7,
			DEFENSE_2_1,
			DEFENSE_2_1_WAIT,
			TUTORIAL_8,
			DEFENSE_2_2,
			DEFENSE_2_2_WAIT,
			DEFENSE_2_END,
			END,
			//----
			NUM
		};

		/// <summary>
		/// Script positions for turn 2, used the same way: closing TUTORIAL_9 goes to TUTORIAL_10,
		/// closing TUTORIAL_10 goes to ATTACK_1, and closing TUTORIAL_11 goes to BULLET_2. END has
		/// no case, so the script idles there.
		/// </summary>
		protected enum TURN2_STEP {
			TUTORIAL_9,
			TUTORIAL_10,
			ATTACK_1,
			ATTACK_1_WAIT,
			BULLET_1,
			BULLET_1_WAIT,
			BULLET_1_END,
			DEFENSE_1,
			ATTACK_2,
			ATTACK_2_WAIT,
			TUTORIAL_11,
			BULLET_2,
			BULLET_2_WAIT,
			BULLET_2_END,
			DEFENSE_2,
			DEFENSE_2_END,
			END,
			//----
			NUM
		};

		/// <summary>
		/// Static, so every instance of this class reads and moves the same script position; the
		/// player-side and log-side paths rely on seeing each other's changes.
		/// </summary>
		private static TURN_STATE					s_MainTurn = TURN_STATE.BEGIN;
		private static int							s_MainStep = 0;

		///------------------------------------------------------------------------------------------
		/// <summary>
		/// デフォルトコンストラクター
		/// </summary>
		///------------------------------------------------------------------------------------------
		public ThinkingRoutineTutorial_Beginner2() : base()
		{
		}

		///------------------------------------------------------------------------------------------
		/// <summary>
		/// 初期化
		/// </summary>
		///------------------------------------------------------------------------------------------
		override protected void Init()
		{
			// Resets the shared statics, so running Init on any instance restarts the script for
			// all instances.
			base.Init();
			ThinkingRoutineTutorial_Beginner2.s_MainTurn = ThinkingRoutineTutorial_Beginner2.TURN_STATE.BEGIN;
			ThinkingRoutineTutorial_Beginner2.s_MainStep = 0;
		}

		///------------------------------------------------------------------------------------------
		/// <summary>
		/// ログ作成（準備カットイン実行後）
		/// </summary>
		///------------------------------------------------------------------------------------------
		override protected IEnumerator PrepareLog(PlayLogInfo log)
		{
			// Every log hook in this class delegates to TutorialLog, so the scripted action
			// depends only on s_MainStep and not on which phase hook made the call.
			yield return TutorialLog(log);
		}

		///------------------------------------------------------------------------------------------
		/// <summary>
		/// ログ作成（チャージカットイン実行後）
		/// </summary>
		///------------------------------------------------------------------------------------------
		override protected IEnumerator ChargeLog(PlayLogInfo log)
		{
			yield return TutorialLog(log);
		}

		/// <summary>
		/// ログ作成（メインフェース）
		/// </summary>
		/// <param name="log">プレイログ</param>
		/// <param name="skill_flow">スキルフロー</param>
		override protected IEnumerator MainLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log, skill_flow);
		}

		/// <summary>
		/// ログ作成（バトルフェース）
		/// </summary>
		/// <param name="log">プレイログ</param>
		/// <param name="skill_flow">スキルフロー</param>
		override protected IEnumerator BattleLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log, skill_flow);
		}

		/// <summary>
		/// ログ作成（弾カットイン実行後）
		/// </summary>
		/// <param name="log">プレイログ</param>
		/// <param name="skill_flow">スキルフロー</param>
		override protected IEnumerator BulletLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log, skill_flow);
		}

		/// <summary>
		/// ログ作成（ディフェンスフェース）
		/// </summary>
		/// <param name="log">プレイログ</param>
		/// <param name="skill_flow">スキルフロー</param>
		override protected IEnumerator DefenseLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log, skill_flow);
		}

		/// <summary>
		/// ログ作成（カウンターカットイン実行後）
		/// </summary>
		/// <param name="log">プレイログ</param>
		/// <param name="skill_flow">スキルフロー</param>
		override protected IEnumerator CounterAttackLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log, skill_flow);
		}
		
		/// <summary>
		/// ログ作成（カウンター配置カットイン実行後）
		/// </summary>
		/// <param name="log">プレイログ</param>
		/// <param name="skill_flow">スキルフロー</param>
		override protected IEnumerator CounterPlaceLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log, skill_flow);
		}

		/// <summary>
		/// ログ作成（リリースカットイン実行後）
		/// </summary>
		/// <param name="log">プレイログ</param>
		/// <param name="skill_flow">スキルフロー</param>
		override protected IEnumerator BlockerSkillLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			yield return TutorialLog(log,skill_flow);
		}

		///------------------------------------------------------------------------------------------
		/// <summary>
		/// チュートリアル用ログ作成
		/// </summary>
		///------------------------------------------------------------------------------------------
		protected IEnumerator TutorialLog(PlayLogInfo log, SkillFlow skill_flow = null)
		{
			// Runs the enemy step at least once, then yields once (one frame when driven as a
			// Unity coroutine). If the log is still WAIT, for example because the current step is
			// a dialog or player step with no enemy case, the loop keeps polling until another
			// path moves s_MainStep to a step that writes a different log type.
			do {
				UpdateTutorialStep_Enemy(log, skill_flow);
				yield return null;
			} while(log.LogType == PlayLogInfo.TYPE.WAIT);

			// 思考終了
			m_State = STATE.END;
		}

		/// <summary>
		/// 敵側から開始か
		/// </summary>
		override public bool IsPlayerFirst()
		{
			// Inverts the base answer, so the side that starts is swapped relative to
			// ThinkingRoutineBase.
			return !base.IsPlayerFirst();
		}

		/// <summary>
		/// 相手側がチャージするか	※チャージがない場合は常に false 
		/// </summary>
		override public bool IsPlayerCharge()
		{
			// Returns false unconditionally, so this routine never reports a charge for the other
			// side.
			return false;
		}

		/// <summary>
		/// 開始フェーズ
		/// </summary>
		override public StateInfo.PHASE GetStartPhase()
		{
			// Both sides start directly in the MAIN phase rather than an earlier phase.
			return StateInfo.PHASE.MAIN;
		}

		/// <summary>
		/// セットアップ「準備」
		/// </summary>
		override public void SetUpPrepare()
		{
			// Deals the deck list in order with one index i that keeps running across all the
			// loops. On the player side, indices 0-2 go to hand, 3 to life, 4-7 to energy and 8-9
			// to battle. The SysID lookups in the script steps therefore depend on the deck order
			// placing those cards in the right zones.
			List<CardInfo> card_list = m_AIPlayer.Deck.GetCard(CardInfo.POSITION.DECK);
			int i = 0;

			// プレイヤーID：１と２はプレイヤーID：０から見たらアイコンが反転してる
			if(m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY) {
				// The hero gets EVOLUTION, REST and MOVE and then ChangeEvolution; the other
				// branch below does the same except REST.
				m_AIPlayer.SetEvert(CardInfo.STATE.EVOLUTION, true);
				m_AIPlayer.HeroCard.SetState(CardInfo.STATE.REST, true);
				m_AIPlayer.HeroCard.SetState(CardInfo.STATE.MOVE, true);
				m_AIPlayer.HeroCard.Card.ChangeEvolution();

				// 手札
				for(int j=0; j < PLAYER_HAND_NUM; j++) {
					// Position is set on the card before AppendListAndMove adds it to the zone
					// list; each loop below repeats this pairing.
					card_list[i].Position = CardInfo.POSITION.HAND;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.HandCard, card_list[i]);
					i++;
				}

				// ライフ
				for(int j=0; j < PLAYER_LIFE_NUM; j++) {
					card_list[i].Position = CardInfo.POSITION.LIFE;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.LifeCard, card_list[i]);
					i++;
				}

				// エネルギー
				for(int j=0; j < PLAYER_ENERGY_NUM; j++) {
					card_list[i].Position = CardInfo.POSITION.ENERGY;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.EnergyCard, card_list[i]);
					i++;
				}

				// エネルギー配置カードをすでに疲労しているように取り扱う
				m_AIPlayer.EnergyCard[0].SetState(CardInfo.STATE.REST, true);
				m_AIPlayer.EnergyCard[1].SetState(CardInfo.STATE.REST, true);
				m_AIPlayer.EnergyCard[2].SetState(CardInfo.STATE.REST, true);

				// バトルカード
				for(int j=0; j < PLAYER_BATTLE_NUM; j++) {
					// Deck cards 8 and 9 become battle cards. Afterwards the first one gets REST,
					// and if its first skill is exactly Skill_NA_0052.Place, that skill is marked
					// as already done.
					card_list[i].Position = CardInfo.POSITION.CHARACTER;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.CharacterCard, card_list[i]);
					i++;
				}

				// バトルカードをすでに疲労しているように取り扱う
				m_AIPlayer.CharacterCard[0].SetState(CardInfo.STATE.REST, true);

				// バトルカード1枚目に利用済みのフラグ設定
				if(m_AIPlayer.CharacterCard[0].SkillList[0].GetType() == typeof(Battle.Skill_NA_0052.Place)) {
					(m_AIPlayer.CharacterCard[0].SkillList[0] as Skill_NA_0052.Place).AlreadyDone();
				}

			} else {
				// The other side's hero is evolved and moved but not rested, and only hand, life
				// and energy are dealt, using deck indices 0 to 6.
				m_AIPlayer.SetEvert(CardInfo.STATE.EVOLUTION, true);
				m_AIPlayer.HeroCard.SetState(CardInfo.STATE.MOVE, true);
				m_AIPlayer.HeroCard.Card.ChangeEvolution();

				// 手札
				for(int j=0; j < ENEMY_HAND_NUM; j++) {
					card_list[i].Position = CardInfo.POSITION.HAND;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.HandCard, card_list[i]);
					i++;
				}

				// ライフ
				for(int j=0; j < ENEMY_LIFE_NUM; j++) {
					card_list[i].Position = CardInfo.POSITION.LIFE;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.LifeCard, card_list[i]);
					i++;
				}

				// エネルギー
				for(int j=0; j < ENEMY_ENERGY_NUM; j++) {
					card_list[i].Position = CardInfo.POSITION.ENERGY;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.EnergyCard, card_list[i]);
					i++;
				}
			}

		}

		///------------------------------------------------------------------------------------------
		/// <summary>
		/// 共通チュートリアルステップ更新
		/// </summary>
		///------------------------------------------------------------------------------------------
		public override bool SetUpCommonTutorialStep(StateInfo.PHASE phase, int phase_state) {
			// Keeps s_MainTurn in step with the game's turn number. On any change the step
			// restarts at 0, the first entry of that turn's enum. For example, when Turn becomes
			// 2, s_MainTurn becomes TURN2_PLAYER and the step becomes TUTORIAL_9. A turn number
			// outside the enum leaves no matching case, so the script does nothing.
			if((int)ThinkingRoutineTutorial_Beginner2.s_MainTurn != m_StateInfo.Turn) {
				ThinkingRoutineTutorial_Beginner2.s_MainTurn = (TURN_STATE)m_StateInfo.Turn;
				ThinkingRoutineTutorial_Beginner2.s_MainStep = 0;
			}

			// プレイヤーのみ
			if(m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY) {
				UpdateTutorialStep_Player(phase, phase_state);
				return true;
			}

			return false;
		}

		///------------------------------------------------------------------------------------------
		/// <summary>
		/// 共通チュートリアルダイアログ更新
		/// </summary>
		///------------------------------------------------------------------------------------------
		public override bool SetUpCommonTutorialDialog(StateInfo.PHASE phase, int phase_state) {
			// Opens a numbered dialog only when the current step is a dialog step and the exact
			// phase and phase_state pair matches, and returns Open's result. It returns false when
			// nothing matches. TUTORIAL_3, 4, 5, 7 and 8 share the DEFENSE/4 trigger, so closing
			// dialog 3 moves to TUTORIAL_4, which can open at once under the same condition.
			bool dialog_proc = false;

			switch(ThinkingRoutineTutorial_Beginner2.s_MainTurn) {
			case TURN_STATE.TURN1_ENEMY:
				switch((TURN1_STEP)ThinkingRoutineTutorial_Beginner2.s_MainStep) {
				case TURN1_STEP.TUTORIAL_1:
					if(phase == StateInfo.PHASE.BATTLE && phase_state == 29) {
						// The close callback is registered before Open and adds one to the step
						// rather than setting a named step, so the next step is decided by enum
						// order.
						Field.Instance.m_TutorialDialog.SetOnCloseCompleteProc(() => { ThinkingRoutineTutorial_Beginner2.s_MainStep++; });
						dialog_proc = Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 1, true);
					}
					break;
				case TURN1_STEP.TUTORIAL_2:
					if(phase == StateInfo.PHASE.BATTLE && phase_state == 19) {
						Field.Instance.m_TutorialDialog.SetOnCloseCompleteProc(() => { ThinkingRoutineTutorial_Beginner2.s_MainStep++; });
						dialog_proc = Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 2, true);
					}
					break;
				case TURN1_STEP.TUTORIAL_3:
					if(phase == StateInfo.PHASE.DEFENSE && phase_state == 4) {
						Field.Instance.m_TutorialDialog.SetOnCloseCompleteProc(() => { ThinkingRoutineTutorial_Beginner2.s_MainStep++; });
						dialog_proc = Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 3, true);
					}
					break;
				case TURN1_STEP.TUTORIAL_4:
					if(phase == StateInfo.PHASE.DEFENSE && phase_state == 4) {
						Field.Instance.m_TutorialDialog.SetOnCloseCompleteProc(() => { ThinkingRoutineTutorial_Beginner2.s_MainStep++; });
						dialog_proc = Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 4, true);
					}
					break;
				case TURN1_STEP.TUTORIAL_5:
					if(phase == StateInfo.PHASE.DEFENSE && phase_state == 4) {
						Field.Instance.m_TutorialDialog.SetOnCloseCompleteProc(() => { ThinkingRoutineTutorial_Beginner2.s_MainStep++; });
						dialog_proc = Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 5, true);
					}
					break;
				case TURN1_STEP.TUTORIAL_6:
					if(phase == StateInfo.PHASE.RESULT && phase_state == 15) {
						Field.Instance.m_TutorialDialog.SetOnCloseCompleteProc(() => { ThinkingRoutineTutorial_Beginner2.s_MainStep++; });
						dialog_proc = Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 6, true);
					}
					break;
				case TURN1_STEP.TUTORIAL_7:
					if(phase == StateInfo.PHASE.DEFENSE && phase_state == 4) {
						Field.Instance.m_TutorialDialog.SetOnCloseCompleteProc(() => { ThinkingRoutineTutorial_Beginner2.s_MainStep++; });
						dialog_proc = Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 7, true);
					}
					break;
				case TURN1_STEP.TUTORIAL_8:
					if(phase == StateInfo.PHASE.DEFENSE && phase_state == 4) {
						Field.Instance.m_TutorialDialog.SetOnCloseCompleteProc(() => { ThinkingRoutineTutorial_Beginner2.s_MainStep++; });
						dialog_proc = Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 8, true);
					}
					break;
				}
				break;

			// Turn 2 dialogs 9 and 10 come first, before any player action; dialog 11 comes after
			// the second attack has been chosen.
			case TURN_STATE.TURN2_PLAYER:
				switch((TURN2_STEP)ThinkingRoutineTutorial_Beginner2.s_MainStep) {
				case TURN2_STEP.TUTORIAL_9:
					if(phase == StateInfo.PHASE.CHARGE && phase_state == 3) {
						Field.Instance.m_TutorialDialog.SetOnCloseCompleteProc(() => { ThinkingRoutineTutorial_Beginner2.s_MainStep++; });
						dialog_proc = Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 9, true);
					}
					break;
				case TURN2_STEP.TUTORIAL_10:
					if(phase == StateInfo.PHASE.MAIN && phase_state == 3) {
						Field.Instance.m_TutorialDialog.SetOnCloseCompleteProc(() => { ThinkingRoutineTutorial_Beginner2.s_MainStep++; });
						dialog_proc = Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 10, true);
					}
					break;
				case TURN2_STEP.TUTORIAL_11:
					if(phase == StateInfo.PHASE.BATTLE && phase_state == 20) {
						Field.Instance.m_TutorialDialog.SetOnCloseCompleteProc(() => { ThinkingRoutineTutorial_Beginner2.s_MainStep++; });
						dialog_proc = Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 11, true);
					}
					break;
				}
				break;
			}

			return dialog_proc;
		}
	
		///------------------------------------------------------------------------------------------
		/// <summary>
		/// ユーザー操作のチュートリアルステップ更新
		/// </summary>
		///------------------------------------------------------------------------------------------
		private void UpdateTutorialStep_Player(StateInfo.PHASE phase, int phase_state)
		{
			// Sends the player-side update to the handler for the current turn; BEGIN and END have
			// no handler and do nothing.
			switch(ThinkingRoutineTutorial_Beginner2.s_MainTurn) {
			case TURN_STATE.TURN1_ENEMY:
				UpdateTutorialStepTurn1_Player(phase, phase_state);
				break;

			case TURN_STATE.TURN2_PLAYER:
				UpdateTutorialStepTurn2_Player(phase, phase_state);
				break;
			}
		}

		///------------------------------------------------------------------------------------------
		/// <summary>
		/// 敵側のチュートリアルステップ更新
		/// </summary>
		///------------------------------------------------------------------------------------------
		private void UpdateTutorialStep_Enemy(PlayLogInfo log, SkillFlow skill_flow)
		{
			// Same dispatch for the scripted side, driven from TutorialLog.
			switch(ThinkingRoutineTutorial_Beginner2.s_MainTurn) {
			case TURN_STATE.TURN1_ENEMY:
				UpdateTutorialStepTurn1_Enemy(log, skill_flow);
				break;

			case TURN_STATE.TURN2_PLAYER:
				UpdateTutorialStepTurn2_Enemy(log, skill_flow);
				break;
			}
		}

		/// <summary>
		/// Writes the scripted turn 1 actions: place hand card "46", attack the target hero with
		/// it, then a bullet log. Later it attacks hero against hero, plays hand card "57" as a
		/// combo bullet, writes a second bullet log, and finally ends the main phase. List.Find
		/// returns null when no card matches, so each lookup needs the dealt cards to contain that
		/// SysID.
		/// </summary>
		private void UpdateTutorialStepTurn1_Enemy(PlayLogInfo log, SkillFlow skill_flow)
		{
			switch((TURN1_STEP)ThinkingRoutineTutorial_Beginner2.s_MainStep) {
			case TURN1_STEP.PLACE_1:
				CardInfo place_target_card_info = m_AIPlayer.HandCard.Find((CardInfo info) => { return info.SysID == "46"; });

				place_target_card_info.SetState(CardInfo.STATE.SELECT, true);

				// For MAIN_SELECT, Param[0] holds the card's zone as an int and Param[1] holds its
				// index in that zone. The cost flags are then filled from the energy zone.
				log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
				log.Param[0] = (int)place_target_card_info.Position;
				log.Param[1] = place_target_card_info.PosIndex;
				SetPayCardCostLog(log, place_target_card_info);

				ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.ATTACK_1;
				break;

			case TURN1_STEP.ATTACK_1:
				CardInfo attack_card_info = m_AIPlayer.CharacterCard.Find((CardInfo info) => { return info.SysID == "46"; });
				CardInfo attack_target_card_info = m_TargetPlayer.HeroCard;

				// BATTLE_SELECT uses four params: attacker zone and index, then target zone and
				// index.
				log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
				log.Param[0] = (int)attack_card_info.Position;
				log.Param[1] = attack_card_info.PosIndex;
				log.Param[2] = (int)attack_target_card_info.Position;
				log.Param[3] = attack_target_card_info.PosIndex;

				ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.TUTORIAL_1;
				break;

			// Writes BATTLE_BULLET with only Param[0] set to 0, the same form BULLET_2_END uses
			// after the combo card has been played.
			case TURN1_STEP.BULLET_1:
				log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
				log.Param[0] = 0;

				ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.TUTORIAL_2;
				break;

			// Reached after dialog 6 closes; the attacker is now the hero card rather than a
			// battle card.
			case TURN1_STEP.ATTACK_2:
				CardInfo hero_card_info = m_AIPlayer.HeroCard;
				CardInfo hero_target_card_info = m_TargetPlayer.HeroCard;

				log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
				log.Param[0] = (int)hero_card_info.Position;
				log.Param[1] = hero_card_info.PosIndex;
				log.Param[2] = (int)hero_target_card_info.Position;
				log.Param[3] = hero_target_card_info.PosIndex;

				ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.BULLET_2;
				break;


			// The bullet card is found in the hand, and its cost is written with the combo
			// variant, which checks ComboCost instead of TotalCost.
			case TURN1_STEP.BULLET_2:
				CardInfo combo_card_info = m_AIPlayer.HandCard.Find((CardInfo info) => { return info.SysID == "57"; });

				log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
				log.Param[0] = (int)combo_card_info.Position;
				log.Param[1] = combo_card_info.PosIndex;
				SetPayComboCostLog(log, combo_card_info);

				ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.BULLET_2_END;
				break;

			case TURN1_STEP.BULLET_2_END:
				log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
				log.Param[0] = 0;

				ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.TUTORIAL_7;
				break;

			// After MAIN_END the step becomes NUM, which matches no case, so the scripted side
			// stays idle until a turn change resets the step.
			case TURN1_STEP.END:
				log.LogType = PlayLogInfo.TYPE.MAIN_END;

				ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.NUM;
				break;
			}
		}

		/// <summary>
		/// Each defense follows the same pattern. At DEFENSE/4, one named card is enabled and all
		/// others are disabled, and the step moves to WAIT. WAIT keeps the next button INVALID at
		/// that phase_state and advances once the card appears among the bullet cards. The END step
		/// restores the NEXT button and locks every card on each call until phase_state 26 clears
		/// all flags.
		/// </summary>
		private void UpdateTutorialStepTurn1_Player(StateInfo.PHASE phase, int phase_state)
		{
			switch((TURN1_STEP)ThinkingRoutineTutorial_Beginner2.s_MainStep) {
			case TURN1_STEP.DEFENSE_1:
				if(phase == StateInfo.PHASE.DEFENSE && phase_state == 4) {
					List<CardInfo> card_list = new List<CardInfo>();

					card_list.Add(m_AIPlayer.HandCard.Find((CardInfo info) => { return info.SysID == "129"; }));
					SetCardControl(card_list, true);
					SetCardControlExcept(card_list, false);

					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.DEFENSE_1_WAIT;
				}
				break;

			case TURN1_STEP.DEFENSE_1_WAIT:
				if(phase == StateInfo.PHASE.DEFENSE && phase_state == 4) {
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
				}

				// The player's action is detected by polling BulletCard on each call, not by an
				// event; the step moves on as soon as a card with that SysID is in that zone.
				if(m_AIPlayer.BulletCard.Find((CardInfo info) => { return info.SysID == "129"; }) != null) {
					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.TUTORIAL_5;
				}
				break;

			case TURN1_STEP.DEFENSE_1_END:
				Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT, false);
				SetCardControlAll(false);

				// SetCardControlAll(false) runs on every call before 26 is reached; only at 26 are
				// the flags removed, so cards stay locked in between.
				if(phase_state == 26) {
					ClearCardControlAll();
					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.TUTORIAL_6;
				}
				break;

			// The second defense has two parts: hand card "54", then after dialog 8 the battle
			// card "45". The battle card is looked up in CharacterCard but awaited in BulletCard.
			case TURN1_STEP.DEFENSE_2_1:
				if(phase == StateInfo.PHASE.DEFENSE && phase_state == 4) {
					List<CardInfo> card_list = new List<CardInfo>();

					card_list.Add(m_AIPlayer.HandCard.Find((CardInfo info) => { return info.SysID == "54"; }));
					SetCardControl(card_list, true);
					SetCardControlExcept(card_list, false);

					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.DEFENSE_2_1_WAIT;
				}
				break;

			case TURN1_STEP.DEFENSE_2_1_WAIT:
				if(phase == StateInfo.PHASE.DEFENSE && phase_state == 4) {
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
				}

				if(m_AIPlayer.BulletCard.Find((CardInfo info) => { return info.SysID == "54"; }) != null) {
					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.TUTORIAL_8;
				}
				break;

			case TURN1_STEP.DEFENSE_2_2:
				if(phase == StateInfo.PHASE.DEFENSE && phase_state == 4) {
					List<CardInfo> card_list = new List<CardInfo>();

					card_list.Add(m_AIPlayer.CharacterCard.Find((CardInfo info) => { return info.SysID == "45"; }));
					SetCardControl(card_list, true);
					SetCardControlExcept(card_list, false);

					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.DEFENSE_2_2_WAIT;
				}
				break;

			case TURN1_STEP.DEFENSE_2_2_WAIT:
				if(phase == StateInfo.PHASE.DEFENSE && phase_state == 4) {
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
				}

				if(m_AIPlayer.BulletCard.Find((CardInfo info) => { return info.SysID == "45"; }) != null) {
					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.DEFENSE_2_END;
				}
				break;

			case TURN1_STEP.DEFENSE_2_END:
				Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT, false);
				SetCardControlAll(false);

				if(phase_state == 26) {
					ClearCardControlAll();
					// Moving to END makes the scripted side's next log MAIN_END.
					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN1_STEP.END;
				}
				break;
			}
		}

		/// <summary>
		/// Turn 2 uses the same enable, wait and release pattern for two attacks and two bullet
		/// rounds. The release steps wait for phase_state 23 instead of 26.
		/// </summary>
		private void UpdateTutorialStepTurn2_Player(StateInfo.PHASE phase, int phase_state)
		{
			switch((TURN2_STEP)ThinkingRoutineTutorial_Beginner2.s_MainStep) {
			case TURN2_STEP.ATTACK_1:
				if(phase == StateInfo.PHASE.MAIN && phase_state == 3) {
					List<CardInfo> card_list = new List<CardInfo>();

					// Both the attacker "52" and the opponent's hero are enabled, so the player
					// can pick that attacker and that target only.
					card_list.Add(m_AIPlayer.CharacterCard.Find((CardInfo info) => { return info.SysID == "52"; }));
					card_list.Add(m_TargetPlayer.HeroCard);
					SetCardControl(card_list, true);
					SetCardControlExcept(card_list, false);

					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN2_STEP.ATTACK_1_WAIT;
				}
				break;

			case TURN2_STEP.ATTACK_1_WAIT:
				if(phase == StateInfo.PHASE.MAIN && phase_state == 3) {
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
				}

				// Advances once both an attacker and a target are set, and clears all control
				// flags at once instead of waiting for a phase_state.
				if(m_AIPlayer.AttackCard != null && m_AIPlayer.TargetCard != null) {
					ClearCardControlAll();
					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN2_STEP.BULLET_1;
				}
				break;

			case TURN2_STEP.BULLET_1:
				if(phase == StateInfo.PHASE.BATTLE && phase_state == 20) {
					List<CardInfo> card_list = new List<CardInfo>();

					// Two bullet candidates are enabled; the wait step below accepts either one,
					// because its predicate matches "129" or "132".
					card_list.Add(m_AIPlayer.HandCard.Find((CardInfo info) => { return info.SysID == "129"; }));
					card_list.Add(m_AIPlayer.HandCard.Find((CardInfo info) => { return info.SysID == "132"; }));
					SetCardControl(card_list, true);
					SetCardControlExcept(card_list, false);

					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN2_STEP.BULLET_1_WAIT;
				}
				break;

			case TURN2_STEP.BULLET_1_WAIT:
				if(phase == StateInfo.PHASE.BATTLE && phase_state == 20) {
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
				}

				if(m_AIPlayer.BulletCard.Find((CardInfo info) => { return info.SysID == "129" || info.SysID == "132"; }) != null) {
					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN2_STEP.BULLET_1_END;
				}
				break;

			case TURN2_STEP.BULLET_1_END:
				Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT, false);
				SetCardControlAll(false);

				if(phase_state == 23) {
					ClearCardControlAll();
					// DEFENSE_1 is a scripted-side step: the next log written through TutorialLog
					// ends the defense without a bullet.
					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN2_STEP.DEFENSE_1;
				}
				break;

			case TURN2_STEP.ATTACK_2:
				if(phase == StateInfo.PHASE.MAIN && phase_state == 3) {
					List<CardInfo> card_list = new List<CardInfo>();

					// The second attack is limited to the player's own hero against the opponent's
					// hero.
					card_list.Add(m_AIPlayer.HeroCard);
					card_list.Add(m_TargetPlayer.HeroCard);
					SetCardControl(card_list, true);
					SetCardControlExcept(card_list, false);

					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN2_STEP.ATTACK_2_WAIT;
				}
				break;

			case TURN2_STEP.ATTACK_2_WAIT:
				if(phase == StateInfo.PHASE.MAIN && phase_state == 3) {
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
				}

				if(m_AIPlayer.AttackCard != null && m_AIPlayer.TargetCard != null) {
					ClearCardControlAll();
					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN2_STEP.TUTORIAL_11;
				}
				break;

			// バトル専用ターン終了パス(セット使用フラグ)を使用するにあたり
			// 紫カードを2枚使用すると2回目のカードタッチ入力が無効となる為
			// 操作はカード５枚から１カードタップ
			// 追撃の表示と発生を紫カード２枚タップして確認できるよう２回に分ける
			case TURN2_STEP.BULLET_2:
				// The whole current hand is enabled, so any hand card may be played as a bullet.
				if(phase == StateInfo.PHASE.BATTLE && phase_state == 20) {
					List<CardInfo> card_list = new List<CardInfo>();

					card_list.AddRange(m_AIPlayer.HandCard);
					SetCardControl(card_list, true);
					SetCardControlExcept(card_list, false);

					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN2_STEP.BULLET_2_WAIT;
				}
				break;

			case TURN2_STEP.BULLET_2_WAIT:
				// While at BATTLE/20 the enable call is repeated on every pass using the hand's
				// current contents, so cards that are in the hand on that pass are made operable
				// again.
				if(phase == StateInfo.PHASE.BATTLE && phase_state == 20) {
					List<CardInfo> card_list = new List<CardInfo>();

					card_list.AddRange(m_AIPlayer.HandCard);
					SetCardControl(card_list, true);
					SetCardControlExcept(card_list, false);
				}
				if(phase == StateInfo.PHASE.BATTLE && phase_state == 20) {
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
				}

				// Advances only when the hand is empty, so every hand card must be played before
				// the round can close.
				if(m_AIPlayer.HandCard.Count <= 0) {
					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN2_STEP.BULLET_2_END;
				}
				break;

			case TURN2_STEP.BULLET_2_END:
				Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT, false);
				SetCardControlAll(false);

				// Clearing at 23 hands control back, and DEFENSE_2 lets the scripted side answer
				// with its own defense bullet.
				if(phase_state == 23) {
					ClearCardControlAll();
					ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN2_STEP.DEFENSE_2;
				}
				break;
			}
		}

		/// <summary>
		/// Turn 2 scripted side: the first defense ends at once and moves to ATTACK_2. The second
		/// plays hand card "51" as a defense bullet with combo cost flags, then ends the defense
		/// and stops at END.
		/// </summary>
		private void UpdateTutorialStepTurn2_Enemy(PlayLogInfo log, SkillFlow skill_flow)
		{
			switch((TURN2_STEP)ThinkingRoutineTutorial_Beginner2.s_MainStep) {
			case TURN2_STEP.DEFENSE_1:
				log.LogType = PlayLogInfo.TYPE.DEFENSE_END;

				ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN2_STEP.ATTACK_2;
				break;

			case TURN2_STEP.DEFENSE_2:
				CardInfo defense_card_info = m_AIPlayer.HandCard.Find((CardInfo info) => { return info.SysID == "51"; });

				log.LogType = PlayLogInfo.TYPE.DEFENSE_BULLET;
				log.Param[0] = (int)defense_card_info.Position;
				log.Param[1] = defense_card_info.PosIndex;
				SetPayComboCostLog(log, defense_card_info);

				ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN2_STEP.DEFENSE_2_END;
				break;

			case TURN2_STEP.DEFENSE_2_END:
				log.LogType = PlayLogInfo.TYPE.DEFENSE_END;

				ThinkingRoutineTutorial_Beginner2.s_MainStep = (int)TURN2_STEP.END;
				break;
			}
		}

		///------------------------------------------------------------------------------------------
		/// <summary>
		/// 配置カード代償ログの設定
		/// </summary>
		///------------------------------------------------------------------------------------------
		protected bool SetPayCardCostLog(PlayLogInfo log, CardInfo card_info)
		{
			// Asks for the energy positions to pay with, clears all log flags, and sets one flag
			// per returned position. It returns true when any position was returned or the card's
			// TotalCost is 0. It does not compare the count with the cost here; for example, a
			// cost of 2 with an empty list returns false.
			List<int> pay_card_list = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, card_info, false);

			log.ClearFlag();

			foreach(int pos in pay_card_list) {
				log.SetFlag(pos, true);
			}

			if(pay_card_list.Count > 0 ||
				card_info.CostColor.TotalCost == 0) {
				return true;
			}

			return false;
		}

		///------------------------------------------------------------------------------------------
		/// <summary>
		/// 弾カード代償ログの設定
		/// </summary>
		///------------------------------------------------------------------------------------------
		protected bool SetPayComboCostLog(PlayLogInfo log, CardInfo card_info)
		{
			// 代償支払いの可能性のあるカードリスト取得
			List<int> pay_card_list = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, card_info, true);

			// Clearing first keeps flags from an earlier log out of this payment.
			log.ClearFlag();

			foreach(int pos in pay_card_list) {
				// 代償支払いに利用（除外）したカードのポジション番号を設定
				log.SetFlag(pos, true);
			}

			// 決定されたカードの代償支払い分以上のカードが存在したら有効
			// または支払いが存在しない場合は常に有効
			if(pay_card_list.Count > 0 || card_info.ComboCost == 0) {
				return true;
			}

			return false;
		}

		///------------------------------------------------------------------------------------------
		/// <summary>
		/// カードコントロール設定
		/// </summary>
		///------------------------------------------------------------------------------------------
		protected void SetCardControl(CardInfo card_info, bool control_enable)
		{
			// Enabling clears the five TU_NON_* flags and sets TU_TARGET; disabling does the
			// reverse. After the call, each card is fully in one of these two states.
			card_info.SetState(CardInfo.STATE.TU_NON_ATTACK,	!control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_TARGET,	!control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_SELECT,	!control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_BULLET,	!control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_PLACE,		!control_enable);
			card_info.SetState(CardInfo.STATE.TU_TARGET,		 control_enable);
		}
		/// <summary>
		/// Applies the single-card overload to each entry in list order.
		/// </summary>
		protected void SetCardControl(List<CardInfo> card_list, bool control_enable)
		{
			foreach(CardInfo card_info in card_list) {
				SetCardControl(card_info, control_enable);
			}
		}

		///------------------------------------------------------------------------------------------
		/// <summary>
		/// すべてのカードコントロール設定
		/// </summary>
		///------------------------------------------------------------------------------------------
		protected void SetCardControlAll(bool control_enable)
		{
			// Gathers hero, hand, energy, battle, bullet and drop cards of both players. Life
			// cards are not included, so their tutorial flags are never changed here.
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

			SetCardControl(card_list, control_enable);
		}
	
		///------------------------------------------------------------------------------------------
		/// <summary>
		/// 指定カードを除くすべてのカードコントロール設定
		/// </summary>
		///------------------------------------------------------------------------------------------
		protected void SetCardControlExcept(List<CardInfo> except_list, bool control_enable)
		{
			// Callers enable their list first and then call this with false. Everything in the
			// same zones except the listed cards ends up locked, leaving only the listed cards
			// operable.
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

			// Exclusion matches by UID rather than by reference, so any entry whose UID equals
			// that of an excepted card is skipped.
			card_list.RemoveAll((CardInfo info) => { return except_list.Find((CardInfo info2) => { return info.UID == info2.UID; }) != null; });

			SetCardControl(card_list, control_enable);
		}
	
		///------------------------------------------------------------------------------------------
		/// <summary>
		/// カードコントロールクリア
		/// </summary>
		///------------------------------------------------------------------------------------------
		protected void ClearCardControl(CardInfo card_info)
		{
			// Sets all six flags to false, including TU_TARGET. This differs from enabling, which
			// sets TU_TARGET to true; a cleared card has no tutorial restriction and no target
			// marker.
			card_info.SetState(CardInfo.STATE.TU_NON_ATTACK,	false);
			card_info.SetState(CardInfo.STATE.TU_NON_TARGET,	false);
			card_info.SetState(CardInfo.STATE.TU_NON_SELECT,	false);
			card_info.SetState(CardInfo.STATE.TU_NON_BULLET,	false);
			card_info.SetState(CardInfo.STATE.TU_NON_PLACE,		false);
			card_info.SetState(CardInfo.STATE.TU_TARGET,		false);
		}
		protected void ClearCardControl(List<CardInfo> card_list)
		{
			foreach(CardInfo card_info in card_list) {
				ClearCardControl(card_info);
			}
		}

		
		///------------------------------------------------------------------------------------------
		/// <summary>
		/// 全カードコントロールクリア
		/// </summary>
		///------------------------------------------------------------------------------------------
		protected void ClearCardControlAll()
		{
			// Covers the same zones as SetCardControlAll, so life cards are left untouched here as
			// well.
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

			ClearCardControl(card_list);
		}
	}
}
