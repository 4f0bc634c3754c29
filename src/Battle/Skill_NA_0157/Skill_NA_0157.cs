/*
 * Sets up a main-phase activated skill that lowers one opposing character's power until the turn
 * changes, and an end-turn hand skill that only adds a factory. IsExecute gates activation, and
 * Start moves the skill into CONNECT_WAITING. Update then waits for a skill log, which the
 * thinking routine produces outside PvP, finds the target by its position index, applies the
 * power-down and runs a CheckPower flow. The skill then rests in END. On a later turn, or once the
 * target leaves its position, IsExecute lets Start through again, and Stop or PowerReset gives the
 * power back.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle.Skill_NA_0157
{
    // 0 = スキル発動選択
    // 1 = スキル対象選択           - int SKILL_PARAM_SUB.SELECT_CHARACTER_INDEX
    public class Activated_2 : SkillBase
    {
        /// <summary>
        /// Requested power-down amount. The amount PowerReset later restores is whatever
        /// CommonFieldPowerDownTarget returns, kept in m_PowerDownParam.
        /// </summary>
        private const int POWER_DOWN_PARAM = 10000;

        public enum SKILL_PARAM_SUB
        {
            /// <summary>
            /// Slot in PlayLogInfo.Param that carries the chosen opposing character's PosIndex.
            /// AIPlayLog writes it and Update reads it.
            /// </summary>
            SELECT_CHARACTER_INDEX = 3,         //カードの位置取得用
        }

        // Main
        public static SkillBase Create()
        {
            return new Activated_2();
        }

        private CheckPower m_CheckPower = new CheckPower();

        // Main
        /// <summary>
        /// スキルの種類を返します。デフォルトでは、常時型を返します。
        /// </summary>
        /// <returns></returns>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_MAIN;
        }

        /// <summary>
        /// スキル発動時にパーティクルを再生します。
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC,
                                         this.Card.gameObject,
                                         this.Card.GetCardEffectRot());
        }
        public override bool IsPlayEffect()
        {
            return false;
        }

        /// <summary>
        /// スキルが対象者の行動待ち中かどうかを返します。
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            // Every state except NONE counts as running, including END after the effect is
            // applied, so the skill stays active until Stop sets NONE.
            if ( m_State != STATE.NONE){
                return true;
            }
            return false;
        }

        /// <summary>
        /// スキルの発動チェックを行います。
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // スキルの発動チェック
            if (m_State == STATE.NONE)
            {
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady( false );
                }
                if (IsCurrentTurn(state_info, current_player) == false)
                {
                    return SetReady( false );
                }
                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return SetReady( false );
                }
                // Sums the opposing characters' Power, and activation needs a positive total. For
                // example, 3000 and 0 give 3000 and pass, while no characters or all zeros give 0
                // and block it.
                int power = 0;
                for (int i = 0; i < target_player.CharacterCard.Count; ++i)
                {
                    power += target_player.CharacterCard[i].Power;
                }
                if (power <= 0)
                {
                    return SetReady( false );
                }
                // Stores the activation turn so the else branch below and Start can tell when the
                // turn has moved on.
                m_ExecTurn = state_info.Turn;
                return SetReady( true );
            }
            else
            {
                // Once active, if the lowered card has left its effect position, readiness is
                // cleared but true is returned, so Start runs and calls PowerReset.
                if (m_TargetCard != null)
                {
                    if (IsEffectExitPos( m_TargetCard.Info ))
                    {
                        SetReady(
                            false );
                        return true;
                    }
                }

                // During the activation turn nothing more happens. On any later turn, true is
                // returned so Start reaches Stop and the power is restored.
                if (m_ExecTurn == state_info.Turn)
                {
                    return SetReady( false );
                }

                return true;
            }
        }

        /// <summary>
        /// スキル効果を発動させます。
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // スキル効果発動
            if (m_State == STATE.NONE)
            {
                // The first call only arms the skill: the log is kept and Update takes over from
                // CONNECT_WAITING.
                PlayLogInfo = log;
                m_State = STATE.CONNECT_WAITING;
                SetReady( false );
                return true;
            }
            // PowerReset can run here and again through Stop just below. Because PowerReset clears
            // m_TargetCard, the second call finds null and the power is not added back twice.
            if (m_TargetCard != null )
            {
                if (IsEffectExitPos( m_TargetCard.Info ))
                {
                    PowerReset();
                }
            }
            if (m_ExecTurn != StateInfo.Turn)
            {
                Stop();
            }
            return false;
        }

        /// <summary>
        /// スキルの状態を更新を行います。
        /// </summary>
        /// <returns>動作/false:動作中; true:終了;</returns>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;
            switch (m_State)
            {
                case STATE.CONNECT_WAITING:
                    // Outside PvP the thinking routine may supply the log for the other side. It
                    // is queued here and then read back below like any incoming log.
                    if (Setting.Instance.m_IsPvp == false)
                    {
                        PlayLogInfo ai_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                        if (ai_log != null)
                        {
                            PlayLog.Instance.AddLog(ai_log);
                        }
                    }
                    // The clock runs for this card's owner while waiting, and it is stopped as
                    // soon as any log arrives.
                    if (ChessClock.Instance.IsStop())
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }
                    {
                        PlayLogInfo command = PlayLog.Instance.GetLog();
                        if (command != null)
                        {
                            ChessClock.Instance.StopTime();
                            // Only a SKILL log ends the wait. Other log types are passed to the
                            // phase, and the state stays CONNECT_WAITING for the next Update.
                            if (command.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = command; // あとでViewに応じて発動させます。

                                {
                                    // Matches the logged position index against the opposing
                                    // characters. If none matches, m_TargetCard keeps its previous
                                    // value.
                                    for (int i = 0; i < target_player.CharacterCard.Count; ++i)
                                    {
                                        if (target_player.CharacterCard[i].PosIndex == PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_CHARACTER_INDEX])
                                        {
                                            m_TargetCard = target_player.CharacterCard[i].Card;
                                            break;
                                        }
                                    }
                                }
                                m_State = STATE.POWER_DOWN;
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(command);
                            }
                        }
                    }
                    break;
                case STATE.POWER_DOWN:
                    m_CurrentPlayer = current_player;
                    // The returned amount is what PowerReset later adds back, so it must survive
                    // until Stop.
                    m_PowerDownParam = CommonFieldPowerDownTarget(StateInfo, current_player, target_player, POWER_DOWN_PARAM, m_TargetCard);

                    m_CheckPower.StartFlow(m_TargetCard, current_player, target_player);
                    m_State = STATE.CHECK_POWER;
                    break;
                case STATE.CHECK_POWER:
                    if (m_CheckPower.UpdateFlow())
                    {
                        m_State = STATE.END;
                    }
                    break;
                // 終了にする処理
                case STATE.END:
                    // END is not reset to NONE, so the power-down stays in place until IsExecute
                    // lets Start call Stop on a later turn.
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// スキルの効果を終了させ、時点まで戻します。
        /// </summary>
        public override void Stop()
        {
            // PowerReset must run before the state returns to NONE, otherwise the lowered power
            // would remain after the skill goes idle.
            PowerReset();
            m_State = STATE.NONE;
        }

        /// <summary>
        /// スキルの影響を受けない状態(ベース状態)にします。
        /// </summary>
        public override void Reset()
        {
            Stop();
        }


        /// <summary>
        /// パワー削減対象の場合、trueを返します。
        /// </summary>
        public override bool IsPowerDownTarget(CardInfo info)
        {
            if (m_TargetCard != null)
            {
                if (m_TargetCard.Info.UID == info.UID)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// パワー削減をリセットする。
        /// </summary>
        private void PowerReset()
        {
            if (m_TargetCard != null)
            {
                // Gives back exactly the stored amount and flags the card info for a parameter
                // refresh. Clearing the reference then makes any further call a no-op.
                TargetUpAttackParam(m_CurrentPlayer,
                    m_PowerDownParam,
                    m_TargetCard.Info);
                m_TargetCard.Info.AddUpPower( m_PowerDownParam );
                m_TargetCard.Info.IsUpdateParam = true;
                m_TargetCard = null;
            }
        }

        private void UpdateSelectCard(Card card)
        {
            // Picking a different card clears the old card's frame and takes the new one. Picking
            // the current card again clears the selection.
            if (m_TargetCard == null || m_TargetCard.Info.UID != card.Info.UID)
            {
                if (m_TargetCard != null)
                {
                    SetSelectFrame(false, m_TargetCard, 0);
                }
                m_TargetCard = card;
                return;
            }
            SetSelectFrame(false, m_TargetCard, 0);
            m_TargetCard = null;
        }

        /// <summary>
        /// Update visits NONE, CONNECT_WAITING, POWER_DOWN, CHECK_POWER and END in that order,
        /// which is not the declaration order.
        /// </summary>
        private enum STATE
        {
            NONE = 0,
            POWER_DOWN,
            CONNECT_WAITING,
            CHECK_POWER,
            END,
        };
        private STATE m_State;
        private Player m_CurrentPlayer;
        private Player m_TargetPlayer;
        private Card m_TargetCard;
        private int m_ExecTurn;
        private int m_PowerDownParam;

        public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            base.AIPlayLog(ai_log, current_player, target_player);
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_CHARACTER_INDEX] = -1;
            var target_list = new List<CardInfo>(target_player.CharacterCard);
            // Sorts a copy in descending Power through the negated CompareTo and logs the first
            // card. For example, powers 5000 and 8000 log the 8000 card's PosIndex.
            target_list.Sort((x, y) => { return -x.Power.CompareTo(y.Power); });
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_CHARACTER_INDEX] = target_list[0].PosIndex;
        }
    }
    /// <summary>
    /// Adds only a factory. All behaviour comes from DefaultEndTurnHand.
    /// </summary>
    public class Automatic : DefaultEndTurnHand
    {

        /// <summary>
        /// インスタンスを生成する。
        /// </summary>
        public static SkillBase Create()
        {
            return new Automatic();
        }
    }
}
