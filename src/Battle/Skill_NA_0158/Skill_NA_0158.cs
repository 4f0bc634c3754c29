/*
 * Defines three skills for one card: a place skill that takes a card from the deck top, a
 * main-phase activated power-down, and an end-turn hand skill. The place skill arms once the card
 * is placed and its owner has at least SPARKING_NUM drop cards. Start sends the turn player
 * straight to deck selection and the other side to CONNECT_WAITING for a skill log. Update runs
 * DeckToHand and shuffles the deck. It then runs HandToDrop with the logged discard index when the
 * log is not the playing player's own. AIPlayLog builds that log.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle.Skill_NA_0158
{
    // 0 = Placeの取る動作
    // 1 = 取ることに成功したか/true:成功;false:失敗
    // 3 = 選択したデッキのカード数     - Int SKILL_PARAM_SUB.SELECT_DECK_NUM
    // 4 = 選択したデッキのカードのSlotIndex - Int SKILL_PARAM_SUB.SELECT_DECK_INDEX_1
    // 5 = 選択した手札から捨てるカードのSlotIndex - Int SKILL_PARAM_SUB.SELECT_HAND_INDEX_1
    public class Place : DefaultPlace   
    {
        /// <summary>
        /// ログパラメータのインデックスを表します。
        /// </summary>
        public enum SKILL_PARAM_SUB
        {
            /// <summary>
            /// Index 3 holds how many deck cards were chosen, index 4 the first chosen card's
            /// PosIndex, and index 5 the PosIndex of the hand card to discard. Update reads the
            /// deck picks from SELECT_DECK_INDEX_1 + i for each i below the count.
            /// </summary>
            SELECT_DECK_NUM = 3,            //カードの位置取得用
            SELECT_DECK_INDEX_1 = 4,        //カードの位置取得用
            SELECT_HAND_INDEX_1 = 5,        //カードの位置取得用
        }
        
        /// <summary>
        /// Minimum number of cards the owner must have in the drop area before the place effect can
        /// arm.
        /// </summary>
        public const int SPARKING_NUM = 2;
        /// <summary>
        /// How many cards from the deck top AIPlayLog considers when choosing a card.
        /// </summary>
        public const int HEAD_DRAW_NUM = 5;
        /// <summary>
        /// The usual path is PLACE_EXEC, then IN (directly, or after CONNECT_WAITING for the
        /// non-turn side), then DECK_TO_HAND and END. HAND_DROP is inserted only when the discard
        /// is taken from the log.
        /// </summary>
        private enum STATE
        {
            NONE = 0,       // スキルの効果を満たしていない。
            PLACE,          // スキルの効果をを満たしている。
            PLACE_EXEC,     // スキルを発動
            IN,             // デッキからの選択開始
            CONNECT_WAITING,// AIの情報待ち
            DECK_TO_HAND,   // デッキから手札へ
            HAND_DROP,      // カードを捨てる
            END,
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
        /// Character IDs passed to CardTable.IsContainChar in IsSelectableCard. A deck card
        /// qualifies if it matches either one.
        /// </summary>
        private string TARGET_CHARA_ID      = "孫悟空:Br";
        private string TARGET_CHARA_ID_2    = "ゴジータ:Br";

        /// <summary>
        /// Deck card count written to the AI log once a pick is found.
        /// </summary>
        private int SELECT_NUM = 1; 


        private DeckToHand m_DeckToHand = new DeckToHand();
        private HandToDrop m_HandToDrop = new HandToDrop();

        /// <summary>
        /// Whether the skill can execute depends only on IsPlaceSkill for the current StateInfo.
        /// </summary>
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
            // Effect playback is allowed from PLACE onward, including the waiting states and END,
            // until Stop sets NONE.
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

                // PLACE is set before the drop-count check. With fewer than SPARKING_NUM drop
                // cards the state stays PLACE, and later calls fall through to false until Stop or
                // Reset sets NONE. With SPARKING_NUM 2, one drop card blocks activation and two
                // allow it.
                m_State = STATE.PLACE;
                if (IsPlaceCheck(current_player))
                {
                    if (current_player.DropCard.Count < SPARKING_NUM)
                    {
                        return false;
                    }

                    m_State = STATE.PLACE_EXEC;
                    return true;
                }
            }
            // 発動チェック
            else if (m_State == STATE.PLACE_EXEC)
            {
                // 配置状態にあるかチェックする。
                return IsPlaceCheck(current_player);
            }
            return false;
        }

        /// <summary>
        /// 配置状態かチェックを行います。
        /// </summary>
        private bool IsPlaceCheck(Player current_player)
        {
            // Returns true unconditionally, so reaching PLACE_EXEC depends only on IsPlaceSkill
            // and the drop count.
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
                // The turn player selects directly through DeckToHand. Otherwise the choice must
                // arrive as a skill log, so the skill waits in CONNECT_WAITING.
                m_State = (IsActiveTurnPlayer(StateInfo, current_player)) ? STATE.IN : STATE.CONNECT_WAITING;
                return true;
            }
            return false;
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
                    // For the non-turn side the selection is replayed from the log. For example,
                    // SELECT_DECK_NUM 1 and SELECT_DECK_INDEX_1 7 preset one pick at PosIndex 7
                    // before the flow starts.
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
                    m_DeckToHand.StartFlow(is_auto, current_player, target_player);
                    m_State = STATE.DECK_TO_HAND;
                    break;
                case STATE.CONNECT_WAITING:
                    // Outside PvP the thinking routine may supply the log for the other side. It
                    // is queued here and then read back below like any incoming log.
                    if (Setting.Instance.m_IsPvp == false)
                    {
                        PlayLogInfo ai_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                        if (ai_log != null)
                        {
                            PlayLog.Instance.AddLog(ai_log);
                        }
                    }
                    // The clock runs for this card's owner while waiting, and it is stopped as
                    // soon as any log arrives.
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }
                    {
                        PlayLogInfo command = PlayLog.Instance.GetLog();
                        if (command != null)
                        {
                            ChessClock.Instance.StopTime();
                            // A SKILL log with a positive SELECT_DECK_NUM continues to IN. A count
                            // of 0, which AIPlayLog leaves when nothing qualifies, ends the skill
                            // without taking a card. Other log types go to the phase and waiting
                            // continues.
                            if (command.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = command; // あとでViewに応じて発動させます。
                                if (PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] > 0)
                                {
                                    m_State = STATE.IN;
                                }
                                else
                                {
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
                    // When DeckToHand finishes, the deck is shuffled. END is set first, so it
                    // stands unless the discard step below applies.
                    if (m_DeckToHand.UpdateFlow(phase, StateInfo, Info))
                    {
                        current_player.Deck.Shuffle();
                        m_State = STATE.END;
                        // The discard is driven from the log only when the log is not the playing
                        // player's own and at least one deck card was taken. HandToDrop is then
                        // started with the logged hand PosIndex.
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) == false )
                        {
                            if ( PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] > 0)
                            {
                                int index = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1];
                                m_HandToDrop.m_SelectHandIndex = index;
                                m_HandToDrop.StartFlow(false);
                                m_State = STATE.HAND_DROP;
                            }
                        }
                    }
                    break;
                case STATE.HAND_DROP:
                    // Holds in HAND_DROP until HandToDrop reports it is finished.
                    if (m_HandToDrop.UpdateFlow(Info, current_player))
                    {
                        m_State = STATE.END;
                    }
                    break;
                // 終了にする処理
                case STATE.END:
                    // END returns true on every Update until Stop or Reset sets NONE.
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
            // Skipping jumps straight to END, so no selection, shuffle or discard runs.
            m_State = STATE.END;
        }

        public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            base.AIPlayLog(ai_log, current_player, target_player);
                // Starts from "no pick" (count 0, indexes -1), so every early exit leaves a log
                // that Update ends without taking a card.
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = 0;
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = -1;
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = -1;

                //インテリジェンス処理は割愛する
                var list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);

                // Keeps only the first HEAD_DRAW_NUM entries. With 8 cards, draw_num is 5 and 3
                // are removed. With 3 cards, draw_num is 3 and none are removed.
                var draw_num = Mathf.Min(list.Count, HEAD_DRAW_NUM);

                //先頭の5枚程度だけ後の処理で計算する
                list.RemoveRange(draw_num, list.Count - draw_num);

                // Then drops every card that matches neither target character.
                list.RemoveAll((info) => { return !IsSelectableCard(info); });

                //デッキ内と手札にカードがあった時
                if (list.Count > 0 && current_player.Deck.GetRestNum(false) > 1 &&
                    current_player.HandCard.Count > 1)
                {
                    //手札の孫悟空＆ゴジータの有無で優先順を決める
                    var is_find_goku    = current_player.HandCard.Find((x) => { return x.SysID == "162"; }) != null;
                    // This block is reached only with a qualifying card among the top cards, more
                    // than one card left in the deck and more than one card in hand. Hand presence
                    // of SysID "162" and "163" sets the priority order.
                    var is_find_gogeta  = current_player.HandCard.Find((x) => { return x.SysID == "163"; }) != null;

                    string[] card_list = null;
                    // If "163" is not in hand, or both are, "163" is tried first. "162" leads only
                    // when "163" is in hand and "162" is not. The other three IDs follow in the
                    // same order either way.
                    if (is_find_gogeta == false || (is_find_goku && is_find_gogeta))
                    {
                        card_list = new string[]{
                            "163", "162", // ゴジータ＆孫悟空
                            "154", "155", "156", // 孫悟飯 孫悟天 トランクス 
                        };
                    }
                    else
                    {
                        card_list = new string[]{
                            "162", "163", // 孫悟空＆ゴジータ
                            "154", "155", "156", // 孫悟飯 孫悟天 トランクス 
                        };
                    }

                    // Takes the first ID in priority order that occurs in the filtered list and
                    // logs that card's PosIndex. Later IDs are not checked.
                    for (var i = 0; i < card_list.Length; ++i)
                    {
                        var select_index = list.FindIndex((x) => { return x.SysID == card_list[i]; });
                        if (select_index != -1)
                        {
                            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = list[select_index].PosIndex;
                            break;
                        }
                    }

                    // The count becomes SELECT_NUM only when a pick was made, and that count also
                    // gates the discard choice below.
                    if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] != -1)
                    {   
                        ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = SELECT_NUM;
                    }

                    if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] > 0)
                    {
                        // The discard is chosen in three tiers, each tried only if the previous
                        // one left the index at -1: a card with SysID "164" to "167" in that
                        // order, then a duplicate, then the fallback list.
                        var hand_list = new List<CardInfo>(current_player.HandCard);

                        //捨てる対象を候補順に探す
                        var drop_list = new string[]{
                            "164", "165", "166","167", 
                        };
                        for (var i = 0; i < drop_list.Length; ++i)
                        {
                            // FindIndex returns the first match in hand order, so with two copies
                            // the earlier one is logged.
                            var select_index = hand_list.FindIndex((x) => { return x.SysID == drop_list[i]; });
                            if (select_index != -1)
                            {
                                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = hand_list[select_index].PosIndex;
                                break;
                            }
                        }
                        //同じカードが2枚以上ある場合、そのカードを落とす。
                        if( ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] == -1 )
                        {
                            // Collects every hand card whose SysID appears at least twice. Each
                            // copy is added, so a pair contributes two entries.
                            List<CardInfo> hand_input_list = new List<CardInfo>();
                            foreach (var sel_info in hand_list)
                            {
                                var find_num = hand_list.FindAll((temp) => { return temp.SysID == sel_info.SysID; }).Count;
                                if (find_num >= 2)
                                {
                                    hand_input_list.Add(sel_info);
                                }
                            }
                            //ComboPowerが高い順に並べて先頭を落とす。
                            if (hand_input_list.Count > 0)
                            {
                                // Sorts by ComboPower in descending order. For example, a pair at
                                // 1000 and a pair at 2000 put a 2000 copy first, and its PosIndex
                                // is logged.
                                hand_input_list.Sort((x, y) => { return -x.ComboPower.CompareTo(y.ComboPower); });
                                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = hand_input_list[0].PosIndex;
                            }
                        }

                        //孫悟空＆ゴジータ＆孫悟天インスト＆トランクスインストが無い時先に消費する
                        if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] == -1)
                        {
                            // The last resort is the first hand card found from this fixed order.
                            // If none is present, the discard index stays -1.
                            var drop_all_list = new string[]{
                                "156", "159", "160", "161",
                                "154", "157", "155","158", 
                                "162", "163",
                            };
                            for (var i = 0; i < drop_all_list.Length; ++i)
                            {
                                var select_index = hand_list.FindIndex((x) => { return x.SysID == drop_all_list[i]; });
                                if (select_index != -1)
                                {
                                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = hand_list[select_index].PosIndex;
                                    break;
                                }
                            }
                        }
                    }
                }
        }
        /// <summary>
        /// デッキから手札に加えることが出来る対象か判定する
        /// </summary>
        protected bool IsSelectableCard(CardInfo info)
        {
            // A card qualifies when CardTable.IsContainChar finds either target ID in its CharaID.
            // It is excluded only when both checks fail.
            if (CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID, null) == false &&
                 CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID_2, null) == false)
            {
                return false;
            }

            return true;
        }
    }
    /// <summary>
    /// Main-phase activated skill that lowers one opposing character's power until the turn changes
    /// and restores it through Stop.
    /// </summary>
    public class Activated : SkillBase
    {
        /// <summary>
        /// Requested power-down amount. What PowerReset restores is the value
        /// CommonFieldPowerDownTarget returns for it.
        /// </summary>
        private const int POWER_DOWN_PARAM = 5000;

        public enum SKILL_PARAM_SUB
        {
            SELECT_CHARACTER_INDEX = 3,         //カードの位置取得用
        }

        // Main
        public static SkillBase Create()
        {
            return new Activated();
        }

        private CheckPower m_CheckPower = new CheckPower();

        // Main
        /// <summary>
        /// スキルの種類を返します。デフォルトでは、常時型を返します。
        /// </summary>
        /// <returns></returns>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        /// <summary>
        /// スキル発動時にパーティクルを再生します。
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC,
                                         this.Card.gameObject,
                                         this.Card.GetCardEffectRot());
        }
        public override bool IsPlayEffect()
        {
            return false;
        }

        /// <summary>
        /// スキルが対象者の行動待ち中かどうかを返します。
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            // Every state except NONE counts as running, including END after the effect is
            // applied, so the skill stays active until Stop.
            if ( m_State != STATE.NONE){
                return true;
            }
            return false;
        }

        /// <summary>
        /// スキルの発動チェックを行います。
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // スキルの発動チェック
            if (m_State == STATE.NONE)
            {
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady( false );
                }
                if (IsCurrentTurn(state_info, current_player) == false)
                {
                    return SetReady( false );
                }
                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return SetReady( false );
                }
                // Activation needs the opposing characters' total Power to be positive. For
                // example, 4000 plus 0 passes, while an empty row totals 0 and blocks it.
                int power = 0;
                for (int i = 0; i < target_player.CharacterCard.Count; ++i)
                {
                    power += target_player.CharacterCard[i].Power;
                }
                if (power <= 0)
                {
                    return SetReady( false );
                }
                // Stores the activation turn so later calls can detect a new turn.
                m_ExecTurn = state_info.Turn;
                return SetReady( true );
            }
            else
            {
                // If the lowered card has left its effect position, true is returned with
                // readiness cleared, so Start can call PowerReset.
                if (m_TargetCard != null)
                {
                    if (IsEffectExitPos( m_TargetCard.Info ))
                    {
                        SetReady(
                            false );
                        return true;
                    }
                }

                // Inside the activation turn the effect simply holds. From the next turn on, Start
                // is allowed through to call Stop.
                if (m_ExecTurn == state_info.Turn)
                {
                    return SetReady( false );
                }

                return true;
            }
        }

        /// <summary>
        /// スキル効果を発動させます。
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // スキル効果発動
            if (m_State == STATE.NONE)
            {
                // The first call only stores the log and hands control to Update in
                // CONNECT_WAITING.
                PlayLogInfo = log;
                m_State = STATE.CONNECT_WAITING;
                SetReady( false );
                return true;
            }
            // PowerReset clears m_TargetCard, so when Stop follows in the same call the power is
            // not restored a second time.
            if (m_TargetCard != null )
            {
                if (IsEffectExitPos( m_TargetCard.Info ))
                {
                    PowerReset();
                }
            }
            if (m_ExecTurn != StateInfo.Turn)
            {
                Stop();
            }
            return false;
        }

        /// <summary>
        /// スキルの状態を更新を行います。
        /// </summary>
        /// <returns>動作/false:動作中; true:終了;</returns>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;
            switch (m_State)
            {
                case STATE.CONNECT_WAITING:
                    // Outside PvP the thinking routine may supply the log, which is queued before
                    // the log is read below.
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
                            // Only a SKILL log selects the target and moves on. Other logs go to
                            // the phase while waiting continues.
                            if (command.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = command; // あとでViewに応じて発動させます。

                                {
                                    // If no opposing character has the logged PosIndex,
                                    // m_TargetCard keeps its previous value.
                                    for (int i = 0; i < target_player.CharacterCard.Count; ++i)
                                    {
                                        if (target_player.CharacterCard[i].PosIndex == PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_CHARACTER_INDEX])
                                        {
                                            m_TargetCard = target_player.CharacterCard[i].Card;
                                            break;
                                        }
                                    }
                                }
                                m_State = STATE.POWER_DOWN;
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(command);
                            }
                        }
                    }
                    break;
                case STATE.POWER_DOWN:
                    // The returned amount is kept so PowerReset can add exactly that much back.
                    m_PowerDownParam = CommonFieldPowerDownTarget(StateInfo, current_player, target_player, POWER_DOWN_PARAM, m_TargetCard);

                    m_CheckPower.StartFlow(m_TargetCard, current_player, target_player);
                    m_State = STATE.CHECK_POWER;
                    break;
                case STATE.CHECK_POWER:
                    if (m_CheckPower.UpdateFlow())
                    {
                        m_State = STATE.END;
                    }
                    break;
                // 終了にする処理
                case STATE.END:
                    // The state stays END after the effect, so the power-down persists until Stop.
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
            // Power is restored before the state goes back to NONE.
            PowerReset();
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
        /// パワー削減対象の場合、trueを返します。
        /// </summary>
        public override bool IsPowerDownTarget(CardInfo info)
        {
            // Matches by UID only. The result is false whenever no target is held.
            if (m_TargetCard != null)
            {
                if (m_TargetCard.Info.UID == info.UID)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// パワー削減をリセットする。
        /// </summary>
        private void PowerReset()
        {
            // Adds back the stored amount, flags the card info for a refresh, and drops the
            // reference so repeat calls do nothing.
            if (m_TargetCard != null)
            {
                TargetUpAttackParam(m_CurrentPlayer,
                    m_PowerDownParam,
                    m_TargetCard.Info);
                m_TargetCard.Info.AddUpPower( m_PowerDownParam );
                m_TargetCard.Info.IsUpdateParam = true;
                m_TargetCard = null;
            }
        }

        private void UpdateSelectCard(Card card)
        {
            // Selecting a new card clears the old frame and takes the new card. Selecting the same
            // card again clears the selection.
            if (m_TargetCard == null || m_TargetCard.Info.UID != card.Info.UID)
            {
                if (m_TargetCard != null)
                {
                    SetSelectFrame(false, m_TargetCard, 0);
                }
                m_TargetCard = card;
                return;
            }
            SetSelectFrame(false, m_TargetCard, 0);
            m_TargetCard = null;
        }

        private enum STATE
        {
            NONE = 0,
            POWER_DOWN,
            CONNECT_WAITING,
            CHECK_POWER,
            END,
        };
        private STATE m_State;
        private Player m_CurrentPlayer;
        private Player m_TargetPlayer;
        private Card m_TargetCard;
        private int m_ExecTurn;
        private int m_PowerDownParam;
        public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            base.AIPlayLog(ai_log, current_player, target_player);
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_CHARACTER_INDEX] = -1;
            var target_list = new List<CardInfo>(target_player.CharacterCard);
            // Chooses the opposing character with the highest Power. For example, 3000 and 6000
            // log the 6000 card's PosIndex.
            target_list.Sort((x, y) => { return -x.Power.CompareTo(y.Power); });
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_CHARACTER_INDEX] = target_list[0].PosIndex;
        }


    }
    /// <summary>
    /// Adds only a factory on top of DefaultEndTurnHand.
    /// </summary>
    public class Automatic : DefaultEndTurnHand
    {

        /// <summary>
        /// インスタンスを生成する。
        /// </summary>
        public static SkillBase Create()
        {
            return new Automatic();
        }
    }
}
