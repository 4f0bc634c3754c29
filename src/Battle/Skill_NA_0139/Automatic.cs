/*
 * Runs an automatic skill for a card in the BULLET position when the current player's hero color
 * is "3" and their life count is at most 4. The player draws two cards and then removes one hand
 * card through HandToException. The operating side draws at once from Start, and the other side
 * waits in CONNECT_WAITING for a skill log before drawing too. After the draw, the operating side
 * picks the card, a PvP opponent replays the logged index, and a computer side picks its highest
 * ComboPower card itself; the operating side logs its pick once removal finishes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    namespace Skill_NA_0139
    {
        public class Automatic : SkillBase
        {
            //-------------------------------------------------------------------------
            // 定数定義
            //-------------------------------------------------------------------------
            const int SELECT_NUM = 1;	// 選択数
            /// <summary>
            /// Cards drawn: on the operating side from Start, and on the waiting side once a skill
            /// log arrives.
            /// </summary>
            const int DRAW_NUM = 2;
            /// <summary>
            /// Life threshold: with 4 life cards the skill can trigger, with 5 it cannot.
            /// </summary>
            const int LIFE_BORDER = 4;

            // パラメータ
            public enum SKILL_PARAM_SUB
            {
                /// <summary>
                /// Holds the PosIndex of the removed hand card, written by the operating side after
                /// removal.
                /// </summary>
                SELECT_INDEX_1 = SKILL_PARAM.END,
            };
            enum STATE
            {
                NONE = 0,				// 無し
                DRAW,
                HAND_EXCEPTION,	//手札除外
                CONNECT_WAITING,	// 通信待ち
                END,
            }
            //-------------------------------------------------------------------------
            // メンバー変数
            //-------------------------------------------------------------------------
            private STATE m_State = STATE.NONE;				// 進行状態
            private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();
            private HandToException m_HandToException = new HandToException();
            Player m_CurrentPlayer;
            //-------------------------------------------------------------------------
            // static関数
            //-------------------------------------------------------------------------
            public static SkillBase Create()
            {
                return new Automatic();
            }
            //―――――――――――――――――――――――――――――――
            // プロパティ
            //-------------------------------------------------------------------------
            public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.AUTOMATIC; }
            // 演出
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
            }
            public override bool IsPlayEffect() { return true; }

            //-------------------------------------------------------------------------
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // The idle check returns its verdict directly without calling SetReady. Every
                // condition must hold, and failing any returns false.
                if (m_State == STATE.NONE)
                {
                    if (Info.Position != CardInfo.POSITION.BULLET) { return false; }
                    if (current_player.HeroCard.Color != "3") { return false; }
                    if (current_player.LifeCard.Count > LIFE_BORDER) { return false; }
                    return true;
                }
                else
                {
                    // While running, IsExecute never asks for another start. If the card has left
                    // BULLET, the run drops back to NONE.
                    if (Info.Position != CardInfo.POSITION.BULLET)
                    {
                        Reset();
                    }
                    return false;
                }
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                m_CurrentPlayer = current_player;
                // Starting outside NONE is refused: Stop resets the state and false is returned.
                if (m_State == STATE.NONE)
                {
                    this.PlayLogInfo = log;

                    // 操作プレイヤー
                    if (IsOperationPlayer(this.StateInfo, current_player) == true)
                    {

                        //山札から引く
                        m_DeckDrawToHand.StartFlow(DRAW_NUM);
                        m_State = STATE.DRAW;
                    }

                    // 通信プレイヤー
                    else
                    {
                        m_State = STATE.CONNECT_WAITING;
                    }
                    return true;
                }
                Stop();
                return false;
            }

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool result = false;

                switch (m_State)
                {
                    // 山札から２枚引き、手札から１枚除外の選択
                    case STATE.DRAW:
                        // Once the draw finishes, the removal pick is prepared according to which
                        // side this is.
                        if (m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player) == true)
                        {
                            // The non-operating side takes these branches after its draw: in PvP it
                            // removes the card logged by the operating side, otherwise the AI
                            // chooses the card to remove.
                            bool operation_player = IsOperationPlayer(this.StateInfo, current_player);
                            if(!operation_player && Setting.Instance.m_IsPvp)
                            {
                                // PvP opponent: the removal index comes from SELECT_INDEX_1 of the
                                // current PlayLogInfo.
                                m_HandToException.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1];
                            }
                            else if(!operation_player)
                            {//AI
                                // The candidates are a copy of the hand sorted by descending
                                // ComboPower. With values 3, 9 and 5, the card with 9 is picked.
                                // An empty hand leaves m_SelectHandIndex unchanged.
                                List<CardInfo> candidate_list= new List<CardInfo>(current_player.HandCard);
                                candidate_list.Sort((x, y) => -x.ComboPower.CompareTo(y.ComboPower));
                                if (candidate_list.Count >0)
                                {
                                    m_HandToException.m_SelectHandIndex = candidate_list[0].PosIndex;
                                }
                            }
                            // The operating side passes true; every other side passes false with
                            // the index already preset above.
                            m_HandToException.StartFlow(operation_player);
                            m_State = STATE.HAND_EXCEPTION;
                        }
                        break;
                    case STATE.HAND_EXCEPTION:
                        if (m_HandToException.UpdateFlow(this.Info, current_player) == true)
                        {
                            // The operating side logs the removed hand index for the other side.
                            if (IsOperationPlayer(this.StateInfo, current_player))
                            {
                                // A fresh SKILL log is built here rather than reusing the one from
                                // Start, carrying only the removed index.
                                this.PlayLogInfo = new PlayLogInfo(this.StateInfo);
                                this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_INDEX_1] = m_HandToException.m_SelectHandIndex;
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }
                            m_State = STATE.END;
                        }
                        break;
                    // 通信待ち
                    case STATE.CONNECT_WAITING:
						// ＣＰＵの考える時間
						if(!Setting.Instance.m_IsPvp)
						{
							// The computer's thinking routine is asked for current_player; any log
							// it returns is queued for GetLog below.
							PlayLogInfo log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
							if (log != null) PlayLog.Instance.AddLog(log);
						}

                        // 相手がまだ考えている場合俺の持ち時間を進める
                        if (ChessClock.Instance.IsStop())
                        {
                            // The clock for this card's player type is started only while the
                            // clock is stopped.
                            ChessClock.Instance.CountStart(this.Info.PlayerType);
                        }

                        PlayLogInfo info = PlayLog.Instance.GetLog();

                        if (info != null)
                        {
                            //自分の持ち時間を止める
                            ChessClock.Instance.StopTime();

                            if (info.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                // A skill log starts the same two-card draw on this side and stays
                                // as PlayLogInfo, so the PvP branch in DRAW can read
                                // SELECT_INDEX_1 from it.
                                this.PlayLogInfo = info;
                                m_DeckDrawToHand.StartFlow(DRAW_NUM);
                                m_State = STATE.DRAW;
                            }
                            else
                            {
                                // Non-skill logs go to the phase's common handler and waiting
                                // continues.
                                phase.CommonPlayLogSetting(info);
                            }
                        }
                        break;
                    case STATE.END:
                        // Returns true on every call until the state is reset.
                        result = true;
                        break;
                }

                return result;
            }
            // チェックポイントに戻る
            public override void Stop()
            {
                // Stop and Reset both return the state to NONE.
                Reset();
            }
            // 初期化
            public override void Reset()
            {
                m_State = STATE.NONE;
            }

            public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
            {
                // Only the base log is built and no removal index is set, because a computer side
                // picks its card in the DRAW step of Update.
                base.AIPlayLog(ai_log, current_player, target_player);
            }
        }
    }
}
