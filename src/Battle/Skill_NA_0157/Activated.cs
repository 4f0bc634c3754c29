/*
 * Runs an activated main-phase skill as a state machine in m_State. IsExecute checks the phase,
 * turn, zone, drop count, field space and rest state. Start then sends the turn player to IN and
 * the other side to CONNECT_WAITING, where it waits for the selection log. Update rests this card
 * and runs DeckToBattle over the top seven cards. The turn player's choice is recorded into the
 * log, the deck is shuffled, and skills set off by the new card are resolved through SkillFlow
 * before END. AIPlayLog writes the same SELECT_DECK_NUM and index slots for the computer player.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    namespace Skill_NA_0157
    {
        /// <summary>
        /// Activated main-phase skill: this card is rested, and one matching character from the top
        /// seven cards can be put onto the field.
        /// </summary>
        public class Activated : SkillBase {

            /// <summary>
            /// Update moves IN, DECK_TO_BATTLE, DECK_SHUFFLE, SKILL_CHECK, optionally SKILL_UPDATE,
            /// and then END. CONNECT_WAITING comes before IN only on the non-turn side.
            /// </summary>
            enum STATE
            {
                NONE,
                PLACE,
                PLACE_EXEC,
                IN,
                CONNECT_WAITING,
                DECK_TO_BATTLE,
                DECK_SHUFFLE,
                SKILL_CHECK,
                SKILL_UPDATE,
                END,
            }

            /* 内蔵機能パラメータ */
            public enum SKILL_PARAM_SUB
            {
                SELECT_DECK_NUM = 3,      /**< デッキから選択するカードの数 */
                SELECT_DECK_INDEX_1,      /**< 選択したデッキのカード */
            }

            /// <summary>
            /// Minimum number of drop cards that IsExecute requires: 3.
            /// </summary>
            public const int SPARKING_NUM = 3;
            /// <summary>
            /// Number of top deck cards offered by the selection flow and looked at by AIPlayLog:
            /// 7.
            /// </summary>
            public const int HEAD_DRAW_NUM = 7;

            // 定数
            private string TARGET_COLOR = "1";
            /// <summary>
            /// Used both as the selection flow's character target and by IsSelectableCard for the
            /// computer player's candidates.
            /// </summary>
            private string      TARGET_CHARA_ID = "孫悟空:Br";
            /// <summary>
            /// The most cards that can be picked, and the count that AIPlayLog writes when it finds
            /// a pick.
            /// </summary>
            private int         SELECT_NUM = 1;

            /// <summary>
            /// Shared by IsRunning, IsExecute, Start and Update, and set back to NONE by Stop.
            /// </summary>
            private STATE               m_State;
            private Player              m_CurrentPlayer;

            /// <summary>
            /// m_DeckToBattle moves the picked card from the deck to the field, and m_SkillFlow
            /// resolves the skills that this sets off.
            /// </summary>
            private DeckToBattle         m_DeckToBattle = new DeckToBattle();
            private SkillFlow           m_SkillFlow = new SkillFlow();

            public Activated() {}

            public static SkillBase Create()
            {
                // Factory that returns a new instance, so each card holds its own state.
                return new Skill_NA_0157.Activated();
            }

            // スキルの種類を取得
            public override SKILL_TYPE GetSkillType()
            {
                // Tells callers that this skill is an activated main-phase skill.
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            public override void PlaySkillEffect() {
                // Plays the skill effect on this card's object with no delay.
                EffectManager.Instance.Play(
                    EffectManager.EFFECT.SKILL_EXEC,
                    Card.gameObject, Card.GetCardEffectRot(), 0.0f);
            }
            public override bool IsPlayEffect() {
                // IsPlayEffect returns false.
                return false;
            }

            // スキルの処理中か
            public override bool IsRunning(Player current_player, Player target_player)
            {
                // True for every state other than NONE, including END, until Stop runs.
                if( m_State != STATE.NONE )            return true;
                return false;
            }

            // スキルを実行出来るか
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player )
            {
                // Every check below returns through SetReady, so the ready flag always matches the
                // result. For example, with 2 drop cards the drop check fails and the skill is not
                // ready.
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
                    // ドロップが3枚未満ならば
                    if (current_player.DropCard.Count < SPARKING_NUM) {
                        return SetReady(false);
                    }
                    // 自分の場のキャラが4枚あるならば
                    if (current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX) {
                        return SetReady(false);
                    }
                    // 休息状態ならば
                    if (Info.IsState(CardInfo.STATE.REST) == true) {
                        return SetReady(false);
                    }

                    // All checks passed: main phase, own turn, character zone, enough drop cards,
                    // free slot, and not rested.
                    return SetReady(true);
                }
                else
                {
                    // Once started, the skill is never reported ready again until Stop sets the
                    // state back to NONE.
                    return SetReady(false);
                }
            }

            // スキルを実行開始
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Stores the current player; nothing else in this class reads it.
                m_CurrentPlayer = current_player;
                // The turn player chooses directly; the other side waits in CONNECT_WAITING for
                // the choice to arrive as a log.
                if (IsActiveTurnPlayer(StateInfo, current_player))
                {
                    m_State = STATE.IN;
                }
                else
                {
                    m_State = STATE.CONNECT_WAITING;
                }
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
                            // Clears earlier selection types from the reused DeckToBattle before
                            // it is set up again.
                            m_DeckToBattle.TypeClear();

                            bool bActive = IsActiveTurnPlayer(StateInfo, current_player);
                            // The turn player gets a new log and chooses from the top seven cards,
                            // up to SELECT_NUM of them, with 0 allowed.
                            if (bActive)
                            {
                                // A fresh skill log holds the turn player's choice so that it can
                                // be sent after the flow ends.
                                this.PlayLogInfo = new PlayLogInfo(StateInfo);
                                this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                                // The flow shows the top cards, limits the count, and filters by
                                // character and color.
                                m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);

                                m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                                m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                                m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_COLOR);

                                // Only cards matching TARGET_COLOR and TARGET_CHARA_ID are
                                // offered.
                                m_DeckToBattle.SelectCardListFlow.AddTargetColor(TARGET_COLOR);
                                m_DeckToBattle.SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID, 1);

                                m_DeckToBattle.SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
                                // MinNum 0 lets the turn player decline, which leaves
                                // SELECT_DECK_NUM at 0 in the log.
                                m_DeckToBattle.SelectCardListFlow.MinNum = 0;
                                m_DeckToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;
                            }
                            else
                            {
                                // The waiting side queues the count and consecutive indexes from
                                // the received log. For example, Param[3] = 1 and Param[4] = 5
                                // queue index 5.
                                int selectNum = this.PlayLogInfo.Param[(int)Skill_NA_0157.Activated.SKILL_PARAM_SUB.SELECT_DECK_NUM];
                                m_DeckToBattle.m_SelectNum = selectNum;
                                for (int i = 0; i < selectNum; ++i)
                                {
                                    m_DeckToBattle.AddSelectIndex(this.PlayLogInfo.Param[(int)Skill_NA_0157.Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i]);
                                }
                            }

                            // The card is set to MOVE and REST on both sides, because both pass
                            // through IN.
                            Info.SetState(CardInfo.STATE.MOVE, true);
                            // Resting here is what stops the skill being used again while this
                            // card stays rested.
                            Info.SetState(CardInfo.STATE.REST, true); //!< 役の共鳴を使用したので休息状態にする
                            Info.IsUpdateParam = true;    //!< パワーが更新されたのでパワーの表示を更新する

                            // bActive tells the flow whether this side chooses or only replays the
                            // queued indexes.
                            m_DeckToBattle.StartFlow(bActive, current_player, target_player );

                            m_State = STATE.DECK_TO_BATTLE;
                        }
                        break;

                    case STATE.CONNECT_WAITING:
                        //!< ローカルプレイヤーの処理ならば
                        if(!Setting.Instance.m_IsPvp)
                        {
                            // Outside PvP, the thinking routine may supply the other side's log,
                            // which is queued so that GetLog below can return it.
                            PlayLogInfo check_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                            if(check_log != null) PlayLog.Instance.AddLog(check_log);
                        }

                        // チェスクロックが動いていないならば
                        if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                        {
                            // Runs the clock for this card's owner while the choice is pending.
                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                        }

                        // GetLog is polled once per frame, and null keeps the state in
                        // CONNECT_WAITING.
                        PlayLogInfo ret_log = PlayLog.Instance.GetLog();
                        if (ret_log != null)
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                            // スキルのログならば
                            if (ret_log.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                this.PlayLogInfo = ret_log;

                                // The received log becomes this skill's log, and IN replays its
                                // selection.
                                m_State = STATE.IN;
                            }
                            // それ以外ならば
                            else
                            {
                                // Non-skill logs go to the phase, and the skill keeps waiting.
                                phase.CommonPlayLogSetting(ret_log);
                            }
                        }
                        break;

                    case STATE.DECK_TO_BATTLE:
                        // UpdateFlow returns true once the chosen card, if any, is on the field.
                        if (m_DeckToBattle.UpdateFlow(phase, this.StateInfo, Info))
                        {
                            // Only the side whose log this is records the selection and sends it.
                            // For example, one pick at deck position 2 writes Param[3] = 1 and
                            // Param[4] = 2.
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = m_DeckToBattle.m_SelectNum;
                                for (int i = 0; i < m_DeckToBattle.m_SelectNum; ++i)
                                {
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + i] = m_DeckToBattle.m_SelectIndex[i];
                                }
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }
                            // Shuffling is its own step, done after the card has reached the
                            // field.
                            m_State = STATE.DECK_SHUFFLE;
                        }
                        break;

                    case STATE.DECK_SHUFFLE:
                        {
                            // The shuffle runs after the move, so the remaining cards, including
                            // the unpicked top cards, are mixed.
                            current_player.Deck.Shuffle();
                            m_State = STATE.SKILL_CHECK;
                        }
                        break;

                    case STATE.SKILL_CHECK:
                        // Skills set off by the new card on the field are handled before the skill
                        // finishes.
                        if( m_SkillFlow.CheckInterruptSkill( StateInfo, current_player, target_player )) {
                            // Starts the appear counter only when CheckInterruptSkill found
                            // something to resolve.
                            m_SkillFlow.StartAppearCounter( phase, StateInfo, current_player, target_player );

                            m_State = STATE.SKILL_UPDATE;
                        }
                        else {
                            // With no interrupting skill, the skill goes straight to END.
                            m_State = STATE.END;
                        }
                        break;

                    case STATE.SKILL_UPDATE:
                        // Waits each frame until the counter flow reports that it is done.
                        if (m_SkillFlow.UpdateCounter()) {
                            m_State = STATE.END;
                        }
                        break;


                    case STATE.END:
                        // END keeps returning true until Stop sets the state back to NONE.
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
                // Marked as done by jumping to END, so the next Update finishes with no move or
                // rest.
                m_State = STATE.END;
            }

            public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
            {
                base.AIPlayLog(ai_log, current_player, target_player);

                // Count 0 and index -1 are the no-pick defaults, and they stay unless a candidate
                // is found below.
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = 0;
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = -1;

                // The deck list is trimmed to at most seven cards and then filtered by
                // IsSelectableCard.
                List<CardInfo> check_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                
                // Only the top seven cards are candidates, the same count as HeadDrawNum.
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
                        // Candidates are tried in this order; the first one found in the top seven
                        // is picked.
                        string[] select_list = new string[] { "156", "155", "154" };
                        for( int i = 0; i < select_list.Length;++i) {
                            // The FindIndex result is an index into check_list, but the log stores
                            // the card's PosIndex from that entry.
                            int target_index = check_list.FindIndex( x => x.SysID == select_list[i] );
                            if( target_index != -1 ) {
                                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = check_list[target_index].PosIndex;
                                break;
                            }
                        }

                        // The count is set only after an index was found, so a deck with no listed
                        // SysID stays at 0 and -1.
                        if( ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] != -1 ) {
                            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = SELECT_NUM;
                        }
                    }
                }
            }

            // 選択できるカードかどうか
            protected bool IsSelectableCard(CardInfo info) {
                // 孫悟空 以外ならば
                if (CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID, null) == false ) {
                    // Cards whose CharaID does not contain TARGET_CHARA_ID are dropped from the
                    // candidates.
                    return false;
                }

                return true;
            }
        }
    }
}
