/*
 * Automatic skill that gives its character card a fresh action after that card has triggered an
 * attack: once the main phase comes, it clears the card's rest and control flags and animates it
 * into place. IsExecute arms the skill first, moving from NONE to ATTACK_END_WAIT when IsAttack
 * reports an attack. It returns false at that point, so nothing runs yet. A later check during the
 * main phase returns true, and Start turns the armed state into ACTIVE. Update then steps through
 * ACTIVE, ACTIVE_WAIT and END.
 */
using UnityEngine;

namespace Battle.Skill_NA_0173
{
    // ドラゴンボーグ
    public class DoubleAttack : SkillBase
    {
        /// <summary>
        /// m_State keeps its value between calls, so IsExecute, Start and Update each move it along
        /// the order NONE, ATTACK_END_WAIT, ACTIVE, ACTIVE_WAIT, END.
        /// </summary>
        private enum STATE
        {
            NONE = 0,
            ATTACK_END_WAIT,
            ACTIVE,//行動権を獲得
            ACTIVE_WAIT,//移動終了待ち
            END,
        };

        private STATE m_State;

        private Player m_CurrentPlayer;

        //*************************************************
        // 生成
        //*************************************************
        public static SkillBase Create()
        {
            DoubleAttack new_skill = new DoubleAttack();

            return new_skill;
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        //エフェクトの再生
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        //準備はエフェクト再生中
        public override bool IsPlayEffect()
        {
            if (m_State == STATE.ACTIVE)
            {
                return true;//バトル移動は時差で別でやるため
            }

            return false;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            //起動条件
            {
                // This is the arming step: even when every check passes it returns false, so the
                // skill never runs on the same check that detects the attack; it only records
                // ATTACK_END_WAIT.
                if (m_State == STATE.NONE)
                {
                    if (!IsEnableSkill(current_player, target_player))
                    {
                        return false;
                    }

                    if (Info.Position != CardInfo.POSITION.CHARACTER)
                    {
                        return false;
                    }

                    //攻撃の誘発
                    bool attack_effect = IsAttack(current_player, Info);
                    if (!attack_effect)
                    {
                        return false;
                    }

                    m_State = STATE.ATTACK_END_WAIT;

                    return false;
                }
            }

            if (m_State == STATE.ATTACK_END_WAIT)
            {
                // Outside the main phase the armed state is kept and the check just waits. If the
                // card leaves the character area, or the skill becomes disabled, the trigger drops
                // back to NONE.
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return false;
                }

                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    m_State = STATE.NONE;
                    return false;
                }

                if (!IsEnableSkill(current_player, target_player))
                {
                    m_State = STATE.NONE;
                    return false;
                }

                return true;
            }


            // Only ACTIVE, ACTIVE_WAIT and END reach this point, because the two earlier branches
            // always return. At turn end the state is forced to END, so Update reports completion.
            if (IsEndTurn(state_info))
            {
                m_State = STATE.END;
            }

            return false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            // Only an armed skill can start, so a true result here means IsExecute has already
            // seen the attack.
            if (m_State == STATE.ATTACK_END_WAIT)
            {
                m_State = STATE.ACTIVE;
                return true;
            }

            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;

            switch (m_State)
            {
                case STATE.ACTIVE:
                    {
                        // Clearing REST and CONTROL and raising MOVE puts the card back into
                        // action with an animated move. ACTIVE_WAIT then polls MOVE.
                        Info.SetState(CardInfo.STATE.REST, false);

                        Info.SetState(CardInfo.STATE.CONTROL, false);
                        Info.SetState(CardInfo.STATE.MOVE, true);

                        m_State = STATE.ACTIVE_WAIT;
                    }
                    break;

                case STATE.ACTIVE_WAIT:
                    {
                        // The skill stays in ACTIVE_WAIT, returning false each frame, until the
                        // card's MOVE flag is cleared.
                        if (Info.IsState(CardInfo.STATE.MOVE))
                        {
                            break;
                        }
                        else
                        {
                            m_State = STATE.END;
                        }
                    }
                    break;

                case STATE.END:
                    {
                        // END returns true on every later Update, because the state is not reset
                        // here.
                        result = true;
                    }
                    break;
            }

            return result;
        }

        public override void Stop()
        {
            //処理なし
        }

        public override void Reset()
        {
            Stop();
        }
    }
}
