/*
 * Runs this card's play skill and its later turn-end return to hand as one state machine in
 * m_State. IsExecute moves NONE to PLACE_EXEC once IsPlaceSkill passes, and Start sends that to IN
 * for the turn player or to CONNECT_WAITING for the other side. Update then runs the DeckToHand
 * flow, moves the unpicked top cards to the bottom of the deck, and parks in END. While in END,
 * IsExecute reports true at the end of its owner's turn if the card is in the character zone. The
 * next Start then switches to RETURN_HAND, where BattleToHand takes the card back and the state
 * drops to NONE. AIPlayLog fills the same log slots that the waiting side replays in IN.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    namespace Skill_NA_0156
    {
        /* プレイスキル */
        public class Place : DefaultPlace
        {
            /// <summary>
            /// Progress of the skill, shared by IsExecute, Start and Update through m_State.
            /// ALREADY matches no branch in IsExecute or Update, so in that state IsExecute returns
            /// false and Update never finishes the skill.
            /// </summary>
            enum STATE
            {
                NONE,
                PLACE,
                PLACE_EXEC,
                IN,
                CONNECT_WAITING,
                DECK_TO_HAND,
                WAIT,
                RETURN_HAND,
                RETURN_HAND_WAIT,
                END,
                ALREADY,
            }

            /* 内蔵機能パラメータ */
            public enum SKILL_PARAM_SUB
            {
                /// <summary>
                /// Params 0 to 2 are left to the base log layout, so SELECT_DECK_INDEX_1 is 4.
                /// </summary>
                SELECT_DECK_NUM = 3,      /**< デッキから選択するカードの数 */
                SELECT_DECK_INDEX_1,      /**< 選択したデッキのカード */
            }

            /// <summary>
            /// Count of top deck cards that the computer player looks at, and that are moved to the
            /// bottom after a pick (3 minus the number picked).
            /// </summary>
            public const int HEAD_DRAW_NUM = 3;

            // 定数
            private string      TARGET_COLOR = "1";
            /// <summary>
            /// IsSelectableCard accepts a card when CardTable.IsContainChar finds either this ID or
            /// TARGET_CHARA_ID_2 in its CharaID.
            /// </summary>
            private string      TARGET_CHARA_ID = "ベジータ:Br";
            private string      TARGET_CHARA_ID_2 = "ベクウ:Br";
            /// <summary>
            /// Count that AIPlayLog writes to SELECT_DECK_NUM when it finds a candidate.
            /// </summary>
            private int         SELECT_NUM = 1;

            /// <summary>
            /// Starts as NONE by default, and is set back to NONE by Stop, Reset and the end of the
            /// hand return.
            /// </summary>
            private STATE               m_State;
            private Player              m_CurrentPlayer;

            /// <summary>
            /// m_DeckToHand carries the search from the deck, and m_BattleToHand carries the
            /// turn-end return of this card.
            /// </summary>
            private DeckToHand          m_DeckToHand = new DeckToHand();
            private BattleToHand        m_BattleToHand = new BattleToHand();
            public Place() { }
            public static SkillBase Create() {
                // Factory that hands out a new instance, so each card gets its own state.
                return new Skill_NA_0156.Place();
            }

            // プレイスキルの実行に成功するかの取得
            protected override bool IsSkillExecute() {
                // The play-skill result comes from IsPlaceSkill on the current StateInfo alone.
                if (IsPlaceSkill(StateInfo) == false) {
                    return false;
                }

                return true;
            }

            protected override bool IsPlayEffectState() {
                // True in every state except NONE, including END and ALREADY.
                return m_State != STATE.NONE;
            }

            // スキルを実行出来るか
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // From NONE, this is the first check after the card is played. PLACE is only a
                // passing value here, because the method leaves in PLACE_EXEC or returns false.
                if (m_State == STATE.NONE)
                {
                    if (IsPlaceSkill(state_info) == false) {
                        return false;
                    }

                    // スキルを実行
                    m_State = STATE.PLACE;

                    // プレイスキルの実行に成功するならば
                    if (IsPlaceCheck(current_player))
                    {
                        // PLACE_EXEC is the state that Start reads to tell the play start apart
                        // from the turn-end start.
                        m_State = STATE.PLACE_EXEC;
                        return true;
                    }

                    return false;
                }
                else if (m_State == STATE.PLACE_EXEC)
                {
                    // プレイスキルの実行に成功するならば
                    return IsPlaceCheck(current_player);
                }
                else if (m_State == STATE.END)
                {
                    // 自身の番ならば
                    if (IsCurrentTurn(state_info, current_player) == false)         return false;
                    // 自身がキャラクターならば
                    if (Info.Position != CardInfo.POSITION.CHARACTER) {
                        // A card that has left the character zone is not returned to hand at turn
                        // end.
                        return false;
                    }
                    // ターンエンドならば
                    if( IsEndTurn(state_info)) return true;
                }

                // IN, CONNECT_WAITING, the flow states, and END outside the turn end all land
                // here.
                return false;
            }

            /// <summary>
            /// Returns true for any player, so the NONE branch always reaches PLACE_EXEC once
            /// IsPlaceSkill passes.
            /// </summary>
            private bool IsPlaceCheck(Player current_player) {
                return true;
            }

            // スキルを実行開始
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // 実行中にする
                m_CurrentPlayer = current_player;

                if (m_State == STATE.PLACE_EXEC)
                {
                    // Only the turn player runs the selection at once; the other side first waits
                    // for the selection log.
                    m_State = IsActiveTurnPlayer(StateInfo, current_player) ? STATE.IN : STATE.CONNECT_WAITING;
                    return true;
                }

                // Any Start other than the play start is the turn-end return to hand.
                m_State = STATE.RETURN_HAND;

                return true;
            }

            // 毎フレーム更新
            // @ret = true : 終了
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool bEnd = false;

                switch (m_State)
                {
                    case STATE.IN:
                        {
                            // Clears earlier selection types on the reused DeckToHand before this
                            // run.
                            m_DeckToHand.TypeClear();

                            bool bActive = IsActiveTurnPlayer(StateInfo, current_player);
                            if (!bActive) {
                                // The waiting side replays the pick from the log. For example,
                                // Param[3] = 1 and Param[4] = 0 queue one index, 0.
                                int selectNum = this.PlayLogInfo.Param[(int)Skill_NA_0156.Place.SKILL_PARAM_SUB.SELECT_DECK_NUM];
                                m_DeckToHand.m_SelectNum = selectNum;
                                for (int i = 0; i < selectNum; ++i) {
                                    m_DeckToHand.AddSelectIndex(this.PlayLogInfo.Param[(int)Skill_NA_0156.Place.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i]);
                                }
                            }

                            // The deck is not shuffled here; the unpicked cards are moved to the
                            // bottom below.
                            m_DeckToHand.m_IsShuffle = false;
                            // bActive tells the flow whether this side chooses or only replays the
                            // queued indexes.
                            m_DeckToHand.StartFlow(bActive, current_player, target_player );

                            m_State = STATE.DECK_TO_HAND;
                        }
                        break;

                    case STATE.CONNECT_WAITING:
                        //!< ローカルプレイヤーの処理ならば
                        if(!Setting.Instance.m_IsPvp)
                        {
                            // Outside PvP, the thinking routine may produce the other side's log,
                            // which is queued so that GetLog below can pick it up.
                            PlayLogInfo check_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                            if(check_log != null) PlayLog.Instance.AddLog(check_log);
                        }

                        // チェスクロックが動いていないならば
                        if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                        {
                            // Runs the clock for this card's owner while the choice is pending.
                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                        }

                        // GetLog is polled once per frame, and a null result keeps the state in
                        // CONNECT_WAITING.
                        PlayLogInfo ret_log = PlayLog.Instance.GetLog();
                        if (ret_log != null)
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                            // スキルのログならば
                            if (ret_log.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                // Adopting the received log lets IN read its count and indexes.
                                this.PlayLogInfo = ret_log;

                                // A positive count goes back through IN, so the waiting side runs
                                // the same DeckToHand flow.
                                if( PlayLogInfo.Param[(int)Skill_NA_0156.Place.SKILL_PARAM_SUB.SELECT_DECK_NUM] > 0 ) {
                                    m_State = STATE.IN;
                                }
                                else {
                                    // With nothing picked, all 3 top cards go to the bottom, one
                                    // at a time, in their top-down order.
                                    for (int i = 0; i < HEAD_DRAW_NUM; ++i ) {
                                        // Each pass takes the current top card and appends it to
                                        // the bottom, so 3 passes keep the original order of the
                                        // three cards.
                                        current_player.Deck.TailAddCard(current_player.Deck.GetDeckTop());
                                    }

                                    m_State = STATE.END;
                                }
                            }
                            // それ以外ならば
                            else
                            {
                                // Non-skill logs are handed to the phase, and the skill keeps
                                // waiting for its own log.
                                phase.CommonPlayLogSetting(ret_log);
                            }
                        }
                        break;

                    case STATE.DECK_TO_HAND:
                        // UpdateFlow returns true once the picked cards are in hand.
                        if (m_DeckToHand.UpdateFlow(phase, this.StateInfo, Info))
                        {
                            // Cards left over go to the bottom: picking 1 of 3 moves 2 cards.
                            for (int i = 0; i < HEAD_DRAW_NUM-m_DeckToHand.m_SelectNum; ++i ) {
                                current_player.Deck.TailAddCard(current_player.Deck.GetDeckTop());
                            }

                            m_State = STATE.END;
                        }
                        break;

                    case STATE.RETURN_HAND:
                        {
                            // The target is this card's own field slot.
                            m_BattleToHand.m_SelectCharaIndex[0] = Info.PosIndex;

                            // Starts the return flow for the single slot set above.
                            m_BattleToHand.StartFlow(false, 1, false, StateInfo.IsBattleChange );
                        
                            m_State = STATE.RETURN_HAND_WAIT;
                        }
                        break;

                    case STATE.RETURN_HAND_WAIT:
                        // UpdateFlow returns true once the card has left the field.
                        if( m_BattleToHand.UpdateFlow( Info, current_player, target_player )) {
                            // Field slots are renumbered after the removal, for example 4 cards
                            // become 3 with indices 0 to 2.
                            for( int i = 0; i < current_player.CharacterCard.Count; ++i ) {
                                current_player.CharacterCard[i].PosIndex = i;
                                current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count;    //!< 戦闘エリアのカードが1枚減ったので、現在格納されている枚数分
                                current_player.CharacterCard[i].SetState( CardInfo.STATE.CONTROL, false );
                                current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );  //!< 移動中にすることで移動モーションを実行させずに位置を調整させる
                            }

                            // The state goes back to NONE instead of END, so the turn-end check
                            // cannot start the return again.
                            m_State = STATE.NONE;

                            // Returning true here ends this run, and the state is already NONE for
                            // any later play.
                            bEnd = true;
                        }
                        break;

                    case STATE.END:
                        // END keeps returning true until Stop resets the state or a turn-end Start
                        // replaces it.
                        bEnd = true;
                        break;
                }

                return bEnd;
            }

            // スキルの実行を停止
            public override void Stop()
            {
                //    スキルの実行状態をクリアして状態を終了にする
                m_State = STATE.NONE;
            }

            // リセット
            public override void Reset()
            {
                // Reset goes through Stop, so both leave the state at NONE.
                Stop();
            }

            // すでにスキルが実行済みにする
            public override void AlreadyDone()
            {
                // ALREADY is a separate state from END, so an already-done skill does no search
                // and cannot start the turn-end return either.
                m_State = STATE.ALREADY;
            }

            public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
            {
                base.AIPlayLog(ai_log, current_player, target_player);

                // Count 0 and index -1 are the no-pick defaults, and they stay unless a candidate
                // is found below.
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = 0;
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = -1;

                // Trimming the deck list to the top three cards and then filtering leaves only
                // cards that IsSelectableCard accepts.
                List<CardInfo> check_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                
                // Only the top three cards are candidates, matching the three cards moved to the
                // bottom.
                int select_index_count = Mathf.Min( check_list.Count, HEAD_DRAW_NUM );

                // 不要な情報を削除
                check_list.RemoveRange(select_index_count, check_list.Count-select_index_count);
                // 条件に沿っていないカードを削除
                check_list.RemoveAll(info => IsSelectableCard(info) == false); 

                // 選択可能なカードがあるならば
                if (check_list.Count > 0)
                {
                    // A pick is made only when GetRestNum(false) reports more than one card.
                    if( current_player.Deck.GetRestNum(false) > 1 ) {
                        string[] select_list = null;
                        // With 3 or more energy the computer player favours "160" and "161";
                        // otherwise it favours "158", "157" and "159".
                        if( current_player.EnergyCard.Count >= 3 ) {
                            select_list = new string[] { "160", "161", "158", "157", "159" };
                        }
                        else {
                            select_list = new string[] { "158", "157", "159", "160", "161" };
                        }

                        for( int i = 0; i < select_list.Length;++i) {
                            // The first SysID in select_list found among the candidates wins. For
                            // example, with 3 energy and candidates "158" and "161", "160" is
                            // missing and "161" is picked. The stored value is the card's
                            // PosIndex, not its index in check_list.
                            int target_index = check_list.FindIndex( x => x.SysID == select_list[i] );
                            if( target_index != -1 ) {
                                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = check_list[target_index].PosIndex;
                                break;
                            }
                        }

                        // The count is set only after an index was found, so the log stays at 0
                        // and -1 when nothing matched.
                        if( ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] != -1 ) {
                            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = SELECT_NUM;
                        }
                    }
                }
            }

            // 選択できるカードかどうか
            protected bool IsSelectableCard(CardInfo info) {
                // ベジータ，ベクウ以外ならば
                if (CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID, null) == false &&
                    CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID_2, null) == false)
                {
                    // Both name checks must fail for a card to be rejected.
                    return false;
                }

                return true;
            }
        }
    }
}
