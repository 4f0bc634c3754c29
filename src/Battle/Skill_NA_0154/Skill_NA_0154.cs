/*
 * Gives a card-based, main-phase activated skill that raises field power by 10000 and sets the
 * card's CAN_ATTACK_ACTIVE state, then withdraws both when stopped. IsExecute gates activation,
 * Start moves the state from NONE to POWER_UP, and Update applies the bonus and reports completion
 * on its next call. While the skill is not in NONE, IsExecute reports true only once IsEndTurn
 * holds. A Start call in that state runs Stop, which removes the bonus and clears the state.
 * Automatic adds only a factory on top of DefaultEndTurnHand.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_NA_0154
    {
        public class Activated : SkillBase
        {
            /// <summary>
            /// NONE is idle, POWER_UP means the bonus is waiting for Update, and END means the
            /// bonus is applied and kept until Stop.
            /// </summary>
            enum STATE
            {
                NONE,
                POWER_UP,
                END,
            }

            /// <summary>
            /// The same amount goes to CommonFieldPowerUp and CommonFieldPowerDown, so the later
            /// removal matches the grant.
            /// </summary>
            const int POWER_UP_PARAM = 10000;

            private STATE               m_State;
            private Player              m_CurrentPlayer;
            private Card                m_TargetCard;

            public Activated() {}

            public static SkillBase Create()
            {
                return new Skill_NA_0154.Activated();
            }

            // スキルの種類を取得
            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            public override void PlaySkillEffect() {
                EffectManager.Instance.Play(
                    EffectManager.EFFECT.SKILL_EXEC,
                    Card.gameObject, Card.GetCardEffectRot(), 0.0f);
            }
            public override bool IsPlayEffect() {
                return false;
            }

            // スキルの処理中か
            public override bool IsRunning(Player current_player, Player target_player)
            {
                // True through both POWER_UP and END, so the skill counts as running for as long
                // as its bonus is pending or in force.
                if( m_State != STATE.NONE )            return true;
                return false;
            }

            // スキルを実行出来るか
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player )
            {
                // Each failed gate returns through SetReady(false), so the ready flag always
                // agrees with the answer in the idle state.
                if (m_State == STATE.NONE)
                {
                    if (IsEnableSkill(current_player, target_player) == false) {
                        return SetReady(false);
                    }
                    if (state_info.Phase != StateInfo.PHASE.MAIN) {
                        return SetReady(false);
                    }
                    if (IsCurrentTurn(state_info, current_player) == false)     return SetReady( false );
                    if (Info.Position != CardInfo.POSITION.CHARACTER) {
                        return SetReady(false);
                    }
                    return SetReady(true);
                }
                else
                {
                    // Once activated, the skill stops offering itself and reports true only at the
                    // end of the turn.
                    if (IsEndTurn(state_info) == false) return SetReady(false);
                    return true;
                }
            }

            // スキルを実行開始
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Kept so that Update and Stop act on the player who activated the skill, whatever
                // players they are later passed.
                m_CurrentPlayer = current_player;

                if (m_State == STATE.NONE)
                {
                    m_State = STATE.POWER_UP;

                    this.PlayLogInfo = log;

                    SetReady(false);

                    return true;
                }

                // A Start call while the skill is already active undoes the bonus and returns to
                // NONE instead of starting again.
                Stop();
                return false;
            }

            // 毎フレーム更新
            // @ret = true : 終了
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool bEnd = false;

                switch(m_State)
                {
                    case STATE.POWER_UP:
                        // Both effects are applied in one frame before moving to END, so Update
                        // returns true only on the following call.
                        CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM, Card);
                        Info.SetState(CardInfo.STATE.CAN_ATTACK_ACTIVE, true);
                        m_State = STATE.END;
                        break;

                    case STATE.END:
                        bEnd = true;
                        break;
                }

                return bEnd;
            }

            // スキルの実行を停止
            public override void Stop()
            {
                // The power-down runs only from END, so stopping during POWER_UP, before anything
                // was applied, removes nothing.
                if (m_State == STATE.END)
                {
                    CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, Card, false);
                    Info.SetState(CardInfo.STATE.CAN_ATTACK_ACTIVE, false);
                }
                //    スキルの実行状態をクリアして状態を終了にする
                m_State = STATE.NONE;
            }

            // リセット
            public override void Reset()
            {
                // Because Reset goes through Stop, a reset while END is active also withdraws the
                // bonus and the attack state.
                Stop();
            }



        }



        /* 常時 */
        public class Automatic : DefaultEndTurnHand
        {
            public Automatic() { }
            public static SkillBase Create() {
                return new Skill_NA_0154.Automatic();
            }
        }
    }
}
