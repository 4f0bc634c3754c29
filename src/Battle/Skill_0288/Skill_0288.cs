/*
 * Implements a strike skill as a per-call state machine: IsExecute arms it, Start picks the acting
 * or replaying path, and Update is called repeatedly until it returns true. The acting player
 * confirms, pays one energy card to the drop area, then may take up to one deck card that passes
 * the feature, level and head-draw filters. That card goes into the character area, after
 * characters are dropped if the area would overflow, and then the deck is shuffled. Every choice
 * is written into PlayLogInfo.Param so the other client replays it from PlayLog instead of asking
 * for input.
 */
using System.Collections.Generic;

namespace Battle.Skill_0288
{
    //----------------------------------------------
    // ストライク
    //----------------------------------------------
    public class Strike : SkillBase
    {
        /// <summary>
        /// Serves both as the energy cost and as the most deck cards that can be taken, and it also
        /// sizes m_MoveEnd, m_DropIndex and m_SelectCard, so changing it changes all three.
        /// </summary>
        private const int SELECT_NUM = 1;
        /// <summary>
        /// Passed to the select list as HeadDrawNum in SELECT_IN.
        /// </summary>
        private const int HEAD_DRAW_NUM = 3;
        /// <summary>
        /// Passed as TargetLevelBorder in SELECT_IN; how levels are compared against it is decided
        /// by the select list, not here.
        /// </summary>
        private const int TARGET_LEVEL_BORDER = 2;
        /// <summary>
        /// Registered with AddTargetFeatureID as the feature filter for the deck pick.
        /// </summary>
        private readonly string TARGET_FEATURE_ID = "フリーザ一族";
        /// <summary>
        /// Values stored in the SELECT_CONFIRM log slot: NO when the skill is declined or
        /// cancelled, YES when the player accepted.
        /// </summary>
        private enum SELECT_TYPE : int
        {
            NO,
            YES,
        }
        // 選択パラメータ
        public enum SKILL_PARAM_0288 : int
        {
            /// <summary>
            /// Slots of PlayLogInfo.Param read by the replaying client. The indexed slots take
            /// +cnt: SELECT_DECK_INDEX covers 7 to 7+SELECT_NUM-1 and SELECT_DROP_INDEX starts at
            /// 9. With SELECT_NUM of 1 they stay apart, but a larger value would put
            /// SELECT_DECK_INDEX+1 on SELECT_DROP_NUM (8).
            /// </summary>
            SELECT_CONFIRM = 3,
            SELECT_NUM = 4,
            SELECT_INDEX = 5,

            SELECT_DECK_NUM = 6,
            SELECT_DECK_INDEX = 7,

            SELECT_DROP_NUM = 8,
            SELECT_DROP_INDEX = 9,
        }

        /// <summary>
        /// Update dispatches on these. States without a case (NONE, EXEC_WAIT, CONFIRM_WAIT,
        /// ENERGY_TO_DROP_SELECT_OUT, DECK_SELECT_OUT, CANCEL_WAIT) do nothing and wait until Start
        /// or a UI callback moves m_State on.
        /// </summary>
        enum STATE {
            NONE,               // なし
            EXEC_WAIT,          // 発動中
            FADE,               // フェードイン
            CONFIRM,            // 確認
            CONFIRM_WAIT,       // 確認中
            CONNECT_WAITING,    // 相手ターン時の同期
            CONNECT_MOVE,       // 自分で選ぶのと同期した場合
            ENERGY_TO_DROP_IN,          // エネルギーからドロップにする
            ENERGY_TO_DROP_SELECT,
            ENERGY_TO_DROP_SELECT_OUT,
            ENERGY_TO_DROP,        // エネルギーからドロップにする
            SELECT_IN,          // 選択
            DECK_SELECT,        // 選択中
            DECK_SELECT_OUT,    // 選択終了
            CONNECT_SELECT,     // 選択結果の取得
            BATTLE_DROP_CHECK,  // 対象枚数確認
            BATTLE_DROP,        // 対象⇒ドロップ
            DECK_MOVE,          // 選択カード移動
            CANCEL,             // キャンセル
            CANCEL_WAIT,        // キャンセル中

            EXEC,               // 効果発動
        };

        private STATE m_State = STATE.NONE;
        /// <summary>
        /// Kept from IsExecute; its PlayPlayerID decides in Start and Update whether this client
        /// acts or replays, and it seeds the skill's PlayLogInfo.
        /// </summary>
        private StateInfo m_StateInfo;

		/// <summary>
		/// Per selected card, set once its arrival effect and sound have played in EXEC so they are
		/// not repeated on later calls; cleared in Start.
		/// </summary>
		private bool[] m_MoveEnd = new bool[SELECT_NUM];		// 移動終了
		/// <summary>
		/// Count and card of the energy payment; the card is read back only on the replay path,
		/// where CONNECT_MOVE waits for it to stop moving.
		/// </summary>
		private int m_SelectNumEtoD = 0;
		private Card m_SelectCardEtoD = null;

		/// <summary>
		/// Deck cards chosen; reset to 0 in Start so a declined or cancelled run reaches EXEC with
		/// no card to wait for.
		/// </summary>
		private int m_SelectNum = 0;
        /// <summary>
        /// Replay path only: drop choices read from the log in CONNECT_SELECT and consumed one per
        /// BATTLE_DROP_CHECK through m_DropCnt.
        /// </summary>
        private int[] m_DropIndex = new int[SELECT_NUM];
        private int m_DropNum = 0;
        /// <summary>
        /// Counts completed character drops; indexes both m_DropIndex and the SELECT_DROP_INDEX log
        /// slots.
        /// </summary>
        private int m_DropCnt = 0;
        private Card[] m_SelectCard = new Card[SELECT_NUM];
        /// <summary>
        /// Sub-flow started in BATTLE_DROP_CHECK and advanced in BATTLE_DROP until UpdateFlow
        /// returns true.
        /// </summary>
        private BattleToDrop m_BattleToDrop = new BattleToDrop();

        //----------------------------------------------
        // 初期化
        //----------------------------------------------
        public Strike() : base()
        {
        }

        //----------------------------------------------
        // 作成
        //----------------------------------------------
        public static SkillBase Create()
        {
            Strike skill = new Strike();
            return skill;
        }

        //----------------------------------------------
        // スキルタイプ取得
        //----------------------------------------------
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.STRIKE;
        }

        //----------------------------------------------
        // エフェクト再生
        //----------------------------------------------
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(
                EffectManager.EFFECT.SKILL_EXEC,
                this.Card.gameObject,
                this.Card.GetCardEffectRot(),
                0.0f
            );
        }

        //----------------------------------------------
        // エフェクト再生フラグ取得
        //----------------------------------------------
        public override bool IsPlayEffect()
        {
            return true;
        }

        //----------------------------------------------
        // 発動条件を満たしているか
        //----------------------------------------------
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Only an idle skill can be armed; while it is running, this call only ever stops it.
            if (m_State == STATE.NONE)
            {
                // In the result phase the state is set to EXEC first; if the checks below pass,
                // EXEC_WAIT replaces it.
                if (state_info.Phase == StateInfo.PHASE.RESULT)
                {
                    m_State = STATE.EXEC;
                }

                if (!IsExecuteStrikeSkill(state_info, current_player, target_player)) return false;

                // エネルギーが足りない場合は失敗
                if (current_player.EnergyCard.Count < SELECT_NUM) return false;

                // Arms the skill and keeps state_info for Start and Update; Start is expected
                // next.
                m_State = STATE.EXEC_WAIT;
                m_StateInfo = state_info;
                return true;
            }
            else if (IsCurrentBattlePhase(state_info, current_player, null))
            {
                // A running skill returns to NONE once IsCurrentBattlePhase holds for the current
                // player.
                Stop();
            }
            return false;
        }

        //----------------------------------------------
        // 発動
        //----------------------------------------------
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log = null)
        {
            // Acts only after a successful IsExecute; from any other state it returns false and
            // changes nothing.
            if (m_State == STATE.EXEC_WAIT)
            {
                for (int cnt = 0; cnt < SELECT_NUM; ++cnt)
                {
                    m_MoveEnd[cnt] = false;
                }

                m_SelectNum = 0;
                // The player recorded in the state info drives the UI; the other client goes to
                // CONNECT_WAITING and replays that player's log.
                m_State = (m_StateInfo.PlayPlayerID == current_player.Info.ID)
                    ? STATE.FADE
                    : STATE.CONNECT_WAITING;
                return true;
            }
            return false;
        }

        //----------------------------------------------
        // 更新
        //----------------------------------------------
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool end = false;

            // True on the acting player's client, false on the client that replays from PlayLog.
            bool is_play = (m_StateInfo.PlayPlayerID == current_player.Info.ID);
            switch (m_State)
            {
            //----------------------------------------------
            // フェードイン
            //----------------------------------------------
            case STATE.FADE:
                // Disables the next button while the confirm dialog is shown and opens a fresh
                // skill log that later states fill in.
                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                Field.Instance.m_FieldUI.FadeIn(0.4f);

                this.PlayLogInfo = new PlayLogInfo(m_StateInfo);
                this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                m_State = STATE.CONFIRM;
                break;

            //----------------------------------------------
            // 確認
            //----------------------------------------------
            case STATE.CONFIRM:
                Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_Confirm"));
                Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                Field.Instance.m_FieldUI.SetConfirmButtonActive(true);

                // The chess clock runs only while input is awaited; both button callbacks stop it.
                if (ChessClock.Instance.IsStop())
                {
                    ChessClock.Instance.CountStart(Info.PlayerType);
                }
                // Blue accepts and goes on to the energy payment, red goes to CANCEL; until one is
                // pressed the state stays CONFIRM_WAIT.
                Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() => {
                    ChessClock.Instance.StopTime();
                    m_State = STATE.ENERGY_TO_DROP_IN;
                });
                Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() => {
                    ChessClock.Instance.StopTime();
                    m_State = STATE.CANCEL;
                });
                m_State = STATE.CONFIRM_WAIT;
                break;

            //----------------------------------------------
            // エネルギーからドロップにする
            //----------------------------------------------
            case STATE.ENERGY_TO_DROP_IN:
                // Marked YES now, though the log is sent only in DECK_MOVE, after the deck and
                // drop choices are also filled in.
                this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;

                Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                Field.Instance.m_FieldUI.FadeOut(null, 0.0f);
                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
                Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

                Field.Instance.m_SelectCardListFlow.TypeClear();
                // The list is set to need SELECT_NUM picks from the energy area.
                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                Field.Instance.m_SelectCardListFlow.NeedNum = SELECT_NUM;
                Field.Instance.m_SelectCardListFlow.In(
                    phase,
                    current_player,
                    Info.PlayerType,
                    CardInfo.POSITION.ENERGY
                );

                Field.Instance.m_HandScrollList.End();
                m_State = STATE.ENERGY_TO_DROP_SELECT;
                break;

            //----------------------------------------------
            // エネルギーからドロップにする
            //----------------------------------------------
            case STATE.ENERGY_TO_DROP_SELECT:
                {
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }

                    // Update returns true when the pick is finished; OutDrop's callback then
                    // records it and moves to ENERGY_TO_DROP, while this state waits in
                    // ENERGY_TO_DROP_SELECT_OUT.
                    if (Field.Instance.m_SelectCardListFlow.Update())
                    {
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                        Field.Instance.m_SelectCardListFlow.OutDrop(() => {
                            if (is_play)
                            {
                                m_SelectNumEtoD = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_NUM] = m_SelectNumEtoD;
                                // With SELECT_NUM of 1 this runs once; each pass overwrites the
                                // single SELECT_INDEX slot and m_SelectCardEtoD.
                                for (int cnt = 0; cnt < m_SelectNumEtoD; ++cnt)
                                {
                                    m_SelectCardEtoD = Field.Instance.m_SelectCardListFlow.GetSelectCard(cnt);
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_INDEX] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(cnt);
                                }
                            }
                            m_State = STATE.ENERGY_TO_DROP;
                        });

                        m_State = STATE.ENERGY_TO_DROP_SELECT_OUT;
                    }
                }
                break;

            //----------------------------------------------
            // 通信待ち
            //----------------------------------------------
            case STATE.CONNECT_WAITING:
                // Outside PvP no other client writes a log, so a declining entry (confirm NO)
                // under the current player's ID is added for the GetLog below to read.
                if (!Setting.Instance.m_IsPvp)
                {
                    PlayLogInfo skip_log = new PlayLogInfo(m_StateInfo.Clone());
                    skip_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                    skip_log.LogType = PlayLogInfo.TYPE.SKILL;
                    skip_log.Param[(int)SKILL_PARAM_0288.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
                    PlayLog.Instance.AddLog(skip_log);
                }

                if (ChessClock.Instance.IsStop())
                {
                    ChessClock.Instance.CountStart(Info.PlayerType);
                }
                {
                    // Polls the log once per Update call; nothing changes until an entry arrives.
                    PlayLogInfo log = PlayLog.Instance.GetLog();
                    if (log != null)
                    {
                        ChessClock.Instance.StopTime();

                        // Skill logs answer this skill; other log types go to the phase's common
                        // handling and waiting continues.
                        if (log.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            this.PlayLogInfo = log;
                            // 選択で処理しないのであればここで終了する
                            if (this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
                            {
                                // Replays the payment: the logged index picks the card from
                                // EnergyCard, which is marked as DROP at the end of the drop list
                                // and set moving.
                                m_SelectNumEtoD = this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_NUM];
                                int index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_INDEX];
                                m_SelectCardEtoD = current_player.EnergyCard[index].Card;
                                m_SelectCardEtoD.Info.Position = CardInfo.POSITION.DROP;
                                m_SelectCardEtoD.Info.PosIndex = current_player.DropCard.Count;
                                m_SelectCardEtoD.Info.SetState(CardInfo.STATE.CONTROL, false);
                                m_SelectCardEtoD.Info.SetState(CardInfo.STATE.HIDE, false);
                                m_SelectCardEtoD.Info.SetState(CardInfo.STATE.MOVE, true);

                                m_State = STATE.CONNECT_MOVE;
                            }
                            else
                            {
                                m_State = STATE.EXEC;
                            }
                        }
                        else
                        {
                            phase.CommonPlayLogSetting(log);
                        }
                    }
                }
                break;
            
            //----------------------------------------------
            // 通信待ち
            //----------------------------------------------
            case STATE.CONNECT_MOVE:
                // Waits until the replayed energy card has finished its move.
                if (!m_SelectCardEtoD.Info.IsState(CardInfo.STATE.MOVE))
                {
                    m_State = STATE.ENERGY_TO_DROP;
                }
                break;

            //----------------------------------------------
            // エネルギーからドロップにする
            //----------------------------------------------
            case STATE.ENERGY_TO_DROP:
                // Rebuilds both lists from each card's Position: energy cards now marked DROP are
                // appended to DropCard, then EnergyCard is trimmed with the ENERGY position, and
                // the on-screen counters are refreshed.
                int appened_num = current_player.AppendList(
                    current_player.DropCard,
                    current_player.EnergyCard,
                    CardInfo.POSITION.DROP
                );
                int trim_num = current_player.TrimList(
                    current_player.EnergyCard,
                    CardInfo.POSITION.ENERGY
                );

                Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, Info.PlayerType);
                Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);

                // The actor picks a deck card; the replay side reads the pick from the log.
                m_State = is_play ? STATE.SELECT_IN : STATE.CONNECT_SELECT;
                break;

            //----------------------------------------------
            // 選択
            //----------------------------------------------
            case STATE.SELECT_IN:
                Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

                Field.Instance.m_SelectCardListFlow.TypeClear();
                // The filters combine: a count range, the feature filter, the level filter and the
                // head-draw limit of HEAD_DRAW_NUM.
                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);
                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);
                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
                Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                // MinNum 0 lets the player take no card; the flow still passes through DECK_MOVE
                // and shuffles the deck.
                Field.Instance.m_SelectCardListFlow.MinNum = 0;
                Field.Instance.m_SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
                Field.Instance.m_SelectCardListFlow.AddTargetFeatureID(TARGET_FEATURE_ID);
                Field.Instance.m_SelectCardListFlow.TargetLevelBorder = TARGET_LEVEL_BORDER;
                Field.Instance.m_SelectCardListFlow.In(
                    phase,
                    current_player,
                    Info.PlayerType,
                    CardInfo.POSITION.DECK
                );

                m_State = STATE.DECK_SELECT;
                break;

            //----------------------------------------------
            // 選択中
            //----------------------------------------------
            case STATE.DECK_SELECT:
                {
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }

                    if (Field.Instance.m_SelectCardListFlow.Update())
                    {
                        ChessClock.Instance.StopTime();
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                        // The Out callback fills the log and moves to BATTLE_DROP_CHECK;
                        // DECK_SELECT_OUT waits for it meanwhile.
                        Field.Instance.m_SelectCardListFlow.Out(() => {
                            // Deck slots are reset (count 0, indices -1) before filling, so unused
                            // slots read -1.
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_DECK_NUM] = 0;
                            for (int cnt = 0; cnt < SELECT_NUM; ++cnt)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_DECK_INDEX + cnt] = -1;
                            }

                            m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_DECK_NUM] = m_SelectNum;
                            for (int cnt = 0; cnt < m_SelectNum; ++cnt)
                            {
                                m_SelectCard[cnt] = Field.Instance.m_SelectCardListFlow.GetSelectCard(cnt);
                                // Stores the card's PosIndex; the replay side looks the card up at
                                // that index in the DECK-position list, so PosIndex must match the
                                // card's place in that list.
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_DECK_INDEX + cnt] = m_SelectCard[cnt].Info.PosIndex;
                            }

                            // Overflow of the character area. Example: with CharacterCard.Count
                            // equal to CHARA_PLACE_MAX and one card chosen, 1 + max - max = 1
                            // character must be dropped.
                            if ((m_SelectNum + current_player.CharacterCard.Count) > Defines.CHARA_PLACE_MAX)
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_DROP_NUM] = (m_SelectNum + current_player.CharacterCard.Count) - Defines.CHARA_PLACE_MAX;
                            }

                            m_DropCnt = 0;
                            m_State = STATE.BATTLE_DROP_CHECK;
                        });

                        m_State = STATE.DECK_SELECT_OUT;
                    }
                }
                break;

            //----------------------------------------------
            // 同期
            //----------------------------------------------
            case STATE.CONNECT_SELECT:
                // Replays the pick: rebuilds m_SelectCard from the logged deck indices, then loads
                // the logged drop choices.
                m_SelectNum = this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_DECK_NUM];
                {
                    List<CardInfo> deck_card = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                    for (int cnt = 0; cnt < m_SelectNum; ++cnt)
                    {
                        int index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_DECK_INDEX + cnt];
                        m_SelectCard[cnt] = deck_card[index].Card;
                    }
                }

                // The actor writes SELECT_DROP_NUM only when the area overflows; this copies that
                // many drop indices.
                for (int cnt = 0; cnt < this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_DROP_NUM]; ++cnt)
                {
                    m_DropIndex[cnt] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_DROP_INDEX + cnt];
                }

                m_DropCnt = 0;
                m_State = STATE.BATTLE_DROP_CHECK;
                break;

            //----------------------------------------------
            // 対象枚数確認
            //----------------------------------------------
            case STATE.BATTLE_DROP_CHECK:
                // Re-evaluated after each BATTLE_DROP: while chosen cards plus current characters
                // exceed CHARA_PLACE_MAX another drop is started, otherwise the cards are placed.
                if ((m_SelectNum + current_player.CharacterCard.Count) > Defines.CHARA_PLACE_MAX)
                {
                    m_DropNum = (m_SelectNum + current_player.CharacterCard.Count) - Defines.CHARA_PLACE_MAX;
                    if (is_play)
                    {
                        // The actor chooses interactively with index 0 passed; the replay side
                        // passes the logged index for this drop.
                        m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange, false);
                    }
                    else
                    {
                        m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange, false);
                    }
                    m_State = STATE.BATTLE_DROP;
                }
                else
                {
                    m_State = STATE.DECK_MOVE;
                }
                break;

            //----------------------------------------------
            // 対象⇒ドロップ
            //----------------------------------------------
            case STATE.BATTLE_DROP:
                // When a drop completes, the actor logs which character was dropped so the other
                // client can repeat it, and the count advances.
                if (m_BattleToDrop.UpdateFlow(Info, current_player))
                {
                    if (is_play)
                    {
                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
                    }
                    m_DropCnt++;
                    m_State = STATE.BATTLE_DROP_CHECK;
                }
                break;

            //----------------------------------------------
            // 選択カード移動
            //----------------------------------------------
            case STATE.DECK_MOVE:
                Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                // The log is sent only now, after energy, deck and drop choices are all filled in;
                // the replay side does not send it again.
                if (is_play)
                {
                    PlayLog.Instance.AddLog(this.PlayLogInfo);
                }

                // Each chosen card gets a PLACE_BATTLE action log and is set moving into the
                // character area after the existing characters, staggered by 0.5 s per card (0,
                // 0.5, ...).
                for (int cnt = 0; cnt < m_SelectNum; ++cnt)
                {
                    m_SelectCard[cnt].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
                    m_SelectCard[cnt].Info.SetState(CardInfo.STATE.CONTROL, false);
                    m_SelectCard[cnt].Info.SetState(CardInfo.STATE.MOVE, true);
                    m_SelectCard[cnt].Info.Position = CardInfo.POSITION.CHARACTER;
                    m_SelectCard[cnt].Info.PosIndex = current_player.CharacterCard.Count + cnt;
                    m_SelectCard[cnt].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;

					float delay = cnt * 0.5f;
					m_SelectCard[cnt].SetDelay(delay);

                    current_player.AppendList(current_player.CharacterCard, m_SelectCard[cnt].Info);
                }

                // Deck-out is checked only when a card actually left the deck.
                if (m_SelectNum > 0)
                {
                    phase.CheckDeckOut(current_player, target_player);
                }

                // After the search the deck is shuffled, every deck card is re-indexed in its new
                // order and set moving to its new slot, and the deck counter is refreshed.
                current_player.Deck.Shuffle();
                {
                    List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                    for (int cnt = 0; cnt < deck.Count; ++cnt)
                    {
                        deck[cnt].PosIndex = cnt;
                        deck[cnt].PosNum = deck.Count;
                        deck[cnt].SetState(CardInfo.STATE.MOVE, true);
                        deck[cnt].SetState(CardInfo.STATE.CONTROL, false);
                    }
                }
                Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);

                m_State = STATE.EXEC;
                break;

            //----------------------------------------------
            // キャンセル
            //----------------------------------------------
            case STATE.CANCEL:
                Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                // Fades out over 0.5 s; the fade's callback moves CANCEL_WAIT on to EXEC.
                Field.Instance.m_FieldUI.FadeOut(()=> {
                    m_State = STATE.EXEC;
                }, 0.5f);

                // Logs the refusal (confirm NO) so the waiting client leaves CONNECT_WAITING for
                // EXEC.
                this.PlayLogInfo.Param[(int)SKILL_PARAM_0288.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
                PlayLog.Instance.AddLog(this.PlayLogInfo);

                m_State = STATE.CANCEL_WAIT;
                break;

            //----------------------------------------------
            // 効果発動
            //----------------------------------------------
            case STATE.EXEC:
                {
                    // Finishes only when no chosen card is still moving; each card that has
                    // arrived gets the aura effect and placement sound once, guarded by m_MoveEnd.
                    // With m_SelectNum at 0 it returns true at once.
                    bool move_flag = false;
                    for (int cnt = 0; cnt < m_SelectNum; ++cnt)
                    {
                        if (m_SelectCard[cnt].Info.IsState(CardInfo.STATE.MOVE))
                        {
                            move_flag = true;
                        }
                        else if (!m_MoveEnd[cnt])
                        {
                            EffectManager.Instance.Play(
                                EffectManager.EFFECT.AURA_BATTLE,
                                m_SelectCard[cnt].gameObject,
                                m_SelectCard[cnt].GetCardEffectRot(),
                                0.0f
                            );
                            DSM.Play("SE", "18_cardset");

                            m_MoveEnd[cnt] = true;
                        }
                    }
                    if (!move_flag)
                    {
                        end = true;
                    }
                }
                break;
            }
            return end;
        }

        //----------------------------------------------
        // 終了
        //----------------------------------------------
        public override void Stop()
        {
            // Returns to NONE so IsExecute can arm the skill again; the per-run counters are
            // cleared by Start, not here.
            m_State = STATE.NONE;
        }

        //----------------------------------------------
        // リセット
        //----------------------------------------------
        public override void Reset()
        {
            Stop();
        }
    }

    //----------------------------------------------
    // 進化
    //----------------------------------------------
    public class Evolution : DefaultEvolution
    {
        /// <summary>
        /// Passed to DefaultEvolution through SetParam as LIFE_BORDER, DRAW_NUM and the HAND type,
        /// in that order.
        /// </summary>
        private const int DRAW_NUM = 1;
        private const int LIFE_BORDER = 3;

        //----------------------------------------------
        // 初期化
        //----------------------------------------------
        public Evolution() : base()
        {
        }

        //----------------------------------------------
        // 作成
        //----------------------------------------------
        public static SkillBase Create()
        {
            Evolution skill = new Evolution();
            skill.SetParam(
                LIFE_BORDER,
                DRAW_NUM,
                DefaultEvolution.TYPE.HAND
            );
            return skill;
        }
    }
}
