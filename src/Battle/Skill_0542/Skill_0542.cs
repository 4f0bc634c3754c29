/*
 * Holds the card's automatic, activated and reset-cooperation skills. The automatic skill draws
 * one card from the deck once the skill is enabled and it is the current player's turn. The
 * activated skill is allowed in the same battle or defense turns as similar skills, with the card
 * in the hero position and at least one bullet whose SysID is TARGET_SYS_ID. It turns one such
 * bullet into energy, chosen live or replayed from the play log, then adds 10000 battle power and
 * draws until the hand holds three cards. m_IsPowerUp tracks the raise so that PowerReset, reached
 * from IsExecute in the current battle phase or from Reset, removes it once. ResetCoop only builds
 * the default reset cooperation.
 */
namespace Battle.Skill_0542
{
    /// <summary>
    /// _SKL_パワーの恵み白花_BATTLEに存在する、自身を山札のトップに置く
    /// から必要な部分を移植。
    /// </summary>
    public class Automatic : SkillBase
    {
        /// <summary>
        /// Number of cards the automatic skill draws in its DECK_DRAW step.
        /// </summary>
        private const int DRAW_NUM = 1;

        /// <summary>
        /// CHECK marks that the enable check passed but the turn check has not; a failed turn check
        /// leaves the state at CHECK, so later IsExecute calls skip the idle checks and fall
        /// through to the final test.
        /// </summary>
        private enum STATE
        {
            NONE,
            CHECK,
            EXEC_WAIT,
            DECK_DRAW,
            EXEC,
        };

        private STATE m_State;
        private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();

        public static SkillBase Create()
        {
            Automatic is_skill = new Automatic();
            return is_skill;
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        public override bool IsPlayEffect()
        {
            // The effect is reported only while the draw is running.
            return (m_State == STATE.DECK_DRAW);
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC,
                Card.gameObject, new UnityEngine.Vector3(0, 0, 0));
        }

        /// <summary>
        /// Trace: from NONE, an enabled skill on the current player's turn moves to EXEC_WAIT and
        /// returns true, and it keeps returning true until Start moves it on. If it is not the
        /// current player's turn, it stays at CHECK and returns false.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (IsEnableSkill(current_player, target_player) == false)
                {
                    return (false);
                }

                m_State = STATE.CHECK;

                if (IsCurrentTurn(state_info, current_player) == false)
                {
                    return (false);
                }

                m_State = STATE.EXEC_WAIT;

                return (true);
            }
            else if (m_State == STATE.EXEC_WAIT)
            {
                return (true);
            }

            // Reached in CHECK, DECK_DRAW or EXEC; here true is returned only when the skill has
            // stopped being enabled.
            if (IsEnableSkill(current_player, target_player) == false)
            {
                return (true);
            }

            return (false);
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // A draw starts only from EXEC_WAIT; from any other state Stop puts the skill back to
            // NONE and false is returned.
            if (m_State == STATE.EXEC_WAIT)
            {
                m_DeckDrawToHand.StartFlow(DRAW_NUM);

                m_State = STATE.DECK_DRAW;

                return (true);
            }

            Stop();

            return (false);
        }

        /// <summary>
        /// SkillBaseのUpdate
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            // NONE, CHECK and EXEC_WAIT have no case, so Update returns false in those states.
            switch (m_State)
            {
                case STATE.DECK_DRAW:
                    {
                        if (m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player) != false)
                        {
                            m_State = STATE.EXEC;
                        }

                        break;
                    }

                case STATE.EXEC:
                    {
                        // EXEC leaves the state as it is, so every later call returns true until
                        // Stop or Reset sets NONE.
                        is_end = true;
                        break;
                    }
            }

            return (is_end);
        }

        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }
    }

    /// <summary>
    /// _SKL_エネルギー変換白花_BATTLE移植
    /// </summary>
    public class Activated : SkillBase
    {
        /// <summary>
        /// Compared against bullet SysIDs in IsExecute and also passed as the selection target, so
        /// both places accept the same bullets.
        /// </summary>
        private const string TARGET_SYS_ID = "562";
        private const int POWER_UP_PARAM = 10000;
        private const int SELECT_NUM = 1;
        /// <summary>
        /// Hand size the draw step fills up to, not a fixed number of cards to draw.
        /// </summary>
        private const int TARGET_DRAW_NUM = 3;

        /// <summary>
        /// Param layout of the play log: the selected bullet count sits at index 3 and the bullet
        /// indexes follow from index 4, one per selection, so a single choice is stored in
        /// Param[4].
        /// </summary>
        public enum SKILL_PARAM_0594
        {
            SELECT_BULLET_NUM = 3,
            SELECT_BULLET_INDEX = 4,
        }

        private enum STATE
        {
            NONE,
            BULLET_TO_ENERGY_IN,
            BULLET_TO_ENERGY,
            UP_PARAM,
            DECK_DRAW,
            END,
        };

        private STATE m_State;
        private BulletToEnergy m_BulletToEnergy = new BulletToEnergy();
        private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();


        private Player m_CurrentPlayer;
        private Player m_TargetPlayer;
        /// <summary>
        /// True between UP_PARAM and PowerReset; it ensures the 10000 is removed only once however
        /// often PowerReset runs.
        /// </summary>
        private bool m_IsPowerUp;

        public static SkillBase Create()
        {
            Activated is_skill = new Activated();
            return is_skill;
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_BATTLE;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC,
                Card.gameObject, Card.GetCardEffectRot());
        }

        public override bool IsPlayEffect()
        {
            return (false);
        }

        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE)
            {
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// From NONE this runs the same phase, turn and hero-position checks as similar activated
        /// skills, then searches the bullets and returns ready at the first one whose SysID
        /// matches.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (IsEnableSkill(current_player, target_player) == false)
                {
                    return (SetReady(false));
                }

                if (state_info.Phase != StateInfo.PHASE.BATTLE &&
                state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    return (SetReady(false));
                }

                if (state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    if (IsCurrentTurn(state_info, current_player) == false)
                    {
                        return (SetReady(false));
                    }
                }
                else
                {
                    if (IsCurrentTurn(state_info, target_player) == false)
                    {
                        return (SetReady(false));
                    }
                }

                if (Info.Position != CardInfo.POSITION.HERO)
                {
                    return (SetReady(false));
                }

                for (int i = 0; i < current_player.BulletCard.Count; ++i )
                {
                    if (current_player.BulletCard[i].SysID == TARGET_SYS_ID)
                    {
                        return (SetReady(true));
                    }
                }

                return (SetReady(false));
            }

            // Once the skill has left NONE, each call made during the current player's battle
            // phase removes the raise, and m_IsPowerUp stops a second removal.
            if (IsCurrentBattlePhase(state_info, current_player) != false)
            {
                PowerReset();
            }

            // In END, true is returned only at turn end; in every other case readiness is cleared
            // and false is returned.
            if (m_State == STATE.END)
            {
                if (IsEndTurn(state_info) != false)
                {
                    return (true);
                }
            }

            return SetReady(false);
        }

        /// <summary>
        /// The players are saved for PowerReset, which uses these fields and not its caller's
        /// players.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;

            if (m_State == STATE.NONE)
            {
                // The raise flag is cleared at the start of each new run.
                m_IsPowerUp = false;

                PlayLogInfo = log;

                m_State = STATE.BULLET_TO_ENERGY_IN;

                SetReady(false);

                return (true);
            }

            // When the skill is not idle, Stop is called, and it only changes END back to NONE.
            Stop();

            return (false);
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;
            // True when the player acting in StateInfo is current_player; it decides whether the
            // bullet is chosen now or read back from the log.
            bool is_select = StateInfo.PlayPlayerID == current_player.Info.ID;

            switch (m_State)
            {
                case STATE.BULLET_TO_ENERGY_IN:
                    {
                        // Selection types are cleared first, then set afresh for this run.
                        m_BulletToEnergy.TypeClear();
                        
                        if (is_select != false)
                        {
                            // The live choice must pick exactly SELECT_NUM bullets whose ID is
                            // TARGET_SYS_ID.
                            m_BulletToEnergy.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                            m_BulletToEnergy.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
                            m_BulletToEnergy.SelectCardListFlow.NeedNum = SELECT_NUM;
                            m_BulletToEnergy.SelectCardListFlow.AddTargetID(TARGET_SYS_ID);
                        }
                        else
                        {
                            // On replay the count comes from Param[3] and that many indexes are
                            // read from Param[4] onward; for example, a count of 1 with Param[4] =
                            // 2 selects bullet index 2.
                            int num = PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_BULLET_NUM];
                            m_BulletToEnergy.m_SelectNum = num;

                            for (int i = 0; i < num; ++i)
                            {
                                m_BulletToEnergy.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_BULLET_INDEX + i]);
                            }
                        }

                        m_BulletToEnergy.StartFlow(is_select, current_player, target_player,
                            SelectCardToEnergy.TYPE.DEFAULT);
                        m_State = STATE.BULLET_TO_ENERGY;

                        break;
                    }

                case STATE.BULLET_TO_ENERGY:
                    {
                        if (m_BulletToEnergy.UpdateFlow(phase, StateInfo, Info) != false)
                        {
                            // Only the choosing side writes the log, in the same layout the replay
                            // path reads.
                            if (is_select != false)
                            {
                                int num = m_BulletToEnergy.m_SelectNum;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_BULLET_NUM]
                                    = num;

                                for (int i = 0; i < num; ++i)
                                {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_BULLET_INDEX + i]
                                        = m_BulletToEnergy.m_SelectIndex[i];
                                }

                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }
                            m_State = STATE.UP_PARAM;
                        }

                        break;
                    }

                case STATE.UP_PARAM:
                    {
                        // The power is raised before the draw count is worked out, and the flag is
                        // set so that PowerReset can undo it.
                        BattleFieldPowerUp(StateInfo, current_player, target_player, POWER_UP_PARAM);

                        m_IsPowerUp = true;

                        // Example: with 1 card in hand, 3 - 1 = 2 cards are drawn; with 3 or more
                        // cards, num is 0 or less and the draw is skipped.
                        int num = TARGET_DRAW_NUM - current_player.HandCard.Count;
                        if (num>0)
                        {
                            m_DeckDrawToHand.StartFlow(num);
                            m_State = STATE.DECK_DRAW;
                        }
                        else
                        {
                            m_State = STATE.END;
                        }

                        break;
                    }

                case STATE.DECK_DRAW:
                    {
                        if (m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player) != false)
                        {
                            m_State = STATE.END;
                        }

                        break;
                    }

                case STATE.END:
                    {
                        // バフは戦闘終了後に解除する
                        is_end = true;
                        // END returns true on every call and does not change the state itself.
                        break;
                    }
            }

            return (is_end);
        }

        public override void Stop()
        {
            // Only a finished run in END goes back to NONE; every other state is left as it is,
            // and the raise is not removed here.
            switch (m_State)
            {
                case STATE.END:
                    {
                        //フラグをリセットしておく
                        m_State = STATE.NONE;
                        break;
                    }
            }

            return;
        }

        public override void Reset()
        {
            // Unlike Stop, Reset removes any raise and returns to NONE from any state.
            PowerReset();
            m_State = STATE.NONE;
        }

        /// <summary>
        /// Uses the players saved by Start, so Start must have run before a raise can be undone.
        /// </summary>
        private void PowerReset()
        {
            if (m_IsPowerUp != false)
            {
                BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM);
                m_IsPowerUp = false;
            }
        }
    }

    public class ResetCoop : DefaultResetCoop
    {
        public static SkillBase Create()
        {
            // Only creates the default reset-cooperation behavior, with no settings of its own.
            ResetCoop is_skill = new ResetCoop();
            return is_skill;
        }
    }

}
