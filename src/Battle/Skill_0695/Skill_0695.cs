/*
 * Three skills for one card. Automatic lifts each of its owner's characters to the BattleTop layer
 * and runs AddCardToDrop over them. It then does the same for every opponent character through
 * TargetCharaToDrop, and it puts each lifted card back on the Default layer before fading out.
 * Activated is a main-phase skill that needs two energy cards: the owner picks two energies
 * through EnergyToDrop, then the opponent sends up to two hand cards to the drop through
 * MultiHandToDrop. Both choices travel through PlayLog so the other side can replay them. Attack
 * adds 10000 field power at its UP stage only when the opponent holds three or fewer hand cards.
 */
using System;
using UnityEngine;

namespace Battle.Skill_0695
{
    public class Automatic : SkillBase
    {
        /// <summary>
        /// The own step and the opponent step each have an IN state that lifts cards and starts a
        /// flow, followed by a state that polls that flow. END restores layers and fades out.
        /// </summary>
        protected enum STATE
        {
            NONE,
            OWN_DROP_IN,
            OWN_DROP,
            ENEMY_DROP_IN,
            ENEMY_DROP,
            END
        }

        STATE m_State;
        Player m_CurrentPlayer;
        Player m_TargetPlayer;

        AddCardToDrop m_AddCardToDrop = new AddCardToDrop();

        TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();
        /// <summary>
        /// Number of opponent characters handed to TargetCharaToDrop; ENEMY_DROP loops over this
        /// many selection slots.
        /// </summary>
        int m_EnemyDropNum;

        public Automatic()
        {
        }

        public static SkillBase Create()
        {
            return new Automatic();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        public override bool IsPlayEffect()
        {
            // True only between Start and the first Update, because OWN_DROP_IN is left on that
            // first call.
            return m_State == STATE.OWN_DROP_IN;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Fires whenever the skill is enabled and idle, with no turn or phase check.
            if (m_State == STATE.NONE)
            {
                if (!IsEnableSkill(current_player, target_player))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;
            if (m_State == STATE.NONE)
            {
                m_State = STATE.OWN_DROP_IN;
                return true;
            }

            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;
            switch (m_State)
            {
                case STATE.OWN_DROP_IN:
                {
                    int own_item_num = 0;

                    //自キャラ
                    for (int i = 0; i < current_player.CharacterCard.Count; i++)
                    {
                        // Every own character is lifted, so own_item_num always ends equal to
                        // CharacterCard.Count.
                        current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                        own_item_num++;
                    }

                    // With no characters, or under IsBroryControll, the own step is skipped; the
                    // lifted layers are restored at the start of ENEMY_DROP_IN.
                    if (own_item_num > 0 && !current_player.IsBroryControll)
                    {
                        Field.Instance.m_FieldUI.FadeIn(0.4f);

                        m_AddCardToDrop.Clear();

                        // All own characters are offered, in CharacterCard order.
                        Card[] select_cards = new Card[own_item_num];
                        for (int i = 0; i < own_item_num; i++)
                        {
                            select_cards[i] = current_player.CharacterCard[i].Card;
                        }

                        //自キャラ
                        m_AddCardToDrop.SetPlayEffect();
                        m_AddCardToDrop.StartFlow(Card.Info, false, own_item_num, select_cards, CardInfo.POSITION.CHARACTER);
                        m_State = STATE.OWN_DROP;
                    }
                    else
                    {
                        m_State = STATE.ENEMY_DROP_IN;
                    }
                    break;
                }

                case STATE.OWN_DROP:
                {
                    if (m_AddCardToDrop.UpdateFlow(phase, StateInfo, Card.Info, current_player, target_player))
                    {
                        // Only the selected cards are lowered here; ENEMY_DROP_IN then lowers
                        // every own character, which covers the rest.
                        int add_card_num = m_AddCardToDrop.GetSelectNum();
                        for (int i = 0; i < add_card_num; i++)
                        {
                            Card card = m_AddCardToDrop.GetSelectCard(i);
                            card.SetLayer(LayerMask.NameToLayer("Default"));
                        }

                        m_State = STATE.ENEMY_DROP_IN;
                    }
                    break;
                }

                case STATE.ENEMY_DROP_IN:
                {
                    // Resets every own character, which covers both unselected cards and the
                    // skipped-step path.
                    for (int i = 0; i < current_player.CharacterCard.Count; i++)
                    {
                        current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                    }

                    int enemy_item_num = 0;

                    //相手キャラ
                    for (int i = 0; i < target_player.CharacterCard.Count; i++)
                    {
                        target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                        enemy_item_num++;
                    }

                    if (enemy_item_num > 0)
                    {
                        Field.Instance.m_FieldUI.FadeIn(0.4f);

                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            // IndexOf on element i returns i for distinct cards, so three
                            // characters fill slots 0, 1 and 2.
                            m_TargetCharaToDrop.m_SelectCharaIndex[i] = target_player.CharacterCard.IndexOf(target_player.CharacterCard[i]);
                        }

                        m_EnemyDropNum = enemy_item_num;
                        // The drop count equals the number of opponent characters, so every one of
                        // them is handed to the flow.
                        m_TargetCharaToDrop.StartFlow(false, m_EnemyDropNum, false, StateInfo.IsBattleChange);
                        m_State = STATE.ENEMY_DROP;
                    }
                    else
                    {
                        m_State = STATE.END;
                    }
                    break;
                }

                case STATE.ENEMY_DROP:
                {
                    if (m_TargetCharaToDrop.UpdateFlow(Card.Info, current_player, target_player))
                    {
                        for (int i = 0; i < m_EnemyDropNum; i++)
                        {
                            // A value of -1 marks a slot with no selected card, so only real
                            // selections are lowered here; END lowers the rest.
                            if(m_TargetCharaToDrop.m_SelectCharaIndex[i] != -1)
                            {
                                m_TargetCharaToDrop.m_SelectCard[i].SetLayer(LayerMask.NameToLayer("Default"));
                            }
                        }

                        m_State = STATE.END;
                    }
                    break;
                }

                case STATE.END:
                {
                    // Lowers every opponent character, whether or not it was selected, then fades
                    // out and ends.
                    for (int i = 0; i < target_player.CharacterCard.Count; i++)
                    {
                        target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                    }

                    Field.Instance.m_FieldUI.FadeOut(null);
                    is_end = true;
                    break;
                }
            }

            return is_end;
        }
    }

    public class Activated : SkillBase
    {
        protected enum STATE
        {
            NONE,
            ENERGY_TO_DROP_IN,
            ENERGY_TO_DROP,
            HAND_DROP,
            TIME_OUT_AFTER,
            CONNECT_WAITING,
            FADEOUT,
            END
        }
        
        /// <summary>
        /// Param slots that follow the base slots. They hold the energy count, the energy indices,
        /// the hand count, two hand indices and the random flag.
        /// </summary>
        public enum SKILL_PARAM_0695
        {
            SELECT_ENERGY_NUM = STATE_PARAM.SELECT_END,
            SELECT_ENERGY_INDEX,
            SELECT_HAND_NUM,
            SELECT_HAND_INDEX_1,
            SELECT_HAND_INDEX_2,
            USED_RANDOM,
        }

        enum USED_RANDOM
        {
            NO,
            YES,
        }

        const int SELECT_ENERGY_NUM = 2;
        const int HAND_DROP_NUM = 2;

        
        STATE m_State;
        /// <summary>
        /// Turn on which IsExecute last found the idle skill usable; it is compared against later
        /// turns while the skill runs.
        /// </summary>
        int m_ExecTurn;

        EnergyToDrop m_EnergyToDrop = new EnergyToDrop();
        MultiHandToDrop m_MultiHandToDrop = new MultiHandToDrop();

        public Activated()
        {
        }

        public static SkillBase Create()
        {
            return new Activated();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        public override bool IsPlayEffect()
        {
            return false;
        }

        public override bool IsRunning(Player current_player, Player target_player)
        {
            // Running means any state other than NONE, including END, until Stop resets it.
            if (m_State != STATE.NONE)
            {
                return true;
            }

            return false;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // When idle, the skill is ready only if it is enabled, in the MAIN phase, on the
            // owner's turn and with at least SELECT_ENERGY_NUM energy cards; one energy card, for
            // example, leaves it not ready.
            if (m_State == STATE.NONE)
            {
                if (!IsEnableSkill(current_player, target_player))
                {
                    return SetReady(false);
                }
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady(false);
                }
                if (!IsCurrentTurn(state_info, current_player))
                {
                    return SetReady(false);
                }
                if (current_player.EnergyCard.Count < SELECT_ENERGY_NUM)
                {
                    return SetReady(false);
                }

                m_ExecTurn = state_info.Turn;
                return SetReady(true);
            }

            // While the skill runs, the recorded turn gets whatever SetReady(false) returns, and
            // any later turn returns true directly.
            if (m_ExecTurn == state_info.Turn)
            {
                return SetReady(false);
            }

            return true;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                PlayLogInfo = log;
                m_State = STATE.ENERGY_TO_DROP_IN;
                // The ready flag is cleared as soon as the skill starts, so it is not offered
                // again while it runs.
                SetReady(false);
                return true;
            }

            // A Start while the skill is already running stops it and reports failure.
            Stop();
            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;
            switch (m_State)
            {
                case STATE.ENERGY_TO_DROP_IN:
                    m_EnergyToDrop.TypeClear();

                    // The log's own player must pick exactly SELECT_ENERGY_NUM energies. The other
                    // side loads the count and indices from the log and replays them.
                    bool is_log_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                    if (is_log_player)
                    {
                        m_EnergyToDrop.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                        m_EnergyToDrop.SelectCardListFlow.NeedNum = SELECT_ENERGY_NUM;
                    }
                    else
                    {
                        int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0695.SELECT_ENERGY_NUM];
                        m_EnergyToDrop.m_SelectNum = select_num;
                        for (int i = 0; i < select_num; i++)
                        {
                            m_EnergyToDrop.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0695.SELECT_ENERGY_INDEX + i]);
                        }
                    }
                    
                    m_EnergyToDrop.StartFlow(is_log_player, current_player, target_player, false);
                    m_State = STATE.ENERGY_TO_DROP;
                    break;

                case STATE.ENERGY_TO_DROP:
                    if (m_EnergyToDrop.UpdateFlow(phase, StateInfo, Info))
                    {
                        // When the energy flow completes, the choosing side writes the count and
                        // each index into the log and sends it.
                        is_log_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        if (is_log_player)
                        {
                            int select_energy_num = m_EnergyToDrop.m_SelectNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0695.SELECT_ENERGY_NUM] = select_energy_num;
                            for (int i = 0; i < select_energy_num; i++)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0695.SELECT_ENERGY_INDEX + i] = m_EnergyToDrop.m_SelectIndex[i];
                            }

                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        int target_hand_num = target_player.HandCard.Count;
                        if (target_hand_num > 0)
                        {
                            OpponentSelectIn(current_player, target_player);
                            
                            m_MultiHandToDrop.Clear();
                            
                            //ドロップ
                            PlayLogInfo = null;
                            // Roles swap for the discard: the non-log side chooses from its own
                            // hand, while the log side waits in CONNECT_WAITING.
                            if (!is_log_player)
                            {
                                Field.Instance.m_FieldUI.FadeIn(0.4f);
                                PlayLogInfo = new PlayLogInfo(StateInfo);
                                PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                                
                                Field.Instance.m_FieldUI.FadeIn(0.4f);
                                // The count is capped at HAND_DROP_NUM: a hand of 1 discards 1,
                                // and a hand of 5 discards 2.
                                m_MultiHandToDrop.StartFlow(true, (target_hand_num > HAND_DROP_NUM) ? HAND_DROP_NUM : target_hand_num);
                                m_State = STATE.HAND_DROP;
                            }
                            else
                            {
                                m_State = STATE.CONNECT_WAITING;
                            }
                        }
                        else
                        {
                            // With no opponent hand cards, the log player records a hand count of
                            // 0 and sends the log again before ending.
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0695.SELECT_HAND_NUM] = 0;
                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            m_State = STATE.END;
                        }
                    }

                    break;

                case STATE.HAND_DROP:
                case STATE.TIME_OUT_AFTER:
                    // On the choosing side, a timeout on the target's clock hands the pick to
                    // SetRandomCard and logs USED_RANDOM. Moving to TIME_OUT_AFTER stops this from
                    // repeating, while the flow keeps running.
                    if(m_State != STATE.TIME_OUT_AFTER && SingletonMonoBehaviour<ChessClock>.Instance.IsTimeOut(target_player.HeroCard.PlayerType) && PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                    {
                        m_MultiHandToDrop.SetRandomCard(target_player);
                        PlayLogInfo.Param[(int)SKILL_PARAM_0695.USED_RANDOM] = (int)USED_RANDOM.YES;
                        m_State = STATE.TIME_OUT_AFTER;
                    }
                    
                    if (m_MultiHandToDrop.UpdateFlow(Info, target_player))
                    {
                        OpponentSelectEnd(current_player, target_player);
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            // The hand count and each index are logged in slot order starting at
                            // SELECT_HAND_INDEX_1.
                            int select_num = m_MultiHandToDrop.SelectNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0695.SELECT_HAND_NUM] = select_num;
                            for (int i = 0; i < select_num; i++)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0695.SELECT_HAND_INDEX_1 + i] =
                                    m_MultiHandToDrop.m_SelectHandIndex[i];
                            }

                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                        
                        // Both paths end through FADEOUT, which holds the skill until the fade
                        // completes.
                        Field.Instance.m_FieldUI.FadeOut(null);
                        m_State = STATE.FADEOUT;
                    }

                    break;

                case STATE.CONNECT_WAITING:
                    if (!Setting.Instance.m_IsPvp)
                    {
                        PlayLogInfo log_info = new PlayLogInfo(StateInfo.Clone());
                        log_info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        log_info.LogType = PlayLogInfo.TYPE.SKILL;
                        log_info.Param[(int)SKILL_PARAM_0695.SELECT_HAND_NUM] = 0;
                    }

                    // The side that chose energies waits here, and the clock runs for the
                    // opponent, who is choosing.
                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(target_player.HeroCard.PlayerType);
                    }

                    PlayLogInfo play_log_info = PlayLog.Instance.GetLog();
                    if (play_log_info != null)
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                        // A SKILL log carries the opponent's discard; any other kind of log is
                        // handed to the phase.
                        if (play_log_info.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            PlayLogInfo = play_log_info;
                            int enemy_drop_num = PlayLogInfo.Param[(int)SKILL_PARAM_0695.SELECT_HAND_NUM];
                            // When the chooser used a random pick, the same RandomSelectIndex call
                            // is repeated here and its result is not used, matching the call made
                            // on timeout.
                            if(PlayLogInfo.Param[(int)SKILL_PARAM_0695.USED_RANDOM] == (int)USED_RANDOM.YES)
                            {
                                RandomSelectIndex(target_player.HandCard.Count, enemy_drop_num);
                            }
                            

                            // The logged indices are appended and replayed through
                            // StartFlow(false), without asking this side.
                            for (int i = 0; i < enemy_drop_num; i++)
                            {
                                m_MultiHandToDrop.m_SelectHandIndex.Add(PlayLogInfo.Param[(int)SKILL_PARAM_0695.SELECT_HAND_INDEX_1 + i]);
                            }

                            m_MultiHandToDrop.StartFlow(false, enemy_drop_num);
                            m_State = STATE.HAND_DROP;
                        }
                        else
                        {
                            phase.CommonPlayLogSetting(play_log_info);
                        }
                    }
                    break;

                case STATE.FADEOUT:
                    // The skill moves on only once the fade has finished, so END never runs during
                    // the fade.
                    if(!Field.Instance.m_FieldUI.IsFadeActive())
                    {
                        m_State = STATE.END;
                    }
                    break;

                case STATE.END:
                    is_end = true;
                    break;
            }

            return is_end;
        }

        public override void Stop()
        {
            // Going back to NONE makes IsRunning false and lets IsExecute check readiness again.
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }
    }

    public class Attack : DefaultAttack
    {
        const int DRAW_PARAM = 1;
        const int POWER_UP_PARAM = 10000;
        const int ENEMY_HAND_BORDER = 3;

        public Attack()
        {
        }

        public static SkillBase Create()
        {
            Attack kienzan = new Attack();
            // Draws one card to hand, with POWER_UP_PARAM passed as the power value.
            kienzan.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
            return kienzan;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;
            if (m_DefState == DEF_STATE.UP)
            {
                // The condition is checked at the moment of UP. With 3 opponent hand cards the
                // flag is set and the boost applies; with 4 it is not.
                m_UpFlag = target_player.HandCard.Count <= ENEMY_HAND_BORDER;
                if (m_UpParam > 0 && m_UpFlag)
                {
                    CommonFieldPowerUp(aip, m_UpParam);
                }

                // UP finishes in this one call and moves to UP_WAITING; every other stage goes to
                // DefaultAttack.
                is_end = true;
                m_DefState = DEF_STATE.UP_WAITING;
            }
            else
            {
                is_end = base.Update(phase, current_player, target_player);
            }

            return is_end;
        }
    }
}
