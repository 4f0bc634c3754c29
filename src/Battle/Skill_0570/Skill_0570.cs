/*
 * Defines the card's skills. The main-phase activated skill drops two of the owner's energy cards,
 * then can move one low-cost, skill-less energy card to battle. Update carries the state machine
 * from the drop flow to the battle flow and writes both choices into one PlayLogInfo. The acting
 * client sends that log at the end, and the other client replays the logged indexes. Attack and
 * Cooperation only configure their inherited default behaviour.
 */
namespace Battle.Skill_0570
{
    public class Activated : SkillBase
    {
        /// <summary>
        /// Both the minimum energy count needed to activate and the exact number of energy cards
        /// dropped; slots 4 and 5 hold these indexes.
        /// </summary>
        private const int E2D_SELECT_NUM  = 2;

        // エネルギーをバトルに出せるターゲットのレベルの境界値
        private const int TARGET_LEVEL_BORDER = 2;

        /// <summary>
        /// Maximum number of energy cards moved to battle.
        /// </summary>
        private const int SELECT_NUM = 1;

        /// <summary>
        /// Slot numbers in PlayLogInfo.Param. The drop list starts at slot 9 and takes
        /// SELECT_DROP_NUM consecutive slots.
        /// </summary>
        public enum SKILL_PARAM_0570
        {
            SELECT_E2D_NUM     = 3,    // エネルギーをドロップさせる個数
            SELECT_E2D_INDEX_1 = 4,    // ドロップさせる配列値1
            SELECT_E2D_INDEX_2 = 5,    // ドロップさせる配列値2
            SELECT_ENERGY_NUM  = 6,    // バトルに出す個数
            SELECT_ENERGY_INDEX= 7,    // バトルに出す配列値
            SELECT_DROP_NUM    = 8,    // ドロップに移動する個数
            SELECT_DROP_INDEX  = 9,    // ドロップに移動する配列値
        }

        /// <summary>
        /// Normal order: IN, ENERGY_TO_DROP, then ENERGY_TO_BATTLE when energy remains, then EXEC.
        /// </summary>
        protected enum STATE
        {
            NONE,
            IN,             // 開始
            ENERGY_TO_DROP, // エネルギーをドロップに移動させる
            ENERGY_TO_BATTLE, // エネルギーをバトルに移動させる
            EXEC         ,  // 実行
        }

        protected STATE m_State;

        protected EnergyToDrop m_EnergyToDrop = new EnergyToDrop();
        protected EnergyToBattle m_EnergyToBattle = new EnergyToBattle();  


        public static SkillBase Create()
        {
            return new Activated();
        }

        public override bool IsPlayEffect()
        {
            return false;
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        /// <summary>
        /// The effect plays only in IN, that is, after Start and before the first Update.
        /// </summary>
        public override void PlaySkillEffect()
        {
            if (m_State == STATE.IN)
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
            }
        }

        // 動いているか
        public override bool IsRunning(Player current_player, Player target_player)
        {
            // 動いていたら
            if (m_State != STATE.NONE)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The idle branch requires the current player's turn, a character or hero position, the
        /// main phase, and at least E2D_SELECT_NUM energy.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                if (!IsEnableSkill(current_player, target_player))
                {
                    return SetReady(false);
                }

                // 現在のターンでないなら実行しない
                if (!IsCurrentTurn(state_info, current_player))
                {
                    return SetReady(false);
                }

                // キャラクター／英雄情報でなかったら実行しない
                if (Info.Position != CardInfo.POSITION.CHARACTER && Info.Position != CardInfo.POSITION.HERO)
                {
                    return SetReady(false);
                }

                // メインフェイズでないなら実行しない
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady(false);
                }

                // Fewer than two energy cards would leave the mandatory two-card drop short.
                if (current_player.EnergyCard.Count < E2D_SELECT_NUM)
                {
                    return SetReady(false);
                }

                return SetReady(true);
            }
            // 終了した瞬間
            else
            {
                // エンドフェイズになり次第終了
                if (!IsEndTurn(state_info))
                {
                    return SetReady(false);
                }
            }

            return true;
        }

        /// <summary>
        /// Starts only from NONE; any other state is cleared by Stop, which, unlike Stop in the
        /// neighbouring skills, resets every state.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                SetReady(false);

                PlayLogInfo = log;
                m_State = STATE.IN;

                return true;
            }

            Stop();
            return false;
        }
        /// <summary>
        /// is_play_player_controle is taken once per call; the same PlayLogInfo serves both flows,
        /// so the value holds for every case below.
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            // 自分の操作だったら
            bool is_play_player_controle = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);

            bool ret = false;

            switch (m_State)
            {
                // 受け取りに行く場所に設定があるならする
                case STATE.IN:
                    // The acting player must pick exactly E2D_SELECT_NUM cards. The replaying side
                    // rebuilds the choice from slots 3 to 5.
                    m_EnergyToDrop.TypeClear();
                    if (is_play_player_controle)
                    {
                        m_EnergyToDrop.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                        m_EnergyToDrop.SelectCardListFlow.NeedNum = E2D_SELECT_NUM;
                    }
                    else
                    {
                        // The logged count is capped at two, and out-of-range indexes are skipped.
                        // Example: Param[3]=2 with indexes 0 and 7 and three energy cards gives
                        // valid_num 1, so only index 0 is added.
                        int num = System.Math.Min(PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_E2D_NUM], E2D_SELECT_NUM);
                        int valid_num = 0;
                        for (int i = 0; i < num; i++)
                        {
                            if (IsValidIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_E2D_INDEX_1 + i], current_player.EnergyCard.Count))
                            {
                                valid_num++;
                            }
                        }
                        m_EnergyToDrop.m_SelectNum = valid_num;
                        for (int i = 0; i < num; i++)
                        {
                            int index = PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_E2D_INDEX_1 + i];
                            if (IsValidIndex(index, current_player.EnergyCard.Count))
                            {
                                m_EnergyToDrop.AddSelectIndex(index);
                            }
                        }
                    }

                    m_EnergyToDrop.StartFlow(is_play_player_controle, current_player, target_player, false);

                    m_State = STATE.ENERGY_TO_DROP;
                    break;

                case STATE.ENERGY_TO_DROP:
                    // After the drop finishes, the acting side stores the drop count and indexes
                    // in slots 3 to 5.
                    if (m_EnergyToDrop.UpdateFlow(phase, StateInfo, Info))
                    {
                        // 動いていたら普通にやる
                        if (is_play_player_controle)
                        {
                            int num = m_EnergyToDrop.m_SelectNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_E2D_NUM] = num;
                            for (int i = 0; i < num; i++)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_E2D_INDEX_1 + i] = m_EnergyToDrop.m_SelectIndex[i];
                            }
                        }

                        // The battle step runs only if energy remains after the drop. Otherwise
                        // the log is sent here, because the ENERGY_TO_BATTLE step that normally
                        // sends it is skipped.
                        if (current_player.EnergyCard.Count > 0)
                        {
                            m_EnergyToBattle.TypeClear();
                            if (is_play_player_controle)
                            {
                                m_EnergyToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                                m_EnergyToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);
                                m_EnergyToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);

                                // エネルギー内にスキルを持っていないかつレベル二以下のエネルギ－を数える
                                int energy_count = 0;
                                // Counts energy with Cost at most TARGET_LEVEL_BORDER that
                                // IsNonSkill accepts. Example: costs 1 (no skill), 3, and 2 (with
                                // skill) give energy_count 1.
                                for (int i = 0; i < current_player.EnergyCard.Count; i++)
                                {
                                    if (current_player.EnergyCard[i].Cost <= TARGET_LEVEL_BORDER && IsNonSkill(current_player.EnergyCard[i]))
                                    {
                                            energy_count++;
                                    }
                                }
                                // NeedNum is min(energy_count, SELECT_NUM), so it is 0 when no
                                // energy qualifies and never above 1.
                                m_EnergyToBattle.SelectCardListFlow.NeedNum = energy_count > SELECT_NUM ? SELECT_NUM : energy_count;
                                m_EnergyToBattle.SelectCardListFlow.TargetLevelBorder = TARGET_LEVEL_BORDER;
                            }
                            else
                            {
                                // 値を反映させる
                                int num = System.Math.Min(PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_ENERGY_NUM], SELECT_NUM);
                                int valid_num = 0;
                                for (int i = 0; i < num; i++)
                                {
                                    if (IsValidIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_ENERGY_INDEX + i], current_player.EnergyCard.Count))
                                    {
                                        valid_num++;
                                    }
                                }
                                m_EnergyToBattle.m_SelectNum = valid_num;
                                for (int i = 0; i < num; i++)
                                {
                                    int index = PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_ENERGY_INDEX + i];
                                    if (IsValidIndex(index, current_player.EnergyCard.Count))
                                    {
                                        m_EnergyToBattle.AddSelectIndex(index);
                                    }
                                }

                                // The drop list recorded by the acting side is replayed in order,
                                // for the count stored in SELECT_DROP_NUM.
                                int dropnum = PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_DROP_NUM];
                                for (int i = 0; i < dropnum; i++)
                                {
                                    m_EnergyToBattle.AddDropIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_DROP_INDEX + i]);
                                }
                            }
                            m_EnergyToBattle.StartFlow(is_play_player_controle, current_player, target_player);
                            m_State = STATE.ENERGY_TO_BATTLE;
                        }
                        else
                        {
                            // ログ登録
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            m_State = STATE.EXEC;
                        }
                    }
                    break;

                case STATE.ENERGY_TO_BATTLE:
                    // When the battle flow ends, the acting side records the selection and drop
                    // lists. The single log for the whole skill is sent here.
                    if (m_EnergyToBattle.UpdateFlow(phase, StateInfo, Info))
                    {
                        // 動いていたら普通にやる
                        if (is_play_player_controle)
                        {
                            // 値を反映させる
                            int num = m_EnergyToBattle.m_SelectNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_ENERGY_NUM] = num;
                            for (int i = 0; i < num; i++)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_ENERGY_INDEX + i] = m_EnergyToBattle.m_SelectIndex[i];
                            }

                            // 値を反映させる
                            int dropnum = m_EnergyToBattle.m_DropNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_DROP_NUM] = dropnum;
                            for (int i = 0; i < dropnum; i++)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0570.SELECT_DROP_INDEX + i] = m_EnergyToBattle.m_DropIndex[i];
                            }

                            // ログ登録
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        m_State = STATE.EXEC;
                    }
                    break;

                // 終了
                case STATE.EXEC:
                    // EXEC returns true on every Update until Stop returns the skill to NONE.
                    ret = true;

                    break;
            }

            return ret;
        }

        public override void Stop()
        {
            // Clears readiness and returns to NONE whatever the current state.
            IsReady = false;
            m_State = STATE.NONE;
        }

        private static bool IsValidIndex(int index, int count)
        {
            // Accepts only indexes from 0 up to count - 1.
            return index >= 0 && index < count;
        }

        public override void Reset()
        {
            Stop();
        }
    }


    ////////////////////////////////////////
    // アタック
    ////////////////////////////////////////
    public class Attack : DefaultAttack
    {

        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 5000;

        public static SkillBase Create()
        {
            Attack skill = new Attack();
            // Configures the inherited attack with draw count 1, power 5000, the LEADER target
            // type, 0, and the HAND draw type.
            skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
            return skill;
        }
    }

    ////////////////////////////////////////
    // 協力
    ////////////////////////////////////////
    public class Cooperation : DefaultCooperation
    {
        /// <summary>
        /// A draw count of 0 is passed to the inherited cooperation together with the HAND type.
        /// </summary>
        public const int DRAW_NUM = 0;

        public static SkillBase Create()
        {
            Cooperation skill = new Cooperation();
            skill.SetParam(DRAW_NUM, TYPE.HAND);
            return skill;
        }
    }
}
