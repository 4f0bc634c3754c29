/*
 * Defines two skill objects for one card: Eternity only answers the skill-type query with
 * ETERNITY, while Activated is an energy-drop skill built through SetParam with a drop count of 1
 * and a power bonus of 5000. Activated works in two stages. While its state is NONE, IsExecute
 * decides whether it is ready; after that, each check tests whether the battle has ended so the
 * bonus can be withdrawn. Update steps a state machine that either replays the discard from the
 * play log (CONNECT_WAITING, CONNECT_MOVE) or lets the player pick energy cards (IN, SELECT), then
 * applies the bonus in UP. m_ContinueCnt counts the bonuses applied; PowerReset undoes each one
 * and clears the count.
 */
using UnityEngine;
using Battle;

namespace Battle
{
    namespace Skill_0438
    {
        /// <summary>
        /// Companion skill that only reports the ETERNITY type.
        /// </summary>
        public class Eternity : SkillBase
        {
            /// <summary>
            /// スキル生成
            /// </summary>
            public static SkillBase Create()
            {
                // Returns a new instance on each call, so no instance is shared between cards.
                return new Eternity();
            }

            public Eternity() { }

            /// <summary>
            /// スキル種別取得
            /// </summary>
            /// <returns>スキルタイプ</returns>
            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ETERNITY;
            }
        }

        /// <summary>
        /// Battle-phase skill: discard DROP_NUM energy to raise power by POWER_UP_PARAM until the
        /// battle ends. Per SetParam, it does not continue beyond one use.
        /// </summary>
        public class Activated : EnergyDropActivate
        {
            public Activated() { }

            /// <summary>
            /// Number of energy cards to discard, handed to SetParam in Create; the energy check
            /// and the selection list then read m_DropNum.
            /// </summary>
            private const int DROP_NUM = 1;
            /// <summary>
            /// Power added per boost: with one boost applied the card gains 5000, and PowerReset
            /// takes 5000 off for each counted boost.
            /// </summary>
            private const int POWER_UP_PARAM = 5000;

            public static SkillBase Create()
            {
                // Build through Create rather than the constructor, since only Create passes the
                // phase, drop count, bonus, end type and continue flag to SetParam.
                Activated ret = new Activated();

                ret.SetParam(StateInfo.PHASE.BATTLE, DROP_NUM, POWER_UP_PARAM, EnergyDropActivate.END_TYPE.BATTLE, false);

                return ret;
            }

            public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player)
            {
                // Kept so that UP and PowerReset, which later run without a state argument, can
                // pass it to the battle-field power calls.
                m_StateInfo = state_info;

                // NONE means the skill has not started; every check below must pass before it
                // reports ready.
                if (m_State == STATE.NONE)
                {
                    //効果発動不可
                    if (!IsEnableSkill(current_player, target_player))
                    {
                        return SetReady(false);
                    }

                    //ターンチェック
                    if (state_info.Phase != StateInfo.PHASE.DEFENSE)
                    {
                        // Outside DEFENSE the owner must be the turn player; in DEFENSE the
                        // opponent must be, so the skill can be used while defending against their
                        // attack.
                        if (!IsCurrentTurn(state_info, current_player))
                        {
                            return SetReady(false);
                        }
                    }
                    else
                    {
                        if (!IsCurrentTurn(state_info, target_player))
                        {
                            return SetReady(false);
                        }
                    }
                    
                    //配置チェック(キャラクターのみ)
                    if (Info.Position != CardInfo.POSITION.CHARACTER)
                    {
                        return SetReady(false);
                    }

                    //フェイズチェック
                    if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE)
                    {
                        // Together with the turn check, use is allowed only in the owner's BATTLE
                        // phase or in DEFENSE during the opponent's turn.
                        return SetReady(false);
                    }

                    //エネルギーが足りてるか
                    if (current_player.EnergyCard.Count < m_DropNum)
                    {
                        // Example: with m_DropNum at 1 and no energy cards, 0 < 1, so the skill is
                        // not ready.
                        return SetReady(false);
                    }

                    // Records the turn in which the skill became ready.
                    m_ExecTurn = state_info.Turn;

                    return SetReady(true);
                }
                else
                {
                    // Runs on every later check, so the boost is undone as soon as this card's
                    // battle is over or the card leaves play.
                    BattleEndCheck(state_info, current_player);

                    //ターン終了
                    if (!IsEndTurn(state_info))
                    {
                        // Until IsEndTurn holds the skill reports not ready, so it cannot restart
                        // that turn; once it holds, true is returned without calling SetReady.
                        return SetReady(false);
                    }

                    return true;
                }
            }

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool ret = false;

                switch (m_State)
                {
                case STATE.CONNECT_WAITING:
                    // Replay path: Param[3] holds the number of discarded cards and Param[4..]
                    // their energy indexes, as written in SELECT.
                    m_SelectNum = this.PlayLogInfo.Param[3];
                    for( int i = 0; i < m_SelectNum; i++ )
                    {
                        int freg_idx = this.PlayLogInfo.Param[4 + i];
                        // freg_idx indexes the current EnergyCard list, so it must still match the
                        // logged order; nothing leaves EnergyCard before TrimList in UP.
                        m_SelectCard = current_player.EnergyCard[freg_idx].Card;

                        //カード移動
                        m_SelectCard.Info.Position = CardInfo.POSITION.DROP;
                        // Drop indexes continue after the current drop pile, since the cards only
                        // join DropCard later in UP.
                        m_SelectCard.Info.PosIndex = current_player.DropCard.Count + i;
                        // Sets MOVE, which CONNECT_MOVE polls until it is cleared.
                        m_SelectCard.Info.SetState(CardInfo.STATE.CONTROL, false);
                        m_SelectCard.Info.SetState(CardInfo.STATE.HIDE, false);
                        m_SelectCard.Info.SetState(CardInfo.STATE.MOVE, true);
                    }

                    m_State = STATE.CONNECT_MOVE;
                    break;

                case STATE.CONNECT_MOVE:
                    // Waits only on the last moved card, on the assumption that all moves finish
                    // together.
                    if (m_SelectCard.Info.IsState(CardInfo.STATE.MOVE))
                    {
                        // Returns false and stays in CONNECT_MOVE until the flag clears.
                        break;
                    }

                    m_State = STATE.UP;
                    break;

                case STATE.IN:
                    // Interactive path: shows a confirm prompt and an energy-card selection list
                    // of type NUM_NEED sized to m_DropNum, and closes the hand scroll list.
                    Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));          //確認テキストセット
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true);                    //確認ウインドウの表示

                    Field.Instance.m_SelectCardListFlow.TypeClear();
                    Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
                    Field.Instance.m_SelectCardListFlow.NeedNum = m_DropNum;
                    Field.Instance.m_SelectCardListFlow.In(phase, current_player, this.Info.PlayerType, CardInfo.POSITION.ENERGY);

                    Field.Instance.m_HandScrollList.End();

                    m_State = STATE.SELECT;
                    break;

                case STATE.SELECT:
                    // Until the selection list reports done, the state stays SELECT and Update
                    // returns false.
                    if ( Field.Instance.m_SelectCardListFlow.Update() )
                    {
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                        // The move to UP happens inside the OutDrop callback, so UP is not reached
                        // until that callback runs.
                        Field.Instance.m_SelectCardListFlow.OutDrop(() =>
                        {
                            // Only when IsPlayPlayerLog holds is the selection written to Param[3]
                            // and Param[4..] and logged, giving the layout CONNECT_WAITING reads
                            // back.
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                this.PlayLogInfo.Param[3] = m_SelectNum;
                                for( int i = 0; i < m_SelectNum; i++ )
                                {
                                    m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
                                    this.PlayLogInfo.Param[4 + i] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
                                }
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }
                            
                            m_State = STATE.UP;
                        });
                    }
                    break;

                case STATE.UP:
                    int move_num = 0;
                    // AppendList and TrimList are called with DropCard and EnergyCard and the DROP
                    // and ENERGY positions, and the UI counts are refreshed from the resulting
                    // list sizes.
                    move_num = current_player.AppendList(current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP);
                    int trim_num = current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);

                    Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, Info.PlayerType);       //エネルギー数
                    Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);             //ドロップ枚数

                    // The boost applies only when the hero's feature passes IsFeatureMogina; if
                    // not, the energy is still spent and nothing is gained.
                    if (CardTable.IsFeatureMogina(current_player.HeroCard.FeatureID))
                    {
                        if (m_Phase == StateInfo.PHASE.BATTLE)
                        {
                            BattleFieldPowerUp(m_StateInfo, current_player, target_player, m_UpParam);
                        }
                        else
                        {
                            CommonFieldPowerUp(m_CurrentPlayer, m_UpParam);
                        }
                        // Each boost applied is counted so PowerReset removes exactly that many.
                        m_ContinueCnt++;
                    }

                    m_State = STATE.UP_WAITING;
                    break;

                case STATE.UP_WAITING:
                    //継続確認
                    if (m_IsContinue)
                    {
                        // With m_IsContinue set, the skill returns to NONE and can be checked
                        // again; otherwise it stays in UP_WAITING, where IsExecute keeps calling
                        // BattleEndCheck.
                        m_State = STATE.NONE;
                    }

                    // True tells the caller this activation is finished, whether or not it
                    // continues.
                    ret = true;
                    break;
                }

                return ret;
            }

            /// <summary>
            /// Called from IsExecute on every check after activation; the bonus is withdrawn when
            /// IsCurrentBattlePhase holds for the owner or IsEffectExitPos holds for this card.
            /// </summary>
            private void BattleEndCheck(StateInfo state_info, Player current_player)
            {
                //対象の戦闘が終了したら解除
                if (IsCurrentBattlePhase(state_info, current_player) || IsEffectExitPos(Info))
                {
                    PowerReset();
                }
            }

            private void PowerReset()
            {
                //戻す
                for (int i = 0; i < m_ContinueCnt; i++)
                {
                    // The boost is removed by the same route, battle or common field, that was
                    // used to add it, depending on the stored phase.
                    if (m_Phase == StateInfo.PHASE.BATTLE)
                    {
                        BattleFieldPowerDown(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, m_UpParam);
                    }
                    else
                    {
                        CommonFieldPowerDown(m_CurrentPlayer, m_UpParam);
                    }
                }
                // Zeroing the count turns later calls into no-ops, so repeated end checks never
                // remove the bonus twice; example: after one boost the count is 1, one 5000
                // power-down runs, and the count returns to 0.
                m_ContinueCnt = 0;
            }
        }
    }
}
