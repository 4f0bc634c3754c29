/*
 * On a leader attack, this skill draws cards to the hand, has one card chosen among the opposing
 * hero and characters, and lowers its power by POWER_DOWN_PARAM. Update walks STATE from DRAW
 * through selection to EXEC. The acting player picks by touch and writes the choice into
 * PlayLogInfo. The other side waits for a skill log and reads the choice from it; outside PvP it
 * builds that log itself with the hero as target. The amount CommonFieldPowerDownTarget reports is
 * kept in m_PowerDownParam and given back when the target leaves or the skill stops, which a
 * second Start causes.
 */
using UnityEngine;

namespace Battle.Skill_0420
{
    public class Attack : DefaultAttack
    {
        /// <summary>
        /// Slots of PlayLogInfo.Param that carry the choice between players: the target's CardInfo
        /// position and, for a character, its CharacterCard index.
        /// </summary>
        public enum SKILL_PARAM_0420
        {
            SELECT_POSITION = 3,
            SELECT_INDEX = 4,
        }

        private enum STATE
        {
            NONE,
            DRAW,
            MOVE_WAIT,
            FADE,
            SELECT,
            SELECT_WAITING,
            DETAIL,
            DECIDE,
            DECIDE_WAIT,
            POWER_DOWN,
            CONNECT_WAITING,
            EXEC,
        }

        const int POWER_DOWN_PARAM = 5000;
        const int DRAW_PARAM = 1;

        private STATE m_State;
        private Player m_TargetPlayer;
        private Card m_TargetCard;
        /// <summary>
        /// Power reported as removed from m_TargetCard. It is zeroed in Start, so a restore before
        /// POWER_DOWN adds back nothing.
        /// </summary>
        private int m_PowerDownParam;

        public static SkillBase Create()
        {
            var skill = new Attack();
            // Passes DRAW_PARAM 1, the leader target type and the hand draw type to
            // DefaultAttack's setup; the DRAW stage reads its count from m_DrawParam.
            skill.SetParam(DRAW_PARAM, 0, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
            return skill;
        }

        public override bool IsPlayEffect()
        {
            return m_State == STATE.DRAW;
        }

        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE) { return true; }

            return false;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Runs on every call, idle or running. If the weakened card has left, its power is
            // given back first and the reference is dropped, so Stop cannot restore it again.
            if(m_TargetCard != null && IsEffectExitPos(m_TargetCard.Info))
            {
                TargetUpAttackParam(aip, m_PowerDownParam, m_TargetCard.Info);
                m_TargetCard.Info.AddUpPower(m_PowerDownParam);
                m_TargetCard.Info.IsUpdateParam = true;
                m_TargetCard = null;
            }

            // A new trigger needs a leader attack with the skill enabled; while running, only the
            // current battle phase is needed.
            if (m_State == STATE.NONE)
            {
                if (!IsExecuteAttackSkill(state_info, current_player)) { return false; }

                if (!IsEnableSkill(current_player, target_player)) { return false; }

                if (!IsLeaderAttack(current_player, target_player)) { return false; }

                aip = current_player;
                m_TargetPlayer = target_player;
            }
            else
            {
                if (!IsCurrentBattlePhase(state_info, current_player)) { return false; }
            }

            return true;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            aip = current_player;
            m_TargetPlayer = target_player;
            // A Start while already running ends the skill through Stop, restoring the target, and
            // returns false.
            if (m_State == STATE.NONE)
            {
                m_PowerDownParam = 0;
                m_State = STATE.DRAW;
                return true;
            }
            else
            {
                Stop();
                return false;
            }
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                case STATE.DRAW:
                    // Draws m_DrawParam.m_Card cards, renumbers the hand so indices run from 0 and
                    // PosNum is the hand size, and sets every hand card moving. The deck counter
                    // and deck-out check follow.
                    current_player.Deck.Draw(current_player.HandCard, m_DrawParam.m_Card);
                    for (var idx = 0; idx < current_player.HandCard.Count; idx++)
                    {
                        current_player.HandCard[idx].PosIndex = idx;
                        current_player.HandCard[idx].PosNum = current_player.HandCard.Count;
                        current_player.HandCard[idx].SetState(CardInfo.STATE.CONTROL, false);
                        current_player.HandCard[idx].SetState(CardInfo.STATE.MOVE, true);
                    }
                    Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);
                    phase.CheckDeckOut(current_player, target_player);

                    m_State = STATE.MOVE_WAIT;
                    break;

                // Waits until no hand card is moving. The acting player then builds a fresh skill
                // log and selects, and the other side waits for a log.
                case STATE.MOVE_WAIT:
                    {
                        bool isMove = false;
                        for (int idx = 0; idx < current_player.HandCard.Count; idx++)
                        {
                            if (current_player.HandCard[idx].IsState(CardInfo.STATE.MOVE)) { isMove = true;break; }
                        }
                        if (!isMove)
                        {
                            if (this.StateInfo.IsPlayPlayer())
                            {
                                PlayLogInfo = new PlayLogInfo(this.StateInfo);
                                PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                                m_State = STATE.FADE;
                            }
                            else
                            {
                                m_State = STATE.CONNECT_WAITING;
                            }
                        }
                    }
                    break;
                case STATE.CONNECT_WAITING:

                    // Outside PvP a log that targets the hero is added here for the wait below.
                    if (!Setting.Instance.m_IsPvp)
                    {
                        PlayLogInfo log = new PlayLogInfo(this.StateInfo.Clone());
                        log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        log.LogType = PlayLogInfo.TYPE.SKILL;
                        log.Param[(int)SKILL_PARAM_0420.SELECT_POSITION] = (int)CardInfo.POSITION.HERO;
                        PlayLog.Instance.AddLog(log);
                    }
                    // The clock runs for this card's player while waiting and stops once any log
                    // arrives. Logs of other types go to the phase, and polling goes on next
                    // frame.
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(this.Info.PlayerType);
                    }
                    PlayLogInfo recieveLog = PlayLog.Instance.GetLog();
                    if (recieveLog != null)
                    {
                        ChessClock.Instance.StopTime();
                        if (recieveLog.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            PlayLogInfo = recieveLog;
                            m_State = STATE.FADE;
                        }
                        else
                        {
                            phase.CommonPlayLogSetting(recieveLog);
                        }
                    }
                    break;

                case STATE.FADE:
                    // Only the player who owns the log gets the dimmed confirm UI. The target's
                    // hero and characters move to the BattleTop layer so they show above the
                    // dimming.
                    bool isPlayPlayerTurn = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                    if(isPlayPlayerTurn)
                    {
                        Field.Instance.m_FieldUI.FadeIn(0.4f);
                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                        Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_DOWN_Y);
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
                        target_player.HeroCard.Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                        for (int cardIdx = 0; cardIdx < target_player.CharacterCard.Count; ++cardIdx)
                        {
                            target_player.CharacterCard[cardIdx].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                        }
                        Field.Instance.m_HandScrollList.End();
                    }

                    m_State = isPlayPlayerTurn ? STATE.SELECT : STATE.SELECT_WAITING;
                    break;

                case STATE.SELECT_WAITING:
                    {
                        // Rebuilds the choice from the log. HERO takes the target's hero and
                        // ignores the index, and CHARACTER takes CharacterCard[index], e.g.
                        // CHARACTER with index 1 picks the second character. Any other value
                        // leaves m_TargetCard null, which is logged as an error, and DECIDE still
                        // follows.
                        switch ((CardInfo.POSITION)PlayLogInfo.Param[(int)SKILL_PARAM_0420.SELECT_POSITION])
                        {
                            case CardInfo.POSITION.HERO:
                            {
                                m_TargetCard = target_player.HeroCard.Card;
                                break;
                            }
                            case CardInfo.POSITION.CHARACTER:
                            {
                                int idx = PlayLogInfo.Param[(int)SKILL_PARAM_0420.SELECT_INDEX];
                                m_TargetCard = target_player.CharacterCard[idx].Card;
                                break;
                            }
                        }
                        if(m_TargetCard == null)
                        {
                            Debug.LogError("NotFound Skill0420 SelectCard");
                        }
                        m_State = STATE.DECIDE;
                    }
                    break;

                case STATE.SELECT:
                    if(ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(this.Info.PlayerType);
                    }
                    // Each touch release is a selection attempt. Only the target's hero or one of
                    // its characters is toggled through UpdateSelectCard, and a touch anywhere
                    // else keeps the current choice.
                    TouchScreen.TouchInfo info = TouchScreen.Instance.GetTouchInfo();
                    var state = info.state;
                    if (state == TouchScreen.TouchState.Ended)
                    {
                        var card = this.GetTouchCard(info.pos);
                        if(card != null)
                        {
                            if(card.Info.UID == target_player.HeroCard.UID)
                            {
                                UpdateSelectCard(card);
                            }
                            else
                            {
                                for (int cardIdx = 0; cardIdx < target_player.CharacterCard.Count; ++cardIdx)
                                {
                                    if (card.Info.UID == target_player.CharacterCard[cardIdx].UID)
                                    {
                                        UpdateSelectCard(card);
                                        break;
                                    }
                                }
                            }

                            if (m_TargetCard != null)
                            {
                                SetSelectFrame(true, m_TargetCard);
                            }                            
                        }

                        // The decide button is enabled only while a card is chosen.
                        if (m_TargetCard != null)
                        {
                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
                        }
                        else
                        {
                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
                        }
                    }

                    // Confirming needs both the next click and a chosen card; the clock stops
                    // here.
                    if(Field.Instance.m_IsNextClick && m_TargetCard != null && m_State == STATE.SELECT)
                    {
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        ChessClock.Instance.StopTime();
                        m_State = STATE.DECIDE;
                    }

                    break;

                case STATE.DECIDE:
                    // The fade-out callback restores the layers, hides the frame and writes the
                    // log. The acting player records the target's position and PosIndex so the
                    // other side's SELECT_WAITING finds the same card.
                    Field.Instance.m_FieldUI.FadeOut(() => 
                    {
                        target_player.HeroCard.Card.SetLayer( LayerMask.NameToLayer("Default"));
                        for(int cardIdx = 0; cardIdx < target_player.CharacterCard.Count; ++cardIdx)
                        {
                            target_player.CharacterCard[cardIdx].Card.SetLayer(LayerMask.NameToLayer("Default"));
                        }

                        SetSelectFrame(false, m_TargetCard);
                        Field.Instance.m_FieldUI.SetFadeActive(false);
                        
                        if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0420.SELECT_POSITION] = (int)m_TargetCard.Info.Position;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0420.SELECT_INDEX] = m_TargetCard.Info.PosIndex;
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                        m_State = STATE.POWER_DOWN;
                    });
                    // Update has no case for DECIDE_WAIT, so only the callback's switch to
                    // POWER_DOWN moves on from it.
                    m_State = STATE.DECIDE_WAIT;
                    break;

                case STATE.POWER_DOWN:
                    // Stores the amount the helper reports, which Stop and the exit check in
                    // IsExecute later add back.
                    m_PowerDownParam = this.CommonFieldPowerDownTarget(StateInfo, current_player, target_player, POWER_DOWN_PARAM, m_TargetCard, true);
                    m_State = STATE.EXEC;
                    break;

                // Reports done on each Update until Stop returns the skill to NONE.
                case STATE.EXEC:
                    ret = true;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Adds m_PowerDownParam back through TargetUpAttackParam and AddUpPower, marks the card
        /// for a param update and clears the target. With no target only the state resets.
        /// </summary>
        public override void Stop()
        {
            if (m_TargetCard != null)
            {
                TargetUpAttackParam(aip, m_PowerDownParam, m_TargetCard.Info);
                m_TargetCard.Info.AddUpPower(m_PowerDownParam);
                m_TargetCard.Info.IsUpdateParam = true;
                m_TargetCard = null;
            }
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }

        public override bool IsPowerDownTarget(CardInfo info)
        {
            if (m_TargetCard != null && m_TargetCard.Info.UID == info.UID)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Toggles the choice: a different card replaces the old one and clears the old frame, and
        /// touching the chosen card again deselects it. The caller draws the frame for whatever is
        /// chosen afterwards.
        /// </summary>
        private void UpdateSelectCard(Card card)
        {
            if(m_TargetCard == null || m_TargetCard.Info.UID != card.Info.UID)
            {
                if(m_TargetCard != null)
                {
                    SetSelectFrame(false, m_TargetCard);
                }
                m_TargetCard = card;
            }
            else
            {
                SetSelectFrame(false, m_TargetCard);
                m_TargetCard = null;
            }
        }
    }
}
