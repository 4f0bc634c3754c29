/*
 * Attack only configures the inherited DefaultAttack by passing DRAW_PARAM, POWER_UP_PARAM,
 * TARGET_TYPE.LEADER, 0 and DRAW_TYPE.HAND to SetParam. Activated is a per-frame state machine:
 * IsExecute reports readiness from phase, turn and position, Start moves NONE to FADE, and Update
 * walks FADE, BATTLE_TO_HAND, UP and END, returning true only in END. The bonus fixed in FADE is
 * kept in m_PowerUpParam and later removed by PowerReset, using the players saved in Start and the
 * StateInfo saved by the latest IsExecute. Stop returns the machine to NONE, and Reset also takes
 * the bonus back first.
 */
using System.Collections.Generic;
using Battle;
using LitJson;
using UnityEngine;

namespace Battle.Skill_0627 {
    public class Attack : DefaultAttack {
        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 5000;
        /// <summary>
        /// The new modifier hides the base static Create, so Attack.Create returns this configured
        /// instance instead of the base one.
        /// </summary>
        public static new SkillBase Create() {
            Attack skill = new Attack();
            skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
            return skill;
        }
    }

    /// <summary>
    /// Battle skill used from the leader slot that sends all of the owner's characters back to hand
    /// and powers up by 5000 for each one, e.g. 3 characters give 15000.
    /// </summary>
    public class Activated : SkillBase {
        /// <summary>
        /// Update advances one state per call, except BATTLE_TO_HAND, which holds until the hand
        /// flow reports completion.
        /// </summary>
        private enum STATE {
            NONE = 0,
            FADE,
            BATTLE_TO_HAND,
            UP,
            END,
        }
        private STATE m_State;
        private StateInfo m_StateInfo;
        private Player m_CurrentPlayer;
        private Player m_TargetPlayer;
        private const int POWER_UP_PARAM = 5000;
        /// <summary>
        /// The bonus currently applied to the field; zero means nothing is applied.
        /// </summary>
        private int m_PowerUpParam;
        private int m_HandRetNum;
        /// <summary>
        /// One flow object is reused by every activation of this skill.
        /// </summary>
        private BattleToHand m_BattleToHand = new BattleToHand();

        public static SkillBase Create() {
            return new Activated();
        }

        public override bool IsPlayEffect() {
            return false;
        }

        public override SKILL_TYPE GetSkillType() {
            return SKILL_TYPE.ACTIVATED_BATTLE;
        }

        public override void PlaySkillEffect() {
            EffectManager.Instance.Play(
                    EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject,
                    this.Card.GetCardEffectRot(), 0.0f);
        }

        /// <summary>
        /// True from Start until Stop or Reset, including the whole time the machine sits in END.
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player) {
            if (m_State != STATE.NONE) {
                return true;
            }
            return false;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {
            // Kept so the later power-up and power-down use the state from the latest check, not
            // the one from Update.
            m_StateInfo = state_info;

            switch (m_State) {
                // 起動前
                case STATE.NONE:
                    if (IsEnableSkill(current_player, target_player) == false) {
                        return SetReady(false);
                    }
                    if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE) {
                        return SetReady(false);
                    }
                    // In BATTLE the turn must be current_player's, while in DEFENSE it must be
                    // target_player's, so the skill can also be used during the opponent's turn.
                    if (state_info.Phase != StateInfo.PHASE.DEFENSE) {
                        if (IsCurrentTurn(state_info, current_player) == false) {
                            return SetReady(false);
                        }
                    } else {
                        if (IsCurrentTurn(state_info, target_player) == false) {
                            return SetReady(false);
                        }
                    }
                    // Only a card in the HERO position can use it.
                    if (Info.Position != CardInfo.POSITION.HERO) {
                        return SetReady(false);
                    }
                    // At least one of the owner's characters must be on the field, otherwise there
                    // is nothing to return.
                    if (current_player.CharacterCard.Count > 0) {
                        return SetReady(true);
                    }
                    return SetReady(false);

                // 終了時
                default:
                    // Other running states always report true. In END it returns true only when
                    // IsEndTurn holds; on other calls it clears ready and returns false.
                    if (m_State == STATE.END) {
                        // The bonus lasts until the owner's next battle phase.
                        if (IsCurrentBattlePhase(state_info, current_player)) {
                            PowerReset();
                        }
                        // エンド後常駐しない
                        if (IsEndTurn(state_info) == false) {
                            return SetReady(false);
                        }
                    }
                    return true;
            }
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
            m_CurrentPlayer = current_player;
            m_TargetPlayer = target_player;
            // Start while already running goes through Stop, which only sets the state back to
            // NONE.
            if (m_State == STATE.NONE) {
                PlayLogInfo = log;
                SetReady(false);
                m_State = STATE.FADE;
                return true;
            }
            Stop();
            return false;
        }

        public override bool Update(
            PhaseBase phase, Player current_player, Player target_player) {
            bool isEnd = false;

            switch (m_State) {
                case STATE.FADE:
                    // The chess clock is paused while the effect plays.
                    if (ChessClock.Instance.IsStop() == false) {
                        ChessClock.Instance.StopTime();
                    }

                    // The log is added only when IsPlayPlayerLog accepts it.
                    if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)) {
                        PlayLog.Instance.AddLog(PlayLogInfo);
                    }

                    List<int> chara_pos_index = new List<int>();
                    int num = 0;
                    for (int i = 0 ; i < current_player.CharacterCard.Count ; i++) {
                        // Returned cards are drawn above the fade layer.
                        current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                        chara_pos_index.Add(current_player.CharacterCard[i].PosIndex);
                        num++;
                    }
                    // The bonus is fixed before the cards leave, because the count cannot be taken
                    // again afterwards.
                    m_PowerUpParam = POWER_UP_PARAM * num;

                    // With zero characters no flow is started and the bonus is 0, so UP adds
                    // nothing, but the state still moves to BATTLE_TO_HAND.
                    if (num > 0) {

                        // This assumes m_SelectCharaIndex has a slot for every character on the
                        // field.
                        for (int i = 0; i < current_player.CharacterCard.Count; i++) {
                            m_BattleToHand.m_SelectCharaIndex[i] = current_player.CharacterCard[i].PosIndex;
                        }

                        // num tells the flow how many of the indices copied above to return.
                        m_BattleToHand.StartFlow(false, num, false, StateInfo.IsBattleChange);
                        m_State = STATE.BATTLE_TO_HAND;
                    } else {
                        m_State = STATE.BATTLE_TO_HAND;
                    }
                    break;

                case STATE.BATTLE_TO_HAND:
                    // Polled every frame; the state stays here until UpdateFlow returns true.
                    if (m_BattleToHand.UpdateFlow(Info, current_player, target_player) == true) {
                        m_State = STATE.UP;
                    }
                    break;

                case STATE.UP:
                    // Uses the saved m_StateInfo and players rather than Update's arguments, so
                    // PowerReset later removes the bonus with the same players; with 3 characters
                    // this applies 15000.
                    BattleFieldPowerUp(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, m_PowerUpParam);
                    m_State = STATE.END;
                    break;

                case STATE.END:
                    // END keeps returning true on every call until Stop or Reset moves the state
                    // back to NONE.
                    isEnd = true;
                    break;
            }
            return isEnd;
        }

        public override void Stop() {
            m_State = STATE.NONE;
        }
        /// <summary>
        /// Removes any applied bonus and returns to NONE, so the next IsExecute checks readiness
        /// again from the start.
        /// </summary>
        public override void Reset() {
            PowerReset();
            Stop();
        }
        public void PowerReset() {
            // A stored bonus above zero means it is still applied; clearing it to zero afterwards
            // makes a second call do nothing.
            if (m_PowerUpParam > 0) {
                BattleFieldPowerDown(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, m_PowerUpParam, null, false);
                m_PowerUpParam = 0;
            }
        }
    }
}
