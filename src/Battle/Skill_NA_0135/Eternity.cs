/*
 * One-shot eternity skill: IsExecute reports it ready only until Start has run once, Start just
 * sets the flag, and Update finishes on its first call.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_NA_0135
    {
        public class Eternity : SkillBase
        {
            //-------------------------------------------------------------------------
            // メンバー(instance)
            //-------------------------------------------------------------------------
            private bool m_IsExecute;
            //-------------------------------------------------------------------------
            // static関数
            //-------------------------------------------------------------------------
            public static SkillBase Create()
            {
                return new Eternity();
            }
            //-------------------------------------------------------------------------
            // プロパティ
            //-------------------------------------------------------------------------
            public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ETERNITY; }
            //-------------------------------------------------------------------------
            // 演出
            public override bool IsPlayEffect() { return true; }
            // 演出
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
            }
            //-------------------------------------------------------------------------
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                return (m_IsExecute == false);
            }
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                m_IsExecute = true;
                // Start always succeeds without a state check, because the flag alone blocks a
                // second run.
                return true;
            }
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                // There is no per-frame work, so the skill completes on its first Update.
                return true;
            }

        }
    }
}
