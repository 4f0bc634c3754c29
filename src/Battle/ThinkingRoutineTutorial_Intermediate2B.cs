/*
 * Scripts one tutorial chapter of a card battle by driving both sides from one step counter: the
 * human player's side is funnelled through a fixed order of attacks, bullets, blocks and defences,
 * and the computer opponent answers in scripted ways. Three handlers advance the same static turn
 * and step values. SetUpCommonTutorialDialog opens explanation dialogs and moves past the
 * TUTORIAL_* steps. UpdateTutorialStepTurn1_Player checks the player's actions at the ATTACK,
 * BULLET and END steps. UpdateTutorialStepTurn1_Enemy writes the opponent's BLOCKER and DEFENSE
 * replies into play logs. Reaching CHAPTER_END during an END phase marks the chapter finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
    /// <summary>
    /// The routine acts for the human side when m_AIPlayer's hero has PlayerType PLAY, and for the
    /// opponent otherwise. SetUpPrepare and SetUpCommonTutorialStep branch on that check, so one
    /// class serves both roles.
    /// </summary>
    public class ThinkingRoutineTutorial_Intermediate2B : ThinkingRoutineBase
    {
        /// <summary>
        /// Number of deck cards moved into each zone for the human side. The counts are taken in
        /// this order from the top of the deck, 2+3+3+2 = 10 cards in all, so the deck must hold at
        /// least ten.
        /// </summary>
        protected const int PLAYER_HAND_NUM       = 2;
        protected const int PLAYER_LIFE_NUM       = 3;
        protected const int PLAYER_ENERGY_NUM     = 3;
        protected const int PLAYER_BATTLE_NUM     = 2;

        /// <summary>
        /// The same counts for the opponent side, 2+3+3+1 = 9 cards, with one character fewer than
        /// the player.
        /// </summary>
        protected const int ENEMY_HAND_NUM       = 2;
        protected const int ENEMY_LIFE_NUM       = 3;
        protected const int ENEMY_ENERGY_NUM     = 3;
        protected const int ENEMY_BATTLE_NUM     = 1;

        protected enum PREPARE_STEP
        {
            TUTORIAL_1 = 0,
            END,
            NUM,
        }

        /// <summary>
        /// Steps advance with s_MainStep++ and are read back by casting the int, so the declared
        /// order is the script order. Inserting or reordering a value changes which handler runs
        /// next and shifts every stored index.
        /// </summary>
        protected enum TURN1_STEP
        {
            TUTORIAL_2 = 0,
            ATTACK_1,
            BLOCKER_1,
            TUTORIAL_3,
            BULLET_1,
            DEFENSE_1,
            TUTORIAL_4,
            ATTACK_2,
            BLOCKER_2,
            TUTORIAL_5,
            BULLET_2,
            DEFENSE_2,
            ATTACK_N,
            BLOCKER_N,
            BULLET_N,
            DEFENSE_N,
            END,
            CHAPTER_END,
            NUM,
        }

        /// <summary>
        /// The numeric values must match m_StateInfo.Turn, which SetUpCommonTutorialStep casts
        /// straight into this enum. A turn value of 2 becomes END, which no switch in this class
        /// handles.
        /// </summary>
        protected enum TURN_STATE
        {
            PREPARE = 0,
            TURN1,
            END,
        }

        /// <summary>
        /// Static, so every instance of this routine shares the same turn, step and finished flag.
        /// This is what lets the human-side and opponent-side instances follow one script.
        /// </summary>
        private static TURN_STATE s_MainTurn    = TURN_STATE.PREPARE;
        /// <summary>
        /// Holds a PREPARE_STEP or TURN1_STEP value as an int, depending on s_MainTurn.
        /// </summary>
        private static int s_MainStep           = 0;
        /// <summary>
        /// Set only once the script reaches CHAPTER_END during an END phase, and reported through
        /// IsTutorialDefeated.
        /// </summary>
        private static bool s_IsFinishChapter   = false;
        /// <summary>
        /// The previous step and phase seen by SetUpCommonTutorialStep, kept to detect when a step
        /// or phase has just been entered. Init sets them to -1 and PHASE.NUM so the first call
        /// always counts as new.
        /// </summary>
        private int m_MainPrevStep;
        private StateInfo.PHASE m_MainPrevPhase;
        private int m_MainPrevPhaseState;
        /// <summary>
        /// Set when the player's attack or bullet differs from what the script expects, and cleared
        /// only by Init. Once set, every later TUTORIAL_* dialog step is skipped silently.
        /// </summary>
        private bool m_IsBreakFlow;

        /// <summary>
        /// Resets the shared statics as well as the instance fields. Any instance calling Init
        /// therefore restarts the script for all instances.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            s_MainTurn          = TURN_STATE.PREPARE;
            s_MainStep          = 0;
            s_IsFinishChapter   = false;
            m_MainPrevStep      = -1;
            m_MainPrevPhase     = StateInfo.PHASE.NUM;
            m_MainPrevPhaseState= -1;
            m_IsBreakFlow       = false;
        }

        /// <summary>
        /// Every log hook below hands off to TutorialLog. Prepare and charge logs carry no skill
        /// flow, so the default null is used.
        /// </summary>
        protected override IEnumerator PrepareLog( PlayLogInfo log )
        {
            yield return TutorialLog( log );
        }

        protected override IEnumerator ChargeLog( PlayLogInfo log )
        {
            yield return TutorialLog( log );
        }

        protected override IEnumerator MainLog( PlayLogInfo log , SkillFlow skill_flow )
        {
            yield return TutorialLog( log , skill_flow );
        }

        protected override IEnumerator BattleLog( PlayLogInfo log , SkillFlow skill_flow )
        {
            yield return TutorialLog( log , skill_flow );
        }

        protected override IEnumerator BulletLog( PlayLogInfo log , SkillFlow skill_flow )
        {
            yield return TutorialLog( log , skill_flow );
        }

        protected override IEnumerator DefenseLog( PlayLogInfo log , SkillFlow skill_flow )
        {
            yield return TutorialLog( log , skill_flow );
        }

        protected override IEnumerator CounterAttackLog( PlayLogInfo log , SkillFlow skill_flow )
        {
            yield return TutorialLog( log , skill_flow );
        }

        protected override IEnumerator CounterPlaceLog( PlayLogInfo log , SkillFlow skill_flow )
        {
            yield return TutorialLog( log , skill_flow );
        }

        protected override IEnumerator BlockerSkillLog( PlayLogInfo log , SkillFlow skill_flow )
        {
            yield return TutorialLog( log , skill_flow );
        }

        /// <summary>
        /// Lets the opponent-side script fill in the log, then yields one frame. It repeats as long
        /// as the log's type is still SKILL_EXEC. A step that rewrites LogType, for example to
        /// BLOCKER_EXEC or DEFENSE_END, ends the loop on its next check.
        /// </summary>
        protected IEnumerator TutorialLog( PlayLogInfo log , SkillFlow skill_flow = null )
        {
            do
            {
                // 自分のスキル発動ログなら敵として思考する
                UpdateTutorialStep_Enemy( log , skill_flow );
                // Waits a frame between passes, so a pending skill-execution log is re-examined
                // once per frame rather than in a tight loop.
                yield return null;
            }
            while( log.LogType == PlayLogInfo.TYPE.SKILL_EXEC );

            // Marks this routine's log handling as finished for the base class once the log has
            // been answered.
            m_State = STATE.END;
        }

        //-----------------------------------------------------
        public override bool IsPlayerFirst()
        {
            return base.IsPlayerFirst();
        }

        /// <summary>
        /// Returning true unconditionally means the charge choice is never offered to the human
        /// player.
        /// </summary>
        public override bool IsPlayerCharge()
        {
            // プレイヤーが強制チャージ
            return true;
        }

        /// <summary>
        /// The battle opens directly in the main phase, whatever the base class would choose.
        /// </summary>
        public override StateInfo.PHASE GetStartPhase()
        {
            return StateInfo.PHASE.MAIN;
        }

        /// <summary>
        /// Becomes true only after the CHAPTER_END step has seen an END phase.
        /// </summary>
        public override bool IsTutorialDefeated()
        {
            return s_IsFinishChapter;
        }

        public override bool HasNextTutorial()
        {
            return false;
        }

        /// <summary>
        /// Builds a fixed mid-game board from the deck in its current order. card_index runs across
        /// all zones, so hand cards come first, then life, energy and battle-area cards. A deck
        /// shorter than 10 cards for the player or 9 for the opponent makes the list indexing
        /// throw.
        /// </summary>
        public override void SetUpPrepare()
        {
            // カードを決める
            List<CardInfo> card_list = m_AIPlayer.Deck.GetCard( CardInfo.POSITION.DECK );
            // Shared cursor into card_list across all the zone loops below, so no card is dealt
            // twice.
            int card_index = 0;

            // The human side gets all three energy cards rested and two characters. The opponent
            // gets its hero set to REST then MOVE, only energy slots 1 and 2 rested, and a single
            // character.
            if( m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY )
            {
                // エボルブは済んでいる
                m_AIPlayer.SetEvert( CardInfo.STATE.EVOLUTION , true );

                // ヒーローカード
                m_AIPlayer.HeroCard.SetState( CardInfo.STATE.MOVE , true );
                m_AIPlayer.HeroCard.Card.ChangeEvolution();

                // 手札
                for( int i = 0 ; i < PLAYER_HAND_NUM ; i++ )
                {
                    card_list[ card_index ].Position = CardInfo.POSITION.HAND;
                    m_AIPlayer.AppendListAndMove( m_AIPlayer.HandCard , card_list[ card_index ] );
                    card_index++;
                }

                // ライフポイント
                for( int i = 0 ; i < PLAYER_LIFE_NUM ; i++ )
                {
                    card_list[ card_index ].Position = CardInfo.POSITION.LIFE;
                    m_AIPlayer.AppendListAndMove( m_AIPlayer.LifeCard , card_list[ card_index ] );
                    card_index++;
                }

                // エナジー
                for( int i = 0 ; i < PLAYER_ENERGY_NUM ; i++ )
                {
                    card_list[ card_index ].Position = CardInfo.POSITION.ENERGY;
                    m_AIPlayer.AppendListAndMove( m_AIPlayer.EnergyCard , card_list[ card_index ] );
                    card_index++;
                }
                // エナジーを休息状態にする
                m_AIPlayer.EnergyCard[ 0 ].SetState( CardInfo.STATE.REST , true );
                m_AIPlayer.EnergyCard[ 1 ].SetState( CardInfo.STATE.REST , true );
                m_AIPlayer.EnergyCard[ 2 ].SetState( CardInfo.STATE.REST , true );

                // バトルエリア
                for( int i = 0 ; i < PLAYER_BATTLE_NUM ; i++ )
                {
                    // The check that follows needs the first character card to have at least three
                    // skills, because it reads SkillList[2] directly.
                    card_list[ card_index ].Position = CardInfo.POSITION.CHARACTER;
                    m_AIPlayer.AppendListAndMove( m_AIPlayer.CharacterCard , card_list[ card_index ] );
                    card_index++;
                }

                // 1枚目がATF設置状態ならオフにする
                if( m_AIPlayer.CharacterCard[ 0 ].SkillList[ 2 ].GetType() == typeof( Skill_NA_0129.Place ) )
                {
                    ((Skill_NA_0129.Place)m_AIPlayer.CharacterCard[ 0 ].SkillList[ 2 ]).AlreadyDone();
                }
            }
            else
            {
                // エボルブは済んでいる
                m_AIPlayer.SetEvert( CardInfo.STATE.EVOLUTION , true );

                // ヒーローカード
                m_AIPlayer.HeroCard.SetState( CardInfo.STATE.REST , true );
                // Applied after REST on the same hero, so both states are set on the opponent's
                // hero.
                m_AIPlayer.HeroCard.SetState( CardInfo.STATE.MOVE , true );
                m_AIPlayer.HeroCard.Card.ChangeEvolution();

                // 手札
                for( int i = 0 ; i < ENEMY_HAND_NUM ; i++ )
                {
                    card_list[ card_index ].Position = CardInfo.POSITION.HAND;
                    m_AIPlayer.AppendListAndMove( m_AIPlayer.HandCard , card_list[ card_index ] );
                    card_index++;
                }

                // ライフポイント
                for( int i = 0 ; i < ENEMY_LIFE_NUM ; i++ )
                {
                    card_list[ card_index ].Position = CardInfo.POSITION.LIFE;
                    m_AIPlayer.AppendListAndMove( m_AIPlayer.LifeCard , card_list[ card_index ] );
                    card_index++;
                }

                // エナジー
                for( int i = 0 ; i < ENEMY_ENERGY_NUM ; i++ )
                {
                    card_list[ card_index ].Position = CardInfo.POSITION.ENERGY;
                    m_AIPlayer.AppendListAndMove( m_AIPlayer.EnergyCard , card_list[ card_index ] );
                    card_index++;
                }
                // エナジーを休息状態にする
                m_AIPlayer.EnergyCard[ 1 ].SetState( CardInfo.STATE.REST , true );
                m_AIPlayer.EnergyCard[ 2 ].SetState( CardInfo.STATE.REST , true );

                // バトルエリア
                for( int i = 0 ; i < ENEMY_BATTLE_NUM ; i++ )
                {
                    card_list[ card_index ].Position = CardInfo.POSITION.CHARACTER;
                    m_AIPlayer.AppendListAndMove( m_AIPlayer.CharacterCard , card_list[ card_index ] );
                    card_index++;
                }
            }
        }

        //-----------------------------------------------------
        public override bool SetUpCommonTutorialStep( StateInfo.PHASE phase , int phase_state )
        {
            // チュートリアルのターンと同期してなければステップをリセットする
            if( s_MainTurn != TURN_STATE.PREPARE && s_MainTurn != (TURN_STATE)m_StateInfo.Turn )
            {
                // Restarts the step count when the battle's turn no longer matches the script's
                // turn. The PREPARE stage is exempt, so it can finish before the turn number is
                // checked.
                s_MainTurn = (TURN_STATE)m_StateInfo.Turn;
                s_MainStep = 0;
            }

            // Both flags compare against the values stored on the previous call, and the stored
            // values are then overwritten. The first call after Init therefore always reports a
            // new step and a new phase.
            bool is_init_step    = (m_MainPrevStep != s_MainStep);
            bool is_init_phase   = (m_MainPrevPhase != phase) || (m_MainPrevPhaseState != phase_state);
            m_MainPrevStep       = s_MainStep;
            m_MainPrevPhase      = phase;
            m_MainPrevPhaseState = phase_state;

            // Only the human side's checks run here. The opponent side is advanced from
            // TutorialLog instead, and the false return tells the caller this routine did nothing
            // for that side.
            if( m_AIPlayer.HeroCard.PlayerType == Defines.PLAYER.PLAY )
            {
                UpdateTutorialStep_Player( phase , phase_state , is_init_step , is_init_phase );
                return true;
            }

            return false;
        }

        public override bool SetUpCommonTutorialDialog( StateInfo.PHASE phase , int phase_state )
        {
            // The step is incremented before Open is called, so it advances whether or not the
            // dialog opens. The dialog's index, 2 to 6, follows the script order.
            switch( s_MainTurn )
            {
            case TURN_STATE.PREPARE:
                switch( (PREPARE_STEP)s_MainStep )
                {
                case PREPARE_STEP.TUTORIAL_1:
                    // レベルアップ前の手本モードの説明
                    if( phase == StateInfo.PHASE.PREPARE && phase_state == 22 )
                    {
                        // Moves to PREPARE_STEP.END, where UpdateTutorialStepPrepare_Player
                        // switches the script to TURN1.
                        s_MainStep++;
                        return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage , 2 , true );
                    }
                    break;
                }
            	break;
            case TURN_STATE.TURN1:
                switch( (TURN1_STEP)s_MainStep )
                {
                // Each TUTORIAL_* case waits for its phase and phase-state pair and then shows the
                // matching dialog. Non-matching calls leave the step unchanged.
                case TURN1_STEP.TUTORIAL_2:
                    if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
                    {	// 2: アタックの話
                        s_MainStep++;
                        return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage , 3 , true );
                    }
                    break;
                case TURN1_STEP.TUTORIAL_3:
                    // After the player has broken the flow, this dialog step is consumed without
                    // opening anything and false is returned.
                    if( m_IsBreakFlow )
                    {
                        s_MainStep++;
                    }
                    else if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
                    {	// 3: ブロッカーの話
                        s_MainStep++;
                        return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage , 4 , true );
                    }
                    break;
                case TURN1_STEP.TUTORIAL_4:
                    if( m_IsBreakFlow )
                    {
                        s_MainStep++;
                    }
                    else if( phase == StateInfo.PHASE.MAIN && phase_state == 3 )
                    {	// 4: バレットの話
                        s_MainStep++;
                        return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage , 5 , true );
                    }
                    break;
                case TURN1_STEP.TUTORIAL_5:
                    if( m_IsBreakFlow )
                    {
                        s_MainStep++;
                    }
                    else if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
                    {	// 5: ディフェンスの話
                        s_MainStep++;
                        return Field.Instance.m_TutorialDialog.Open( Setting.Instance.m_TutorialStage , 6 , true );
                    }
                    break;

                // These cases do nothing here. Their progress belongs to the player-side and
                // opponent-side handlers.
                case TURN1_STEP.ATTACK_2:
                	break;

                case TURN1_STEP.BLOCKER_2:
                	break;
                }
            	break;
            }

            return false;
        }

        //-------------------------------------------------
        // 思考トレース
        //-------------------------------------------------
        private void UpdateTutorialStep_Player( StateInfo.PHASE phase , int phase_state , bool init_step , bool init_phase )
        {
            // Dispatches on the shared turn. A turn value outside PREPARE and TURN1 falls through
            // with no effect.
            switch( s_MainTurn )
            {
            case TURN_STATE.PREPARE:
                UpdateTutorialStepPrepare_Player( phase , phase_state , init_step , init_phase );
            	break;
            case TURN_STATE.TURN1:
                UpdateTutorialStepTurn1_Player( phase , phase_state , init_step , init_phase );
            	break;
            }
        }

        /// <summary>
        /// Opponent-side counterpart, called from TutorialLog for every log this routine answers.
        /// </summary>
        private void UpdateTutorialStep_Enemy( PlayLogInfo log , SkillFlow skill_flow )
        {
            switch( s_MainTurn )
            {
            case TURN_STATE.PREPARE:
                UpdateTutorialStepPrepare_Enemy( log , skill_flow );
            	break;
            case TURN_STATE.TURN1:
                UpdateTutorialStepTurn1_Enemy( log , skill_flow );
            	break;
            }
        }

        /// <summary>
        /// TUTORIAL_1 waits for the dialog handler to bump the step. Once the step is END, this
        /// handler jumps to TURN1 step 0 on the next call, without waiting for the battle's turn
        /// counter.
        /// </summary>
        private void UpdateTutorialStepPrepare_Player( StateInfo.PHASE phase , int phase_state , bool init_step , bool init_phase )
        {
            PREPARE_STEP step = (PREPARE_STEP)s_MainStep;

            switch( step )
            {
            case PREPARE_STEP.TUTORIAL_1:
            	break;
            case PREPARE_STEP.END:
                // ターンを飛ばす
                s_MainTurn          = TURN_STATE.TURN1;
                s_MainStep          = 0;
            	break;
            }
        }

        /// <summary>
        /// Only the player-driven steps are handled here. TUTORIAL_* steps advance in the dialog
        /// handler and BLOCKER_* or DEFENSE_* steps advance in the opponent handler, so every step
        /// needs exactly one of the three handlers to move it on.
        /// </summary>
        private void UpdateTutorialStepTurn1_Player( StateInfo.PHASE phase , int phase_state , bool init_step , bool init_phase )
        {
            switch( (TURN1_STEP)s_MainStep )
            {
            // When the player attacks, the step advances whether or not the attack was the
            // expected one, and only m_IsBreakFlow records a deviation. Ending the turn instead
            // jumps straight to CHAPTER_END.
            case TURN1_STEP.ATTACK_1:
                if( phase == StateInfo.PHASE.BATTLE && phase_state == 16 )
                {	// 特定のアタッカーにのみアタックができる
                    // The expected attack is the player's hero attacking the opponent's hero. Any
                    // other attacker or target counts as a deviation.
                    if( m_AIPlayer.AttackCard != m_AIPlayer.HeroCard || m_AIPlayer.TargetCard != m_TargetPlayer.HeroCard )
                    {	// 違うアタッカーでアタックした
                        m_IsBreakFlow   = true;
                    }

                    // Removes every tutorial restriction flag from all listed cards on both sides
                    // before the next step.
                    ClearCardControlAll();
                    s_MainStep++;
                }
                else if( phase == StateInfo.PHASE.END )
                {	// 違うアタッカーでアタックしてターンエンドした
                    ClearCardControlAll();
                    s_MainStep      = (int)TURN1_STEP.CHAPTER_END;
                }
                break;
            case TURN1_STEP.BULLET_1:
                if( phase == StateInfo.PHASE.BATTLE && phase_state == 23 )
                {
                    // A total attack power other than exactly 25000 at this point marks the flow
                    // as broken, but the step still advances.
                    if( m_AIPlayer.AttackTotalPower != 25000 )
                    {	// 期待獲得パワーと違う動きをした
                        m_IsBreakFlow   = true;
                    }
                    ClearCardControlAll();
                    s_MainStep++;
                }
                break;
            case TURN1_STEP.ATTACK_2:
                if( phase == StateInfo.PHASE.BATTLE && phase_state == 16 )
                {	// バトルエリアのカードをアタックさせる
                    // The attacker is identified by its SysID string, compared exactly. Any other
                    // card breaks the flow.
                    if( m_AIPlayer.AttackCard.SysID != "132" )
                    {	// 違うカードでアタックした
                        m_IsBreakFlow   = true;
                    }

                    ClearCardControlAll();
                    s_MainStep++;
                }
                else if( phase == StateInfo.PHASE.END )
                {	// 違うアタッカーでアタックしてターンエンドした
                    ClearCardControlAll();
                    s_MainStep      = (int)TURN1_STEP.CHAPTER_END;
                }
                break;
            case TURN1_STEP.BLOCKER_2:
                // Advances without clearing card controls, unlike the other player steps.
                if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
                {	// ブロッカーの機能を確認
                    s_MainStep++;
                }
                break;
            case TURN1_STEP.BULLET_2:
                if( phase == StateInfo.PHASE.BATTLE && phase_state == 23 )
                {
                    ClearCardControlAll();
                    s_MainStep++;
                }
                break;
            case TURN1_STEP.ATTACK_N:
                // Attacks after the scripted ones are not checked at all. They only advance the
                // step, or jump to CHAPTER_END when the turn ends.
                if( phase == StateInfo.PHASE.BATTLE && phase_state == 16 )
                {
                    ClearCardControlAll();
                    s_MainStep++;
                }
                else if( phase == StateInfo.PHASE.END )
                {	// 違うアタッカーでアタックしてターンエンドした
                    ClearCardControlAll();
                    s_MainStep      = (int)TURN1_STEP.CHAPTER_END;
                }
                break;
            case TURN1_STEP.BLOCKER_N:
                if( phase == StateInfo.PHASE.BATTLE && phase_state == 20 )
                {	// ブロッカーの機能を確認
                    s_MainStep++;
                }
                break;
            case TURN1_STEP.BULLET_N:
                if( phase == StateInfo.PHASE.BATTLE && phase_state == 23 )
                {
                    ClearCardControlAll();
                    s_MainStep++;
                }
                break;

            case TURN1_STEP.END:
                // Sending the step back to BLOCKER_N makes the BLOCKER_N, BULLET_N, DEFENSE_N and
                // END steps run again for each further attack.
                if( phase == StateInfo.PHASE.BATTLE && phase_state == 16 )
                {	// バトルエリアのカードをアタックを確認
                    ClearCardControlAll();
                    // Any further attack loops back to BLOCKER_N, so the lesson repeats attacks
                    // until the player ends the turn.
                    s_MainStep      = (int)TURN1_STEP.BLOCKER_N;	// アタックを飛ばしてステップを戻す
                }
                else if( phase == StateInfo.PHASE.END )
                {	// 違うアタッカーでアタックしてターンエンドした
                    ClearCardControlAll();
                    s_MainStep      = (int)TURN1_STEP.CHAPTER_END;
                }
                break;

            case TURN1_STEP.CHAPTER_END:
                // The chapter counts as finished only on an END phase. Until then, other phases
                // leave the step at CHAPTER_END.
                if( phase == StateInfo.PHASE.END )
                {
                    // This is the only place the finished flag is set to true.
                    s_IsFinishChapter = true;
                }
                break;
            }
        }

        /// <summary>
        /// Nothing is scripted for the opponent during the prepare stage.
        /// </summary>
        private void UpdateTutorialStepPrepare_Enemy( PlayLogInfo log , SkillFlow skill_flow )
        {}

        /// <summary>
        /// Reads the phase from the battle state rather than from the log. It writes its answer
        /// into the log fields and the step, which TutorialLog then checks.
        /// </summary>
        private void UpdateTutorialStepTurn1_Enemy( PlayLogInfo log , SkillFlow skill_flow )
        {
            StateInfo.PHASE phase= m_StateInfo.Phase;
            int phase_state      = m_StateInfo.GetPhaseState();

            switch( (TURN1_STEP)s_MainStep )
            {
            case TURN1_STEP.BLOCKER_2:
            case TURN1_STEP.BLOCKER_N:
            case TURN1_STEP.BLOCKER_1:
                // At any other phase and state, the else branch still advances the step by one.
                // Every log handled during a BLOCKER step therefore moves the script on, whether a
                // block was decided or not.
                if( phase == StateInfo.PHASE.BATTLE && phase_state == 32 )
                {	// 攻撃対象がAIPlayerなら
                    // Candidates are the attacking side's hero and characters. Cards that are not
                    // the current attacker, and that this side's hero could not attack, are
                    // dropped.
                    List<CardInfo> target_list  = new List<CardInfo>();
                    target_list.Add( m_TargetPlayer.HeroCard );
                    target_list.AddRange( m_TargetPlayer.CharacterCard );
                    
                    // 攻撃対象にできるカードを絞る
                    target_list.RemoveAll( (info)=>{
                        if( info != m_TargetPlayer.AttackCard &&
                            !m_AIPlayer.HeroCard.IsAbleAttackTarget( m_TargetPlayer , m_AIPlayer , info ) )
                        {	// 相手のパワーが上回っていて攻撃対象でない
                            return true;
                        }
                        return false;
                    } );

                    // 狙われそうなカードを推測する
                    target_list.Sort( (x,y)=>{
                        // Sorts by power, highest first. For powers 5000 and 8000, the 8000 card
                        // becomes the guess.
                        return -x.Power.CompareTo( y.Power );
                    } );

                    // If no candidate remains, the guess falls back to the actual attacker, which
                    // then always triggers the block branch.
                    CardInfo enemy_attack_card  = (target_list.Count > 0) ? target_list[ 0 ] : m_TargetPlayer.AttackCard;

                    // A block is declared only when the real attacker is the card the guess
                    // picked. Otherwise the log records that no block is made.
                    if( m_TargetPlayer.AttackCard == enemy_attack_card )
                    {	// 自軍の代わりに攻撃が来たなら
                        // ブロッカーを持っているカードを探す
                        CardInfo blocker_card = m_AIPlayer.CharacterCard.Find( (info)=>{ return info.IsOwnBlockerSkill(); } );

                        // Param[0] and Param[1] give the blocker's zone and index, and Param[2] =
                        // 1 means block. Only the first character card that owns a blocker skill
                        // is used.
                        log.LogType     = PlayLogInfo.TYPE.BLOCKER_EXEC;
                        log.Param[ 2 ]  = 1;            // 防ぐ(アンチェック)
                        log.Param[ 0 ]  = (int)blocker_card.Position;
                        log.Param[ 1 ]  = blocker_card.PosIndex;
                        // Either branch advances the step exactly once per blocker decision.
                        s_MainStep++;
                    }
                    else
                    {	// 防がずにダメージを受けた
                        log.LogType     = PlayLogInfo.TYPE.BLOCKER_EXEC;
                        log.Param[ 2 ]  = 0;                        // 防がない(チェック)
                        s_MainStep++;
                    }
                }
                else
                {
                    s_MainStep++;
                }
                break;

            // need_power is the margin the defender must beat: attack total minus defender total
            // plus 1. For example, 25000 against 20000 gives 5001, while 20000 against 25000 gives
            // -4999, which needs no bullet.
            case TURN1_STEP.DEFENSE_2:
            case TURN1_STEP.DEFENSE_N:
            case TURN1_STEP.DEFENSE_1:
                // 必要な獲得パワー
                int need_power      = m_TargetPlayer.AttackTotalPower - m_TargetPlayer.TargetTotalPower + 1; 

                // AIPlayerの防御行動のみ検査されているので防御はできる
                CardInfo select_card= null;
                
                // 狙われているカードのバレットを取得する
                List<CardInfo> bullet_list  = new List<CardInfo>();
                // Hand cards that can serve as a bullet for this attack are sorted so that cards
                // reaching need_power come first. Within each group, cards closest to need_power
                // lead. With need 5001 and combo powers 3000, 6000 and 10000, the order becomes
                // 6000, 10000, 3000.
                bullet_list.AddRange( m_AIPlayer.HandCard.FindAll( (info)=>{ return info.IsPossibleBullet( m_AIPlayer , m_TargetPlayer.AttackCard , m_TargetPlayer.TargetCard ); } ) );
                bullet_list.Sort( (x,y)=>{ if( x.ComboPower < need_power && y.ComboPower >= need_power ){ return 1; } if( y.ComboPower < need_power && x.ComboPower >= need_power ){ return -1; } return Mathf.Abs( need_power - x.ComboPower ).CompareTo( Mathf.Abs( need_power - y.ComboPower ) ); } );

                // アタックの場合攻撃対象に攻撃できるキャラのバレットカードを集める
                if( IsDeadlyAttack( m_TargetPlayer , m_AIPlayer ) )
                {
                    // Character cards are added only when the attack would be deadly. They are
                    // appended after the sort, so they stay behind every hand card.
                    bullet_list.AddRange( m_AIPlayer.CharacterCard.FindAll( (info)=>{ return info.IsPossibleBullet( m_AIPlayer , m_TargetPlayer.AttackCard , m_TargetPlayer.TargetCard ); } ) );
                }

                // A bullet is considered only when the defender's hero is the target and the
                // attack would win or tie without one.
                if( need_power > 0 && m_TargetPlayer.TargetCard == m_AIPlayer.HeroCard )
                {
                    if( IsDeadlyAttack( m_TargetPlayer , m_AIPlayer ) )
                    {
                        // 負けるバトルか引き分けの場合は大きいバレットをかえして負ける
                        if( bullet_list.Count > 0 )
                        {
                            select_card     = bullet_list[ 0 ];
                        }
                    }
                    else
                    {
                        // Outside a deadly attack, a bullet is used only if the gap is at most
                        // 10000 and the greedy combo total within the selectable energy count can
                        // cover it.
                        if( need_power <= 10000 && need_power <= GetComboPower( bullet_list , m_AIPlayer.GetSelectableEnergyCount() ) )
                        {
                            // ゲイルで通るならそれを渡す
                            if( bullet_list.Count > 0 )
                            {
                                select_card = bullet_list[ 0 ];
                            }
                        }
                        // 通らないなら負ける
                    }
                }

                // When a bullet is chosen, the step is not advanced. The next log in this step
                // returns here and may add another bullet or end the defence.
                if( select_card != null )
                {
                    log.LogType     = PlayLogInfo.TYPE.DEFENSE_BULLET;
                    log.Param[ 0 ]  = (int)select_card.Position;
                    log.Param[ 1 ]  = select_card.PosIndex;
                    SetPayComboCostLog( log , select_card );
                    select_card.SetState( CardInfo.STATE.SELECT , true );
                }
                else
                {
                    // Finishing the defence is the only way this step moves on.
                    log.LogType = PlayLogInfo.TYPE.DEFENSE_END;
                    s_MainStep++;
                }
                break;
            }
        }

        // 支払うエナジーの設定
        protected bool SetPayCardCostLog( PlayLogInfo log , CardInfo card_info )
        {
            // Marks the energy cards the cost helper picks as flags on the log, replacing any
            // earlier flags. Returns false only when none were picked and the card's total cost is
            // nonzero.
            List<int> energy_list   = m_AIPlayer.GetPayCostCardList( m_AIPlayer.EnergyCard , card_info );

            log.ClearFlag();
            foreach( int index in energy_list )
            {
                log.SetFlag( index , true );
            }

            return ( (energy_list.Count > 0) || (card_info.CostColor.TotalCost == 0) );
        }

        // 支払うエナジーの設定
        protected bool SetPayComboCostLog( PlayLogInfo log , CardInfo card_info )
        {
            // Same as SetPayCardCostLog, but passes true to the helper and checks ComboCost, so
            // the flags describe payment for the card's combo cost.
            List<int> energy_list   = m_AIPlayer.GetPayCostCardList( m_AIPlayer.EnergyCard , card_info , true );

            log.ClearFlag();
            foreach( int index in energy_list )
            {
                log.SetFlag( index , true );
            }

            return ( (energy_list.Count > 0) || (card_info.ComboCost == 0) );
        }

        // 負け確アタック判定
        protected bool IsDeadlyAttack( Player attack_player , Player target_player )
        {
            // The attack is deadly only when three checks pass: the target is a leader card, the
            // attacker's Strike is at least the defender's remaining life count, and attack power
            // is at least target power. Strike 3 against 3 life cards, at 25000 against 25000,
            // counts as deadly, because ties go to the attacker.
            CardInfo attack_card= attack_player.AttackCard;
            CardInfo target_card= attack_player.TargetCard;

            if( !target_card.IsLeaderCard() )
            {
                return false;
            }

            // Any false check returns early, so the power comparison runs only for hits on a
            // leader that could end the game.
            if( attack_card.Strike < target_player.LifeCard.Count )
            {
                return false;
            }

            int attack_power= attack_player.AttackTotalPower;
            int target_power= attack_player.TargetTotalPower;

            if( attack_power >= target_power )
            {
                return true;
            }

            return false;
        }


        //-------------------------------------------------
        // 一番高いコンボのパワーを取得する
        protected int GetComboPower( List<CardInfo> card_list , int cost_limit = -1 )
        {
            // Works on a copy, so the caller's list keeps its order.
            List<CardInfo> count_list   = new List<CardInfo>( card_list );

            int combo_power = 0;

            // Greedy ranking by power per cost using integer division. The +1 keeps zero-cost
            // cards from dividing by zero. For example, 6000 at cost 0 scores 6000, 10000 at cost
            // 2 scores 3333, and 8000 at cost 2 scores 2666.
            count_list.Sort( (x,y)=>{ return -(x.ComboPower/(x.ComboCost+1)).CompareTo( y.ComboPower/(y.ComboCost+1) ); } );

            foreach( CardInfo card_info in count_list )
            {
                // A negative cost_limit means no budget. Otherwise cards are taken in rank order
                // and any card costing more than the remaining budget is skipped. With a budget of
                // 3 and the cards above, it takes 6000 and then 10000 (budget left 1), skips 8000,
                // and returns 16000.
                if( cost_limit >= 0 )
                {
                    if( card_info.ComboCost > cost_limit )
                    {	// 支払えない
                        continue;
                    }
                    cost_limit  -= card_info.ComboCost;
                }

                combo_power += card_info.ComboPower;
            }

            return combo_power;
        }

        //-------------------------------------------------
        // カードの選択と攻撃を制御する
        protected void SetCardControl( CardInfo card_info , bool control_enable )
        {
            // スキルが使えない
            card_info.SetState( CardInfo.STATE.TU_NON_ATTACK    , !control_enable );	// アタック不可
            // control_enable true clears all five tutorial restriction flags, and false sets them.
            // The flags are therefore the inverse of the argument.
            card_info.SetState( CardInfo.STATE.TU_NON_TARGET    , !control_enable );	// アタック対象にならない
            card_info.SetState( CardInfo.STATE.TU_NON_SELECT    , !control_enable );	// 選択不可
            card_info.SetState( CardInfo.STATE.TU_NON_BULLET    , !control_enable );	// バレットを使用不可
            card_info.SetState( CardInfo.STATE.TU_NON_PLACE     , !control_enable );	// 設置物を使用不可
        }

        // リスト内のカードの攻撃を制御する
        protected void SetCardControl( List<CardInfo> card_list , bool control_enable )
        {
            // Applies the same flag setting to each card in turn. An empty list changes nothing.
            foreach( CardInfo card_info in card_list )
            {
                SetCardControl( card_info , control_enable );
            }
        }

        // 全カードの攻撃を制御する
        protected void SetCardControlAll( bool control_enable )
        {
            // Covers hero, hand, energy, character, bullet and drop cards of both sides. Life
            // cards and cards still in the deck are not touched.
            List<CardInfo> alldeck_list = new List<CardInfo>();

            alldeck_list.Add( m_AIPlayer.HeroCard );
            alldeck_list.AddRange( m_AIPlayer.HandCard );
            alldeck_list.AddRange( m_AIPlayer.EnergyCard );
            alldeck_list.AddRange( m_AIPlayer.CharacterCard );
            alldeck_list.AddRange( m_AIPlayer.BulletCard );
            alldeck_list.AddRange( m_AIPlayer.DropCard );

            alldeck_list.Add( m_TargetPlayer.HeroCard );
            alldeck_list.AddRange( m_TargetPlayer.HandCard );
            alldeck_list.AddRange( m_TargetPlayer.EnergyCard );
            alldeck_list.AddRange( m_TargetPlayer.CharacterCard );
            alldeck_list.AddRange( m_TargetPlayer.BulletCard );
            alldeck_list.AddRange( m_TargetPlayer.DropCard );

            SetCardControl( alldeck_list , control_enable );
        }

        // リスト内のカード以外を制御する
        protected void SetCardControlExcept( List<CardInfo> except_list , bool control_enable )
        {
            List<CardInfo> alldeck_list = new List<CardInfo>();

            alldeck_list.Add( m_AIPlayer.HeroCard );
            alldeck_list.AddRange( m_AIPlayer.HandCard );
            alldeck_list.AddRange( m_AIPlayer.EnergyCard );
            alldeck_list.AddRange( m_AIPlayer.CharacterCard );
            alldeck_list.AddRange( m_AIPlayer.BulletCard );
            alldeck_list.AddRange( m_AIPlayer.DropCard );

            alldeck_list.Add( m_TargetPlayer.HeroCard );
            alldeck_list.AddRange( m_TargetPlayer.HandCard );
            alldeck_list.AddRange( m_TargetPlayer.EnergyCard );
            alldeck_list.AddRange( m_TargetPlayer.CharacterCard );
            alldeck_list.AddRange( m_TargetPlayer.BulletCard );
            alldeck_list.AddRange( m_TargetPlayer.DropCard );

            // Cards are excluded by matching UID, not by reference. Each card is checked against
            // the whole except_list.
            alldeck_list.RemoveAll( (info)=>{ return ( except_list.Find( (info2)=>{ return info.UID == info2.UID; } ) != null ); } );

            SetCardControl( alldeck_list , control_enable );
        }

        // カードの制御を解除する
        protected void ClearCardControl( CardInfo card_info )
        {
            // スキルが使えるようになる
            card_info.SetState( CardInfo.STATE.TU_NON_ATTACK    , false );
            // Clears the same five flags that SetCardControl sets, so a card ends up with no
            // tutorial restriction.
            card_info.SetState( CardInfo.STATE.TU_NON_TARGET    , false );
            card_info.SetState( CardInfo.STATE.TU_NON_SELECT    , false );
            card_info.SetState( CardInfo.STATE.TU_NON_BULLET    , false );
            card_info.SetState( CardInfo.STATE.TU_NON_PLACE     , false );
        }

        // リスト内のカードの制御を解除する
        protected void ClearCardControl( List<CardInfo> card_list )
        {
            // Clears each card in turn. An empty list changes nothing.
            foreach( CardInfo card_info in card_list )
            {
                ClearCardControl( card_info );
            }
        }

        // 全カードの制御を解除する
        protected void ClearCardControlAll()
        {
            // Gathers the same zones as SetCardControlAll, so restrictions on life or deck cards
            // would not be cleared here.
            List<CardInfo> alldeck_list = new List<CardInfo>();

            alldeck_list.Add( m_AIPlayer.HeroCard );
            alldeck_list.AddRange( m_AIPlayer.HandCard );
            alldeck_list.AddRange( m_AIPlayer.EnergyCard );
            alldeck_list.AddRange( m_AIPlayer.CharacterCard );
            alldeck_list.AddRange( m_AIPlayer.BulletCard );
            alldeck_list.AddRange( m_AIPlayer.DropCard );

            alldeck_list.Add( m_TargetPlayer.HeroCard );
            alldeck_list.AddRange( m_TargetPlayer.HandCard );
            alldeck_list.AddRange( m_TargetPlayer.EnergyCard );
            alldeck_list.AddRange( m_TargetPlayer.CharacterCard );
            alldeck_list.AddRange( m_TargetPlayer.BulletCard );
            alldeck_list.AddRange( m_TargetPlayer.DropCard );

            ClearCardControl( alldeck_list );
        }
    }
}
