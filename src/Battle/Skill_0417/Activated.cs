/*
 * Activated hero skill for the battle or defense phase. It discards one hand card through
 * HandToDrop, powers up the battle field by POWER_UP_PARAM, and raises Strike by one when the hand
 * still holds HAND_BORDER or more cards. The bonus stays while the state is UP_WAITING; PowerReset
 * undoes both parts when IsExecute later sees the battle phase, or when Stop runs. The local
 * player's discard index is written to the log, and other clients replay it.
 */
using System;
using System.Collections.Generic;

namespace Battle
{
    namespace Skill_0417
    {
        public class Activated : SkillBase
        {
            private const int HAND_DROP_NUM = 1;
            private const int POWER_UP_PARAM = 0x1388;
            /// <summary>
            /// Step state; UP_WAITING means the power bonus is still applied, and END means it has
            /// been removed.
            /// </summary>
            private STATE m_State;
            /// <summary>
            /// Updated on every IsExecute call; PowerReset passes it to BattleFieldPowerDown so the
            /// bonus is removed with the latest state info.
            /// </summary>
            private StateInfo m_StateInfo;
            private int m_ExecTurn;
            /// <summary>
            /// Stored by Start because PowerReset takes no players but must undo the power-up for
            /// the same pair.
            /// </summary>
            private Player m_CurrentPlayer;
            private Player m_TargetPlayer;
            private const int HAND_BORDER = 7;
            private const int STRIKE_UP_PARAM = 1;
            /// <summary>
            /// Set only when Strike was actually raised, so PowerReset lowers it only in that case.
            /// </summary>
            private bool m_IsUpStrike;
            private HandToDrop m_HandToDrop = new HandToDrop();

            public enum SKILL_PARAM_0417
            {
                SELECT_HAND_INDEX = 3
            }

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
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, base.Card.gameObject, base.Card.GetCardEffectRot(), 0f);
            }

            public override bool IsPlayEffect()
            {
                return false;
            }

            public override bool IsRunning(Player current_player, Player target_player)
            {
                return (this.m_State != STATE.NONE);
            }

            /// <summary>
            /// While idle, the skill arms in BATTLE or DEFENSE with this card as the hero and at
            /// least HAND_DROP_NUM hand cards. While running, it first lets PowerReset undo the
            /// bonus during the current battle phase. It returns true once the state is END at the
            /// end of turn; a following Start then sees a non-idle state and stops the skill back
            /// to NONE.
            /// </summary>
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                this.m_StateInfo = state_info;
                if (this.m_State == STATE.NONE)
                {
                    if (!IsEnableSkill(current_player, target_player))
                    {
                        return base.SetReady(false);
                    }
                    if ((state_info.Phase != StateInfo.PHASE.BATTLE) && (state_info.Phase != StateInfo.PHASE.DEFENSE))
                    {
                        return base.SetReady(false);
                    }
                    // In BATTLE the owner must be the turn player; in DEFENSE the target player
                    // must be, so the defender uses the skill.
                    if (state_info.Phase != StateInfo.PHASE.DEFENSE) {
                        if (!base.IsCurrentTurn(state_info, current_player))
                        {
                            return base.SetReady(false);
                        }
                    }                     
                    else if (!base.IsCurrentTurn(state_info, target_player))
                        {
                            return base.SetReady(false);
                        }
                    if (this.Info.Position != CardInfo.POSITION.HERO)
                    {
                        return base.SetReady(false);
                    }
                    if (current_player.HandCard.Count < HAND_DROP_NUM)
                    {
                        return base.SetReady(false);
                    }
                    this.m_ExecTurn = state_info.Turn;
                    return base.SetReady(true);
                }
                if (base.IsCurrentBattlePhase(state_info, current_player, null))
                {
                    this.PowerReset();
                }
                if ((this.m_State == STATE.END) && base.IsEndTurn(state_info))
                {
                    return true;
                }
                return base.SetReady(false);
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Players are stored before the running check, because that branch calls Stop,
                // which may call PowerReset with these players.
                this.m_CurrentPlayer = current_player;
                this.m_TargetPlayer = target_player;
                if (this.m_State != STATE.NONE)
                {
                    this.Stop();
                    return false;
                }
                this.m_IsUpStrike = false;
                this.PlayLogInfo = log;
                // For an AI owner, the discard choice is written into the log before the flow
                // reads it back below.
                this.SetAILog(current_player, target_player, log);
                bool isPlayerSelect = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                // Replays and AI turns discard the logged hand index; the local player picks in
                // the UI.
                if (!isPlayerSelect)
                {
                    this.m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0417.SELECT_HAND_INDEX];
                }
                this.m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                this.m_HandToDrop.StartFlow(isPlayerSelect);
                this.m_State = Activated.STATE.FADE;
                base.SetReady(false);
                return true;
            }

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool isEnd = false;
                switch (this.m_State)
                {
                    case Activated.STATE.FADE:
                        // Fades the field first and only then starts polling the discard flow on
                        // the next update.
                        Field.Instance.m_FieldUI.FadeIn(0.4f);
                        this.m_State = Activated.STATE.HAND_DROP;
                        break;

                    case Activated.STATE.HAND_DROP:
                        if (this.m_HandToDrop.UpdateFlow(this.Info, current_player))
                        {
                            Field.Instance.m_FieldUI.FadeOut(null, 0f);
                            // The local player's chosen index is logged and committed once the
                            // discard is finished.
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0417.SELECT_HAND_INDEX] = this.m_HandToDrop.m_SelectHandIndex;
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }
                            this.m_State = Activated.STATE.UP_PARAM;
                        }
                        break;

                    case Activated.STATE.UP_PARAM:
                        base.BattleFieldPowerUp(this.m_StateInfo, current_player, target_player, POWER_UP_PARAM, null);
                        // Checked after the discard flow has finished; for example, seven cards
                        // left in hand raise Strike, and six do not.
                        if (current_player.HandCard.Count >= HAND_BORDER)
                        {
                            this.Info.Strike++;
                            this.Info.IsUpdateParam = true;
                            this.m_IsUpStrike = true;
                        }
                        this.m_State = Activated.STATE.UP_WAITING;
                        break;

                    // Update reports done as soon as the bonus is applied, but the state stays
                    // UP_WAITING, so IsRunning stays true and the bonus remains until PowerReset.
                    case Activated.STATE.UP_WAITING:
                    case Activated.STATE.END:
                        isEnd = true;
                        break;
                }
                return isEnd;
            }

            /// <summary>
            /// Removes any pending bonus before going idle, so stopping never leaves the power-up
            /// or Strike raised.
            /// </summary>
            public override void Stop()
            {
                this.PowerReset();
                this.m_State = Activated.STATE.NONE;
            }

            public override void Reset()
            {
                this.Stop();
            }

            /// <summary>
            /// Acts only in UP_WAITING: it reverses the power-up with the stored state info and
            /// players, undoes Strike if it was raised, and moves to END; calls in any other state
            /// do nothing.
            /// </summary>
            private void PowerReset()
            {
                if (this.m_State == Activated.STATE.UP_WAITING)
                {
                    base.BattleFieldPowerDown(this.m_StateInfo, this.m_CurrentPlayer, this.m_TargetPlayer, POWER_UP_PARAM, null, false);
                    if (this.m_IsUpStrike)
                    {
                        this.Info.Strike--;
                        this.Info.IsUpdateParam = true;
                        this.m_IsUpStrike = false;
                    }
                    this.m_State = Activated.STATE.END;
                }
            }

            /// <summary>
            /// Scores the skill only when the opponent has exactly three life cards and the AI's
            /// hero is attacking, with a hand of at most three or at least eight cards. For
            /// example, five cards returns null, while two cards returns one entry with the default
            /// point plus one.
            /// </summary>
            public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList(Player ai_player, Player target_player, bool is_last)
            {
                if (((target_player.LifeCard.Count == 3) && (ai_player.AttackCard != null)) && (ai_player.AttackCard.Position == CardInfo.POSITION.HERO))
                {
                    bool isHandCountMatch = false;
                    if (ai_player.HandCard.Count <= 3)
                    {
                        isHandCountMatch = true;
                    }
                    else if (ai_player.HandCard.Count >= 8)
                    {
                        isHandCountMatch = true;
                    }
                    if (isHandCountMatch)
                    {
                        List<ThinkingRoutineBase.EvaluationData> list = new List<ThinkingRoutineBase.EvaluationData>();
                        ThinkingRoutineBase.EvaluationData item = new ThinkingRoutineBase.EvaluationData();
                        item.SetDefault(ai_player);
                        item.card_point++;
                        list.Add(item);
                        return list;
                    }
                }
                return null;
            }

            /// <summary>
            /// Runs only for an AI owner who is the logged play player. It logs the PosIndex of the
            /// lowest-power hand card; on ties the first one wins because the comparison is strict.
            /// Example: powers 3000, 1000, 2000 select the card with 1000.
            /// </summary>
            private void SetAILog(Player current_player, Player target_player, PlayLogInfo log)
            {
                if ((log.LogStateInfo.PlayPlayerID == current_player.Info.ID) && current_player.IsAI())
                {
                    int minPower = 0;
                    for (int i = 0; i < current_player.HandCard.Count; i++)
                    {
                        if ((minPower == 0) || (minPower > current_player.HandCard[i].Power))
                        {
                            log.Param[(int)SKILL_PARAM_0417.SELECT_HAND_INDEX] = current_player.HandCard[i].PosIndex;
                            minPower = current_player.HandCard[i].Power;
                        }
                    }
                }
            }

            private enum STATE
            {
                NONE,
                FADE,
                HAND_DROP,
                UP_PARAM,
                UP_WAITING,
                END
            }
        }
    }
}
