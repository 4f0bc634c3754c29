/*
 * Place skill that runs a deck-to-hand selection over the top HEAD_DRAW_NUM deck cards, moves the
 * untaken ones to the bottom, and later returns its own card to the hand at the end of its owner's
 * turn. The turn player selects through DeckToHand directly. The other side waits in
 * CONNECT_WAITING for a skill log, which AIPlayLog builds outside PvP. After the deck step the
 * state rests in END, where IsExecute watches for the turn's end. Start then switches to
 * RETURN_HAND, and BattleToHand carries the card back before the remaining characters are
 * renumbered.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_NA_0159
{
    // 0 = Placeの取る動作
    // 1 = 取ることに成功したか(効果が適用され、自分が取った場合)/true:成功;false:失敗
    // 3 = 選択したデッキのカード数     - Int SKILL_PARAM_SUB.SELECT_DECK_NUM
    // 4 = 選択したデッキのカードのSlotIndex - Int SKILL_PARAM_SUB.SELECT_DECK_INDEX_1
    public class Place : DefaultPlace
    {
        /// <summary>
        /// ログパラメータのインデックスを表します。
        /// </summary>
        public enum SKILL_PARAM_SUB
        {
            /// <summary>
            /// Index 3 holds how many deck cards were chosen, and index 4 onward holds their
            /// PosIndex values, read as SELECT_DECK_INDEX_1 + i.
            /// </summary>
            SELECT_DECK_NUM = 3,            //カードの位置取得用
            SELECT_DECK_INDEX_1 = 4,        //カードの位置取得用

        }
        
        /// <summary>
        /// Number of deck-top cards looked at. It is also how many are sent to the bottom, less the
        /// number taken.
        /// </summary>
        public const int HEAD_DRAW_NUM = 3;
        private enum STATE
        {
            NONE = 0,       // スキルの効果を満たしていない。
            PLACE,          // スキルの効果をを満たしている。
            PLACE_EXEC,     // スキルを発動
            IN,             // デッキからの選択開始
            CONNECT_WAITING,// AIの情報待ち
            DECK_TO_HAND,   // デッキから手札へ
            WAIT,           // 待機
            RETURN_HAND,    // 戻す
            RETURN_HAND_WAIT,    // 戻す待機
            END,            // 終了
            /// <summary>
            /// Set by AlreadyDone. Neither IsExecute nor Update has a branch for it, so nothing
            /// further happens, including the end-turn return, until Stop or Reset.
            /// </summary>
            ALREADY,        // この能力を既に発動済み
            
        }


        // Main
        public static SkillBase Create()
        {
            return new Place();
        }


        private STATE m_State;
        private Player m_CurrentPlayer;

        private string TARGET_COLOR = "1";


        /// <summary>
        /// Character IDs checked by IsSelectableCard. A deck card qualifies if it matches either
        /// one.
        /// </summary>
        private string TARGET_CHARA_ID      = "孫悟空:Br";
        private string TARGET_CHARA_ID_2    = "ベクウ:Br";

        /// <summary>
        /// Deck card count written to the AI log once a pick is found.
        /// </summary>
        private int SELECT_NUM = 1; 


        private DeckToHand m_DeckToHand = new DeckToHand();
        private BattleToHand m_BattleToHand = new BattleToHand();

        protected override bool IsSkillExecute()
        {
            if (IsPlaceSkill(StateInfo) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// プレイエフェクトが実行できる状態をなっているか返す。
        /// </summary>
        protected override bool IsPlayEffectState()
        {
            return (m_State != STATE.NONE);
        }

        /// <summary>
        /// スキルの発動チェックを行います。
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                // 配置状態にあるかチェックする。
                if (IsPlaceSkill(state_info) == false)
                {
                    return false;
                }

                // IsPlaceCheck returns true unconditionally, so once IsPlaceSkill passes, the
                // state goes straight to PLACE_EXEC.
                m_State = STATE.PLACE;
                if (IsPlaceCheck(current_player))
                {
                    m_State = STATE.PLACE_EXEC;
                    return true;
                }
            }
            // 発動チェック
            else if( m_State == STATE.PLACE_EXEC )
            {
                // 配置状態にあるかチェックする。
                return IsPlaceCheck(current_player);
            }
            else if (m_State == STATE.END)
            {
                // In END, the return is triggered only on the owner's own turn, while the card
                // still sits in a character position, and once IsEndTurn reports the turn's end.
                if (IsCurrentTurn(state_info, current_player) == false)
                {
                    return false;
                }
                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return false;
                }
                if (IsEndTurn(state_info))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 配置状態かチェックを行います。
        /// </summary>
        private bool IsPlaceCheck(Player current_player)
        {
            return true;
        }

        /// <summary>
        /// スキル効果を発動させます。
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;
            if (m_State == STATE.PLACE_EXEC)
            {
                m_State = (IsActiveTurnPlayer(StateInfo, current_player)) ? STATE.IN : STATE.CONNECT_WAITING;
                return true;
            }
            
            //手札に戻す処理を行います。
            m_State = STATE.RETURN_HAND;

            // Every state except PLACE_EXEC ends up here, which is how the END-branch trigger of
            // IsExecute starts the return. The next Update picks up RETURN_HAND.
            return true;
        }

        /// <summary>
        /// スキルの状態を更新を行います。
        /// </summary>
        /// <returns>動作/false:動作中; true:終了;</returns>
        public override bool Update( PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;
            switch (m_State)
            {
                case STATE.IN:
                    //ターンプレイヤーならDeckToHandクラスを初期化して、使用する
                    //相手ターンなら成功か失敗か、候補カードのスロットインデックスを格納して使用する
                    m_DeckToHand.TypeClear();
                    // For the non-turn side the picks are replayed from the log. For example,
                    // count 1 and index 5 preset one selection at PosIndex 5.
                    bool is_auto = IsActiveTurnPlayer(StateInfo, current_player);
                    if (!is_auto)
                    {
                        int sel_num = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM];
                        m_DeckToHand.m_SelectNum = sel_num;
                        for (int i = 0; i < sel_num; ++i)
                        {
                           m_DeckToHand.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i]);
                        }
                    }
                    // Shuffling is turned off so the deck order is kept for the bottom-move loop
                    // that runs after the flow.
                    m_DeckToHand.m_IsShuffle = false;
                    m_DeckToHand.StartFlow(is_auto, current_player, target_player);
                    m_State = STATE.DECK_TO_HAND;
                    break;
                case STATE.CONNECT_WAITING:
                    if (Setting.Instance.m_IsPvp == false)
                    {
                        PlayLogInfo ai_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                        if (ai_log != null)
                        {
                            PlayLog.Instance.AddLog(ai_log);
                        }
                    }
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }
                    {
                        PlayLogInfo command = PlayLog.Instance.GetLog();
                        if (command != null)
                        {
                            ChessClock.Instance.StopTime();
                            if (command.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = command; // あとでViewに応じて発動させます。
                                // A positive count continues to IN. With a count of 0 nothing is
                                // taken, so TailAddCard is called with the deck top HEAD_DRAW_NUM
                                // times before ending.
                                if (PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] > 0)
                                {
                                    m_State = STATE.IN;
                                }
                                else
                                {
                                    for (int i = 0; i < HEAD_DRAW_NUM; ++i)
                                    {
                                        //デッキトップのカードをデッキの一番下へ移す
                                        current_player.Deck.TailAddCard(current_player.Deck.GetDeckTop());
                                    }
                                
                                    m_State = STATE.END;
                                }
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(command);
                            }
                        }
                    }
                    break;

                case STATE.DECK_TO_HAND:
                    if (m_DeckToHand.UpdateFlow(phase, StateInfo, Info))
                    {
                        // For example, 3 cards looked at with m_SelectNum 1 taken moves 3 - 1 = 2
                        // top cards to the bottom. With 0 taken, all 3 move.
                        for (int i = 0; i < HEAD_DRAW_NUM - m_DeckToHand.m_SelectNum; ++i)
                        {
                            //デッキトップのカードをデッキの一番下へ移す
                            current_player.Deck.TailAddCard(current_player.Deck.GetDeckTop());
                        }
                        
                        m_State = STATE.END;
                    }
                    break;
                case STATE.RETURN_HAND:
                    // Slot 0 of the selection array gets this card's own PosIndex, and the flow is
                    // started for one card.
                    m_BattleToHand.m_SelectCharaIndex[0] = Info.PosIndex;
                    m_BattleToHand.StartFlow( false, 1, false, StateInfo.IsBattleChange );
                    m_State = STATE.RETURN_HAND_WAIT;
                    break;
                case STATE.RETURN_HAND_WAIT:
                    if (m_BattleToHand.UpdateFlow( Info, current_player,
                                target_player ))
                    {
                        // The remaining characters are renumbered densely. For example, three left
                        // get PosIndex 0, 1, 2 and PosNum 3, and each is set to MOVE and not
                        // CONTROL.
                        for (int i = 0; i < current_player.CharacterCard.Count; ++i)
                        {
                            current_player.CharacterCard[i].PosIndex = i;
                            current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count;
                            current_player.CharacterCard[i].SetState( CardInfo.STATE.CONTROL, false );
                            current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
                        }
                        // The state returns to NONE rather than END, so the END-branch end-turn
                        // trigger no longer applies.
                        m_State = STATE.NONE;
                        result = true;
                    }
                    break;
                // 終了にする処理
                case STATE.END:
                    // END returns true on each Update while IsExecute waits for the end-turn
                    // trigger.
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// スキルの効果を終了させ、時点まで戻します。
        /// </summary>
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        /// <summary>
        /// スキルの影響を受けない状態(ベース状態)にします。
        /// </summary>
        public override void Reset()
        {
            Stop();
        }
        
        /// <summary>
        /// アニメーションをスキップする場合この関数を実行する。
        /// </summary>
        public override void AlreadyDone()
        {
            // Skipping sets ALREADY rather than END, so neither the deck step nor the later
            // end-turn return runs.
            m_State = STATE.ALREADY;
        }


        /// <summary>
        /// AI用にログを作成する。
        /// </summary>
        /// <param name="ai_log">作成するログ</param>
        /// <param name="current_player">現在ターンのプレイヤー</param>
        /// <param name="target_player">相手プレイヤー</param>
        public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            base.AIPlayLog(ai_log, current_player, target_player);

            
            // Starts from "no pick", so an early exit leaves a count of 0 and CONNECT_WAITING ends
            // without taking a card.
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = 0;
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = -1;

            //インテリジェンス処理は割愛する
            var list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);

            // With a deck of 2 cards, draw_num is 2 and nothing is removed. With 10 cards, the
            // first 3 are kept.
            var draw_num = Mathf.Min(list.Count, HEAD_DRAW_NUM);

            //先頭の3枚だけ後の処理で計算する
            list.RemoveRange(draw_num, list.Count - draw_num);

            list.RemoveAll((info) => { return !IsSelectableCard(info); });


            //デッキ内にカードがあった時
            if (list.Count > 0 && current_player.Deck.GetRestNum(false) > 1)
            {
                string[] card_list = null;
                // This block needs a qualifying card among the top three and more than one card
                // left in the deck. With three or more energy cards, "160" and "161" are tried
                // first; otherwise the "155", "154", "156" group leads.
                if (current_player.EnergyCard.Count >= 3)
                {
                    card_list = new string[]{
                        "160", "161", // 孫悟……３＆４
                        "155", "154", "156",   // 孫悟飯 孫悟天 トランクス 
                    };
                }
                else
                {
                    card_list = new string[]{
                        "155", "154", "156",   // 孫悟飯 孫悟天 トランクス 
                        "160", "161", // 孫悟……３＆４
                    };
                }
            
                //存在する対象を取得できるまでループ
                for(var i = 0; i < card_list.Length; ++i)
                {
                    // Logs the first ID in priority order found among the filtered cards. Later
                    // IDs are not checked.
                    var select_index = list.FindIndex((x) => { return x.SysID == card_list[i]; });
                    if (select_index != -1)
                    {
                        ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = list[select_index].PosIndex;
                        break;
                    }
                }

                // The count becomes SELECT_NUM only when a pick was found.
                if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] != -1)
                {   
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = SELECT_NUM;
                }
            }
        }
        /// <summary>
        /// デッキから手札に加えることが出来る対象か判定する
        /// </summary>
        protected bool IsSelectableCard(CardInfo info)
        {
            // A card is rejected only when CardTable.IsContainChar finds neither target ID in its
            // CharaID.
            if (CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID, null) == false &&
                 CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID_2, null) == false)
            {
                return false;
            }

            return true;
        }
    }
}
