/*
 * Implements a hero skill for the battle or defense phase. It needs a bullet card with the target
 * system ID, moves one such bullet into energy, and raises the owner's battlefield power. It then
 * has the opponent drop up to two energy cards. IsExecute gates activation, and Start arms the
 * state machine. Update walks the states once per frame and records each choice in
 * PlayLogInfo.Param, so the other client replays the same indexes. The power bonus is held in
 * m_IsPowerUp together with the players saved in Start. PowerReset removes it later when IsExecute
 * sees the current player's battle phase, or when Reset runs.
 */
namespace Battle.Skill_0569
{
    // 常時スキル
    public class Activated : SkillBase
    {
        // 戦闘フェイズ時にパワーをアップさせるパラメータ
        private const int POWER_UP_PARAM = 15000;

        // タイムアウト時にランダム選択する枚数
        private const int SELECT_NUM = 1;

        // ターゲットのシステムID
        private string TARGET_SYS_ID = "586";

        // 選択するエネルギーの数
        private const int SELECT_ENERGY_NUM = 2;

        /// <summary>
        /// Slot numbers in PlayLogInfo.Param. The bullet index slots are SELECT_BULLET_INDEX + i
        /// for i below SELECT_NUM, so with SELECT_NUM 1 only slot 4 is used. Raising SELECT_NUM
        /// would spill into slot 5, which holds the energy count. The energy slots are written on
        /// the drop step's own log, not on the bullet log.
        /// </summary>
        public enum SKILL_PARAM_0569
        {
            SELECT_BULLET_NUM   = 3,    // 指定するバレットの数
            SELECT_BULLET_INDEX = 4,    // 指定するバレットの配列値
            SELECT_ENERGY_NUM   = 5,    // 配置するエネルギーの数
            SELECT_ENERGY_INDEX_1 = 6,  // 指定するエネルギーの配列値1
            SELECT_ENERGY_INDEX_2 = 7,  // 指定するエネルギーの配列値2
            /// <summary>
            /// Set to YES by the side whose selection timed out; the receiving side checks it
            /// before replaying the energy indexes.
            /// </summary>
            USED_RANDOM           = 8,  // 時間切れが起きたか
        }
        public enum USED_RANDOM
        {
            NO,     // 起きていない
            YES,    // 起きた
        }

        /// <summary>
        /// Normal order: BULLET_TO_ENERGY_IN, BULLET_TO_ENERGY, UP_PARAM, then either
        /// ENERGY_TO_DROP (TIME_OUT_AFTER on timeout) or CONNECT_WAITING followed by
        /// ENERGY_TO_DROP, and finally END. UP_PARAM goes straight to END when the opponent has no
        /// energy.
        /// </summary>
        private enum STATE
        {
            NONE,
            BULLET_TO_ENERGY_IN, // バレットをエネルギーにする処理の開始
            BULLET_TO_ENERGY,    // バレットをエネルギーにする処理
            UP_PARAM,            // パワーアップ
            CONNECT_WAITING,     // 通信待ち
            ENERGY_TO_DROP,      // エネルギーをドロップ処理に送る処理
            TIME_OUT_AFTER,      // 時間切れ挟んだ際の処理
            END,                 // 終了
        }

        /// <summary>
        /// NONE means idle; any other value makes IsRunning report true and switches IsExecute into
        /// its end-checking branch.
        /// </summary>
        private STATE m_State;

        private BulletToEnergy m_BulletToEnergy = new BulletToEnergy();
        private EnergyToDrop m_EnergyToDrop = new EnergyToDrop();

        /// <summary>
        /// Saved in Start because PowerReset runs from IsExecute and Reset, which do not receive
        /// the players Update gets.
        /// </summary>
        private Player m_CurrentPlayer;  // パワーダウンの為
        private Player m_TargetPlayer;   // パワーダウンの為
        /// <summary>
        /// Set right after the power is raised and cleared by PowerReset, so the bonus is removed
        /// at most once however often PowerReset is called.
        /// </summary>
        private bool   m_IsPowerUp;      // パワーアップしたか
        private int    m_MemTime;

        public static SkillBase Create()
        {
            return new Activated();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_BATTLE;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        public override bool IsPlayEffect()
        {
            return false;
        }

        // スキルが動いているか
        public override bool IsRunning(Player current_player, Player target_player)
        {
            // 動いていたら
            if (m_State != STATE.NONE)
            {
                // Every state except NONE counts as running, including END while it waits for the
                // end turn.
                return true;
            }

            return false;
        }

        // スキルの実行判定 
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // The idle branch checks the conditions in order. A failing check records not-ready
            // through SetReady and returns its result. Only a matching bullet reaches
            // SetReady(true).
            if (m_State == STATE.NONE)
            {
                // 有効状態でないなら実行しない
                if (!IsEnableSkill(current_player, target_player))
                {
                    return SetReady(false);
                }

                // Only the battle phase or the defense phase can trigger the skill.
                if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    return SetReady(false);
                }

                // 防御フェイズなら相手ターンで、防御以外ならこちらのターンか見る
                if (state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    // 現在のターンでないなら実行しない
                    if (!IsCurrentTurn(state_info, current_player))
                    {
                        return SetReady(false);
                    }
                }
                // 防御フェイズ
                else
                {
                    // 現在のターンでないなら実行しない
                    if (!IsCurrentTurn(state_info, target_player))
                    {
                        return SetReady(false);
                    }
                }

                // 英雄情報でなかったら実行しない
                if (Info.Position != CardInfo.POSITION.HERO)
                {
                    return SetReady(false);
                }

                // 指定するカードがバレットになかったら実行しない
                for (int i = 0; i < current_player.BulletCard.Count; i++)
                {
                    if (current_player.BulletCard[i].SysID == TARGET_SYS_ID)
                    {
                        return SetReady(true);
                    }
                }

                return SetReady(false);
            }
            // 終了した瞬間
            else
            {
                // Once the skill is running, reaching the current player's battle phase removes
                // the power bonus; m_IsPowerUp keeps repeated calls from lowering the power twice.
                if (IsCurrentBattlePhase(state_info, current_player, null))
                {
                    PowerReset();
                }

                // True is returned only from END on the end turn; every other running case falls
                // through to SetReady(false).
                if (m_State == STATE.END)
                {
                    // エンドフェイズになり次第終了
                    if (IsEndTurn(state_info))
                    {
                        return true;
                    }
                }
            }

            return SetReady(false);
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // The players are stored before the state check, so they are overwritten even when
            // Start refuses to run.
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;

            // A fresh run starts only from NONE: the power flag is cleared, the incoming log is
            // kept for replay, and the ready flag is dropped.
            if (m_State == STATE.NONE)
            {
                m_IsPowerUp = false;

                PlayLogInfo = log;
                m_State = STATE.BULLET_TO_ENERGY_IN;
                SetReady(false);

                return true;
            }

            // Stop only changes END back to NONE, so a Start call during an earlier state returns
            // false and leaves that flow running.
            Stop();
            return false;
        }

        /// <summary>
        /// Returns true only from END once no fade is active; every other state returns false.
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                // バレットをエネルギーにする処理
                case STATE.BULLET_TO_ENERGY_IN:
                    // Clears the selection settings left from an earlier run before new ones are
                    // applied.
                    m_BulletToEnergy.TypeClear();
                    {
                        // The acting player chooses through the UI, limited to SELECT_NUM cards
                        // with the target ID. Otherwise the choice is rebuilt from the logged
                        // Param slots.
                        bool is_play_player_controle = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        if (is_play_player_controle)
                        {
                            m_BulletToEnergy.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                            m_BulletToEnergy.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
                            m_BulletToEnergy.SelectCardListFlow.NeedNum = SELECT_NUM;
                            m_BulletToEnergy.SelectCardListFlow.AddTargetID(TARGET_SYS_ID);
                        }
                        else
                        {
                            // The logged count is capped at SELECT_NUM, and indexes outside the
                            // bullet list are skipped. Example: Param[3]=1 and Param[4]=5 with
                            // three bullets gives num 1, valid_num 0, and nothing is added.
                            int num = System.Math.Min(PlayLogInfo.Param[(int)SKILL_PARAM_0569.SELECT_BULLET_NUM], SELECT_NUM);
                            int valid_num = 0;
                            for (int i = 0; i < num; i++)
                            {
                                if (IsValidIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0569.SELECT_BULLET_INDEX + i], current_player.BulletCard.Count))
                                {
                                    valid_num++;
                                }
                            }
                            // m_SelectNum is set to the number of valid indexes before they are
                            // added, so it equals the number of AddSelectIndex calls.
                            m_BulletToEnergy.m_SelectNum = valid_num;
                            for (int i = 0; i < num; i++)
                            {
                                int index = PlayLogInfo.Param[(int)SKILL_PARAM_0569.SELECT_BULLET_INDEX + i];
                                if (IsValidIndex(index, current_player.BulletCard.Count))
                                {
                                    m_BulletToEnergy.AddSelectIndex(index);
                                }
                            }
                        }
                        // The same flow runs interactively for the acting player and
                        // non-interactively with the preset indexes for the replaying side.
                        m_BulletToEnergy.StartFlow(is_play_player_controle, current_player, target_player, SelectCardToEnergy.TYPE.DEFAULT);
                    }
                    m_State = STATE.BULLET_TO_ENERGY;
                    break;

                case STATE.BULLET_TO_ENERGY:
                    // Once the flow finishes, the acting side writes the count and chosen indexes
                    // into the log so the other client can replay them.
                    if (m_BulletToEnergy.UpdateFlow(phase, StateInfo, Info))
                    {
                        bool is_play_player_controle = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        if (is_play_player_controle)
                        {
                            int num = m_BulletToEnergy.m_SelectNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0569.SELECT_BULLET_NUM] = num;
                            for (int i = 0; i < num; i++)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0569.SELECT_BULLET_INDEX + i] = m_BulletToEnergy.m_SelectIndex[i];
                            }
                        }
                        m_State = STATE.UP_PARAM;
                    }
                    break;

                // パワーアップ
                case STATE.UP_PARAM:
                    // 自分の戦場カードのパワーアップ
                    BattleFieldPowerUp(StateInfo, current_player, target_player, POWER_UP_PARAM);
                    // Set immediately after the raise, so PowerReset can undo it even if the run
                    // ends early.
                    m_IsPowerUp = true;

                    // 自分の操作だったら
                    {
                        bool is_play_player_controle = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

                        // ログ登録
                        if (is_play_player_controle)
                        {
                            // The bullet log is sent here, separately from the log for the energy
                            // drop that follows.
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        // With no opponent energy there is nothing to drop, and the skill goes
                        // straight to END.
                        if (target_player.EnergyCard.Count > 0)
                        {
                            // Paired with OpponentSelectEnd, which runs when the drop flow
                            // finishes.
                            OpponentSelectIn(current_player, target_player, false);

                            // The drop step uses a different log. The acting side receives it in
                            // CONNECT_WAITING, and the opponent's client creates and fills a new
                            // one.
                            PlayLogInfo = null;

                            m_EnergyToDrop.TypeClear();

                            // On the acting side the opponent makes the choice, so it waits. On
                            // the other client this side is the target player and selects
                            // interactively, with the players swapped in StartFlow.
                            if (is_play_player_controle)
                            {
                                m_State = STATE.CONNECT_WAITING;
                            }
                            else
                            {
                                PlayLogInfo = new PlayLogInfo(StateInfo);
                                PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                                m_EnergyToDrop.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                                // The target player must pick exactly GetSelectAbleNum cards: two,
                                // or fewer when they hold fewer energy cards.
                                m_EnergyToDrop.SelectCardListFlow.NeedNum = GetSelectAbleNum(target_player);

                                m_EnergyToDrop.StartFlow(true, target_player, current_player, false);
                                m_State = STATE.ENERGY_TO_DROP;
                            }
                        }
                        else
                        {
                            m_State = STATE.END;
                        }
                    }

                    break;

                // エネルギーをドロップに置く処理
                case STATE.ENERGY_TO_DROP:
                case STATE.TIME_OUT_AFTER:
                    // 時間切れをはさんだ
                    if (m_State != STATE.TIME_OUT_AFTER && ChessClock.Instance.IsTimeOut(target_player.HeroCard.PlayerType) && PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                    {
                        int[]    index_list = RandomSelectIndex(target_player.EnergyCard.Count, GetSelectAbleNum(target_player));

                        m_EnergyToDrop.SelectCardListFlow.SelectCardClear();
                        // 選択
                        for (int i = 0; i < GetSelectAbleNum(target_player); i++)
                        {
                            // index_list has GetSelectAbleNum entries, each used as an index into
                            // the target player's energy list.
                            m_EnergyToDrop.SelectCardListFlow.SetRandomCard(target_player.EnergyCard[index_list[i]].Card);
                        }

                        // ランダム選択を送るための処理
                        PlayLogInfo.Param[(int)SKILL_PARAM_0569.USED_RANDOM] = (int)USED_RANDOM.YES;

                        m_EnergyToDrop.SelectCardListFlow.RandomCardSetFinish();

                        m_State = STATE.TIME_OUT_AFTER;
                    }

                    // When the drop flow completes, the selecting side records the count in slot 5
                    // and the indexes from slot 6 onward, then sends the log.
                    if (m_EnergyToDrop.UpdateFlow(phase, StateInfo, Info))
                    {
                        OpponentSelectEnd(current_player, target_player);

                        // 自分の操作だったら
                        bool is_play_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        if (is_play_player)
                        {
                            int num = m_EnergyToDrop.m_SelectNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0569.SELECT_ENERGY_NUM] = num;
                            for (int i = 0; i < num; i++)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0569.SELECT_ENERGY_INDEX_1 + i] = m_EnergyToDrop.m_SelectIndex[i];
                            }
                            // ログ登録
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                        m_State = STATE.END;
                    }
                    break;

                // 相手の選択の受け取り
                case STATE.CONNECT_WAITING:
                    // Outside PvP no opponent sends a choice, so a skill log under the target
                    // player's ID with zero energy selected is added in its place.
                    if (!Setting.Instance.m_IsPvp)
                    {
                        PlayLogInfo data_log = new PlayLogInfo(StateInfo.Clone());
                        data_log.LogStateInfo.PlayPlayerID = target_player.Info.ID;
                        data_log.LogType = Battle.PlayLogInfo.TYPE.SKILL;
                        data_log.Param[(int)SKILL_PARAM_0569.SELECT_ENERGY_NUM] = 0;
                        PlayLog.Instance.AddLog(data_log);
                    }

                    // Starts the target player's clock if it is stopped, so the opponent's
                    // selection time is counted.
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(target_player.HeroCard.PlayerType);
                    }

                    // A null result means nothing has arrived yet, and the state stays
                    // CONNECT_WAITING for the next frame.
                    PlayLogInfo log_info = PlayLog.Instance.GetLog();

                    if (log_info != null)
                    {
                        // The clock is stopped as soon as any log arrives.
                        ChessClock.Instance.StopTime();

                        if (log_info.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            PlayLogInfo = log_info;

                            // 時間切れの処理を行ったか確認
                            if (PlayLogInfo.Param[(int)SKILL_PARAM_0569.USED_RANDOM] == (int)USED_RANDOM.YES)
                            {
                                // ランダムを送る
                                RandomSelectIndex(target_player.EnergyCard.Count, GetSelectAbleNum(target_player));
                            }

                            // Same clamping as the bullet replay. Example: Param[5]=2 while the
                            // target holds one energy gives num = min(2, 1) = 1, so only Param[6]
                            // is checked.
                            int num = System.Math.Min(PlayLogInfo.Param[(int)SKILL_PARAM_0569.SELECT_ENERGY_NUM], GetSelectAbleNum(target_player));
                            int valid_num = 0;
                            for (int i = 0; i < num; i++)
                            {
                                if (IsValidIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0569.SELECT_ENERGY_INDEX_1 + i], target_player.EnergyCard.Count))
                                {
                                    valid_num++;
                                }
                            }
                            m_EnergyToDrop.m_SelectNum = valid_num;
                            for (int i = 0; i < num; i++)
                            {
                                int index = PlayLogInfo.Param[(int)SKILL_PARAM_0569.SELECT_ENERGY_INDEX_1 + i];
                                if (IsValidIndex(index, target_player.EnergyCard.Count))
                                {
                                    m_EnergyToDrop.AddSelectIndex(index);
                                }
                            }
                            // Replays the received selection without user input, then reuses the
                            // ENERGY_TO_DROP step to finish.
                            m_EnergyToDrop.StartFlow(false, target_player, current_player, false);
                            m_State = STATE.ENERGY_TO_DROP;
                        }
                        else
                        {
                            // Logs of other types are handed to the phase, and waiting continues.
                            phase.CommonPlayLogSetting(log_info);
                        }
                    }
                    break;

                // Stays in END, returning true, until Stop moves it back to NONE.
                case STATE.END:
                    // フェード中なら待つ
                    if (!Field.Instance.m_FieldUI.IsFadeActive())
                    {
                        ret = true;
                    }
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Only END is turned back to NONE; Stop has no effect in any other state.
        /// </summary>
        public override void Stop()
        {
            switch (m_State)
            {
                case STATE.END:
                    // 終了
                    m_State = STATE.NONE;
                    break;
            }
        }

        /// <summary>
        /// Unlike Stop, Reset returns to NONE from any state after removing the power bonus.
        /// </summary>
        public override void Reset()
        {
            PowerReset();
            m_State = STATE.NONE;
        }


        // パワーダウン
        private void PowerReset()
        {
            // Uses the players saved in Start, so it lowers the same battlefield that UP_PARAM
            // raised.
            if (m_IsPowerUp)
            {
                BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM);
                m_IsPowerUp = false;
            }
        }

        private int GetSelectAbleNum(Player target_player)
        {
            // Returns the smaller of the energy count and SELECT_ENERGY_NUM: 0 energy gives 0, 1
            // gives 1, and 5 gives 2.
            return target_player.EnergyCard.Count < SELECT_ENERGY_NUM ? target_player.EnergyCard.Count : SELECT_ENERGY_NUM;
        }

        private static bool IsValidIndex(int index, int count)
        {
            // Rejects negative indexes and indexes at or past count, so logged indexes outside the
            // list are skipped.
            return index >= 0 && index < count;
        }
    }

    // 協力のリセット処理
    public class ResetCoop : DefaultResetCoop
    {
        /// <summary>
        /// Adds only a factory; the reset behaviour is inherited from DefaultResetCoop.
        /// </summary>
        public static SkillBase Create()
        {
            return new ResetCoop();
        }
    }
}
