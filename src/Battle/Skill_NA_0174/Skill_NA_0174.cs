/*
 * Holds two skills. ExtraActivated is an EXTRA skill: during its owner's main phase, it moves this
 * card from the hand or extra area onto the character area while fewer than CHARA_PLACE_MAX
 * characters are there. If a character flagged FIELD is present, that one is first sent through
 * BattleToDrop. EnergyRest is an ENERGYREST skill: it is ready while its card sits in the energy
 * area during the charge phase, and it finishes in one Update, after which m_IsExecute keeps it
 * from triggering again. Each class keeps its progress in its own fields across IsExecute, Start
 * and Update.
 */
using UnityEngine;


//-------------------------------------------------------
//エクストラパックα・スーパークレーン超
namespace Battle.Skill_NA_0174
{
    /// <summary>
    /// 理由
    /// ・現場に同名効果なし
    /// ・舞台に５枚以上なし
    /// </summary>
    public class ExtraActivated : SkillBase
    {
        public enum SKILL_PARAM_NA_SUB
        {
            EXEC_ADD_SKILL = 3,             //舞台に出たあと使ったスキルを発動するかフラグ
        }

        private enum STATE
        {
            NONE = 0,

            BATTLE_DROP_IN,   //乗車スキル用にバトルを現場に置く
            BATTLE_DROP,      //バトルを現場に置く
            PLACE,            //手札の「エクストラパック」を舞台に出す
            PLACE_MOVE,       //移動待ち

            EXEC,

            END,
        }

        private STATE m_State;
        /// <summary>
        /// This is the PosIndex of the first FIELD character found in Start, used as the
        /// BattleToDrop target.
        /// </summary>
        private int m_FieldIndex;

        private BattleToDrop m_BattleToDrop = new BattleToDrop();

        //*************************************************
        //生成
        //*************************************************
        public static SkillBase Create()
        {
            ExtraActivated new_skill = new ExtraActivated();

            return new_skill;
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.EXTRA;
        }

        //エフェクトの再生
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        //誘発中判定
        public override bool IsPlayEffect()
        {
            return true;
        }

        // 実行中判定
        public override bool IsRunning(Player current_player, Player target_player)
        {
            // Any state besides NONE counts as running, END included, until the END step sets
            // m_State back to NONE.
            if (m_State != STATE.NONE)
            {
                return true;
            }

            return false;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Only an idle skill can become ready, and every path reports through SetReady so the
            // stored ready flag is updated as well.
            if (m_State == STATE.NONE)
            {
                if (!IsEnableSkill(current_player, target_player))
                {
                    return SetReady(false);
                }

                if (Info.Position != CardInfo.POSITION.HAND && Info.Position != CardInfo.POSITION.EXTRA)
                {
                    return SetReady(false);
                }

                if (!IsMainPhase(state_info, current_player))
                {
                    return SetReady(false);
                }

                // A full character area blocks the skill.
                if (current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
                {
                    return SetReady(false);
                }

                return SetReady(true);
            }

            return SetReady(false);
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                // The log is kept and the ready flag cleared before the state machine begins.
                PlayLogInfo = log;

                SetReady(false);

                //参加してるエクストラを探す
                bool extra_battle = false;
                // Only the first FIELD character counts; with FIELD set on indices 1 and 3, index
                // 1 is dropped.
                for ( int i=0; i<current_player.CharacterCard.Count; i++)
                {
                    if (current_player.CharacterCard[i].IsState(CardInfo.STATE.FIELD)) {
                        extra_battle = true;
                        m_FieldIndex = current_player.CharacterCard[i].PosIndex;
                        break;
                    }
                }

                m_State = STATE.PLACE;
                if (extra_battle)
                {
                    m_State = STATE.BATTLE_DROP_IN;
                }

                return true;
            }

            // A Start call outside NONE calls the empty Stop and refuses.
            Stop();

            return false;
        }

        //返り値true:確定してスキルが正常動作中, false:スキル不成立の場合
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;

            switch (m_State)
            {
                //-----------------------------------------------
                case STATE.BATTLE_DROP_IN:
                    {
                        // The FIELD character is moved out first, and PLACE follows only after
                        // UpdateFlow reports done.
                        m_BattleToDrop.StartFlow(false, m_FieldIndex, true, false, false);
                        m_State = STATE.BATTLE_DROP;
                    }
                    break;

                case STATE.BATTLE_DROP:
                    {
                        if (m_BattleToDrop.UpdateFlow(Card.Info, current_player))
                        {
                            m_State = STATE.PLACE;
                        }
                    }
                    break;

                //-----------------------------------------------
                case STATE.PLACE:
                    {
                        Info.SetState(CardInfo.STATE.CONTROL, false);
                        Info.SetState(CardInfo.STATE.MOVE, true);
                        Info.SetState(CardInfo.STATE.SELECT, false);

                        // The card is appended with PosIndex equal to the old count; with two
                        // characters present, it gets 2. Every character is then renumbered and
                        // set moving, with PosNum set to the new count.
                        Info.Position = CardInfo.POSITION.CHARACTER;
                        Info.PosIndex = current_player.CharacterCard.Count;

                        current_player.AppendList(current_player.CharacterCard, Info, null);

                        for (int i=0; i < current_player.CharacterCard.Count; i++)
                        {
                            current_player.CharacterCard[i].PosIndex = i;
                            current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count;

                            current_player.CharacterCard[i].SetState(CardInfo.STATE.CONTROL, false);
                            current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
                            current_player.CharacterCard[i].SetState(CardInfo.STATE.SELECT, false);
                        }

                        m_State = STATE.PLACE_MOVE;
                    }
                    break;

                case STATE.PLACE_MOVE:
                    {
                        // The skill waits until this card's MOVE flag clears.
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

                //-----------------------------------------------
                case STATE.END:
                    {
                        // Resetting to NONE ends IsRunning's true result and lets IsExecute become
                        // ready again.
                        m_State = STATE.NONE;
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

        private bool IsMainPhase(StateInfo state_info, Player current_player)
        {
            // Both the owner's turn and the MAIN phase are required.
            if (!IsCurrentTurn(state_info, current_player)) {
                return false;
            }

            if (state_info.Phase != StateInfo.PHASE.MAIN)
            {
                return false;
            }

            return true;
        }
    }
}


namespace Battle.Skill_NA_0174
{
    // エナジーレスト
    // エナジーからの移動直前発動
    public class EnergyRest : SkillBase
    {   
        /// <summary>
        /// This flag is set by the first Update and not cleared in this class, so the skill runs
        /// once per instance.
        /// </summary>
        private bool m_IsExecute;

        //*************************************************
        // 生成
        //*************************************************
        public static SkillBase Create()
        {
            EnergyRest new_skill = new EnergyRest();

            return new_skill;
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ENERGYREST;
        }

        // 実行中判定
        public override bool IsPlayEffect()
        {
            return true;
        }

        //テロップ再生中判定
        public override bool IsTelopCutIn()
        {
            return true;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // The skill is ready only before it has run, while its card is in the energy area
            // during CHARGE.
            if (m_IsExecute)
            {
                return false;
            }

            if (Info.Position != CardInfo.POSITION.ENERGY)
            {
                return false;
            }

            if (state_info.Phase != StateInfo.PHASE.CHARGE)
            {
                return false;
            }

            return true;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Start fails once the skill has run.
            return !m_IsExecute;
        }

        //返り値true:確定してスキルが正常動作中, false:スキル不成立の場合
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            // Update finishes in a single call, returning true and setting the latch.
            bool result = true;

            m_IsExecute = true;

            return result;
        }

        public override void Stop()
        {
            //処理なし
        }
    }
}
