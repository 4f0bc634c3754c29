/*
 * Runs a place skill as a state machine. The skill arms only while the place skill is active and
 * the current player's hero card passes CardTable.IsFeatureBo_Jack. Once armed, one of the target
 * player's unrested characters goes through TargetCharaToRest, and the current player draws one
 * card if at least two target characters are rested afterwards. IsExecute moves NONE to
 * PLACE_EXEC, Start moves PLACE_EXEC to FADE, and Update is polled until END, where it returns
 * true. The player who plays the skill writes the chosen position into PlayLogInfo.Param and adds
 * the log. The other side waits for that SKILL log, or builds one through SetAILog outside PvP,
 * and runs the flow from it.
 */
using UnityEngine;

namespace Battle.Skill_0515
{
    // 場:攻略騎士バジール
    public class Place : DefaultPlace
    {
        // 定数宣言 //
        private const int SELECT_NUM = 1;    // 選択数
        /// <summary>
        /// Checked after the rest flow against every rested target character, including ones rested
        /// before the skill; e.g. one already rested plus the one chosen gives rest_count 2, which
        /// reaches this border and leads to DRAW, while 1 leads to END.
        /// </summary>
        private const int REST_BORDER = 2;    // 休みになる枚数
        private const int DRAW_NUM = 1;      // ドローする枚数

        // 計算用データ //
        public enum SKILL_PARAM_0515 : int   // ログに保存する計算用データのPramの配列番号
        {
            /// <summary>
            /// Param slot holding the chosen character's PosIndex; SetAILog writes -1 here when it
            /// finds no candidate, and CHARA_REST_WAITING copies it into the rest flow's first
            /// selection slot.
            /// </summary>
            SELECT_CHARACTER_INDEX = 3,		// キャラの選択場所		ログ保存
        }

        /// <summary>
        /// Update handles FADE onward only; NONE, PLACE and PLACE_EXEC are set and checked in
        /// IsExecute and Start, and PLACE is only an intermediate value inside IsExecute.
        /// </summary>
        private enum STATE : int
        {
            NONE,
            PLACE,
            PLACE_EXEC,
            FADE,
            CHARA_REST,
            CHARA_REST_WAITING,
            CHARA_REST_OUT,
            DRAW,
            DRAW_MOVE,
            END,
        }

        // シーケンス //
        private STATE m_State;

        // ローカル変数 //
        private Player m_CurrentPlayer;

        // 効果範囲 //
        private int m_ExecTurn;

        // サブフロー //
        private TargetCharaToRest m_TargetCharaToRest = new TargetCharaToRest();

        // 生成 //
        public static SkillBase Create()
        {
            return new Place();
        }

        // 評価 //
        protected override bool IsSkillExecute()
        {
            // Both checks must hold; the feature check reads m_CurrentPlayer, which is assigned
            // only in Start, so this evaluation depends on Start having run.
            if (!IsPlaceSkill(StateInfo))
            {
                return false;
            }

            if (!CardTable.IsFeatureBo_Jack(m_CurrentPlayer.HeroCard.FeatureID))
            {
                return false;
            }

            return true;
        }

        // エフェクトをならす前にスキルカードの状態と同じ物を一旦入れておく
        protected override bool IsPlayEffectState()
        {
            return true;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // From NONE, a non-place skill returns false and leaves the state at NONE so later
            // calls can try again; otherwise the hero feature check decides between PLACE_EXEC,
            // recording the turn, and END, after which every call returns false until Stop or
            // Reset restores NONE.
            if (m_State == STATE.NONE)
            {
                if (!IsPlaceSkill(state_info))
                {
                    return false;
                }

                m_State = STATE.PLACE;

                if (CardTable.IsFeatureBo_Jack(current_player.HeroCard.FeatureID))
                {
                    m_ExecTurn = state_info.Turn;
                    m_State = STATE.PLACE_EXEC;
                    return true;
                }
                else
                {
                    m_State = STATE.END;
                    return false;
                }
            }
            else if (m_State == STATE.PLACE_EXEC)
            {
                // While armed and not yet started, repeated calls keep reporting true.
                return true;
            }
            return false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Stored before the state check so IsSkillExecute has a player even when Start
            // declines.
            m_CurrentPlayer = current_player;

            if (m_State == STATE.PLACE_EXEC)
            {
                m_State = STATE.FADE;
                return true;
            }
            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;

            switch (m_State)
            {
                // Prepares the target's field for selection: unrested characters are raised to the
                // BattleTop layer so they show above the fade, rested ones are dimmed;
                // CHARA_REST_OUT later undoes both for every character.
                case STATE.FADE:
                    {
                        // 疲労してないCARDを切替用レイヤーに上げる
                        int unrested_count = 0;
                        // unrested_count counts the characters that are not rested,
                        // which are the ones that can be chosen. Those are raised to the top layer
                        // and the already rested ones are dimmed.
                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            if (!target_player.CharacterCard[i].IsState(CardInfo.STATE.REST))
                            {
                                target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                unrested_count++;
                            }
                            else
                            {
                                target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
                            }
                        }

                        // A log is created here only on the side whose player played the skill;
                        // the other side receives its log from PlayLog in CHARA_REST_WAITING.
                        if (StateInfo.PlayPlayerID == current_player.Info.ID)
                        {
                            this.PlayLogInfo = new PlayLogInfo(StateInfo);
                            this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                        }

                        // With no unrested character there is nothing to choose, so selection is
                        // skipped and the flow goes straight to cleanup and the rest count check.
                        if (unrested_count > 0)
                        {
                            if (StateInfo.PlayPlayerID == current_player.Info.ID)
                            {
                                // 自分のスキル->入力できる
                                Field.Instance.m_FieldUI.FadeIn();

                                // The first argument is true for input on this side, in contrast
                                // to the false passed when the selection comes from a received
                                // log.
                                m_TargetCharaToRest.StartFlow(true, false, SELECT_NUM);
                                m_State = STATE.CHARA_REST;
                            }
                            else
                            {
                                // 相手のスキル->ログ待ち
                                m_State = STATE.CHARA_REST_WAITING;
                            }
                        }
                        else
                        {
                            m_State = STATE.CHARA_REST_OUT;
                        }
                    }
                    break;

                // Polled every Update until a SKILL log arrives; non-skill logs seen meanwhile are
                // handed to the phase and the wait continues.
                case STATE.CHARA_REST_WAITING:
                    {
                        // AI
                        if (!Setting.Instance.m_IsPvp)
                        {
                            // Outside PvP, a SKILL log is built from a clone of StateInfo with
                            // PlayPlayerID set to this player, filled by SetAILog and queued, so
                            // the GetLog below can find it.
                            PlayLogInfo log_clone = new PlayLogInfo(StateInfo.Clone());
                            log_clone.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                            log_clone.LogType = PlayLogInfo.TYPE.SKILL;
                            SetAILog(current_player, target_player, log_clone);

                            PlayLog.Instance.AddLog(log_clone);
                        }

                        // The clock runs for this player while waiting and is stopped as soon as
                        // any log is taken.
                        if (ChessClock.Instance.IsStop())
                        {
                            ChessClock.Instance.CountStart(Info.PlayerType);
                        }

                        PlayLogInfo log = PlayLog.Instance.GetLog();

                        if (log != null)
                        {
                            ChessClock.Instance.StopTime();

                            if (log.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                this.PlayLogInfo = log;

                                // The logged index is put into the flow's first selection slot
                                // before StartFlow(false, ...), so the flow rests that character
                                // instead of asking for input.
                                m_TargetCharaToRest.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0515.SELECT_CHARACTER_INDEX];
                                m_TargetCharaToRest.StartFlow(false, false, SELECT_NUM);
                                m_State = STATE.CHARA_REST;
                            }
                            else
                            {
                                // スキルログでないため、ログを積んでおく
                                phase.CommonPlayLogSetting(log);
                            }
                        }
                    }
                    break;

                case STATE.CHARA_REST:
                    {
                        if (m_TargetCharaToRest.UpdateFlow(Info, current_player, target_player))
                        {
                            // Only the side that played the skill records the chosen index and
                            // publishes the log; a flow started from a received log leaves it
                            // unchanged.
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0515.SELECT_CHARACTER_INDEX] = m_TargetCharaToRest.m_SelectCharaIndex[0];

                                // ログ追加
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }

                            // The fade-out is started here, and CHARA_REST_OUT waits until it
                            // finishes before restoring layers.
                            Field.Instance.m_FieldUI.FadeOut(null, 0.0f);
                            m_State = STATE.CHARA_REST_OUT;
                        }
                    }
                    break;

                case STATE.CHARA_REST_OUT:
                    // Stays in this state until the fade ends; the loop then puts every target
                    // character back on the Default layer and clears DIM, whether or not FADE
                    // changed it.
                    if (!Field.Instance.m_FieldUI.IsFadeActive())
                    {
                        // CARDを元のレイヤーに戻す
                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                            target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                        }

                        // 疲労数確認
                        int rest_count = 0;
                        // Counts all rested target characters after the selection, not only the
                        // one just chosen.
                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            if (target_player.CharacterCard[i].IsState(CardInfo.STATE.REST))
                            {
                                rest_count++;
                            }
                        }

                        if (rest_count >= REST_BORDER)
                        {
                            m_State = STATE.DRAW;
                        }
                        else
                        {
                            m_State = STATE.END;
                        }
                    }
                    break;

                case STATE.DRAW:
                    {
                        // カードを引く
                        current_player.Deck.Draw(current_player.HandCard, DRAW_NUM);
                        // Every hand card is renumbered after the draw and set moving with CONTROL
                        // off; e.g. a 4-card hand becomes 5 cards with PosIndex 0 to 4 and PosNum
                        // 5 each.
                        for (int i = 0; i < current_player.HandCard.Count; i++)
                        {
                            current_player.HandCard[i].PosIndex = i;
                            current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                            current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                            current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                        }

                        // デッキの枚数更新
                        Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType);

                        // Checked after the draw and after the deck count display is updated.
                        phase.CheckDeckOut(current_player, target_player);

                        m_State = STATE.DRAW_MOVE;
                    }
                    break;

                case STATE.DRAW_MOVE:
                    {
                        bool move = false;
                        // Waits until no hand card still has MOVE set, i.e. the repositioning
                        // started in DRAW has finished, before ending.
                        for (int i = 0; i < current_player.HandCard.Count; i++)
                        {
                            if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
                            {
                                move = true;
                                break;
                            }
                        }
                        if (!move)
                        {
                            m_State = STATE.END;
                        }
                    }
                    break;

                case STATE.END:
                    {
                        // END keeps returning true on every Update until Stop or Reset sets NONE.
                        result = true;
                    }
                    break;
            }
            return result;
        }

        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }
        /// <summary>
        /// Skips the whole flow so the next Update returns true at once.
        /// </summary>
        public override void AlreadyDone()
        {
            m_State = STATE.END;
        }

        /// <summary>
        /// Adds a fixed 5.0 to the card score whenever the target has a character that could be
        /// chosen.
        /// </summary>
        public override void AutoSkillEvaluationData(Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data)
        {
            if (IsUseAISkill(ai_player, target_player))
            {
                data.card_point += 5.0f;
            }
        }


        private bool IsUseAISkill(Player ai_player, Player target_player)
        {
            bool ret = false;

            // True if at least one target character is neither REST nor BREAK_DONE; the loop keeps
            // scanning, but the result only ever turns from false to true.
            for (int i = 0; i < target_player.CharacterCard.Count; i++)
            {
                if (!target_player.CharacterCard[i].IsState(CardInfo.STATE.REST) && !target_player.CharacterCard[i].IsState(CardInfo.STATE.BREAK_DONE))
                {
                    ret = true;
                }
            }

            return ret;
        }

        private void SetAILog(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Only fills the log when it belongs to the current player and that player is an AI;
            // otherwise Param keeps the values cloned from StateInfo.
            if (log.LogStateInfo.PlayPlayerID == current_player.Info.ID)
            {
                if (current_player.IsAI())
                {
                    // Starts as -1 so the fallback below can tell that no candidate was found.
                    log.Param[(int)SKILL_PARAM_0515.SELECT_CHARACTER_INDEX] = -1;	// 自分のスキルが使われ、現在選択済みのログがない
                    int trans_power = 0;

                    for (int i = 0; i < target_player.CharacterCard.Count; i++)
                    {
                        if (!target_player.CharacterCard[i].IsState(CardInfo.STATE.REST) && !target_player.CharacterCard[i].IsState(CardInfo.STATE.BREAK_DONE))
                        {
                            // Keeps the highest Power among unrested characters without
                            // BREAK_DONE; ties keep the earlier card, and while trans_power is
                            // still 0 any candidate replaces the choice; e.g. powers 3000, 5000,
                            // 4000 select the PosIndex of the 5000 card.
                            if (trans_power == 0 || trans_power < target_player.CharacterCard[i].Power)
                            {
                                log.Param[(int)SKILL_PARAM_0515.SELECT_CHARACTER_INDEX] = target_player.CharacterCard[i].PosIndex;
                                trans_power = target_player.CharacterCard[i].Power;
                            }
                        }
                    }

                    // Fallback when every unrested character has BREAK_DONE: the same
                    // highest-Power rule runs over unrested characters regardless of BREAK_DONE;
                    // if none is unrested, the index stays -1.
                    if (log.Param[(int)SKILL_PARAM_0515.SELECT_CHARACTER_INDEX] == -1)
                    {
                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            if (!target_player.CharacterCard[i].IsState(CardInfo.STATE.REST))
                            {
                                if (trans_power == 0 || trans_power < target_player.CharacterCard[i].Power)
                                {
                                    log.Param[(int)SKILL_PARAM_0515.SELECT_CHARACTER_INDEX] = target_player.CharacterCard[i].PosIndex;
                                    trans_power = target_player.CharacterCard[i].Power;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
