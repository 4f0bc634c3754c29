/*
 * Runs an attack-time skill in which the selecting player picks up to four cards from their own
 * deck and moves them to the bullet area, then raises attack by each moved card's Power. IsExecute
 * gates the skill and stores the StateInfo. Start compares that StateInfo's play player ID with
 * current_player to choose a branch, and Update advances m_State one step per call until it
 * returns true. The selecting side records its choices in the shared PlayLog, while the other side
 * waits in CONNECT_WAITING for that SKILL log and then runs the selection flow from it. Stop and
 * Reset return to NONE, the only state that IsExecute and Start accept.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle.Skill_0048
{
    /// <summary>
    /// 攻撃スキル
    /// </summary>
    public class Attack : SkillBase
    {
        // パラメータ
        public enum SKILL_PARAM_0048
        {
            /// <summary>
            /// Indexes into PlayLogInfo.Param. Slot 3 holds the number of chosen deck cards, and
            /// slots 4 to 7 hold their deck PosIndex values, one per possible selection, with -1 in
            /// every unused slot.
            /// </summary>
            SELECT_DECK_NUM   = 3,
            SELECT_DECK_INDEX_1 = 4,
            SELECT_DECK_INDEX_2 = 5,
            SELECT_DECK_INDEX_3 = 6,
            SELECT_DECK_INDEX_4 = 7,
        }

        /// <summary>
        /// Registered with the selection flow through AddTargetCharaID, each with a count of 1,
        /// while the TARGET_CHARA selection type is set.
        /// </summary>
        private string[] TARGET_CHARA_ID = 
        {
            "東の界王",
            "西の界王",
            "南の界王",
            "北の界王",
        };

        /// <summary>
        /// Passed as MaxNum. It is also the length of m_SelectCard and the number of log index
        /// slots reset to -1 before each write.
        /// </summary>
        private const int SELECT_NUM       = 4;
        /// <summary>
        /// Passed to the selection flow as TargetLevelBorder alongside the TARGET_LEVEL selection
        /// type.
        /// </summary>
        private const int LEVEL_BORDER      = 2;
        private const int HEAD_DRAW_NUM   = 5;     // 先頭に表示されるカードの数
        
        /// <summary>
        /// Only the first m_SelectNum entries are filled and read, so entries beyond that may still
        /// hold cards from an earlier run.
        /// </summary>
        private Card[] m_SelectCard = new Card[SELECT_NUM];

        private STATE m_State;
        /// <summary>
        /// Captured by IsExecute. Start reads it to decide which side selects, and the log entries
        /// built later are made from it.
        /// </summary>
        private StateInfo m_StateInfo;
        /// <summary>
        /// Set inside the Out callback. Every later loop over m_SelectCard is bounded by it.
        /// </summary>
        private int m_SelectNum;

        enum STATE
        {
            NONE = 0,
            SELECT_IN,          // 対象カード選択準備
            DECK_SELECT,        // 対象カード選択
            /// <summary>
            /// No case in Update handles this state, so each call does nothing until the Out
            /// callback sets DECK_MOVE.
            /// </summary>
            DECK_SELECT_OUT,    // 対象カード選択待ち
            DECK_MOVE,          // 対象カードオーバーレイ開始
            /// <summary>
            /// Entered by the non-selecting side, which waits here for the other side's SKILL log.
            /// </summary>
            CONNECT_WAITING,
            EXEC,               // 実行中
        }

        /// <summary>
        /// インスタンス生成
        /// </summary>
        public static SkillBase Create()
        {
            return new Attack();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ATTACK;
        }

        /// <summary>
        /// スロウエフェクトを再生
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot());
        }

        public override bool IsPlayEffect()
        {
            return true;
        }

        /// <summary>
        /// 実行できるかどうか
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Only an idle skill can be armed. Once it is running, reaching the current battle
            // phase again calls Stop, which returns it to NONE for the next check.
            if (m_State == STATE.NONE)
            {
                if (!IsExecuteAttackSkill(state_info, current_player)) return false;
                if (!IsLeaderAttack(current_player, target_player)) return false;

                m_StateInfo = state_info;
                return true;
            }
            else
            {
                if (IsCurrentBattlePhase(state_info, current_player))
                {
                    Stop();
                }
                return false;
            }
        }

        /// <summary>
        /// 開始時処理
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if ( m_State == STATE.NONE )
            {
                // The side whose ID matches the stored play player ID makes the choice, and the
                // other side waits for its log.
                m_State = (m_StateInfo.PlayPlayerID == current_player.Info.ID)? STATE.SELECT_IN : STATE.CONNECT_WAITING;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;
            switch (m_State)
            {
                // TypeClear runs before five selection types are added. The limits below allow 0
                // to 4 cards.
                case STATE.SELECT_IN:   Field.Instance.m_SelectCardListFlow.TypeClear();
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);

				    Field.Instance.m_SelectCardListFlow.TargetLevelBorder   = LEVEL_BORDER;
                    Field.Instance.m_SelectCardListFlow.MaxNum              = SELECT_NUM;
                    Field.Instance.m_SelectCardListFlow.MinNum              = 0;
				    Field.Instance.m_SelectCardListFlow.HeadDrawNum         = HEAD_DRAW_NUM;

                    for (int i = 0; i < TARGET_CHARA_ID.Length; ++i)
                    {
					    Field.Instance.m_SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID[i], 1);
                    }
                    // The selecting side starts a fresh log and an active Decide button. The other
                    // side disables the next button and hands the flow the SKILL log received in
                    // CONNECT_WAITING, with LogStartIndex set to 3, the count slot.
                    if (this.StateInfo.IsPlayPlayer())
                    {
                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                        this.PlayLogInfo = new PlayLogInfo(m_StateInfo);
                        this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
				        Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);
                    }
                    else
                    {
                        Field.Instance.m_SelectCardListFlow.LogStartIndex = (int)SKILL_PARAM_0048.SELECT_DECK_NUM;
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
                        Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK, this.PlayLogInfo);
                    }

                    m_State = STATE.DECK_SELECT;
                    break;

                case STATE.DECK_SELECT:
                    // The chess clock runs for this skill's player while the selection is open and
                    // is stopped once the flow reports completion.
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }
				    if ( Field.Instance.m_SelectCardListFlow.Update() )
				    {
                        ChessClock.Instance.StopTime();
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        // The log is filled inside the Out callback. For example, picking deck
                        // cards at PosIndex 7 and 12 gives Param[3]=2, Param[4]=7, Param[5]=12 and
                        // Param[6]=Param[7]=-1.
                        Field.Instance.m_SelectCardListFlow.Out(delegate() {
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0048.SELECT_DECK_NUM] = 0;
                            for (int i = 0; i < SELECT_NUM; ++i)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0048.SELECT_DECK_INDEX_1 + i] = -1;
                            }
                            m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();

                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0048.SELECT_DECK_NUM] = m_SelectNum;
                            for (int i = 0; i < m_SelectNum; i++) 
                            {
                                m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);        
                                Debug.Log("SetLogIndex:"+m_SelectCard[i].Info.PosIndex);
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0048.SELECT_DECK_INDEX_1 + i] = m_SelectCard[i].Info.PosIndex;
                            }
                            // Only the owner of the log adds it, so the side replaying a received
                            // log does not add it again.
                            if ( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) )
                            {
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }
                            m_State = STATE.DECK_MOVE;
                        });
                        m_State = STATE.DECK_SELECT_OUT;
                    }
                    break;

                case STATE.CONNECT_WAITING:
                    // Outside PvP, a SKILL log with PlayPlayerID set to current_player and a
                    // selection count of 0 is queued on every call before the log is read.
                    if (!Setting.Instance.m_IsPvp)
                    {
                            // ネット対戦の場合は待ち受け用ログを積んでおかない
                            PlayLogInfo wait_log = new PlayLogInfo(m_StateInfo.Clone());
                            wait_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                            wait_log.LogType = PlayLogInfo.TYPE.SKILL;
                            wait_log.Param[(int)SKILL_PARAM_0048.SELECT_DECK_NUM] = 0;
                            PlayLog.Instance.AddLog(wait_log);
                    }
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }
                    // A SKILL log moves this side into SELECT_IN to run the selection from it. Any
                    // other log type goes to the phase's common handling, and the wait continues
                    // on the next call.
                    PlayLogInfo data = PlayLog.Instance.GetLog();
                    if ( data != null )
                    {
                        ChessClock.Instance.StopTime();
                        if (data.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            this.PlayLogInfo = data;
                            m_State = STATE.SELECT_IN;
                        }
                        else
                        {
                            phase.CommonPlayLogSetting(data);
                        }
                    }
                    break;

                case STATE.DECK_MOVE:
                    // 対象カードオーバーレイ開始
                    int bullet_base = current_player.BulletCard.Count;
                    for (int i = 0; i < m_SelectNum; i++)
                    {
					    m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                        m_SelectCard[i].Info.Position = CardInfo.POSITION.BULLET;
                        m_SelectCard[i].Info.PosIndex = bullet_base + i;
                        m_SelectCard[i].Info.PosNum = bullet_base + m_SelectNum;
                        float delay = 0.5f * i;
                        m_SelectCard[i].SetDelay(delay);
                        current_player.AppendList(current_player.BulletCard, m_SelectCard[i].Info);
                    }

                    // Deck-out is checked only when at least one card was moved.
                    if ( m_SelectNum > 0 )
                    {
                        // Deckが0なら特別フローに入る
                        phase.CheckDeckOut(current_player, target_player);
                    }

                    // デッキシャッフル
                    current_player.Deck.Shuffle();
                    {
                        // After the shuffle, the cards returned for POSITION.DECK are renumbered
                        // 0..n-1 with PosNum n and flagged MOVE.
                        List<CardInfo> cards = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                        for (int i = 0; i < cards.Count; ++i )
                        {
                            cards[i].PosIndex = i;
                            cards[i].PosNum = cards.Count;
                            cards[i].SetState(CardInfo.STATE.MOVE, true);
                            cards[i].SetState(CardInfo.STATE.CONTROL, false);
                        }
                    }

                    // Deck枚数表示更新
				    Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);

                    m_State = STATE.EXEC;
                    break;

                case STATE.EXEC:
                    bool playing = false;

                    // 移動中のカードチェック
                    for (int i = 0; i < m_SelectNum; i++)
                    {
                        // Any card still flagged MOVE holds the skill in EXEC. With no selection
                        // the loop is empty, and the skill finishes on the first EXEC call.
                        if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                        {
                            playing = true;
                        }
                    }

                    if (playing == false)
                    {
                        for (int i = 0; i < m_SelectNum; i++)
                        {
                            // Each moved card adds its own Power through UpAttackParam, so cards
                            // of 3000 and 5000 produce two calls with those values.
                            UpAttackParam(current_player, m_SelectCard[i].Info.Power, m_SelectCard[i].Info);
                        }
                        result = true;
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// 停止処理
        /// </summary>
        public override void Stop()
        {
            // Returns to NONE, the only state in which IsExecute and Start accept a new
            // activation. Reset does the same.
            m_State = STATE.NONE;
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
