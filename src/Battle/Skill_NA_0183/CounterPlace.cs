/*
 * Implements an APPEAR-type counter skill that drops the last character in the opponent's
 * CharacterCard list. It triggers when the hero's Color is "1" and that character's OriginalPower
 * is at most 20000. IsExecute stores the target index and Update uses it, so the opponent's
 * character list must not change between those calls. Before the drop, every skill on the target
 * is reset and told SetEvertInfo.
 */
using UnityEngine;

namespace Battle.Skill_NA_0183
{
    public class CounterPlace : DefaultCounterBase
    {
        private const int BATTLE_DROP = 1;

        private enum STATE
        {
            NONE,
            DROP_CHARA,
            DROP_CHARA_WAIT,
            END,
        }
        private STATE m_State = STATE.NONE;

        private int m_TargetIndex;
        private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();

        public CounterPlace()
        {
        }
        public override COUNTER_TYPE GetCounterType()
        {
            return (COUNTER_TYPE.APPEAR);
        }
        public static SkillBase Create()
        {
            return (new CounterPlace());
        }

        public override bool IsPlayEffect()
        {
            return (true);
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (current_player.HeroCard.Color != "1")
            {
                return (false);
            }

            // Example: three opposing characters give index 2, while an empty list gives -1 and no
            // trigger.
            m_TargetIndex = target_player.CharacterCard.Count - 1;
            if (m_TargetIndex < 0)
            {
                return (false);
            }
            // A power of exactly 20000 still qualifies; 20001 does not.
            if (target_player.CharacterCard[m_TargetIndex].OriginalPower > 20000)
            {
                return (false);
            }

            return (true);
        }
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                PlayLogInfo = log;

                m_State = STATE.DROP_CHARA;
                return (true);
            }
            return (false);
        }
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.DROP_CHARA:
                    // The target's skills are reset and told SetEvertInfo before the drop flow
                    // starts. For the Skill_NA_0182 automatic skill, this makes its next rise in
                    // selectable energy clear the baseline instead of triggering.
                    foreach (SkillBase skill in target_player.CharacterCard[m_TargetIndex].SkillList)
                    {
                        skill.Reset();
                        skill.SetEvertInfo();
                    }

                    m_TargetCharaToDrop.m_SelectCharaIndex[0] = m_TargetIndex;
                    m_TargetCharaToDrop.StartFlow(false, BATTLE_DROP, false, StateInfo.IsBattleChange, false);

                    m_State = STATE.DROP_CHARA_WAIT;
                    break;

                case STATE.DROP_CHARA_WAIT:
                    if (m_TargetCharaToDrop.UpdateFlow(Card.Info, current_player, target_player))
                    {
                        m_State = STATE.END;
                    }
                    break;

                // Returns to NONE on its own, so the counter can start again without an outside
                // Reset.
                case STATE.END:
                    m_State = STATE.NONE;
                    is_end = true;
                    break;
            }

            return (is_end);
        }
    }
}
