/*
 * Once-per-turn extra skill, usable in the owner's main phase from the hand or extra area. It
 * returns two specific characters from the drop zone to the deck, then lets the player put up to
 * one target character from the deck onto the battle field. IsExecute gates activation and, at
 * turn end, clears the ban entry that RegisterBanSkill adds in EXEC. Start sends the active turn
 * player straight into selection and the other side into CONNECT_WAITING, where that side polls
 * PlayLog for the acting side's SKILL log and then replays the same stages. The picks travel
 * through the SKILL_PARAM_0665 slots of PlayLogInfo.Param.
 */
using Battle;

/// <summary>
/// ■起[ドロップに孫悟空、ベジータがいれば使用できる]（１回）：
/// 自分のメインフェイズ、手札かエクストラにあるとき使用できる。
/// ドロップにある孫悟空、ベジータを２枚選び、デッキに戻す。
/// デッキにあるゴジータを１枚まで選び、バトル場に出す。
/// </summary>
namespace Battle.Skill_0665
{
    public class ExtraActivated : SkillBase
    {
        /// <summary>
        /// Param slots: the two drop picks go in 3 and 4, the deck pick count and index from 5, and
        /// the battle-field discard count and indexes from 7.
        /// </summary>
        public enum SKILL_PARAM_0665
        {
            SELECT_DROP_INDEX_1  = 3,                                   //ドロップからデッキへ
            SELECT_DROP_INDEX_2 = 4,                                   //ドロップからデッキへ
            SELECT_DECK_NUM = 5,                                      //デッキからの選択数
            SELECT_DECK_INDEX = 6,                               //デッキからの選択index
            SELECT_BATTLE_DROP_NUM = 7,                                      //バトルから捨てる選択数
            SELECT_BATTLE_DROP_INDEX = 8,                               //バトルから捨てるindex
        };

        private enum STATE
        {
            NONE = 0,            //不使用
            DROP_TO_DECK_IN,            //ドロップをデッキに
            DROP_TO_DECK,            
            DECK_TO_BATTLE_IN,            //デッキからをバトルに
            DECK_TO_BATTLE,
            CONNECT_WAITING,            //待機
            EXEC,

        };
        /// <summary>
        /// NONE is idle; any other value makes IsRunning true and IsExecute report not ready.
        /// </summary>
        private STATE m_State;

        /// <summary>
        /// Exact number of drop-zone cards returned; the replay branch always reads two index
        /// slots.
        /// </summary>
        private const int SELECT_NUM = 2;
        /// <summary>
        /// Every listed ID must be in the drop zone for activation, and each is added to the
        /// selection filter with a count of 1.
        /// </summary>
        readonly string[] TARGET_DROP_CHARA_ID = { "孫悟空", "ベジータ"};
        readonly string TARGET_DECK_CHARA_ID = "ゴジータ";
        /// <summary>
        /// At most this many deck cards can be picked; the replayed count is clamped to this value.
        /// </summary>
        private const int SELECT_DECK_NUM = 1;


        DropToDeck m_DropToDeck = new DropToDeck();
        DeckToBattle m_DeckToBattle = new DeckToBattle();

        //エクストラ追加
        public static SkillBase Create()
        {
            return new ExtraActivated();
        }

        //スキルの種類を返す
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.EXTRA;
        }

        //スキルが発動するときのエフェクトを再生
        public override void PlaySkillEffect()
        {
            //使用したメッセージ＆パーティクルを再生
            EffectManager.Instance.Play(
                EffectManager.EFFECT.SKILL_EXEC,
                this.Card.gameObject,
                this.Card.GetCardEffectRot(),
                0.0f
                );
        }
        //エフェクト再生チェック
        public override bool IsPlayEffect()
        {

            return false;
        }
        //return true:実行中
        public override bool IsRunning(Player current_player,Player target_player)
        {

            if (m_State != STATE.NONE)
            {

                return true;
            }

            return false;
        }

        //return true:実行できる
        //return false:実行しない
        public override bool IsExecute(StateInfo state_info,Player current_player, Player target_player)
        {
            // Turn end lifts the lock set in EXEC and cancels any run in progress; this check
            // comes before the idle check so it applies in every state.
            if (this.IsExistBanSkill(current_player) && IsEndTurn(state_info))
            {
                this.DeleteBanSkill(current_player);
                Stop();
                return SetReady(false);
            }

            if (m_State == STATE.NONE)
            {
                if (!IsEnableSkill(current_player,target_player))
                {
                    return SetReady(false);
                }


                //自分のメインフェイズのターン
                if (!IsCurrentTurn(state_info, current_player))
                {
                    return SetReady(false);
                }

             //メインフェイズ
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady(false);
                }

                //手札かエクストラにいること
                if (Info.Position != CardInfo.POSITION.HAND && Info.Position != CardInfo.POSITION.EXTRA)
                {
                    return SetReady(false);
                }


                //はがせないスキルがあるかどうか（封印系スキルなので、封印自体にも効く。先にcheck
                if (IsExistBanSkill(current_player))
                {
                    return SetReady(false);
                }

                //ドロップにキャラが２人いない
                if (!IsTargetInDrop(current_player))
                {
                    return SetReady(false);
                }
                return SetReady(true);
            }
            // While a run is in progress the skill never reports ready.
            return SetReady(false);
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {

            if (m_State == STATE.NONE)
            {

                // Only the active turn player starts picking; the other side waits for that
                // player's log.
                m_State = IsActiveTurnPlayer(this.StateInfo,current_player) ? STATE.DROP_TO_DECK_IN : STATE.CONNECT_WAITING;

                //・起動型スキル発動時に必ず設定
                SetReady(false);

                return true;
            }
            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                case STATE.DROP_TO_DECK_IN:
                    m_DropToDeck.TypeClear();
                    // Here the turn player decides who picks; the later stages ask PlayLog
                    // instead.
                    bool is_send_1 = IsActiveTurnPlayer(this.StateInfo, current_player);
                    if (is_send_1) { 

                    // Start ignores its log argument, so the acting side builds a new SKILL log
                    // here.
                    this.PlayLogInfo = new PlayLogInfo(this.StateInfo);

                    //２枚選ぶ
                    this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                    // Exactly SELECT_NUM cards must be chosen, filtered to the listed character
                    // IDs.
                    m_DropToDeck.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                    m_DropToDeck.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                    m_DropToDeck.SelectCardListFlow.NeedNum = SELECT_NUM;

                        for (int i = 0; i < TARGET_DROP_CHARA_ID.Length; i++)
                        {
                            m_DropToDeck.SelectCardListFlow.AddTargetCharaID(TARGET_DROP_CHARA_ID[i], 1);
                        }
                    }
                    else
                    {
                        // Replay side: always two indexes, taken from slots 3 and 4 of the
                        // received log.
                        m_DropToDeck.m_SelectNum = SELECT_NUM;
                        for (int i = 0; i < SELECT_NUM; i++)
                        {

                            int select_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0665.SELECT_DROP_INDEX_1 + i];
                            m_DropToDeck.AddSelectIndex(select_index);
                        }

                    }
                    m_DropToDeck.StartFlow(is_send_1, current_player, target_player, string.Empty);
                    m_State = STATE.DROP_TO_DECK;
                    break;

                case STATE.DROP_TO_DECK:
                    if( m_DropToDeck.UpdateFlow(phase, this.StateInfo, this.Card.Info, false))
                    {
                        // Record the two drop picks; the log is sent only after the deck stage.
                        bool is_send = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                        if (is_send) {

                            for (int i = 0; i < SELECT_NUM; i++)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0665.SELECT_DROP_INDEX_1 + i] = m_DropToDeck.m_SelectIndex[i];
                            }
                        }
                        m_State = STATE.DECK_TO_BATTLE_IN;
                    }
                    break;

                case STATE.DECK_TO_BATTLE_IN:
                    m_DeckToBattle.TypeClear();
                    bool is_send_2 = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                    if (is_send_2)
                    {

                        //１枚選ぶ
                        m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                        m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                        // MinNum 0 makes the deck pick optional, so the player may take nothing.
                        m_DeckToBattle.SelectCardListFlow.MinNum = 0;
                        m_DeckToBattle.SelectCardListFlow.MaxNum = SELECT_DECK_NUM;

                        m_DeckToBattle.SelectCardListFlow.AddTargetCharaID(TARGET_DECK_CHARA_ID, 1);
                    }
                    else
                    {
                        // Clamp the replayed count into 0..1, so at most one index slot is read.
                        int num = System.Math.Max(0, System.Math.Min(SELECT_DECK_NUM, this.PlayLogInfo.Param[(int)SKILL_PARAM_0665.SELECT_DECK_NUM]));
                        m_DeckToBattle.m_SelectNum = num;
                        for (int i = 0; i < num; i++)
                        {

                            int select_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0665.SELECT_DECK_INDEX + i];
                            m_DeckToBattle.AddSelectIndex(select_index);
                        }
                        // Discard indexes recorded by the acting side's flow are replayed as well,
                        // using the count as sent.
                        int drop_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0665.SELECT_BATTLE_DROP_NUM];
                        for (int i = 0; i < drop_num; i++)
                        {

                            int select_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0665.SELECT_BATTLE_DROP_INDEX + i];
                            m_DeckToBattle.AddDropIndex(select_index);
                        }

                    }

                    m_DeckToBattle.StartFlow(is_send_2, current_player, target_player);
                    m_State = STATE.DECK_TO_BATTLE;
                    break;

                case STATE.DECK_TO_BATTLE:
                    if (m_DeckToBattle.UpdateFlow(phase, this.StateInfo,this.Card.Info))
                    {
                        bool is_send = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                        if(is_send)
                        {
                            // Write the deck picks and the discards the flow made, then send the
                            // whole log with a single AddLog.
                            int num = m_DeckToBattle.m_SelectNum;
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0665.SELECT_DECK_NUM] = num;
                            for (int i = 0; i < num; i++)
                            {
                                int select_index = m_DeckToBattle.m_SelectIndex[i];
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0665.SELECT_DECK_INDEX + i] = select_index;

                            }

                            int drop_num = m_DeckToBattle.m_DropNum;
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0665.SELECT_BATTLE_DROP_NUM] = drop_num;
                            for (int i = 0; i < drop_num; i++)
                            {
                                int select_index = m_DeckToBattle.m_DropIndex[i];
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0665.SELECT_BATTLE_DROP_INDEX + i] = select_index;
                            }

                            PlayLog.Instance.AddLog(this.PlayLogInfo);

                        }


                        m_State = STATE.EXEC;
                    }
                    break;
                case STATE.CONNECT_WAITING:
                    //対戦モードでなければ
                    if (!Setting.Instance.m_IsPvp)
                    {
                        //・起動型スキル発動時に必ず設定
                        PlayLogInfo info = new PlayLogInfo(this.StateInfo.Clone());
                        info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        info.LogType = PlayLogInfo.TYPE.SKILL;
                    }


                    //持ち時間のカウント開始
                    if (ChessClock.Instance.IsStop())
                    {
                        // Start the clock only if it is stopped, so repeated Updates in this state
                        // do not restart it.
                        ChessClock.Instance.CountStart(current_player.HeroCard.PlayerType);
                    }

                    //通信受け取り
                    PlayLogInfo load_log = PlayLog.Instance.GetLog();
                    // With no log yet, the state stays CONNECT_WAITING and polls again on the next
                    // Update.
                    if (load_log != null)
                    {
                        ChessClock.Instance.StopTime();

                        // A SKILL log carries this skill's picks and starts the replay; any other
                        // log type goes to the phase's common handling.
                        if (load_log.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            //一致した場合、抜け出す
                            this.PlayLogInfo = load_log;
                            m_State = STATE.DROP_TO_DECK_IN;
                        }
                        else
                        {

                            phase.CommonPlayLogSetting(load_log);
                        }
                    }
                    break;


                case STATE.EXEC:
                    // Lock further uses until IsExecute sees the turn end; the state stays EXEC,
                    // so IsRunning remains true until Stop or Reset.
                    this.RegisterBanSkill(current_player);
                    ret = true;

                    break;
            }
            return ret;
        }
        public override void Stop()
        {
            m_State = STATE.NONE;
        }
        public override void Reset()
        {
            Stop();
        }
        //条件を満たすキャラがドロップにいるかチェック
        private bool IsTargetInDrop(Player player)
        {
            // Every listed ID must be found; one missing ID makes activation unavailable.
            for (int i = 0; i < TARGET_DROP_CHARA_ID.Length; i++)
            {
                if (!IsCharaInDrop(player, TARGET_DROP_CHARA_ID[i]))
                {
                    return false;
                }
            }
            return true;

        }
        //指定キャラがドロップにいるかチェック
        private bool IsCharaInDrop(Player player,string chara_id ) {
            for (int i = 0; i < player.DropCard.Count; i++)
            {
                // Stops at the first drop card that CardTable.IsContainChar matches to the
                // requested ID.
                if (CardTable.IsContainChar(player.DropCard[i].CharaID, chara_id, null))
                {
                    return true;
                }
            }
            return false;
        }
    }

}
