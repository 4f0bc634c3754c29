/*
 * Runs an activated skill in the battle or defense phase that sends three cards from the top of
 * the user's deck to the drop zone, then has one card dropped from the opposing hand. Update is
 * polled through DECK_TO_DROP, then either HAND_DROP on the side that picks or CONNECT_WAITING on
 * the side that waits for the logged pick, then FADEOUT and END. The pick travels in
 * PlayLogInfo.Param as a count followed by hand positions. AIPlayLog builds that log for the
 * computer by ranking hand cards.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    namespace Skill_NA_0136
    {
        // 起動スキル
        public class Activated : SkillBase
        {
            enum STATE
            {
                NONE = 0,					// 無し
                DECK_TO_DROP,				// デッキトップから3枚ドロップゾーンに送る処理
                HAND_DROP,					// 手札を捨てる処理
                CONNECT_WAITING,			// 通信待ち
                FADEOUT,                    // カードを暗く
                END,						// 終了
            }
            // 定数定義
            const int HEAD_DRAW_NUM			    = 3;	// 最初の枚数
            const int HAND_DROP_NUM             = 1;	// 手札ドロップ枚数

            // パラメータ
            public enum SKILL_PARAM_SUB
            {
                /// <summary>
                /// SELECT_TARGET_NUM holds how many hand positions follow. The first position is in
                /// SELECT_TARGET_INDEX_1 and later ones use SELECT_TARGET_INDEX_1 + i.
                /// </summary>
                SELECT_TARGET_NUM = SKILL_PARAM.END,
                SELECT_TARGET_INDEX_1,
            };

            //-------------------------------------------------------------------------
            // メンバー変数
            //-------------------------------------------------------------------------
            private STATE m_State = STATE.NONE;				// 進行状態
            private DeckDrawToDrop m_DeckDrawToDrop = new DeckDrawToDrop();
            private MultiHandToDrop m_MultiHandToDrop = new MultiHandToDrop();
            /// <summary>
            /// Written each time the idle check passes. While running, IsExecute compares against
            /// it so the skill stays not-ready for the rest of that turn.
            /// </summary>
            private int m_ExecTurn;                         // 実行したターンの数

            public static SkillBase Create()
            {
                return new Activated();
            }

            public override SKILL_TYPE GetSkillType() {return SKILL_TYPE.ACTIVATED_BATTLE;}
            // 演出
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
            }
            public override bool IsPlayEffect() { return false; }
            //-------------------------------------------------------------------------
            public override bool IsRunning(Player current_player, Player target_player)
            {
                // Any state other than NONE counts as running until Stop or Reset.
                if (m_State != STATE.NONE) {return true;}
                return false;
            }

            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                if (m_State == STATE.NONE)
                {
                    // Readiness needs all of these: the skill is enabled; it is either the BATTLE
                    // phase on the current player's turn or the DEFENSE phase on the target
                    // player's turn; at least 3 cards are left in the deck; this card is in the
                    // CHARACTER position; and the opposing hand is not empty.
                    if (IsEnableSkill(current_player, target_player) == false) {return SetReady(false);}
                    if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE) {return SetReady(false);}
                    if (state_info.Phase == StateInfo.PHASE.BATTLE && IsCurrentTurn(state_info, current_player) == false) { return SetReady(false); }
                    if (state_info.Phase == StateInfo.PHASE.DEFENSE && IsCurrentTurn(state_info, target_player) == false) { return SetReady(false); }
                    if (current_player.Deck.GetRestNum(false) < HEAD_DRAW_NUM) {return SetReady(false);}
                    if (this.Info.Position != CardInfo.POSITION.CHARACTER) { return SetReady(false); }
                    if (target_player.HandCard.Count == 0) { return SetReady(false); }
                    m_ExecTurn = state_info.Turn;
                    return SetReady(true);
                }
                else
                {
                    // While running, a check in the same turn returns not-ready. From a later turn
                    // it returns true without calling SetReady.
                    if(m_ExecTurn == state_info.Turn) { return SetReady(false); }
                    return true;
                }
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Only starts from NONE; otherwise Stop resets the state and false is returned.
                if (m_State == STATE.NONE)
                {
                    this.PlayLogInfo = log;
                    m_State = STATE.DECK_TO_DROP;
                    // The three-card move starts without checking which side is operating; that
                    // split happens only after it finishes.
                    m_DeckDrawToDrop.StartFlow(HEAD_DRAW_NUM);
                    SetReady(false);
                    // 即時発動フラグオフ

                    return true;
                }
                else {Stop();}
                return false;
            }

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool result = false;

                switch (m_State)
                {
                    // デッキから３枚ドロップゾーンに送る
                    case STATE.DECK_TO_DROP:
                        if (m_DeckDrawToDrop.UpdateFlow(phase, current_player, target_player) == true)
                        {
                            // Read from the log before it is cleared below. When it is not the
                            // playing player's log, this side makes the hand pick; otherwise it
                            // waits in CONNECT_WAITING for the pick.
                            bool operation_player = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                            int hand_num = target_player.HandCard.Count;    //捨てる手札があるか
                            if (hand_num > 0)
                            {
                                ///キャラの選択をキャンセルして選択フェージングへ
                                OpponentSelectIn(current_player, target_player, false);
                                // Clearing matters for the waiting side, whose CONNECT_WAITING
                                // step appends the logged positions with Add.
                                m_MultiHandToDrop.Clear();
                                // PlayLogInfo is dropped here. The picking side replaces it with a
                                // new SKILL log, and the waiting side with the log it receives.
                                this.PlayLogInfo = null;
                                if (!operation_player)
                                {
                                    // フィールド全体をフェージングする
                                    Field.Instance.m_FieldUI.FadeIn();
                                    this.PlayLogInfo = new PlayLogInfo(StateInfo);
                                    this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                                    // フィールド全体をフェージングする
                                    Field.Instance.m_FieldUI.FadeIn();
                                    // hand_num is at least 1 here, so select is always 1: a hand
                                    // of 4 gives HAND_DROP_NUM, which is 1, and a hand of 1 gives
                                    // 1.
                                    int select = (hand_num > 1) ? (HAND_DROP_NUM) : (hand_num);
                                    m_MultiHandToDrop.StartFlow(true, select);
                                    m_State = STATE.HAND_DROP;
                                }
                                // 通信プレイヤー
                                else
                                {
                                    m_State = STATE.CONNECT_WAITING;
                                }
                            }
                            else
                            {
                                // With an empty opposing hand there is nothing to drop. The
                                // playing player's side logs a count of 0 and goes straight to
                                // END, skipping FADEOUT.
                                if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                                {
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM] = 0;//手札０枚を知らせる
                                    PlayLog.Instance.AddLog(this.PlayLogInfo);
                                }
                                m_State = STATE.END;
                            }
                        }
                        break;
                    // 手札を捨てる
                    case STATE.HAND_DROP:
                        if (m_MultiHandToDrop.UpdateFlow(Info, target_player) == true)
                        {
                            //捨てる対象を選んだので、スキルを宣言し、キャラの選択を再開する
                            //捨てる対象によっては返して貰える
                            OpponentSelectEnd(current_player, target_player);
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                // For one pick, the count 1 goes to SELECT_TARGET_NUM and the hand
                                // position to SELECT_TARGET_INDEX_1 + 0. The waiting side reads
                                // them back in CONNECT_WAITING.
                                int num = m_MultiHandToDrop.SelectNum;
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM] = num;
                                for (int i = 0; i < num; i++)
                                {
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + i] = m_MultiHandToDrop.m_SelectHandIndex[i];
                                }
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }
                            Field.Instance.m_FieldUI.FadeOut();
                            // FADEOUT waits for this fade before refreshing the deck and drop
                            // counts.
                            m_State = STATE.FADEOUT;
                        }
                        break;
                    // 通信待ち
                    case STATE.CONNECT_WAITING:
						// ＣＰＵの考える時間
						if(!Setting.Instance.m_IsPvp)
						{
							// The thinking routine is given target_player, whose hand the pick
							// comes from; any log it returns is queued for GetLog below.
							PlayLogInfo log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(target_player, this);
							if (log != null) PlayLog.Instance.AddLog(log);
						}

                        // 相手がまだ考えている場合俺の持ち時間を進める
                        if (ChessClock.Instance.IsStop())
                        {
                            // The target player's clock is started only while it is stopped, so
                            // waiting frames don't restart it.
                            ChessClock.Instance.CountStart(target_player.HeroCard.PlayerType);
                        }

                        PlayLogInfo info = PlayLog.Instance.GetLog();

                        if (info != null)
                        {
                            //自分の持ち時間を止める
                            ChessClock.Instance.StopTime();

                            if (info.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                this.PlayLogInfo = info;
                                // Rebuilds the pick list from the logged count and positions, then
                                // starts the hand-drop flow with false instead of true, using that
                                // count.
                                int num = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM];
                                for (int i = 0; i < num;  i++)
                                {
                                    m_MultiHandToDrop.m_SelectHandIndex.Add(this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + i]);
                                }
                                m_MultiHandToDrop.StartFlow(false, num);
                                m_State = STATE.HAND_DROP;
                            }
                            else
                            {
                                // Non-skill logs go to the phase's common handler and the state
                                // stays CONNECT_WAITING.
                                phase.CommonPlayLogSetting(info);
                            }
                        }
                        break;
                    // 演出が終わったら処理終了
                    case STATE.FADEOUT:
                        if (!Field.Instance.m_FieldUI.IsFadeActive())
                        {
                            // Deck and drop counts are refreshed only after the fade. The deck-out
                            // check runs here because three cards left the deck.
                            Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
                            phase.CheckDeckOut(current_player, target_player);
                            Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);
                            m_State = STATE.END;
                        }
                        break;
                    case STATE.END:
                        // END returns true on every call until Stop returns the state to NONE.
                        result = true;
                        break;
                }

                return result;
            }

            // チェックポイントに戻る
            public override void Stop()
            {
                m_State = STATE.NONE;
            }
            // 初期化
            public override void Reset() {Stop();}

            public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
            {
                base.AIPlayLog(ai_log, current_player, target_player);
                // The defaults mean no pick: a count of 0 and index -1. The count becomes 1 only
                // if a card is chosen below.
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM] = 0;
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = -1;

                // The candidates come from current_player's hand, the computer's own hand here.
                List<CardInfo> hand_list = new List<CardInfo>(current_player.HandCard);

               {
                    //本当は決めないといけないけど面倒なのでこれで
                    List<CardInfo> priority = new List<CardInfo>();
                    //優先ドロップ
                    string[] loss_list =
                    {
                    //バリア（価値がないもの）
                    "164","165","166","167","143","123","125","142","108","118","119","120","177","179","178","171",
                    };
                    // The priority list is built in three tiers, and each tier is used only if the
                    // earlier ones found nothing. First come the loss_list IDs in list order,
                    // taking the first matching hand card per ID. Next come cards whose SysID
                    // appears at least twice. Last come the drop_all_list IDs in list order.
                    for (int i = 0; i < loss_list.Length; i++)
                    {
                        int index = hand_list.FindIndex(x => x.SysID == loss_list[i]);
                        if (index != -1)
                        {
                            priority.Add(hand_list[index]);
                        }
                    }
                    //優先ドロップがないのなら二枚持ってる手札を捨てる
                    if(priority.Count<1)
                    {

                        List<CardInfo> dup_list = new List<CardInfo>();
                        // Every copy of a repeated SysID is added, so both cards sharing an ID
                        // enter dup_list. Sorting by descending ComboPower puts the highest first:
                        // copies with ComboPower 5 and 2 come out as 5, then 2.
                        foreach(CardInfo info in hand_list)
                        {
                            int num=hand_list.FindAll(temp=>temp.SysID==info.SysID).Count;
                            if(num>=2)
                            {
                                dup_list.Add(info);
                            }
                        }
                        if (dup_list.Count > 0)
                        {
                            dup_list.Sort((x, y) => -x.ComboPower.CompareTo(y.ComboPower));
                            for (int i = 0; i < dup_list.Count; i++)
                            {
                                priority.Add(dup_list[i]);
                            }
                        }
                    }

                    //捨てたくないもの
                    //このリストの通り優先的に捨てる
                    if (priority.Count<1) { 
                    string[] drop_all_list =
                    {
                    //味方、手札要員
                    "156","159","160","161",
                    //なんか手札多いと使いづらいやつ
                    "154","157","155","158","162","163","145","144",
                    //バリアどうぞ的な
                    "141","146","140","150","151","149","148","139","136","137","138","147",
                    //言葉回避くらい
                    "105","110","113","112","121","109","122","111",
                    //１８成り
                    "103","18",
                    //手札減
                    "183","170","182","180","181","176","175","172","173","174",
                    };
                    for (int i = 0; i < drop_all_list.Length; i++)
                    {
                        int index = hand_list.FindIndex(x => x.SysID == drop_all_list[i]);
                        if (index != -1)
                        {
                            priority.Add(hand_list[index]);
                        }
                    }
                    }

                    if (priority.Count >= 1)
                    {
                        // HAND_DROP_NUM is 1, so only priority[0], the front entry, is written;
                        // priority has at least one entry here.
                        for (int i = 0; i < HAND_DROP_NUM; i++)
                        {
                            //捨てたいのリストのうち先頭の方を捨てる
                            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = priority[i].PosIndex;
                        }

                    }
                }

                // A hand with no listed IDs and no repeated SysID leaves the index at -1 and the
                // count at 0.
                if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] != -1)
                {
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_NUM] = 1;
                }

            }
        }
    }
}
