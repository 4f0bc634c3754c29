/*
 * Runs a main-phase activated skill as a per-frame state machine. The holder sends two energy
 * cards to the drop area, may then pick one energy card that matches a name in TARGET_CARD_CHARID
 * with power at most POWER_BORDER, and places it in the battle area, dropping battle-area
 * characters first if the area would exceed Defines.CHARA_PLACE_MAX. IsExecute gates the skill,
 * Start picks the path and Update advances the state once per call. The acting side chooses
 * through Field.Instance.m_SelectCardListFlow and writes its choices into PlayLogInfo.Param, and
 * the other side reads the same slots back to replay them.
 */
using LitJson;
using System;
using System.Linq;
using UnityEngine;

namespace Battle.Skill_0231
{
    public class Activated : SkillBase
    {
        /// <summary>
        /// States of Update. The acting side goes IN, SELECT, SELECT_OUT, ENERGY_SELECT,
        /// ENERGY_SELECT_WAIT, ENERGY_SELECT_OUT; a replaying side goes CONNECT_WAITING,
        /// CONNECT_MOVE, ENERGY_SELECT, ENERGY_CONNECT_WAITING. Unless no energy remains, both then
        /// loop BATTLE_DROP_CHECK and BATTLE_DROP until the battle area fits, then run ENERGY_MOVE
        /// and EXEC. SELECT_OUT and ENERGY_SELECT_OUT have no case in Update and are left only
        /// through the callbacks given to OutDrop and Out.
        /// </summary>
        protected enum STATE
        {
            NONE = 0,           // 停止中
            CONNECT_WAITING,    // 通信待機
            CONNECT_MOVE,       // 通信待機移動
            IN,                 // 開始演出
            SELECT,             // 対象選択中
            SELECT_OUT,         // 選択演出
            ENERGY_SELECT,      // キャラカード選択
            ENERGY_SELECT_WAIT, // キャラカード選択中
            ENERGY_SELECT_OUT,  // キャラカード選択演出
            ENERGY_CONNECT_WAITING,    // 通信待機
            ENERGY_CONNECT_MOVE,       // 通信待機移動
            BATTLE_DROP_CHECK,  // 戦闘エリアキャラカード溢れチェック
            BATTLE_DROP,        // 戦闘エリアキャラカード溢れ演出
            ENERGY_MOVE,        // エネルギーエリアに移動
            EXEC,               // スキル毎の処理のテンプレ
        }

        /// <summary>
        /// Number of energy cards sent to the drop area; IsExecute also refuses the skill when the
        /// holder has fewer energy cards than this, and CONNECT_WAITING reads this many indices
        /// from the log.
        /// </summary>
        private const int ENERGY_NUM = 2; // 選択数.
        /// <summary>
        /// Upper limit on cards moved from energy to the battle area; it sizes m_MoveEnd,
        /// m_SelectCard and m_DropIndex and clamps the pick count read on the replay path.
        /// </summary>
        private const int SELECT_NUM = 1; // 選択数.
        /// <summary>
        /// Inclusive power cap for the second pick: a card with Power 10000 qualifies and one with
        /// 10001 does not. The same value is handed to the selection list as TargetPowerBorder.
        /// </summary>
        private const int POWER_BORDER = 10000;

        // フローの状態.
        private STATE m_State;
        /// <summary>
        /// How many cards were picked in the second selection; every loop over m_SelectCard and
        /// m_MoveEnd stops here, and BATTLE_DROP_CHECK adds it to the battle-area count.
        /// </summary>
        private int m_SelectNum;    // SELECT_NUM.
        /// <summary>
        /// Number of battle-area cards that must go, recomputed on every pass through
        /// BATTLE_DROP_CHECK.
        /// </summary>
        private int m_DropNum;
        /// <summary>
        /// Which drop is in progress: it indexes m_DropIndex on replay and the SELECT_DROP_INDEX
        /// log slots on the acting side, and advances after each finished drop.
        /// </summary>
        private int m_DropCnt;
        /// <summary>
        /// Character names tested against energy cards with CardTable.IsContainChar; each name
        /// contributes at most one selectable target to the count in ENERGY_SELECT.
        /// </summary>
        string[] TARGET_CARD_CHARID = new string[] { "孫悟空", "ピッコロ" };
        /// <summary>
        /// Per picked card, whether the arrival effect and sound in EXEC have already played, so
        /// they fire once even though EXEC runs every frame.
        /// </summary>
        private bool[] m_MoveEnd = new bool[SELECT_NUM];
        private Card[] m_SelectCard = new Card[SELECT_NUM];    // SELECT_NUM.
        /// <summary>
        /// Battle-area indices to drop when replaying, filled from the log in
        /// ENERGY_CONNECT_WAITING.
        /// </summary>
        private int[] m_DropIndex = new int[SELECT_NUM];    // SELECT_NUM.
        /// <summary>
        /// Sub-flow that removes one battle-area card; started in BATTLE_DROP_CHECK and polled in
        /// BATTLE_DROP.
        /// </summary>
        private BattleToDrop m_BattleToDrop = new BattleToDrop();

        // スキルのパラメータ.
        public enum SKILL_PARAM_0231
        {
            /// <summary>
            /// Values start at 3 so each member indexes PlayLogInfo.Param directly: the two energy
            /// indices sit in slots 3 and 4, the pick count in 5, the picked index in 6, the drop
            /// count in 7 and the first drop index in 8.
            /// </summary>
            SELECT_ENERGY_INDEX = 3,    // 選択したカードのインデックス（エネルギー）
            SELECT_ENERGY_INDEX_2,      // 選択したカードのインデックス（エネルギー）
            SELECT_CHARA_NUM,           // 選択したカードの枚数.
            SELECT_CHARA_INDEX,         // 選択したキャラのインデックス.
            SELECT_DROP_NUM,            // ドロップ枚数.
            SELECT_DROP_INDEX,          // ドロップキャラのインデックス.
        };

        /// <summary>
        /// インスタンスを作成します.
        /// </summary>
        /// <returns> インスタンス.</returns>
        public static SkillBase Create()
        {
            return new Activated();
        }

        /// <summary>
        /// スキル種類を返します.
        /// </summary>
        /// <returns>スキル種類.</returns>
        public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ACTIVATED_MAIN; }

        /// <summary>
        /// スキルの演出を再生します.
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        /// <summary>
        /// 演出を再生するか.
        /// </summary>
        /// <returns></returns>
        public override bool IsPlayEffect()
        {
            return false;
        }

        /// <summary>
        /// スキル効果中か.
        /// </summary>
        /// <returns>スキル効果中ならtrue.</returns>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            // Any state other than NONE counts as running, including SELECT_OUT and
            // ENERGY_SELECT_OUT while a callback is awaited.
            return m_State != STATE.NONE;
        }

        /// <summary>
        /// 実行出来るか.
        /// </summary>
        /// <param name="state_info">状態情報.</param>
        /// <param name="current_player">カード保持者プレイヤー.</param>
        /// <param name="target_player">対戦プレイヤー.</param>
        /// <returns>実行出来るならtrue.</returns>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Before the skill starts, each condition must hold in turn: skill enabled, main
            // phase, the holder's turn, and at least ENERGY_NUM energy cards; SetReady is told the
            // verdict and its result is returned.
            if (m_State == STATE.NONE)
            {
                if (!IsEnableSkill(current_player, target_player))
                {
                    return SetReady(false);
                }

                if (state_info.Phase != Battle.StateInfo.PHASE.MAIN)
                {
                    return SetReady(false);
                }

                if (!IsCurrentTurn(state_info, current_player))
                {
                    return SetReady(false);
                }

                if (current_player.EnergyCard.Count < ENERGY_NUM)
                {
                    return SetReady(false);
                }

                return SetReady(true);
            }

            // Once running, the skill keeps reporting true until IsEndTurn reports the end of the
            // turn.
            if (!IsEndTurn(state_info))
            {
                return SetReady(false);
            }

            return true;
        }

        /// <summary>
        /// スキル効果を開始.
        /// </summary>
        /// <param name="current_player">カード保持者プレイヤー.</param>
        /// <param name="target_player">対戦プレイヤー.</param>
        /// <param name="log">ログ情報.</param>
        /// <returns>処理を実施した場合trueを返します.falseの場合、同フレームでUpdateを行ないません.</returns>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Only a stopped skill starts; a Start while already running stops it instead and
            // returns false.
            if (m_State == STATE.NONE)
            {
                // ターゲット選択Index初期化.
                m_SelectNum = 0;
                // Cleared on every start so a previous run's drop count and arrival flags do not
                // carry over into this one.
                m_DropCnt = 0;
                for (int i = 0; i < SELECT_NUM; i++)
                {
                    m_MoveEnd[i] = false;
                }

                this.PlayLogInfo = log;

                SetReady(false);
                // IsPlayPlayerLog decides the path: when true the local side chooses the cards
                // starting at IN, otherwise the choices are replayed from the log starting at
                // CONNECT_WAITING.
                m_State = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) ? STATE.IN : STATE.CONNECT_WAITING;

                return true;
            }
            Stop();

            return false;
        }

        /// <summary>
        /// スキル効果の更新.
        /// </summary>
        /// <param name="phase">フェイズ情報.</param>
        /// <param name="current_player">カード保持者プレイヤー.</param>
        /// <param name="target_player">対戦プレイヤー.</param>
        /// <returns>スキル効果が完了した場合trueを返します.</returns>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                case STATE.CONNECT_WAITING:
                    for (int j = 0; j < ENERGY_NUM; j++)
                    {
                        // Replay path: the two energy indices come from log slots 3 and 4, and an
                        // index outside EnergyCard is skipped instead of being used.
                        int energy_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_ENERGY_INDEX + j];
                        if (energy_index < 0 || energy_index >= current_player.EnergyCard.Count)
                        {
                            continue;
                        }
                        Card energy_card = current_player.EnergyCard[energy_index].Card;

                        energy_card.Info.Position = CardInfo.POSITION.DROP;
                        // Drop positions follow the current end of DropCard, offset by j so the
                        // two cards take consecutive slots; with 5 drop cards they get 5 and 6.
                        energy_card.Info.PosIndex = current_player.DropCard.Count + j;
                        energy_card.Info.SetState(CardInfo.STATE.CONTROL, false);
                        energy_card.Info.SetState(CardInfo.STATE.HIDE, false);
                        // Setting MOVE starts the card's movement; CONNECT_MOVE waits until it is
                        // cleared.
                        energy_card.Info.SetState(CardInfo.STATE.MOVE, true);
                    }
                    m_State = STATE.CONNECT_MOVE;
                    break;
                case STATE.CONNECT_MOVE:
                    {
                        bool is_move = false;
                        // Stays in CONNECT_MOVE while any energy entry marked DROP still has MOVE
                        // set, then joins the acting side's path at ENERGY_SELECT.
                        for (int i = 0; i < current_player.EnergyCard.Count; i++)
                        {
                            if (current_player.EnergyCard[i].Position == CardInfo.POSITION.DROP)
                            {
                                if (current_player.EnergyCard[i].IsState(CardInfo.STATE.MOVE))
                                {
                                    is_move = true;
                                    break;
                                }
                            }
                        }
                        if (is_move == false)
                        {
                            m_State = STATE.ENERGY_SELECT;
                        }
                    }
                    break;
                case STATE.IN:
                    // Acting side: opens the selection list over the holder's energy area with
                    // NeedNum set to ENERGY_NUM, shows the confirm window and DECIDE button, and
                    // closes the hand scroll list.
                    Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

                    // ターゲット選択開始.
                    // エネルギーエリアから選択.
                    Field.Instance.m_SelectCardListFlow.TypeClear();
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                    Field.Instance.m_SelectCardListFlow.NeedNum = ENERGY_NUM;
                    Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
                    Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY);
                    Field.Instance.m_HandScrollList.End();

                    // 選択終了に移行.
                    m_State = STATE.SELECT;
                    break;
                case STATE.SELECT:
                    // ターゲットを選択.
                    if (Field.Instance.m_SelectCardListFlow.Update())
                    {
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        // 選択終了演出開始.
                        Field.Instance.m_SelectCardListFlow.OutDrop(() =>
                        {
                            // ログ情報にインデックスを記録.
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                for (int i = 0; i < ENERGY_NUM; i++)
                                {
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_ENERGY_INDEX + i] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
                                }
                            }

                            // 選択したエネルギーを控え室へ移動.
                            m_State = STATE.ENERGY_SELECT;
                        });
                        // 選択中に移行.
                        m_State = STATE.SELECT_OUT;
                    }
                    break;
                case STATE.ENERGY_SELECT:
                    // 選択したエネルギー２枚を控え室へ移動開始.
                    int drop_card_num = current_player.AppendList(current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP);
                    // 移動したカードのインデックスを更新.
                    int index_update_num = current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);

                    // The on-screen energy and drop counts are refreshed from the lists after the
                    // two cards leave the energy area.
                    Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, Info.PlayerType);
                    Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);
                    // With energy left, the acting side opens a second selection and a replaying
                    // side goes to ENERGY_CONNECT_WAITING. With none left nothing can be picked,
                    // so the acting side logs zero picks and -1 indices, and EXEC ends at once
                    // because m_SelectNum is still 0 from Start.
                    if (current_player.EnergyCard.Count > 0)
                    {
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            // Counts names that have at least one qualifying energy card: the
                            // inner loop stops at the first match, so each name adds 0 or 1. One
                            // match for the first name and none for the second gives 1, so NeedNum
                            // is Math.Min(1, SELECT_NUM) = 1; no match gives NeedNum 0.
                            int MAX_TARGET_NUM = 0;
                            foreach (string NAME in TARGET_CARD_CHARID)
                            {
                                int current_num = 0;
                                for (int i = 0; i < current_player.EnergyCard.Count; i++)
                                {
                                    if ((CardTable.IsContainChar(current_player.EnergyCard[i].CharaID, NAME))
                                        && current_player.EnergyCard[i].Power <= POWER_BORDER
                                        )
                                    {
                                        current_num++;
                                        break;
                                    }
                                }
                                MAX_TARGET_NUM += Math.Min(current_num, SELECT_NUM);
                            }
                            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                            Field.Instance.m_SelectCardListFlow.TypeClear();
                            // The list is filtered by the registered names and by
                            // TargetPowerBorder, the same tests used for the count above.
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_POWER_BORDER);
                            Field.Instance.m_SelectCardListFlow.TargetPowerBorder = POWER_BORDER;
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                            Field.Instance.m_SelectCardListFlow.NeedNum = Math.Min(MAX_TARGET_NUM, SELECT_NUM);
                            for (int i = 0; i < TARGET_CARD_CHARID.Length; i++)
                            {
                                Field.Instance.m_SelectCardListFlow.AddTargetCharaID(TARGET_CARD_CHARID[i], SELECT_NUM);
                            }
                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
                            Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY);
                            Field.Instance.m_HandScrollList.End();
                            m_State = STATE.ENERGY_SELECT_WAIT;
                        }
                        else
                        {
                            m_State = STATE.ENERGY_CONNECT_WAITING;
                        }
                    }
                    else
                    {
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_CHARA_NUM] = 0;	//選択したカードの数
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_CHARA_INDEX] = -1;	//選択したカードのインデックス
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_DROP_NUM] = 0;	//ドロップしたカードの数
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_DROP_INDEX] = -1;	//ドロップしたカードのインデックス

                            PlayLog.Instance.AddLog(this.PlayLogInfo);
                        }

                        m_State = STATE.EXEC;
                    }
                    break;
                case STATE.ENERGY_SELECT_WAIT:
                    // The chess clock runs for this player while they choose and is stopped once
                    // the choice is confirmed.
                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                    }
                    // 選択終了を待機.
                    if (Field.Instance.m_SelectCardListFlow.Update())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                        // ボタンを隠す.
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        // 選択終了演出開始.
                        Field.Instance.m_SelectCardListFlow.Out(() =>
                        {
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                // The drop slots are reset first so a run without overflow still
                                // logs 0 drops and index -1.
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_CHARA_INDEX] = -1;	//選択したカードのインデックス
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_DROP_NUM] = 0;	//ドロップしたカードの数
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_DROP_INDEX] = -1;	//ドロップしたカードのインデックス

                                // 選択したターゲットをログに記録する.
                                m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_CHARA_NUM] = m_SelectNum;
                                
                                for (int i = 0; i < m_SelectNum; ++i)
                                {
                                    m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                    // The logged value is the card's PosIndex in the energy area,
                                    // which ENERGY_CONNECT_WAITING looks up in EnergyCard on the
                                    // other side.
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_CHARA_INDEX + i] = m_SelectCard[i].Info.PosIndex;
                                }
                                //戦闘エリア溢れチェック
                                if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
                                {
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
                                }
                            }
                            // 戦闘エリアキャラカード溢れチェック
                            m_State = STATE.BATTLE_DROP_CHECK;
                        });
                        // 選択終了に移行.
                        m_State = STATE.ENERGY_SELECT_OUT;
                    }
                    break;
                case STATE.ENERGY_CONNECT_WAITING:
                    {
                        // Replay path: the pick count is clamped to 0..SELECT_NUM and out-of-range
                        // energy indices are skipped, so m_SelectNum counts only cards actually
                        // found.
                        int select_num = Mathf.Clamp(this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_CHARA_NUM], 0, SELECT_NUM);
                        m_SelectNum = 0;
                        for (int i = 0; i < select_num; ++i)
                        {
                            int select_power_embryo_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_CHARA_INDEX + i];
                            if (select_power_embryo_index < 0 || select_power_embryo_index >= current_player.EnergyCard.Count)
                            {
                                continue;
                            }
                            m_SelectCard[m_SelectNum] = current_player.EnergyCard[select_power_embryo_index].Card;
                            m_SelectNum++;
                        }
                        // The drop count is clamped to m_DropIndex's length before copying, and
                        // m_DropCnt restarts at 0 so the first drop uses the first logged index.
                        int num = Mathf.Clamp(this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_DROP_NUM], 0, m_DropIndex.Length);
                        for (int i = 0; i < num; i++)
                        {
                            m_DropIndex[i] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_DROP_INDEX + i];
                        }
                        m_DropCnt = 0;
                        m_State = STATE.BATTLE_DROP_CHECK;
                    }
                    break;
                case STATE.BATTLE_DROP_CHECK:
                    // Loops with BATTLE_DROP: each pass starts one drop while picked plus existing
                    // battle cards exceed CHARA_PLACE_MAX, and moves to ENERGY_MOVE once they fit.
                    // The acting side starts the flow with true and index 0; the replaying side
                    // passes the logged index, or 0 when m_DropCnt is outside m_DropIndex.
                    if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
                    {
                        m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange, false, false);
                        }
                        else
                        {
                            int drop_index = (m_DropCnt >= 0 && m_DropCnt < m_DropIndex.Length) ? m_DropIndex[m_DropCnt] : 0;
                            m_BattleToDrop.StartFlow(false, drop_index, StateInfo.IsBattleChange, false, false);
                        }
                        m_State = STATE.BATTLE_DROP;
                    }
                    else
                    {
                        m_State = STATE.ENERGY_MOVE;
                    }
                    break;
                case STATE.BATTLE_DROP:
                    if (m_BattleToDrop.UpdateFlow(Info, current_player))
                    {
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            // The acting side records which card was dropped in the slot for this
                            // drop before m_DropCnt advances for the next pass.
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0231.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
                        }
                        m_DropCnt++;

                        m_State = STATE.BATTLE_DROP_CHECK;
                    }
                    break;
                case STATE.ENERGY_MOVE:
                    // ボタンを隠す.
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                    // The acting side's log is added only now, after every selection and drop
                    // index has been written.
                    if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                    {
                        PlayLog.Instance.AddLog(this.PlayLogInfo);
                    }
                    // 選択したターゲットを、自分の戦闘エリアに配置.
                    for (int i = 0; i < m_SelectNum; i++)
                    {
                        // Each picked card is marked as moving, placed after the current battle
                        // cards and appended to CharacterCard; with 3 battle cards and one pick it
                        // gets PosIndex 3 and PosNum 4. Successive cards start 0.5 s apart.
                        m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);

                        m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.HIDE, false);
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);

                        m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
                        m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
                        m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;
                        m_SelectCard[i].Info.SkillReset();

                        float delay = i * 0.5F;
                        m_SelectCard[i].SetDelay(delay);

                        current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
                    }
                    // 移動したカードのインデックスを更新.
                    current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);
                    Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, Info.PlayerType);
                    m_State = STATE.EXEC;
                    break;
                case STATE.EXEC:
                    {
                        // Finishes only when no picked card is still moving; as each one stops,
                        // the aura effect and card-set sound play once, guarded by m_MoveEnd.
                        bool is_move = false;
                        for (int i = 0; i < m_SelectNum; i++)
                        {
                            if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                            {
                                is_move = true;
                            }
                            else if (!m_MoveEnd[i])
                            {
                                EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot());
                                DSM.Play("SE", "18_cardset");
                                m_MoveEnd[i] = true;
                            }
                        }
                        // スキル終了条件を満たしている.
                        if (!is_move)
                        {
                            ret = true;
                        }
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// スキル効果停止.
        /// </summary>
        public override void Stop()
        {
            // Only the state is reset; counters and flags are cleared by the next Start.
            m_State = STATE.NONE;
        }

        /// <summary>
        /// カードの状態が復元される場合の処理を記述します.(滑りこみ成功、カットイン等で表を向いた場合等).
        /// </summary>
        public override void Reset()
        {
            Stop();
        }
    }
}
