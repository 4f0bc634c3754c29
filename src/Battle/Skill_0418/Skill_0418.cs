/*
 * Holds two skills for one card. The automatic skill works only while its card is in the HERO
 * position. It tracks, in ExecutedList, the current player's characters whose CharaID contains
 * TARGET_CARD_CHARAID, and gives a matching card that arrives while no boost has started this turn
 * a 5000 field power-up. IsExecute registers arrivals and spots entries that need work. Start
 * moves entries between EXE_STATE values, takes power back from boosted cards, and picks the card
 * to boost, which Update then boosts. The evolution skill only passes fixed parameters to
 * DefaultEvolution.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Skill_0418
{
    public class Automatic : SkillBase
    {
        /// <summary>
        /// Per-entry stage: UP_PARAM waits for a boost, RUN holds one, END is tracked without a
        /// boost, and DELETE is removed at the end of Start.
        /// </summary>
        private enum EXE_STATE
        {
            NONE,
            UP_PARAM,
            RUN,
            END,
            DELETE,
        }

        /// <summary>
        /// Skill-wide boost stage. IsExecute puts it back to NONE at turn end, which is what lets a
        /// new arrival be queued for a boost again.
        /// </summary>
        private enum STATE
        {
            NONE,
            UP_PARAM,
            UP_WAITING,
        }

        private const string TARGET_CARD_CHARAID = "シャンパ";
        /// <summary>
        /// Added by Update and taken off again in Start.
        /// </summary>
        private const int UP_PARAM = 5000;
        private STATE m_State;
        /// <summary>
        /// Turn of the first pass that found the card in HERO; zero means that pass has not
        /// happened yet.
        /// </summary>
        private int m_PlaceTurn;
        private Player m_CurrentPlayer;
        private CardInfo m_TargetCard;
        /// <summary>
        /// Set in IsExecute once the skill is disabled; it tells Start to strip every boost and
        /// empty ExecutedList.
        /// </summary>
        private bool m_IsClear;
        /// <summary>
        /// Kept because Start gets no state info but must check the phase.
        /// </summary>
        private StateInfo m_StateInfo;

        public static SkillBase Create()
        {
            return new Automatic();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        public override bool IsPlayEffect()
        {
            return m_State == STATE.UP_PARAM;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f));
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            m_StateInfo = state_info;

            // A disabled skill still asks to run at turn end while entries remain, so Start can
            // undo boosts. For example, one RUN entry left at turn end makes m_IsClear true.
            if (!IsEnableSkill(current_player, target_player))
            {
                m_IsClear = ExecutedList.Count > 0 && IsEndTurn(this.StateInfo);
                return m_IsClear;
            }
            m_IsClear = false;

            if (IsEndTurn(state_info)) { m_State = STATE.NONE; }

            if (Info.Position == CardInfo.POSITION.HERO)
            {
                // The first pass records matches already on the field as END, so they are watched
                // for exits but never boosted, and it asks for no Start.
                if (m_PlaceTurn == 0)
                {
                    m_PlaceTurn = state_info.Turn;
                    for (var idx = 0; idx < current_player.CharacterCard.Count; idx++)
                    {
                        if (!CardTable.IsContainChar(current_player.CharacterCard[idx].CharaID, TARGET_CARD_CHARAID)) { continue; }

                        ExecutedInfo exec = new ExecutedInfo();
                        exec.State = (int)EXE_STATE.END;
                        exec.CardInfo = current_player.CharacterCard[idx];
                        ExecutedList.Add(exec);
                    }
                    return false;
                }

                for (var idx = 0; idx < current_player.CharacterCard.Count; idx++)
                {
                    CardInfo chara = current_player.CharacterCard[idx];
                    if (!CardTable.IsContainChar(chara.CharaID, TARGET_CARD_CHARAID)) { continue; }

                    bool isRegistered = false;
                    for (var execIdx = 0; execIdx < ExecutedList.Count; execIdx++)
                    {
                        if (chara.UID == ExecutedList[execIdx].CardInfo.UID)
                        {
                            isRegistered = true;
                            break;
                        }
                    }

                    // Only one new match is registered per call, and the rest are found by later
                    // calls. It gets UP_PARAM only while m_State is NONE.
                    if (!isRegistered)
                    {
                        ExecutedInfo exec = new ExecutedInfo();
                        exec.State = m_State == STATE.NONE ? (int)EXE_STATE.UP_PARAM : (int)EXE_STATE.END;
                        exec.CardInfo = chara;
                        ExecutedList.Add(exec);
                        return true;
                    }
                }
            }

            // Start is needed when an entry waits for its boost, a boosted entry reaches the end
            // phase or leaves, or a tracked entry leaves. Any position other than CHARACTER or
            // BULLET counts as having left.
            for (var idx = 0; idx < ExecutedList.Count; idx++)
            {
                CardInfo.POSITION pos = ExecutedList[idx].CardInfo.Position;
                bool isExit = pos != CardInfo.POSITION.CHARACTER && pos != CardInfo.POSITION.BULLET;

                switch (ExecutedList[idx].State)
                {
                    case (int)EXE_STATE.UP_PARAM:
                        return true;

                    case (int)EXE_STATE.RUN:
                        if (state_info.Phase == StateInfo.PHASE.END) { return true; }
                        if (isExit) { return true; }
                        break;

                    case (int)EXE_STATE.END:
                        if (isExit) { return true; }
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Makes three passes in order: settle RUN and END entries, promote the first UP_PARAM
        /// entry, then drop DELETE entries. Removing last keeps the earlier indices valid, and
        /// walking backwards stops a removal from skipping the next entry.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            for (var idx = 0; idx < ExecutedList.Count; idx++)
            {
                ExecutedInfo exec = ExecutedList[idx];
                bool isExit = exec.CardInfo.Position != CardInfo.POSITION.CHARACTER && exec.CardInfo.Position != CardInfo.POSITION.BULLET;

                if (exec.State == (int)EXE_STATE.RUN)
                {
                    // A boosted card loses its 5000 on exit, at the end phase or on clear. A card
                    // still on the field drops to END, e.g. RUN at the end phase becomes END, so
                    // it stays tracked without a second boost.
                    if (isExit || m_StateInfo.Phase == StateInfo.PHASE.END || m_IsClear)
                    {
                        this.CommonFieldPowerDown(m_CurrentPlayer, UP_PARAM, exec.CardInfo.Card, false);
                        exec.State = isExit ? (int)EXE_STATE.DELETE : (int)EXE_STATE.END;
                    }
                }
                else if (exec.State == (int)EXE_STATE.END)
                {
                    if (isExit)
                    {
                        exec.State = (int)EXE_STATE.DELETE;
                    }
                }
            }

            // On clear the list is emptied after the power-downs above, and no boost starts.
            if (m_IsClear)
            {
                ExecutedList.Clear();
                return false;
            }

            // Only the first waiting entry is promoted, and it becomes the card Update boosts.
            for (var idx = 0; idx < ExecutedList.Count; idx++)
            {
                if (ExecutedList[idx].State == (int)EXE_STATE.UP_PARAM)
                {
                    ExecutedList[idx].State = (int)EXE_STATE.RUN;
                    m_State = STATE.UP_PARAM;
                    m_TargetCard = ExecutedList[idx].CardInfo;
                    break;
                }
            }

            for (var idx = ExecutedList.Count - 1; idx >= 0; idx--)
            {
                if (ExecutedList[idx].State == (int)EXE_STATE.DELETE)
                {
                    ExecutedList.Remove(ExecutedList[idx]);
                }
            }

            // False after a cleanup-only pass, including while a boost sits in UP_WAITING, so
            // Update does not run again.
            return m_State == STATE.UP_PARAM;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                // The boost is applied once; UP_WAITING then reports finished on each later Update
                // until the turn-end reset.
                case STATE.UP_PARAM:
                    this.CommonFieldPowerUp(m_CurrentPlayer, UP_PARAM, m_TargetCard.Card);
                    m_State = STATE.UP_WAITING;
                    break;

                case STATE.UP_WAITING:
                    ret = true;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Only RUN entries count as boosted.
        /// </summary>
        public override bool IsPowerUpTarget(CardInfo info)
        {
            return IsExecutedListTarget(info, (int)EXE_STATE.RUN);
        }
    }

    public class Evolution : DefaultEvolution
    {
        private const int DRAW_NUM = 1;
        private const int LIFE_BORDER = 3;

        /// <summary>
        /// Passes LIFE_BORDER 3, DRAW_NUM 1 and TYPE.HAND to DefaultEvolution's setup.
        /// </summary>
        public static SkillBase Create()
        {
            Evolution skill = new Evolution();
            skill.SetParam(LIFE_BORDER, DRAW_NUM, TYPE.HAND);
            return skill;
        }
    }
}
