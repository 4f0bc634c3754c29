/*
 * Decides and shows the battle result. Init works out who won, from deck and life counts when no
 * judgement is recorded yet or from the stored winner otherwise, then picks the matching
 * confirmation text and report label and sets Update to a server-report step. Update then runs as
 * a state machine: it reports the result and parses the reward data from the response, plays the
 * win or lose jingle and animation, opens the confirmation dialog if there is text, and waits for
 * a tap before returning true. End then sends the battle to the prepare phase.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Battle
{
    /// <summary>
    /// 勝敗確定フェーズ
    /// </summary>
    public class PhaseJudge : PhaseBase
    {
        enum VIEW_ORDER
        {
            TEXT = 0,   // 表示読み込みが終ってたら表示する
            BACK,       // 黒背景
        }

        /// <summary>
        /// Init starts Update at CONNECT_END or CONNECT_END_MISSION, not at the ANIM_START default.
        /// DIALOG_WAIT and CONNECT_END_WAIT have no case in Update, so it returns false and does
        /// nothing until a tween or server callback moves the state on.
        /// </summary>
        public enum STATE
        {
            ANIM_START = 0,
            ANIM_WAIT,
            DIALOG_WAIT,
            WAIT,
            CONNECT_END,
            CONNECT_END_MISSION,
            CONNECT_END_WAIT,
            END,
        }

        private STATE m_State = STATE.ANIM_START;
        private STATE m_NextState;

        // 結果の表示
        MenuText m_JudeText;
        MenuSprite m_JudgeAnim;

        /// <summary>
        /// True when the playing player won; it selects the text keys, the reported outcome, the
        /// jingle and the animation.
        /// </summary>
        private bool m_IsWin;
        /// <summary>
        /// Reason label sent with the result report, chosen from the judge type in Init.
        /// </summary>
        private string m_JudgeStr;

        public PhaseJudge() : base()
        {
        }

        /// <summary>
        /// Exposes the step as an int, for example WAIT reads as 3.
        /// </summary>
        public override int GetPhaseState()
        {
            return (int)m_State;
        }

        public override bool Init(bool is_play_player)
        {
            Setting.Instance.m_IsJudege = true;

            base.Init(is_play_player);

            // バトルアニメパネル
            m_JudgeAnim = MenuCommon.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            // Parented under m_Root so the local position and scale below are relative to it.
            m_JudgeAnim.transform.parent = m_Root.transform;
            m_JudgeAnim.name = "JudgeAnim";
            m_JudgeAnim.SetLayer(LayerMask.NameToLayer("BattleTop"));
			m_JudgeAnim.SetSortingLayer ("Top");
            m_JudgeAnim.transform.localPosition = new Vector3(0f, 0f, -600f);
            m_JudgeAnim.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);

            // Defaults to a loss; only the branches below can set it to true.
            m_IsWin = false;

            // NONE means no judgement has been recorded yet, so the result is derived from decks
            // and life cards here; for any other type the winner is read from the stored
            // WinPlayerID.
            if (m_StateInfo.JudgeType == StateInfo.JUDGE.NONE)
            {
                // デッキ切れの確認
                if (m_CurrentPlayer.Deck.GetRestNum() <= 0)
                {
                    // The current player is checked before the target and deck-out before life, so
                    // if both sides are out the current player loses. Example: is_play_player true
                    // and 0 cards left in the current deck gives m_IsWin false and DECKOUT.
                    m_IsWin = (is_play_player == true) ? false : true;
                    m_StateInfo.JudgeType = StateInfo.JUDGE.DECKOUT;
                }
                // ライフ０？
                else if (m_CurrentPlayer.LifeCard.Count <= 0)
                {
                    m_IsWin = (is_play_player == true) ? false : true;
                    m_StateInfo.JudgeType = StateInfo.JUDGE.LIFELESS;
                }
                // デッキ切れの確認
                else if (m_TargetPlayer.Deck.GetRestNum() <= 0)
                {
                    // The target running out means the current player wins, so the mapping is the
                    // reverse of the two branches above.
                    m_IsWin = (is_play_player == true) ? true : false;
                    m_StateInfo.JudgeType = StateInfo.JUDGE.DECKOUT;
                }
                // ライフ０？
                else if (m_TargetPlayer.LifeCard.Count <= 0)
                {
                    m_IsWin = (is_play_player == true) ? true : false;
                    m_StateInfo.JudgeType = StateInfo.JUDGE.LIFELESS;
                }

                // Turns m_IsWin into the winning player's ID.
                m_StateInfo.WinPlayerID = (m_IsWin == true) ? m_StateInfo.PlayPlayerID : m_StateInfo.EnemyPlayerID;
            }
            else
            {
                m_IsWin = (m_StateInfo.WinPlayerID == m_StateInfo.PlayPlayerID);
            }

            // Each judge type shows its own text, using the key with the _E suffix when m_IsWin is
            // true. The text is set now, but the dialog is hidden until the animation ends in
            // ANIM_WAIT.
            switch (m_StateInfo.JudgeType)
            {
                case StateInfo.JUDGE.TIME_OUT:
                    Field.Instance.m_ConfirmText.SetText(StringTable.Instance.GetText(m_IsWin ? "Battle_Judge_TimeOut_E" : "Battle_Judge_TimeOut"));
                    m_JudgeStr = "time_up";
                    break;

                case StateInfo.JUDGE.GIVEUP:
                    Field.Instance.m_ConfirmText.SetText(StringTable.Instance.GetText(m_IsWin ? "Battle_Judge_GiveUp_E" : "Battle_Judge_GiveUp"));
                    m_JudgeStr = "give_up";
                    break;

                case StateInfo.JUDGE.DECKOUT:
                    Field.Instance.m_ConfirmText.SetText(StringTable.Instance.GetText(m_IsWin ? "Battle_Judge_DeckOut_E" : "Battle_Judge_DeckOut"));
                    m_JudgeStr = "deck_out";
                    break;

                case StateInfo.JUDGE.LIFELESS:
                    Field.Instance.m_ConfirmText.SetText(StringTable.Instance.GetText(m_IsWin ? "Battle_Judge_LifeLess_E" : "Battle_Judge_LifeLess"));
                    m_JudgeStr = "KO";
                    break;

                case StateInfo.JUDGE.TUTORIAL_FINISH:
                    // An empty text makes ANIM_WAIT skip the confirmation dialog and go straight
                    // to WAIT.
                    Field.Instance.m_ConfirmText.SetText(string.Empty);
                    m_JudgeStr = "tutorial_finish";
                    break;

                // Any other type shows the give-up text and leaves m_JudgeStr as it was.
                default:
                    Field.Instance.m_ConfirmText.SetText(StringTable.Instance.GetText(m_IsWin ? "Battle_Judge_GiveUp_E" : "Battle_Judge_GiveUp"));
                    break;
            }
            Field.Instance.m_ConfirmDialog.gameObject.SetActive(false);

            // ボタン
            m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);

            // The result is reported to the server first: the mission report when mission data
            // loaded, the battle report otherwise. Both go on to ANIM_START.
            m_State = Field.Instance.m_MissionData.IsLoadFinish == false ? STATE.CONNECT_END : STATE.CONNECT_END_MISSION;

            return true;
        }

        public override bool Update(bool next = false)
        {
            bool result = false;

            switch (m_State)
            {
                case STATE.CONNECT_END:
                    // With no battle type set, nothing is reported and the animation starts at
                    // once.
                    if (Setting.Instance.m_BattleType == GameDefine.BATTLE_TYPE.NONE)
                    {
                        m_State = STATE.ANIM_START;
                    }
                    else
                    {
                        // Elapsed time is rounded to whole seconds with halves away from zero, so
                        // 83.5 seconds since m_StartBattleTime is sent as 84.
                        Dictionary<string, string> args = ConnectBattleFinish.CreateRequest(Setting.Instance.m_BattleID[0], Setting.Instance.m_BattleID[1],
                            m_IsWin ? "win" : "lose", (int)Math.Round(Time.realtimeSinceStartup - Setting.Instance.m_StartBattleTime, MidpointRounding.AwayFromZero),
                            m_JudgeStr, m_StateInfo.Turn.ToString(), Setting.Instance.m_PauseCount.ToString(),
                            m_StateInfo.IsPlayFirst() == true ? "play_first" : "draw_first");

                        // On success the win is recorded and the same response JSON is parsed into
                        // four result stores, each cleared before parsing. On failure an error
                        // dialog opens, and closing it sets CONNECT_END again so the next Update
                        // resends the report.
                        new ConnectBattleFinish(Setting.Instance.m_BattleType, args, (ConnectBase connect, ResponseData response) =>
                        {
                            if (response.result == true)
                            {
                                if (m_IsWin == true)
                                {
                                    Defines.WinPlayerSet();
                                }

                                Setting.Instance.m_FinishRewardData.Clear();
                                Setting.Instance.m_FinishRewardData.ParseJson(response.dataJson);

                                Setting.Instance.m_RankUpRewardData.Clear();
                                Setting.Instance.m_RankUpRewardData.ParseJson(response.dataJson);

                                Setting.Instance.m_BeforeBattleRankData.Clear();
                                Setting.Instance.m_BeforeBattleRankData.ParseJson(response.dataJson);

                                Setting.Instance.m_TournamentFinishData.Clear();
                                Setting.Instance.m_TournamentFinishData.ParseJson(response.dataJson);
                                m_State = STATE.ANIM_START;
                            }
                            else
                            {
                                Debug.LogWarning("ConnectBattleFinish error:" + response.error);

                                Field.Instance.m_Parent.OpenErrorDialog(response.error, () =>
                                {
                                    m_State = STATE.CONNECT_END;
                                });
                            }
                        });
                        // Update has no case for this state, so nothing more happens until the
                        // callback sets ANIM_START or, after an error, CONNECT_END.
                        m_State = STATE.CONNECT_END_WAIT;
                    }
                    break;

                case STATE.CONNECT_END_MISSION:
                    // The mission report sends the outcome both as clear or failure and as win or
                    // lose, with the same time, reason, turn, pause count and play order as the
                    // battle report.
                    Dictionary<string, string> args2 = ConnectSoloAdventureFinish.CreateRequest(Setting.Instance.m_MissionID,
                        m_IsWin ? "clear" : "failure", m_IsWin ? "win" : "lose",
                        (int)Math.Round(Time.realtimeSinceStartup - Setting.Instance.m_StartBattleTime, MidpointRounding.AwayFromZero), m_JudgeStr, m_StateInfo.Turn.ToString(), Setting.Instance.m_PauseCount.ToString(),
                        m_StateInfo.IsPlayFirst() == true ? "play_first" : "draw_first");

                    // On success the finish reward and solo adventure stores are refilled from the
                    // response, without the WinPlayerSet call the battle report makes; after an
                    // error, closing the dialog retries from CONNECT_END_MISSION.
                    new ConnectSoloAdventureFinish(args2, (ConnectBase connect, ResponseData response) =>
                    {
                        if (response.result == true)
                        {
                            Setting.Instance.m_FinishRewardData.Clear();
                            Setting.Instance.m_FinishRewardData.ParseJson(response.dataJson);

                            Setting.Instance.m_SoloAdventureRewardData.Clear();
                            Setting.Instance.m_SoloAdventureRewardData.ParseJson(response.dataJson);

                            Setting.Instance.m_SoloAdventureFinishData.Clear();
                            Setting.Instance.m_SoloAdventureFinishData.ParseJson(response.dataJson);

                            m_State = STATE.ANIM_START;
                        }
                        else
                        {
                            Debug.LogWarning("ConnectSoloAdventureFinish error:" + response.error);

                            Field.Instance.m_Parent.OpenErrorDialog(response.error, () =>
                            {
                                m_State = STATE.CONNECT_END_MISSION;
                            });
                        }
                    });
                    m_State = STATE.CONNECT_END_WAIT;
                    break;

                case STATE.ANIM_START:
                    // アニメセット
                    if (m_IsWin)
                    {
                        // Both jingles start after a 0.2 second delay while the battle BGM slot
                        // fades out over 0.5 seconds.
                        DSM.PlayDelayed("BGM", "10_jingle04_win", 0.2f);
                        m_JudgeAnim.ChangeAnime(SingletonMonoBehaviour<BattleResource>.Instance.GetAnim(ANIM_NAME.JUDGE_WIN), false);
                    }
                    else
                    {
                        DSM.PlayDelayed("BGM", "11_jingle05_lose", 0.2f);
                        m_JudgeAnim.ChangeAnime(SingletonMonoBehaviour<BattleResource>.Instance.GetAnim(ANIM_NAME.JUDGE_LOSE), false);
                    }

                    DSM.FadeOutSlot(0.5f, Setting.Instance.m_BattleBgmPlayID);

                    m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                    m_State = STATE.ANIM_WAIT;
                    break;

                case STATE.ANIM_WAIT:
                    // アニメ終了待ち
                    if (m_JudgeAnim.IsAnimPlaying() == false)
                    {
                        // The dialog opens only when Init set some text, which it does not for
                        // TUTORIAL_FINISH.
                        if (!string.IsNullOrEmpty(Field.Instance.m_ConfirmText.GetText()))
                        {
                            // Keeps the dialog's x and z, moves it to y -215 and starts it at zero
                            // height so the tween grows it vertically to full size.
                            Vector3 pos = new Vector3(Field.Instance.m_ConfirmDialog.transform.localPosition.x , -215f, Field.Instance.m_ConfirmDialog.transform.localPosition.z);
                            Field.Instance.m_ConfirmDialog.SetActive(true);
                            Field.Instance.m_ConfirmDialog.transform.localPosition = pos;
                            Field.Instance.m_ConfirmDialog.transform.localScale = new Vector3(1f, 0f, 1f);
                            LeanTween.scale(Field.Instance.m_ConfirmDialog.gameObject, new Vector3(1, 1f, 1), Defines.UI_OPEN_TIME).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
                            {
                                // WAIT is set only when the tween completes; until then the state
                                // is DIALOG_WAIT, which Update does not handle, so taps are
                                // ignored while the dialog opens.
                                m_State = STATE.WAIT;
                            });
                            m_State = STATE.DIALOG_WAIT;
                        }
                        else
                        {
                            m_State = STATE.WAIT;
                        }
                    }

                    break;

                case STATE.WAIT:
                    // While IsTutorialDialog reports true, the tap check is skipped.
                    if (IsTutorialDialog())
                    {
                        break;
                    }
                    // 操作なしのときタップしたら終了
                    TouchScreen.TouchInfo touch = TouchScreen.Instance.GetTouchInfo(0);
                    // Only a touch in the Ended state finishes the phase, so the tap counts when
                    // the finger is lifted.
                    if (touch.state == TouchScreen.TouchState.Ended)
                    {
                        m_State = STATE.END;
                    }
                    break;

                case STATE.END:
                    result = true;
                    break;
            }

            return result;
        }

        public override StateInfo.PHASE End()
        {
            return StateInfo.PHASE.PREPARE;
        }

        override public void Clear()
        {
            base.Clear();
        }

        protected override bool CheckTutorialDialog(int step)
        {
            return false;
        }

        protected override bool IsDetailDialogClose()
        {
            return true;
        }
    }
}
