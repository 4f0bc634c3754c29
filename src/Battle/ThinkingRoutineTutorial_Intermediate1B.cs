/*
 * Scripts one fixed tutorial battle. It deals each side a preset board from the front of its deck,
 * opens numbered tutorial dialogs at set points of the player's main and battle phases, and writes
 * predetermined enemy actions into play logs. All progress rides on the static pair
 * s_MainTurn/s_MainStep. SetUpCommonTutorialDialog advances it when a dialog opens,
 * UpdateTutorialStepTurn1_Player advances it when a defense phase finishes, and
 * UpdateTutorialStepTurn1_Enemy advances it as it fills logs. Every log override funnels into
 * TutorialLog, which polls once per frame until some step writes a log type. IsTutorialFinish
 * reports the end once the CHAPTER_END step meets the END phase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// 思考ルーチン(チュートリアル中級１B)
	/// </summary>
	public class ThinkingRoutineTutorial_Intermediate1B : ThinkingRoutineBase
	{
		// プレイヤー初期化情報
		protected const int PLAYER_HAND_NUM		= 4;	// 手札数
		protected const int PLAYER_LIFE_NUM		= 2;	// ライフ数
		protected const int PLAYER_ENERGY_NUM	= 3;	// エナジー数
		protected const int PLAYER_BATTLE_NUM	= 1;	// 戦闘キャラ数

		// 敵初期化情報
		protected const int ENEMY_HAND_NUM		= 3;	// 手札数
		protected const int ENEMY_LIFE_NUM		= 2;	// ライフ数
		protected const int ENEMY_ENERGY_NUM	= 3;	// エナジー数
		protected const int ENEMY_BATTLE_NUM	= 4;	// 戦闘キャラ数

		/// <summary>
		/// 大ステップ
		/// </summary>
		protected enum TURN_STATE
		{
			/// <summary>
			/// Values line up with turn numbers (PREPARE 0, TURN1 1, END 2), because
			/// SetUpCommonTutorialStep casts m_StateInfo.Turn straight to this enum.
			/// </summary>
			PREPARE = 0,
			TURN1,
			END,
		}
		/// <summary>
		/// Static, so every instance of this class reads and moves the same turn; Init on any
		/// instance resets it for all.
		/// </summary>
		private static TURN_STATE s_MainTurn;

		/// <summary>
		/// 準備のステップ
		/// </summary>
		protected enum PREPARE_STEP
		{
			/// <summary>
			/// PREPARE_STEP values are compared against s_MainStep only while s_MainTurn is
			/// PREPARE; the same integer is reinterpreted as TURN1_STEP once the turn changes.
			/// </summary>
			TUTORIAL_1 = 0,
			TUTORIAL_2,
			END,
			NUM
		}
		/// <summary>
		/// Index into PREPARE_STEP or TURN1_STEP depending on s_MainTurn; reset to 0 whenever the
		/// turn changes.
		/// </summary>
		private static int s_MainStep;

		/// <summary>
		/// ターン１のステップ
		/// </summary>
		protected enum TURN1_STEP
		{
			/// <summary>
			/// Steps run in this order, each driven by a different method: ATTACK_n, BULLET_n,
			/// SKILL_5 and END by the enemy update, TUTORIAL_n by the dialog method, DEFENSE_n and
			/// CHAPTER_END by the player update. A misplaced value here changes which method owns
			/// the next step.
			/// </summary>
			ATTACK_1 = 0,
			TUTORIAL_3,
			BULLET_1,
			DEFENSE_1,
			ATTACK_2,
			TUTORIAL_4,
			BULLET_2,
			DEFENSE_2,
			ATTACK_3,
			TUTORIAL_5,
			BULLET_3,
			DEFENSE_3,
			ATTACK_4,
			TUTORIAL_6,
			BULLET_4,
			DEFENSE_4,
			SKILL_5,
			ATTACK_5,
			BULLET_5,
			DEFENSE_5,
			END,
			CHAPTER_END,
			NUM
		}

		// クリア判定
		private static bool s_IsFinishChapter;

		/// <summary>
		/// 前回呼び出しのメインステップ
		/// </summary>
		private int m_MainPrevStep;

		/// <summary>
		/// 前回呼び出しのフェイズ
		/// </summary>
		private StateInfo.PHASE m_MainPrevPhase;

		/// <summary>
		/// 前回呼び出しのフェイズ状態
		/// </summary>
		private int m_MainPrevPhaseState;

		/// <summary>
		/// フロー中断フラグ
		/// </summary>
		private bool m_IsBreakFlow;

		/// <summary>
		/// 初期化
		/// </summary>
		protected override void Init()
		{
			// 親の処理を呼ぶ
			base.Init();

			// 初期化
			s_MainTurn = TURN_STATE.PREPARE;
			// These statics are shared, so calling Init on any instance restarts the tutorial from
			// PREPARE step 0 for all of them.
			s_MainStep = 0;
			s_IsFinishChapter = false;
			// -1 and PHASE.NUM act as sentinels that match no real step or phase, so the first
			// SetUpCommonTutorialStep call always sees init_step and init_phase as true.
			m_MainPrevStep = -1;
			m_MainPrevPhase = StateInfo.PHASE.NUM;
			m_MainPrevPhaseState = -1;
			m_IsBreakFlow = false;
		}
	
		/// <summary>
		/// 準備ログ
		/// </summary>
		protected override IEnumerator PrepareLog(PlayLogInfo log)
		{
			// チュートリアル行動更新
			yield return TutorialLog(log);
		}

		/// <summary>
		/// チャージログ
		/// </summary>
		protected override IEnumerator ChargeLog(PlayLogInfo log)
		{
			// チュートリアル行動更新
			yield return TutorialLog(log);
		}

		/// <summary>
		/// メインフェイズログ
		/// </summary>
		protected override IEnumerator MainLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			// チュートリアル行動更新
			yield return TutorialLog(log, skill_flow);
		}

		/// <summary>
		/// バトルフェイズログ
		/// </summary>
		protected override IEnumerator BattleLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			// チュートリアル行動更新
			yield return TutorialLog(log, skill_flow);
		}

		/// <summary>
		/// バレットログ
		/// </summary>
		protected override IEnumerator BulletLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			// チュートリアル行動更新
			yield return TutorialLog(log, skill_flow);
		}

		/// <summary>
		/// ディフェンスフェイズログ
		/// </summary>
		protected override IEnumerator DefenseLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			// チュートリアル行動更新
			yield return TutorialLog(log, skill_flow);
		}

		/// <summary>
		/// カウンター攻撃フェイズログ
		/// </summary>
		protected override IEnumerator CounterAttackLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			// チュートリアル行動更新
			yield return TutorialLog(log, skill_flow);
		}

		/// <summary>
		/// カウンターフェイズログ
		/// </summary>
		protected override IEnumerator CounterPlaceLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			// チュートリアル行動更新
			yield return TutorialLog(log, skill_flow);
		}

		/// <summary>
		/// ブロッカー起動スキルログ
		/// </summary>
		protected override IEnumerator BlockerSkillLog(PlayLogInfo log, SkillFlow skill_flow)
		{
			// チュートリアル行動更新
			yield return TutorialLog(log, skill_flow);
		}

		/// <summary>
		/// チュートリアル行動ログ
		/// </summary>
		/// <returns>The log.</returns>
		protected IEnumerator TutorialLog(PlayLogInfo log, SkillFlow skill_flow = null)
		{
			// Each pass lets the current enemy step write into log. A step that only jumps ahead
			// (a skipped bullet step, or SKILL_5 with fewer than two target lives) leaves LogType
			// at NONE, so the loop runs the next step on a later frame. For example, BULLET_1
			// outside the bullet state jumps to ATTACK_2, and the following pass writes
			// BATTLE_SELECT, which ends the loop.
			do
			{
				// チュートリアルのステップ更新
				UpdateTutorialStep_Enemy(log, skill_flow);

				// 一旦別フレームまで待機
				yield return null;
			}
			while(log.LogType == PlayLogInfo.TYPE.NONE);

			// 終了
			m_State = STATE.END;
		}

		/// <summary>
		/// 先行(後攻)かどうかを判定
		/// </summary>
		/// <returns>The player first.</returns>
		public override bool IsPlayerFirst()
		{
			// Inverts whatever the base decides, so the turn order of this tutorial is the
			// opposite of the default one.
			return !base.IsPlayerFirst();
		}

		/// <summary>
		/// チャージするかどうかを判定
		/// </summary>
		/// <returns>The player charge.</returns>
		public override bool IsPlayerCharge()
		{
			// Always answers yes to charging, with no choice offered.
			return true;
		}

		/// <summary>
		/// 開始するフェーズを取得
		/// </summary>
		/// <returns>The player first.</returns>
		public override StateInfo.PHASE GetStartPhase()
		{
			// メインフェイズから始める
			return StateInfo.PHASE.MAIN;
		}

		/// <summary>
		/// チュートリアル終了
		/// </summary>
		/// <returns><c>true</c>, チュートリアル終了, <c>false</c> チュートリアル続行.</returns>
		public override bool IsTutorialFinish()
		{
			// Set only by UpdateTutorialStepTurn1_Player when the CHAPTER_END step sees the END
			// phase.
			return s_IsFinishChapter;
		}

		/// <summary>
		/// 次のチュートリアルがあるかどうか
		/// </summary>
		/// <returns><c>true</c>, チュートリアル続行, <c>false</c> チュートリアル終了.</returns>
		public override bool HasNextTutorial()
		{
			// No further chapter follows this one.
			return false;
		}

		// 準備セットアップ
		public override void SetUpPrepare()
		{
			// Cards are dealt from the front of this list in the order hand, life, energy, battle,
			// so the shared index i keeps climbing across all four loops. The player side needs at
			// least 4+2+3+1 = 10 cards here and the enemy side 3+2+3+4 = 12.
			List<CardInfo> card_list = m_AIPlayer.Deck.GetCard(CardInfo.POSITION.DECK);
			int i=0;

            // Which layout is dealt depends only on whether this AI's hero is of type PLAY; both
            // branches first put the hero into the evolved and MOVE states.
            if(m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY)
            {
                // 進化済み状態にする
                m_AIPlayer.SetEvert(CardInfo.STATE.EVOLUTION, true);
                m_AIPlayer.HeroCard.SetState(CardInfo.STATE.MOVE, true);
                m_AIPlayer.HeroCard.Card.ChangeEvolution();

			    // 手札
			    for(int num=0; num<PLAYER_HAND_NUM; num++)
			    {
				    // Position is set on the card before AppendListAndMove puts it into the target
				    // list.
				    card_list[i].Position = CardInfo.POSITION.HAND;
				    m_AIPlayer.AppendListAndMove(m_AIPlayer.HandCard, card_list[i]);
				    i++;
			    }

			    // ライフ
			    for(int num=0; num<PLAYER_LIFE_NUM; num++)
			    {
				    card_list[i].Position = CardInfo.POSITION.LIFE;
				    m_AIPlayer.AppendListAndMove(m_AIPlayer.LifeCard, card_list[i]);
				    i++;
			    }

			    // エナジー
			    for(int num=0; num<PLAYER_ENERGY_NUM; num++)
			    {
				    card_list[i].Position = CardInfo.POSITION.ENERGY;
				    m_AIPlayer.AppendListAndMove(m_AIPlayer.EnergyCard, card_list[i]);
				    i++;
			    }

			    // 戦闘中キャラ
			    for(int num=0; num<PLAYER_BATTLE_NUM; num++)
			    {
				    card_list[i].Position = CardInfo.POSITION.CHARACTER;
				    m_AIPlayer.AppendListAndMove(m_AIPlayer.CharacterCard, card_list[i]);
				    i++;
			    }
            }
            else
            {
                // 進化済み状態にする
                m_AIPlayer.SetEvert(CardInfo.STATE.EVOLUTION, true);
                // The enemy side repeats the same evolution setup as the player side, then deals
                // its own counts.
                m_AIPlayer.HeroCard.SetState(CardInfo.STATE.MOVE, true);
                m_AIPlayer.HeroCard.Card.ChangeEvolution();
                
                // 手札
			    for(int num=0; num<ENEMY_HAND_NUM; num++)
			    {
				    card_list[i].Position = CardInfo.POSITION.HAND;
				    m_AIPlayer.AppendListAndMove(m_AIPlayer.HandCard, card_list[i]);
				    i++;
			    }

			    // ライフ
			    for(int num=0; num<ENEMY_LIFE_NUM; num++)
			    {
				    card_list[i].Position = CardInfo.POSITION.LIFE;
				    m_AIPlayer.AppendListAndMove(m_AIPlayer.LifeCard, card_list[i]);
				    i++;
			    }

			    // エナジー
			    for(int num=0; num<ENEMY_ENERGY_NUM; num++)
			    {
				    card_list[i].Position = CardInfo.POSITION.ENERGY;
				    m_AIPlayer.AppendListAndMove(m_AIPlayer.EnergyCard, card_list[i]);
				    i++;
			    }

			    // 戦闘中キャラ
			    for(int num=0; num<ENEMY_BATTLE_NUM; num++)
			    {
				    // Four battle characters are placed here. After this loop, the fourth entry of
				    // CharacterCard is checked: if its first skill is exactly
				    // Skill_NA_0022.Eternity (compared with GetType, so a subclass would not
				    // match), AlreadyDone is called on that skill.
				    card_list[i].Position = CardInfo.POSITION.CHARACTER;
				    m_AIPlayer.AppendListAndMove(m_AIPlayer.CharacterCard, card_list[i]);
				    i++;
			    }

                // 特定カードの状態を初期化
                if(m_AIPlayer.CharacterCard[3].SkillList[0].GetType() == typeof(Skill_NA_0022.Eternity))
                {
                    ((Skill_NA_0022.Eternity)m_AIPlayer.CharacterCard[3].SkillList[0]).AlreadyDone();
                }
            }
		}

		/// <summary>
		/// セットアップステップ(共通)
		/// </summary>
		/// <returns><c>true</c>, チュートリアルを発動したかどうか, <c>false</c> 発動しなかった.</returns>
		public override bool SetUpCommonTutorialStep(StateInfo.PHASE phase, int phase_state)
		{
			// PREPARE is exempt, so the turn counter cannot pull the tutorial out of preparation;
			// only UpdateTutorialStepPrepare_Player moves it to TURN1. After that, a new turn
			// number replaces the step set. For example, Turn 2 casts to TURN_STATE.END, which no
			// switch here handles.
			if(s_MainTurn != TURN_STATE.PREPARE && s_MainTurn != (TURN_STATE)m_StateInfo.Turn)
			{
				s_MainTurn = (TURN_STATE)m_StateInfo.Turn;
				s_MainStep = 0;
			}

			// ステップが前回と同じなら、発動しない
			bool init_step = (m_MainPrevStep != s_MainStep);
			bool init_phase = (m_MainPrevPhase != phase || m_MainPrevPhaseState != phase_state);

			// ステップ更新
			m_MainPrevStep = s_MainStep;
			// Stored on every call, for both sides, even when the enemy branch returns false
			// below.
			m_MainPrevPhase = phase;
			m_MainPrevPhaseState = phase_state;

			// プレイヤーかどうか
			if(m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY)
			{
				// チュートリアルステップ更新
				UpdateTutorialStep_Player(phase, phase_state, init_step, init_phase);
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// 説明フェーズステップ
		/// </summary>
		/// <returns><c>true</c>, チュートリアルを発動したかどうか, <c>false</c> 発動しなかった.</returns>
		public override bool SetUpCommonTutorialDialog(StateInfo.PHASE phase, int phase_state)
		{
			// Each dialog case fires once: the step is incremented before Open is called, so the
			// next call is in the following step whatever Open returns.
			switch(s_MainTurn)
			{
			case TURN_STATE.PREPARE:
				switch((PREPARE_STEP)s_MainStep)
				{
				// Preparation shows dialog 6 and then dialog 7 on two separate MAIN/SELECT calls,
				// leaving s_MainStep at PREPARE_STEP.END for UpdateTutorialStepPrepare_Player to
				// pick up.
				case PREPARE_STEP.TUTORIAL_1:
					// 自分のメインフェイズ開始時
					if(phase == StateInfo.PHASE.MAIN && phase_state == (int)PhaseMain.STATE.SELECT)
					{
						s_MainStep++;

						// ウィンドウ表示
						return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 6);
					}
					break;

				case PREPARE_STEP.TUTORIAL_2:
					// 自分のメインフェイズ開始時
					if(phase == StateInfo.PHASE.MAIN && phase_state == (int)PhaseMain.STATE.SELECT)
					{
						s_MainStep++;

						// ウィンドウ表示
						return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 7);
					}
					break;
				}
				break;

			case TURN_STATE.TURN1:
				switch((TURN1_STEP)s_MainStep)
				{
				// Each TUTORIAL_n step is reached only after the enemy update has advanced past
				// the preceding ATTACK_n. It waits for a BATTLE/SELECT call, then moves on to
				// BULLET_n, which the enemy update handles.
				case TURN1_STEP.TUTORIAL_3:
					// 自分のバトルフェイズアタック宣言
					if(phase == StateInfo.PHASE.BATTLE && phase_state == (int)PhaseBattle.STATE.SELECT)
					{
						s_MainStep++;

						// ウィンドウ表示
						return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 8);
					}
					break;

				case TURN1_STEP.TUTORIAL_4:
					// 自分のバトルフェイズアタック宣言
					if(phase == StateInfo.PHASE.BATTLE && phase_state == (int)PhaseBattle.STATE.SELECT)
					{
						s_MainStep++;

						// ウィンドウ表示
						return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 9);
					}
					break;

				case TURN1_STEP.TUTORIAL_5:
					// 自分のバトルフェイズアタック宣言
					if(phase == StateInfo.PHASE.BATTLE && phase_state == (int)PhaseBattle.STATE.SELECT)
					{
						s_MainStep++;

						// ウィンドウ表示
						return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 10);
					}
					break;

				case TURN1_STEP.TUTORIAL_6:
					// 自分のバトルフェイズアタック宣言
					if(phase == StateInfo.PHASE.BATTLE && phase_state == (int)PhaseBattle.STATE.SELECT)
					{
						s_MainStep++;

						// ウィンドウ表示
						return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 11);
					}
					break;
				}
				break;
			
			}

			// Also reached for any turn or step without a dialog, including a matching step whose
			// phase condition has not yet been met.
			return false;
		}

		/// <summary>
		/// チュートリアルステップを更新
		/// </summary>
		private void UpdateTutorialStep_Player(StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase)
		{
			// Dispatches on the shared turn; any other turn value, such as END, does nothing.
			switch(s_MainTurn)
			{
			case TURN_STATE.PREPARE:
				UpdateTutorialStepPrepare_Player(phase, phase_state, init_step, init_phase);
				break;

			case TURN_STATE.TURN1:
				UpdateTutorialStepTurn1_Player(phase, phase_state, init_step, init_phase);
				break;
			}
		}

		/// <summary>
		/// チュートリアルステップを更新(敵)
		/// </summary>
		/// <param name="log">Log.</param>
		private void UpdateTutorialStep_Enemy(PlayLogInfo log, SkillFlow skill_flow)
		{
			// Enemy-side counterpart of the dispatch above; called from TutorialLog on every
			// polling frame.
			switch(s_MainTurn)
			{
			case TURN_STATE.PREPARE:
				UpdateTutorialStepPrepare_Enemy(log, skill_flow);
				break;

			case TURN_STATE.TURN1:
				UpdateTutorialStepTurn1_Enemy(log, skill_flow);
				break;
			}
		}

		/// <summary>
		/// 準備ステップのチュートリアル更新(プレイヤー)
		/// </summary>
		private void UpdateTutorialStepPrepare_Player(StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase)
		{
			switch((PREPARE_STEP)s_MainStep)
			{
			// Once both preparation dialogs are done, the next player update switches to TURN1 at
			// step 0 (ATTACK_1).
			case PREPARE_STEP.END:
				// 次のターンへ
				s_MainTurn = TURN_STATE.TURN1;
				s_MainStep = 0;
				break;
			}
		}

		/// <summary>
		/// ターン1のステップのチュートリアル更新(プレイヤー)
		/// </summary>
		private void UpdateTutorialStepTurn1_Player(StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase)
		{
			// The player side only acts on DEFENSE_n and CHAPTER_END. Every other step waits for
			// the enemy update or the dialog method to advance it.
			switch((TURN1_STEP)s_MainStep)
			{
			// Each DEFENSE_n step waits for the defense phase to reach FINISH, lifts every card
			// restriction, and moves on to the next ATTACK_n or, after DEFENSE_4, to SKILL_5.
			case TURN1_STEP.DEFENSE_1:
				// ディフェンスフェイズ終了
				if(phase == StateInfo.PHASE.DEFENSE && phase_state == (int)PhaseDefense.STATE.FINISH)
				{
					// カード操作の制限を解除
					ClearCardControlAll();

					s_MainStep++;
				}
				break;

			case TURN1_STEP.DEFENSE_2:
				// ディフェンスフェイズ終了
				if(phase == StateInfo.PHASE.DEFENSE && phase_state == (int)PhaseDefense.STATE.FINISH)
				{
					// カード操作の制限を解除
					ClearCardControlAll();

					s_MainStep++;
				}
				break;

			case TURN1_STEP.DEFENSE_3:
				// ディフェンスフェイズ終了
				if(phase == StateInfo.PHASE.DEFENSE && phase_state == (int)PhaseDefense.STATE.FINISH)
				{
					// カード操作の制限を解除
					ClearCardControlAll();

					s_MainStep++;
				}
				break;

			case TURN1_STEP.DEFENSE_4:
				// ディフェンスフェイズ終了
				if(phase == StateInfo.PHASE.DEFENSE && phase_state == (int)PhaseDefense.STATE.FINISH)
				{
					// カード操作の制限を解除
					ClearCardControlAll();

					s_MainStep++;
				}
				break;

			case TURN1_STEP.DEFENSE_5:
				// ディフェンスフェイズ終了
				if(phase == StateInfo.PHASE.DEFENSE && phase_state == (int)PhaseDefense.STATE.FINISH)
				{
					// カード操作の制限を解除
					ClearCardControlAll();

					s_MainStep++;
				}
				break;

			// Only the END phase completes the chapter; until then the step stays at CHAPTER_END
			// and IsTutorialFinish keeps returning false.
			case TURN1_STEP.CHAPTER_END:
				// 最後のフェーズでチュートリアル終了を知らせる
				if(phase == StateInfo.PHASE.END)
				{
					s_IsFinishChapter = true;
				}
				break;
			}
		}

		/// <summary>
		/// 準備ステップのチュートリアル更新(敵)
		/// </summary>
		/// <param name="log">Log.</param>
		private void UpdateTutorialStepPrepare_Enemy(PlayLogInfo log, SkillFlow skill_flow)
		{
		}

		/// <summary>
		/// ターン1のステップのチュートリアル更新(敵)
		/// </summary>
		/// <param name="log">Log.</param>
		private void UpdateTutorialStepTurn1_Enemy(PlayLogInfo log, SkillFlow skill_flow)
		{
			// Phase and phase state are read once from m_StateInfo at the start, so all checks in
			// this call see the same values.
			StateInfo.PHASE m_Phase = m_StateInfo.Phase;
			int m_PhaseState = m_StateInfo.GetPhaseState();

			switch((TURN1_STEP)s_MainStep)
			{
			// Each ATTACK_n step declares an attack on the opposing hero with a fixed attacker,
			// located by SysID in CharacterCard (ATTACK_2 uses this side's hero instead).
			// Param[0..3] hold attacker position and index, then target position and index.
			case TURN1_STEP.ATTACK_1:
				{
					CardInfo attack = m_AIPlayer.CharacterCard.Find(delegate(CardInfo info){ return (info.SysID == "14"); });
					CardInfo target = m_TargetPlayer.HeroCard;
					
					// ターゲット決定
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					// Position and PosIndex are read from the card found by Find, so a character
					// with that SysID must be in CharacterCard when this step runs.
					log.Param[0] = (int)attack.Position;
					log.Param[1] = attack.PosIndex;
					log.Param[2] = (int)target.Position;
					log.Param[3] = target.PosIndex;
					
					s_MainStep++;
				}
				break;

			
			// Outside BATTLE/BULLET the step jumps straight to ATTACK_2, skipping DEFENSE_1.
			// Inside it, no bullet is sent when the current target is not the opposing hero.
			// Otherwise the first playable bullet is taken from the hand, then from characters.
			// Picking a bullet does not advance the step, so later calls can add more until none
			// fits and "no bullet" is logged.
			case TURN1_STEP.BULLET_1:
				if(m_Phase == StateInfo.PHASE.BATTLE && m_PhaseState == (int)PhaseBattle.STATE.BULLET)
				{
					if(m_AIPlayer.TargetCard != m_TargetPlayer.HeroCard)
					{
						// バレットなし決定
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)CardInfo.POSITION.NONE;

						s_MainStep++;
					}
					else if(m_AIPlayer.HandCard.Find(delegate(CardInfo info){ return info.IsPossibleBullet(m_AIPlayer, m_AIPlayer.AttackCard, m_AIPlayer.TargetCard); }) != null)
					{
						// バレット選択
						CardInfo bullet = m_AIPlayer.HandCard.Find(delegate(CardInfo info){ return info.IsPossibleBullet(m_AIPlayer, m_AIPlayer.AttackCard, m_AIPlayer.TargetCard); });
						
						// The step stays at BULLET_1 here, so the next enemy log comes back to
						// this case.
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)bullet.Position;
						log.Param[1] = bullet.PosIndex;
						
						// コンボコストの支払うカードをログへセット
						SetPayComboCostLog(log, bullet);

						// セレクト状態にして赤く表示
						bullet.SetState(CardInfo.STATE.SELECT, true);
					}
					else if(m_AIPlayer.CharacterCard.Find(delegate(CardInfo info){ return info.IsPossibleBullet(m_AIPlayer, m_AIPlayer.AttackCard, m_AIPlayer.TargetCard); }) != null)
					{
						// バレット選択
						CardInfo bullet = m_AIPlayer.CharacterCard.Find(delegate(CardInfo info){ return info.IsPossibleBullet(m_AIPlayer, m_AIPlayer.AttackCard, m_AIPlayer.TargetCard); });
						
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)bullet.Position;
						log.Param[1] = bullet.PosIndex;
						
						// コンボコストの支払うカードをログへセット
						SetPayComboCostLog(log, bullet);

						// セレクト状態にして赤く表示
						bullet.SetState(CardInfo.STATE.SELECT, true);
					}
					else
					{
						// バレットなし決定
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						// Only the "no bullet" outcomes move on to DEFENSE_1, where the player
						// update waits for the defense phase to finish.
						log.Param[0] = (int)CardInfo.POSITION.NONE;

						s_MainStep++;
					}
				}
				else
				{
					// ステップ外へ
					s_MainStep = (int)TURN1_STEP.ATTACK_2;
				}						
				break;

			// This attacker is the AI's own hero rather than a character looked up by SysID.
			case TURN1_STEP.ATTACK_2:
				{
					CardInfo attack = m_AIPlayer.HeroCard;
					CardInfo target = m_TargetPlayer.HeroCard;
					
					// ターゲット決定
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)attack.Position;
					log.Param[1] = attack.PosIndex;
					log.Param[2] = (int)target.Position;
					log.Param[3] = target.PosIndex;
					
					s_MainStep++;
				}
				break;

			// This round never sends a bullet: it logs "no bullet" in the bullet state, or jumps
			// to ATTACK_3 outside it.
			case TURN1_STEP.BULLET_2:
				if(m_Phase == StateInfo.PHASE.BATTLE && m_PhaseState == (int)PhaseBattle.STATE.BULLET)
				{
					// バレットなし決定
					log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
					log.Param[0] = (int)CardInfo.POSITION.NONE;

					s_MainStep++;
				}
				else
				{
					// ステップ外へ
					s_MainStep = (int)TURN1_STEP.ATTACK_3;
				}
				break;

			// The third attacker is the character whose SysID is "17".
			case TURN1_STEP.ATTACK_3:
				{
					CardInfo attack = m_AIPlayer.CharacterCard.Find(delegate(CardInfo info){ return (info.SysID == "17"); });
					CardInfo target = m_TargetPlayer.HeroCard;
					
					// ターゲット決定
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)attack.Position;
					log.Param[1] = attack.PosIndex;
					log.Param[2] = (int)target.Position;
					log.Param[3] = target.PosIndex;
					
					s_MainStep++;
				}
				break;
			// Same bullet rules as BULLET_1, except that leaving the bullet state jumps to
			// ATTACK_4.
			case TURN1_STEP.BULLET_3:
				if(m_Phase == StateInfo.PHASE.BATTLE && m_PhaseState == (int)PhaseBattle.STATE.BULLET)
				{
					if(m_AIPlayer.TargetCard != m_TargetPlayer.HeroCard)
					{
						// バレットなし決定
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)CardInfo.POSITION.NONE;

						s_MainStep++;
					}
					else if(m_AIPlayer.HandCard.Find(delegate(CardInfo info){ return info.IsPossibleBullet(m_AIPlayer, m_AIPlayer.AttackCard, m_AIPlayer.TargetCard); }) != null)
					{
						// バレット選択
						CardInfo bullet = m_AIPlayer.HandCard.Find(delegate(CardInfo info){ return info.IsPossibleBullet(m_AIPlayer, m_AIPlayer.AttackCard, m_AIPlayer.TargetCard); });
						
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)bullet.Position;
						log.Param[1] = bullet.PosIndex;
						
						// コンボコストの支払うカードをログへセット
						SetPayComboCostLog(log, bullet);

						// セレクト状態にして赤く表示
						bullet.SetState(CardInfo.STATE.SELECT, true);
					}
					else if(m_AIPlayer.CharacterCard.Find(delegate(CardInfo info){ return info.IsPossibleBullet(m_AIPlayer, m_AIPlayer.AttackCard, m_AIPlayer.TargetCard); }) != null)
					{
						// バレット選択
						CardInfo bullet = m_AIPlayer.CharacterCard.Find(delegate(CardInfo info){ return info.IsPossibleBullet(m_AIPlayer, m_AIPlayer.AttackCard, m_AIPlayer.TargetCard); });
						
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)bullet.Position;
						log.Param[1] = bullet.PosIndex;
						
						// コンボコストの支払うカードをログへセット
						SetPayComboCostLog(log, bullet);

						// セレクト状態にして赤く表示
						bullet.SetState(CardInfo.STATE.SELECT, true);
					}
					else
					{
						// バレットなし決定
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)CardInfo.POSITION.NONE;

						s_MainStep++;
					}
				}
				else
				{
					// ステップ外へ
					s_MainStep = (int)TURN1_STEP.ATTACK_4;
				}						
				break;

			// The fourth attacker is the character whose SysID is "22".
			case TURN1_STEP.ATTACK_4:
				{
					CardInfo attack = m_AIPlayer.CharacterCard.Find(delegate(CardInfo info){ return (info.SysID == "22"); });
					CardInfo target = m_TargetPlayer.HeroCard;
					
					// ターゲット決定
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)attack.Position;
					log.Param[1] = attack.PosIndex;
					log.Param[2] = (int)target.Position;
					log.Param[3] = target.PosIndex;
					
					s_MainStep++;
				}
				break;

			case TURN1_STEP.BULLET_4:
				if(m_Phase == StateInfo.PHASE.BATTLE && m_PhaseState == (int)PhaseBattle.STATE.BULLET)
				{
					// A fixed bullet is used: if no card with SysID "14" is in BulletCard yet, the
					// hand card with that SysID is logged without advancing the step. On the next
					// call it is found in BulletCard, so "no bullet" is logged and the step moves
					// on to DEFENSE_4.
					if(m_AIPlayer.BulletCard.Find(delegate(CardInfo info){ return (info.SysID == "14"); }) == null)
					{
						// バレット選択
						CardInfo bullet = m_AIPlayer.HandCard.Find(delegate(CardInfo info){ return (info.SysID == "14"); });
						
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)bullet.Position;
						log.Param[1] = bullet.PosIndex;
						
						// コンボコストの支払うカードをログへセット
						SetPayComboCostLog(log, bullet);

						// セレクト状態にして赤く表示
						bullet.SetState(CardInfo.STATE.SELECT, true);
					}
					else
					{
						// バレットなし決定
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)CardInfo.POSITION.NONE;

						s_MainStep++;
					}
				}
				else
				{
					// ステップ外へ
					s_MainStep = (int)TURN1_STEP.SKILL_5;
				}						

				break;

			case TURN1_STEP.SKILL_5:
				// The skill is used only while the opposing player has at least two life cards.
				// With fewer, the step advances without writing a log, and TutorialLog's next pass
				// goes on to ATTACK_5.
				if(m_TargetPlayer.LifeCard.Count >= 2)
				{
					CardInfo skill_card = m_AIPlayer.HeroCard;
					CardInfo place_card = m_AIPlayer.HandCard.Find(delegate(CardInfo info){ return (info.SysID == "20"); });
					CardInfo target_card = m_AIPlayer.CharacterCard.Find(delegate(CardInfo info){ return (info.SysID == "24"); });
					// The log carries the hero's position and index, then this effect id, the
					// PosIndex of the hand card with SysID "20", the fixed value 1, and the
					// position and index of the character with SysID "24".
					int skill_effect_id = 2;

					// スキル実行の決定
					log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
					log.Param[0] = (int)skill_card.Position;
					log.Param[1] = skill_card.PosIndex;
					log.Param[2] = skill_effect_id;
					log.Param[3] = place_card.PosIndex;
					log.Param[4] = 1;
					log.Param[5] = (int)target_card.Position;
					log.Param[6] = target_card.PosIndex;
					
					s_MainStep++;
				}
				else
				{
					s_MainStep++;
				}
				break;

			// The final attacker is the character with SysID "24", the same card the SKILL_5 log
			// named as its target.
			case TURN1_STEP.ATTACK_5:
				{
					CardInfo attack = m_AIPlayer.CharacterCard.Find(delegate(CardInfo info){ return (info.SysID == "24"); });
					CardInfo target = m_TargetPlayer.HeroCard;
					
					// ターゲット決定
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)attack.Position;
					log.Param[1] = attack.PosIndex;
					log.Param[2] = (int)target.Position;
					log.Param[3] = target.PosIndex;
					
					s_MainStep++;
				}
				break;

			// Same bullet rules as BULLET_1, but leaving the bullet state jumps to END, and
			// logging "no bullet" moves on to DEFENSE_5.
			case TURN1_STEP.BULLET_5:
				if(m_Phase == StateInfo.PHASE.BATTLE && m_PhaseState == (int)PhaseBattle.STATE.BULLET)
				{
					if(m_AIPlayer.TargetCard != m_TargetPlayer.HeroCard)
					{
						// バレットなし決定
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)CardInfo.POSITION.NONE;

						s_MainStep++;
					}
					else if(m_AIPlayer.HandCard.Find(delegate(CardInfo info){ return info.IsPossibleBullet(m_AIPlayer, m_AIPlayer.AttackCard, m_AIPlayer.TargetCard); }) != null)
					{
						// バレット選択
						CardInfo bullet = m_AIPlayer.HandCard.Find(delegate(CardInfo info){ return info.IsPossibleBullet(m_AIPlayer, m_AIPlayer.AttackCard, m_AIPlayer.TargetCard); });
						
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)bullet.Position;
						log.Param[1] = bullet.PosIndex;
						
						// コンボコストの支払うカードをログへセット
						SetPayComboCostLog(log, bullet);

						// セレクト状態にして赤く表示
						bullet.SetState(CardInfo.STATE.SELECT, true);
					}
					else if(m_AIPlayer.CharacterCard.Find(delegate(CardInfo info){ return info.IsPossibleBullet(m_AIPlayer, m_AIPlayer.AttackCard, m_AIPlayer.TargetCard); }) != null)
					{
						// バレット選択
						CardInfo bullet = m_AIPlayer.CharacterCard.Find(delegate(CardInfo info){ return info.IsPossibleBullet(m_AIPlayer, m_AIPlayer.AttackCard, m_AIPlayer.TargetCard); });
						
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)bullet.Position;
						log.Param[1] = bullet.PosIndex;
						
						// コンボコストの支払うカードをログへセット
						SetPayComboCostLog(log, bullet);

						// セレクト状態にして赤く表示
						bullet.SetState(CardInfo.STATE.SELECT, true);
					}
					else
					{
						// バレットなし決定
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)CardInfo.POSITION.NONE;

						s_MainStep++;
					}
				}
				else
				{
					// ステップ外へ
					s_MainStep = (int)TURN1_STEP.END;
				}						

				break;

			// Ends the main phase and moves to CHAPTER_END, which the player update completes once
			// the END phase arrives.
			case TURN1_STEP.END:
				// メインフェイズ終了
				log.LogType = PlayLogInfo.TYPE.MAIN_END;

				s_MainStep++;
				break;
			}
		}

		/// <summary>
		/// セットしたカードからコストを支払えれるかどうかを判定して、ログにセットする
		/// </summary>
		/// <param name="log">Log.</param>
		/// <param name="card_info">カード情報</param>
		/// <returns>true 支払える, false 支払えない</returns>
		protected bool SetPayCardCostLog(PlayLogInfo log, CardInfo card_info)
		{
			// コストを支払えるかどうかを判定
			List<int> pay_cost_heto_card_id = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, card_info, false);

			// コストを支払うカードをログへセット
			log.ClearFlag();
			// The flags are cleared first, so only the positions returned for this card stay set
			// in the log.
			foreach(int posidx in pay_cost_heto_card_id)
			{
				log.SetFlag(posidx, true);
			}

			// A zero total cost counts as payable even with an empty list. For example, a cost of
			// 0 returns true with no flags set, while a cost of 2 with no payable energy returns
			// false.
			return (pay_cost_heto_card_id.Count > 0 || card_info.CostColor.TotalCost == 0);
		}

		/// <summary>
		/// セットしたカードからコンボコストを支払えれるかどうかを判定して、ログにセットする
		/// </summary>
		/// <param name="log">Log.</param>
		/// <param name="card_info">カード情報</param>
		/// <returns>true 支払える, false 支払えない</returns>
		protected bool SetPayComboCostLog(PlayLogInfo log, CardInfo card_info)
		{
			// コストを支払えるかどうかを判定
			List<int> pay_cost_heto_card_id = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, card_info, true);

			// コストを支払うカードをログへセット
			log.ClearFlag();
			// Same as SetPayCardCostLog, but GetPayCostCardList is called with true, and the flags
			// that remain mark the cards paying this bullet's combo cost.
			foreach(int posidx in pay_cost_heto_card_id)
			{
				log.SetFlag(posidx, true);
			}
			
			// A ComboCost of 0 counts as payable even when no energy card is flagged; the bullet
			// steps above ignore this result.
			return (pay_cost_heto_card_id.Count > 0 || card_info.ComboCost == 0);
		}
		
		/// <summary>
		/// Sets all five TU_NON_* flags to the inverse of control_enable: false blocks attack,
		/// targeting, selection, bullet use and placement, and true lifts all five.
		/// </summary>
		protected void SetCardControl(CardInfo card_info, bool control_enable)
		{
			// 係数表(true=不可, false=可能)
			card_info.SetState(CardInfo.STATE.TU_NON_ATTACK, !control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_TARGET, !control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_SELECT, !control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_BULLET, !control_enable);
			card_info.SetState(CardInfo.STATE.TU_NON_PLACE, !control_enable);
		}

		/// <summary>
		/// Applies the single-card version to each entry in list order.
		/// </summary>
		protected void SetCardControl(List<CardInfo> card_list, bool control_enable)
		{
			foreach(CardInfo info in card_list)
			{
				SetCardControl(info, control_enable);
			}
		}

		/// <summary>
		/// Covers hero, hand, energy, character, bullet and drop cards of both players; life cards
		/// are not in the list, so their flags are left as they are.
		/// </summary>
		protected void SetCardControlAll(bool control_enable)
		{
			// A new list is built on each call, so the players' own card lists are read but not
			// changed.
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

		// exept_listに指定したカード以外に制限を設定する
		protected void SetCardControlExcept(List<CardInfo> except_list, bool control_enable)
		{
			// Gathers the same groups as SetCardControlAll before filtering.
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

			// UID比較して含まれるカードを除く
			card_list.RemoveAll(delegate(CardInfo info){ return !(except_list.Find(delegate(CardInfo info2){return (info.UID == info2.UID);}) == null); });

			// The RemoveAll above drops every card whose UID matches any card in except_list, so
			// only the others are changed. For example, excepting the AI hero restricts every
			// listed card but that hero.
			SetCardControl(card_list, control_enable);
		}

		/// <summary>
		/// Clears the five TU_NON_* flags, the same effect as SetCardControl with true.
		/// </summary>
		protected void ClearCardControl(CardInfo card_info)
		{
			// 係数表クリア
			card_info.SetState(CardInfo.STATE.TU_NON_ATTACK, false);
			card_info.SetState(CardInfo.STATE.TU_NON_TARGET, false);
			card_info.SetState(CardInfo.STATE.TU_NON_SELECT, false);
			card_info.SetState(CardInfo.STATE.TU_NON_BULLET, false);
			card_info.SetState(CardInfo.STATE.TU_NON_PLACE, false);
		}
		
		/// <summary>
		/// Clears each card in list order.
		/// </summary>
		protected void ClearCardControl(List<CardInfo> card_list)
		{
			foreach(CardInfo info in card_list)
			{
				ClearCardControl(info);
			}
		}

		/// <summary>
		/// カード操作の制限を解除
		/// </summary>
		protected void ClearCardControlAll()
		{
			// Gathers the same groups as SetCardControlAll (life cards excluded);
			// UpdateTutorialStepTurn1_Player calls this at the end of each DEFENSE_n step.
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
