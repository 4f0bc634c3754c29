/*
 * Defines two skills. The automatic skill tops the owner's energy up to three cards from the deck.
 * The activated hero skill works in the battle or defense phase: it moves a bullet with the target
 * ID into energy, raises the owner's battlefield power, and raises the cost of every card in the
 * opponent's hand. The cost raise is tracked in ExecutedList. While the state is EXEC, IsExecute
 * raises new hand cards and restores cards that have left the hand. When the current player's
 * battle phase arrives, it removes the power and cost changes and moves to END.
 */
namespace Battle.Skill_0571
{
    public class Automatic : SkillBase
    {
        // ターゲットのドロー数
        private const int TARGET_DRAW_NUM = 3;

        private enum STATE
        {
            NONE,
            DRAW_TO_ENRGY,   // エネルギーが3枚未満ならば3枚までエネルギーに置く処理
            EXEC,            // 実行
        }

        private STATE m_State;

        private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

        public static SkillBase Create()
        {
            return new Automatic();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        public override bool IsPlayEffect()
        {
            // The effect is allowed only while the deck-to-energy draw is in progress.
            return (m_State == STATE.DRAW_TO_ENRGY);
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new UnityEngine.Vector3(0f, 0f, 0f));
        }

        /// <summary>
        /// When idle, it returns true once the skill is enabled. While running, it returns true
        /// once the skill stops being enabled, which marks the end of the run.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                // 有効状態でないなら実行しない
                if (!IsEnableSkill(current_player, target_player))
                {
                    return false;
                }

                // 有効状態なら実行する
                return true;
            }
            else
            {
                // 有効状態でないなら終了
                if (!IsEnableSkill(current_player, target_player))
                {
                    return true;
                }
            }

            return false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                m_State = STATE.DRAW_TO_ENRGY;

                // Example: one energy card gives num 2, so two cards are drawn; three or more give
                // num 0 or less, and Start returns false.
                int num = TARGET_DRAW_NUM - current_player.EnergyCard.Count;
                if (num > 0)
                {
                    m_DeckDrawToEnergy.StartFlow(num);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            Stop();
            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                // ドローしたエネルギーの数
                case STATE.DRAW_TO_ENRGY:

                    // Moves to EXEC once the draw flow reports completion; EXEC then returns true
                    // on each Update until Stop.
                    if (m_DeckDrawToEnergy.UpdateFlow(phase, current_player, target_player))
                    {
                        m_State = STATE.EXEC;
                    }

                    break;


                // 終了
                case STATE.EXEC:
                    ret = true;

                    break;
            }

            return ret;
        }

        public override void Stop()
        {
            // Returns to NONE from any state; Reset does the same.
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }
    }


    ////////////////////////////////////////
    // 常時スキル
    ////////////////////////////////////////
    public class Activated : SkillBase
    {
        // 英雄指定のID
        private string TARGET_SYS_ID = "590";    // 「シャンパイン」のシステムID

        // 戦闘フェイズ時にパワーをアップさせるパラメータ
        private const int POWER_UP_PARAM = 10000;
        
        // 常時の処理による、タイムアウト時にランダム選択する枚数
        private const int SELECT_NUM = 1;

        // コストをアップさせる数
        private const int UP_COST_PARAM = 1;

        /// <summary>
        /// Stored as an int in ExecutedInfo.State; EXEC marks entries whose cost was raised and
        /// must be lowered again.
        /// </summary>
        enum EXEC_STATE
        {
            NONE,
            EXEC,
        }

        /// <summary>
        /// Slot numbers in PlayLogInfo.Param; only one bullet index slot is used because SELECT_NUM
        /// is 1.
        /// </summary>
        public enum SKILL_PARAM_0571
        {
            SELECT_BULLET_NUM           = 3,    // バレットでエネルギーに移動する枚数
            SELECT_BULLET_INDEX         = 4,    // バレットでエネルギーに移動する位置  
        }

        /// <summary>
        /// Here EXEC is the ongoing state in which the cost raise is maintained; END follows once
        /// the battle phase removes the changes.
        /// </summary>
        enum STATE
        {
            NONE,
            BULLET_TO_ENERGY_IN, // バレットをエネルギーにする処理の開始
            BULLET_TO_ENERGY,    // バレットをエネルギーにする処理
            UP_PARAM,            // パワーアップ
            EXEC,                // 実行
            END,                 // 終了
        }

        /// <summary>
        /// Any value except NONE makes IsRunning true and switches IsExecute away from the
        /// activation checks.
        /// </summary>
        STATE m_State;

        private BulletToEnergy m_BulletToEnergy = new BulletToEnergy();
        private EnergyToDrop m_EnergyToDrop = new EnergyToDrop();

        /// <summary>
        /// Saved in Start so PowerReset can lower the same battlefield from IsExecute or Reset.
        /// </summary>
        private Player m_CurrentPlayer;  // パワーダウンの為
        private Player m_TargetPlayer;   // パワーダウンの為
        private bool   m_IsPowerUp;      // パワーアップしたか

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
                return true;
            }

            return false;
        }

        // スキルの実行判定 
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Same activation checks as the idle branch of the neighbouring battle skill: phase,
            // turn side, hero position, and a bullet with TARGET_SYS_ID.
            if (m_State == STATE.NONE)
            {
                // 有効状態でないなら実行しない
                if (!IsEnableSkill(current_player, target_player))
                {
                    return SetReady(false);
                }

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
            else if (m_State == STATE.EXEC)
            {
                // Each hand card whose UID is not yet in ExecutedList gets the cost raise and is
                // recorded, so cards entering the hand after activation are raised too. Example: A
                // and B are raised in UP_PARAM, and a card C drawn later is raised on the next
                // call.
                for (int i = 0; i < target_player.HandCard.Count; i++)
                {
                    bool is_over = false;
                    for (int index = 0; index < ExecutedList.Count; index++)
                    {
                        if (target_player.HandCard[i].UID == ExecutedList[index].CardInfo.UID)
                        {
                            is_over = true;
                            break;
                        }
                    }
                    if (is_over == false)
                    {
                        target_player.HandCard[i].Cost = target_player.HandCard[i].Cost + UP_COST_PARAM;
                        target_player.HandCard[i].IsUpdateParam = true;
                        ExecutedInfo instance = new ExecutedInfo();
                        instance.CardInfo = target_player.HandCard[i];
                        instance.State = (int)EXEC_STATE.EXEC;
                        ExecutedList.Add(instance);
                    }
                }

                // Walks backwards so RemoveAt does not skip entries. A recorded card no longer in
                // the hand gets its cost lowered and its entry removed.
                for (int i = ExecutedList.Count - 1; i >= 0; i--)
                {
                    ExecutedInfo info = ExecutedList[i];
                    if (info.State == (int)EXEC_STATE.EXEC)
                    {
                        if (info.CardInfo.Position != CardInfo.POSITION.HAND)
                        {
                            info.CardInfo.Cost = info.CardInfo.Cost - UP_COST_PARAM;
                            info.CardInfo.IsUpdateParam = true;
                            ExecutedList.RemoveAt(i);
                        }
                    }
                }

                // 動いている最中にする処理
                if (IsCurrentBattlePhase(state_info, current_player, null))
                {
                    PowerReset();
                    CostReset();
                    m_State = STATE.END;
                }
            }

            // 終了した瞬間
            if (m_State == STATE.END)
            {
                // エンドフェイズになり次第終了
                if (IsEndTurn(state_info))
                {
                    return true;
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

            // Only an idle skill starts: the power flag is cleared, the log is kept for replay,
            // and readiness is dropped.
            if (m_State == STATE.NONE)
            {
                m_IsPowerUp = false;

                PlayLogInfo = log;
                m_State = STATE.BULLET_TO_ENERGY_IN;
                SetReady(false);

                return true;
            }

            Stop();
            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                // バレットをエネルギーにする処理
                case STATE.BULLET_TO_ENERGY_IN:
                    m_BulletToEnergy.TypeClear();
                    {
                        bool is_play_player_controle = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        // The acting player picks one bullet with the target ID. Otherwise the
                        // logged count is capped at SELECT_NUM, and invalid indexes are skipped.
                        if (is_play_player_controle)
                        {
                            m_BulletToEnergy.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                            m_BulletToEnergy.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
                            m_BulletToEnergy.SelectCardListFlow.NeedNum = SELECT_NUM;
                            m_BulletToEnergy.SelectCardListFlow.AddTargetID(TARGET_SYS_ID);
                        }
                        else
                        {
                            int num = System.Math.Min(PlayLogInfo.Param[(int)SKILL_PARAM_0571.SELECT_BULLET_NUM], SELECT_NUM);
                            int valid_num = 0;
                            for (int i = 0; i < num; i++)
                            {
                                if (IsValidIndex(PlayLogInfo.Param[(int)SKILL_PARAM_0571.SELECT_BULLET_INDEX + i], current_player.BulletCard.Count))
                                {
                                    valid_num++;
                                }
                            }
                            m_BulletToEnergy.m_SelectNum = valid_num;
                            for (int i = 0; i < num; i++)
                            {
                                int index = PlayLogInfo.Param[(int)SKILL_PARAM_0571.SELECT_BULLET_INDEX + i];
                                if (IsValidIndex(index, current_player.BulletCard.Count))
                                {
                                    m_BulletToEnergy.AddSelectIndex(index);
                                }
                            }
                        }
                        m_BulletToEnergy.StartFlow(is_play_player_controle, current_player, target_player, SelectCardToEnergy.TYPE.DEFAULT);
                    }
                    m_State = STATE.BULLET_TO_ENERGY;
                    break;

                case STATE.BULLET_TO_ENERGY:
                    // When the bullet flow ends, the acting side writes the count and index into
                    // slots 3 and 4.
                    if (m_BulletToEnergy.UpdateFlow(phase, StateInfo, Info))
                    {
                        bool is_play_player_controle = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        if (is_play_player_controle)
                        {
                            int num = m_BulletToEnergy.m_SelectNum;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0571.SELECT_BULLET_NUM] = num;
                            for (int i = 0; i < num; i++)
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0571.SELECT_BULLET_INDEX + i] = m_BulletToEnergy.m_SelectIndex[i];
                            }
                        }
                        m_State = STATE.UP_PARAM;
                    }
                    break;

                // パワーアップ
                case STATE.UP_PARAM:
                    // 自分の戦場カードのパワーアップ
                    BattleFieldPowerUp(StateInfo, current_player, target_player, POWER_UP_PARAM);
                    // Set right after the raise, so PowerReset knows there is a bonus to remove.
                    m_IsPowerUp = true;

                    // 相手の手札のコストをアップさせる
                    for (int i = 0; i < target_player.HandCard.Count; i++)
                    {
                        target_player.HandCard[i].Cost = target_player.HandCard[i].Cost + UP_COST_PARAM;
                        target_player.HandCard[i].IsUpdateParam = true;
                        ExecutedInfo info = new ExecutedInfo();
                        info.CardInfo = target_player.HandCard[i];
                        info.State = (int)EXEC_STATE.EXEC;
                        ExecutedList.Add(info);
                    }

                    {
                        bool is_play_player_controle = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        // ログ登録
                        if (is_play_player_controle)
                        {
                            // The log is sent after both changes, covering only the bullet choice.
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                    }

                    // Enters EXEC, where IsExecute keeps the hand costs raised until the battle
                    // phase.
                    m_State = STATE.EXEC;

                    break;

                // 終了
                case STATE.EXEC:
                    // フェード中なら待つ
                    if (!Field.Instance.m_FieldUI.IsFadeActive())
                    {
                        ret = true;
                    }
                    break;
            }

            return ret;
        }

        public override void Stop()
        {
            // Only END is turned back to NONE; in EXEC the skill keeps running.
            switch (m_State)
            {
                case STATE.END:
                    // 終了
                    m_State = STATE.NONE;
                    break;
            }
        }

        public override void Reset()
        {
            // Removes the power bonus and forces NONE from any state.
            PowerReset();
            m_State = STATE.NONE;
        }

        // パワーダウン
        private void PowerReset()
        {
            // Uses the players saved in Start and clears the flag, so the power is lowered at most
            // once.
            if (m_IsPowerUp)
            {
                BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM);
                m_IsPowerUp = false;
            }
        }

        private static bool IsValidIndex(int index, int count)
        {
            // Accepts only indexes from 0 up to count - 1.
            return index >= 0 && index < count;
        }

        private void CostReset()
        {
            // Lowers the cost of every EXEC entry, including cards no longer in the hand, then
            // empties the list so no entry is lowered twice.
            for (int index = 0; index < ExecutedList.Count; index++)
            {
                if (ExecutedList[index].State == (int)EXEC_STATE.EXEC)
                {
                    ExecutedList[index].CardInfo.Cost -= UP_COST_PARAM;
                    ExecutedList[index].CardInfo.IsUpdateParam = true;
                }
            }
            ExecutedList.Clear();
        }
    }

    public class ResetCoop : DefaultResetCoop
    {
        /// <summary>
        /// Adds only a factory; the reset behaviour comes from DefaultResetCoop.
        /// </summary>
        public static SkillBase Create()
        {
            return new ResetCoop();
        }
    }
}
