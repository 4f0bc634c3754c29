/*
 * Extends the default attack with a draw followed by the choice of an opposing character to break.
 * Its own Update waits for the base state to reach DRAW and draws m_DrawCard cards into hand. The
 * side whose ID matches the stored play player ID then runs TargetCharaToBreak interactively,
 * while the other side waits for that side's SKILL log and runs the flow from it. The chosen index
 * travels in slot 3 of PlayLogInfo.Param, and the power-up parameter is 0.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0052
{
    /// <summary>
    /// 攻撃スキル
    /// </summary>
    public class Attack : DefaultAttack
    {
        // パラメータ
        public enum SKILL_PARAM_0052
        {
            SELECT_CHARACTER_INDEX      = 3,
        }

        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 0;

        private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

        /// <summary>
        /// Kept separate from the base m_DefState. DRAW has the value 0, so both a new instance and
        /// Stop begin here.
        /// </summary>
        protected enum STATE
        {
            DRAW = 0,
            CHARA_BREAK_WAIT,   // 相手ターン
            CHARA_BREAK,    // プレイヤーターン
            END,            // 終了
        }

        private STATE m_State;

        /// <summary>
        /// インスタンス生成
        /// </summary>
        public static SkillBase Create()
        {
            Attack attack = new Attack();
            attack.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
            return attack;
        }

		/// <summary>
        /// 更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;

            switch (m_State)
            {
                case STATE.DRAW:
                    // Nothing happens until the base state reaches DRAW. After the draw, the base
                    // state is set to UP_WAITING.
                    if (m_DefState == DEF_STATE.DRAW)
                    {
                        current_player.Deck.Draw(current_player.HandCard, m_DrawCard);

                        // カードパラメータ更新
                        for (int i = 0; i < current_player.HandCard.Count; ++i)
                        {
                            // Renumbers the hand 0..n-1 with PosNum n and flags every hand card
                            // MOVE, including the newly drawn ones.
                            current_player.HandCard[i].PosIndex = i;
                            current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                            current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                            current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                        }

                        Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);

                        // Deckが0なら特別フローに入る
                        phase.CheckDeckOut(current_player, target_player);

                        // Every opposing character is raised to BattleTop with no cost filter, so
                        // targetcharacter equals their count. With none, the skill goes straight
                        // to END.
                        int targetcharacter = 0;
                        for(int i = 0; i < target_player.CharacterCard.Count; ++i)
                        {
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                            ++targetcharacter;
                        }
                        if (targetcharacter > 0)
                        {
                            // Only the side whose ID matches the stored play player ID fades in,
                            // creates the log and runs the break flow interactively with a border
                            // of 1.
                            if (m_StateInfo.PlayPlayerID == current_player.Info.ID)
                            {
                                Field.Instance.m_FieldUI.FadeIn(0.4f);
                                this.PlayLogInfo = new PlayLogInfo(m_StateInfo);
                                this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                                m_TargetCharaToBreak.StartFlow(true, 1, false, this.StateInfo.IsBattleChange);
                                m_State = STATE.CHARA_BREAK;
                            }
                            else
                            {
                                m_State = STATE.CHARA_BREAK_WAIT;
                            }
                        }
                        else
                        {
                            m_State = STATE.END;
                        }

                        m_DefState = DEF_STATE.UP_WAITING;
                    }
                    break;
                case STATE.CHARA_BREAK_WAIT:
                    // Outside PvP, a SKILL log with current_player as play player and 0 in slot 3
                    // is queued on each call before the log is read.
                    if (!Setting.Instance.m_IsPvp)
                    {
                        // ネット対戦の場合は待ち受け用ログを積んでおかない
                        PlayLogInfo wait_log = new PlayLogInfo(m_StateInfo.Clone());
                        wait_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        wait_log.LogType = PlayLogInfo.TYPE.SKILL;
                        wait_log.Param[(int)SKILL_PARAM_0052.SELECT_CHARACTER_INDEX] = 0;
                        PlayLog.Instance.AddLog(wait_log);
                    }
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }
                    // A SKILL log presets the break flow's index from slot 3 and starts the flow
                    // non-interactively. Other log types go to the phase's common handling, and
                    // the wait continues.
                    PlayLogInfo data = PlayLog.Instance.GetLog();
                    if ( data != null )
                    {
                        ChessClock.Instance.StopTime();
                        if (data.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            this.PlayLogInfo = data;
                            m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0052.SELECT_CHARACTER_INDEX];
                            m_TargetCharaToBreak.StartFlow(false, 1, false, this.StateInfo.IsBattleChange);
                            m_State = STATE.CHARA_BREAK;
                        }
                        else
                        {
                            phase.CommonPlayLogSetting(data);
                        }
                    }
                    break;
                case STATE.CHARA_BREAK:
                    if (m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player))
                    {
                        // Only the side that owns the log records the chosen index and adds the
                        // log.
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0052.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                            PlayLog.Instance.AddLog(this.PlayLogInfo);
                        }
                        Field.Instance.m_FieldUI.FadeOut();
                        m_State = STATE.END;
                    }
                    break;
                case STATE.END:        // 実行中
                    // END does not wait for the fade-out. It restores every opposing character to
                    // the Default layer and reports completion on its first call.
                    for(int i = 0; i < target_player.CharacterCard.Count; ++i)
                    {
                        target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                    }
                    result = true;
                    break;
            }

            return result;
        }
		
		/// <summary>
        /// 停止処理
        /// </summary>
        public override void Stop()
        {
            // Resets both this class's state and the base m_DefState, so the next run waits for
            // DRAW again.
            m_State = STATE.DRAW;
            m_DefState = DEF_STATE.NONE;
        }

        /// <summary>
        /// リセット処理
        /// </summary>
        public override void Reset()
        {
            Stop();
        }
    }
}
