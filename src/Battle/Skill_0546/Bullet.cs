/*
 * Runs a bullet skill that, when IsSkillExecute also finds the hero card passing
 * CardTable.IsFeatureJinzouningen, moves zero or one card matching TARGET_CHARA_ID into hand
 * through a DeckToHand flow. IsExecute arms it (NONE to BULLET_EXEC), Start moves it to IN, and
 * Update goes from IN either to a local selection or to CONNECT_WAITING, then to DECK_TO_HAND and
 * END. The active player's choice is written into PlayLogInfo.Param and added to PlayLog. The
 * other side waits for that log and replays the same choice with StartFlow(false). Stop forces
 * END, and Reset returns to NONE so the skill can fire again.
 */
using UnityEngine;

namespace Battle.Skill_0546
{
    public class Bullet : DefaultBullet
    {
        enum STATE
        {
            NONE,
            BULLET_PLACE,
            BULLET_EXEC,
            IN,
            CONNECT_WAITING,
            DECK_TO_HAND,
            END,
        }

        /// <summary>
        /// PlayLogInfo.Param slots used by this skill: slot 3 holds how many deck cards were
        /// selected, and the selected indices start at slot 4, one per card; one pick at deck index
        /// 2 gives Param[3] = 1 and Param[4] = 2.
        /// </summary>
        enum SKILL_PARAM_0546
        {
            SELECT_DECK_NUM         = 3,
            SELECT_DECK_INDEX       = 4,
        }

        const int         HEAD_DRAW_NUM = 5;
        const int         SELECT_NUM = 1;        

        STATE             m_State;
        Player            m_CurrentPlayer;
        readonly string   TARGET_CHARA_ID = "セルジュニア";
        DeckToHand        m_DeckToHand = new DeckToHand();

        public Bullet()
        {

        }

        public static SkillBase Create()
        {
            return new Bullet();
        }

        /// <summary>
        /// Reads m_CurrentPlayer, which only Start assigns, so the result depends on Start having
        /// run with the current player.
        /// </summary>
        protected override bool IsSkillExecute()
        {

            if(!IsBulletSkill(StateInfo))
            {
                return false;
            }

            if( !CardTable.IsFeatureJinzouningen(m_CurrentPlayer.HeroCard.FeatureID) )
            {
                return false;
            }

            return true;
        }

        protected override bool IsPlayEffectState()
        {
            return m_State == STATE.IN;
        }

        /// <summary>
        /// Arms the skill from NONE only for a bullet-skill trigger; while armed it keeps answering
        /// true, and once Start has moved past BULLET_EXEC every call answers false.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if(m_State == STATE.NONE)
            {
                if (!IsBulletSkill(state_info))
                {
                    return false;
                }
                m_State = STATE.BULLET_EXEC;

                return true;
            }
            else if(m_State == STATE.BULLET_EXEC)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Caches the current player for IsSkillExecute on every call, but only an armed skill
        /// (BULLET_EXEC) actually starts; otherwise the state is left unchanged.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            if (m_State == STATE.BULLET_EXEC)
            {
                m_State = STATE.IN;
                return true;
            }

            return false;
        }


        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool  ret = false;
            
            switch (m_State)
            {
                case STATE.IN:

                    // Clears selection types left from an earlier run before the three below are
                    // added again.
                    m_DeckToHand.TypeClear();

                    // Only the active turn player chooses here; the other side waits in
                    // CONNECT_WAITING for the chosen indices.
                    if (IsActiveTurnPlayer(StateInfo, current_player))
                    {
                        PlayLogInfo = new PlayLogInfo(StateInfo);
                        PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                        m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                        m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
                        m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);

                        // Allows zero to SELECT_NUM (one) picks, with HeadDrawNum 5, limited to
                        // TARGET_CHARA_ID with a count of one.
                        m_DeckToHand.SelectCardListFlow.MinNum = 0;
                        m_DeckToHand.SelectCardListFlow.MaxNum  = SELECT_NUM;
                        m_DeckToHand.SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
                        m_DeckToHand.SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID, SELECT_NUM);

                        m_DeckToHand.StartFlow(true, current_player, target_player);
                        m_State = STATE.DECK_TO_HAND;
                    }
                    else
                    {
                        m_State = STATE.CONNECT_WAITING;
                    }
                    break;



                case STATE.CONNECT_WAITING:
                   
                    // Outside PvP a SKILL log recording zero selected cards is queued here, so the
                    // GetLog below returns it and the replay picks nothing.
                    if ( !Setting.Instance.m_IsPvp )
                    {
                        var log = new PlayLogInfo(StateInfo.Clone());
                        log.LogStateInfo.PlayPlayerID = current_player.Info.ID;

                        log.LogType = PlayLogInfo.TYPE.SKILL;
                        log.Param[(int)SKILL_PARAM_0546.SELECT_DECK_NUM] = 0;
                        PlayLog.Instance.AddLog(log);
                    }

                    // The chess clock runs for Info.PlayerType while waiting and is stopped as
                    // soon as any log arrives.
                    if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                    }

                    var get_log = PlayLog.Instance.GetLog();
                    if (get_log != null)
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                        // A SKILL log carries the count at Param[3] and the indices from Param[4]
                        // onward, which are replayed into the DeckToHand flow without input. Any
                        // other log type goes to the phase's common handling, and the state stays
                        // CONNECT_WAITING.
                        if( get_log.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            PlayLogInfo   = get_log;
                            int s_num = PlayLogInfo.Param[(int)SKILL_PARAM_0546.SELECT_DECK_NUM];

                            m_DeckToHand.m_SelectNum = s_num;
                            for(int i = 0; i < s_num; i++)
                            {
                                m_DeckToHand.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0546.SELECT_DECK_INDEX + i] );
                            }

                            m_DeckToHand.StartFlow(false, current_player, target_player);
                            m_State = STATE.DECK_TO_HAND;

                        }
                        else
                        {
                            phase.CommonPlayLogSetting(get_log);
                        }
                    }
                    break;

                case STATE.DECK_TO_HAND:

                    // When the flow finishes, only the player who owns PlayLogInfo records the
                    // selection and publishes the log, so the replaying side does not add it
                    // again.
                    if (m_DeckToHand.UpdateFlow(phase, StateInfo, Info))
                    {
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            int s_num = m_DeckToHand.m_SelectNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0546.SELECT_DECK_NUM] = s_num;
                            for (int i = 0; i < s_num; i++)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0546.SELECT_DECK_INDEX + i] = m_DeckToHand.m_SelectIndex[i];
                            }

                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        m_State = STATE.END;
                    }
                   
                    break;
                // END keeps returning true on every Update until Reset sets NONE.
                case STATE.END:

                    ret = true;
                    break;
            }



            return ret;
        }

        public override void Stop()
        {
            m_State = STATE.END;
        }

        public override void Reset()
        {
            m_State = STATE.NONE;
        }
       
    }
}
