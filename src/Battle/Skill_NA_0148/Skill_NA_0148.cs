/*
 * Defines two skills for one card. Place, on entering play from hand, reveals the top five deck
 * cards, lets the player take at most one whose character ID matches the target, then moves the
 * rest of the revealed cards to the bottom and shuffles. Its state machine runs through IsExecute
 * (NONE, PLACE, PLACE_EXEC), Start (IN for the active turn player, CONNECT_WAITING otherwise),
 * then IN, DECK_TO_HAND, DECK_SHUFFLE and END, with the choice carried between sides in
 * PlayLogInfo Param slots. Automatic, for a hero of colour "3" with the Furiza-army feature, fires
 * after placement once the card records a drop action, and lets the owner set one rested energy
 * card active again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Skill_NA_0148
{
    // 配置：手札から場に出た時、デッキの上から5枚を公開し、その中から「ブロリー：Br」を含むカードを1枚まで手札に加える。
    // 残りのカードはデッキに戻してシャッフルする。
    public class Place : DefaultPlace
    {
        /// <summary>
        /// Number of top deck cards revealed; DECK_SHUFFLE also uses it to count how many go back
        /// under the deck.
        /// </summary>
        public const int HEAD_DRAW_NUM = 5;

        // スキルロジックのステートマシーン
        private enum STATE
        {
            NONE = 0,           // スキル実行前
            PLACE,              // 配置
            PLACE_EXEC,         // スキル実行配置
            IN,
            CONNECT_WAITING,    // 通信待ち
            DECK_TO_HAND,
            DECK_SHUFFLE,
            END,
        }

        /// <summary>
        /// Slot 3 holds how many cards were taken, slots 4 onward hold each chosen index; with
        /// SELECT_NUM of one only slot 4 is used.
        /// </summary>
        public enum SKILL_PARAM_SUB
        {
            SELECT_DECK_NUM = 3,     // 選択したデッキの枚数
            SELECT_DECK_INDEX_1 = 4,     // 選択したデッキのインデックス1
        }

        /// <summary>
        /// Used both by the interactive filter set up in IN and by IsSelectableCard on the AI path.
        /// </summary>
        string TARGET_CHARA_ID = "ブロリー：Br";
        /// <summary>
        /// Upper bound of the choice; the lower bound is 0, so taking nothing is allowed.
        /// </summary>
        int SELECT_NUM = 1;	// 選択数

        private STATE m_State = STATE.NONE;
        private Player m_CurrentPlayer = null;

        DeckToHand m_DeckToHand = new DeckToHand();

        public Place()
        {

        }

        public static SkillBase Create()
        {
            return new Place();
        }

        // スキルの実行条件チェック
        protected override bool IsSkillExecute()
        {
            if (IsPlaceSkill(StateInfo) == false)
            {
                return false;
            }
            return true;
        }

        // エフェクトを表示させる演出を待っているかのチェック
        protected override bool IsPlayEffectState()
        {
            return (m_State != STATE.NONE);
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                // 配置オートスキルの確認
                if (IsPlaceSkill(state_info) == false)
                {
                    return false;
                }

                // PLACE is set before the hand check; if the card did not come from hand, the
                // state stays PLACE and later calls return false until Stop or Reset.
                m_State = STATE.PLACE;
                if (IsPlaceCheck(current_player) == true)
                {
                    m_State = STATE.PLACE_EXEC;
                    // ターン毎に1回をFlagにしない
                    return true;
                }
            }
            else if (m_State == STATE.PLACE_EXEC)
            {
                // While waiting in PLACE_EXEC, IsExecute keeps returning the hand check.
                return IsPlaceCheck(current_player);
            }
            return false;
        }

        private bool IsPlaceCheck(Player current_player)
        {
            // 配置されている？
            if (Info.PrePosition != CardInfo.POSITION.HAND)
            {
                return false;
            }

            return true;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            if (m_State == STATE.PLACE_EXEC)
            {
                // Only the active turn player picks locally; the other side waits for that
                // player's log.
                m_State = (IsActiveTurnPlayer(StateInfo, current_player) == true) ? STATE.IN : STATE.CONNECT_WAITING;
                return true;
            }
            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.IN:
                    {
                        // Clears select types left from an earlier use before the new setup.
                        m_DeckToHand.TypeClear();

                        // Start used the same check, so on the waiting side this branch runs only
                        // after CONNECT_WAITING has stored a received log.
                        bool is_controll_operation = IsActiveTurnPlayer(StateInfo, current_player);
                        if (is_controll_operation == true)
                        {
                            // The active player builds a new skill log; DECK_TO_HAND fills its
                            // Param slots once the choice is made.
                            PlayLogInfo = new PlayLogInfo(StateInfo);
                            PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                            // 公開限定
                            m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
                            // 選択はmin〜max
                            m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                            // 対象カードに絞る
                            m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                            // The three select types combine: show only the top HeadDrawNum cards,
                            // allow between MinNum and MaxNum picks, and accept only cards
                            // matching TARGET_CHARA_ID; with 0 and 1 the player takes none or one.
                            m_DeckToHand.SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID, 1);
                            m_DeckToHand.SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
                            m_DeckToHand.SelectCardListFlow.MinNum = 0;
                            m_DeckToHand.SelectCardListFlow.MaxNum = SELECT_NUM;
                        }
                        else
                        {
                            // Replays the received choice: slot 3 gives the count and slots 4
                            // onward the indices, e.g. count 1 with slot 4 holding 2 adds index 2.
                            int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM];
                            m_DeckToHand.m_SelectNum = select_num;
                            for (int i = 0; i < select_num; i++)
                            {
                                m_DeckToHand.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i]);
                            }
                        }

                        // is_controll_operation switches the flow between interactive selection
                        // and replay of the preset indices.
                        m_DeckToHand.StartFlow(is_controll_operation, current_player, target_player);
                        m_State = STATE.DECK_TO_HAND;
                    }
                    break;

                case STATE.CONNECT_WAITING:
                    {
                        // Outside PvP the computer side's choice is generated now and queued for
                        // GetLog.
                        if (Setting.Instance.m_IsPvp == false)
                        {
                            PlayLogInfo ret = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                            if (ret != null)
                            {
                                PlayLog.Instance.AddLog(ret);
                            }
                        }

                        if (ChessClock.Instance.IsStop())
                        {
                            // The clock runs for this card's owner, who makes the choice.
                            ChessClock.Instance.CountStart(Info.PlayerType);
                        }
                        // 通信待ち
                        PlayLogInfo plog = PlayLog.Instance.GetLog();
                        // A skill log goes back to IN to be replayed; any other log goes to the
                        // phase's common handling and waiting continues.
                        if (plog != null)
                        {
                            ChessClock.Instance.StopTime();
                            if (plog.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = plog;
                                m_State = STATE.IN;
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(plog);
                            }
                        }
                    }
                    break;

                case STATE.DECK_TO_HAND:
                    if (m_DeckToHand.UpdateFlow(phase, StateInfo, Info))
                    {
                        // Only the side that made the choice records it: the count into slot 3,
                        // each chosen index into slots 4 onward, then the log is added to PlayLog.
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) == true)
                        {
                            int select_num = m_DeckToHand.m_SelectNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = select_num;
                            for (int i = 0; i < select_num; i++)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i] = m_DeckToHand.m_SelectIndex[i];
                            }
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        m_State = STATE.DECK_SHUFFLE;
                    }
                    break;

                case STATE.DECK_SHUFFLE:
                    // 公開した残りのカードをデッキの下に回してシャッフル
                    for (int i = 0; i < HEAD_DRAW_NUM - m_DeckToHand.m_SelectNum; i++)
                    {
                        // Moves the cards not taken from the top to the tail before shuffling:
                        // taking one of five moves four, taking none moves five.
                        current_player.Deck.TailAddCard(current_player.Deck.GetDeckTop());
                    }
                    current_player.Deck.Shuffle();

                    m_State = STATE.END;
                    break;

                case STATE.END:
                    is_end = true;
                    break;
            }
            return is_end;
        }

        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }

        public override void AlreadyDone()
        {
            m_State = STATE.END;
        }

        public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            base.AIPlayLog(ai_log, current_player, target_player);

            // Defaults mean no card taken; they stay when no candidate exists or the deck holds
            // one card or fewer.
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = 0;
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = -1;

            List<CardInfo> select_deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
            // 枚数制限
            int head_num = Mathf.Min(select_deck.Count, HEAD_DRAW_NUM);
            // The list from GetCard is cut to its first min(Count, 5) entries; with 3 cards the
            // removal count is 0 and nothing is removed.
            select_deck.RemoveRange(head_num, select_deck.Count - head_num);
            // 対象のカードのみ
            select_deck.RemoveAll(delegate(CardInfo info)
            {
                // Then only cards passing IsSelectableCard remain.
                return IsSelectableCard(info) == false;
            });

            // 手札にないシステム番号(136/137、138、147の順)のカードを優先して選択する
            bool is_feature_gini_bunntai = false;
            bool is_feature_red_drink = false;
            bool is_feature_pepo = false;
            // Flags record which system numbers the hand already holds; 136 and 137 share one
            // flag.
            for (int i = 0; i < current_player.HandCard.Count; i++)
            {
                switch (current_player.HandCard[i].SysID)
                {
                    case "136":
                    case "137":
                        is_feature_gini_bunntai = true;
                        break;
                    case "138":
                        is_feature_red_drink = true;
                        break;
                    case "147":
                        is_feature_pepo = true;
                        break;
                }
            }
            
            // A choice is made only when a candidate exists and GetRestNum reports more than one
            // card.
            if (select_deck.Count > 0 && current_player.Deck.GetRestNum() > 1)
            {
                int find_index = -1;
                // Priority runs 136 then 137, then 138, then 147, each tried only if the hand
                // lacks that group and nothing is picked yet. Example: hand holds 136 and
                // candidates are 137 and 147, so the first group is skipped, 138 finds nothing and
                // 147 is picked.
                if(is_feature_gini_bunntai == false)
                {
                    find_index = select_deck.FindIndex(x => x.SysID == "136");
                    if (find_index == -1)
                    {
                        find_index = select_deck.FindIndex(x => x.SysID == "137");
                    }
                    if (find_index != -1)
                    {
                        ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = select_deck[find_index].PosIndex;
                    }
                }
                if (is_feature_red_drink == false && ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] == -1)
                {
                    find_index = select_deck.FindIndex(x => x.SysID == "138");
                    if (find_index != -1)
                    {
                        ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = select_deck[find_index].PosIndex;
                    }
                }
                if (is_feature_pepo == false && ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] == -1)
                {
                    find_index = select_deck.FindIndex(x => x.SysID == "147");
                    if (find_index != -1)
                    {
                        ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = select_deck[find_index].PosIndex;
                    }
                }

                if(ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] == -1)
                {
                    // With no preferred match, the first remaining candidate is taken.
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = select_deck[0].PosIndex;
                }
                
                // The count becomes one only inside this branch; outside it stays 0.
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = SELECT_NUM;
            }
        }

        // PlayLogInfoを実行する前に対象が正しいかチェックする用
        protected bool IsSelectableCard(CardInfo info)
        {
            // A card qualifies when CardTable.IsContainChar accepts its CharaID against
            // TARGET_CHARA_ID; no cost or colour check applies.
            if (CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID) == false)
            {
                return false;
            }

            return true;
        }
    }

    // オートスキル：ヒーローが紫のフリーザ軍の時、場に出てドロップの行動があった時、
    // レスト状態の自分のエナジー1枚をアクティブに戻す。
    public class Automatic : SkillBase
    {
        /// <summary>
        /// Start enters ENERGY_SELECT for the operating player or ENERGY_CONNECT_WAITING otherwise;
        /// both lead to ENERGY_MOVE then END. ENERGY_SELECT_OUT has no case in Update, so the skill
        /// idles there until the selection list's Out callback sets ENERGY_MOVE.
        /// </summary>
        private enum STATE
        {
            NONE,
            ENERGY_SELECT,
            ENERGY_SELECT_WAIT,
            ENERGY_SELECT_OUT,
            ENERGY_CONNECT_WAITING,
            ENERGY_MOVE,
            END,
        }

        public enum SKILL_PARAM_SUB
        {
            SELECT_INDEX_1 = 3,     // 選択した対象インデックス1
        }

        private const int SELECT_NUM = 1;
        private STATE m_State = STATE.NONE;
        private Player m_CurrentPlayer;

        /// <summary>
        /// Latched when a placement is seen and kept across IsExecute calls until a drop action
        /// fires the skill, the card is in BULLET position, or Reset runs.
        /// </summary>
        private bool m_IsPlace = false;
        /// <summary>
        /// Number of energy cards chosen, 0 or 1; ENERGY_MOVE acts only when it is positive.
        /// </summary>
        private int m_SelectNum = 0;
        /// <summary>
        /// The chosen rested energy card, read only while m_SelectNum is positive.
        /// </summary>
        private Card m_SelectCard = null;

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
            return true;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                // The hero's colour string and Furiza-army feature are both required before the
                // placement latch is looked at.
                if (current_player.HeroCard.Color != "3")
                {
                    return false;
                }
                if (CardTable.IsFeatureFurizaGun(current_player.HeroCard.FeatureID) == false)
                {
                    return false;
                }
                if (IsPlaceSkill(StateInfo) == true)
                {
                    m_IsPlace = true;
                }

                // A card in BULLET position cancels any pending placement.
                if (Info.Position == CardInfo.POSITION.BULLET)
                {
                    m_IsPlace = false;
                }

                if (m_IsPlace == true)
                {
                    // Fires once the card reports a DROP action after placement; the latch is
                    // cleared so the same placement does not fire twice.
                    CardInfo drop = Info.IsAction(CardInfo.ACT_TYPE.DROP);
                    if (drop != null)
                    {
                        m_IsPlace = false;
                        return true;
                    }
                }
                return false;
            }
            else
            {
                // While running, reaching end of turn resets the machine, which also clears the
                // latch.
                if (IsEndTurn(state_info))
                {
                    Reset();
                }
            }
            return false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;
            if (m_State == STATE.NONE)
            {
                PlayLogInfo = log;

                // The operating player picks on screen; the other side waits for that player's
                // log.
                if (IsOperationPlayer(StateInfo, current_player))
                {
                    m_State = STATE.ENERGY_SELECT;
                }
                else
                {
                    m_State = STATE.ENERGY_CONNECT_WAITING;
                }
                return true;
            }
            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.ENERGY_SELECT:
                    {
                        PlayLogInfo = new PlayLogInfo(StateInfo);
                        PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                        // Each energy card is undimmed and flagged for a parameter update while
                        // the ones in REST state are counted.
                        int rest_num = 0;
                        for (int i = 0; i < current_player.EnergyCard.Count; i++)
                        {
                            current_player.EnergyCard[i].SetState(CardInfo.STATE.DIM, false);
                            current_player.EnergyCard[i].SetState(CardInfo.STATE.LIST_DIM, false);

                            if (current_player.EnergyCard[i].IsState(CardInfo.STATE.REST))
                            {
                                rest_num++;
                            }
                            current_player.EnergyCard[i].IsUpdateParam = true;
                        }

                        // With at least one rested card the selection list opens, limited to one
                        // rested energy card; with none, the skill goes straight to ENERGY_MOVE
                        // with nothing chosen.
                        if (rest_num > 0)
                        {
                            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

                            Field.Instance.m_SelectCardListFlow.TypeClear();
                            Field.Instance.m_SelectCardListFlow.MaxNum = 1;
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ENERGY_REST);

                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);

                            Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY);
                            Field.Instance.m_HandScrollList.End();

                            m_State = STATE.ENERGY_SELECT_WAIT;
                        }
                        else
                        {
                            m_SelectNum = 0;
                            m_State = STATE.ENERGY_MOVE;
                        }
                    }
                    break;

                case STATE.ENERGY_SELECT_WAIT:
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }
                    // The clock runs for the owner until the list reports a decision.
                    if (Field.Instance.m_SelectCardListFlow.Update())
                    {
                        ChessClock.Instance.StopTime();
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        // Out runs its callback after closing; the first selected card is taken
                        // only when the log is this player's own, and ENERGY_MOVE follows either
                        // way.
                        Field.Instance.m_SelectCardListFlow.Out(() =>
                        {
                            // 選択されたのかを取得
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                if (m_SelectNum > 0)
                                {
                                    // 初めの1枚のみ
                                    m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(0);
                                }
                            }
                            m_State = STATE.ENERGY_MOVE;
                        });

                        // Parks in ENERGY_SELECT_OUT, which Update ignores, until the callback
                        // above changes the state.
                        m_State = STATE.ENERGY_SELECT_OUT;
                    }
                    break;

                case STATE.ENERGY_CONNECT_WAITING:
                    {
                        if (Setting.Instance.m_IsPvp == false)
                        {
                            PlayLogInfo ret = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                            if (ret != null)
                            {
                                PlayLog.Instance.AddLog(ret);
                            }
                        }

                        if (ChessClock.Instance.IsStop())
                        {
                            ChessClock.Instance.CountStart(Info.PlayerType);
                        }
                        // 通信待ち
                        PlayLogInfo plog = PlayLog.Instance.GetLog();
                        if (plog != null)
                        {
                            ChessClock.Instance.StopTime();
                            if (plog.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = plog;
                                // The received index is used only if it lies in 0 to Count-1 and
                                // that energy card is still rested; e.g. index 3 with three energy
                                // cards ends the skill with no change.
                                int select_rest_index = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1];
                                if (select_rest_index >= 0 &&
                                    select_rest_index < current_player.EnergyCard.Count &&
                                    current_player.EnergyCard[select_rest_index].IsState(CardInfo.STATE.REST))
                                {
                                    m_SelectNum = 1;
                                    m_SelectCard = current_player.EnergyCard[select_rest_index].Card;

                                    m_State = STATE.ENERGY_MOVE;
                                }
                                else
                                {
                                    m_State = STATE.END;
                                }
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(plog);
                            }
                        }
                    }
                    break;

                case STATE.ENERGY_MOVE:
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                    if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                    {
                        // The side that chose writes the card's PosIndex, or -1 for no choice, and
                        // adds the log; the receiving side skips this because it already holds
                        // that log.
                        PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1] = (m_SelectNum > 0) ? m_SelectCard.Info.PosIndex : -1;
                        PlayLog.Instance.AddLog(PlayLogInfo);
                    }
                    // The chosen card leaves REST state, is flagged MOVE, and has its skills
                    // reset.
                    if (m_SelectNum > 0)
                    {
                        // 戻す
                        m_SelectCard.Info.SetState(CardInfo.STATE.REST, false);
                        m_SelectCard.Info.SetState(CardInfo.STATE.MOVE, true);
                        m_SelectCard.Info.SkillReset();
                    }

                    // The energy count display is refreshed whether or not a card changed.
                    Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard, Info.PlayerType);
                    m_State = STATE.END;
                    break;

                case STATE.END:
                    is_end = true;
                    break;
            }
            return is_end;
        }

        /// <summary>
        /// Also clears the placement latch, so a new placement is needed before the skill can fire
        /// again.
        /// </summary>
        public override void Reset()
        {
            m_State = STATE.NONE;
            m_IsPlace = false;
        }

        public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            base.AIPlayLog(ai_log, current_player, target_player);

            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1] = -1;
            // The AI picks the first rested energy card in list order, or leaves -1 when none is
            // rested.
            for (int i = 0; i < current_player.EnergyCard.Count; i++)
            {
                if (current_player.EnergyCard[i].IsState(CardInfo.STATE.REST))
                {
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1] = current_player.EnergyCard[i].PosIndex;
                    break;
                }
            }
        }
    }
}
