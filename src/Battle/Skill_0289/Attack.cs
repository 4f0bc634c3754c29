/*
 * Attack skill on DefaultAttack whose Update first draws cards into the hand, then powers up by
 * 5000 for each character card that CardTable.IsFeatureFuriza accepts. DRAW takes each queued draw
 * and MOVE_WAIT waits for the hand to settle before the next; UP computes and applies the boost,
 * returns true and parks in UP_WAITING. Stop removes the stored amount, and Reset calls Stop only
 * from UP_WAITING.
 */
namespace Battle.Skill_0289
{
    //----------------------------------------------
    // アタック
    //----------------------------------------------
    public class Attack : DefaultAttack
    {
        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 5000;

        //----------------------------------------------
        // 初期化
        //----------------------------------------------
        public Attack() : base()
        {
        }

        //----------------------------------------------
        // 作成
        //----------------------------------------------
        public static SkillBase Create()
        {
            Attack skill = new Attack();
            skill.SetParam(
                DRAW_PARAM,
                POWER_UP_PARAM,
                TARGET_TYPE.LEADER,
                0,
                DRAW_TYPE.HAND
            );
            return skill;
        }

        //----------------------------------------------
        // 更新
        //----------------------------------------------
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool end = false;

            switch (m_DefState)
            {
            //----------------------------------------------
            // 手札
            //----------------------------------------------
            case DEF_STATE.DRAW:
                {
                    // Takes the next queued draw; with the queue empty, the previous m_DrawParam
                    // is used again.
                    if (m_DrawParamQueue.Count > 0)
                    {
                        m_DrawParam = m_DrawParamQueue.Dequeue();
                    }

                    if (m_DrawParam.m_Card > 0)
                    {
                        current_player.Deck.Draw(current_player.HandCard, m_DrawParam.m_Card);

                        // After drawing, every hand card is re-indexed and set moving so the hand
                        // lays out again with the new count.
                        for (int cnt = 0; cnt < current_player.HandCard.Count; ++cnt)
                        {
                            current_player.HandCard[cnt].PosIndex = cnt;
                            current_player.HandCard[cnt].PosNum = current_player.HandCard.Count;
                            current_player.HandCard[cnt].SetState(CardInfo.STATE.CONTROL, false);
                            current_player.HandCard[cnt].SetState(CardInfo.STATE.MOVE, true);
                        }
                        Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType);

                        m_DefState = DEF_STATE.MOVE_WAIT;
                        phase.CheckDeckOut(current_player, target_player);
                    }
                    else
                    {
                        // A zero-card draw skips the wait for hand movement.
                        m_DefState = (m_DrawParamQueue.Count > 0) ? DEF_STATE.DRAW : DEF_STATE.UP;
                    }
                }
                break;

            case DEF_STATE.MOVE_WAIT:
                {
                    bool move_flag = false;
                    // With no cards drawn there is nothing to wait for, so move_flag stays false.
                    if (m_DrawParam.m_Card > 0)
                    {
                        for (int cnt = 0; cnt < current_player.HandCard.Count; ++cnt)
                        {
                            if (current_player.HandCard[cnt].IsState(CardInfo.STATE.MOVE))
                            {
                                move_flag = true;
                                break;
                            }
                        }
                    }

                    if (!move_flag)
                    {
                        m_DefState = (m_DrawParamQueue.Count > 0) ? DEF_STATE.DRAW : DEF_STATE.UP;
                    }
                }
                break;

            case DEF_STATE.UP:
                {
                    // Example: two matching character cards give 5000 × 2 = 10000; none gives 0,
                    // and then no boost is applied.
                    int fuliza_character_ct = 0;
                    for (int cnt = 0; cnt < current_player.CharacterCard.Count; ++cnt)
                    {
                        if (CardTable.IsFeatureFuriza(current_player.CharacterCard[cnt].FeatureID))
                        {
                            ++fuliza_character_ct;
                        }
                    }

                    m_UpParam = POWER_UP_PARAM;
                    m_UpParam *= fuliza_character_ct;

                    // The boost also needs aip to hold at least m_EnergyBorder energy cards;
                    // m_UpFlag keeps the result so Stop undoes only what was applied.
                    m_UpFlag = (aip.EnergyCard.Count >= m_EnergyBorder);
                    if ((m_UpParam > 0) && m_UpFlag)
                    {
                        CommonFieldPowerUp(aip, m_UpParam);
                    }
                    end = true;
                    m_DefState = DEF_STATE.UP_WAITING;
                }
                break;
            }

            return end;
        }

        //----------------------------------------------
        // 終了
        //----------------------------------------------
        public override void Stop()
        {
            // Uses the stored m_UpParam, not a fresh count, so the power-down matches the earlier
            // power-up even if the characters have changed.
            if ((m_UpParam > 0) && m_UpFlag)
            {
                CommonFieldPowerDown(aip, m_UpParam, null, false);
            }
            m_UpFlag = false;
            m_DefState = DEF_STATE.NONE;
        }

        //----------------------------------------------
        // リセット
        //----------------------------------------------
        public override void Reset()
        {
            // Only a finished UP stage has a boost to remove; from other states the skill is just
            // set back to NONE.
            if (m_DefState == DEF_STATE.UP_WAITING)
            {
                Stop();
            }

            m_DefState = DEF_STATE.NONE;
        }
    }
}
