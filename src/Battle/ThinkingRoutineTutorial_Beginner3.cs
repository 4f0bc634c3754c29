/*
 * Runs a scripted tutorial match: a shared turn value and step counter pick which scripted action
 * happens next, and every handler here moves that counter forward. SetUpCommonTutorialStep keeps
 * the turn in line with the game's turn and passes each frame to a per-turn player handler. That
 * handler limits which cards and buttons the user can use, then advances the step once the
 * expected state shows up. SetUpCommonTutorialDialog opens numbered tutorial dialogs at set phase
 * states. The log coroutines fill in the opponent's PlayLogInfo through the per-turn enemy
 * handlers. Each handler acts only on its own step values and leaves the others to the rest.
 */
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	//! チュートリアル思考ルーチン 中級０－３
	public class ThinkingRoutineTutorial_Beginner3 : ThinkingRoutineBase
	{
		#region 定数
		//プレイヤーデッキ詳細
		protected const int PLAYER_HAND_NUM = 0;
		protected const int PLAYER_LIFE_NUM = 0;
		protected const int PLAYER_ENERGY_NUM = 0;
		protected const int PLAYER_BATTLE_NUM = 0;

		//敵AIデッキ詳細 
		protected const int ENEMY_HAND_NUM = 0;
		protected const int ENEMY_LIFE_NUM = 0;
		protected const int ENEMY_ENERGY_NUM = 0;
		protected const int ENEMY_BATTLE_NUM = 0;
		#endregion

		//! プレパレーションステップ定義
		protected enum PREPARE_STEP
		{
			/// <summary>
			/// The player, dialog and enemy handlers all read s_MainStep cast to this enum. With
			/// these values, TUTORIAL_1 (0), TUTORIAL_2 (3) and TUTORIAL_3 (4) belong to the
			/// dialog, MULLIGAN_PLAYER (1) and END (5) to the player side, and MULLIGAN_ENEMY (2)
			/// to the log side. The order of the members is the order in which the tutorial
			/// happens.
			/// </summary>
			TUTORIAL_1,			//! チュートリアル１（味方のブロッカー）
			MULLIGAN_PLAYER,	//! 味方のマリガン
			MULLIGAN_ENEMY,		//! 敵AIのマリガン
			TUTORIAL_2,			//! チュートリアル２（相手のセービング）
			TUTORIAL_3,			//! チュートリアル３（味方のビッグウェーブ）
			END,				//! 終了
			NUM,
		}

		//! ターン
		protected enum TURN_STATE
		{
			/// <summary>
			/// s_MainTurn is set by casting m_StateInfo.Turn to this enum, so the order of these
			/// members must match the game's turn numbering. A Turn of 1 maps to TURN1, and a Turn
			/// of 0 maps to PREPARE.
			/// </summary>
			PREPARE,	//! マリガン
			TURN1,		//! 味方チャージ・メイン１（ブロッカー）
			TURN2,		//! 味方D・敵チャージ・味方メイン１（セイビング）
			TURN3,		//! 味方メイン１（ビッグウェーブ）
			TURN4,		//! 味方D・敵メイン（ブロッカー・ガードで迎撃）
			TURN5,		//! 味方メイン（ブロッカー・ガードを攻撃）
			TURN6,		//! 味方D・敵D
			TURN7,		//! 味方（進化・マナリーダー）
			END,
		}

		//! ターン１ステップ定義
		protected enum TURN1_STEP
		{
			/// <summary>
			/// Owners in this turn: TUTORIAL_4, TUTORIAL_5 and TUTORIAL_6 (0 to 2) are dialogs,
			/// CHARGE (3) is a player step, TUTORIAL_7 (4) is a dialog, PLACE_1 (5) and SKILL_1 (6)
			/// are player steps, TUTORIAL_8 (7) is a dialog and END (8) is a player step. No step
			/// in this turn is an enemy step.
			/// </summary>
			TUTORIAL_4,		//! チュートリアル４（ブロッカー使用）
			TUTORIAL_5,		//! チュートリアル５（マナリーダー使用）
			TUTORIAL_6,		//! チュートリアル６（ブロッカーを配置）
			CHARGE,			//! ブロッカー使用
			TUTORIAL_7,		//! チュートリアル７（アクティブスキル使用）
			PLACE_1,		//! ブロッカーを配置
			SKILL_1,		//! ブロッカーアクティブスキル使用
			TUTORIAL_8,		//! チュートリアル８（メインフェイズ終了）
			END,			//! 終了
			NUM,
		}

		//! ターン２ステップ定義
		protected enum TURN2_STEP
		{
			/// <summary>
			/// In this turn, CHARGE, ATTACK_1, BULLET_1, PLACE_1, ATTACK_2, BULLET_2 and END are
			/// written by the enemy log handler. DEFENSE_1 and DEFENSE_2 are player steps, and
			/// TUTORIAL_9 is a dialog. A log request made while a player step is current does
			/// nothing until the step reaches an enemy value.
			/// </summary>
			CHARGE,			//! セイビング使用
			ATTACK_1,		//! セイビングで攻撃（１発目）
			BULLET_1,		//! アタックステップバレット
			DEFENSE_1,		//! ディフェンスステップ侵入
			PLACE_1,		//! ブロッカーを配置
			ATTACK_2,		//! ブロッカーで攻撃（２発目）
			BULLET_2,		//! アタックステップバレット
			TUTORIAL_9,		//! チュートリアル９（セイビングでブロック）
			DEFENSE_2,		//! ディフェンスステップ侵入
			END,			//! 終了
			NUM,
		}

		//! ターン３ステップ定義
		protected enum TURN3_STEP
		{
			/// <summary>
			/// Here TUTORIAL_10, TUTORIAL_11 and TUTORIAL_12 are dialogs. DEFENSE_1 and DEFENSE_2
			/// are enemy steps. Every other member up to END is a player step.
			/// </summary>
			TUTORIAL_10,	//! チュートリアル１０（ブロッカー進化）
			CHARGE,			//! ブロッカー使用
			TUTORIAL_11,	//! チュートリアル１１（ビッグウェーブ使用）
			UPGRADE_1,		//! ビッグウェーブをブロッカーにセット
			SKILL_1,		//! ブロッカーのアクティブスキル使用
			TUTORIAL_12,	//! チュートリアル１２（ブロッカーで攻撃）
			ATTACK_1,		//! ブロッカーで攻撃（主人公）
			BULLET_1,		//! アタックステップバレット
			DEFENSE_1,		//! ディフェンスステップ侵入
			ATTACK_2,		//! ビッグウェーブで攻撃（進化対象）
			SKILL_2,		//! スキル使用（プラス補正）
			BULLET_2,		//! アタックステップバレット
			DEFENSE_2,		//! ディフェンスステップ侵入
			PLACE_1,		//! セイビングを配置
			END,			//! 終了
			NUM,
		}

		//! ターン４ステップ定義
		protected enum TURN4_STEP
		{
			/// <summary>
			/// Enemy steps in this turn: CHARGE, PLACE_1, ATTACK_1, BULLET_1, ATTACK_2, BULLET_2,
			/// ATTACK_3, BULLET_3 and END. Player steps: BLOCKER_1, DEFENSE_1, DEFENSE_2 and
			/// DEFENSE_3. TUTORIAL_13 is a dialog.
			/// </summary>
			CHARGE,			//! メインチャージフェーズ
			PLACE_1,		//! セイビングを配置
			ATTACK_1,		//! セイビングで攻撃（進化・マナリーダー対象）
			TUTORIAL_13,	//! チュートリアル１３（ブロッカー使用）
			BLOCKER_1,		//! ブロッカーを使って迎撃
			BULLET_1,		//! ブロッカーから発生したアタックステップバレット
			DEFENSE_1,		//! ブロッカーが発生させたディフェンスステップ
			ATTACK_2,		//! セイビングで攻撃（主人公）
			BULLET_2,		//! アタックステップバレット
			DEFENSE_2,		//! ディフェンスステップ侵入
			ATTACK_3,		//! ブロッカーで攻撃（主人公）
			BULLET_3,		//! アタックステップバレット
			DEFENSE_3,		//! ディフェンスステップ侵入
			END,			//! 終了
			NUM,
		}

		//! ターン５ステップ定義
		protected enum TURN5_STEP
		{
			/// <summary>
			/// Only DEFENSE_1, DEFENSE_2_EVOLUTION, DEFENSE_2 and DEFENSE_3 are enemy steps here.
			/// The four TUTORIAL members are dialogs, and every other member is a player step.
			/// </summary>
			CHARGE,			//! メインチャージフェーズ
			TUTORIAL_14,	//! チュートリアル１４（スキルで迎撃）
			EXTRA_1,		//! 追加効果
			SKILL_1,		//! ブロッカーのアクティブスキル
			ATTACK_1,		//! ブロッカーで攻撃（ブロッカー）
			SKILL_2,		//! クリムゾンフィールドの効果
			TUTORIAL_15,	//! チュートリアル１５（ディフェンスで迎撃）
			BULLET_1,		//! 持ってるやつ
			DEFENSE_1,		//! ディフェンスステップ侵入
			ATTACK_2,		//! セイビングで攻撃（主人公）
			BULLET_2,		//! アタックステップバレット
			DEFENSE_2_EVOLUTION,	//! セイビング跳ね返り
			TUTORIAL_16,	//! チュートリアル１６（包囲網）
			DEFENSE_2,		//! ディフェンスステップ侵入
			PLACE_1,		//! セイビング設置
			ATTACK_3,		//! セイビングで攻撃（主人公）
			BULLET_3,		//! アタックステップバレット
			DEFENSE_3,		//! ディフェンスステップ侵入
			TUTORIAL_17,	//! チュートリアル１７（MPエネルギー）
			END,			//! 終了
			NUM,
		}

		//! ターン６ステップ定義
		protected enum TURN6_STEP
		{
			/// <summary>
			/// Enemy steps: CHARGE, ATTACK_1, BULLET_1, ATTACK_2, BULLET_2, PLACE_1 and END. Player
			/// steps: DEFENSE_1, DEFENSE_2_EVOLUTION and DEFENSE_2. TUTORIAL_18 is a dialog.
			/// </summary>
			CHARGE,			//! メインチャージフェーズ
			ATTACK_1,		//! セイビングで攻撃（ブロッカー）
			BULLET_1,		//! アタックステップバレット
			DEFENSE_1,		//! ディフェンスステップ侵入
			ATTACK_2,		//! ブロッカーで攻撃（主人公）
			BULLET_2,		//! アタックステップバレット
			TUTORIAL_18,	//! チュートリアル１８（２回防衛線）
			DEFENSE_2_EVOLUTION,	//! 防衛線２回のためのブロッカー進化
			DEFENSE_2,		//! ディフェンスステップ侵入
			PLACE_1,		//! ブロッカーを配置
			END,			//! 終了
			NUM,
		}

		//! ターン７ステップ定義
		protected enum TURN7_STEP
		{
			/// <summary>
			/// BLOCKER_1, DEFENSE_1, DEFENSE_2 and DEFENSE_3 are enemy steps. The player handler
			/// has no case for END, so once that step is reached nothing in this class moves it on.
			/// </summary>
			CHARGE,			//! メインチャージフェーズ
			TUTORIAL_19,	//! チュートリアル１９（ビッグウェーブ）
			UPGRADE_1,		//! 進化候補が可能なカードを配置
			ATTACK_1,		//! ブロッカーで攻撃（進化対象）
			BLOCKER_1,		//! ブロッカーを使って迎撃
			BULLET_1,		//! ブロッカーから発生したアタックステップバレット
			DEFENSE_1,		//! ディフェンスステップ侵入
			TUTORIAL_20,	//! チュートリアル２０（全体攻撃）
			ATTACK_2,		//! ブロッカーで攻撃（進化対象）
			BULLET_2,		//! アタックステップバレット
			DEFENSE_2,		//! ディフェンスステップ侵入
			ATTACK_3,		//! セイビングで攻撃（主人公）
			SKILL_1,		//! ブロッカーのアクティブスキル
			BULLET_3,		//! アタックステップバレット
			DEFENSE_3,		//! ディフェンスステップ侵入
			END,			//! 終了
			NUM,
		}

		/// <summary>
		/// This is static, so every instance of the class shares it. Init puts it back to PREPARE.
		/// After PREPARE it follows m_StateInfo.Turn through the cast in SetUpCommonTutorialStep.
		/// </summary>
		private static TURN_STATE s_MainTurn;			//! 各ターン毎のステップ
		/// <summary>
		/// Static step index that all three handler families read and increment. It goes back to 0
		/// whenever s_MainTurn changes, so its meaning depends on which per-turn enum the current
		/// turn uses.
		/// </summary>
		private static int s_MainStep;					//! 味方側各ターン毎のステップ
		/// <summary>
		/// Holds the step, phase and phase_state from the last SetUpCommonTutorialStep call.
		/// Comparing against them gives init_step and init_phase, which are true only on the first
		/// frame after a change.
		/// </summary>
		private int m_MainPrevStep;						//! 前回更新したステップ
		private StateInfo.PHASE m_MainPrevPhase;		//! 前回更新したフェイズ
		private int m_MainPrevPhaseState;				//! 前回更新したフェイズステート

		//! 初期化
		protected override void Init()
		{
			// Resets the shared static progress, so starting a new tutorial match begins again at
			// PREPARE step 0 whatever a previous run left behind.
			base.Init();

			s_MainTurn = TURN_STATE.PREPARE;
			s_MainStep = 0;

			// The sentinel values -1 and PHASE.NUM differ from any real step or phase, so the
			// first SetUpCommonTutorialStep call sees both init_step and init_phase as true.
			m_MainPrevStep = -1;
			m_MainPrevPhase = StateInfo.PHASE.NUM;
			m_MainPrevPhaseState = -1;
		}

		//! プレパレーション
		protected override IEnumerator PrepareLog( PlayLogInfo log )
		{
				// Every log override below hands off to TutorialLog in the same way, so the
				// opponent's actions come only from the scripted step tables and never from normal
				// decision logic.
				yield return TutorialLog( log );
				yield break;
		}
		
		//! メインチャージログ
		protected override IEnumerator ChargeLog( PlayLogInfo log )
		{
				yield return TutorialLog( log );
				yield break;
		}

		//! メインオートログ
		protected override IEnumerator MainLog( PlayLogInfo log, SkillFlow skill_flow )
		{
				yield return TutorialLog( log, skill_flow );
				yield break;
		}

		//! バトルオートログ
		protected override IEnumerator BattleLog( PlayLogInfo log, SkillFlow skill_flow )
		{
				yield return TutorialLog( log, skill_flow );
				yield break;
		}

		//! バトル中バレットログ
		protected override IEnumerator BulletLog( PlayLogInfo log, SkillFlow skill_flow )
		{
				yield return TutorialLog( log, skill_flow );
				yield break;
		}

		//! ガードオートログ
		protected override IEnumerator DefenseLog( PlayLogInfo log, SkillFlow skill_flow )
		{
				yield return TutorialLog( log, skill_flow );
				yield break;
		}

		//! カウンターアタックオートログ
		protected override IEnumerator CounterAttackLog( PlayLogInfo log, SkillFlow skill_flow )
		{
				yield return TutorialLog( log, skill_flow );
				yield break;
		}

		//! カウンター設置ログ
		protected override IEnumerator CounterPlaceLog( PlayLogInfo log, SkillFlow skill_flow )
		{
				yield return TutorialLog( log, skill_flow );
				yield break;
		}

		//! ブロッカースキルログ
		protected override IEnumerator BlockerSkillLog( PlayLogInfo log, SkillFlow skill_flow )
		{
				yield return TutorialLog( log, skill_flow );
				yield break;
		}

		//! チュートリアルログ
		protected IEnumerator TutorialLog( PlayLogInfo log, SkillFlow skill_flow = null )
		{
			// Runs the enemy handler once per frame. The do-while makes sure it runs at least
			// once. A handler that has nothing to do for the current step leaves the log as it is,
			// so the loop keeps waiting until the player side or the dialogs move s_MainStep onto
			// an enemy step.
			do
			{
				UpdateTutorialStep_Enemy( log, skill_flow );
				yield return null;
			}
			// ログが決まるまで繰り返す
			while( log.LogType == PlayLogInfo.TYPE.ATTACK );

			m_State = STATE.END;
			yield break;
		}

		//! プレイヤー先攻か？
		public override bool IsPlayerFirst()
		{
			return base.IsPlayerFirst();
		}

		// プレイヤーがチャージを先に行うか？
		public override bool IsPlayerCharge()
		{
			// Always reports that the player charges first. The TURN1 and TURN2 step tables are
			// ordered on that basis.
			return true;
		}

		//! 開始フェイズを取得
		public override StateInfo.PHASE GetStartPhase()
		{
			// The match always starts at the START phase, so the PREPARE dialogs and mulligan
			// steps are reached from there.
			return StateInfo.PHASE.START;
		}

		//! 味方デッキ順序操作（オート補佐）
		public override void SetUpPrepare()
		{
			List<CardInfo> deck_card = m_AIPlayer.Deck.GetCard( CardInfo.POSITION.DECK );
		}

		//! 各ステップ更新
		// init_step：そのステップに入った時に大抵処理することがあるので、そのフレームだけ使えるフラグ
		public override bool SetUpCommonTutorialStep( StateInfo.PHASE phase, int phase_state )
		{
			// メインターンが切り替わったらステップ初期化
			if( s_MainTurn != TURN_STATE.PREPARE )
			{
				// This sync runs only after the PREPARE END step has moved s_MainTurn to TURN1.
				// From then on, any change in m_StateInfo.Turn moves s_MainTurn to that turn and
				// resets the step. For example, Turn 3 selects TURN3 at step 0.
				if( s_MainTurn != (TURN_STATE)m_StateInfo.Turn )
				{
					s_MainTurn = (TURN_STATE)m_StateInfo.Turn;
					s_MainStep = 0;
				}
			}

			// ステップ切り替わり
			bool init_step = (m_MainPrevStep != s_MainStep);
			// init_phase is true when either the phase or its sub-state changed since the last
			// call. Moving from (CHARGE, 5) to (CHARGE, 6) makes it true for exactly one frame.
			bool init_phase = (m_MainPrevPhase != phase || m_MainPrevPhaseState != phase_state);
			m_MainPrevStep = s_MainStep;
			m_MainPrevPhase = phase;
			m_MainPrevPhaseState = phase_state;

			// ステップ指定処理
			{
				// The player handlers run only when the AI player's hero card is of type PLAY. In
				// every other case the method returns false without touching the cards or the
				// step.
				if( m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY )
				{
					UpdateTutorialStep_Player( phase, phase_state, init_step, init_phase );
					return true;
				}
				return false;
			}
		}

		//! ダイアログステップ更新
		public override bool SetUpCommonTutorialDialog( StateInfo.PHASE phase, int phase_state )
		{
			// Each case opens its dialog only when both the step and the exact (phase,
			// phase_state) pair match. The step is incremented before Open, so the same dialog
			// cannot open again while that state lasts. The return value is whatever Open gives
			// back, or false when nothing matched.
			switch( s_MainTurn )
			{
				// マリガン
				case TURN_STATE.PREPARE:
				{
					switch( (PREPARE_STEP)s_MainStep )
					{
						case PREPARE_STEP.TUTORIAL_1:		//!< チュートリアル１（味方のブロッカー）
						{
							// The dialog number given to Open is the same as the number in the
							// step name. Here, PREPARE sub-state 5 opens dialog 1 and moves the
							// step on to MULLIGAN_PLAYER.
							if( phase == StateInfo.PHASE.PREPARE && phase_state == 5 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 1, true );
							}
							break;
						}
						case PREPARE_STEP.TUTORIAL_2:		//!< チュートリアル２（相手のセービング）
						{
							if( phase == StateInfo.PHASE.PREPARE && phase_state == 12 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 2, true );
							}
							break;
						}
						case PREPARE_STEP.TUTORIAL_3:		//!< チュートリアル３（味方のビッグウェーブ）
						{
							if( phase == StateInfo.PHASE.PREPARE && phase_state == 22 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 3, true );
							}
							break;
						}
					}
					break;
				}
				// 味方チャージ・メイン１（ブロッカー）
				case TURN_STATE.TURN1:
				{
					switch( (TURN1_STEP)s_MainStep )
					{
						case TURN1_STEP.TUTORIAL_4:		//!< チュートリアル４（ブロッカー使用）
						{
							// This is the same PREPARE sub-state 22 that TUTORIAL_3 uses. It can
							// match only after the PREPARE END player step has switched s_MainTurn
							// to TURN1 and reset the step to 0.
							if( phase == StateInfo.PHASE.PREPARE && phase_state == 22 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 4, true );
							}
							break;
						}
						case TURN1_STEP.TUTORIAL_5:		//!< チュートリアル５（マナリーダー使用）
						{
							if( phase == StateInfo.PHASE.CHARGE && phase_state == 0 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 5, true );
							}
							break;
						}
						case TURN1_STEP.TUTORIAL_6:		//!< チュートリアル６（ブロッカーを配置）
						{
							if( phase == StateInfo.PHASE.CHARGE && phase_state == 5 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 6, true );
							}
							break;
						}
						case TURN1_STEP.TUTORIAL_7:		//!< チュートリアル７（アクティブスキル使用）
						{
							// TUTORIAL_7 and TUTORIAL_8 wait for the same (MAIN, 3) state. The
							// player steps PLACE_1 and SKILL_1 sit between them, so each one fires
							// on a different return to that state.
							if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 7, true );
							}
							break;
						}
						case TURN1_STEP.TUTORIAL_8:		//!< チュートリアル８（メインフェイズ終了）
						{
							if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 8, true );
							}
							break;
						}
					}
					break;
				}
				// 味方D・敵チャージ・味方メイン１（セイビング）
				case TURN_STATE.TURN2:
				{
					switch( (TURN2_STEP)s_MainStep )
					{
						case TURN2_STEP.TUTORIAL_9:		//!< チュートリアル９（セイビングでブロック）
						{
							// Reached only after the enemy has finished PLACE_1, ATTACK_2 and
							// BULLET_2, which moves the step up to TUTORIAL_9. The dialog then
							// fires at DEFENSE sub-state 4 and moves on to the player's DEFENSE_2
							// step.
							if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 9, true );
							}
							break;
						}
					}
					break;
				}
				// 味方メイン１（ビッグウェーブ）
				case TURN_STATE.TURN3:
				{
					switch( (TURN3_STEP)s_MainStep )
					{
						case TURN3_STEP.TUTORIAL_10:		//!< チュートリアル１０（ブロッカー進化）
						{
							if( phase == StateInfo.PHASE.CHARGE && phase_state == 0 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 10, true );
							}
							break;
						}
						case TURN3_STEP.TUTORIAL_11:		//!< チュートリアル１１（ビッグウェーブ使用）
						{
							if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 11, true );
							}
							break;
						}
						case TURN3_STEP.TUTORIAL_12:		//!< チュートリアル１２（ブロッカーで攻撃）
						{
							if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 12, true );
							}
							break;
						}
					}
					break;
				}
				// 味方D・敵メイン（ブロッカー・ガードで迎撃）
				case TURN_STATE.TURN4:
				{
					switch( (TURN4_STEP)s_MainStep )
					{
						case TURN4_STEP.TUTORIAL_13:		//!< チュートリアル１３（ブロッカー使用）
						{
							if( phase == StateInfo.PHASE.BATTLE && phase_state == 31 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 13, true );
							}
							break;
						}
					}
					break;
				}
				// 味方メイン（ブロッカー・ガードを攻撃）
				case TURN_STATE.TURN5:
				{
					switch( (TURN5_STEP)s_MainStep )
					{
						case TURN5_STEP.TUTORIAL_14:		//!< チュートリアル１４（スキルで迎撃）
						{
							if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 14, true );
							}
							break;
						}
						case TURN5_STEP.TUTORIAL_15:		//!< チュートリアル１５（ディフェンスで迎撃）
						{
							if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 15, true );
							}
							break;
						}
						case TURN5_STEP.TUTORIAL_16:		//!< チュートリアル１６（包囲網）
						{
							if( phase == StateInfo.PHASE.DEFENSE && phase_state == 0 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 16, true );
							}
							break;
						}
						case TURN5_STEP.TUTORIAL_17:		//!< チュートリアル１７（MPエネルギー）
						{
							// TUTORIAL_17 comes after the enemy's DEFENSE_3 step, and this dialog
							// waits for the RESULT phase at sub-state 15. The step then moves to
							// END, for which no handler in this class has a case.
							if( phase == StateInfo.PHASE.RESULT && phase_state == 15 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 17, true );
							}
							break;
						}
					}
					break;
				}
				// 味方D・敵D
				case TURN_STATE.TURN6:
				{
					switch( (TURN6_STEP)s_MainStep )
					{
						case TURN6_STEP.TUTORIAL_18:		//!< チュートリアル１８（２回防衛線）
						{
							if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 18, true );
							}
							break;
						}
					}
					break;
				}
				// 味方（進化・マナリーダー）
				case TURN_STATE.TURN7:
				{
					switch( (TURN7_STEP)s_MainStep )
					{
						case TURN7_STEP.TUTORIAL_19:		//!< チュートリアル１９（ビッグウェーブ）
						{
							if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 19, true );
							}
							break;
						}
						case TURN7_STEP.TUTORIAL_20:		//!< チュートリアル２０（全体攻撃）
						{
							if( phase == StateInfo.PHASE.RESULT && phase_state == 15 )
							{
								s_MainStep++;
								return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage, 20, true );
							}
							break;
						}
					}
					break;
				}
			}

			return false;
		}

		//! 味方チュートリアルステップ更新
		private void UpdateTutorialStep_Player( StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase )
		{
			// Routes to the player handler for the current turn. A turn with no case, such as END,
			// leaves every card flag and the step as they are.
			switch( s_MainTurn )
			{
				// マリガン
				case TURN_STATE.PREPARE:
				{
					UpdateTutorialStepPrepare_Player( phase, phase_state, init_step, init_phase );
					break;
				}
				// 味方チャージ・メイン１（ブロッカー）
				case TURN_STATE.TURN1:
				{
					UpdateTutorialStepTurn1_Player( phase, phase_state, init_step, init_phase );
					break;
				}
				// 味方D・敵チャージ・味方メイン１（セイビング）
				case TURN_STATE.TURN2:
				{
					UpdateTutorialStepTurn2_Player( phase, phase_state, init_step, init_phase );
					break;
				}
				// 味方ターン３（ビッグウェーブ）
				case TURN_STATE.TURN3:
				{
					UpdateTutorialStepTurn3_Player( phase, phase_state, init_step, init_phase );
					break;
				}
				// 味方D・敵メイン（ブロッカー・ガードで迎撃）
				case TURN_STATE.TURN4:
				{
					UpdateTutorialStepTurn4_Player( phase, phase_state, init_step, init_phase );
					break;
				}
				// 味方メイン（ブロッカー・ガードを攻撃）
				case TURN_STATE.TURN5:
				{
					UpdateTutorialStepTurn5_Player( phase, phase_state, init_step, init_phase );
					break;
				}
				// 味方D・敵D
				case TURN_STATE.TURN6:
				{
					UpdateTutorialStepTurn6_Player( phase, phase_state, init_step, init_phase );
					break;
				}
				// 味方（進化・マナリーダー）
				case TURN_STATE.TURN7:
				{
					UpdateTutorialStepTurn7_Player( phase, phase_state, init_step, init_phase );
					break;
				}
			}
		}

		//! ステップ毎のログ設定
		private void UpdateTutorialStep_Enemy( PlayLogInfo log, SkillFlow skill_flow )
		{
			// Routes to the enemy handler for the current turn. TURN1's handler is empty, so a log
			// requested during TURN1 stays undecided and TutorialLog keeps waiting.
			switch( s_MainTurn )
			{
				// マリガン
				case TURN_STATE.PREPARE:
				{
					UpdateTutorialStepPrepare_Enemy( log, skill_flow );
					break;
				}
				// 味方チャージ・メイン１（ブロッカー）
				case TURN_STATE.TURN1:
				{
					UpdateTutorialStepTurn1_Enemy( log, skill_flow );
					break;
				}
				// 味方D・敵チャージ・味方メイン１（セイビング）
				case TURN_STATE.TURN2:
				{
					UpdateTutorialStepTurn2_Enemy( log, skill_flow );
					break;
				}
				// 味方メイン１（ビッグウェーブ）
				case TURN_STATE.TURN3:
				{
					UpdateTutorialStepTurn3_Enemy( log, skill_flow );
					break;
				}
				// 味方D・敵メイン（ブロッカー・ガードで迎撃）
				case TURN_STATE.TURN4:
				{
					UpdateTutorialStepTurn4_Enemy( log, skill_flow );
					break;
				}
				// 味方メイン（ブロッカー・ガードを攻撃）
				case TURN_STATE.TURN5:
				{
					UpdateTutorialStepTurn5_Enemy( log, skill_flow );
					break;
				}
				// 味方D・敵D
				case TURN_STATE.TURN6:
				{
					UpdateTutorialStepTurn6_Enemy( log, skill_flow );
					break;
				}
				// 味方（進化・マナリーダー）
				case TURN_STATE.TURN7:
				{
					UpdateTutorialStepTurn7_Enemy( log, skill_flow );
					break;
				}
			}
		}

		//! マリガンステップ
		private void UpdateTutorialStepPrepare_Player( StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase )
		{
			// Only MULLIGAN_PLAYER and END have cases here. The other PREPARE steps are left to
			// the dialog and enemy handlers.
			switch( (PREPARE_STEP)s_MainStep )
			{
				// 味方のマリガン
				case PREPARE_STEP.MULLIGAN_PLAYER:
				{
					if( phase == StateInfo.PHASE.PREPARE && phase_state == 6 )
					{
						// マリガン対象の３枚だけ操作できるように
						List<CardInfo> except_list = new List<CardInfo>();
						// Each Find here requires its card to be in hand. A missing card would put
						// null into except_list and cause failures further on in SetCardControl
						// and SetCardControlExcept.
						except_list.Add( m_AIPlayer.HandCard.Find( info => info.SysID == "130" ) );
						except_list.Add( m_AIPlayer.HandCard.Find( info => info.SysID == "132" ) );
						except_list.Add( m_AIPlayer.HandCard.Find( info => info.SysID == "42" ) );
						// This is the restriction pattern used throughout the file: mark the
						// listed cards as controllable and targeted, then mark every other card on
						// both sides as not controllable.
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}

					// DECIDE is enabled only when all three named hand cards are in the SELECT
					// state at once. If any one of them is deselected, the button goes back to
					// INVALID on the same frame.
					if( phase == StateInfo.PHASE.PREPARE && phase_state == 6 )
					{
						// ３枚とも選択状態になったら右下ボタンを有効化
						if( m_AIPlayer.HandCard.Find( info => info.SysID == "130" ).IsState( CardInfo.STATE.SELECT )
						 && m_AIPlayer.HandCard.Find( info => info.SysID == "132" ).IsState( CardInfo.STATE.SELECT )
						 && m_AIPlayer.HandCard.Find( info => info.SysID == "42" ).IsState( CardInfo.STATE.SELECT ) )
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						}
						else
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}
					}

					// マリガンゾーンから手札にカード戻ったらマリガン終了
					if( phase_state == 9 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				case PREPARE_STEP.END:
				{
					// This is the only place that moves s_MainTurn out of PREPARE. From the next
					// SetUpCommonTutorialStep call onward, the turn follows m_StateInfo.Turn.
					s_MainTurn = TURN_STATE.TURN1;
					s_MainStep = 0;
					break;
				}
			}
		}

		//! 味方チャージ・メイン１（ブロッカー）
		private void UpdateTutorialStepTurn1_Player( StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase )
		{
			switch( (TURN1_STEP)s_MainStep )
			{
				// チャージフェイズ進めプレイ
				case TURN1_STEP.CHARGE:
				{
					string target_sys_id = "133";	//! マナリーダー

					// チャージステートになったらカテゴリの応じたカードを操作できるように
					if( phase == StateInfo.PHASE.CHARGE && phase_state == 6 && init_phase )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == target_sys_id ) );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}

					// 選択状態になったら指定したカードと決定ボタンをチェック
					if( phase == StateInfo.PHASE.CHARGE && phase_state == 6 )
					{
						// 選択状態のカード
						CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.IsState( CardInfo.STATE.SELECT ) );

						// 選択状態のカードが対象カードなら右下ボタンを有効化
						if( select_card != null && select_card.SysID == target_sys_id )
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						}
						else
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}

						// 同じカードが選択されていたら他のカードに赤枠
						foreach( CardInfo info in m_AIPlayer.HandCard )
						{
							if( info.SysID != target_sys_id ){ continue; }

							if( select_card != null && select_card.UID != info.UID )
							{
								info.SetState( CardInfo.STATE.TU_TARGET, false );
							}
							else
							{
								info.SetState( CardInfo.STATE.TU_TARGET, true );
							}
						}

					}
				
					// メインフェイズに入ったらコントロールフラグ操作終了
					if( phase_state == 9 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}

					break;
				}

				// ブロッカー配置
				case TURN1_STEP.PLACE_1:
				{
					// メインステートになったら配置できるカード以外の操作を許可しない
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						string target_sys_id = "41";	//! ブロッカー

						List<CardInfo> except_list = new List<CardInfo>();
						except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == target_sys_id ) );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}					

					// メインステートになったら右下ボタンを無効化（ボタンの生存時間がわからないので、毎フレーム抑制必要）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// ブロッカーを配置したらコントロールフラグ操作終了
					if( m_AIPlayer.CharacterCard.Find( info => info.SysID == "41" ) != null )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// アクティブスキルの使用
				case TURN1_STEP.SKILL_1:
				{
					// 山札先頭のビッグウェーブだけ操作できるように
					if( phase == StateInfo.PHASE.MAIN && phase_state == 0 )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.AddRange( m_AIPlayer.Deck.GetCard( CardInfo.POSITION.DECK ) );
						// Keeps the first seven entries of the deck list. There must be at least
						// seven, because RemoveRange throws when its count would be negative.
						except_list.RemoveRange( 7, except_list.Count - 7 );							//! 山札の先頭7枚だけ残す
						// Only entries with SysID "131" are kept. If none of the seven match, the
						// list is empty, and SetCardControlExcept makes every card on the field
						// uncontrollable.
						except_list.RemoveAll( info => info.SysID != "131" );	//! ビッグウェーブのみ残す
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}

					// 選択状態になったら指定したカードと決定ボタンをチェック
					if( phase == StateInfo.PHASE.MAIN && phase_state == 0 )
					{
						string target_sys_id = "131";	//! ビッグウェーブ

						List<CardInfo> card_list = new List<CardInfo>();
						card_list.AddRange( m_AIPlayer.Deck.GetCard( CardInfo.POSITION.DECK ) );
						card_list.RemoveRange( 7, card_list.Count - 7 );										//! 山札の先頭7枚だけ残す

						// 選択状態のカード
						CardInfo select_card = card_list.Find( info => info.IsState( CardInfo.STATE.SELECT ) );

						// 選択状態のカードが対象カードなら右下ボタンを有効化
						if( select_card != null && select_card.SysID == target_sys_id )
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						}
						else
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}

						// 同じカードが選択されていたら他のカードに赤枠
						foreach( CardInfo info in card_list )
						{
							if( info.SysID != target_sys_id ){ continue; }

							if( select_card != null && select_card.UID != info.UID )
							{
								info.SetState( CardInfo.STATE.TU_TARGET, false );
							}
							else
							{
								info.SetState( CardInfo.STATE.TU_TARGET, true );
							}
						}

					}

					// ビッグウェーブがきたらコントロールフラグ操作終了
					if( m_AIPlayer.HandCard.Find( info => info.SysID == "131" ) != null )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// メインフェイズ終了
				case TURN1_STEP.END:
				{
					// メインステートになったらコントロールフラグ操作制限セット
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						// Every card is locked and only NEXT is offered, so the only thing the
						// user can do is end the main phase.
						SetCardControlAll( false );
	                    // 右下ボタンを有効化しとく
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// チャージフェイズに入ったらコントロールフラグ操作終了
					if( phase_state == 27 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
			}
		}

		//! 味方D・敵チャージ・味方メイン１（セイビング）
		private void UpdateTutorialStepTurn2_Player( StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase )
		{
			switch( (TURN2_STEP)s_MainStep )
			{
				// ディフェンスフェイズ進め
				case TURN2_STEP.DEFENSE_1:
				{
					// 操作許可ほぼ不要

					// メインステートになったらコントロールフラグ操作制限セット
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 )
					{
						// No card can be used at DEFENSE sub-state 4, and the user can only press
						// NEXT. The step advances at sub-state 26.
						SetCardControlAll( false );
					}

					// メインステートになったら右下ボタンを有効化しとく
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// 設置するカードを選べるようになったら操作許可終了
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 26 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// ディフェンスのアタックステップで使用するカードを選択
				case TURN2_STEP.DEFENSE_2:
				{
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 )
					{
						// バレット持ってないので、持ってる時とそれ以外で分岐
						if( m_AIPlayer.BulletCard.Find( info => info.SysID == "54" ) == null )
						{
							// アタックステップ操作許可
							List<CardInfo> except_list = new List<CardInfo>();
							except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == "54" ) );
							SetCardControl( except_list, true );
							SetCardControlExcept( except_list, false );

							// カードを選ばせたいので右下ボタンを操作不能に
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}
						else
						{
							// 既にバレット持ってるなら操作制限しておいて
							SetCardControlAll( false );

							// 先に進めたいので右下ボタンを操作可能に
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
						}
					}

					// 選択フェイズに入ったらフィールドカードの操作許可終了
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 26 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
			}
		}

		//! 味方ターン３（ビッグウェーブ）
		private void UpdateTutorialStepTurn3_Player( StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase )
		{
			switch( (TURN3_STEP)s_MainStep )
			{
				// メインチャージフェイズまで進めてマナリーダーを配置
				case TURN3_STEP.CHARGE:
				{
					// Uses the same charge pattern as TURN1 CHARGE, with SysID "52" as the only
					// card that can be chosen.
					string target_sys_id = "52";	//! マナリーダー

					//　チャージステートになったらカテゴリの応じたカードを操作できるように
					if( phase == StateInfo.PHASE.CHARGE && phase_state == 6 && init_phase )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == target_sys_id ) );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}

					// 選択状態になったら指定したカードと決定ボタンをチェック
					if( phase == StateInfo.PHASE.CHARGE && phase_state == 6 )
					{
						// 選択状態のカード
						CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.IsState( CardInfo.STATE.SELECT ) );

						// 選択状態のカードが対象カードなら右下ボタンを有効化
						if( select_card != null && select_card.SysID == target_sys_id )
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						}
						else
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}

						// 同じカードが選択されていたら他のカードに赤枠
						foreach( CardInfo info in m_AIPlayer.HandCard )
						{
							if( info.SysID != target_sys_id ){ continue; }

							if( select_card != null && select_card.UID != info.UID )
							{
								info.SetState( CardInfo.STATE.TU_TARGET, false );
							}
							else
							{
								info.SetState( CardInfo.STATE.TU_TARGET, true );
							}
						}
					}
				
					// 既にメインステートになったらコントロールフラグ操作終了
					if( phase_state == 9 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// 進化キャラにビッグウェーブをアップグレード
				case TURN3_STEP.UPGRADE_1:
				{
					// メインステートになったら配置できるカード以外の操作を許可しない
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						string target_sys_id = "131";	//! ビッグウェーブ

						List<CardInfo> except_list = new List<CardInfo>();
						except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == target_sys_id ) );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );

						//アップグレード先のブロッカーにターゲットマークだけつけとく
						foreach( CardInfo info in except_list )
						{
							// SetCardControl has just cleared TU_NON_PLACE on these hand cards,
							// and this sets it again. The cards stay selectable, and the target
							// mark goes onto the character on the field.
							info.SetState( CardInfo.STATE.TU_NON_PLACE, true );
						}
						// There must be a character with SysID "41" on the field. Find returns
						// null otherwise, and calling SetState on null would throw.
						CardInfo target = m_AIPlayer.CharacterCard.Find( info => info.SysID == "41" );
						target.SetState( CardInfo.STATE.TU_TARGET, true );
					}					

					// メインステートになったら右下ボタンを無効化（ボタンの生存時間がわからないので、毎フレーム抑制必要）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// ビッグウェーブを配置したらコントロールフラグ操作終了
					if( m_AIPlayer.CharacterCard.Find( info => info.SysID == "131" ) != null )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// アクティブスキルの使用
				case TURN3_STEP.SKILL_1:
				{
					if( phase == StateInfo.PHASE.MAIN && phase_state == 0 )
					{
						// 選択しているエネルギーの数
						List<CardInfo> card_list = m_AIPlayer.EnergyCard.FindAll( info => info.IsState( CardInfo.STATE.SELECT ) );
						// DECIDE is available only when exactly one energy card is selected. Zero
						// selected, or two or more, keeps the button INVALID.
						if( card_list.Count == 1 )
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						}
						else
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}

					}					

					// スキルが発動したらコントロールフラグ操作終了
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// 進化ブロッカーで攻撃
				case TURN3_STEP.ATTACK_1:
				{
					// メインフェイズに入ったら配置している進化カードと相手主人公だけ操作できるように
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.AddRange( m_AIPlayer.CharacterCard.FindAll( info => info.SysID == "131" ) );
						// The opponent's hero is added to the allowed list as well, so the chosen
						// attacker can only pick that hero as its target.
						except_list.Add( m_TargetPlayer.HeroCard );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}
				
					// メインステートになったらＯＫ押せなくする（毎フレーム送りつけ）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// バトルになったらコントロールフラグ操作終了
					if( phase == StateInfo.PHASE.BATTLE )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// バトル中バレット
				case TURN3_STEP.BULLET_1:
				{
					// アタックフェイズに侵入
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
						// 行動操作を全部消す
						SetCardControlAll( false );
					}

					// アタックフェイズに侵入すれば先に進めたい
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
	                    //　先に進めたいから右下ボタンを操作可能にしとく
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// 設置するカードを選べるようになったら操作許可終了
					if( phase_state == 23 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// 主人公で攻撃
				case TURN3_STEP.ATTACK_2:
				{
					// メインフェイズに入ったら味方主人公と相手主人公だけ操作できるように
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.Add( m_AIPlayer.HeroCard );
						except_list.Add( m_TargetPlayer.HeroCard );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}
				
					// メインステートになったらＯＫ押せなくする（毎フレーム送りつけ）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// バトルになったらコントロールフラグ操作終了
					if( phase == StateInfo.PHASE.BATTLE )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// スキル使用
				case TURN3_STEP.SKILL_2:
				{
					// The skill-cost choice is checked at BATTLE sub-state 27 and needs exactly
					// one selected energy card. The step ends at BATTLE sub-state 28.
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 27 )
					{
						// 選択しているエネルギーの数
						List<CardInfo> card_list = m_AIPlayer.EnergyCard.FindAll( info => info.IsState( CardInfo.STATE.SELECT ) );
						if( card_list.Count == 1 )
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						}
						else
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}
					}					

					// スキルが発動したらコントロールフラグ操作終了
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 28 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// バトル中バレット
				case TURN3_STEP.BULLET_2:
				{
					// アタックフェイズに侵入
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
						// 行動操作を全部消す
						SetCardControlAll( false );
					}

					// アタックフェイズに侵入すれば先に進めたい
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
	                    //　先に進めたいから右下ボタンを操作可能にしとく
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// 設置するカードを選べるようになったら操作許可終了
					if( phase_state == 23 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// セイビングを配置
				case TURN3_STEP.PLACE_1:
				{
					// メインステートになったら配置できるカード以外の操作を許可しない
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						// Only SysID "54" cards in hand can be used. The step ends when one of
						// them shows up among the characters.
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == "54" ) );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}				

					// 右下ＯＫボタンを無効化（ボタンの生存時間がわからないので、毎フレーム抑制必要）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// セイビングを配置したらコントロールフラグ操作終了
					if( m_AIPlayer.CharacterCard.Find( info => info.SysID == "54" ) != null )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// メインフェイズ終了
				case TURN3_STEP.END:
				{
					// メインステートになったらコントロールフラグ操作制限セット
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						// Same main-end pattern as TURN1 END: everything is locked, only NEXT is
						// offered, and the step advances at sub-state 27 in any phase.
						SetCardControlAll( false );
	                    // 右下ボタンを有効化しとく
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// チャージフェイズに入ったらコントロールフラグ操作終了
					if( phase_state == 27 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
			}
		}

		//! 味方D・敵メイン（ブロッカー・ガードで迎撃）
		private void UpdateTutorialStepTurn4_Player( StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase )
		{
			switch( (TURN4_STEP)s_MainStep )
			{
				// ブロッカー迎撃
				case TURN4_STEP.BLOCKER_1:
				{
					// ユニットバトルセレクトが来たら、守護にターゲットマークをつける
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 32 )
					{
						// There must be a character with SysID "54" on the player's field, or Find
						// returns null and SetState throws. The mark is set on every frame in
						// which sub-state 32 holds.
						CardInfo def_unit = m_AIPlayer.CharacterCard.Find( info => info.SysID == "54" );
						def_unit.SetState( CardInfo.STATE.TU_TARGET, true );
					}

					// 迎撃したら赤ボタンのコールバックを外す
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 32 && Field.Instance.m_FieldUI.GetConfirmButtonActive() )
					{
						Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(
							null
						);
					}

					// ディフェンスへ
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 19 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// バレット使用
				case TURN4_STEP.DEFENSE_1:
				{
					// アタックフェイズに侵入
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 && init_phase )
					{
						// 行動操作を全部消す
						SetCardControlAll( false );
					}

					// アタックフェイズに侵入すれば先に進めたい
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 )
					{
	                    //　先に進めたいから右下ボタンを操作可能にしとく
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// エンドへ
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 26 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// バレット使用
				case TURN4_STEP.DEFENSE_2:
				{
					// アタックフェイズに侵入
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 && init_phase )
					{
						// 行動操作を全部消す
						SetCardControlAll( false );
					}

					// アタックフェイズに侵入すれば先に進めたい
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 )
					{
	                    //　先に進めたいから右下ボタンを操作可能にしとく
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// エンドへ
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 26 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// バレット使用
				case TURN4_STEP.DEFENSE_3:
				{
					// アタックフェイズに侵入
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 && init_phase )
					{
						// 行動操作を全部消す
						SetCardControlAll( false );
					}

					// アタックフェイズに侵入すれば先に進めたい
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 )
					{
	                    //　先に進めたいから右下ボタンを操作可能にしとく
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// エンドへ
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 26 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
			}
		}

		//! 味方メイン（ブロッカー・ガードを攻撃）
		private void UpdateTutorialStepTurn5_Player( StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase )
		{
			switch( (TURN5_STEP)s_MainStep )
			{
				// メインチャージフェイズまで進める
				case TURN5_STEP.CHARGE:
				{
					// Same charge pattern as TURN1, with SysID "62" as the only card that can be
					// chosen.
					string target_sys_id = "62";	//! マナリーダー

					//　チャージステートになったらカテゴリの応じたカードを操作できるように
					if( phase == StateInfo.PHASE.CHARGE && phase_state == 6 && init_phase )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == target_sys_id ) );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}

					// 選択状態になったら指定したカードと決定ボタンをチェック
					if( phase == StateInfo.PHASE.CHARGE && phase_state == 6 )
					{
						// 選択状態のカード
						CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.IsState( CardInfo.STATE.SELECT ) );

						// 選択状態のカードが対象カードなら右下ボタンを有効化
						if( select_card != null && select_card.SysID == target_sys_id )
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						}
						else
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}

						// 同じカードが選択されていたら他のカードに赤枠
						foreach( CardInfo info in m_AIPlayer.HandCard )
						{
							if( info.SysID != target_sys_id ){ continue; }

							if( select_card != null && select_card.UID != info.UID )
							{
								info.SetState( CardInfo.STATE.TU_TARGET, false );
							}
							else
							{
								info.SetState( CardInfo.STATE.TU_TARGET, true );
							}
						}
					}
				
					// 既にメインステートになったらコントロールフラグ操作終了
					if( phase_state == 9 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// 追加効果のカードを配置
				case TURN5_STEP.EXTRA_1:
				{
					// メインステートになったら配置できるカード以外の操作を許可しない
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == "62" ) );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}					

					// メインステートになったら右下ボタンを無効化（ボタンの生存時間がわからないので、毎フレーム抑制必要）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// Sub-state 7 is checked without looking at the phase. It ends the placement
					// step before the red-callback handling in SKILL_1.
					if( phase_state == 7 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// スキル決定されたら操作終了
				case TURN5_STEP.SKILL_1:
				{
					// 赤ボタンのコールバックを外す
					if( phase == StateInfo.PHASE.MAIN && phase_state == 7 && Field.Instance.m_FieldUI.GetConfirmButtonActive() )
					{
						Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(
							null
						);
					}

					// 効果を発揮したら終了
					if( phase == StateInfo.PHASE.MAIN && phase_state == 8 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// 主人公で攻撃（アタックへ）
				case TURN5_STEP.ATTACK_1:
				{
					// メインフェイズに入ったら味方主人公と相手主人公だけ操作できるように
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.Add( m_AIPlayer.HeroCard );
						except_list.Add( m_TargetPlayer.HeroCard );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}
				
					// メインステートになったらＯＫ押せなくする（毎フレーム送りつけ）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// バトルになったらコントロールフラグ操作終了
					if( phase == StateInfo.PHASE.BATTLE )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// スキル使用
				case TURN5_STEP.SKILL_2:
				{
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 27 )
					{
						// 選択しているエネルギーの数
						List<CardInfo> card_list = m_AIPlayer.EnergyCard.FindAll( info => info.IsState( CardInfo.STATE.SELECT ) );
						if( card_list.Count == 1 )
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						}
						else
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}
					}					

					// スキルが発動したらコントロールフラグ操作終了
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 28 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// バトル中バレット
				case TURN5_STEP.BULLET_1:
				{
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
						// バレット持ってないので、持ってる時とそれ以外で分岐
						if( m_AIPlayer.BulletCard.Find( info => info.SysID == "43" ) == null )
						{
							// アタックステップ操作許可
							List<CardInfo> except_list = new List<CardInfo>();
							except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == "43" ) );
							SetCardControl( except_list, true );
							SetCardControlExcept( except_list, false );

							// カードを選ばせたいので右下ボタンを操作不能に
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}
						else
						{
							// 既にバレット持ってるなら操作制限しておいて
							SetCardControlAll( false );

							// 先に進めたいので右下ボタンを操作可能に
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
						}
					}

					// 設置するカードを選べるようになったら操作許可終了
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 23 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// 進化済みビッグウェーブで攻撃
				case TURN5_STEP.ATTACK_2:
				{
					// メインフェイズに入ったら配置している進化カードと相手主人公だけ操作できるように
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						// If no character has SysID "131", Find adds null to the list and the
						// control calls that follow fail. That card must therefore be on the field
						// before this step.
						except_list.Add( m_AIPlayer.CharacterCard.Find( info => info.SysID == "131" ) );	//! 進化済みビッグウェーブ
						except_list.Add( m_TargetPlayer.HeroCard );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}
				
					// メインステートになったらＯＫ押せなくする（毎フレーム送りつけ）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// バトルになったらコントロールフラグ操作終了
					if( phase == StateInfo.PHASE.BATTLE )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// バトル中バレット
				case TURN5_STEP.BULLET_2:
				{
					// アタックフェイズに侵入
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
						// 行動操作を全部消す
						SetCardControlAll( false );
					}

					// アタックフェイズに侵入すれば先に進めたい
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
	                    //　先に進めたいから右下ボタンを操作可能にしとく
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// 設置するカードを選べるようになったら操作許可終了
					if( phase_state == 23 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// カードを配置
				case TURN5_STEP.PLACE_1:
				{

					// メインステートになったら配置できるカード以外の操作を許可しない
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						// Only SysID "45" cards in hand can be used. The step ends once one is
						// among the characters.
						except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == "45" ) );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}				

					// メインステートになったら右下ボタンを無効化（ボタンの生存時間がわからないので、毎フレーム抑制必要）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// 配置したらコントロールフラグ操作終了
					if( m_AIPlayer.CharacterCard.Find( info => info.SysID == "45" ) != null )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// 配置したカードで攻撃（アタックへ）
				case TURN5_STEP.ATTACK_3:
				{
					// メインフェイズに入ったら配置したカードと相手主人公だけ操作できるように
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.Add( m_AIPlayer.CharacterCard.Find( info => info.SysID == "45" ) );
						except_list.Add( m_TargetPlayer.HeroCard );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}
				
					// メインステートになったらＯＫ押せなくする（毎フレーム送りつけ）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// バトルになったらコントロールフラグ操作終了
					if( phase == StateInfo.PHASE.BATTLE )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// バトル中バレット
				case TURN5_STEP.BULLET_3:
				{
					// アタックフェイズに侵入
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
						// 行動操作を全部消す
						SetCardControlAll( false );
					}

					// アタックフェイズに侵入すれば先に進めたい
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
	                    //　先に進めたいから右下ボタンを操作可能にしとく
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// 設置するカードを選べるようになったら操作許可終了
					if( phase_state == 23 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// メインフェイズ終了
				case TURN5_STEP.END:
				{
					// メインステートになったらコントロールフラグ操作制限セット
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						SetCardControlAll( false );
					}

					// メインステートになったら右下ボタンを有効化しとく
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// チャージフェイズに入ったらコントロールフラグ操作終了
					if( phase == StateInfo.PHASE.MAIN && phase_state == 27 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
			}
		}

		//! 味方D・敵D
		private void UpdateTutorialStepTurn6_Player( StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase )
		{
			switch( (TURN6_STEP)s_MainStep )
			{
				// ガードで迎撃
				case TURN6_STEP.DEFENSE_1:
				{
					// アタックフェイズに侵入
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 && init_phase )
					{
						// 行動操作を全部消す
						SetCardControlAll( false );
					}

					// アタックフェイズに侵入すれば先に進めたい
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 )
					{
	                    //　先に進めたいから右下ボタンを操作可能にしとく
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// エンドへ
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 26 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// 防衛線２回のための進化
				case TURN6_STEP.DEFENSE_2_EVOLUTION:
				{
					// 味方主人公だけ操作できるように
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 )
					{
						// Only the player's hero can be used at DEFENSE sub-state 4, and NEXT is
						// blocked. The user must act with the hero before the step can move on.
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.Add( m_AIPlayer.HeroCard );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}

					// 右下ボタンを無効化
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// 進化したらコントロールフラグ操作終了
					if( phase_state == 2 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// バレット使用
				case TURN6_STEP.DEFENSE_2:
				{
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 4 )
					{
						// バレット２種持ってないので、持ってる時とそれ以外で分岐
						if( m_AIPlayer.BulletCard.Find( info => info.SysID == "43" ) == null
						 || m_AIPlayer.BulletCard.Find( info => info.SysID == "47" ) == null )
						{
							// アタックステップ操作許可
							List<CardInfo> except_list = new List<CardInfo>();
							if( m_AIPlayer.BulletCard.Find( info => info.SysID == "43" ) == null )
							{
								except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == "43" ) );
							}
							if( m_AIPlayer.BulletCard.Find( info => info.SysID == "47" ) == null )
							{
								except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == "47" ) );
							}
							SetCardControl( except_list, true );
							SetCardControlExcept( except_list, false );

							// カードを選ばせたいので右下ボタンを操作不能に
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}
						else
						{
							// 既にバレット２種持ってるなら操作制限しておいて
							SetCardControlAll( false );

							// 先に進めたいので右下ボタンを操作可能に
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
						}
					}

					// エンドへ
					if( phase == StateInfo.PHASE.DEFENSE && phase_state == 26 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
			}
		}

		//! 味方（進化・マナリーダー）
		private void UpdateTutorialStepTurn7_Player( StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase )
		{
			switch( (TURN7_STEP)s_MainStep )
			{
				// メインチャージフェイズまで進めてキューブ
				case TURN7_STEP.CHARGE:
				{
					// Same charge pattern, with SysID "130" as the only card that can be chosen.
					string target_sys_id = "130";	//! キューブ

					//　チャージステートになったらカテゴリの応じたカードを操作できるように
					if( phase == StateInfo.PHASE.CHARGE && phase_state == 6 && init_phase )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == target_sys_id ) );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}

					// 選択状態になったら指定したカードと決定ボタンをチェック
					if( phase == StateInfo.PHASE.CHARGE && phase_state == 6 )
					{
						// 選択状態のカード
						CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.IsState( CardInfo.STATE.SELECT ) );

						// 選択状態のカードが対象カードなら右下ボタンを有効化
						if( select_card != null && select_card.SysID == target_sys_id )
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						}
						else
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}

						// 同じカードが選択されていたら他のカードに赤枠
						foreach( CardInfo info in m_AIPlayer.HandCard )
						{
							if( info.SysID != target_sys_id ){ continue; }

							if( select_card != null && select_card.UID != info.UID )
							{
								info.SetState( CardInfo.STATE.TU_TARGET, false );
							}
							else
							{
								info.SetState( CardInfo.STATE.TU_TARGET, true );
							}
						}
					}
				
					// 既にメインステートになったらコントロールフラグ操作終了
					if( phase_state == 9 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// 進化キャラにキューブを設置
				case TURN7_STEP.UPGRADE_1:
				{
					// メインステートになったら配置できるカード以外の操作を許可しない
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						//　進化キャラに対して配置してるので、キューブだけ残す
						string target_sys_id = "130";	//! キューブ

						List<CardInfo> except_list = new List<CardInfo>();
						except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == target_sys_id ) );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );

						//設置先の進化キャラにターゲットマークだけつけとく
						foreach( CardInfo info in except_list )
						{
							// As in TURN3 UPGRADE_1, the hand cards are unlocked and then have
							// TU_NON_PLACE set again. The mark goes onto the SysID "131"
							// character, which must be on the field.
							info.SetState( CardInfo.STATE.TU_NON_PLACE, true );
						}
						CardInfo target = m_AIPlayer.CharacterCard.Find( info => info.SysID == "131" );	//! 進化済みビッグウェーブ
						target.SetState( CardInfo.STATE.TU_TARGET, true );
					}					

					// メインステートになったら右下ボタンを無効化（ボタンの生存時間がわからないので、毎フレーム抑制必要）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// キューブを配置したらコントロールフラグ操作終了
					if( m_AIPlayer.CharacterCard.Find( info => info.SysID == "130" ) != null )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// 進化キューブで攻撃
				case TURN7_STEP.ATTACK_1:
				{
					// メインフェイズに入ったら配置している進化カードと相手主人公だけ操作できるように
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.AddRange( m_AIPlayer.CharacterCard.FindAll( info => info.SysID == "130" ) );
						except_list.Add( m_TargetPlayer.HeroCard );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}
				
					// メインステートになったらＯＫ押せなくする（毎フレーム送りつけ）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// バトルになったらコントロールフラグ操作終了
					if( phase == StateInfo.PHASE.BATTLE )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// バトル中バレット
				case TURN7_STEP.BULLET_1:
				{
					// アタックフェイズに侵入
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
						// 行動操作を全部消す
						SetCardControlAll( false );
					}

					// アタックフェイズに侵入すれば先に進めたい
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
	                    //　先に進めたいから右下ボタンを操作可能にしとく
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// 設置するカードを選べるようになったら操作許可終了
					if( phase_state == 23 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// 進化キューブで攻撃
				case TURN7_STEP.ATTACK_2:
				{
					// メインフェイズに入ったら配置している進化カードと相手主人公だけ操作できるように
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.AddRange( m_AIPlayer.CharacterCard.FindAll( info => info.SysID == "130" ) );
						except_list.Add( m_TargetPlayer.HeroCard );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}
				
					// メインステートになったらＯＫ押せなくする（毎フレーム送りつけ）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// バトルになったらコントロールフラグ操作終了
					if( phase == StateInfo.PHASE.BATTLE )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// バトル中バレット
				case TURN7_STEP.BULLET_2:
				{
					// アタックフェイズに侵入
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
						// 行動操作を全部消す
						SetCardControlAll( false );
					}

					// アタックフェイズに侵入すれば先に進めたい
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
	                    //　先に進めたいから右下ボタンを操作可能にしとく
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
					}

					// 設置するカードを選べるようになったら操作許可終了
					if( phase_state == 23 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// 主人公で攻撃（アタックへ）
				case TURN7_STEP.ATTACK_3:
				{
					// メインフェイズに入ったら味方主人公と相手主人公だけ操作できるように
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						List<CardInfo> except_list = new List<CardInfo>();
						except_list.Add( m_AIPlayer.HeroCard );
						except_list.Add( m_TargetPlayer.HeroCard );
						SetCardControl( except_list, true );
						SetCardControlExcept( except_list, false );
					}
				
					// メインステートになったらＯＫ押せなくする（毎フレーム送りつけ）
					if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}

					// バトルになったらコントロールフラグ操作終了
					if( phase == StateInfo.PHASE.BATTLE )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// スキル使用
				case TURN7_STEP.SKILL_1:
				{
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 27 )
					{
						// 選択しているエネルギーの数
						List<CardInfo> card_list = m_AIPlayer.EnergyCard.FindAll( info => info.IsState( CardInfo.STATE.SELECT ) );
						// This skill needs exactly two selected energy cards before DECIDE is
						// enabled. One or three selected keeps it INVALID.
						if( card_list.Count == 2 )
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						}
						else
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}
					}					

					// スキルが発動したらコントロールフラグ操作終了
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 28 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}
				// バトル中バレット
				case TURN7_STEP.BULLET_3:
				{
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
					{
						// バレットを持ってないので、持ってる時とそれ以外で分岐
						if
						(
						     m_AIPlayer.BulletCard.Find( info => info.SysID == "52" ) == null
						  || m_AIPlayer.BulletCard.Find( info => info.SysID == "129" ) == null
						  || m_AIPlayer.BulletCard.Find( info => info.SysID == "47" ) == null
						  || m_AIPlayer.BulletCard.Find( info => info.SysID == "48" ) == null
						  || m_AIPlayer.BulletCard.Find( info => info.SysID == "45" ) == null
						)
						{
							// アタックステップ操作許可
							List<CardInfo> except_list = new List<CardInfo>();
							except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == "52" ) );
							except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == "129" ) );
							except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == "47" ) );
							except_list.AddRange( m_AIPlayer.HandCard.FindAll( info => info.SysID == "48" ) );
							// SysID "45" is taken from CharacterCard rather than from the hand, so
							// the character placed in TURN5 is the one left usable.
							except_list.AddRange( m_AIPlayer.CharacterCard.FindAll( info => info.SysID == "45" ) );
							SetCardControl( except_list, true );
							SetCardControlExcept( except_list, false );

							// カードを選ばせたいので右下ボタンを操作不能に
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
						}
						else
						{
							// 既にバレット持ってるなら操作制限しておいて
							SetCardControlAll( false );

							// 先に進めたいので右下ボタンを操作可能に
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT, false );
						}
					}

					// 設置するカードを選べるようになったら操作許可終了
					if( phase == StateInfo.PHASE.BATTLE && phase_state == 23 )
					{
						ClearCardControlAll();
						s_MainStep++;
					}
					break;
				}

				// メインフェイズ終了
				case TURN7_STEP.END:
				{
					// There is no progress condition here, so the step stays at END. Only a change
					// of m_StateInfo.Turn resets it.
					break;
				}
			}
		}

		//! プレパレーションステップ
		private void UpdateTutorialStepPrepare_Enemy(PlayLogInfo log, SkillFlow skill_flow)
		{
			switch( (PREPARE_STEP)s_MainStep )
			{
				// 敵のマリガン
				case PREPARE_STEP.MULLIGAN_ENEMY:
				{
					// Writes a MULLIGAN log with every flag cleared, so no card is marked. Because
					// the type is no longer ATTACK, TutorialLog finishes.
					log.LogType = PlayLogInfo.TYPE.MULLIGAN;
					log.ClearFlag();

					s_MainStep++;
					break;
				}
			}
		}

		//! 味方チャージ・メイン１（ブロッカー）
		private void UpdateTutorialStepTurn1_Enemy( PlayLogInfo log, SkillFlow skill_flow )
		{
		}

		//! 味方D・敵チャージ・味方メイン１（セイビング）
		private void UpdateTutorialStepTurn2_Enemy( PlayLogInfo log, SkillFlow skill_flow )
		{
			switch( (TURN2_STEP)s_MainStep )
			{
				// チャージ
				case TURN2_STEP.CHARGE:
				{
					// A card with SysID "26" must be in hand. Its hand position index is the flag
					// that marks it for charging.
					CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "26" );	//! 上弦
					log.LogType = PlayLogInfo.TYPE.CHARGE;
					log.SetFlag( select_card.PosIndex, true );

					s_MainStep++;
					break;
				}

				// アタックフェイズに侵入（１発目）
				case TURN2_STEP.ATTACK_1:
				{
					CardInfo atk_card = m_AIPlayer.HeroCard;
					CardInfo tgt_card = m_TargetPlayer.HeroCard;
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					// Layout for BATTLE_SELECT: Param[0] and Param[1] are the attacker's zone and
					// index, and Param[2] and Param[3] are the target's zone and index. The same
					// layout is used for every scripted attack below.
					log.Param[0] = (int)atk_card.Position;
					log.Param[1] = atk_card.PosIndex;
					log.Param[2] = (int)tgt_card.Position;
					log.Param[3] = tgt_card.PosIndex;

					s_MainStep++;
					break;
				}

				// アタックステップバレット
				case TURN2_STEP.BULLET_1:
				{
					// Param[0] set to 0 sends the bullet log without choosing a card.
					log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
					log.Param[0] = 0;

					s_MainStep++;
					break;
				}

				// ブロッカーを配置
				case TURN2_STEP.PLACE_1:
				{
					// 配置するカードを設定し、攻撃のログに侵入
					CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "27" );	//! 兵士

					// MAIN_SELECT puts the card's zone and index in Param[0] and Param[1], and its
					// energy payment in the flags. The card is also put into the SELECT state.
					log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
					log.Param[0] = (int)select_card.Position;
					log.Param[1] = select_card.PosIndex;
					// SetPayCardCostLog clears the flags before setting them, so the payment flags
					// replace any earlier flags on this log. Its bool result is not checked here.
					SetPayCardCostLog( log, select_card );
					select_card.SetState( CardInfo.STATE.SELECT, true );

					s_MainStep++;
					break;
				}

				// アタックフェイズに侵入
				case TURN2_STEP.ATTACK_2:
				{
					CardInfo atk_card = m_AIPlayer.CharacterCard.Find( info => info.SysID == "27" );	//! 兵士
					CardInfo tgt_card = m_TargetPlayer.HeroCard;
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)atk_card.Position;
					log.Param[1] = atk_card.PosIndex;
					log.Param[2] = (int)tgt_card.Position;
					log.Param[3] = tgt_card.PosIndex;

					s_MainStep++;
					break;
				}

				// アタックステップバレット
				case TURN2_STEP.BULLET_2:
				{
					log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
					log.Param[0] = 0;

					s_MainStep++;
					break;
				}

				// メインフェイズ終了
				case TURN2_STEP.END:
				{
					// Ends the opponent's main phase. The step goes past END, and no enemy case
					// matches until the turn changes.
					log.LogType = PlayLogInfo.TYPE.MAIN_END;

					s_MainStep++;
					break;
				}
			}
		}

		//! 味方ターン３（ビッグウェーブ）
		private void UpdateTutorialStepTurn3_Enemy( PlayLogInfo log, SkillFlow skill_flow )
		{
			switch( (TURN3_STEP)s_MainStep )
			{
				// ディフェンス終了
				case TURN3_STEP.DEFENSE_1:
				{
					// Both TURN3 defense steps answer with DEFENSE_END straight away, so the
					// opponent never plays a defense card in this turn.
					log.LogType = PlayLogInfo.TYPE.DEFENSE_END;

					s_MainStep++;
					break;
				}

				// ディフェンス終了
				case TURN3_STEP.DEFENSE_2:
				{
					log.LogType = PlayLogInfo.TYPE.DEFENSE_END;

					s_MainStep++;
					break;
				}
			}
		}

		//! 味方D・敵メイン（ブロッカー・ガードで迎撃）
		private void UpdateTutorialStepTurn4_Enemy( PlayLogInfo log, SkillFlow skill_flow )
		{
			switch( (TURN4_STEP)s_MainStep )
			{
				case TURN4_STEP.CHARGE:
				{
					// Uses the same SysID "16" as PLACE_1 below, so a card with that ID must still
					// be in hand when PLACE_1 runs.
					CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "16" );	//! マナリーダー
					log.LogType = PlayLogInfo.TYPE.CHARGE;
					log.SetFlag( select_card.PosIndex, true );

					s_MainStep++;
					break;
				}

				// カード配置
				case TURN4_STEP.PLACE_1:
				{
					// 配置するカードを設定し、攻撃のログに侵入
					CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "16" );	//! マナリーダー

					log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
					log.Param[0] = (int)select_card.Position;
					log.Param[1] = select_card.PosIndex;
					SetPayCardCostLog( log, select_card );
					select_card.SetState( CardInfo.STATE.SELECT, true );

					s_MainStep++;
					break;
				}

				// アタックフェイズに侵入
				case TURN4_STEP.ATTACK_1:
				{
					CardInfo atk_card = m_AIPlayer.CharacterCard.Find( info => info.SysID == "16" );	//! マナリーダー
					// Attacks the player's SysID "131" character instead of the hero. That card
					// must be on the player's field, or the target is null.
					CardInfo tgt_card = m_TargetPlayer.CharacterCard.Find( info => info.SysID == "131" );	//! ビッグウェーブ
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)atk_card.Position;
					log.Param[1] = atk_card.PosIndex;
					log.Param[2] = (int)tgt_card.Position;
					log.Param[3] = tgt_card.PosIndex;

					s_MainStep++;
					break;
				}

				// アタックステップバレット
				case TURN4_STEP.BULLET_1:
				{
					log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
					log.Param[0] = 0;

					s_MainStep++;
					break;
				}

				// アタックフェイズに侵入
				case TURN4_STEP.ATTACK_2:
				{
					CardInfo atk_card = m_AIPlayer.CharacterCard.Find( info => info.SysID == "27" );	//! 兵士
					CardInfo tgt_card = m_TargetPlayer.HeroCard;
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)atk_card.Position;
					log.Param[1] = atk_card.PosIndex;
					log.Param[2] = (int)tgt_card.Position;
					log.Param[3] = tgt_card.PosIndex;

					s_MainStep++;
					break;
				}

				// アタックステップバレット
				case TURN4_STEP.BULLET_2:
				{
					// Repeating step: on the first request the card with SysID "18" is played from
					// the hand and the step stays the same. On the next request it is already in
					// BulletCard, so an empty bullet log is sent and the step advances.
					if( m_AIPlayer.BulletCard.Find( info => info.SysID == "18" ) == null )	//! 正宗
					{
						CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "18" );
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)select_card.Position;
						log.Param[1] = select_card.PosIndex;
						SetPayComboCostLog( log, select_card );
						select_card.SetState( CardInfo.STATE.SELECT, true );
					}
					else
					{
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = 0;

						s_MainStep++;
					}
					break;
				}

				// アタックフェイズに侵入
				case TURN4_STEP.ATTACK_3:
				{
					CardInfo atk_card = m_AIPlayer.HeroCard;
					CardInfo tgt_card = m_TargetPlayer.HeroCard;
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)atk_card.Position;
					log.Param[1] = atk_card.PosIndex;
					log.Param[2] = (int)tgt_card.Position;
					log.Param[3] = tgt_card.PosIndex;

					s_MainStep++;
					break;
				}

				// アタックステップバレット
				case TURN4_STEP.BULLET_3:
				{
					log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
					log.Param[0] = 0;

					s_MainStep++;
					break;
				}

				// メインフェイズ終了
				case TURN4_STEP.END:
				{
					log.LogType = PlayLogInfo.TYPE.MAIN_END;

					s_MainStep++;
					break;
				}
			}
		}

		//! 味方メイン（ブロッカー・ガードを攻撃）
		private void UpdateTutorialStepTurn5_Enemy( PlayLogInfo log, SkillFlow skill_flow )
		{
			switch( (TURN5_STEP)s_MainStep )
			{
				// ディフェンス終了
				case TURN5_STEP.DEFENSE_1:
				{
					log.LogType = PlayLogInfo.TYPE.DEFENSE_END;

					s_MainStep++;
					break;
				}

				// 進化カードが顕現
				case TURN5_STEP.DEFENSE_2_EVOLUTION:
				{
					// A bare EVOLUTION log with no parameters. It is always sent after DEFENSE_1
					// and before DEFENSE_2.
					log.LogType = PlayLogInfo.TYPE.EVOLUTION;

					s_MainStep++;
					break;
				}

				// ディフェンスバレット
				case TURN5_STEP.DEFENSE_2:
				{
					// 差金がまだ無いならバレットで使用
					if( m_AIPlayer.BulletCard.Find( info => info.SysID == "9" ) == null )
					{
						CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "9" );
						log.LogType = PlayLogInfo.TYPE.DEFENSE_BULLET;
						log.Param[0] = (int)select_card.Position;
						log.Param[1] = select_card.PosIndex;
						SetPayComboCostLog( log, select_card );
						select_card.SetState( CardInfo.STATE.SELECT, true );
					}
					else
					{
						log.LogType = PlayLogInfo.TYPE.DEFENSE_END;

						s_MainStep++;
					}
					break;
				}

				// ディフェンス終了
				case TURN5_STEP.DEFENSE_3:
				{
					log.LogType = PlayLogInfo.TYPE.DEFENSE_END;

					s_MainStep++;
					break;
				}
			}
		}

		//! 味方D・敵D
		private void UpdateTutorialStepTurn6_Enemy( PlayLogInfo log, SkillFlow skill_flow )
		{
			switch( (TURN6_STEP)s_MainStep )
			{
				case TURN6_STEP.CHARGE:
				{
					CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "23" );
					log.LogType = PlayLogInfo.TYPE.CHARGE;
					log.SetFlag( select_card.PosIndex, true );

					s_MainStep++;
					break;
				}
				// アタックフェイズに侵入
				case TURN6_STEP.ATTACK_1:
				{
					CardInfo atk_card = m_AIPlayer.CharacterCard.Find( info => info.SysID == "27" );	//! 兵士
					CardInfo tgt_card = m_TargetPlayer.HeroCard;
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)atk_card.Position;
					log.Param[1] = atk_card.PosIndex;
					log.Param[2] = (int)tgt_card.Position;
					log.Param[3] = tgt_card.PosIndex;
					s_MainStep++;
					break;
				}

				// アタックステップバレット
				case TURN6_STEP.BULLET_1:
				{
					// Plays at most one bullet per request, in order. The first request plays
					// "26", the second plays "25", and the third, with both in BulletCard, sends
					// an empty bullet log and advances.
					if( m_AIPlayer.BulletCard.Find( info => info.SysID == "26" ) == null )
					{
						CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "26" );
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)select_card.Position;
						log.Param[1] = select_card.PosIndex;
						SetPayComboCostLog( log, select_card );
						select_card.SetState( CardInfo.STATE.SELECT, true );
					}
					else if( m_AIPlayer.BulletCard.Find( info => info.SysID == "25" ) == null )	//! メッサーレギオン
					{
						CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "25" );
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = (int)select_card.Position;
						log.Param[1] = select_card.PosIndex;
						SetPayComboCostLog( log, select_card );
						select_card.SetState( CardInfo.STATE.SELECT, true );
					}
					else	//! バレットがあれば終了
					{
						log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
						log.Param[0] = 0;

						s_MainStep++;
					}
					break;
				}

				// アタックフェイズに侵入
				case TURN6_STEP.ATTACK_2:
				{
					CardInfo atk_card = m_AIPlayer.HeroCard;
					CardInfo tgt_card = m_TargetPlayer.HeroCard;
					log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
					log.Param[0] = (int)atk_card.Position;
					log.Param[1] = atk_card.PosIndex;
					log.Param[2] = (int)tgt_card.Position;
					log.Param[3] = tgt_card.PosIndex;

					s_MainStep++;
					break;
				}

				// アタックステップバレット
				case TURN6_STEP.BULLET_2:
				{
					log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
					log.Param[0] = 0;

					s_MainStep++;
					break;
				}

				case TURN6_STEP.PLACE_1:
				{
					// 配置するカードを設定し、攻撃のログに侵入
					CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "25" );	//! メッサーレギオン

					log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
					log.Param[0] = (int)select_card.Position;
					log.Param[1] = select_card.PosIndex;
					SetPayCardCostLog( log, select_card );
					select_card.SetState( CardInfo.STATE.SELECT, true );

					s_MainStep++;
					break;
				}

				// メインフェイズ終了
				case TURN6_STEP.END:
				{
					log.LogType = PlayLogInfo.TYPE.MAIN_END;

					s_MainStep++;
					break;
				}
			}
		}

		//! 味方（進化・マナリーダー）
		private void UpdateTutorialStepTurn7_Enemy( PlayLogInfo log, SkillFlow skill_flow )
		{
			switch( (TURN7_STEP)s_MainStep )
			{
				// レギオンでブロッカー迎撃
				case TURN7_STEP.BLOCKER_1:
				{
					CardInfo select_card = m_AIPlayer.CharacterCard.Find( info => info.SysID == "25" );	//! メッサーレギオン

					// BLOCKER_EXEC takes the position of the SysID "25" character from Param[0]
					// and Param[1]. That character must be on the opponent's field.
					log.LogType = PlayLogInfo.TYPE.BLOCKER_EXEC;
					log.Param[2] = 1;	//! スキル
					log.Param[0] = (int)select_card.Position;
					log.Param[1] = select_card.PosIndex;

					s_MainStep++;
					break;
				}

				// ディフェンス終了
				case TURN7_STEP.DEFENSE_1:
				{
					log.LogType = PlayLogInfo.TYPE.DEFENSE_END;

					s_MainStep++;
					break;
				}

				// ディフェンス終了
				case TURN7_STEP.DEFENSE_2:
				{
					log.LogType = PlayLogInfo.TYPE.DEFENSE_END;

					s_MainStep++;
					break;
				}

				// ディフェンスバレット
				case TURN7_STEP.DEFENSE_3:
				{
					// Works through four bullet IDs in this order: "18", "20", "9", "22". Each
					// request plays the first one not yet in BulletCard. A fifth request answers
					// DEFENSE_END and ends the step.
					if( m_AIPlayer.BulletCard.Find( info => info.SysID == "18" ) == null )	//! 正宗
					{
						CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "18" );
						log.LogType = PlayLogInfo.TYPE.DEFENSE_BULLET;
						log.Param[0] = (int)select_card.Position;
						log.Param[1] = select_card.PosIndex;
						SetPayComboCostLog( log, select_card );
						select_card.SetState( CardInfo.STATE.SELECT, true );
					}
					else if( m_AIPlayer.BulletCard.Find( info => info.SysID == "20" ) == null )
					{
						CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "20" );
						log.LogType = PlayLogInfo.TYPE.DEFENSE_BULLET;
						log.Param[0] = (int)select_card.Position;
						log.Param[1] = select_card.PosIndex;
						SetPayComboCostLog( log, select_card );
						select_card.SetState( CardInfo.STATE.SELECT, true );
					}
					else if( m_AIPlayer.BulletCard.Find( info => info.SysID == "9" ) == null )	//! 差金
					{
						CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "9" );
						log.LogType = PlayLogInfo.TYPE.DEFENSE_BULLET;
						log.Param[0] = (int)select_card.Position;
						log.Param[1] = select_card.PosIndex;
						SetPayComboCostLog( log, select_card );
						select_card.SetState( CardInfo.STATE.SELECT, true );
					}
					else if( m_AIPlayer.BulletCard.Find( info => info.SysID == "22" ) == null )	//! ソロ演奏
					{
						CardInfo select_card = m_AIPlayer.HandCard.Find( info => info.SysID == "22" );
						log.LogType = PlayLogInfo.TYPE.DEFENSE_BULLET;
						log.Param[0] = (int)select_card.Position;
						log.Param[1] = select_card.PosIndex;
						SetPayComboCostLog( log, select_card );
						select_card.SetState( CardInfo.STATE.SELECT, true );
					}
					else
					{
						log.LogType = PlayLogInfo.TYPE.DEFENSE_END;

						s_MainStep++;
					}
					break;
				}
			}
		}

		//! カード支払い処理
		protected bool SetPayCardCostLog( PlayLogInfo log, CardInfo card_info )
		{
			// GetPayCostCardList picks the energy cards to pay for a normal play. Each returned id
			// becomes a set flag in place of the earlier flags.
			List<int> pay_list = m_AIPlayer.GetPayCostCardList( m_AIPlayer.EnergyCard, card_info, false ); // 1 - 6
			log.ClearFlag();
			foreach( int id in pay_list )
			{
				log.SetFlag( id, true );
			}
			// Returns true when at least one energy card was chosen or the card's total cost is 0.
			// A card that costs something but has no payment returns false.
			return ( pay_list.Count > 0 || card_info.CostColor.TotalCost == 0 );
		}

		//! コンボ用支払い処理
		protected bool SetPayComboCostLog( PlayLogInfo log, CardInfo card_info )
		{
			// Same as SetPayCardCostLog, except that true is passed to GetPayCostCardList and the
			// zero-cost check uses ComboCost. This is the version the bullet steps call.
			List<int> pay_list = m_AIPlayer.GetPayCostCardList( m_AIPlayer.EnergyCard, card_info, true ); // 1 - 6
			log.ClearFlag();
			foreach( int id in pay_list )
			{
				log.SetFlag( id, true );
			}
			return ( pay_list.Count > 0 || card_info.ComboCost == 0 );
		}
		
		//! カードをコントロールする
		protected void SetCardControl( CardInfo card_info, bool control_enable )
		{
			// Each TU_NON_* flag is set to the opposite of control_enable, and TU_TARGET is set to
			// control_enable. Enabling therefore makes a card usable and marked, and disabling
			// makes it unusable and unmarked.
			card_info.SetState( CardInfo.STATE.TU_NON_ATTACK, !control_enable );		//! 行動オート化
			card_info.SetState( CardInfo.STATE.TU_NON_TARGET, !control_enable );		//! ターゲットオート化
			card_info.SetState( CardInfo.STATE.TU_NON_SELECT, !control_enable );		//! セレクトオート化
			card_info.SetState( CardInfo.STATE.TU_NON_BULLET, !control_enable );		//! バレットオート化
			card_info.SetState( CardInfo.STATE.TU_NON_PLACE, !control_enable );			//! 配置オート化
			card_info.SetState( CardInfo.STATE.TU_TARGET, control_enable );		//! ならターゲットマーク追加
		}

		//! カードリストをコントロールする
		protected void SetCardControl( List<CardInfo> card_list, bool control_enable )
		{
			foreach( CardInfo card_info in card_list )
			{
				SetCardControl( card_info, control_enable );
			}
		}

		//! 場の全てのカードをコントロールする
		protected void SetCardControlAll( bool control_enable )
		{
			// Collects both heroes and the hand, energy, character, bullet and drop zones of both
			// players. Cards in any other zone, such as the deck, are not touched.
			List<CardInfo> card_list = new List<CardInfo>();

			//! 自プレイヤー操作可能
			card_list.Add( m_AIPlayer.HeroCard );
			card_list.AddRange( m_AIPlayer.HandCard );
			card_list.AddRange( m_AIPlayer.EnergyCard );
			card_list.AddRange( m_AIPlayer.CharacterCard );
			card_list.AddRange( m_AIPlayer.BulletCard );
			card_list.AddRange( m_AIPlayer.DropCard );
			//! 相手プレイヤー操作可能
			card_list.Add( m_TargetPlayer.HeroCard );
			card_list.AddRange( m_TargetPlayer.HandCard );
			card_list.AddRange( m_TargetPlayer.EnergyCard );
			card_list.AddRange( m_TargetPlayer.CharacterCard );
			card_list.AddRange( m_TargetPlayer.BulletCard );
			card_list.AddRange( m_TargetPlayer.DropCard );

			SetCardControl( card_list, control_enable );
		}

		//! 除外対象以外のカードをコントロールする
		protected void SetCardControlExcept( List<CardInfo> except_list, bool control_enable )
		{
			List<CardInfo> card_list = new List<CardInfo>();

			//! 自プレイヤー操作可能
			card_list.Add( m_AIPlayer.HeroCard );
			card_list.AddRange( m_AIPlayer.HandCard );
			card_list.AddRange( m_AIPlayer.EnergyCard );
			card_list.AddRange( m_AIPlayer.CharacterCard );
			card_list.AddRange( m_AIPlayer.BulletCard );
			card_list.AddRange( m_AIPlayer.DropCard );
			//! 相手プレイヤー操作可能
			card_list.Add( m_TargetPlayer.HeroCard );
			card_list.AddRange( m_TargetPlayer.HandCard );
			card_list.AddRange( m_TargetPlayer.EnergyCard );
			card_list.AddRange( m_TargetPlayer.CharacterCard );
			card_list.AddRange( m_TargetPlayer.BulletCard );
			card_list.AddRange( m_TargetPlayer.DropCard );

			// Matching is done by UID, so an excluded card is skipped even if the list holds a
			// different object with the same UID. A null entry in except_list would cause a
			// failure when info2.UID is read.
			card_list.RemoveAll( info => except_list.Find( info2 => info.UID == info2.UID ) != null );
			SetCardControl( card_list, control_enable );
		}

		//! カードのコントロールを解除する
		protected void ClearCardControl( CardInfo card_info )
		{
			// Clears all five TU_NON_* flags and TU_TARGET. This undoes SetCardControl with either
			// argument, as well as the separate TU_NON_PLACE and TU_TARGET calls.
			card_info.SetState( CardInfo.STATE.TU_NON_ATTACK, false );		//! 行動オート化
			card_info.SetState( CardInfo.STATE.TU_NON_TARGET, false );		//! ターゲットオート化
			card_info.SetState( CardInfo.STATE.TU_NON_SELECT, false );		//! セレクトオート化
			card_info.SetState( CardInfo.STATE.TU_NON_BULLET, false );		//! バレットオート化
			card_info.SetState( CardInfo.STATE.TU_NON_PLACE, false );		//! 配置オート化
			card_info.SetState( CardInfo.STATE.TU_TARGET, false );			//! クリア
		}

		//! カードリストのコントロールを解除する
		protected void ClearCardControl( List<CardInfo> card_list )
		{
			foreach( CardInfo card_info in card_list )
			{
				ClearCardControl( card_info );
			}
		}

		//! 場の全てのカードのコントロールを解除する
		protected void ClearCardControlAll()
		{
			// Goes over the same zones as SetCardControlAll, so every flag set through those
			// helpers is cleared before the next step starts.
			List<CardInfo> card_list = new List<CardInfo>();

			//! 自プレイヤー操作可能
			card_list.Add( m_AIPlayer.HeroCard );
			card_list.AddRange( m_AIPlayer.HandCard );
			card_list.AddRange( m_AIPlayer.EnergyCard );
			card_list.AddRange( m_AIPlayer.CharacterCard );
			card_list.AddRange( m_AIPlayer.BulletCard );
			card_list.AddRange( m_AIPlayer.DropCard );
			//! 相手プレイヤー操作可能
			card_list.Add( m_TargetPlayer.HeroCard );
			card_list.AddRange( m_TargetPlayer.HandCard );
			card_list.AddRange( m_TargetPlayer.EnergyCard );
			card_list.AddRange( m_TargetPlayer.CharacterCard );
			card_list.AddRange( m_TargetPlayer.BulletCard );
			card_list.AddRange( m_TargetPlayer.DropCard );

			ClearCardControl( card_list );
		}

	}
}
