/*
 * Runs a main-phase skill that discards one chosen hand card, draws two cards from the deck and
 * may then move life cards to the hand. IsExecute decides whether the skill can be used, and Start
 * only moves it into CONNECT_WAITING. Update is then polled every tick and walks CONNECT_WAITING,
 * HAND_TO_DROP, DRAW_WAIT, LIFE_TO_HAND and END, handing each step to a helper flow object and
 * moving on when that flow's UpdateFlow reports it is done. The choices travel in the Param array
 * of the skill's PlayLogInfo at the SKILL_PARAM_SUB indices, whether AIPlayLog filled them or they
 * arrived as a received log. Stop and Reset only return the state to NONE.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    namespace Skill_NA_0152
    {
        /// <summary>
        /// 0152_
        /// </summary>
        public class Activated : SkillBase
        {
            /// <summary>
            /// These are indices into PlayLogInfo.Param. Index 3 holds a hand position, or -1 for
            /// no choice, and index 4 holds a life count that is acted on only when it is above
            /// zero.
            /// </summary>
            public enum SKILL_PARAM_SUB
            {
                SELECT_HAND_INDEX_1 = 3,      // 手札から選ぶカードの位置
                SELECT_LIFE_NUM = 4,          // ライフに行く数
            }

            /// <summary>
            /// Any value other than NONE makes IsRunning true and switches IsExecute to its
            /// end-of-turn branch.
            /// </summary>
            private enum STATE
            {
                NONE = 0,           // 未発動状態
                HAND_TO_DROP,                // ドロップ
                DRAW_WAIT,                   // 引く処理
                LIFE_TO_HAND,                 // ライフドロー
                CONNECT_WAITING,    // 通信相手が選ぶか待ち
                FADE_OUT,                   // フェイド
                END,                // 終了処理
            }

            /// <summary>
            /// HAND_DROP is the discard count given to MultiHandToDrop.StartFlow, and DRAW_NUM is
            /// the count given to DeckDrawToHand.StartFlow.
            /// </summary>
            private const int HAND_DROP = 1;
            private const int DRAW_NUM = 2;
            private const int LIFE_NUM = 1;

            /// <summary>
            /// Hand cards are selectable only if their CharaID contains one of these two strings
            /// (see IsSelectableCard).
            /// </summary>
            private const string TARGET_CHARA_ID = "孫悟空:Br";
            private const string TARGET_CHARA_ID_2 = "ベジータ:Br";

            private Activated.STATE m_State;

            private Player m_CurrentPlayer;
            private Player m_TargetPlayer;
            private CardInfo m_SelectCard;                              // 選択したカード。
            /// <summary>
            /// The three helper flows are created once per instance and reused on every activation.
            /// MultiHandToDrop is cleared explicitly before reuse, while the other two are
            /// restarted through StartFlow.
            /// </summary>
            private MultiHandToDrop m_MultiHandToDrop = new MultiHandToDrop();
            private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();
            private LifeDrawToHand m_LifeDrawToHand = new LifeDrawToHand();

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public Activated() : base() { }

            /// <summary>
            /// Each call yields a new instance with its own state and helper flows.
            /// </summary>
            public static SkillBase Create()
            {
                return new Activated();
            }

            /// <summary>
            /// スキルの種類を返す
            /// </summary>
            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            /// <summary>
            /// スキルのエフェクトを再生
            /// </summary>
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
            }

            /// <summary>
            /// 発動効果を再生する必要のあるものはTrueを返す
            /// </summary>
            public override bool IsPlayEffect()
            {
                return false;
            }

            /// <summary>
            /// 実行中か
            /// </summary>
            public override bool IsRunning(Player current_player, Player target_player)
            {
                if (m_State != STATE.NONE)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// 発動出来るかを返す
            /// </summary>
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // Use conditions are checked only while idle. Each failing test returns the value
                // of SetReady(false), so the first condition that fails decides the result.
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

                    // The skill is blocked when the player has 4 or more fighters in play.
                    if (current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
                    {
                        return SetReady(false);
                    }

                    // More than 2 cards must remain in the deck so that drawing DRAW_NUM (2) cards
                    // cannot empty it.
                    if (current_player.Deck.GetRestNum(false) <= 2)
                    {
                        return SetReady(false);
                    }

                    //選択できるカードがあるか
                    bool isUseful = false;
                    // The loop stops at the first hand card that passes IsSelectableCard. An empty
                    // hand leaves isUseful false and blocks the skill.
                    for (int i = 0; i < current_player.HandCard.Count; ++i)
                    {
                        if (IsSelectableCard(current_player.HandCard[i]))
                        {
                            isUseful = true;
                            break;
                        }
                    }

                    if (!isUseful)
                    {
                        return SetReady(false);
                    }

                    return SetReady(true);
                }
                else
                {
                    // While the skill is running, it reports not ready until the end of the turn,
                    // and then returns true.
                    if (!IsEndTurn(state_info))
                    {
                        return SetReady(false);
                    }
                }
                // This is reached only from the running branch at end of turn, and it returns true
                // without calling SetReady, unlike every other exit.
                return true;
            }

            /// <summary>
            /// 効果開始
            /// </summary>
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                if (m_State != STATE.NONE)
                {
                    // A second Start while running resets the state to NONE and fails instead of
                    // restarting the flow.
                    Stop();
                    return false;
                }

                // The log passed in is kept only until CONNECT_WAITING receives a SKILL log, which
                // then replaces it as the source of the Param choices.
                PlayLogInfo = log;

                m_SelectCard = Info;

                // Both local and remote use go through CONNECT_WAITING, so the hand choice always
                // comes from a play log.
                m_State = STATE.CONNECT_WAITING;

                // Start returns true after changing state alone; every card movement happens in
                // later Update calls.
                SetReady(false);

                return true;
            }

            /// <summary>
            /// 更新
            /// </summary>
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                // Update returns true only on a tick where the state is already END. The tick that
                // sets END returns false, so finishing takes at least one more call.
                bool is_end = false;

                switch (m_State)
                {
                    case STATE.HAND_TO_DROP:
                        // UpdateFlow is polled every tick until the discard is done. After that,
                        // FadeOut is called again on each tick for as long as the log is still
                        // playing.
                        if (m_MultiHandToDrop.UpdateFlow(Info, current_player))
                        {
                            Field.Instance.m_FieldUI.FadeOut(null, 0f);

                            // The draw starts only once IsPlayPlayerLog is false for this skill's
                            // log. Until then this state keeps polling.
                            if (!PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                // デッキから手札へ引く処理
                                m_DeckDrawToHand.StartFlow(DRAW_NUM);
                                m_State = STATE.DRAW_WAIT;
                            }
                        }
                        break;

                    case STATE.DRAW_WAIT:
                        // Once the two cards are drawn, the life count from the log decides
                        // whether a life draw follows or the flow ends.
                        if (m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player))
                        {
                            //ライフドローへ
                            if (PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_LIFE_NUM] > 0)
                            {
                                // Min caps the request at the life actually held. A requested 1
                                // with 3 life cards gives 1, and with 0 life cards it gives 0, so
                                // the flow starts with nothing to move.
                                m_LifeDrawToHand.StartFlow(Mathf.Min(current_player.LifeCard.Count, PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_LIFE_NUM]));
                                m_State = STATE.LIFE_TO_HAND;
                            }
                            else
                            {
                                // 終了
                                m_State = STATE.END;
                            }
                        }
                        break;

                    case STATE.LIFE_TO_HAND:
                        if (m_LifeDrawToHand.UpdateFlow(phase, current_player, target_player))
                        {
                            // 終了
                            m_State = STATE.END;
                        }
                        break;

                    case STATE.CONNECT_WAITING:
                        // Outside PvP, the thinking routine is asked on every waiting tick and any
                        // log it returns is queued. Its choice therefore arrives through the same
                        // GetLog path as one from a remote player.
                        if (!Setting.Instance.m_IsPvp)
                        {
                            PlayLogInfo ai_skill_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                            if (ai_skill_log != null)
                            {
                                PlayLog.Instance.AddLog(ai_skill_log);
                            }
                        }

                        if (ChessClock.Instance.IsStop())
                        {
                            // The clock runs for the skill owner's side while the choice is
                            // awaited.
                            ChessClock.Instance.CountStart(current_player.HeroCard.PlayerType);
                        }

                        {
                            // GetLog is polled every tick. A null result means nothing has
                            // arrived, and the state stays CONNECT_WAITING.
                            PlayLogInfo playLog = PlayLog.Instance.GetLog();
                            if (playLog != null)
                            {
                                // The clock is stopped for every received log, including logs that
                                // are not of type SKILL.
                                ChessClock.Instance.StopTime();

                                if (playLog.LogType == Battle.PlayLogInfo.TYPE.SKILL)
                                {
                                    PlayLogInfo = playLog;

                                    // An index of -1 means no selectable card was chosen, and the
                                    // skill ends without drawing.
                                    if (PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] != -1)
                                    {
                                        // Clearing first drops indices left from an earlier
                                        // activation, so only the one logged position is
                                        // discarded.
                                        m_MultiHandToDrop.Clear();
                                        m_MultiHandToDrop.m_SelectHandIndex.Add(PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1]);
                                        m_MultiHandToDrop.StartFlow(false, HAND_DROP);
                                        m_State = STATE.HAND_TO_DROP;
                                    }
                                    else
                                    {
                                        // ドロップ枚数0
                                        m_State = STATE.END;
                                    }
                                }
                                else
                                {
                                    // Logs of other types go to the phase's common handling, and
                                    // the skill keeps waiting for its own SKILL log.
                                    phase.CommonPlayLogSetting(playLog);
                                }
                            }
                        }
                        break;
                    // No state in this file ever moves to FADE_OUT.
                    case STATE.FADE_OUT:
                        if (!Field.Instance.m_FieldUI.IsFadeActive())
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

            /// <summary>
            /// 停止
            /// </summary>
            public override void Stop()
            {
                m_State = STATE.NONE;
            }

            /// <summary>
            /// 状態リセット
            /// </summary>
            public override void Reset()
            {
                Stop();
            }

            public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
            {
                // After the base fills the common log fields, both choices are reset to their
                // no-op values. If no hand card matches below, the hand index stays -1 and the
                // skill ends without discarding or drawing.
                base.AIPlayLog(ai_log, current_player, target_player);

                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = -1;
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_LIFE_NUM] = 0;

                List<CardInfo> handList = new List<CardInfo>(current_player.HandCard);

                // Only selectable cards remain as candidates. The position written to the log
                // comes from each CardInfo's PosIndex, not from its place in this filtered list.
                handList.RemoveAll(info => !IsSelectableCard(info));

                string[] dropList = null;
                // The order of preference changes with energy: with exactly 1 energy card "158" is
                // tried first, otherwise "159" is.
                switch (current_player.EnergyCard.Count)
                {
                    case 1:
                        dropList = new string[]{
                            "158",
                            "155",
                            "159",
                            "156",
                        };
                        break;

                    default:
                        dropList = new string[]{
                            "159",
                            "156",
                            "158",
                            "155",
                        };
                        break;
                }

                // Every card whose SysID appears at least twice among the candidates is added, so
                // a pair contributes both copies. For example, two "156" cards and one "159" card
                // give a two-entry list holding the two "156" copies.
                List<CardInfo> usefulList = new List<CardInfo>();
                foreach (CardInfo info in handList)
                {
                    int count = handList.FindAll(temp => temp.SysID == info.SysID).Count;
                    if (count >= 2)
                    {
                        usefulList.Add(info);
                    }
                }

                // A card the player holds two or more copies of is discarded in preference to a
                // single copy from the same list.
                if (usefulList.Count > 0)
                {
                    // The loop walks dropList in order of preference and takes the first
                    // duplicated SysID it finds. With 2 energy cards and the hand above, "159" has
                    // no duplicate, so the PosIndex of the first "156" copy is chosen.
                    for (int i = 0; i < dropList.Length; ++i)
                    {
                        int index = usefulList.FindIndex(x => x.SysID == dropList[i]);
                        if (index != -1)
                        {
                            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = usefulList[index].PosIndex;
                            break;
                        }
                    }

                }
                // This is the fallback when no duplicate matched: it takes the first dropList
                // SysID held even once. If none of the four IDs is held, the index stays -1.
                if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] == -1)
                {
                    for (int i = 0; i < dropList.Length; ++i)
                    {
                        int index = handList.FindIndex(x => x.SysID == dropList[i]);
                        if (index != -1)
                        {
                            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = handList[index].PosIndex;
                            break;
                        }
                    }
                }

                // A life card is taken only when the player has more than 4, so a player on 4 or
                // fewer keeps their life.
                if (current_player.LifeCard.Count > 4)
                {
                    // Exactly one life card is requested, so with 5 life cards DRAW_WAIT moves
                    // Min(5, 1) = 1.
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_LIFE_NUM] = 1;
                }
            }

            /// <summary>
            /// 選択できるカードか
            /// </summary>
            protected bool IsSelectableCard(CardInfo info)
            {
                // A card qualifies when its CharaID contains either target string; no other
                // CardInfo field is checked.
                if (!CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID) &&
                    !CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID_2))
                {
                    return false;
                }
                return true;
            }
        }
    }
}
