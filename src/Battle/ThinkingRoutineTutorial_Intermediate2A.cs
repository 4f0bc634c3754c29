/*
 * Runs a scripted tutorial battle on a shared turn and step counter. The static s_MainTurn and
 * s_MainStep are shared by every instance of this routine. The player-side instance moves them
 * forward in SetUpCommonTutorialStep and SetUpCommonTutorialDialog as phases change, and clears
 * all card locks at each change. Every enemy log override goes through TutorialLog, which polls
 * the same counters and chooses defense bullets only in the DEFENSE steps. SetUpPrepare deals each
 * side's starting cards from its deck, and IsTutorialDefeated reports the flag that is set once
 * the CHAPTER_END step reaches the END phase.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{

//##############################################################################
//! チュートリアル用の思考ルーチン
//##############################################################################
public class ThinkingRoutineTutorial_Intermediate2A : ThinkingRoutineBase
{
	/*========================================================================*/
	//! ターン
	/*------------------------------------------------------------------------*/
	protected enum TURN_STATE
	{
		PREPARE = 0,	// 準備中
		/// <summary>
		/// TURN1 has the value 1, so casting m_StateInfo.Turn in SetUpCommonTutorialStep maps game
		/// turn 1 here; turn 2 maps to END, which no update switch handles.
		/// </summary>
		TURN1,
		
		END,
	}

	/*========================================================================*/
	//! ステップ
	/*------------------------------------------------------------------------*/
	protected enum PREPARE_STEP
	{
		/// <summary>
		/// SetUpCommonTutorialDialog moves TUTORIAL_1 to END, and UpdateTutorialStepPrepare_Player
		/// then turns END into TURN1.
		/// </summary>
		TUTORIAL_1 = 0,
		
		END,
		NUM,
	}
	
	protected enum TURN1_STEP
	{
		/// <summary>
		/// These values are stored as ints in s_MainStep, and s_MainStep++ moves to the next
		/// member, so the order matters. The player routine handles the ATTACK, BULLET, END and
		/// CHAPTER_END steps, and the enemy routine handles the DEFENSE steps.
		/// </summary>
		ATTACK_1,			// [チュートリアル1]攻撃(自分)
		BULLET_1,			// [チュートリアル1]弾丸(自分)
		DEFENSE_1,			// [チュートリアル1]防御(相手)
		ATTACK_2,			// [チュートリアル2]攻撃(自分)
		BULLET_2,			// [チュートリアル2]弾丸(自分)
		DEFENSE_2,			// [チュートリアル2]防御(相手)
		END,				// まとめて終了
		
		/// <summary>
		/// This step is reached only by a jump when the END phase arrives, and it is the only place
		/// that sets s_IsFinishChapter.
		/// </summary>
		CHAPTER_END,
		NUM,
	}

	/*========================================================================*/
	//! 定数
	/*------------------------------------------------------------------------*/
	protected const int PLAYER_HAND_NUM   = 3;
	/// <summary>
	/// SetUpPrepare deals player cards from deck index 0 upward in the order hand 3, life 1, energy
	/// 3, battle 2, so the deck needs at least 9 cards.
	/// </summary>
	protected const int PLAYER_LIFE_NUM   = 1;
	protected const int PLAYER_ENERGY_NUM = 3;
	protected const int PLAYER_BATTLE_NUM = 2;

	/// <summary>
	/// Enemy setup deals no hand cards: life 3, energy 3 and battle 4 take deck indices 0 to 9, so
	/// 10 cards are needed.
	/// </summary>
	protected const int ENEMY_HAND_NUM   = 0;
	protected const int ENEMY_LIFE_NUM   = 3;
	protected const int ENEMY_ENERGY_NUM = 3;
	protected const int ENEMY_BATTLE_NUM = 4;

	/*========================================================================*/
	//! 静的フィールド
	/*------------------------------------------------------------------------*/
	private static TURN_STATE	s_MainTurn  = TURN_STATE.PREPARE;
	/// <summary>
	/// Holds a PREPARE_STEP or TURN1_STEP value, chosen by s_MainTurn, and goes back to 0 whenever
	/// the turn changes.
	/// </summary>
	private static int		s_MainStep  = 0;
	/// <summary>
	/// IsTutorialDefeated returns this value directly.
	/// </summary>
	private static bool		s_IsFinishChapter = false;

	/*========================================================================*/
	//! フィールド
	/*------------------------------------------------------------------------*/
	private int           m_MainPrevStep       = -1;
	private StateInfo.PHASE	m_MainPrevPhase      = StateInfo.PHASE.NUM;	// 前回のフェーズ
	private int           m_MainPrevPhaseState = -1;		// 前回のフェーズのステート

	private bool			m_IsBreakFlow = false;

	/*========================================================================*/
	//! メソッド
	/*------------------------------------------------------------------------*/
	public ThinkingRoutineTutorial_Intermediate2A() : base()
	{
		// 何もしない
	}

	/// 初期化
	protected override void Init()
	{
		// 親を実行
		base.Init();
		
		// この戦闘専用の初期化
		s_MainTurn       = TURN_STATE.PREPARE;
		// These fields are static, so they outlive an instance; without this reset a new battle
		// would start at the last step reached.
		s_MainStep       = 0;
		s_IsFinishChapter = false;
		
		// 各フェーズの初期化
		m_MainPrevStep       = -1;
		m_MainPrevPhase      = StateInfo.PHASE.NUM;
		m_MainPrevPhaseState = -1;
		
		// バトルフォワード用
		m_IsBreakFlow = false;
	}

	/// 準備
	protected override IEnumerator PrepareLog(PlayLogInfo log)
	{
		// Every phase override passes to TutorialLog, so enemy decisions in all phases go through
		// the step machine.
		yield return TutorialLog(log);
		yield break;
	}

	/// チャージ
	protected override IEnumerator ChargeLog(PlayLogInfo log)
	{
		yield return TutorialLog(log);
		yield break;
	}

	/// メイン
	protected override IEnumerator MainLog(PlayLogInfo log, SkillFlow skill_flow)
	{
		yield return TutorialLog(log, skill_flow);
		yield break;
	}

	/// バトル
	protected override IEnumerator BattleLog(PlayLogInfo log, SkillFlow skill_flow)
	{
		yield return TutorialLog(log, skill_flow);
		yield break;
	}

	/// 弾丸
	protected override IEnumerator BulletLog(PlayLogInfo log, SkillFlow skill_flow)
	{
		yield return TutorialLog(log, skill_flow);
		yield break;
	}

	/// 防御
	protected override IEnumerator DefenseLog(PlayLogInfo log, SkillFlow skill_flow)
	{
		yield return TutorialLog(log, skill_flow);
		yield break;
	}

	/// カウンター誘発
	protected override IEnumerator CounterAttackLog(PlayLogInfo log, SkillFlow skill_flow)
	{
		yield return TutorialLog(log, skill_flow);
		yield break;
	}

	/// カウンター設置
	protected override IEnumerator CounterPlaceLog(PlayLogInfo log, SkillFlow skill_flow)
	{
		yield return TutorialLog(log, skill_flow);
		yield break;
	}

	/// ブロッカー
	protected override IEnumerator BlockerSkillLog(PlayLogInfo log, SkillFlow skill_flow)
	{
		yield return TutorialLog(log, skill_flow);
		yield break;
	}

	/// チュートリアル戦闘
	protected IEnumerator TutorialLog(PlayLogInfo log, SkillFlow skill_flow = null)
	{
		// タイプがないときはまだ終わっていない
		do
		{
			// Polls once per frame until a step handler sets log.LogType; a step with no enemy
			// case leaves it NONE, so the coroutine waits while the player side moves the step on.
			// After that, m_State is set to END.
			UpdateTutorialStep_Enemy(log, skill_flow);
			yield return null;
		}
		while(log.LogType == PlayLogInfo.TYPE.NONE);
		// ログ決定を終了
		m_State = STATE.END;
		yield break;
	}

	/// プレイヤー先行ならtrue
	public override bool IsPlayerFirst()
	{
		return base.IsPlayerFirst();
	}

	/// プレイヤーチャージならtrue （準備中）
	public override bool IsPlayerCharge()
	{
		// Always reports a player charge.
		return true;
	}

	/// 開始フェイズ
	public override StateInfo.PHASE GetStartPhase()
	{
		// The battle starts in the MAIN phase.
		return StateInfo.PHASE.MAIN;
	}

	public override bool IsTutorialDefeated()
	{
		// Becomes true only in the CHAPTER_END step during the END phase.
		return s_IsFinishChapter;
	}

	public override bool HasNextTutorial()
	{
		return true;
	}

	public override void SetUpPrepare()
	{
		// デッキから手札への移動
		{
			// card_index runs through deck_card across all the loops, so each zone takes the cards
			// that follow the previous zone's cards; Position is set before each card is moved.
			List<CardInfo> deck_card = m_AIPlayer.Deck.GetCard(CardInfo.POSITION.DECK);
			int card_index = 0;
			
			// The PLAY side gets the player layout. After its battle cards, if the first
			// character's first skill has exactly the type Skill_NA_0052.Place, AlreadyDone is
			// called on it; a subclass would not match.
			if(m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY)
			{
				// 手札
				for(int i = 0; i < PLAYER_HAND_NUM; ++i)
				{
					deck_card[card_index].Position = CardInfo.POSITION.HAND;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.HandCard, deck_card[card_index]);
					++card_index;
				}
				
				// ライフ
				for(int i = 0; i < PLAYER_LIFE_NUM; ++i)
				{
					deck_card[card_index].Position = CardInfo.POSITION.LIFE;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.LifeCard, deck_card[card_index]);
					++card_index;
				}
				// エナジー
				for(int i = 0; i < PLAYER_ENERGY_NUM; ++i)
				{
					deck_card[card_index].Position = CardInfo.POSITION.ENERGY;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.EnergyCard, deck_card[card_index]);
					++card_index;
				}
				// バトル
				for(int i = 0; i < PLAYER_BATTLE_NUM; ++i)
				{
					deck_card[card_index].Position = CardInfo.POSITION.CHARACTER;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.CharacterCard, deck_card[card_index]);
					++card_index;
				}

				// 手動マーカー配置済み
				if(m_AIPlayer.CharacterCard[0].SkillList[0].GetType() == typeof(Skill_NA_0052.Place))
				{
					(m_AIPlayer.CharacterCard[0].SkillList[0] as Skill_NA_0052.Place).AlreadyDone();
				}
			}
			else
			{
				// リーダーを進化状態にする
				m_AIPlayer.SetEvert(CardInfo.STATE.EVOLUTION, true);
				// The enemy leader starts rested and moved as well as evolved.
				m_AIPlayer.HeroCard.SetState(CardInfo.STATE.REST, true);
				m_AIPlayer.HeroCard.SetState(CardInfo.STATE.MOVE, true);
				m_AIPlayer.HeroCard.Card.ChangeEvolution();

				// ライフ
				for(int i = 0; i < ENEMY_LIFE_NUM; ++i)
				{
					deck_card[card_index].Position = CardInfo.POSITION.LIFE;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.LifeCard, deck_card[card_index]);
					++card_index;
				}
				// エナジー
				for(int i = 0; i < ENEMY_ENERGY_NUM; ++i)
				{
					deck_card[card_index].Position = CardInfo.POSITION.ENERGY;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.EnergyCard, deck_card[card_index]);
					++card_index;
				}
				// Rests the first two energy entries; this needs EnergyCard to hold at least two
				// cards, which the loop above adds.
				m_AIPlayer.EnergyCard[0].SetState(CardInfo.STATE.REST, true);
				m_AIPlayer.EnergyCard[1].SetState(CardInfo.STATE.REST, true);
				// バトル
				for(int i = 0; i < ENEMY_BATTLE_NUM; ++i)
				{
					deck_card[card_index].Position = CardInfo.POSITION.CHARACTER;
					m_AIPlayer.AppendListAndMove(m_AIPlayer.CharacterCard, deck_card[card_index]);
					++card_index;
				}
			}
		}
	}
	
	public override bool SetUpCommonTutorialStep
	(
		StateInfo.PHASE phase, int phase_state
	)
	{
		// Once past PREPARE, each new game turn resets the step to 0. PREPARE is excluded so that
		// the prepare steps run until UpdateTutorialStepPrepare_Player moves to TURN1. For
		// example, when Turn becomes 2, s_MainTurn becomes END with step 0.
		if(s_MainTurn != TURN_STATE.PREPARE && s_MainTurn != (TURN_STATE)m_StateInfo.Turn)
		{
			// ページ番号をターン表記に同期させる。
			s_MainTurn = (TURN_STATE)m_StateInfo.Turn;
			s_MainStep = 0;
		}
		
		// Both flags are computed before the stored values below are overwritten; otherwise they
		// would always be false.
		bool init_step  = (m_MainPrevStep != s_MainStep) ? true : false;
		bool init_phase = (m_MainPrevPhase != phase || m_MainPrevPhaseState != phase_state) ? true : false;
		
		// 前回記憶を更新
		m_MainPrevStep       = s_MainStep;
		m_MainPrevPhase      = phase;
		m_MainPrevPhaseState = phase_state;
		
		// プレイヤーの思考ルーチン
		if(m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY)
		{
			// Only the PLAY-side instance moves the player steps and returns true; any other side
			// returns false without changing anything here.
			UpdateTutorialStep_Player(phase, phase_state, init_step, init_phase);
			return true;
		}
		return false;
	}

	public override bool SetUpCommonTutorialDialog
	(
		StateInfo.PHASE phase, int phase_state
	)
	{
		// Opens a dialog only in the PREPARE/TUTORIAL_1 step, once the CHARGE phase reaches
		// ALL_ACTIVE. The step is increased before Open, so the dialog opens only once and the
		// step becomes END. The result of Open is returned; every other case returns false.
		switch(s_MainTurn)
		{
		case TURN_STATE.PREPARE:
			switch((PREPARE_STEP)s_MainStep)
			{
			case PREPARE_STEP.TUTORIAL_1:
				if(phase       == StateInfo.PHASE.CHARGE &&
				   phase_state == (int)PhaseCharge.STATE.ALL_ACTIVE)
				{
					s_MainStep++;
					return Field.Instance.m_TutorialDialog.Open(Setting.Instance.m_TutorialStage, 1, true);
				}
				break;
			}
			break;
		}
		return false;
	}
	
	/// チュートリアルステップ更新
	private void UpdateTutorialStep_Player
	(
		StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase
	)
	{
		// Turn values other than PREPARE and TURN1 do nothing.
		switch(s_MainTurn)
		{
		case TURN_STATE.PREPARE:
			UpdateTutorialStepPrepare_Player(phase, phase_state, init_step, init_phase);
			break;
		case TURN_STATE.TURN1:
			UpdateTutorialStepTurn1_Player  (phase, phase_state, init_step, init_phase);
			break;
		}
	}

	/// チュートリアルステップ更新
	private void UpdateTutorialStep_Enemy(PlayLogInfo log, SkillFlow skill_flow)
	{
		switch(s_MainTurn)
		{
		case TURN_STATE.PREPARE:
			UpdateTutorialStepPrepare_Enemy(log, skill_flow);
			break;
		case TURN_STATE.TURN1:
			UpdateTutorialStepTurn1_Enemy  (log, skill_flow);
			break;
		}
	}

	/// メインサブステップ毎の処理
	private void UpdateTutorialStepPrepare_Player
	(
		StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase
	)
	{
		switch((PREPARE_STEP)s_MainStep)
		{
		// Step 0 of TURN1 is ATTACK_1; since s_MainTurn is now TURN1, the turn sync resets nothing
		// while the game turn stays 1.
		case PREPARE_STEP.END:
			s_MainTurn = TURN_STATE.TURN1;
			s_MainStep = 0;
			break;
		}
	}

	/// メインサブステップ毎の処理
	private void UpdateTutorialStepTurn1_Player
	(
		StateInfo.PHASE phase, int phase_state, bool init_step, bool init_phase
	)
	{
		// Each forward step clears every card lock. BATTLE and END are different phases, so only
		// one of the two checks in a case can fire.
		switch((TURN1_STEP)s_MainStep)
		{
		// [チュートリアル1]攻撃(自分)
		case TURN1_STEP.ATTACK_1:
			if(phase == StateInfo.PHASE.BATTLE)
			{
				ClearCardControlAll();
				s_MainStep++;
			}
			if(phase == StateInfo.PHASE.END)
			{
				ClearCardControlAll();
				// If the END phase arrives before a battle, the chapter closes at once.
				s_MainStep = (int)TURN1_STEP.CHAPTER_END;
			}
			break;

		// [チュートリアル1]弾丸(自分)
		case TURN1_STEP.BULLET_1:
			// Moves on to DEFENSE_1, which only the enemy routine handles, so player calls do
			// nothing until the enemy logs DEFENSE_END.
			if(phase == StateInfo.PHASE.BATTLE &&
			   phase_state == (int)PhaseBattle.STATE.SELECT_END)
			{
				ClearCardControlAll();
				s_MainStep++;
			}
			break;

		// [チュートリアル2]攻撃(自分)
		case TURN1_STEP.ATTACK_2:
			// Same as ATTACK_1; here BATTLE moves on to BULLET_2.
			if(phase == StateInfo.PHASE.BATTLE)
			{
				ClearCardControlAll();
				s_MainStep++;
			}
			if(phase == StateInfo.PHASE.END)
			{
				ClearCardControlAll();
				s_MainStep = (int)TURN1_STEP.CHAPTER_END;
			}
			break;

		// [チュートリアル2]弾丸(自分)
		case TURN1_STEP.BULLET_2:
			if(phase == StateInfo.PHASE.BATTLE &&
			   phase_state == (int)PhaseBattle.STATE.SELECT_END)
			{
				ClearCardControlAll();
				s_MainStep++;
			}
			break;
		
		// まとめて終了
		case TURN1_STEP.END:
			// Another BATTLE phase sends the step back to BULLET_2, so each later attack repeats
			// BULLET_2, DEFENSE_2 and END until the END phase jumps to CHAPTER_END.
			if(phase == StateInfo.PHASE.BATTLE)
			{
				ClearCardControlAll();
				s_MainStep = (int)TURN1_STEP.BULLET_2;
			}
			if(phase == StateInfo.PHASE.END)
			{
				ClearCardControlAll();
				s_MainStep = (int)TURN1_STEP.CHAPTER_END;
			}
			break;

		// チュートリアル終了
		case TURN1_STEP.CHAPTER_END:
			// The finish flag is set only when the END phase is seen in this step.
			if(phase == StateInfo.PHASE.END)
			{
				s_IsFinishChapter = true;
			}
			break;
		}
	}

	/// メインサブステップ毎の処理
	private void UpdateTutorialStepPrepare_Enemy
	(
		PlayLogInfo log, SkillFlow skill_flow
	)
	{
	}

	/// メインサブステップ毎の処理
	private void UpdateTutorialStepTurn1_Enemy
	(
		PlayLogInfo log, SkillFlow skill_flow
	)
	{
		StateInfo.PHASE phase       = m_StateInfo.Phase;
		int             phase_state = m_StateInfo.GetPhaseState();
		// Only DEFENSE_1 and DEFENSE_2 write the log. In any other step log.LogType stays NONE, so
		// TutorialLog keeps polling.
		switch((TURN1_STEP)s_MainStep)
		{
		// [チュートリアル1]防御(相手)
		case TURN1_STEP.DEFENSE_1:
			// 必要になる暗躍力
			int need_power = m_TargetPlayer.AttackTotalPower - m_TargetPlayer.TargetTotalPower + 1;

			// 手札＋召喚中のキャラクターを比較
			List<CardInfo> bullet_list = new List<CardInfo>();
			// need_power is the gap between the attack and target totals plus one: attack 5 and
			// target 3 give 3. Candidates are the hand cards plus the battle characters.
			bullet_list.AddRange(m_AIPlayer.HandCard);
			bullet_list.AddRange(m_AIPlayer.CharacterCard);

			CardInfo bullet_card = null;
			// At need_power 0 or less no bullet is chosen and DEFENSE_END follows. If the attack
			// is not deadly, the best combo power within the selectable energy must reach
			// need_power before the first card is taken. If it is deadly, the first candidate is
			// taken whatever the cost.
			if(need_power > 0)
			{
				// 弾丸にできないカードを除外し、威力によってソート
				bullet_list.RemoveAll(info => 
					!info.IsPossibleBullet(m_AIPlayer, m_TargetPlayer.AttackCard, m_TargetPlayer.TargetCard)
				);
				// Cards that reach need_power sort first, and within a group by distance from
				// need_power. With need 3 and powers 2, 4, 3, 6 the order is 3, 4, 6, 2.
				bullet_list.Sort((x, y) =>
					(x.ComboPower < need_power && y.ComboPower >= need_power) ?  1 :
					(y.ComboPower < need_power && x.ComboPower >= need_power) ? -1 :
					Mathf.Abs(need_power - x.ComboPower).CompareTo(Mathf.Abs(need_power - y.ComboPower))
				);
				// 弾丸カードは使っていい
				if(!IsDeadlyAttack(m_TargetPlayer, m_AIPlayer))
				{
					// エナジーコスト総数
					int selected_cost = GetComboPower(bullet_list, m_AIPlayer.GetSelectableEnergyCount());
					// 足りる＆カード候補あり
					if(selected_cost >= need_power && bullet_list.Count > 0)
					{
						// 先頭のカードを使う
						bullet_card = bullet_list[0];
					}
				}
				else if(bullet_list.Count > 0)
				{
					// 先頭のカードを使用
					bullet_card = bullet_list[0];
				}
			}

			// 弾丸を使用するか？
			if(bullet_card != null)
			{
				// The step is not increased, so the next defense log runs this case again and may
				// add another bullet until none is chosen.
				log.LogType     = PlayLogInfo.TYPE.DEFENSE_BULLET;
				log.Param[0]    = (int)bullet_card.Position;
				log.Param[1]    = bullet_card.PosIndex;
				SetPayComboCostLog(log, bullet_card);
				bullet_card.SetState(CardInfo.STATE.SELECT, true);
			}
			else
			{
				// DEFENSE_END moves DEFENSE_1 to ATTACK_2, giving the player control again.
				log.LogType = PlayLogInfo.TYPE.DEFENSE_END;
				s_MainStep++;
			}
			break;
		
		// [チュートリアル2]防御(相手)
		case TURN1_STEP.DEFENSE_2:
			// 必要になる暗躍力
			need_power = m_TargetPlayer.AttackTotalPower - m_TargetPlayer.TargetTotalPower + 1;

			// 手札＋召喚中のキャラクターを比較
			bullet_list = new List<CardInfo>();
			// Same selection as DEFENSE_1, reusing the variables declared in the switch; here
			// DEFENSE_END moves on to END.
			bullet_list.AddRange(m_AIPlayer.HandCard);
			bullet_list.AddRange(m_AIPlayer.CharacterCard);

			bullet_card = null;
			if(need_power > 0)
			{
				// 弾丸にできないカードを除外し、威力によってソート
				bullet_list.RemoveAll(info => 
					!info.IsPossibleBullet(m_AIPlayer, m_TargetPlayer.AttackCard, m_TargetPlayer.TargetCard)
				);
				bullet_list.Sort((x, y) =>
					(x.ComboPower < need_power && y.ComboPower >= need_power) ?  1 :
					(y.ComboPower < need_power && x.ComboPower >= need_power) ? -1 :
					Mathf.Abs(need_power - x.ComboPower).CompareTo(Mathf.Abs(need_power - y.ComboPower))
				);
				// 弾丸カードは使っていい
				if(!IsDeadlyAttack(m_TargetPlayer, m_AIPlayer))
				{
					// エナジーコスト総数
					int selected_cost = GetComboPower(bullet_list, m_AIPlayer.GetSelectableEnergyCount());
					// 足りる＆カード候補あり
					if(selected_cost >= need_power && bullet_list.Count > 0)
					{
						// 先頭のカードを使う
						bullet_card = bullet_list[0];
					}
				}
				else if(bullet_list.Count > 0)
				{
					// 先頭のカードを使用
					bullet_card = bullet_list[0];
				}
			}

			// 弾丸を使用するか？
			if(bullet_card != null)
			{
				log.LogType     = PlayLogInfo.TYPE.DEFENSE_BULLET;
				log.Param[0]    = (int)bullet_card.Position;
				log.Param[1]    = bullet_card.PosIndex;
				SetPayComboCostLog(log, bullet_card);
				bullet_card.SetState(CardInfo.STATE.SELECT, true);
			}
			else
			{
				log.LogType = PlayLogInfo.TYPE.DEFENSE_END;
				s_MainStep++;
			}
			break;
		}
	}
	
	/// カードの使用費用をログに設定
	protected bool SetPayCardCostLog(PlayLogInfo log, CardInfo card_info)
	{
		// Clears the log flags first so that no earlier selection remains, then sets one flag per
		// energy index returned. The result is true if something is paid or the total cost is
		// zero.
		List<int> flag_list = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, card_info, false);
		log.ClearFlag();
		foreach(int flag in flag_list)
		{
			log.SetFlag(flag, true);
		}
		// ０コストもTRUE
		return flag_list.Count > 0 || card_info.CostColor.TotalCost == 0;
	}
	
	/// カードの使用費用をログに設定（コンボ設置）
	protected bool SetPayComboCostLog(PlayLogInfo log, CardInfo card_info)
	{
		// The combo version passes true to GetPayCostCardList and treats a ComboCost of zero as
		// payable.
		List<int> flag_list = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, card_info, true);
		log.ClearFlag();
		foreach(int flag in flag_list)
		{
			log.SetFlag(flag, true);
		}
		// ０コストもTRUE
		return flag_list.Count > 0 || card_info.ComboCost == 0;
	}

	/// 致命の一撃の可能性
	protected bool IsDeadlyAttack(Player attack_player, Player target_player)
	{
		// ステータス
		CardInfo attack = attack_player.AttackCard;
		// Both the attack and the target come from attack_player. The attack is deadly only
		// against a leader, with Strike at least the defender's life count and an attack total at
		// least the target total; for example, Strike 3, life 3 and totals 5 against 5 give true.
		CardInfo target = attack_player.TargetCard;
		
		// ターゲットがリーダー
		if(target.IsLeaderCard() == false) return false;

		// 攻撃force < ターゲット枚数
		if(attack.Strike < target_player.LifeCard.Count) return false;

		int attack_power = attack_player.AttackTotalPower;
		int target_power = attack_player.TargetTotalPower;
		
		return attack_power >= target_power;
	}

	/// コンボの威力取得
	protected int GetComboPower(List<CardInfo> card_list, int cost_limit = -1)
	{
		// Sorts a copy, so the caller's order is kept. The sort is descending by integer
		// ComboPower/(ComboCost+1), and cards are added greedily while their cost fits. With limit
		// 1, the card (power 3, cost 0) scores 3 and (power 5, cost 1) scores 2, so both are added
		// for a total of 8; a limit of -1 means no limit.
		List<CardInfo> temp_list = new List<CardInfo>(card_list);
		int result = 0;
		temp_list.Sort((x, y) => 
			 -(x.ComboPower / (x.ComboCost + 1)).CompareTo(y.ComboPower / (y.ComboCost + 1)));
		foreach(CardInfo card in temp_list)
		{
			// 制限コストありなら
			if(cost_limit >= 0)
			{
				if(card.ComboCost > cost_limit) continue;
				cost_limit -= card.ComboCost;
			}
			result += card.ComboPower;
		}
		return result;
	}

	/// 操作可能かどうか
	protected void SetCardControl
	(
		CardInfo card_info, 
		bool     control_enable
	)
	{
		// Each TU_NON_* state is the inverse of control_enable, so false locks attack, target,
		// select, bullet and place together.
		card_info.SetState(CardInfo.STATE.TU_NON_ATTACK, !control_enable);
		card_info.SetState(CardInfo.STATE.TU_NON_TARGET, !control_enable);
		card_info.SetState(CardInfo.STATE.TU_NON_SELECT, !control_enable);
		card_info.SetState(CardInfo.STATE.TU_NON_BULLET, !control_enable);
		card_info.SetState(CardInfo.STATE.TU_NON_PLACE,  !control_enable);
	}

	/// 操作可能かどうか
	protected void SetCardControl
	(
		List<CardInfo> card_list, 
		bool 		   control_enable
	)
	{
		foreach(CardInfo card_info in card_list)
		{
			SetCardControl(card_info, control_enable);
		}
	}

	/// 操作可能かどうか
	protected void SetCardControlAll
	(
		bool control_enable
	)
	{
		// Covers the hero, hand, energy, character, bullet and drop cards of both players; life
		// cards are not included.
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
	
	/// 操作可能かどうか
	protected void SetCardControlExcept
	(
		List<CardInfo> except_list,
		bool 		   control_enable
	)
	{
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
		
		// Excluded cards are matched by UID, not by reference.
		card_list.RemoveAll(info => (except_list.Find(info2 => info.UID == info2.UID) != null));
		SetCardControl(card_list, control_enable);
	}
	
	/// 操作可能かどうか
	protected void ClearCardControl(CardInfo card_info)
	{
		// Has the same effect as SetCardControl(card_info, true).
		card_info.SetState(CardInfo.STATE.TU_NON_ATTACK, false);
		card_info.SetState(CardInfo.STATE.TU_NON_TARGET, false);
		card_info.SetState(CardInfo.STATE.TU_NON_SELECT, false);
		card_info.SetState(CardInfo.STATE.TU_NON_BULLET, false);
		card_info.SetState(CardInfo.STATE.TU_NON_PLACE,  false);
	}

	/// 操作可能かどうか
	protected void ClearCardControl(List<CardInfo> card_list)
	{
		foreach(CardInfo card_info in card_list)
		{
			ClearCardControl(card_info);
		}
	}

	/// 操作を遮断解除
	protected void ClearCardControlAll()
	{
		// Called by every player step change, and covers the same zones as SetCardControlAll.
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
