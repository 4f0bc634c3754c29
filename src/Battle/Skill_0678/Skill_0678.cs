/*
 * Defines a battle-phase activated skill and a barricade for one card. Activated runs as a state
 * machine driven by repeated Update calls. IsExecute requires the battle or defense phase, the
 * right turn, this card in the character area and at least two owner energy cards, and Start moves
 * it to IN. Update then has the owner drop exactly two energy cards. If the opponent has any
 * energy, the opponent drops up to two of theirs. Last, the card is returned to active when a
 * matching energy card exists and the card is in REST. On the deciding client, choices are written
 * into PlayLogInfo.Param and logged; elsewhere they are read back from the log.
 */
using System.Xml.Serialization;
using LitJson;
using System;
using System.Linq;

namespace Battle.Skill_0678
{
    public class Activated : SkillBase
    {
        /// <summary>
        /// Exact number of own energy cards dropped; it is also the minimum the owner must hold for
        /// IsExecute to pass.
        /// </summary>
        private const int SELECT_ENERGY_NUM = 2;
        /// <summary>
        /// Upper bound on the opponent's drop; GetSelectAbleNum lowers it to the opponent's energy
        /// count when that is smaller.
        /// </summary>
        private const int SELECT_ENEMY_ENERGY_NUM = 2;

        /// <summary>
        /// Slots of PlayLogInfo.Param, numbered 3 to 9: own count 3, own indices 4 and 5, opponent
        /// count 6, opponent indices 7 and 8, random flag 9. Index slots are consecutive so the
        /// loops can address INDEX_1 + i.
        /// </summary>
        public enum SKILL_PARAM_0671 : int
        {
            SELECT_ENERGY_NUM = 3,
            SELECT_ENERGY_INDEX_1,
            SELECT_ENERGY_INDEX_2,

            SELECT_ENEMY_ENERGY_NUM,
            SELECT_ENEMY_ENERGY_INDEX_1,
            SELECT_ENEMY_ENERGY_INDEX_2,

            USED_RANDOM,
        }

        /// <summary>
        /// Update runs these in order: IN starts the own drop and ENERGY_TO_DROP runs it.
        /// CONNECT_WAITING or ENEMY_ENERGY_TO_DROP handles the opponent's pick, and TIME_OUT_AFTER
        /// marks that a random pick was forced. OWN_ACTIVE_IN and OWN_ACTIVE restore this card, and
        /// END reports completion.
        /// </summary>
        private enum STATE
        {
            NONE = 0,

            IN,
            ENERGY_TO_DROP,

            CONNECT_WAITING,

            ENEMY_ENERGY_TO_DROP,
            TIME_OUT_AFTER,

            OWN_ACTIVE_IN,
            OWN_ACTIVE,

            END,
        }

        /// <summary>
        /// Value stored in the USED_RANDOM slot; YES (1) means the opponent's pick was made
        /// randomly after their clock ran out.
        /// </summary>
        public enum USED_RANDOM : int
        {
            NO = 0,
            YES,
        }

        /// <summary>
        /// NONE means idle; any other value makes IsRunning true and sends IsExecute into its
        /// end-of-turn branch.
        /// </summary>
        private STATE m_State;

        private EnergyToDrop m_EnergyToDrop = new EnergyToDrop();
        /// <summary>
        /// Separate flow object for the opponent's drop, so its selected indices are kept apart
        /// from the owner's.
        /// </summary>
        private EnergyToDrop m_EnemyEnergyToDrop = new EnergyToDrop();
        /// <summary>
        /// Flow that returns this card to active in the final step.
        /// </summary>
        private BattleToActive m_BattleToActive = new BattleToActive();

        // 生成
        public new static SkillBase Create()
        {
            return new Activated();
        }


        //---------------------------------------------
        // スキル毎の共通処理

        // スキル種別の取得
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_BATTLE;
        }

        // スキル発動エフェクトの再生
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot());
        }

        // スキル発動演出の再生可能判定
        public override bool IsPlayEffect()
        {
            return false;
        }

        // スキル動作実行中か判定
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE)
            {
                return true;
            }

            return false;
        }

        // スキル動作開始判定
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Idle: each failing check clears the ready flag through SetReady(false) and returns
            // that result; only passing every check sets it ready.
            if (m_State == STATE.NONE)
            {
                // 設置状態でないなら失敗
                if (IsEnableSkill(current_player, target_player) == false)
                {
                    return SetReady(false);
                }

                // バトルフェイズではないなら失敗
                if (state_info.Phase != StateInfo.PHASE.BATTLE &&
                    state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    return SetReady(false);
                }

                // カレントプレイヤーではないなら失敗
                if (state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    if (IsCurrentTurn(state_info, current_player) == false)
                    {
                        return SetReady(false);
                    }
                }
                else
                {
                    if (IsCurrentTurn(state_info, target_player) == false)
                    {
                        return SetReady(false);
                    }
                }

                // キャラ置き場にないなら失敗
                if (this.Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return SetReady(false);
                }

                // エネルギー置き場のカードが２枚未満なら失敗
                if (current_player.EnergyCard.Count < SELECT_ENERGY_NUM)
                {
                    // Having at least SELECT_ENERGY_NUM cards lets the owner meet the NUM_NEED
                    // count set in IN.
                    return SetReady(false);
                }

                return SetReady(true);
            }
            else
            {
                // ターン終了時か
                if (IsEndTurn(state_info) == true)
                {
                    // While running, this returns true at turn end; Start called in that state
                    // then calls Stop and returns false, putting the skill back to NONE.
                    return true;
                }
            }

            return SetReady(false);

        }


        // スキル動作開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                // Kept so later steps can fill its Param slots or, when replaying, read them.
                this.PlayLogInfo = log;

                m_State = STATE.IN;
                // The ready flag is cleared once the skill has begun.
                SetReady(false);
                return true;
            }
            else
            {
                Stop();
                return false;
            }
        }

        // スキル動作更新
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
            case STATE.IN:
                // エネルギー置き場のカードを選択してドロップに置く
                {
                    m_EnergyToDrop.TypeClear();

                    // When IsPlayPlayerLog is true, the player selects interactively; otherwise
                    // the count and indices come from the logged Param slots.
                    bool is_input = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                    if (is_input == true)
                    {
                        m_EnergyToDrop.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                        m_EnergyToDrop.SelectCardListFlow.NeedNum = SELECT_ENERGY_NUM;
                    }
                    else
                    {
                        // Replay: for example, a logged count of 2 reads indices from slots 4 and
                        // 5.
                        int select_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0671.SELECT_ENERGY_NUM];
                        m_EnergyToDrop.m_SelectNum = select_num;
                        for (int i = 0; i < select_num; ++i)
                        {
                            m_EnergyToDrop.AddSelectIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_0671.SELECT_ENERGY_INDEX_1 + i]);
                        }
                    }

                    m_EnergyToDrop.StartFlow(is_input, current_player, target_player);

                    m_State = STATE.ENERGY_TO_DROP;
                }
                break;

            case STATE.ENERGY_TO_DROP:
                // UpdateFlow returns true once the drop is finished; until then Update returns
                // false and is called again.
                if (m_EnergyToDrop.UpdateFlow(phase, StateInfo, Info) == true)
                {
                    // ログに登録
                    bool is_input = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                    if (is_input == true)
                    {
                        // Writes count and indices to the same slots the replay branch reads, then
                        // adds the record to the log.
                        int select_num = m_EnergyToDrop.m_SelectNum;
                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0671.SELECT_ENERGY_NUM] = select_num;
                        for (int i = 0; i < select_num; ++i)
                        {
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0671.SELECT_ENERGY_INDEX_1 + i] = m_EnergyToDrop.m_SelectIndex[i];
                        }

                        PlayLog.Instance.AddLog(this.PlayLogInfo);
                    }

                    // 相手のエネルギー置き場にカードがあったら次へ
                    if (target_player.EnergyCard.Count > 0)
                    {
                        // Hands the selection to the opponent; paired with OpponentSelectEnd once
                        // the opponent's drop completes.
                        OpponentSelectIn(current_player, target_player, false);

                        // リセットすると事前に入れたプレイログが消える
                        this.PlayLogInfo = null;

                        m_EnemyEnergyToDrop.TypeClear();

                        // ２人プレイ時はここ以降はログから全て決定される
                        if (is_input == true)
                        {
                            // The activating client now waits for the opponent's decision to
                            // arrive as a log record.
                            m_State = STATE.CONNECT_WAITING;
                        }
                        else
                        {
                            // The client that replayed the owner's pick lets the opponent choose
                            // here, interactively, into a fresh SKILL record.
                            this.PlayLogInfo = new PlayLogInfo(StateInfo);
                            this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                            m_EnemyEnergyToDrop.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                            // min(opponent energy, 2): one energy card gives 1, five give 2.
                            m_EnemyEnergyToDrop.SelectCardListFlow.NeedNum = GetSelectAbleNum(target_player);
                            // Players are passed swapped so the flow acts on the opponent's
                            // energy.
                            m_EnemyEnergyToDrop.StartFlow(true, target_player, current_player);

                            m_State = STATE.ENEMY_ENERGY_TO_DROP;
                        }
                    }
                    else
                    {
                        m_State = STATE.OWN_ACTIVE_IN;
                    }
                }
                break;

            case STATE.ENEMY_ENERGY_TO_DROP:
            case STATE.TIME_OUT_AFTER:
                {
                    // 時間切れになった場合の処理を行うかの判定
                    if (m_State != STATE.TIME_OUT_AFTER &&
                        ChessClock.Instance.IsTimeOut(target_player.HeroCard.PlayerType) == true &&
                        PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) == true)
                    {
                        // 適当に設置する処理
                        int[] select_list = RandomSelectIndex(target_player.EnergyCard.Count, GetSelectAbleNum(target_player));
                        m_EnemyEnergyToDrop.SelectCardListFlow.SelectCardClear();
                        for (int i = 0; i < GetSelectAbleNum(target_player); ++i)
                        {
                            m_EnemyEnergyToDrop.SelectCardListFlow.SetRandomCard(target_player.EnergyCard[select_list[i]].Card);
                        }

                        // Marks in the log that the opponent's choice was random.
                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0671.USED_RANDOM] = 1;

                        m_EnemyEnergyToDrop.SelectCardListFlow.RandomCardSetFinish();

                        m_State = STATE.TIME_OUT_AFTER;
                    }

                    // Both states keep running the opponent's flow until it reports completion.
                    if (m_EnemyEnergyToDrop.UpdateFlow(phase, StateInfo, Info) == true)
                    {
                        OpponentSelectEnd(current_player, target_player);

                        // ログに登録
                        bool is_input = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                        // Only the deciding client writes the opponent's count and indices into
                        // slots 6 to 8 and logs them.
                        if (is_input == true)
                        {
                            int select_num = m_EnemyEnergyToDrop.m_SelectNum;
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0671.SELECT_ENEMY_ENERGY_NUM] = select_num;
                            for (int i = 0; i < select_num; ++i)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0671.SELECT_ENEMY_ENERGY_INDEX_1 + i] = m_EnemyEnergyToDrop.m_SelectIndex[i];
                            }

                            PlayLog.Instance.AddLog(this.PlayLogInfo);
                        }

                        m_State = STATE.OWN_ACTIVE_IN;
                    }
                }
                break;

            case STATE.CONNECT_WAITING:
                {
                    // プレイログにプレイヤーが選択・決定するまで待つログを追加（１人プレイ）
                    if (Setting.Instance.m_IsPvp == false)
                    {
                        PlayLogInfo log = new PlayLogInfo(this.StateInfo.Clone());
                        log.LogStateInfo.PlayPlayerID = target_player.Info.ID;
                        log.LogType = PlayLogInfo.TYPE.SKILL;
                        log.Param[(int)SKILL_PARAM_0671.SELECT_ENERGY_NUM] = 0;
                        PlayLog.Instance.AddLog(log);
                    }

                    // The opponent's clock is started only when stopped, since this block repeats
                    // on every Update until a record arrives.
                    if (ChessClock.Instance.IsStop() == true)
                    {
                        ChessClock.Instance.CountStart(target_player.HeroCard.PlayerType);
                    }

                    // GetLog returns null until a record is available; Update then returns false
                    // and polls again.
                    PlayLogInfo play_log = PlayLog.Instance.GetLog();

                    if (play_log != null)
                    {
                        ChessClock.Instance.StopTime();

                        // A SKILL record carries the opponent's choice; any other type goes to the
                        // phase's common handling and the wait continues.
                        if (play_log.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            this.PlayLogInfo = play_log;

                            if (this.PlayLogInfo.Param[(int)SKILL_PARAM_0671.USED_RANDOM] == (int)USED_RANDOM.YES)
                            {
                                // 適当に設置する処理
                                int[] select_list = RandomSelectIndex(target_player.EnergyCard.Count, GetSelectAbleNum(target_player));
                            }

                            // Replays the opponent's logged count and indices with is_input false.
                            int select_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0671.SELECT_ENEMY_ENERGY_NUM];
                            m_EnemyEnergyToDrop.m_SelectNum = select_num;
                            for (int i = 0; i < select_num; ++i)
                            {
                                m_EnemyEnergyToDrop.AddSelectIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_0671.SELECT_ENEMY_ENERGY_INDEX_1 + i]);
                            }

                            m_EnemyEnergyToDrop.StartFlow(false, target_player, current_player);

                            m_State = STATE.ENEMY_ENERGY_TO_DROP;
                        }
                        else
                        {
                            phase.CommonPlayLogSetting(play_log);
                        }
                    }
                }
                break;

            case STATE.OWN_ACTIVE_IN:
                {
                    // Restoring needs both a matching energy card and this card being in REST;
                    // otherwise the skill goes straight to END.
                    if (IsExistGohan(current_player) == true && this.Card.Info.IsState(CardInfo.STATE.REST) == true)
                    {
                        // BattleToActive finds this card by its index in the owner's character
                        // area.
                        m_BattleToActive.m_SelectCharaIndex = current_player.CharacterCard.IndexOf(this.Card.Info);
                        m_BattleToActive.StartFlow(false, false);

                        m_State = STATE.OWN_ACTIVE;
                    }
                    else
                    {
                        m_State = STATE.END;
                    }
                }
                break;

            case STATE.OWN_ACTIVE:
                {
                    if (m_BattleToActive.UpdateFlow(this.Card.Info, current_player, target_player) == true)
                    {
                        m_State = STATE.END;
                    }
                }
                break;

            case STATE.END:
                // m_State is left at END here; only Stop or Reset return it to NONE.
                is_end = true;
                break;
            }

            return is_end;
        }

        // スキル動作終了
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        // リセット
        public override void Reset()
        {
            m_State = STATE.NONE;
        }

        //--------------------------------------

        private int GetSelectAbleNum(Player target_player)
        {
            // Smaller of the opponent's energy count and 2, so an empty area gives 0, one card
            // gives 1.
            return (target_player.EnergyCard.Count < SELECT_ENEMY_ENERGY_NUM) ? target_player.EnergyCard.Count : SELECT_ENEMY_ENERGY_NUM;
        }

        /// <summary>
        /// Returns true on the first owner energy card whose character matches the name literal,
        /// and false for an empty area or no match.
        /// </summary>
        private bool IsExistGohan(Player current_player)
        {
            for (int i = 0; i < current_player.EnergyCard.Count; ++i)
            {
                if (CardTable.IsContainChar(current_player.EnergyCard[i].CharaID, "孫悟飯", null) == true)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Same setup as the barricade in Skill_0677: the default barricade with parameter 1.
    /// </summary>
    public class Barricade : DefaultBarricade
    {
        public Barricade()
            : base()
        {
        }

        public new static SkillBase Create()
        {
            Barricade skill = new Barricade();
            skill.SetParam(1);
            return skill;
        }
    }
}
