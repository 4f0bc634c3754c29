/*
 * Implements a card's automatic skill and its activated skill, both as state machines that Start
 * arms and repeated Update calls advance. Automatic lets the turn player choose at most one
 * discarded card with power 15000 or more and a cooperation feature to return to hand through
 * DropToHand; the other side waits for a SKILL play log and replays the same choice. Activated, in
 * the battle or defense phase, moves one bullet card with SysID TARGET_SYS_ID to energy, then adds
 * 30000 battle power if the opponent has no character cards. The boost is undone when IsExecute
 * sees IsCurrentBattlePhase true, or on Reset. Both skills record their selections in
 * PlayLogInfo.Param from slot 3 onward.
 */
using System;

namespace Battle.Skill_0592
{
    /// <summary>
    /// 一期一会
    /// 【一期一会】
    /// ■自動スキルA：
    /// カード登場時、自分の捨て札の中に共闘持ちのパワー15000以上の
    /// キャラがいるなら、そのキャラを「手札」に戻すかどうかを選択できる。
    /// ■通常共闘
    /// ・キャラは「攻撃色」になる。
    /// ・相手プレイヤーへのダメージする。
    /// </summary>
    public class Automatic : SkillBase
    {
        //パワーMOREカード
        private const int TARGET_POWER_MORE = 15000;
        //捨て札から手札ルール
        private const int SELECT_NUM = 1;

        /// <summary>
        /// スキルチェック
        /// </summary>
        public enum SELECT_TYPE
        {
            /// <summary>
            /// NO (0) is written into the selection-count slot, so replaying such a log selects
            /// nothing.
            /// </summary>
            NO  = 0,
            YES = 1,
        }
        //スキルのパラメータ順
        public enum SKILL_PARAM_0592
        {
            /// <summary>
            /// Param layout: slot 3 holds how many cards were chosen and slots from 4 hold one
            /// index per chosen card; with SELECT_NUM of 1, only slot 4 is ever written. Example:
            /// choosing drop index 2 gives Param[3] = 1 and Param[4] = 2.
            /// </summary>
            SELECT_DROP_NUM = 3,
            SELECT_DROP_INDEX = 4,                
        }
        /// <summary>
        /// DROP_TO_HAND_IN: started but not yet set up; CONNECT_WAITING: waiting for the other
        /// side's log; DROP_TO_HAND: selection flow running; EXEC: finished. In this class, only
        /// Stop, and Reset through it, moves the state back to NONE.
        /// </summary>
        private enum STATE
        {
            NONE = 0,
            DROP_TO_HAND_IN,
            CONNECT_WAITING,
            DROP_TO_HAND,
            EXEC,
        }
        //状態
        private STATE m_State;

        // 捨て札から手札
        private DropToHand m_DropToHand = new DropToHand();

        /// <summary>
        ///	インスタンス取得
        /// </summary>
        public static SkillBase Create()
        {
            return new Automatic();
        }

        /// <summary>
        ///	スキルのタイプを取得
        /// </summary>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        /// <summary>
        /// エフェクト再生フラグを取得
        /// </summary>
        public override bool IsPlayEffect()
        {
            // True only between Start and the first Update, because every branch of the
            // DROP_TO_HAND_IN case changes the state.
            return (m_State == STATE.DROP_TO_HAND_IN);
        }

        /// <summary>
        /// エフェクト再生
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(
                EffectManager.EFFECT.SKILL_EXEC,
                Card.gameObject);
        }

        /// <summary>
        ///	スキル発動可能チェック
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Idle: ready exactly when the skill is enabled.
            if (m_State == STATE.NONE)
            {
                if (IsEnableSkill(current_player, target_player) == false)
                {
                    return false;
                }
                return true;
            }

            // Already started: returns true once the skill becomes disabled, so a following Start
            // call reaches Stop and returns to NONE; while the skill is enabled it returns false,
            // so it is not armed again.
            if (IsEnableSkill(current_player, target_player) == false)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        ///	スキル開始
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Only an idle skill starts; in any other state it is stopped and false is returned.
            if (m_State == STATE.NONE)
            {
                m_State = STATE.DROP_TO_HAND_IN;
                return true;
            }

            Stop();
            return false;
        }

        /// <summary>
        ///	フェーズ更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool end = false;

            // Decides whether this side drives the selection or waits for a logged choice from the
            // other side.
            bool player_turn = IsActiveTurnPlayer(StateInfo, current_player);
            
            switch (m_State)
            {
                //捨て札から手札へ登録
                case STATE.DROP_TO_HAND_IN:
                    {
                        // An empty drop pile skips straight to EXEC without creating or sending a
                        // log.
                        if (current_player.DropCard.Count > 0)
                        {
                            m_DropToHand.TypeClear();

                            if (player_turn == true)
                            {
                                PlayLogInfo = new PlayLogInfo(StateInfo);
                                PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                                m_DropToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                                m_DropToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);
                                m_DropToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_POWER_MORE);

                                // Counts eligible cards so that NeedNum never exceeds them: 0
                                // eligible gives NeedNum 0, and 3 eligible gives min(3, 1) = 1.
                                int num = 0;
                                for (int i = 0; i < current_player.DropCard.Count; i++)
                                {
                                    if (current_player.DropCard[i].Power >= TARGET_POWER_MORE &&
                                        CardTable.IsFeatureCooperation(current_player.DropCard[i].FeatureID) == true)
                                    {
                                        num++;
                                    }
                                }

                                m_DropToHand.SelectCardListFlow.NeedNum = Math.Min(num, SELECT_NUM);
                                m_DropToHand.SelectCardListFlow.AddTargetFeatureID("共闘");
                                m_DropToHand.SelectCardListFlow.TargetPowerMore = TARGET_POWER_MORE;

                                // The PlayLogInfo created above is filled with the selection and
                                // sent once the flow finishes in DROP_TO_HAND.
                                m_DropToHand.StartFlow(player_turn, current_player, target_player);
                                m_State = STATE.DROP_TO_HAND;
                            }
                            else
                            {
                                m_State = STATE.CONNECT_WAITING;
                            }
                        }
                        else
                        {
                            m_State = STATE.EXEC;
                        }
                    }
                    break;

                case STATE.CONNECT_WAITING:
                    {
                        // Outside PvP, a log attributed to current_player with selection count NO
                        // (0) is queued here; when it is read back below, the replay loop adds no
                        // indices and m_SelectNum becomes 0.
                        if (Setting.Instance.m_IsPvp == false)
                        {
                            PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
                            log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                            log.LogType = PlayLogInfo.TYPE.SKILL;
                            log.Param[(int)SKILL_PARAM_0592.SELECT_DROP_NUM] = (int)SELECT_TYPE.NO;

                            PlayLog.Instance.AddLog(log);
                        }
                        
                        // The clock is started only when it is stopped, so repeated Update calls
                        // in this state do not restart a running count.
                        if (ChessClock.Instance.IsStop() == true)
                        {
                            ChessClock.Instance.CountStart(Info.PlayerType);
                        }
                        
                        // A null log means nothing has arrived yet; the state stays
                        // CONNECT_WAITING and the log is polled again on the next Update.
                        PlayLogInfo connect_log = PlayLog.Instance.GetLog();
                        
                        if (connect_log != null)
                        {
                            ChessClock.Instance.StopTime();

                            // A SKILL log replays the recorded count and indices; any other log
                            // type is handed to the phase, and waiting continues.
                            if (connect_log.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = connect_log;
                                int add_num = PlayLogInfo.Param[(int)SKILL_PARAM_0592.SELECT_DROP_NUM];
                                m_DropToHand.m_SelectNum = add_num;
                                for (int i = 0; i < add_num; i++)
                                {
                                    m_DropToHand.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0592.SELECT_DROP_INDEX + i]);
                                }

                                m_DropToHand.StartFlow(player_turn, current_player, target_player);
                                m_State = STATE.DROP_TO_HAND;
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(connect_log);
                            }
                        }
                    }
                    break;

                case STATE.DROP_TO_HAND:
                    {
                        // Only the side that owns PlayLogInfo writes the selection into the same
                        // slots the waiting side reads, then sends the log.
                        if( m_DropToHand.UpdateFlow(phase, StateInfo, Info) == true)
                        {
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) == true)
                            {
                                int add_num = m_DropToHand.m_SelectNum;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0592.SELECT_DROP_NUM] = add_num;
                                for (int i = 0; i < add_num; i++)
                                {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0592.SELECT_DROP_INDEX + i] = m_DropToHand.m_SelectIndex[i];
                                }
                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            m_State = STATE.EXEC;
                        }
                    }
                    break;

                // Returns true on this and every later Update until Stop or Reset changes the
                // state.
                case STATE.EXEC:
                    end = true;
                    break;
            }

            return end;
        }

        /// <summary>
        /// 強制停止
        /// </summary>
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        /// <summary>
        /// リセット
        /// </summary>
        public override void Reset()
        {
            Stop();
        }
    };

    /// <summary>
    /// ■発動スキル：
    /// バトル・防御フェイズに発動可能
    /// ・「弾」にある対象カードを１枚選んで「エネルギー」に置く。
    /// ・相手の場にキャラカードがないなら、バトル力を＋３万する。
    /// </summary>
    public class Activated : SkillBase
    {
        //攻撃力アップ値
        private const int POWER_UP_PARAM = 30000;
        //選択枚数
        private const int SELECT_NUM = 1;

        //スキルのパラメータ順
        public enum SKILL_PARAM_0623
        {
            /// <summary>
            /// Same layout as the automatic skill: slot 3 holds the number of chosen bullet cards,
            /// and slots from 4 hold their indices.
            /// </summary>
            SELECT_BULLET_NUM = 3,
            SELECT_BULLET_INDEX = 4,
        }
        /// <summary>
        /// UP_WAITING means the 30000 boost is applied and still has to be removed by PowerReset.
        /// END means the skill was used and stays blocked until IsExecute sees the turn end. Stop
        /// clears only END.
        /// </summary>
        private enum STATE
        {
            NONE = 0,
            BULLET_TO_ENERGY_IN,
            BULLET_TO_ENERGY,
            UP_PARAM,
            UP_WAITING,
            END,
        }
        //状態
        private STATE m_State;
        //パワーを戻す際のプレイヤー
        private Player m_CurrentPlayer;
        /// <summary>
        /// Kept together with m_CurrentPlayer from Start, because PowerReset also runs from Reset,
        /// which receives no players.
        /// </summary>
        private Player m_TargetPlayer;
        //対象カードのsys_id
        private string TARGET_SYS_ID = "610";
        //弾からエネルギーへ
        private BulletToEnergy m_BulletToEnergy = new BulletToEnergy();

        /// <summary>
        ///	インスタンス取得
        /// </summary>
        public static SkillBase Create()
        {
            return new Activated();
        }

        /// <summary>
        ///	スキルのタイプを取得
        /// </summary>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_BATTLE;
        }

        /// <summary>
        /// エフェクト再生
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(
                 EffectManager.EFFECT.SKILL_EXEC,
                 Card.gameObject, Card.GetCardEffectRot());
        }

        /// <summary>
        /// エフェクト再生フラグを取得
        /// </summary>
        public override bool IsPlayEffect()
        {
            return (false);
        }

        /// <summary>
        ///	スキル実行中判定
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///	スキル発動可能チェック
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (IsEnableSkill(current_player, target_player) == false)
                {
                    return SetReady(false);
                }
                // Usable only in the battle or defense phase: in BATTLE the current player must
                // hold the turn, and in DEFENSE the target player must.
                if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    return SetReady(false);
                }
                if (state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    if (IsCurrentTurn(state_info, current_player) == false)
                    {
                        return SetReady(false);
                    }
                }
                else if (IsCurrentTurn(state_info, target_player) == false)
                {
                    return SetReady(false);
                }
                // The card must be at HERO position, and at least one bullet card must match
                // TARGET_SYS_ID; otherwise there is nothing to move to energy.
                if (Info.Position != CardInfo.POSITION.HERO)
                {
                    return SetReady(false);
                }

                for (int i = 0; i < current_player.BulletCard.Count; i++)
                {
                    if (current_player.BulletCard[i].SysID == TARGET_SYS_ID)
                    {
                        return SetReady(true);
                    }
                }

                return SetReady(false);
            }

            // After use, reaching a battle phase again removes the boost; PowerReset acts only in
            // UP_WAITING and moves the state to END.
            if (IsCurrentBattlePhase(state_info, current_player, null) == true)
            {
                PowerReset();
            }

            // END together with turn end returns true, so a following Start call runs Stop and
            // clears END back to NONE; in every other case readiness stays false.
            if (m_State == STATE.END && IsEndTurn(state_info) == true)
            {
                return true;
            }

            return SetReady(false);
        }

        /// <summary>
        ///	スキル開始
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Stored on every call, including the non-idle path, so that PowerReset has players to
            // pass on.
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;

            if (m_State == STATE.NONE)
            {
                // Adopts the caller's log. Update uses it both to decide who drives the selection
                // and, on the other side, as the source of the recorded indices.
                PlayLogInfo = log;
                m_State = STATE.BULLET_TO_ENERGY_IN;
                SetReady(false);
                return true;
            }

            Stop();
            return false;
        }

        /// <summary>
        ///	フェーズ更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool end = false;

            // True on the side that owns the play log; that side selects interactively and records
            // the choice, while the other side replays it.
            bool active_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

            switch (m_State)
            {
                //弾からエネルギーへ登録
                case STATE.BULLET_TO_ENERGY_IN:
                    {
                        m_BulletToEnergy.TypeClear();

                        if (active_player == true)
                        {
                            m_BulletToEnergy.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                            m_BulletToEnergy.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
                            m_BulletToEnergy.SelectCardListFlow.NeedNum = SELECT_NUM;
                            m_BulletToEnergy.SelectCardListFlow.AddTargetID(TARGET_SYS_ID);
                        }
                        else
                        {
                            // Replay path: the count comes from slot 3, and one index per card is
                            // read from slot 4 onward.
                            int add_num = PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_BULLET_NUM];
                            m_BulletToEnergy.m_SelectNum = add_num;
                            for (int i = 0; i < add_num; i++)
                            {
                                m_BulletToEnergy.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_BULLET_INDEX + i]);
                            }
                        }

                        m_BulletToEnergy.StartFlow(active_player, current_player, target_player, SelectCardToEnergy.TYPE.DEFAULT);
                        m_State = STATE.BULLET_TO_ENERGY;
                    }
                    break;

                //弾からエネルギーへ
                case STATE.BULLET_TO_ENERGY:
                    {
                        if (m_BulletToEnergy.UpdateFlow(phase, StateInfo, Info) == true)
                        {
                            if (active_player == true)
                            {
                                int add_num = m_BulletToEnergy.m_SelectNum;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_BULLET_NUM] = add_num;
                                for (int i = 0; i < add_num; i++)
                                {
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0623.SELECT_BULLET_INDEX + i] = m_BulletToEnergy.m_SelectIndex[i];
                                }
                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            // Checked after the card has moved to energy. The boost applies only
                            // when the opponent has no character cards; otherwise the skill ends
                            // with no power change.
                            if (target_player.CharacterCard.Count == 0)
                            {
                                m_State = STATE.UP_PARAM;
                            }
                            else
                            {
                                m_State = STATE.END;
                            }
                        }
                    }
                    break;

                //バトル力アップ
                case STATE.UP_PARAM:
                    // The matching BattleFieldPowerDown in PowerReset passes the same
                    // POWER_UP_PARAM, so the net change after a reset is zero.
                    BattleFieldPowerUp(StateInfo, current_player, target_player, POWER_UP_PARAM, null);
                    m_State = STATE.UP_WAITING;
                    break;

                case STATE.UP_WAITING:
                case STATE.END:
                    end = true;
                    break;
            }

            return end;
        }

        /// <summary>
        /// 強制停止
        /// </summary>
        public override void Stop()
        {
            // Only END is released; in any other state, including UP_WAITING and the flow states,
            // Stop leaves the skill unchanged.
            if (m_State == STATE.END)
            {
                m_State = STATE.NONE;
            }
        }

        /// <summary>
        /// リセット
        /// </summary>
        public override void Reset()
        {
            // The pending boost must be removed before the state is forced to NONE; in the reverse
            // order PowerReset would no longer see UP_WAITING and would skip the power-down.
            PowerReset();
            m_State = STATE.NONE;
        }

        /// <summary>
        /// バトル力を戻す
        /// </summary>
        private void PowerReset()
        {
            if (m_State == STATE.UP_WAITING)
            {
                BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, null, false);
                m_State = STATE.END;
            }
        }
    };

    /// <summary>
    /// リセット共闘
    /// </summary>
    public class ResetCoop : DefaultResetCoop
    {            
        /// <summary>
        ///	インスタンス取得
        /// </summary>
        public static SkillBase Create()
        {
            return new ResetCoop();
        }
    };
}
