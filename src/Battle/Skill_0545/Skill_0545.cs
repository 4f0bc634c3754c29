/*
 * Holds a placement skill and an attack skill for one card. The placement skill fires on an energy
 * placement when the hero card passes IsFeatureJinzouningen, and it adds 8000 common field power
 * for the current player. It then lifts opponent characters with power at or below 15000 and dims
 * the rest. If any are lifted, the active turn player picks one to break, and the other side waits
 * for that choice in the play log. After the fade ends, every layer and dim flag is restored, and
 * Stop removes the power when it is called in EXEC. The attack skill lets the active player take
 * up to one named character card from the deck into the hand, and the other side replays that
 * choice from the log.
 */
namespace Battle.Skill_0545
{
    /// <summary>
    /// _SKL_エネルギーゾーン配置時メール起動により変更_BATTLE移植
    /// </summary>
    public class Place : DefaultPlace
    {
        private const int POWER_UP_PARAM = 8000;
        /// <summary>
        /// The check is inclusive: a character at 15000 can be picked, while one at 15001 is
        /// dimmed.
        /// </summary>
        private const int TARGET_POWER_BORDER = 15000;
        private const int BREAK_NUM = 1;

        /// <summary>
        /// Param index for the chosen character; the non-PvP waiting log writes -1 here.
        /// </summary>
        public enum SKILL_PARAM_0545
        {
            SELECT_CHARACTER_INDEX = 3,
        }

        /// <summary>
        /// Update goes from UP_PARAM to CHARA_BREAK directly, or through CONNECT_WAITING when the
        /// other side chooses, and then to EXEC; it goes straight to EXEC when no character
        /// qualifies. END is where Stop and AlreadyDone leave the skill.
        /// </summary>
        private enum STATE
        {
            NONE,
            PLACE,
            PLACE_EXEC,
            UP_PARAM,
            CHARA_BREAK,
            CONNECT_WAITING,
            EXEC,
            END,
        };

        private STATE m_State;
        private Player m_CurrentPlayer;
        private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();


        public static SkillBase Create()
        {
            Place is_skill = new Place();
            return is_skill;
        }

        /// <summary>
        /// Reads m_CurrentPlayer, which only Start sets.
        /// </summary>
        protected override bool IsSkillExecute()
        {
            // エネルギー配置スキル以外はやらない
            if (IsPlaceSkill(StateInfo) == false)
            {
                return (false);
            }

            if (CardTable.IsFeatureJinzouningen(m_CurrentPlayer.HeroCard.FeatureID) == false)
            {
                return (false);
            }

            return (true);
        }

        protected override bool IsPlayEffectState()
        {
            return (m_State == STATE.UP_PARAM);
        }

        /// <summary>
        /// A failed feature check leaves the state at PLACE, so later calls return false until
        /// Reset sets NONE. From EXEC, true is returned again at turn end or when IsEffectExitPos
        /// holds, and the next Start then stops the skill.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (IsPlaceSkill(state_info) == false)
                {
                    return (false);
                }

                m_State = STATE.PLACE;

                if (CardTable.IsFeatureJinzouningen(current_player.HeroCard.FeatureID) == false)
                {
                    return (false);
                }

                m_State = STATE.PLACE_EXEC;

                return (true);
            }
            else if (m_State == STATE.PLACE_EXEC)
            {
                return (true);
            }
            else if (m_State == STATE.EXEC)
            {
                if (IsEndTurn(state_info) != false ||
                    IsEffectExitPos(Info) != false)
                {
                    return (true);
                }
            }

            return (false);
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            // Only an armed placement begins the run; a Start from EXEC ends the skill through
            // Stop and returns false.
            if (m_State == STATE.PLACE_EXEC)
            {
                m_State = STATE.UP_PARAM;
                return (true);
            }
            else if (m_State == STATE.EXEC)
            {
                Stop();
                return (false);
            }

            return (false);
        }

        /// <summary>
        /// SkillBaseのUpdate
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.UP_PARAM:
                    {
                        // The power is added before any targets are counted, so it applies even
                        // when no opponent character qualifies.
                        CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM);

                        int num = 0;
                        // Example: opponent powers of 12000, 15000 and 20000 lift the first two
                        // onto the BattleTop layer, dim the third, and give num = 2.
                        for (int i = 0; i < target_player.CharacterCard.Count; ++i)
                        {
                            if (target_player.CharacterCard[i].Power <= TARGET_POWER_BORDER)
                            {
                                target_player.CharacterCard[i].Card.SetLayer(UnityEngine.LayerMask.NameToLayer("BattleTop"));
                                ++num;
                            }
                            else
                            {
                                target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
                            }
                        }

                        // With no qualifying character the skill skips the fade and the choice,
                        // and goes straight to EXEC.
                        if (num > 0)
                        {
                            if (IsActiveTurnPlayer(StateInfo, current_player) != false)
                            {
                                Field.Instance.m_FieldUI.FadeIn(0.4f);

                                //処理中にログを発行しないようにするため
                                PlayLogInfo = new PlayLogInfo(StateInfo);
                                PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                                // This side chooses, which the true first argument marks; the
                                // replay path passes false along with the index read from the log.
                                m_TargetCharaToBreak.StartFlow(true, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                                m_State = STATE.CHARA_BREAK;
                            }
                            else
                            {
                                m_State = STATE.CONNECT_WAITING;
                            }
                        }
                        else
                        {
                            m_State = STATE.EXEC;
                        }
                        break;
                    }

                case STATE.CONNECT_WAITING:
                    {
                        // Outside PvP, a SKILL log stamped with current_player's ID and a
                        // character index of -1 is added.
                        if (Setting.Instance.m_IsPvp == false)
                        {
                            // ログ作成
                            PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
                            log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                            log.LogType = PlayLogInfo.TYPE.SKILL;
                            log.Param[(int)SKILL_PARAM_0545.SELECT_CHARACTER_INDEX] = -1;
                            PlayLog.Instance.AddLog(log);
                        }

                        // The clock is started for the card's player type if it is stopped, and
                        // stopped again once a log arrives.
                        if (ChessClock.Instance.IsStop())
                        {
                            ChessClock.Instance.CountStart(Info.PlayerType);
                        }

                        // With no log yet, the state stays CONNECT_WAITING and is polled again on
                        // the next call.
                        PlayLogInfo play_log = PlayLog.Instance.GetLog();
                        if (play_log != null)
                        {
                            ChessClock.Instance.StopTime();
                            if (play_log.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = play_log;
                                m_TargetCharaToBreak.m_SelectCharaIndex[0]
                                    = PlayLogInfo.Param[(int)SKILL_PARAM_0545.SELECT_CHARACTER_INDEX];
                                m_TargetCharaToBreak.StartFlow(false, 1, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                                m_State = STATE.CHARA_BREAK;
                            }
                            else
                            {
                                // A log of any other type goes to the phase and the skill keeps
                                // waiting.
                                phase.CommonPlayLogSetting(play_log);
                                //UpdateはmodelのUpdate(スキルの実行)のあと
                            }
                        }
                        break;
                    }

                case STATE.CHARA_BREAK:
                    {
                        if (m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player) != false)
                        {
                            // Only the side that owns the log writes back the chosen index and
                            // adds it.
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) != false)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0545.SELECT_CHARACTER_INDEX]
                                    = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            Field.Instance.m_FieldUI.FadeOut(null);
                            m_State = STATE.EXEC;
                        }

                        break;
                    }

                case STATE.EXEC:
                    {
                        // EXEC waits until the fade has finished, then puts every opponent
                        // character back on the Default layer and clears DIM, including characters
                        // that were never dimmed.
                        if (Field.Instance.m_FieldUI.IsFadeActive() == false)
                        {
                            // しっかり処理が終わってからにしないと余計な干渉が入る
                            for (int i = 0; i < target_player.CharacterCard.Count; ++i)
                            {
                                target_player.CharacterCard[i].Card.SetLayer(UnityEngine.LayerMask.NameToLayer("Default"));
                                target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                            }

                            is_end = true;
                        }

                        break;
                    }
            }

            return (is_end);
        }

        public override void Stop()
        {
            // The 8000 is removed only when the skill stops from EXEC; in every case the state
            // becomes END.
            if (m_State == STATE.EXEC)
            {
                CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM);
            }

            m_State = STATE.END;
        }

        public override void Reset()
        {
            // Stop removes the power only from EXEC, and the state then returns to NONE.
            Stop();
            m_State = STATE.NONE;
        }

        public override void AlreadyDone()
        {
            // EXEC is left as it is, so a later Stop from EXEC still removes the 8000.
            if (m_State != STATE.EXEC)
            {
                m_State = STATE.END;
            }
        }
    }

    /// <summary>
    /// _SKL_連携_BATTLE移植
    /// </summary>
    public class Attack : DefaultAttack
    {
        /// <summary>
        /// Character ID that the deck selection accepts, up to SELECT_NUM cards of it.
        /// </summary>
        private readonly string TARGET_CHARA_ID = "セルジュニア";
        private const int SELECT_NUM = 1;

        /// <summary>
        /// Param layout: the selected deck card count is at index 3 and the deck indexes follow
        /// from index 4.
        /// </summary>
        private enum SKILL_PARAM_0545
        {
            SELECT_DECK_NUM = 3,
            SELECT_DECK_INDEX = 4,
        }

        private enum STATE
        {
            /// <summary>
            /// IN is the enum's default, so a new instance starts here, and Stop sends it back here
            /// for the next use.
            /// </summary>
            IN,
            CONNECT_WAITING,
            DECK_TO_HAND,
            END,
        };

        private STATE m_State;
        private DeckToHand m_DeckToHand = new DeckToHand();

        public static SkillBase Create()
        {
            Attack is_skill = new Attack();
            // DefaultAttack gets a draw of 0, power of 0 and no target type.
            is_skill.SetParam(0, 0, TARGET_TYPE.NONE);
            return is_skill;
        }

        /// <summary>
        /// SkillBaseのUpdate
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.IN:
                    {
                        // Selection types are cleared first, then set afresh for this run.
                        m_DeckToHand.TypeClear();

                        if (IsActiveTurnPlayer(StateInfo, current_player) != false)
                        {
                            //処理中にログを発行しないようにするため
                            PlayLogInfo = new PlayLogInfo(StateInfo);
                            PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                            m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                            m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                            // MinNum 0 lets the player take no card at all, and MaxNum caps the
                            // choice at one.
                            m_DeckToHand.SelectCardListFlow.MinNum = 0;
                            m_DeckToHand.SelectCardListFlow.MaxNum = SELECT_NUM;
                            m_DeckToHand.SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID, SELECT_NUM);

                            m_DeckToHand.StartFlow(true, current_player, target_player);
                            m_State = STATE.DECK_TO_HAND;
                        }
                        else
                        {
                            m_State = STATE.CONNECT_WAITING;
                        }
                        break;
                    }

                case STATE.CONNECT_WAITING:
                    {
                        if (Setting.Instance.m_IsPvp == false)
                        {
                            // ログ作成
                            PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
                            log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                            log.LogType = PlayLogInfo.TYPE.SKILL;
                            // The non-PvP log carries a count of 0, which replays as taking no
                            // card.
                            log.Param[(int)SKILL_PARAM_0545.SELECT_DECK_NUM] = 0;
                            PlayLog.Instance.AddLog(log);
                        }

                        if (ChessClock.Instance.IsStop())
                        {
                            ChessClock.Instance.CountStart(Info.PlayerType);
                        }

                        PlayLogInfo play_log = PlayLog.Instance.GetLog();
                        if (play_log != null)
                        {
                            ChessClock.Instance.StopTime();
                            if (play_log.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = play_log;
                                // Replay reads the count and then that many indexes; for example,
                                // a count of 1 with Param[4] = 5 selects deck index 5.
                                int num = PlayLogInfo.Param[(int)SKILL_PARAM_0545.SELECT_DECK_NUM];
                                m_DeckToHand.m_SelectNum = num;

                                for (int i = 0; i < num; ++i)
                                {
                                    m_DeckToHand.AddSelectIndex(
                                        PlayLogInfo.Param[(int)SKILL_PARAM_0545.SELECT_DECK_INDEX + i]);
                                }

                                m_DeckToHand.StartFlow(false, current_player, target_player);
                                m_State = STATE.DECK_TO_HAND;
                            }
                            else
                            {
                                // A log of any other type goes to the phase and the skill stays
                                // waiting.
                                phase.CommonPlayLogSetting(play_log);
                                //UpdateはmodelのUpdate(スキルの実行)のあと
                            }
                        }
                        break;
                    }

                case STATE.DECK_TO_HAND:
                    {
                        if (m_DeckToHand.UpdateFlow(phase, StateInfo, Info) != false)
                        {
                            // Only the side that owns the log records the chosen count and
                            // indexes, in the layout the replay path reads.
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) != false)
                            {
                                int num = m_DeckToHand.m_SelectNum;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0545.SELECT_DECK_NUM] = num;

                                for (int i = 0; i < num; ++i)
                                {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0545.SELECT_DECK_INDEX + i]
                                        = m_DeckToHand.m_SelectIndex[i];
                                }

                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            m_State = STATE.END;
                        }
                        break;
                    }

                case STATE.END:
                    {
                        //パワーアップ効果に遷移する
                        is_end = true;
                        break;
                    }
            }

            return (is_end);
        }

        public override void Stop()
        {
            // The state returns to IN before the base class stops, so the next run begins its
            // selection from the start.
            m_State = STATE.IN;
            base.Stop();
        }
    }
}
