/*
 * Runs an activated main-phase skill: while its card is in the HERO position and the hand is not
 * empty, it discards one hand card and then returns up to one drop-pile card to the hand.
 * IsExecute arms it, Start only enters FADE, and Update drives the rest one state per call. The
 * local player discards through HandToDrop and then picks from a drop-pile list filtered by
 * feature and non-skill type. Those positions go into PlayLogInfo.Param and one log entry. Other
 * runs read the positions back in CONNECT_WAITING and replay the move.
 */
using System;

namespace Battle.Skill_0482
{
    /// <summary>
    /// IsRunning stays true from a successful Start until Stop. In EXEC, Update returns true on
    /// every call but leaves m_State there.
    /// </summary>
    public class Activated : SkillBase
    {
        //--------------------------------------------------------------------
        /**
         * @brief       ステート
         */
        private enum STATE
        {
            /// <summary>
            /// NONE means idle. IsExecute and Start treat every other value as an activation
            /// already in progress.
            /// </summary>
            NONE = 0,
            FADE,                                   // フェードイン
            HAND_DROP,                              // 手札を捨てる
            SELECT,                                 // 対象選択
            SELECT_OUT,                             // 対象選択終了
            CONNECT_WAITING,                        // 通信待機
            FOCUS_UP,
            /// <summary>
            /// Update has no case for this state. It is left only when the move tween set in
            /// FOCUS_UP completes and its callback sets HAND_MOVE.
            /// </summary>
            FOCUS_WAIT,
            HAND_MOVE,                              // 手札に移動
            MOVE_WAIT,                              // 移動待ち
            EXEC,                                   
        };

        //--------------------------------------------------------------------
        /**
         * @brief       発動時必要なパラメータ
         */
        private enum SKILL_PARAM_0260
        {
            /// <summary>
            /// Slot 3 holds the discarded hand position, slot 4 the number of drop cards picked,
            /// and slot 5 onward one drop position per pick. With SELECT_NUM 1, only slot 5 is
            /// used.
            /// </summary>
            SELECT_HAND_INDEX = 3,      // 手札選択
            SELECT_NUM = 4,             // 選択枚数
            SELECT_CHARACTER_INDEX = 5, // 選択したドロップ
        };
        /// <summary>
        /// Minimum hand size for activation. The discard itself goes through HandToDrop.
        /// </summary>
        private const int DROP_NUM = 1;
        /// <summary>
        /// Upper bound on cards returned. It sizes m_SelectCard and caps both the list's NeedNum
        /// and the count read back from the log.
        /// </summary>
        private const int SELECT_NUM = 1;

        //--------------------------------------------------------------------
        /**
         * @brief       ローカル変数
         */
        private STATE m_State           = STATE.NONE;
        /// <summary>
        /// Refreshed on every IsExecute call, before any condition is checked.
        /// </summary>
        private StateInfo m_StateInfo;              // ステート情報
        private int m_ExecTurn;
        /// <summary>
        /// Number of valid entries in m_SelectCard. FOCUS_UP and HAND_MOVE loop only that far.
        /// </summary>
        private int m_SelectNum;                     // 選択枚数
        /// <summary>
        /// Entries past m_SelectNum are not cleared between runs and are never read.
        /// </summary>
        private Card[] m_SelectCard     = new Card[SELECT_NUM];
        private HandToDrop m_HandToDrop = new HandToDrop(); 

        //--------------------------------------------------------------------
        /**
         * @brief       コンストラクタ
         */
        public Activated()
        {
        }

        //--------------------------------------------------------------------
        /**
         * @brief       使用クラスの生成
         */
        public static SkillBase Create()
        {
            return new Skill_0482.Activated();
        }

        //--------------------------------------------------------------------
        /**
         * @brief       スキル種別の取得
         */
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        //--------------------------------------------------------------------
        /**
         * @brief		スキルエフェクトの再生
         */
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0.0f);
        }
        public override bool IsPlayEffect()
        {
            return false;
        }

        //--------------------------------------------------------------------
        /**
         * @brief       バトルフロー更新
         */
        public override bool IsRunning(Player current_player, Player target_player)
        {
            // Any state other than NONE, including EXEC, counts as running.
            return m_State != STATE.NONE;
        }

        //--------------------------------------------------------------------
        /**
         * @brief		スキルの発動条件
         */
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            m_StateInfo = state_info;

            // 未発動状態
            if (m_State == STATE.NONE)
            {
                // メインフェイズでなければ、発動しない
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady(false);
                }

                // 現在のターンが自分のターンで無ければ発動しない
                if (!this.IsCurrentTurn(state_info, current_player))
                {
                    return SetReady(false);
                }

                // スキルが有効かチェック
                if (!IsEnableSkill(current_player, target_player))
                {
                    return SetReady(false);
                }
                // このカードがリーダーにいないといけない
                if (this.Info.Position != CardInfo.POSITION.HERO)
                {
                    return SetReady(false);
                }

                // 手札が1枚あれば発動
                if (current_player.HandCard.Count >= DROP_NUM)
                {
                    // With DROP_NUM 1, any non-empty hand arms the skill. An empty hand falls
                    // through to SetReady(false).
                    m_ExecTurn = state_info.Turn;
                    m_StateInfo = state_info;
                    return SetReady(true);
                }

                return SetReady(false);
            }

            // 発動状態
            else
            {
                // While running, the arming turn yields SetReady(false). Another turn returns true
                // without changing the ready flag.
                if (m_ExecTurn == state_info.Turn)
                {
                    return SetReady(false);
                }

                return true;
            }
        }

        //--------------------------------------------------------------------
        /**
         * @brief       スキルの開始
         */
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // 未発動状態なら発動する
            if (m_State == STATE.NONE)
            {
                // Only the log is stored here. HandToDrop is prepared on the first Update call, in
                // FADE.
                this.PlayLogInfo = log;
                m_State = STATE.FADE;
                this.SetReady(false);        // 発動待機解除

                return true;
            }

            // 発動状態ならフロー終了
            this.Stop();
            // Calling Start while already running stops the skill and reports false.
            return false;
        }
        //-------------------------------------------------------------------
        /**
         * @brief       スキルの更新
         * @param       [in]フェイズ情報
         * @param       [in]自分のプレイヤー情報
         * @param       [in]相手のプレイヤー情報
         * @retval      true:終了	false:継続
         */
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                // フェードイン
                case STATE.FADE:
                    // When is_run is false, the recorded discard position from slot 3 is loaded
                    // before the flow starts, so the recorded choice is reproduced.
                    bool is_run = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                    //自分のプレーヤーの追加ログだったら
                    //選択した手札を取得
                    if (!is_run)
                    {
                        m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_HAND_INDEX];
                    }
                    // TargetType is NONE and no CharaID is assigned for this discard.
                    m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;

                    Field.Instance.m_FieldUI.FadeIn();
                    // 手札を捨てる
                    m_HandToDrop.StartFlow(is_run);

                    m_State = STATE.HAND_DROP;
                    break;

                // 手札を捨てる
                case STATE.HAND_DROP:
                    // Once the discard completes, the fade-out starts and the path splits. The
                    // local run goes on to SELECT, while other runs go to CONNECT_WAITING to read
                    // the pick from Param.
                    if (m_HandToDrop.UpdateFlow(this.Info, current_player))
                    {
                        // フェードアウト
                        Field.Instance.m_FieldUI.FadeOut();

                        // The discard position is written here but logged only later, in the
                        // list's Out callback, together with the pick.
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            // 捨てたカードを取得
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;

                            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);

                            //条件を満たすドロップのカードを取得
                            //条件
                            //クウラ機甲戦隊
                            //名前が「スキル」ではない  →スキルを　IsNonSkillにしました
                            int drop_is_feature = 0;
                            // Counts drop cards passing both IsNonSkill and
                            // IsFeatureCoolerArmored, and NeedNum becomes min(count, SELECT_NUM).
                            // For example, 0 eligible cards give 0 and 3 give 1.
                            for (int i = 0; i < current_player.DropCard.Count; i++)
                            {
                                CardInfo work   = current_player.DropCard[i];
                                bool non_skill  = IsNonSkill(work);
                                if (non_skill)
                                {
                                    bool _is_feature = CardTable.IsFeatureCoolerArmored(work.FeatureID);
                                    if (_is_feature)
                                    {
                                        drop_is_feature++;
                                    }
                                }
                            }
                            
                          

                            // The shared select-list flow is cleared, then given this skill's
                            // filter types, feature ID and required count before In opens it on
                            // the drop pile.
                            Field.Instance.m_SelectCardListFlow.TypeClear();
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);
                            Field.Instance.m_SelectCardListFlow.AddTargetFeatureID("クウラ機甲戦隊");
                            Field.Instance.m_SelectCardListFlow.NeedNum = Math.Min(drop_is_feature, SELECT_NUM);

                            Field.Instance.m_HandScrollList.End();

                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                            // Opens the list for this card's player on POSITION.DROP. The state
                            // then moves to SELECT to poll it.
                            Field.Instance.m_SelectCardListFlow.In(phase, current_player, this.Info.PlayerType, CardInfo.POSITION.DROP, null);

                            m_State = STATE.SELECT;
                        }
                        else
                        {
                            m_State = STATE.CONNECT_WAITING;
                        }
                    }

                    break;

                // 対象を選択する
                case STATE.SELECT:
                    // チェスクロックを計測中にする
                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        // While the list is open, the chess clock is restarted for this card's
                        // player whenever it is found stopped.
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(this.Info.PlayerType);
                    }

                    // When the list reports completion, the clock is stopped and the confirm
                    // window hidden before the list closes.
                    if (Field.Instance.m_SelectCardListFlow.Update())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
                        // m_State moves to FOCUS_UP only inside the Out callback, so SELECT stays
                        // current until the list has closed.
                        Field.Instance.m_SelectCardListFlow.Out(delegate ()
                        {
                            // Defaults of 0 picks and position -1 are written first, so an empty
                            // selection leaves Param showing that nothing was taken.
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_NUM] = 0;
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_CHARACTER_INDEX] = -1;
                            m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_NUM] = m_SelectNum;
                            for (int i = 0; i < m_SelectNum; i++ )
                            {
                                m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
                                // Each pick stores the card's PosIndex in slot 5 + i. With
                                // SELECT_NUM 1, that is slot 5 only.
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_CHARACTER_INDEX + i] = m_SelectCard[i].Info.PosIndex;
                            }

                            // 自分のプレーヤーの追加ログだったら
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                // The single log entry carries the discard position and the pick
                                // together.
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }

                            m_State = STATE.FOCUS_UP;
                        });
                    }
                    break;
                //相手のターン
                case STATE.CONNECT_WAITING:
                    // The received count is clamped to SELECT_NUM. Each position is then kept only
                    // if it lies within 0 to DropCard.Count-1. For example, a count of 3 becomes
                    // 1, and a stored -1 is skipped, leaving m_SelectNum at 0.
                    m_SelectNum = Math.Min(this.PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_NUM], SELECT_NUM);
                    if (m_SelectNum > 0)
                    {
                        int received_num = 0;
                        for (int i = 0; i < m_SelectNum; i++)
                        {
                            //選択したドロップのカード位置を受信
                            int set_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_CHARACTER_INDEX + i];
                            // An out-of-range position is skipped, and the valid picks are
                            // compacted to the front of m_SelectCard.
                            if (set_index < 0 || set_index >= current_player.DropCard.Count)
                            {
                                continue;
                            }
                            m_SelectCard[received_num] = current_player.DropCard[set_index].Card;
                            received_num++;
                        }
                        // m_SelectNum becomes the number of positions that actually matched a drop
                        // card.
                        m_SelectNum = received_num;
                    }
                    if (m_SelectNum > 0)
                    {
                        m_State = STATE.FOCUS_UP;
                    }
                    else
                    {
                        // With nothing to return, the replay skips the focus animation and only
                        // waits for hand movement before EXEC.
                        m_State = STATE.MOVE_WAIT;
                    }
     
                    break;

                case STATE.FOCUS_UP:
                    // A local selection of zero reaches here and goes straight to EXEC.
                    if (m_SelectNum > 0)
                    {
                        for (int i = 0; i < m_SelectNum; i++ )
                        {
                            m_SelectCard[i].Info.SkillReset();
                            m_SelectCard[i].Info.Position = CardInfo.POSITION.HAND;
                            m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, true);                        // ドローになった時の混同を避けるための制御フラグ
                            // Each picked card is reset, marked HAND and CONTROL, and tweened over
                            // 0.5 seconds. The move tween's completion callback is what advances
                            // the state to HAND_MOVE.
                            m_SelectCard[i].SetMoveTween(new UnityEngine.Vector3(0, 0, -300), 0.5f, 0.0f, true, delegate () { m_State = STATE.HAND_MOVE; });       // 奥へ
                            m_SelectCard[i].SetRotateTween(new UnityEngine.Vector3(0, 0, 0), 0.5f);                                            // 直立に 
                            m_SelectCard[i].SetScaleTween(new UnityEngine.Vector3(1, 1, 1), 0.5f);                                             // 拡縮を戻す
                        }

                        // The state parks in FOCUS_WAIT, which has no case, until the callback
                        // above fires.
                        m_State = STATE.FOCUS_WAIT;
                    }
                    else
                    {
                        m_State = STATE.EXEC;
                    }
                    break;

                case STATE.HAND_MOVE:
                    for (int i = 0; i < m_SelectNum; i++)
                    {
                        m_SelectCard[i].Info.Position = CardInfo.POSITION.HAND;
                        // Position HAND is set again before AppendList adds the card's info to
                        // HandCard. TrimList is then called on DropCard with POSITION.DROP.
                        current_player.AppendList(current_player.HandCard, m_SelectCard[i].Info);
                    }

                    for (int i = 0; i < current_player.HandCard.Count; i++)
                    {
                        current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);       // ドローになった時の混同を避けるための制御フラグ
                        // CONTROL is cleared and MOVE and IsUpdateParam are set on every hand
                        // card, so MOVE_WAIT waits for the whole hand, not only the returned card.
                        current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                        current_player.HandCard[i].IsUpdateParam = true;
                    }
                    // Runs after the returned cards are marked HAND, and before the drop count
                    // shown by DropParamUpdate is read.
                    current_player.TrimList(current_player.DropCard, CardInfo.POSITION.DROP);

                    // 捨てカードUI
                    Field.Instance.DropParamUpdate(current_player.DropCard.Count, this.Info.PlayerType);

                    // The state waits in MOVE_WAIT until no hand card reports MOVE.
                    m_State = STATE.MOVE_WAIT;
                    break;

                case STATE.MOVE_WAIT:
                    // Reached both after HAND_MOVE and directly from a replay with no picks. It
                    // moves to EXEC on the first call where no hand card has MOVE.
                    bool is_move = false;
                    for (int i = 0; i < current_player.HandCard.Count; i++)
                    {
                        if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
                        {
                            is_move = true;
                            break;
                        }
                    }

                    if (!is_move)
                    {
                        m_State = STATE.EXEC;
                    }
                    break;

                // 終了
                case STATE.EXEC:
                    // m_State stays EXEC, so later calls keep returning true until Stop resets it.
                    ret     =   true;
                    break;
            }

            return ret;
        }
        //-------------------------------------------------------------------
        /**
         * @brief       スキルの停止
         */
        public override void Stop()
        {
            // Resets only the state. m_SelectCard, m_SelectNum and m_ExecTurn keep their values.
            m_State = STATE.NONE;
        }
    }
}
