/*
 * Runs a main-phase activated skill in two steps: first the HandToEnergy flow, then the
 * TargetCharaToBreak flow over opposing characters whose cost is 1 or less. IsExecute arms the
 * skill during the current player's main phase when their hand is not empty. Start loads the log
 * and launches the hand flow, and Update walks through FADE, HAND_ENERGY, CHARA_BREAK and EXEC.
 * The playing side writes both choices into one PlayLogInfo and adds it once, while the other side
 * reads the same slots from the received log to preset each flow.
 */
using UnityEngine;
using System;
using Battle;

namespace Battle.Skill_0051
{
    /// <summary>
    /// 発動スキル
    /// </summary>
    public class Activated : SkillBase
    {
        // パラメータ
        public enum SKILL_PARAM_0051
        {
            /// <summary>
            /// PlayLogInfo.Param slots: 3 holds the chosen hand index, and 4 holds the chosen
            /// opposing character index, or -1 when no character qualified.
            /// </summary>
            SELECT_HAND_INDEX         = 3,
            SELECT_CHARACTER_INDEX      = 4,
        }

        // 相手キャラカードのレベル引数
        private const int LEVEL_BORDER = 1;

        private HandToEnergy m_HandToEnergy = new HandToEnergy();
        private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

        private STATE m_State;

        /// <summary>
        /// Turn on which the skill was armed. While the skill is running, IsExecute refuses on that
        /// same turn.
        /// </summary>
        private int m_ExecTurn;
        private Card m_SelectCard;
        private StateInfo m_StateInfo;

        enum STATE
        {
            NONE = 0,
            FADE,           // 選択前フェード
            HAND_ENERGY,    // 選択中
            CHARA_BREAK,    // 相手キャラ破壊選択
            EXEC,           // 実行中
        }

        /// <summary>
        /// インスタンス生成
        /// </summary>
        public static SkillBase Create()
        {
            return new Activated();
        }

        /// <summary>
        /// スキルタイプ取得
        /// </summary>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        /// <summary>
        /// スロウエフェクトを再生
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot());
        }

        public override bool IsPlayEffect()
        {
            return false;
        }

        /// <summary>
        /// 実行中かどうか
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            // Any state other than NONE counts as running, including the final EXEC wait for the
            // fade.
            if (m_State != STATE.NONE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 実行できるかどうか
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                // Each outcome passes through SetReady, and its return value becomes the result.
                if (state_info.Phase != StateInfo.PHASE.MAIN) return SetReady(false);
                if (!IsCurrentTurn(state_info, current_player)) return SetReady(false);
                if (current_player.HandCard.Count > 0)
                {
                    m_ExecTurn = state_info.Turn;
                    m_StateInfo = state_info;
                    return SetReady(true);
                }
                else
                {
                    return SetReady(false);
                }
            }
            else
            {
                // While already running, the check fails on the turn the skill was armed and
                // passes on any other turn.
                if (m_ExecTurn == state_info.Turn) return SetReady(false);
                return true;
            }
        }

        /// <summary>
        /// 開始時処理
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                this.PlayLogInfo = log;
                bool is_playing_player = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                // On the replaying side, the hand index is taken from slot 3 of the supplied log
                // and preset on the flow before it starts.
                if (!is_playing_player)
                {
                    m_HandToEnergy.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0051.SELECT_HAND_INDEX];
                }
                m_HandToEnergy.StartFlow(null, is_playing_player);
                m_State = STATE.FADE;
                SetReady(false);

                return true;
            }
            Stop();
            return false;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;

            switch (m_State)
            {
                case STATE.FADE:
                    // The fade-in is started once and the state moves on immediately, since
                    // HAND_ENERGY does not wait for it.
                    Field.Instance.m_FieldUI.FadeIn(0.4f);
                    m_State = STATE.HAND_ENERGY;
                    break;
                case STATE.HAND_ENERGY:
                    if (m_HandToEnergy.UpdateFlow(Info, current_player))
                    {
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0051.SELECT_HAND_INDEX] = m_HandToEnergy.m_SelectHandIndex;
                        }

                        // Negative costs are clamped to 0 before the comparison. For costs 0, 1
                        // and 3, the first two are raised to the BattleTop layer, the third is
                        // dimmed, and num ends at 2.
                        int num = 0;
                        for(int i = 0; i < target_player.CharacterCard.Count; ++i)
                        {
                            if (Math.Max(0, target_player.CharacterCard[i].Cost) <= LEVEL_BORDER)
                            {
                                target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                ++num;
                            }
                            else
                            {
                                target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
                            }
                        }
                        if (num > 0)
                        {
                            // The replaying side presets index 0 of the break flow from slot 4.
                            // The border passed in is the same one used by the filter above.
                            bool is_playing_player = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                            if (!is_playing_player)
                            {
                                m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0051.SELECT_CHARACTER_INDEX];
                            }
                            m_TargetCharaToBreak.StartFlow(is_playing_player, LEVEL_BORDER, false, this.StateInfo.IsBattleChange);
                            m_State = STATE.CHARA_BREAK;
                        }
                        else
                        {
                            // With no eligible character, slot 4 is set to -1 and the log is added
                            // here instead of after CHARA_BREAK.
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0051.SELECT_CHARACTER_INDEX] = -1;
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }
                            Field.Instance.m_FieldUI.FadeOut();
                            m_State = STATE.EXEC;
                        }
                    }
                    break;
                case STATE.CHARA_BREAK:
                    if (m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player))
                    {
                        // Only the playing side writes slot 4 and adds the finished log, which
                        // carries both choices.
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0051.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                            PlayLog.Instance.AddLog(this.PlayLogInfo);
                        }
                        Field.Instance.m_FieldUI.FadeOut();
                        m_State = STATE.EXEC;
                    }
                    break;
                case STATE.EXEC:        // 実行中
                    // Cleanup waits until the fade has ended. It then restores every opposing
                    // character to the Default layer and clears DIM, undoing the marking done in
                    // HAND_ENERGY.
                    if (!Field.Instance.m_FieldUI.IsFadeActive())
                    {
                        for (int i = 0; i < target_player.CharacterCard.Count; ++i)
                        {
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                            target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                        }

                        result = true;
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// 停止処理
        /// </summary>
        public override void Stop()
        {
            // Returning to NONE makes IsRunning false and lets IsExecute arm the skill again.
            m_State = STATE.NONE;
            m_SelectCard = null;
        }

        /// <summary>
        /// リセット処理
        /// </summary>
        public override void Reset()
        {
            Stop();
        }
    }
}
