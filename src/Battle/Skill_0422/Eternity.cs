/*
 * Keeps a 2000-power boost on each of the owner's character and bullet cards that pass
 * CardTable.IsFeatureMogina, while this card is enabled and at the hero position. Each such card's
 * ExecutedList entry moves from UP_PARAM to EXEC in Start and to RUN in Update. When the card
 * leaves those positions, BattleFieldPowerDown takes the boost back. IsExecute sets m_IsClear and
 * m_StateInfo for the following Start, so the two must run in that order. Once the skill is
 * disabled or leaves the hero position, Start removes every boost and empties the list.
 */
namespace Battle.Skill_0422
{
    public class Eternity : SkillBase
    {
        // Param
        private const int UP_PARAM = 2000;

        /// <summary>
        /// The scans do not check NONE or END, and DELETE entries are removed at the end of Start.
        /// </summary>
        private enum EXE_STATE
        {
            NONE,
            UP_PARAM,
            EXEC,
            RUN,
            END,
            DELETE
        }

        private enum STATE
        {
            NONE,
            CHECK,
            UP_PARAM
        }

        private STATE m_State = STATE.NONE;
        private Player m_CurrentPlayer;
        private CardInfo m_TargetCard;
        private bool m_IsClear = false;
        private StateInfo m_StateInfo;
        /// <summary>
        /// Start sets this only when it promotes cards to EXEC, and every IsExecute clears it.
        /// </summary>
        private bool m_IsPlayEffect;

        public Eternity()
        {
        }

        public static SkillBase Create()
        {
            return new Eternity();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ETERNITY;
        }

        public override bool IsPlayEffect()
        {
            return m_IsPlayEffect;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), 0.0f);
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            m_StateInfo = state_info;
            m_IsPlayEffect = false;

            // Returns true only when there are entries to clean up, so that Start can undo their
            // boosts.
            if (!IsEnableSkill(current_player, target_player))
            {
                m_IsClear = ExecutedList.Count > 0;
                return m_IsClear;
            }
            if (Info.Position != CardInfo.POSITION.HERO)
            {
                m_IsClear = ExecutedList.Count > 0;
                return m_IsClear;
            }

            m_IsClear = false;
            bool result = false;

            // Registers new qualifying cards; a card already listed, in any state, is not added
            // twice.
            for (int i = 0; i < current_player.CharacterCard.Count; i++)
            {
                if (CheckExecutedList(current_player.CharacterCard[i], (int)EXE_STATE.UP_PARAM))
                {
                    result = true;
                }
            }
            for (int i = 0; i < current_player.BulletCard.Count; i++)
            {
                if (CheckExecutedList(current_player.BulletCard[i], (int)EXE_STATE.UP_PARAM))
                {
                    result = true;
                }
            }
            if (result)
            {
                Debug.LogWarning("IsExecute true");
            }
            if (result)
            {
                return true;
            }

            // With no new cards, the skill still executes for entries waiting to run, or for RUN
            // cards that left the field and need their boost removed.
            for (int i = 0; i < ExecutedList.Count; i++)
            {
                switch (ExecutedList[i].State)
                {
                    case (int)EXE_STATE.UP_PARAM:
                        Debug.LogWarning("IsExecute true");
                        return true;
                    case (int)EXE_STATE.EXEC:
                        Debug.LogWarning("IsExecute true");
                        return true;
                    case (int)EXE_STATE.RUN:
                        if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER
                            && ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
                        {
                            return true;
                        }
                        break;
                    default:
                        break;
                }
            }

            return false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            Debug.LogWarning("Eternity_Start");

            for (int i = 0; i < ExecutedList.Count; i++)
            {
                if (ExecutedList[i].State == (int)EXE_STATE.RUN)
                {
                    bool check = false;
                    if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER
                        && ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
                    {
                        check = true;
                    }

                    // Example: a RUN card now outside CHARACTER and BULLET loses 2000 and becomes
                    // DELETE. While clearing, a RUN card still in place loses 2000 and becomes END
                    // before the list is emptied.
                    if (check || m_IsClear)
                    {
                        BattleFieldPowerDown(m_StateInfo, current_player, target_player,
                            UP_PARAM, ExecutedList[i].CardInfo.Card, false);
                        ExecutedList[i].State = check ? (int)EXE_STATE.DELETE : (int)EXE_STATE.END;
                    }
                }
            }

            // Clearing empties the whole list, including entries that were never boosted, and
            // returns false.
            if (m_IsClear)
            {
                ExecutedList.Clear();
                return false;
            }

            bool isHit = false;

            // 発動チェック
            for (int i = 0; i < ExecutedList.Count; i++)
            {
                if (ExecutedList[i].State == (int)EXE_STATE.UP_PARAM)
                {
                    ExecutedList[i].State = (int)EXE_STATE.EXEC;
                    isHit = true;
                }
            }

            if (isHit)
            {
                m_IsPlayEffect = true;
                m_State = STATE.CHECK;
            }

            // The loop walks backwards so that Remove does not skip entries.
            for (int i = ExecutedList.Count - 1; i >= 0; i--)
            {
                if (ExecutedList[i].State == (int)EXE_STATE.DELETE)
                {
                    ExecutedList.Remove(ExecutedList[i]);
                }
            }

            return m_State == STATE.CHECK;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool isEnd = false;

            switch (m_State)
            {
                // Boosts one card per two Update calls. With two EXEC cards, calls 1 and 3 pick
                // them, calls 2 and 4 boost them, call 5 finds none and sets NONE, and call 6
                // returns true.
                case STATE.CHECK:
                    m_TargetCard = null;
                    for (int i = 0; i < ExecutedList.Count; i++)
                    {
                        if (ExecutedList[i].State == (int)EXE_STATE.EXEC)
                        {
                            // RUN marks the card as boosted for the later leave and clear checks
                            // in IsExecute and Start.
                            ExecutedList[i].State = (int)EXE_STATE.RUN;
                            m_TargetCard = ExecutedList[i].CardInfo;
                            break;
                        }
                    }

                    m_State = m_TargetCard != null ? STATE.UP_PARAM : STATE.NONE;
                    break;
                case STATE.UP_PARAM:
                    BattleFieldPowerUp(m_StateInfo, current_player,
                        target_player, UP_PARAM, m_TargetCard.Card);
                    m_State = STATE.CHECK;
                    break;
                case STATE.NONE:
                    isEnd = true;
                    break;
            }

            return isEnd;
        }

        /// <summary>
        /// Adds an entry only for unlisted cards that pass IsFeatureMogina and sit at CHARACTER or
        /// BULLET. Returns true only when it added one.
        /// </summary>
        private bool CheckExecutedList(CardInfo info, int exe_state)
        {
            if (CardTable.IsFeatureMogina(info.FeatureID))
            {
                if (info.Position == CardInfo.POSITION.CHARACTER ||
                    info.Position == CardInfo.POSITION.BULLET)
                {
                    bool isMatch = false;

                    for (int i = 0; i < ExecutedList.Count; i++)
                    {
                        if (info.UID == ExecutedList[i].CardInfo.UID)
                        {
                            isMatch = true;
                            break;
                        }
                    }

                    if (!isMatch)
                    {
                        SkillBase.ExecutedInfo setInfo = new SkillBase.ExecutedInfo();
                        setInfo.State = exe_state;
                        setInfo.CardInfo = info;

                        ExecutedList.Add(setInfo);

                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Passes the RUN state to IsExecutedListTarget, so only cards picked by Update's CHECK
        /// step are matched.
        /// </summary>
        public override bool IsPowerUpTarget(CardInfo info)
        {
            return IsExecutedListTarget(info, (int)EXE_STATE.RUN);
        }
    }
}
