/*
 * Runs a play skill that, once placed with at least SPARKING_NUM cards in the drop, moves a chosen
 * deck card to hand, shuffles the deck, and may then discard a hand card. The active turn player
 * goes straight into the DeckToHand flow. The other player's side waits in CONNECT_WAITING for a
 * skill log, whose Param slots (indexed by SKILL_PARAM_SUB) carry the count and positions of the
 * chosen cards. AIPlayLog fills those same slots for a computer player by fixed SysID priority
 * lists. Activated grants a 5000 field power-up until stopped, and Automatic adds only a factory
 * to DefaultEndTurnHand.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    namespace Skill_NA_0155
    {
        /* プレイスキル */
        public class Place : DefaultPlace
        {
            /// <summary>
            /// PLACE and PLACE_EXEC are set by IsExecute, IN or CONNECT_WAITING by Start, and the
            /// rest by Update.
            /// </summary>
            enum STATE
            {
                NONE,
                PLACE,
                PLACE_EXEC,
                IN,
                CONNECT_WAITING,
                DECK_TO_HAND,
                HAND_DROP,
                END,
            }

            /* 内蔵機能パラメータ */
            public enum SKILL_PARAM_SUB
            {
                /// <summary>
                /// These values are indices into PlayLogInfo.Param. By enum auto-increment,
                /// SELECT_DECK_INDEX_1 is 4 and SELECT_HAND_INDEX_1 is 5.
                /// </summary>
                SELECT_DECK_NUM = 3,      /**< デッキから選択するカードの数 */
                SELECT_DECK_INDEX_1,      /**< 選択したデッキのカード */
                SELECT_HAND_INDEX_1,      /**< 選択した手札のカード */
            }

            /// <summary>
            /// SPARKING_NUM is the minimum drop count checked in IsExecute. HEAD_DRAW_NUM limits AI
            /// candidates to the first five entries of the deck list.
            /// </summary>
            public const int SPARKING_NUM = 2;
            public const int HEAD_DRAW_NUM = 5;

            // 定数
            private string      TARGET_COLOR = "1";
            /// <summary>
            /// Character ID strings that IsSelectableCard accepts; a card matching either one is a
            /// valid pick.
            /// </summary>
            private string      TARGET_CHARA_ID = "ベジータ:Br";
            private string      TARGET_CHARA_ID_2 = "ゴジータ:Br";
            /// <summary>
            /// Written into SELECT_DECK_NUM by AIPlayLog when it finds a target. With a value of 1,
            /// the IN loop reads only Param[4].
            /// </summary>
            private int         SELECT_NUM = 1;

            private STATE               m_State;
            private Player              m_CurrentPlayer;

            /// <summary>
            /// Both flow helpers live for the whole skill and are reused on each activation; IN
            /// calls TypeClear before restarting the deck flow.
            /// </summary>
            private DeckToHand          m_DeckToHand = new DeckToHand();
            private HandToDrop          m_HandToDrop = new HandToDrop();
            public Place() { }
            public static SkillBase Create() {
                return new Skill_NA_0155.Place();
            }

            // プレイスキルの実行に成功するかの取得
            protected override bool IsSkillExecute() {
                if (IsPlaceSkill(StateInfo) == false) {
                    return false;
                }

                return true;
            }

            protected override bool IsPlayEffectState() {
                return m_State != STATE.NONE;
            }

            // スキルを実行出来るか
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // From NONE, a passing place check moves through PLACE to PLACE_EXEC. With fewer
                // than 2 drop cards (for example 1), it returns false and the state stays PLACE,
                // so later calls fall through to the final false.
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
                        // ドロップに2枚以上あるならば
                        if( current_player.DropCard.Count < SPARKING_NUM )         return false;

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

                return false;
            }

            private bool IsPlaceCheck(Player current_player) {
                return true;
            }

            // スキルを実行開始
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // 実行中にする
                m_CurrentPlayer = current_player;

                // Start proceeds only from PLACE_EXEC. The active turn player selects directly in
                // IN, while the other side waits for a log first.
                if (m_State == STATE.PLACE_EXEC)
                {
                    m_State = IsActiveTurnPlayer(StateInfo, current_player) ? STATE.IN : STATE.CONNECT_WAITING;
                    return true;
                }

                return false;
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
                            m_DeckToHand.TypeClear();

                            // When this side is not the active player, the selection is replayed
                            // from the log rather than chosen. For example, Param[3]=1 and
                            // Param[4]=p give one AddSelectIndex(p) call before StartFlow(false,
                            // ...).
                            bool bActive = IsActiveTurnPlayer(StateInfo, current_player);
                            if (!bActive) {
                                int selectNum = this.PlayLogInfo.Param[(int)Skill_NA_0155.Place.SKILL_PARAM_SUB.SELECT_DECK_NUM];
                                m_DeckToHand.m_SelectNum = selectNum;
                                for (int i = 0; i < selectNum; ++i) {
                                    m_DeckToHand.AddSelectIndex(this.PlayLogInfo.Param[(int)Skill_NA_0155.Place.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i]);
                                }
                            }

                            m_DeckToHand.StartFlow(bActive, current_player, target_player );

                            m_State = STATE.DECK_TO_HAND;
                        }
                        break;

                    case STATE.CONNECT_WAITING:
                        //!< ローカルプレイヤーの処理ならば
                        if(!Setting.Instance.m_IsPvp)
                        {
                            PlayLogInfo check_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                            if(check_log != null) PlayLog.Instance.AddLog(check_log);
                        }

                        // チェスクロックが動いていないならば
                        if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                        }

                        PlayLogInfo ret_log = PlayLog.Instance.GetLog();
                        if (ret_log != null)
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                            // スキルのログならば
                            if (ret_log.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                this.PlayLogInfo = ret_log;

                                if( PlayLogInfo.Param[(int)Skill_NA_0155.Place.SKILL_PARAM_SUB.SELECT_DECK_NUM] > 0 ) {
                                    m_State = STATE.IN;
                                }
                                else {
                                    m_State = STATE.END;
                                }
                            }
                            // それ以外ならば
                            else
                            {
                                phase.CommonPlayLogSetting(ret_log);
                            }
                        }
                        break;

                    case STATE.DECK_TO_HAND:
                        if (m_DeckToHand.UpdateFlow(phase, this.StateInfo, Info))
                        {
                            // The deck is shuffled after every completed deck-to-hand flow, before
                            // deciding on the hand drop.
                            current_player.Deck.Shuffle();

                            m_State = STATE.END;

                            //!< プレイログを使用するならば
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) == false &&
                                PlayLogInfo.Param[(int)Skill_NA_0155.Place.SKILL_PARAM_SUB.SELECT_DECK_NUM] > 0)
                            {
                                int select_hand_index = this.PlayLogInfo.Param[(int)Skill_NA_0155.Place.SKILL_PARAM_SUB.SELECT_HAND_INDEX_1];
                                m_HandToDrop.m_SelectHandIndex    = select_hand_index;
                                m_HandToDrop.StartFlow(false);
                                m_State = STATE.HAND_DROP;
                            }
                        }
                        break;

                    case STATE.HAND_DROP:
                        // Stays in HAND_DROP until the drop flow reports that it has finished.
                        if (m_HandToDrop.UpdateFlow(Info, current_player))
                        {
                            m_State = STATE.END;
                        }
                        break;
                    case STATE.END:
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
                // Reset and Stop both just return to NONE; no effect of this skill is undone here.
                Stop();
            }

            // すでにスキルが実行済みにする
            public override void AlreadyDone()
            {
                // Jumps to END, so the next Update returns true without running either flow.
                m_State = STATE.END;
            }

            /// <summary>
            /// Builds the AI's skill log. The defaults of 0, -1 and -1 mean no selection, which
            /// CONNECT_WAITING treats as an immediate END.
            /// </summary>
            public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
            {
                base.AIPlayLog(ai_log, current_player, target_player);

                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = 0;
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = -1;
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = -1;

                List<CardInfo> check_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);

                // Keeps at most the first HEAD_DRAW_NUM deck entries. A 3-card list gives a count
                // of 3, so RemoveRange(3, 0) removes nothing; the list is then filtered to
                // selectable cards.
                int select_index_count = Mathf.Min( check_list.Count, HEAD_DRAW_NUM );

                // 不要な情報を削除
                check_list.RemoveRange(select_index_count, check_list.Count-select_index_count);
                // 条件に沿っていないカードを削除
                check_list.RemoveAll(info => IsSelectableCard(info) == false);

                // 選択可能なカードがあるならば
                if (check_list.Count > 0)
                {
                    // The AI picks only when more than one card remains in the deck and more than
                    // one card is in hand.
                    if( current_player.Deck.GetRestNum(false) > 1 && current_player.HandCard.Count > 1 ) {
                        bool has_162 = current_player.HandCard.Find( x => x.SysID == "162" ) != null;
                        bool has_163 = current_player.HandCard.Find( x => x.SysID == "163" ) != null;

                        string[] select_list = null;
                        // 162 is tried first only when the hand holds 163 but not 162; in every
                        // other case 163 is tried first. The first SysID in the order that appears
                        // among the candidates wins.
                        if( !has_163 || (has_162 && has_163) ) {
                            select_list = new string[] { "163", "162", "157", "158", "159" };
                        }
                        else {
                            select_list = new string[] { "162", "163", "157", "158", "159" };
                        }

                        for( int i = 0; i < select_list.Length; ++i ) {
                            int target_index = check_list.FindIndex( x => x.SysID == select_list[i] );
                            if( target_index != -1 ) {
                                // Stores the card's PosIndex, not its index in the trimmed list,
                                // because the IN state replays deck positions.
                                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = check_list[target_index].PosIndex;
                                break;
                            }
                        }

                        // The deck count is set only when a listed SysID matched, so selectable
                        // cards with other SysIDs are never taken.
                        if( ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] != -1 ) {
                            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = SELECT_NUM;
                        }

                        // デッキから選択するならば手札から捨てるカードを選ぶ
                        if( ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] > 0 ) {
                            List<CardInfo> comb_list = new List<CardInfo>( current_player.HandCard );

                            // The discard choice tries three passes in turn: these fixed SysIDs,
                            // then the strongest duplicate, then the fallback order below.
                            string[] drop_list = new string[] { "164", "165", "166", "167" };
                            for( int i = 0; i < drop_list.Length; ++i ) {
                                int drop_index = comb_list.FindIndex( x => x.SysID == drop_list[i] );
                                if( drop_index != -1 ) {
                                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = comb_list[drop_index].PosIndex;
                                    break;
                                }
                            }

                            if( ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] == -1 ) {
                                // Every copy of a SysID held at least twice is added. For example,
                                // with hand A,A,B,B where A has ComboPower 1000 and B has 2000,
                                // the descending sort puts a B first and that B is discarded.
                                List<CardInfo> dup_list = new List<CardInfo>();

                                foreach( var info in comb_list )
                                {
                                    int ret = comb_list.FindAll( temp => temp.SysID == info.SysID ).Count;
                                    if( ret >= 2 ) {
                                        dup_list.Add( info );
                                    }
                                }

                                if( dup_list.Count > 0 ) {
                                    dup_list.Sort((x,y) => -x.ComboPower.CompareTo(y.ComboPower));

                                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = dup_list[0].PosIndex;
                                }
                            }

                            // The last pass uses a fixed order. If none of these SysIDs is in
                            // hand, the hand index stays -1 while the deck count remains 1.
                            if( ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] == -1 ) {
                                string[] drop_all_list = new string[] {
                                    "156", "159", "160", "161", "154", "157", "155", "158", "162", "163"
                                };

                                for( int i = 0; i < drop_all_list.Length; ++i ) {
                                    int single_drop_index = comb_list.FindIndex( x => x.SysID == drop_all_list[i] );
                                    if( single_drop_index != -1 ) {
                                        ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = comb_list[single_drop_index].PosIndex;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // 選択できるカードかどうか
            protected bool IsSelectableCard(CardInfo info) {
                // ベジータ，ゴジータ以外ならば
                if (CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID, null) == false &&
                    CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID_2, null) == false )
                    {
                        return false;
                }

                return true;
            }
        }



        /// <summary>
        /// Runs the same state machine as the 0154 Activated, with a 5000 bonus and no change to
        /// the attack state.
        /// </summary>
        public class Activated : SkillBase {
            enum STATE
            {
                NONE,
                POWER_UP,
                END,
            }

            /// <summary>
            /// Shared by power-up and power-down so the amounts match.
            /// </summary>
            const int POWER_UP_PARAM = 5000;

            private STATE               m_State;
            private Player              m_CurrentPlayer;
            private Card                m_TargetCard;

            public Activated() {}

            public static SkillBase Create()
            {
                return new Skill_NA_0155.Activated();
            }

            // スキルの種類を取得
            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            public override void PlaySkillEffect() {
                EffectManager.Instance.Play(
                    EffectManager.EFFECT.SKILL_EXEC,
                    Card.gameObject, Card.GetCardEffectRot(), 0.0f);
            }
            public override bool IsPlayEffect() {
                return false;
            }

            // スキルの処理中か
            public override bool IsRunning(Player current_player, Player target_player)
            {
                // Stays true from Start until Stop, which covers the whole time the bonus is in
                // force.
                if( m_State != STATE.NONE )            return true;
                return false;
            }

            // スキルを実行出来るか
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player )
            {
                if (m_State == STATE.NONE)
                {
                    if (IsEnableSkill(current_player, target_player) == false) {
                        return SetReady(false);
                    }
                    if (state_info.Phase != StateInfo.PHASE.MAIN) {
                        return SetReady(false);
                    }
                    if (IsCurrentTurn(state_info, current_player) == false)     return SetReady( false );
                    if (Info.Position != CardInfo.POSITION.CHARACTER) {
                        return SetReady(false);
                    }
                    return SetReady(true);
                }
                else
                {
                    // After activation, true only at the end of the turn, which is where a further
                    // Start takes the Stop branch.
                    if (IsEndTurn(state_info) == false) return SetReady(false);
                    return true;
                }
            }

            // スキルを実行開始
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                m_CurrentPlayer = current_player;

                if (m_State == STATE.NONE)
                {
                    m_State = STATE.POWER_UP;

                    // The log is stored only on a real start; the Stop branch below leaves it
                    // untouched.
                    this.PlayLogInfo = log;

                    SetReady(false);

                    return true;
                }

                // Undoes an active bonus instead of restarting it.
                Stop();
                return false;
            }

            // 毎フレーム更新
            // @ret = true : 終了
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool bEnd = false;

                switch(m_State)
                {
                    case STATE.POWER_UP:
                        // Applied once, then END makes the next Update report completion.
                        CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM, Card);
                        m_State = STATE.END;
                        break;

                    case STATE.END:
                        bEnd = true;
                        break;
                }

                return bEnd;
            }

            // スキルの実行を停止
            public override void Stop()
            {
                // Only END has an applied bonus to remove; stopping from POWER_UP just clears the
                // state.
                if (m_State == STATE.END)
                {
                    CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, Card, false);
                }
                //    スキルの実行状態をクリアして状態を終了にする
                m_State = STATE.NONE;
            }

            // リセット
            public override void Reset()
            {
                // Goes through Stop, so a reset also removes an applied bonus.
                Stop();
            }



        }



        /* 常時 */
        public class Automatic : DefaultEndTurnHand
        {
            /// <summary>
            /// Adds only a factory; its behaviour comes entirely from DefaultEndTurnHand.
            /// </summary>
            public Automatic() { }
            public static SkillBase Create() {
                return new Skill_NA_0155.Automatic();
            }
        }


    }
}
