/*
 * Sets up three skills of one card. Attack and Evolution only pass fixed numbers to the shared
 * DefaultAttack and DefaultEvolution bases. Activated is a battle-phase skill that moves one hand
 * card to energy and then raises battle power by 10000. Its Update steps through FADE,
 * HAND_ENERGY, UP_PARAM and EXEC and then returns to NONE, so it can be used again in the same
 * battle, with m_ContinueCnt adding up each boost. Stop removes every counted boost at once, and
 * it is reached through Reset, through a Start made while running, or through BattleEndCheck when
 * an IsExecute check fails.
 */
using System;

namespace Battle.Skill_0668
{
    /// <summary>
    /// 攻撃スキル
    /// </summary>
    public class Attack : DefaultAttack
    {
        #region define
        /// <summary>初期処理パラメータ</summary>
        private const int DRAW_PARAM = 1;               // カードを引く枚数

        private const int POWER_UP_PARAM = 5000;        // 攻撃時に増えるパワー
        #endregion

        /// <summary>
        /// 生成処理
        /// </summary>
        public static SkillBase Create()
        {
            Attack attack = new Attack();
            // The arguments are one card drawn to the hand and +5000 power with no target type, in
            // the order DefaultAttack.SetParam expects.
            attack.SetParam(
                DRAW_PARAM,
                POWER_UP_PARAM,
                DefaultAttack.TARGET_TYPE.NONE,
                0,
                DefaultAttack.DRAW_TYPE.HAND
            );
            return attack;
        }
    }

    /// <summary>
    /// 起動能力
    /// </summary>
    public class Activated : SkillBase
    {
        #region define
        /// <summary>初期処理パラメータ</summary>
        private const int POWER_UP_PARAM = 10000;           // パワーを増加させる値

        /// <summary>パラメータ取得用</summary>
        public enum SKILL_PARAM_0668 : int
        {
            /// <summary>
            /// This is the PlayLogInfo.Param slot for the chosen hand card. The writer in Update
            /// and the reader in Start must use the same slot, or a replay would move a different
            /// card.
            /// </summary>
            SELECT_HAND_INDEX = 3,
        }
        #endregion

        /// <summary>状態</summary>
        private enum STATE
        {
            NONE = 0,
            FADE,                           // 効果処理用の演出
            HAND_ENERGY,                    // 手札からエネルギー
            UP_PARAM,                       // パワーアップ
            EXEC,                           // 実行処理
        }

        private STATE m_State;                      // 現在の状態

        // 効果に必要な変数
        private Player m_CurrentPlayer;             // 処理を行っているプレイヤー
        private Player m_TargetPlayer;              // 対象となっているプレイヤー
        /// <summary>
        /// Counts the +10000 boosts applied in the current battle. Stop removes POWER_UP_PARAM once
        /// for each.
        /// </summary>
        private int m_ContinueCnt;                  // 効果を実行している回数

        // 効果に必要な処理
        private HandToEnergy m_HandToEnergy = new HandToEnergy();  // 手札からエネルギーに送る処理


        /// <summary>
        /// 生成処理からスキル生成
        /// </summary>
        public static SkillBase Create()
        {
            return new Activated();
        }

        /// <summary>
        /// スキルタイプ
        /// </summary>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_BATTLE;
        }

        /// <summary>
        /// スキルエフェクトの再生
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(
                EffectManager.EFFECT.SKILL_EXEC,
                Card.gameObject,
                Card.GetCardEffectRot()
            );
        }

        /// <summary>
        /// スキルエフェクトが再生中かどうか
        /// </summary>
        public override bool IsPlayEffect()
        {
            return false;
        }

        /// <summary>
        /// スキルが実行中か
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE) { return true; }

            return false;
        }

        /// <summary>
        /// スキルが実行可能か
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                // Every failed check calls BattleEndCheck first, so boosts from an earlier use are
                // undone once the battle is over.
                if (!IsEnableSkill(current_player, target_player))
                {
                    // バトル終了判定
                    BattleEndCheck(state_info, current_player);

                    return SetReady(false);
                }

                // バトルフェイズか
                if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    // バトル終了判定
                    BattleEndCheck(state_info, current_player);

                    // Only the BATTLE and DEFENSE phases pass this check; the following turn
                    // checks decide which side may act.
                    return SetReady(false);
                }
                else
                {
                    // バトルフェイズか防御フェイズのターンの指定
                    if (state_info.Phase != StateInfo.PHASE.DEFENSE)
                    {
                        // 現在のターンの指定
                        if (!IsCurrentTurn(state_info, current_player))
                        {
                            // バトル終了判定
                            BattleEndCheck(state_info, current_player);

                            // Outside DEFENSE the turn must belong to current_player. In DEFENSE
                            // the same check is made with target_player.
                            return SetReady(false);
                        }
                    }
                    else
                    {
                        // 現在の防御のターンの指定
                        if (!IsCurrentTurn(state_info, target_player))
                        {
                            // バトル終了判定
                            BattleEndCheck(state_info, current_player);

                            return SetReady(false);
                        }
                    }
                }

                // ヒーローカードにセットされていない場合は行えない
                if (Info.Position != CardInfo.POSITION.HERO)
                {
                    // バトル終了判定
                    BattleEndCheck(state_info, current_player);

                    // Only a card in the HERO position can use this skill.
                    return SetReady(false);
                }

                // 手札が0枚なら無効
                if (current_player.HandCard.Count < 1)
                {
                    // バトル終了判定
                    BattleEndCheck(state_info, current_player);

                    // HAND_ENERGY needs at least one hand card to move, so an empty hand makes the
                    // skill not ready.
                    return SetReady(false);
                }

                return SetReady(true);
            }

            // While the skill is running it reports not ready, and BattleEndCheck is not called
            // from this path.
            return SetReady(false);
        }

        /// <summary>
        /// スキルを開始する
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // The players are saved even on a failed Start, because Stop uses them to reverse the
            // boosts.
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;

            if (m_State == STATE.NONE)
            {
                PlayLogInfo = log;

                // 自分の時は入力
                bool is_play_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

                // 処理の初期化
                if (!is_play_log)
                {
                    // On the replaying side, the index from the log is set before StartFlow, so
                    // the flow moves the recorded card instead of asking for input.
                    m_HandToEnergy.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0668.SELECT_HAND_INDEX];
                }

                // The second argument tells the flow whether the local player chooses the card.
                m_HandToEnergy.StartFlow(null, is_play_log);
                m_State = STATE.FADE;

                // Clearing ready keeps the skill from being offered again while it runs.
                SetReady(false);

                return true;
            }

            // 実行中にスキルを発動できない
            Stop();
            // A Start made while running calls Stop, which removes every boost counted so far and
            // resets the state to NONE.
            return false;
        }

        /// <summary>
        /// スキル更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool end = false;

            switch (m_State)
            {
                case STATE.FADE:
                    // フェードイン
                    Field.Instance.m_FieldUI.FadeIn(0.4f);
                    // FADE lasts one Update call. The hand-to-energy flow is polled from the next
                    // call on.
                    m_State = STATE.HAND_ENERGY;

                    break; // FADE

                case STATE.HAND_ENERGY:
                    // UpdateFlow is called on every Update, and the state stays HAND_ENERGY until
                    // it returns true.
                    if (m_HandToEnergy.UpdateFlow(Info, current_player))
                    {
                        // 演出を戻す
                        Field.Instance.m_FieldUI.FadeOut(null, 0.0f);

                        // プレイログ
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            // Only the choosing side writes the index, and only after the flow
                            // ends, so the log holds the final pick that the other side reads in
                            // Start.
                            PlayLogInfo.Param[(int)SKILL_PARAM_0668.SELECT_HAND_INDEX] = m_HandToEnergy.m_SelectHandIndex;
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                        m_State = STATE.UP_PARAM;
                    }

                    break; // HAND_ENERGY

                case STATE.UP_PARAM:

                    // バトル中のカードのパワーを増やす
                    BattleFieldPowerUp(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM);
                    // The count goes up only after the boost is applied. Two uses in one battle
                    // give +20000, and Stop undoes both.
                    m_ContinueCnt++;

                    // EXEC takes one more Update before the skill reports that it has ended.
                    m_State = STATE.EXEC;

                    break;

                case STATE.EXEC:
                    // m_State returns to NONE, so the skill can be used again in the same battle.
                    m_State = STATE.NONE;

                    // Returning true tells the caller the skill has finished this use. The boost
                    // remains until Stop.
                    end = true;
                    break; // EXEC
            }

            return end; // スキル終了
        }

        /// <summary>
        /// スキルを停止する
        /// </summary>
        public override void Stop()
        {
            // 増やした分のパワーを戻す
            for (int i = 0; i < m_ContinueCnt; ++i)
            {
                // For example, m_ContinueCnt = 2 calls BattleFieldPowerDown twice, removing 10000
                // each time.
                BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM);
            }
            // Clearing the count makes a second Stop, for example Reset right after Stop, remove
            // nothing more.
            m_ContinueCnt = 0;

            // Stop also clears ready, so the skill is not offered until IsExecute checks it again.
            SetReady(false);

            m_State = STATE.NONE;
        }

        /// <summary>
        /// スキルをリセットする
        /// </summary>
        public override void Reset()
        {
            Stop();
        }
        #region プライベート関数

        /// <summary>
        /// バトル終了判定
        /// </summary>
        private void BattleEndCheck(StateInfo state_info, Player current_player)
        {
            // バトル期間内なら終了判定
            if (m_ContinueCnt > 0)
            {
                // Stop runs only when some boost is counted and IsCurrentBattlePhase returns true
                // for current_player.
                if (IsCurrentBattlePhase(state_info, current_player))
                {
                    // 停止
                    Stop();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// 進化
    /// </summary>
    public class Evolution : DefaultEvolution
    {
        #region define
        /// <summary>初期処理パラメータ</summary>
        private const int LIFE_BORDER = 2;              // Lifeの基準値

        /// <summary>ドロー処理用パラメータ</summary>
        private static readonly DrawParam[] DRAW_PARAM =
        {
            new DrawParam(1, DefaultEvolution.TYPE.HAND),
            new DrawParam(2, DefaultEvolution.TYPE.ENERGY)
        };
        #endregion

        /// <summary>
        /// 生成処理
        /// </summary>
        public static SkillBase Create()
        {
            Evolution evolution = new Evolution();
            // The List constructor copies the static array, so the base gets its own list of
            // draws: 1 card to the hand and 2 to energy, with a life value of 2.
            evolution.SetParam(
                LIFE_BORDER,
                new System.Collections.Generic.List<DrawParam>(DRAW_PARAM)
            );
            return evolution;
        }
    }
}
