/*
 * Runs an activated main-phase skill as a state machine that advances one step per Update call.
 * IsExecute arms it on the owner's own main-phase turn when some hand card contains
 * TARGET_CHARA_ID. Start then begins discarding such a card through HandToDrop. Update fades in,
 * draws one card and waits for the hand to settle. It then lets one opposing character of cost
 * LEVEL_BORDER or less be broken through TargetCharaToBreak, and finally fades out and cleans up.
 * Choices travel through PlayLogInfo.Param: the local player's picks are written back and logged,
 * while other logs are replayed from Param. SetAILog pre-fills those picks for an AI player, and
 * GetEvaluationDataList scores each breakable target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0480
{
    /// <summary>
    /// Once Start succeeds, IsRunning stays true until Stop sets m_State back to NONE. Update
    /// signals completion by returning true in EXEC but never resets m_State itself.
    /// </summary>
    public class Activated : SkillBase
    {
        /// <summary>
        /// Update moves through these states in declaration order, one per call at most. The
        /// exception is MOVE_WAIT, which goes straight to EXEC when no opposing character
        /// qualifies.
        /// </summary>
        private enum STATE
        {
            NONE = 0,
            FADE,                      //フェードイン
            HANDE_TO_DROP,             // 手札を捨てる
            DRAW,                      //ドロー
            MOVE_WAIT,                 //移動待ち
            CHARA_DROP,                // キャラを捨てる
            EXEC,                      //終了
        }
        /// <summary>
        /// Slots in PlayLogInfo.Param that carry the discarded hand position and the broken
        /// character's position. The local run writes them, and a replay reads them from the same
        /// places.
        /// </summary>
        public enum SKILL_PARAM_0480
        {
            SELECT_HAND_INDEX = 3,      // 手札選択
            SELECT_CHARACTER_INDEX = 4, // キャラ選択
        };

        /// <summary>
        /// The cost ceiling is inclusive: a Cost 3 character can be targeted, while a Cost 4 one is
        /// dimmed instead. The same limit filters AI scoring and AI target choice.
        /// </summary>
        private  const int LEVEL_BORDER = 3;
        /// <summary>
        /// Passed to TargetCharaToBreak.StartFlow as the break count. Only slot 0 of
        /// m_SelectCharaIndex is ever loaded, logged or checked here.
        /// </summary>
        private const int BREAK_NUM = 1;      // ブレイク枚数

        private STATE m_State = STATE.NONE;
        /// <summary>
        /// Turn on which the skill was last armed. While the skill is running, IsExecute compares
        /// it with the current turn.
        /// </summary>
        private int m_ExecTurn;
        /// <summary>
        /// Matched with CardTable.IsContainChar both to allow activation and, through
        /// HandToDrop.CharaID, to restrict which hand card may be discarded.
        /// </summary>
        private readonly string TARGET_CHARA_ID = "メタルクウラ";
        /// <summary>
        /// Kept for the skill's lifetime. Its m_SelectHandIndex is the hand-off point between Param
        /// and the discard flow in both directions.
        /// </summary>
        private HandToDrop m_HandToDrop = new HandToDrop();
        /// <summary>
        /// Kept for the skill's lifetime. m_SelectCharaIndex[0] carries the character choice
        /// between Param and the break flow.
        /// </summary>
        private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

        //--------------------------------------------------------------------
        /**
         * @brief       コンストラクタ
         */
        public Activated()
        {
        }
        /// <summary>
        /// Returns a fresh instance, so each skill owner has its own m_State and sub-flows.
        /// </summary>
        public static SkillBase Create()
        {
            return new Skill_0480.Activated();
        }

        //--------------------------------------------------------------------
        /**
         * @brief       スキル種別の取得
         */
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        //--------------------------------------------------------------------
        /**
         * @brief		スキルエフェクトの再生
         */
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0.0f);
        }

        public override bool IsPlayEffect()
        {
            return false;
        }

        //--------------------------------------------------------------------
        /**
         * @brief       バトルフロー更新
         */
        public override bool IsRunning(Player current_player, Player target_player)
        {
            // Every state other than NONE counts as running, including EXEC after Update has
            // already returned true.
            return m_State != STATE.NONE;
        }

        //--------------------------------------------------------------------
        /**
         * @brief		スキルの発動条件
         */
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // 未発動状態

            if (m_State == STATE.NONE)
            {
             
                // メインフェイズでなければ、発動しない
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    // Each rejection returns the result of SetReady(false) rather than a literal
                    // false.
                    return SetReady(false);
                }

                // 現在のターンが自分のターンで無ければ発動しない
                if (!this.IsCurrentTurn(state_info, current_player))
                {
                    return SetReady(false);
                }

                // スキルが有効かチェック
                if(!IsEnableSkill(current_player,target_player))
                {
                    // This rejection returns false without calling SetReady, so any ready flag set
                    // earlier is left as it was.
                    return false;
                }

                // Arms on the first hand card whose CharaID contains TARGET_CHARA_ID. An empty
                // hand, or one with no match, falls through to SetReady(false).
                for (int i = 0; i < current_player.HandCard.Count; i++)
                {
                    if (CardTable.IsContainChar(current_player.HandCard[i].CharaID, TARGET_CHARA_ID))
                    {
                        // Recorded so the running branch below can refuse activation again within
                        // the same turn.
                        m_ExecTurn = state_info.Turn;
                        return SetReady(true);
                    }
                }

                return SetReady(false);
            }

            // 発動状態
            else
            {
                // While running, the arming turn yields SetReady(false). Any other turn returns
                // true directly without touching the ready flag.
                if (m_ExecTurn == state_info.Turn )
                {
                    return SetReady(false);
                }

                return true;
            }
        }
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                // Must be assigned before SetAILog, because SetAILog writes into this.PlayLogInfo
                // rather than into its log parameter. Update later mutates this same object.
                this.PlayLogInfo = log;
                
                // AIのログ書き換え
                this.SetAILog(current_player, target_player, log);

                //自分のプレーヤーの追加ログだったら
                bool is_run = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                // When IsPlayPlayerLog is false, the discard position is taken from Param. This
                // lets HandToDrop reproduce the recorded choice.
                if (!is_run)
                {
                    // 選択した手札を取得
                    m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_HAND_INDEX];
                }
               
               
                // スキル開始設定
                m_HandToDrop.TargetType = HandToDrop.TARGET.CHARA;
                // Sets TargetType to CHARA with CharaID set to TARGET_CHARA_ID, the same name that
                // IsExecute required to be in the hand.
                m_HandToDrop.CharaID = TARGET_CHARA_ID;
                m_HandToDrop.StartFlow(is_run);

                // FADE is Update's entry state. Readiness is cleared at the same time, so the
                // skill is not offered again while it runs.
                m_State = STATE.FADE;
                this.SetReady(false);        // 発動待機解除

                return true;
            }

            // 発動状態ならフロー終了
            this.Stop();
            // Calling Start on a skill that is already running stops it and reports false.
            return false;
        }
        // フェード更新
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            // ret stays false in every state except EXEC, and even there only once the fade is no
            // longer active.
            bool ret = false;

            switch (m_State)
            {
                case STATE.FADE:
                    // フェードイン
                    Field.Instance.m_FieldUI.FadeIn();
                    // The fade-in takes a single Update call. HandToDrop was already started in
                    // Start, so polling can begin on the next call.
                    m_State = STATE.HANDE_TO_DROP;

                    break;

                case STATE.HANDE_TO_DROP:
                    // Polled each call until UpdateFlow reports that the discard is complete.
                    if (m_HandToDrop.UpdateFlow(this.Info, current_player))
                    {
                        // Only the local run writes the final discard position back. It is added
                        // to the log later, together with the character choice.
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            // 更新された、選択した手札を取得
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                        }
                        m_State = STATE.DRAW;
                    }
                    break;

                // Exactly one card is drawn. Every hand card is then renumbered so PosIndex runs
                // from 0 to Count-1 and PosNum equals the new count. For example, a 4-card hand
                // becomes 5 cards with indices 0 to 4.
                case STATE.DRAW:
                    //デッキから山札をドロー
                         current_player.Deck.Draw(current_player.HandCard, 1);

                    for (int i = 0; i < current_player.HandCard.Count; i++)
                    {
                        current_player.HandCard[i].PosIndex = i;
                        current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                        current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);       // ドロー時は関数で管理しないので
                        // MOVE is set on every hand card, so MOVE_WAIT waits until none of them
                        // reports MOVE any longer.
                        current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                    }

                    // デックUI
                    Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType);

                    //ドローして山札が切れたら反則
                    if (phase.CheckDeckOut(current_player, target_player))
                    {
                        // On a deck-out, the local player's log is closed with
                        // SELECT_CHARACTER_INDEX -1 and added at once. The state still moves on to
                        // MOVE_WAIT below.
                        if(PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_CHARACTER_INDEX] = -1;
                            PlayLog.Instance.AddLog(this.PlayLogInfo);
                        }
                        
                    }
                    // Reached whether or not a deck-out occurred.
                    m_State = STATE.MOVE_WAIT;

                    break;

                case STATE.MOVE_WAIT:
                    bool is_move = false;
                    // is_move becomes true as soon as any hand card still has MOVE. In that case
                    // the state is checked again on the next call.
                    for (int i = 0; i < current_player.HandCard.Count; i++)
                    {
                        if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
                        {
                            is_move = true;
                            break;
                        }
                    }

                    // 移動が終わったら相手キャラの選択へ
                    if(!is_move)
                    {
                        // q counts opposing characters with Cost at or below LEVEL_BORDER. Those
                        // are raised to the BattleTop layer and the others are dimmed. For
                        // example, costs 2, 5 and 3 give q = 2, with the cost-5 card dimmed.
                        int q = 0;
                        for (int chara = 0; chara < target_player.CharacterCard.Count; chara++)
                        {
                            if (target_player.CharacterCard[chara].Cost <= LEVEL_BORDER)
                            {
                                target_player.CharacterCard[chara].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                q++;
                            }
                            else
                            {
                                target_player.CharacterCard[chara].SetState(CardInfo.STATE.DIM, true);
                            }
                        }

                        // With at least one target, the break flow starts. Otherwise -1 is
                        // recorded, the log is added for the local run, and the skill fades out
                        // directly.
                        if (q > 0)
                        {
                            // 自分のプレーヤーの追加ログだったら
                            bool is_run = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                            // On replay, the recorded character position is loaded into slot 0
                            // before StartFlow runs.
                            if (!is_run)
                            {
                                // 選択したキャラカードを取得
                                m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_CHARACTER_INDEX];

                            }
                      

                            // スキル開始設定
                            m_TargetCharaToBreak.StartFlow(is_run, BREAK_NUM,false,this.StateInfo.IsBattleChange);
                            m_State = STATE.CHARA_DROP;
                        }
                        else
                        {
                            // -1 is written to Param for both kinds of run, but only the local run
                            // adds the log.
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_CHARACTER_INDEX] = -1;

                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }
  
                            // フェードアウト
                            Field.Instance.m_FieldUI.FadeOut(null,0);
                            m_State = STATE.EXEC;
                        }
                    }
                    break;

                case STATE.CHARA_DROP:
                    // When the break flow completes, the local run copies slot 0 into Param and
                    // adds the log. This is the only AddLog on this path.
                    if (this.m_TargetCharaToBreak.UpdateFlow(this.Info, current_player, target_player))
                    {
                        // 自分のプレーヤーの追加ログであれば
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            // 更新された、選択したキャラカードを取得
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                            PlayLog.Instance.AddLog(this.PlayLogInfo);
                        }
                        // フェードアウト後にレイヤーを戻す
                        Field.Instance.m_FieldUI.FadeOut( delegate () {

                            // Runs in the fade-out callback, reading slot 0 at that moment. Only
                            // when a character was chosen are all cards in the opponent's drop
                            // pile reset to the Default layer.
                            if(m_TargetCharaToBreak.m_SelectCharaIndex[0] != -1)
                            {
                                for (int chara = 0; chara < target_player.DropCard.Count; chara++)
                                {
                                    target_player.DropCard[chara].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                }
                            }
                     
                        },0.0f);

                        // EXEC is entered immediately. Cleanup there waits until the fade is no
                        // longer active.
                        m_State = STATE.EXEC;
                    }
                    break;
                case STATE.EXEC:
                    // After the fade ends, every remaining opposing character is put back on the
                    // Default layer and has DIM cleared, whichever branch led here.
                    if (!Field.Instance.m_FieldUI.IsFadeActive())
                    {
                        // 相手はフラグを消す
                        for (int chara = 0; chara < target_player.CharacterCard.Count; chara++)
                        {
                            target_player.CharacterCard[chara].Card.SetLayer(LayerMask.NameToLayer("Default"));
                            target_player.CharacterCard[chara].SetState(CardInfo.STATE.DIM, false);
                        }
                        ret = true;
                    }
                    break;
            }

            return ret;
        }

        //--------------------------------------------------------------------
        /**
         * @brief       スキルの停止
         */
        public override void Stop()
        {
             // Resets only the state. m_ExecTurn and the sub-flow fields keep their values until
             // they are next overwritten.
             m_State = STATE.NONE;   
        }
        //--------------------------------------------------------------------
        /**
         * @brief       スキルのリセット
         */
        public override void Reset()
        {
            this.Stop();
        }
        public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList(Player ai_player, Player target_player, bool is_last)
        {
            // Produces one candidate per opposing character with Cost at or below LEVEL_BORDER
            // that is not BREAK_DONE. An empty list means there is no target.
            List<ThinkingRoutineBase.EvaluationData> ret = new List<ThinkingRoutineBase.EvaluationData>();
            for (int chara = 0; chara < target_player.CharacterCard.Count; chara++)
            {
                // コストが3以下ならブレイクしてもよい
                if (target_player.CharacterCard[chara].Cost <= LEVEL_BORDER 
                    && !target_player.CharacterCard[chara].IsState(CardInfo.STATE.BREAK_DONE))
                {
                    ThinkingRoutineBase.EvaluationData work = new ThinkingRoutineBase.EvaluationData();
                    work.SetDefault(ai_player);
                    work.hand_num   = ai_player.HandCard.Count - 1;
                    // Score weights are chosen by the AI player's own life count and looked up
                    // again for each candidate.
                    CommonScoreData score_data = Field.Instance.m_MissionData.GetCommonScore(ai_player.LifeCard.Count);
                    // Power is counted in thousands and multiplied by battle_power_score, then the
                    // flat battle_num and break scores are added. For example, power 5000 with
                    // battle_power_score 2 adds 10 before the flat terms.
                    work.break_point        += (target_player.CharacterCard[chara].Power / (float)1000) * score_data.battle_power_score;
                    work.break_point        += score_data.battle_num_score;
                    work.break_point        += score_data.break_score;
                    // Every candidate receives the same fixed card_point of 5, whichever character
                    // it targets.
                    work.card_point         += 5;

                    ret.Add(work);
                }
            }
            return ret;
        }

        // ログ情報
        private void SetAILog(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Acts only when the log belongs to current_player and that player is AI. Otherwise
            // Param is left exactly as received.
            bool is_player = (log.LogStateInfo.PlayPlayerID == current_player.Info.ID);
            if (!(is_player && current_player.IsAI())) { return; }

            // -- 自分の手札を捨てる

            for (int i = 0; i < current_player.HandCard.Count; i++)
            {
                // The first hand card whose SysID equals "488" is chosen for the discard, ahead of
                // any other match.
                if(current_player.HandCard[i].SysID == "488")
                {
                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_HAND_INDEX] = current_player.HandCard[i].PosIndex;
                    break;
                }
            }
            // The fallback runs only while the discard slot still reads 0. It takes the first hand
            // card whose CharaID contains TARGET_CHARA_ID.
            if (this.PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_HAND_INDEX] == 0)
            {
                for (int i = 0; i < current_player.HandCard.Count; i++)
                {
                    if (CardTable.IsContainChar(current_player.HandCard[i].CharaID, TARGET_CHARA_ID))
                    {
                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_HAND_INDEX] = current_player.HandCard[i].PosIndex;
                        break;
                    }
                }
            }

            // -- 相手のキャラカードを捨てる（パワー）

            float max_power_num = 0;
            // Two passes are made. The first finds the highest score among breakable targets, and
            // the second records the PosIndex of the first character with exactly that score.
            int target_num = 0;
            CommonScoreData common = Field.Instance.m_MissionData.GetCommonScore(current_player.LifeCard.Count);
            for (int i = 0; i < target_player.CharacterCard.Count; i++)
            {
                if (target_player.CharacterCard[i].Cost <= LEVEL_BORDER
                    && !target_player.CharacterCard[i].IsState(CardInfo.STATE.BREAK_DONE))
                {
                    PlayerCardScoreData score_data = Field.Instance.m_MissionData.GetPlayerCardScore(target_player.CharacterCard[i].SysID);
                    // The score is power divided by 1000, times battle_power_score, plus the
                    // card's reference_score. For example, power 3000, weight 1.5 and reference 2
                    // give 6.5.
                    float set_power = (target_player.CharacterCard[i].Power / (float)1000) * common.battle_power_score;
                    set_power       += score_data.reference_score;

                    // max_power_num starts at 0. If every score is negative, no character equals
                    // it and SELECT_CHARACTER_INDEX is left unchanged.
                    if (set_power > max_power_num)
                    {
                        max_power_num = set_power;
                    }
                }
            }
            for (int i = 0; i < target_player.CharacterCard.Count; i++)
            {
                if (target_player.CharacterCard[i].Cost <= LEVEL_BORDER
                    && !target_player.CharacterCard[i].IsState(CardInfo.STATE.BREAK_DONE))
                {
                    PlayerCardScoreData score_data = Field.Instance.m_MissionData.GetPlayerCardScore(target_player.CharacterCard[i].SysID);
                    float set_power = (target_player.CharacterCard[i].Power / (float)1000) * common.battle_power_score;
                    set_power       += score_data.reference_score;

                    // The score is recomputed from the same inputs as in the first pass. Ties go
                    // to the earliest character in CharacterCard order.
                    if (set_power == max_power_num)
                    {
                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0480.SELECT_CHARACTER_INDEX] = target_player.CharacterCard[i].PosIndex;
                        break;
                    }
                }
            }
        }
    }
}
