/*
 * Runs a main-phase activated skill from a card in the character position as a state machine. It
 * sends one hand card to the drop, runs LifeToDrop, and lets the player pick up to one drop card
 * with Cost at most 1 that passes IsNonSkill to place as a character. If the field would then
 * exceed Defines.CHARA_PLACE_MAX, it drops battle characters, and it finally runs
 * TargetCharaToBreak on the opponent's characters with Cost at most 2. IsExecute checks
 * eligibility once per turn, Start begins the hand-drop flow, and Update is polled until EXEC
 * returns true. The acting side records each choice in PlayLogInfo.Param and adds the log. The
 * other side jumps from LIFE_DROP to CONNECT_MOVE and follows the logged values.
 */
using UnityEngine;

namespace Battle.Skill_0516
{
    // AC:陽光鼓舞騎士アレサンドロ
    public class Activated : SkillBase
    {
        // 定数宣言 //
        private const int CHARA_LEVEL_BORDER = 1;    // 選択できるキャラのレベル上限
        private const int SELECT_NUM = 1;    // 選択数
        /// <summary>
        /// Inclusive cost limit: target characters with Cost up to this value are raised for the
        /// break flow, the rest are dimmed.
        /// </summary>
        private const int BREAK_LEVEL_BORDER = 2;    // ブレイクできるコスト上限
        private const int BREAK_NUM = 1;     // ブレイク数

        // 計算用データ //
        public enum SKILL_PARAM_0516 : int   // ログに保存する計算用データのPramの配列番号
        {
            /// <summary>
            /// The following members take the values 4 to 8 in order; the entries for selected
            /// characters and drop positions are addressed as base + i, so each selection or drop
            /// uses the slot at that offset.
            /// </summary>
            SELECT_HAND_INDEX = 3,		// 使用した手札		ログ保存

            SELECT_CHARACTER_NUM,      // 選択し、ドロップからキャラに移動するカードの数
            SELECT_CHARACTER_INDEX,	   // 選択し、ドロップからキャラに移動するカードのポジション

            SELECT_DROP_NUM,        // 新規入場で対象に入ったドロップの枚数
            SELECT_DROP_INDEX,      // 新規入場で対象に入ったドロップのポジション

            SELECT_BREAK_INDEX,     // 選択し、ブレイクするキャラのポジション
        }

        /// <summary>
        /// Update runs these in order FADE, HAND_DROP, LIFE_DROP, then SELECT and SELECT_OUT on the
        /// acting side or CONNECT_MOVE on the other, then BATTLE_DROP_CHECK and BATTLE_DROP as a
        /// loop, DROP_MOVE, DROP_MOVE_WAIT, optionally CHARA_BREAK, and EXEC.
        /// </summary>
        private enum STATE : int
        {
            NONE,
            FADE,
            HAND_DROP,
            LIFE_DROP,
            SELECT,
            SELECT_OUT,
            BATTLE_DROP_CHECK,
            BATTLE_DROP,
            DROP_MOVE,
            DROP_MOVE_WAIT,
            CONNECT_MOVE,
            CHARA_BREAK,
            EXEC,
        }

        // シーケンス //
        private STATE m_State;

        // ローカル変数 //
        private int m_ExecTurn;             // スキルを実行したターン
        private int m_SelectNum;            // 選択数
        private int m_DropNum;              // ドロップになる数
        /// <summary>
        /// Index of the next battle drop within the SELECT_DROP_INDEX entries and m_DropIndex;
        /// reset to 0 before each BATTLE_DROP_CHECK loop.
        /// </summary>
        private int m_DropCnt;              // ドロップ用カウンタ

        /// <summary>
        /// All three arrays have one entry per possible selection; m_MoveEnd is cleared in Start so
        /// the arrival effect plays once per card per activation.
        /// </summary>
        private Card[] m_SelectCard = new Card[SELECT_NUM];	// 選択したカード
        private bool[] m_MoveEnd = new bool[SELECT_NUM];	// 数だけ出すカードの移動が完了したか
        private int[] m_DropIndex = new int[SELECT_NUM];		// ドロップになるカードの位置

        // サブフロー //
        private HandToDrop m_HandToDrop = new HandToDrop();
        private LifeToDrop m_LifeToDrop = new LifeToDrop();
        private BattleToDrop m_BattleToDrop = new BattleToDrop();
        private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

        // 生成 //
        public static SkillBase Create()
        {
            return new Activated();
        }

        // 種類 //
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;  // スキルが入っている部分
        }

        // エフェクトを鳴らす //
        public override void PlaySkillEffect()
        {
            // スキルの出現位置にエフェクトを置く
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot());
        }

        /// <summary>
        /// The skill plays its own effect, and returns false here.
        /// </summary>
        public override bool IsPlayEffect()
        {
            return false;
        }

        public override bool IsRunning(Player current_player, Player target_player)
        {
            // Reports running for every state other than NONE, including EXEC until Stop resets
            // it.
            if (m_State != STATE.NONE)
            {
                return true;
            }
            return false;
        }

        // 発動条件 //
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // From NONE the skill is ready only in the MAIN phase, on its owner's turn, while the
            // card is in the CHARACTER position and the hand has at least one card; the turn is
            // recorded for the once-per-turn check below.
            if (m_State == STATE.NONE)
            {
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady(false);
                }
                if (!IsCurrentTurn(state_info, current_player))  // 自分のターンかどうかを調べて、自分のターンでないなら失敗
                {
                    return SetReady(false);
                }


                if (Info.Position != CardInfo.POSITION.CHARACTER)  // キャラ以外ならfalseを返す
                {
                    return SetReady(false);
                }

                // 手札が1枚以上あるか //
                if (current_player.HandCard.Count > 0)
                {
                    m_ExecTurn = state_info.Turn;
                    return SetReady(true);
                }
                else
                {
                    return SetReady(false);
                }

            }
            else if (m_ExecTurn == state_info.Turn)  // スキルを実行したターンと同じ時
            {
                // Once started, further checks in the same turn report not ready, so the skill
                // cannot be used twice in the turn it ran; in a later turn this branch is passed
                // and true is returned.
                return SetReady(false);
            }
            return true;
        }

        // 開始 //
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Only a skill in NONE can start; m_MoveEnd is cleared, the given log is adopted, and
            // HandToDrop starts with a flag saying whether the log belongs to this side.
            if (m_State == STATE.NONE)
            {
                for (int i = 0; i < SELECT_NUM; i++)
                {
                    m_MoveEnd[i] = false;
                }

                this.PlayLogInfo = log;

                // 手札から1枚ドロップにする //
                if (!PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                {
                    // For a received log, the discarded hand position comes from Param slot 3
                    // instead of player input.
                    m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_HAND_INDEX];
                }
                m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                m_HandToDrop.StartFlow(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo));

                m_State = STATE.FADE;
                SetReady(false);
                return true;
            }
            // Calling Start while a run is in progress cancels it back to NONE.
            Stop();
            return false;
        }

        // 更新 //
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;

            switch (m_State)
            {
                case STATE.FADE:
                    {
                        // Fades in and moves to HAND_DROP on the next Update.
                        Field.Instance.m_FieldUI.FadeIn();
                        m_State = STATE.HAND_DROP;
                    }
                    break;

                case STATE.HAND_DROP:
                    {
                        // When the hand drop finishes, the fade is removed and the acting side
                        // records which hand card was used.
                        if (m_HandToDrop.UpdateFlow(this.Info, current_player))
                        {
                            Field.Instance.m_FieldUI.FadeOut(null, 0.0f);

                            // 選択したものを記憶 //
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                            }

                            // On the acting side, when exactly one life card remains at this
                            // point, the log is added now with no selected character and -1 for
                            // the character and break slots; LifeToDrop still runs afterwards.
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) && (current_player.LifeCard.Count == 1))
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_CHARACTER_NUM] = 0;
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_CHARACTER_INDEX] = -1;
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_BREAK_INDEX] = -1;

                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }

                            // CHARA_LEVEL_BORDER, value 1, is passed as the flow's argument.
                            m_LifeToDrop.StartFlow(CHARA_LEVEL_BORDER);
                            m_State = STATE.LIFE_DROP;
                        }
                    }
                    break;

                case STATE.LIFE_DROP:
                    {
                        if (m_LifeToDrop.UpdateFlow(phase, current_player, target_player))
                        {
                            // Only the acting side opens the selection list; the other side
                            // already has the full log and goes to CONNECT_MOVE.
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {

                                // テキスト変更
                                Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                                Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

                                // 選択リスト表示
                                int drop_num = 0;
                                // Counts drop cards the list will accept, Cost at most 1 and
                                // passing IsNonSkill, so NeedNum becomes min(count, SELECT_NUM);
                                // e.g. zero eligible cards gives NeedNum 0, letting the list
                                // finish without a choice.
                                for (int i = 0; i < current_player.DropCard.Count; i++)
                                {
                                    if ((current_player.DropCard[i].Cost <= CHARA_LEVEL_BORDER) && IsNonSkill(current_player.DropCard[i]))
                                    {
                                        drop_num++;
                                    }
                                }
                                // The list is reset and configured as a required-count,
                                // level-limited, IsNonSkill-filtered selection over this player's
                                // drop.
                                Field.Instance.m_SelectCardListFlow.TypeClear();
                                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);
                                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);	// スキル無し
                                Field.Instance.m_SelectCardListFlow.NeedNum = System.Math.Min(drop_num, SELECT_NUM);		// Lvは低くて出せないなら出せない分を残す
                                Field.Instance.m_SelectCardListFlow.TargetLevelBorder = CHARA_LEVEL_BORDER;
                                Field.Instance.m_SelectCardListFlow.In(phase, current_player, this.Info.PlayerType, CardInfo.POSITION.DROP);
                                Field.Instance.m_HandScrollList.End();

                                m_State = STATE.SELECT;
                            }
                            else
                            {
                                // スキルログでないため、相手の動作は終わっている
                                m_State = STATE.CONNECT_MOVE;
                            }
                        }
                    }
                    break;

                case STATE.SELECT:
                    {
                        //選択時間を止めるかどうか
                        if (ChessClock.Instance.IsStop())
                        {
                            // The owner's clock runs only while the list is open and stops once
                            // the list reports completion.
                            ChessClock.Instance.CountStart(this.Info.PlayerType);
                        }

                        if (Field.Instance.m_SelectCardListFlow.Update())
                        {
                            ChessClock.Instance.StopTime();

                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                            // The state becomes SELECT_OUT, which has no case in the switch, so
                            // Update returns false until this callback runs after the list closes
                            // and sets BATTLE_DROP_CHECK.
                            Field.Instance.m_SelectCardListFlow.Out(
                                () =>
                                {
                                    // 記録 //
                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_CHARACTER_NUM] = 0;
                                    // The count and per-selection slots are cleared to 0 and -1
                                    // before the actual selections are written, so unused slots
                                    // never keep old values.
                                    for (int i = 0; i < SELECT_NUM; i++)
                                    {
                                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_CHARACTER_INDEX + i] = -1;
                                    }

                                    m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();

                                    this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_CHARACTER_NUM] = m_SelectNum;
                                    for (int i = 0; i < m_SelectNum; i++)
                                    {
                                        m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_CHARACTER_INDEX + i] = m_SelectCard[i].Info.PosIndex;
                                    }

                                    //４以上になるなら、ドロップ
                                    if ((m_SelectNum + current_player.CharacterCard.Count) > Defines.CHARA_PLACE_MAX)
                                    {
                                        // Logged for the other side as the number of battle drops
                                        // needed; e.g. with CHARA_PLACE_MAX characters already
                                        // placed and one card selected, this stores 1.
                                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_DROP_NUM] = (m_SelectNum + current_player.CharacterCard.Count) - Defines.CHARA_PLACE_MAX;
                                    }

                                    m_DropCnt = 0;
                                    m_State = STATE.BATTLE_DROP_CHECK;
                                }
                            );
                            m_State = STATE.SELECT_OUT;
                        }
                    }
                    break;

                case STATE.CONNECT_MOVE:
                    {
                        // ログの値を取得 //
                        m_SelectNum = this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_CHARACTER_NUM];
                        // Rebuilds the selected cards from the logged drop positions, taking them
                        // from this player's DropCard list as it is at this point.
                        for (int i = 0; i < m_SelectNum; i++)
                        {
                            int select_index = this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_CHARACTER_INDEX + i];
                            m_SelectCard[i] = current_player.DropCard[select_index].Card;
                        }

                        // Copies each logged battle-drop position so BATTLE_DROP_CHECK can pass
                        // them to BattleToDrop in order.
                        for (int i = 0; i < this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_DROP_NUM]; i++)
                        {
                            m_DropIndex[i] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_DROP_INDEX + i];
                        }


                        m_DropCnt = 0;
                        m_State = STATE.BATTLE_DROP_CHECK;
                    }
                    break;

                // Loop head: the overflow is recomputed from the current character count on each
                // pass, so the loop continues through BATTLE_DROP until the selected cards fit
                // within CHARA_PLACE_MAX.
                case STATE.BATTLE_DROP_CHECK:
                    {
                        //４以上になるなら、ドロップ
                        if ((m_SelectNum + current_player.CharacterCard.Count) > Defines.CHARA_PLACE_MAX)
                        {
                            m_DropNum = (m_SelectNum + current_player.CharacterCard.Count) - Defines.CHARA_PLACE_MAX;

                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                // The acting side chooses each card to drop (true, 0), while the
                                // other side passes the logged position for the current m_DropCnt.
                                m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange, false, false);
                            }
                            else
                            {
                                m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange, false, false);
                            }
                            m_State = STATE.BATTLE_DROP;
                        }
                        else
                        {
                            m_State = STATE.DROP_MOVE;
                        }
                    }
                    break;

                case STATE.BATTLE_DROP:
                    {
                        if (m_BattleToDrop.UpdateFlow(this.Info, current_player))
                        {
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                // The acting side records each dropped position at offset
                                // m_DropCnt before the counter advances.
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
                            }

                            m_DropCnt++;
                            m_State = STATE.BATTLE_DROP_CHECK;

                        }

                    }
                    break;

                case STATE.DROP_MOVE:
                    {
                        // キャラへ移動
                        for (int i = 0; i < m_SelectNum; i++)
                        {
                            // Each selected card is logged as a PLACE_BATTLE action, set moving to
                            // the character area after the existing characters, e.g. with 2
                            // characters and 1 selected card it gets PosIndex 2 and PosNum 3, and
                            // cards start 0.5 seconds apart.
                            m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
                            m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
                            m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                            m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
                            m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
                            m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;
                            float move_delay = i * 0.5f;      // 0.5秒ずらす
                            m_SelectCard[i].SetDelay(move_delay);
                            current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
                        }
                        // Called after the loop, once every selected card has been appended as a
                        // character and its Position changed from DROP.
                        current_player.TrimList(current_player.DropCard, CardInfo.POSITION.DROP);

                        // カード数更新
                        Field.Instance.DropParamUpdate(current_player.DropCard.Count, this.Info.PlayerType);
                        m_State = STATE.DROP_MOVE_WAIT;
                    }
                    break;

                case STATE.DROP_MOVE_WAIT:
                    {
                        // A card that has stopped moving gets the aura effect and sound once,
                        // guarded by m_MoveEnd; the break step waits until no selected card is
                        // moving.
                        bool move = false;
                        for (int i = 0; i < m_SelectNum; i++)
                        {
                            if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
                            {
                                move = true;
                            }
                            else if (!m_MoveEnd[i])
                            {
                                EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot());
                                DSM.Play("SE", "18_cardset");
                                m_MoveEnd[i] = true;
                            }
                        }

                        if (!move)
                        {
                            // Opponent characters with Cost at most BREAK_LEVEL_BORDER are raised
                            // above the fade as candidates and the rest are dimmed; EXEC undoes
                            // both.
                            int break_num = 0;
                            for (int i = 0; i < target_player.CharacterCard.Count; i++)
                            {
                                if (target_player.CharacterCard[i].Cost <= BREAK_LEVEL_BORDER)
                                {
                                    target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                    break_num++;
                                }
                                else
                                {
                                    target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
                                }
                            }

                            // With at least one candidate the break flow starts, using the logged
                            // Param slot 8 on the receiving side; otherwise the acting side adds
                            // its log here and the skill goes straight to EXEC.
                            if (break_num > 0)
                            {
                                Field.Instance.m_FieldUI.FadeIn();

                                bool is_my_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                                if (!is_my_player)
                                {
                                    m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_BREAK_INDEX];
                                }
                                m_TargetCharaToBreak.StartFlow(is_my_player, BREAK_NUM, false, StateInfo.IsBattleChange);

                                m_State = STATE.CHARA_BREAK;
                            }
                            else
                            {
                                if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                                {
                                    PlayLog.Instance.AddLog(this.PlayLogInfo);
                                }
                                m_State = STATE.EXEC;
                            }
                        }
                    }
                    break;

                case STATE.CHARA_BREAK:
                    {
                        if (m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player))
                        {
                            // The acting side writes the chosen break position, -1 if none, and
                            // adds the completed log.
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0516.SELECT_BREAK_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }
                            // The fade-out callback puts the target's energy cards back on the
                            // Default layer only when a character was actually chosen.
                            Field.Instance.m_FieldUI.FadeOut(() =>
                            {
                                // 送られた場合はエネルギー置き場レイヤーを戻しておく
                                if (m_TargetCharaToBreak.m_SelectCharaIndex[0] != -1)
                                {
                                    for (int i = 0; i < target_player.EnergyCard.Count; i++)
                                    {
                                        target_player.EnergyCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                    }
                                }
                            }, 0.0f);
                            m_State = STATE.EXEC;
                        }
                    }
                    break;

                case STATE.EXEC:
                    {
                        // Waits for the fade to end, restores layers and DIM on every target
                        // character, then returns true on each Update until Stop or Reset sets
                        // NONE.
                        if (!Field.Instance.m_FieldUI.IsFadeActive())
                        {
                            // CARDを元のレイヤーに戻す
                            for (int i = 0; i < target_player.CharacterCard.Count; i++)
                            {
                                target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                            }

                            result = true;
                        }
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returning to NONE makes IsRunning report false and lets IsExecute and Start run again.
        /// </summary>
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }
    }
}
