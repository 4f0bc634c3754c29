/*
 * Configures an attack skill on DefaultAttack that draws 2 cards to the energy area and no target,
 * and narrows when it fires: the hero's color value must be "2" and the holder must have at most
 * LIFE_BORDER life cards. Two flags stop the check from repeating while an attack is being
 * handled.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Battle.Skill_0234
{
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM = 2; // カードを引く数
        private const int POWER_UP_PARAM = 0;
        private const int LIFE_BORDER = 3; //ライフがこの値以下なら発動

        private bool m_IsAttackDone = false;
        private bool m_IsExecute = false;
        /// <summary>
        /// インスタンスを作成します.
        /// </summary>
        /// <returns> インスタンス.</returns>
        public static SkillBase Create()
        {
            Attack skill = new Attack();

            skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.NONE, 0, DefaultAttack.DRAW_TYPE.ENERGY);

            return skill;
        }

        /// <summary>
        /// 実行出来るか.
        /// </summary>
        /// <param name="state_info">状態情報.</param>
        /// <param name="current_player">カード保持者プレイヤー.</param>
        /// <param name="target_player">対戦プレイヤー.</param>
        /// <returns>実行出来るならtrue.</returns>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // m_IsAttackDone is set before the hero and life tests, so a failed test is not
            // rechecked at once; 3 life cards pass and 4 do not.
            if (m_DefState == DEF_STATE.NONE && !m_IsAttackDone)
            {
                if (!IsExecuteAttackSkill(state_info, current_player))
                {
                    return false;
                }

                m_IsAttackDone = true;

                // HERO の色を確認
                if (current_player.HeroCard.Color != "2")
                {
                    return false;
                }

                // ライフの枚数が3枚以下であるか
                if (current_player.LifeCard.Count > LIFE_BORDER)
                {
                    return false;
                }

                m_IsExecute = true;

                return true;
            }
            else if (m_DefState == DEF_STATE.NONE && m_IsExecute)
            {
                // 自身が場から離れた場合は何もせず終了
                if (IsEffectExitPos(Info))
                {
                    Stop();

                    return false;
                }

                return true;
            }

            if (!IsCurrentBattlePhase(state_info, current_player))
            {
                return false;
            }
            else if (m_DefState == DEF_STATE.NONE)
            {
                m_IsAttackDone = false;
                m_IsExecute = false;

                return false;
            }

            return true;
        }

        /// <summary>
        /// スキル効果停止.
        /// </summary>
        public override void Stop()
        {
            m_IsAttackDone = false;
            m_IsExecute = false;

            base.Stop();
        }

        /// <summary>
        /// AI用スキル評価データ計算.
        /// </summary>
        /// <param name="ai_player">処理プレイヤー.</param>
        /// <param name="target_player">対戦相手プレイヤー.</param>
        /// <param name="data">評価データ構造体.</param>
        public override void AutoSkillEvaluationData(Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data)
        {
            // The AI rates the card 3 points higher when the life condition already holds.
            if (ai_player.LifeCard.Count <= LIFE_BORDER)
            {
                data.card_point += 3f;
            }
        }
    }
}
