/*
 * Runs a card skill as a per-frame state machine. IsExecute gates activation, Start arms it, and
 * Update is called repeatedly until it returns true. On activation, AttackInvalid is applied to
 * the target player. The operating player may then confirm sending one of their own battle-zone
 * cards to the drop zone, after which one card from the target player's hand goes through
 * MultiHandToDrop. When the operation is local, that hand card is preselected by AIPlayHandDrop.
 * When it is not local, the choice arrives as a SKILL play log built by AIPlayLog, whose Param
 * slots carry the count and battle index.
 */
using System.Collections.Generic;

namespace Battle
{
    namespace Skill_NA_0151
    {
        /// <summary>
        /// 0151_超ウーブ
        /// </summary>
        public class CounterAttack : DefaultCounterAttackInvalid
        {
            /// <summary>
            /// Slots in PlayLogInfo.Param for this skill: AIPlayLog writes SELECT_NUM and
            /// SELECT_BATTLE_INDEX after base.AIPlayLog has run, and the CONNECT_WAITING step reads
            /// them back from the incoming log.
            /// </summary>
            protected enum SKILL_PARAM_SUB
            {
                SELECT_NUM = 3,       // 選択するドロップにするカード枚数
                SELECT_BATTLE_INDEX = 4,       // 選択したカードのインデックス
                SELECT_HAND_INDEX = 5,       // 選択したカードのインデックス
            }

            /// <summary>
            /// Steps of Update; each call handles the current step and may advance it. CONFIRM_WAIT
            /// has no case in Update, so the machine idles there until one of the confirm button
            /// callbacks sets the next state.
            /// </summary>
            private enum STATE
            {
                NONE = 0,           // 未発動状態
                EXEC,               // 発動開始
                CONFIRM,            // 確認UI待ち
                CONFIRM_WAIT,       // 確認UI待ち
                BATTLE_TO_DROP_START,   // バトルゾーンのカードをドロップゾーンへ開始
                BATTLE_TO_DROP,         // バトルゾーンのカードをドロップゾーンへ
                HAND_TO_DROP,           // ドロップゾーンへ送る手札
                CONNECT_WAITING,    // 通信相手が選ぶか待ち
                END,                // 終了処理
            }

            /// <summary>
            /// Number of hand cards requested from the target, and the value written into the log's
            /// SELECT_NUM slot when a battle card is chosen.
            /// </summary>
            private const int SELECT_NUM = 1;

            /// <summary>
            /// NONE means idle; IsExecute and Start both refuse while it holds any other value,
            /// which keeps a second activation from starting during a running one.
            /// </summary>
            private CounterAttack.STATE m_State;

            /// <summary>
            /// Only read and reset here: when set, IsExecute clears this player's
            /// IsCharacterAttackInvalid flag at end of turn and drops the reference.
            /// </summary>
            private Player m_TargetPlayer;
            private int m_SelectNum;                                // 選択するドロップ対象の枚数
            /// <summary>
            /// Sub-flows kept across activations; each is started with StartFlow and then polled
            /// with UpdateFlow until it reports done.
            /// </summary>
            private BattleToDrop m_BattleToDrop = new BattleToDrop();
            private Card m_SelectCard;                              // 選択したカード。
            private MultiHandToDrop m_MultiHandToDrop = new MultiHandToDrop();
            /// <summary>
            /// SysIDs of target hand cards that were dimmed before the hand selection, so their dim
            /// state can be put back once the drop finishes.
            /// </summary>
            private List<string> m_DIMList = new List<string>();
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public CounterAttack() : base() { }

            /// <summary>
            /// Factory returning a new instance whose state is NONE and whose lists are empty.
            /// </summary>
            public static SkillBase Create()
            {
                return new CounterAttack();
            }

            /// <summary>
            /// 発動効果を再生する必要のあるものはTrueを返す
            /// </summary>
            public override bool IsPlayEffect()
            {
                return true;
            }

            /// <summary>
            /// 発動出来るかを返す
            /// </summary>
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // The end-of-turn cleanup runs before the other checks, so it happens even on
                // calls where the skill cannot fire.
                if (m_TargetPlayer != null)
                {
                    if (IsEndTurn(state_info))
                    {
                        // ターンの最後に外しとく。
                        m_TargetPlayer.IsCharacterAttackInvalid = false;
                        m_TargetPlayer = null;
                    }
                }

                if (m_State != STATE.NONE)
                {
                    return false;
                }

                if (!IsEnableSkill(current_player, target_player))
                {
                    return false;
                }

                // Activation also requires the current player's hero card Color to equal "3"; any
                // other value, null included, returns false.
                if(current_player.HeroCard.Color != "3")
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// 効果開始
            /// </summary>
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // A running activation is not restarted; the caller gets false and the existing
                // state and log are kept.
                if (m_State != STATE.NONE)
                {
                    return false;
                }

                PlayLogInfo = log;

                Info.IsUpdateParam = true;

                m_State = STATE.EXEC;

                return true;
            }

            /// <summary>
            /// 更新
            /// </summary>
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool is_end = false;

                switch (m_State)
                {
                    case STATE.EXEC:
                        {
                            // Invalidation on the target comes first, before any choice, so it
                            // applies even when the operator declines or has no battle cards.
                            AttackInvalid(target_player);

                            // Local operation shows the confirm UI; otherwise the choice is
                            // awaited as a play log in CONNECT_WAITING.
                            bool is_self = IsOperationPlayer(StateInfo, current_player);

                            if (is_self)
                            {

                                // With no character cards in the battle zone there is nothing to
                                // send, so the skill ends right after the invalidation.
                                if (current_player.GetCharacterCardCount() > 0)
                                {
                                    Field.Instance.m_FieldUI.FadeIn(0.4f);
                                    m_State = STATE.CONFIRM;
                                }
                                else
                                {
                                    m_State = STATE.END;
                                }
                            }
                            else
                            {
                                m_State = STATE.CONNECT_WAITING;
                            }
                        }
                        break;
                    // Both callbacks stop the clock and only change m_State; the actual work runs
                    // on later Update calls.
                    case STATE.CONFIRM:
                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_151"));
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
                        Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() =>
                        {
                            // 計測停止
                            ChessClock.Instance.StopTime();

                            // うんにゃにしか返らないので
                            Field.Instance.m_FieldUI.FadeOut(null, 0.2f);

                            m_State = STATE.END;
                        });
                        // Accepting moves this skill card's own info to the drop position and
                        // takes away control before the battle-zone drop starts.
                        Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() =>
                        {
                            // 計測停止
                            ChessClock.Instance.StopTime();

                            Info.Position = CardInfo.POSITION.DROP;
                            Info.SetState(CardInfo.STATE.MOVE, true);
                            Info.SetState(CardInfo.STATE.CONTROL, false);

                            m_State = STATE.BATTLE_TO_DROP_START;
                        });

                        // Set after the callbacks are registered, so a later button press
                        // overwrites CONFIRM_WAIT with its own next state.
                        m_State = STATE.CONFIRM_WAIT;
                        break;
                    // Local path: the index argument is -1 and the first argument true, while
                    // CONNECT_WAITING passes the logged battle index and false.
                    case STATE.BATTLE_TO_DROP_START:
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                        // バトル1回自爆
                        m_BattleToDrop.StartFlow(true, -1, StateInfo.IsBattleChange);

                        m_State = STATE.BATTLE_TO_DROP;
                        break;
                    case STATE.BATTLE_TO_DROP:
                        // Both the local and the log-driven path arrive here; nothing below runs
                        // until the battle-zone drop flow reports done.
                        if (m_BattleToDrop.UpdateFlow(Info, current_player))
                        {
                            Field.Instance.m_FieldUI.FadeOut(null, 0f);

                            // An empty target hand skips the hand drop and goes straight to END.
                            if (target_player.HandCard.Count > 0)
                            {
                                // If the card just dropped was the target's current TargetCard,
                                // the targeting arrow is switched off and cancelled so it no
                                // longer points at that card.
                                if((m_BattleToDrop.DropCard != null) && (target_player.TargetCard == m_BattleToDrop.DropCard.Info)){
                                    Field.Instance.m_TargetArrow.ArrowEnable(false);
                                    Field.Instance.m_TargetArrow.Cancel();
                                }

                                m_MultiHandToDrop.Clear();

                                bool is_self = IsOperationPlayer(StateInfo, current_player);

                                // Every target hand card is undimmed so it can be selected; the
                                // SysIDs of those that were dimmed are saved in m_DIMList first.
                                m_DIMList.Clear();
                                // 入力を受け付けるように
                                for (int i = 0; i < target_player.HandCard.Count; ++i)
                                {
                                    if (target_player.HandCard[i].IsState(CardInfo.STATE.DIM) == true)
                                    {
                                        m_DIMList.Add(target_player.HandCard[i].SysID);
                                    }

                                    target_player.HandCard[i].SetState(CardInfo.STATE.DIM, false);
                                    target_player.HandCard[i].IsUpdateParam = true;
                                }
                                Info.SetState(CardInfo.STATE.CONTROL, false);
                                Info.SetState(CardInfo.STATE.MOVE, true);
                                // On local operation the index AIPlayHandDrop picks from the
                                // target's hand is added as the selection before the flow starts.
                                if (is_self)
                                {
                                    int dropIndex = AIPlayHandDrop(current_player, target_player);

                                    m_MultiHandToDrop.AddSelectIndex(dropIndex);
                                }
                                // The first argument is the negation of is_self, and exactly
                                // SELECT_NUM, that is one card, is requested.
                                m_MultiHandToDrop.StartFlow(!is_self, SELECT_NUM);
                                m_State = STATE.HAND_TO_DROP;
                            }
                            else
                            {
                                m_State = STATE.END;
                            }
                        }
                        break;
                    case STATE.HAND_TO_DROP:
                        // Once done, dim flags are rebuilt by SysID membership, so every card
                        // sharing a recorded SysID is dimmed: with two "140" cards of which only
                        // one was dimmed, both end up dimmed, and all other cards end up undimmed.
                        if (m_MultiHandToDrop.UpdateFlow(Info, target_player))
                        {
                            for (int i = 0; i < target_player.HandCard.Count; ++i)
                            {
                                var same = m_DIMList.Contains(target_player.HandCard[i].SysID);

                                target_player.HandCard[i].SetState(CardInfo.STATE.DIM, same);
                                target_player.HandCard[i].IsUpdateParam = true;
                            }

                            m_State = STATE.END;
                        }
                        break;

                    case STATE.CONNECT_WAITING:
                        // Against the computer the thinking routine may queue a log for this
                        // skill; in PvP nothing is added here and the state only polls PlayLog.
                        if (!Setting.Instance.m_IsPvp)
                        {
                            PlayLogInfo ai_skill_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                            if (ai_skill_log != null)
                            {
                                PlayLog.Instance.AddLog(ai_skill_log);
                            }
                        }

                        // The clock runs for this card's player while waiting and is stopped again
                        // as soon as a log arrives.
                        if (ChessClock.Instance.IsStop())
                        {
                            ChessClock.Instance.CountStart(Info.PlayerType);
                        }

                        {
                            // A null log means nothing has arrived yet; the state stays
                            // CONNECT_WAITING and is polled again on the next call.
                            PlayLogInfo play_log = PlayLog.Instance.GetLog();
                            if (play_log != null)
                            {
                                ChessClock.Instance.StopTime();

                                // A SKILL log becomes this skill's PlayLogInfo; a SELECT_NUM of 0,
                                // which AIPlayLog writes when no battle card qualifies, ends the
                                // skill without any drop.
                                if (play_log.LogType == Battle.PlayLogInfo.TYPE.SKILL)
                                {
                                    PlayLogInfo = play_log;
                                    int selectNum = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_NUM];
                                    
                                    // バトルゾーンからドロップゾーンへ送る
                                    if (selectNum > 0)
                                    {
                                        m_BattleToDrop.StartFlow(false, PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX], StateInfo.IsBattleChange);

                                        m_State = STATE.BATTLE_TO_DROP;
                                    }
                                    else
                                    {
                                        m_State = STATE.END;
                                    }
                                }
                                else
                                {
                                    // Logs of any other type are handed to the phase, and the
                                    // skill keeps waiting for its own.
                                    phase.CommonPlayLogSetting(play_log);
                                }

                            }
                        }
                        break;

                    // Every ending path passes here: the confirm UI is hidden, the state returns
                    // to NONE so the skill can fire again, and completion is reported.
                    case STATE.END:
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(false);

                        m_State = STATE.NONE;
                        is_end = true;
                        break;
                }

                return is_end;
            }

            /// <summary>
            /// 行動、PLAY_LOG生成
            /// </summary>
            /// <param name="ai_log"></param>
            /// <param name="current_player"></param>
            /// <param name="target_player"></param>
            public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
            {
                base.AIPlayLog(ai_log, current_player, target_player);

                // Defaults meaning no drop; they stay unless a battle card qualifies below.
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_NUM] = 0;
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] = -1;

                if (current_player.CharacterCard.Count > 0)
                {
                    // First choice is the battle card with SysID "138", taken only if the hand
                    // also holds a "136" or "137".
                    bool isHandCard = current_player.HandCard.FindIndex(x => x.SysID == "136" || x.SysID == "137") != -1;
                    var index138 = current_player.CharacterCard.FindIndex(x => x.SysID == "138");
                    if ((index138 != -1) && isHandCard)
                    {
                        ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] = current_player.CharacterCard[index138].PosIndex;
                    }

                    if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] == -1)
                    {
                        // Otherwise the battle cards are scanned in list order and the first whose
                        // SysID is one of the five cases wins, so card order decides, not case
                        // order: cards "100", "144", "140" at PosIndex 0, 1, 2 give index 1.
                        for (int i = 0; i < current_player.CharacterCard.Count; ++i)
                        {
                            switch (current_player.CharacterCard[i].SysID)
                            {
                                case "140":
                                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] = current_player.CharacterCard[i].PosIndex;
                                    break;
                                case "144":
                                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] = current_player.CharacterCard[i].PosIndex;
                                    break;
                                case "145":
                                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] = current_player.CharacterCard[i].PosIndex;
                                    break;
                                case "147":
                                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] = current_player.CharacterCard[i].PosIndex;
                                    break;
                                case "148":
                                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] = current_player.CharacterCard[i].PosIndex;
                                    break;
                            }

                            if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] != -1)
                            {
                                break;
                            }
                        }
                    }

                    // A chosen index sets SELECT_NUM to 1, which tells CONNECT_WAITING to start
                    // the battle drop with that index.
                    if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] != -1)
                    {
                        ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_NUM] = SELECT_NUM;
                    }
                }
            }

            /// <summary>
            /// Returns the PosIndex of one card in the target's hand, trying three tiers in turn: a
            /// fixed priority list, then cards with duplicates, then a second fixed list; -1 when
            /// no tier yields a card.
            /// </summary>
            public int AIPlayHandDrop(Player current_player, Player target_player)
            {
                List<CardInfo> dropList = new List<CardInfo>();

                {
                    List<CardInfo> handList_temp = new List<CardInfo>(target_player.HandCard);
                    string[] dropList_temp = new string[]{
                        "164", "165", "166", "167",
                        "143", "123", "125", "142",
                        "108", "118", "119", "120",
                        "177", "179", "178", "171",
                    };

                    // Result order follows this array, not the hand: for each ID the first hand
                    // card with that SysID is taken, so the earliest listed ID present wins.
                    for (int i = 0; i < dropList_temp.Length; ++i)
                    {
                        int index = handList_temp.FindIndex(x => x.SysID == dropList_temp[i]);
                        if (index != -1)
                        {
                            dropList.Add(handList_temp[index]);
                        }
                    }
                }

                if (dropList.Count < 1)
                {
                    //同じカードがあったら
                    List<CardInfo> usefulList = new List<CardInfo>();
                    List<CardInfo> handList_temp = new List<CardInfo>(target_player.HandCard);
                    foreach(CardInfo info in handList_temp)
                    {
                        // Each card is counted against the whole hand, so every copy of a repeated
                        // SysID is added; a pair contributes both cards.
                        int count = handList_temp.FindAll(temp => temp.SysID == info.SysID).Count;
                        if(count >= 2)
                        {
                            usefulList.Add(info);
                        }
                    }

                    if(usefulList.Count > 0)
                    {
                        // Negating CompareTo sorts by ComboPower from highest to lowest; List.Sort
                        // is not stable, so cards with equal ComboPower have no set order.
                        usefulList.Sort((x, y) => -x.ComboPower.CompareTo(y.ComboPower));
                        for(int i = 0;i < usefulList.Count;++i)
                        {
                            dropList.Add(usefulList[i]);
                        }
                    }

                }

                // Last tier, reached only when both earlier tiers found nothing; it uses the same
                // first-match-per-ID rule as the first list.
                if (dropList.Count < 1)
                {
                    List<CardInfo> handList_temp = new List<CardInfo>(target_player.HandCard);
                    string[] dropList_temp = new string[]{
                        "156", "159", "160", "161", "154", "157", "155", "158", "162", "163",
                        "145", "144", "141", "146", "140", "150", "151", "149", "148", "139",
                        "136", "137", "138", "147", "105", "110", "113", "112", "121", "109",
                        "122", "111", "103", "18", "183", "170", "182", "180", "181", "176",
                        "175", "172", "173", "174",
                    };

                    for (int i = 0; i < dropList_temp.Length; ++i)
                    {
                        int index = handList_temp.FindIndex(x => x.SysID == dropList_temp[i]);
                        if (index != -1)
                        {
                            dropList.Add(handList_temp[index]);
                        }
                    }

                }

                const int DROP_SELECT_CARD = 1;

                // The loop returns on its first pass, so the result is the PosIndex of
                // dropList[0].
                if (dropList.Count >= DROP_SELECT_CARD)
                {
                    for (int i = 0; i < DROP_SELECT_CARD; ++i)
                    {
                        return dropList[i].PosIndex;
                    }

                }
                return -1;
            }
        }
    }
}
