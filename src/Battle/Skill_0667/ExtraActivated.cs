/*
 * Runs an extra-activated skill that, when the current player's hero CharaID matches
 * TARGET_CHARA_ID, runs a one-card TargetCharaToHand selection while the opponent's characters are
 * lifted above the fade, then draws one card through DeckDrawToHand. IsExecute allows it from hand
 * or extra during the owner's main phase, or during a battle or defense phase, with IsBattlePhase
 * choosing whose turn is checked. Start stores the given log and moves m_State from NONE to IN.
 * Update is then polled as a state machine: IN, CHARA_HAND, DECK_DRAW_IN, DECK_DRAW, END. The
 * non-active side detours through CONNECT_WAITING to take the chosen index from the opponent's
 * SKILL log.
 */
using UnityEngine;

namespace Battle.Skill_0667
{
    /// <summary>
    /// 特殊発動スキル
    /// </summary>
    public class ExtraActivated : SkillBase
    {
        #region define
        /// <summary>
        /// Passed to TargetCharaToHand.StartFlow; the play log carries only index [0] of the
        /// selection, so the other side replays a single chosen character.
        /// </summary>
        private const int SELECT_NUM = 1;                    // 選択できるカードの数
        /// <summary>
        /// Passed to DeckDrawToHand.StartFlow in DECK_DRAW_IN.
        /// </summary>
        private const int DRAW_NUM = 1;                      // デッキから引く枚数

        /// <summary>パラメータ取得用</summary>
        public enum SKILL_PARAM_0667 : int
        {
            /// <summary>
            /// Param slot holding m_SelectCharaIndex[0], written in CHARA_HAND and read in
            /// CONNECT_WAITING.
            /// </summary>
            SELECT_CHARACTER_INDEX = 3,
        }
        #endregion

        /// <summary>状態</summary>
        private enum STATE
        {
            NONE = 0,
            IN,                                 // 効果処理用の演出
            CHARA_HAND,                         // 対象キャラを手札に加える
            CONNECT_WAITING,                    // 通信待ち状態
            DECK_DRAW_IN,                       // デッキから引く 演出
            DECK_DRAW,                          // デッキから引く
            EXEC,                               // 実行処理
            END,                                // 終了
        }

        /// <summary>
        /// Only the current player's hero CharaID is checked against this; without a match IN jumps
        /// to END, and neither the selection nor the draw happens.
        /// </summary>
        private readonly string TARGET_CHARA_ID = "ジャネンバ";             // 対象キャラID
        private STATE m_State;                                              // 現在の状態
        private TargetCharaToHand m_TargetCharaToHand = new TargetCharaToHand();    // 対象キャラを手札に加える処理
        private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();     // デッキから引く処理

        /// <summary>
        /// 生成処理からスキル生成
        /// </summary>
        public static SkillBase Create()
        {
            return new ExtraActivated();
        }

        /// <summary>
        /// スキルタイプ
        /// </summary>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.EXTRA;
        }

        /// <summary>
        /// スキルエフェクトの再生
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(
                EffectManager.EFFECT.SKILL_EXEC,
                Card.gameObject,
                Card.GetCardEffectRot()
            );
        }

        /// <summary>
        /// スキルエフェクトが再生中かどうか
        /// </summary>
        public override bool IsPlayEffect()
        {
            // Always reports an effect in progress, whether or not PlaySkillEffect was called.
            return true;
        }

        /// <summary>
        /// スキルが実行中か
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE) { return true; }

            return false;
        }

        /// <summary>
        /// スキルが実行可能か
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (!IsEnableSkill(current_player, target_player))
                {
                    return SetReady(false);
                }

                // 手札以外は無効
                if (Info.Position != CardInfo.POSITION.HAND && Info.Position != CardInfo.POSITION.EXTRA)
                {
                    return SetReady(false);
                }

                // メインフェイズか
                // バトルフェイズか( (バトルフェイズ && (攻撃中|| 対象中(バトル中)) ) || 防御側)
                if (!IsMainPhase(state_info, current_player) && !IsBattlePhase(state_info, current_player, target_player))
                {
                    // The skill passes when either the main-phase test or the battle-phase test
                    // holds.
                    return SetReady(false);
                }

                return SetReady(true);
            }

            return SetReady(false);
        }

        /// <summary>
        /// スキルを開始する
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                // The caller's log is kept; on the active side IN replaces it with a new one.
                PlayLogInfo = log;

                SetReady(false);
                m_State = STATE.IN;

                return true;
            }

            // Calling Start while running resets the state to NONE and returns false, so the flow
            // in progress does not continue.
            Stop();

            return false;
        }

        /// <summary>
        /// スキル更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool end = false;

            switch (m_State)
            {
                case STATE.IN:

                    // 演出用
                    if (CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID))
                    {
                        int target_count = 0;

                        // Every opponent character is lifted to BattleTop, so target_count ends up
                        // equal to the opponent's character count. With none, selection is skipped
                        // and only the draw happens.
                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));       // フェード下に隠れないように
                            target_count++;
                        }

                        if (target_count > 0)
                        {
                            if (IsActiveTurnPlayer(StateInfo, current_player))
                            {
                                // ログを生成
                                PlayLogInfo = new PlayLogInfo(this.StateInfo);
                                PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                                // 画面を暗転
                                Field.Instance.m_FieldUI.FadeIn(0.4f);

                                // The active side passes true as the first argument;
                                // CONNECT_WAITING passes false after copying the logged index.
                                m_TargetCharaToHand.StartFlow(true, false, this.StateInfo.IsBattleChange, SELECT_NUM);
                                m_State = STATE.CHARA_HAND;
                            }
                            else
                            {
                                m_State = STATE.CONNECT_WAITING;
                            }
                        }
                        else
                        {
                            m_State = STATE.DECK_DRAW_IN;
                        }
                    }
                    else
                    {
                        m_State = STATE.END;
                    }
                    break; // IN

                case STATE.CHARA_HAND:

                    // UpdateFlow is polled until it returns true; only then is the fade removed
                    // and the chosen index logged.
                    if (m_TargetCharaToHand.UpdateFlow(Card.Info, current_player, target_player))
                    {
                        // 演出を戻す
                        Field.Instance.m_FieldUI.FadeOut(null, 0.0f);

                        // プレイログ
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0667.SELECT_CHARACTER_INDEX] = m_TargetCharaToHand.m_SelectCharaIndex[0];
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        m_State = STATE.DECK_DRAW_IN;
                    }

                    break; // CHARA_HAND

                case STATE.CONNECT_WAITING:
                    // In a non-PvP match a SKILL log with this player's ID is queued here, so
                    // GetLog below has one to return.
                    if (!Setting.Instance.m_IsPvp)
                    {
                        // CPU戦はここで合わせる
                        var log = new PlayLogInfo(this.StateInfo.Clone());
                        log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        log.LogType = PlayLogInfo.TYPE.SKILL;
                        PlayLog.Instance.AddLog(log);
                    }

                    // 通信対戦中は時間を進めておく
                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                    }

                    var play_log = PlayLog.Instance.GetLog();

                    if (play_log != null)
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                        if (play_log.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            this.PlayLogInfo = play_log;

                            // The received index is written into the helper before StartFlow, so
                            // the replayed flow uses the opponent's choice.
                            m_TargetCharaToHand.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0667.SELECT_CHARACTER_INDEX];

                            m_TargetCharaToHand.StartFlow(false, false, this.StateInfo.IsBattleChange, SELECT_NUM);
                            m_State = STATE.CHARA_HAND;
                        }
                        else
                        {
                            phase.CommonPlayLogSetting(play_log);
                        }
                    }
                    break; // CONNECT_WAITING

                case STATE.DECK_DRAW_IN:
                    // Returns all opponent characters to Default, whether or not the selection
                    // step ran.
                    for (int i = 0; i < target_player.CharacterCard.Count; i++)
                    {
                        target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                    }

                    m_DeckDrawToHand.StartFlow(DRAW_NUM);
                    m_State = STATE.DECK_DRAW;

                    break; // DECK_DRAW_IN

                case STATE.DECK_DRAW:
                    if (m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player))
                    {
                        // END keeps Update returning true until Stop or Reset sets NONE.
                        m_State = STATE.END;
                    }

                    break; // DECK_DRAW

                case STATE.END:
                    end = true;
                    break; // END

            }

            return end; // スキル終了
        }

        /// <summary>
        /// スキルを停止する
        /// </summary>
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        /// <summary>
        /// スキルをリセットする
        /// </summary>
        public override void Reset()
        {
            Stop();
        }


        #region プライベート関数

        /// <summary>
        /// メインフェイズかどうか
        /// </summary>
        private bool IsMainPhase(StateInfo state_info, Player current_player)
        {
            // 現在のターンの指定
            if (!IsCurrentTurn(state_info, current_player))
            {
                return false;
            }

            // メインフェイズの指定
            if (state_info.Phase != StateInfo.PHASE.MAIN)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// バトルフェイズか
        /// </summary>
        private bool IsBattlePhase(StateInfo state_info, Player current_player, Player target_player)
        {
            // バトルフェイズか防御側にいるかの指定
            if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE)
            {
                // Only the BATTLE and DEFENSE phases get past this first test.
                return false;
            }

            // バトルフェイズか防御フェイズのターンの指定
            if (state_info.Phase != StateInfo.PHASE.DEFENSE)
            {
                // 現在のターンの指定
                if (!IsCurrentTurn(state_info, current_player))
                {
                    return false;
                }
            }
            else
            {
                // 現在の防御のターンの指定
                if (!IsCurrentTurn(state_info, target_player))
                {
                    // In DEFENSE the turn check is made against target_player instead of
                    // current_player, so it passes on the defending side's turn.
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
