/*
 * Defines an attack-charge skill with draw parameter 2 and an automatic skill that returns this
 * card to active in the result phase. The automatic skill needs the owner's hero Color to be "2".
 * IsExecute looks at each ATTACK_CHARGE skill on this card, sums the costs of the cards it drew
 * and triggers when a sum reaches BORDER_LEVEL. Start begins the BattleToActive flow. Update waits
 * for the flow, then disables the card's attack-charge skills.
 */
using System.Xml.Serialization;
using LitJson;
using System;
using UnityEngine;

namespace Battle.Skill_0681
{
    public class AttackCharge : DefaultAttackCharge
    {
        private const int DRAW_PARAM = 2;

        public AttackCharge()
            : base()
        {
        }

        public new static SkillBase Create()
        {
            AttackCharge skill = new AttackCharge();
            skill.SetParam(DRAW_PARAM);
            return skill;
        }
    }

    public class Automatic : SkillBase
    {
        /// <summary>
        /// Total cost of the drawn cards at or above which this card stands up again.
        /// </summary>
        private const int BORDER_LEVEL = 3;

        protected enum STATE
        {
            NONE = 0,

            ACTIVE_OWN,

            END,
        }

        private STATE m_State;

        private BattleToActive m_BattleToActive = new BattleToActive();

        // 生成
        public new static SkillBase Create()
        {
            return new Automatic();
        }


        // スキル種別の取得
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        // スキル発動演出の再生可能判定
        public override bool IsPlayEffect()
        {
            return (m_State == STATE.ACTIVE_OWN);
        }

        // スキル発動エフェクトの再生
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f));
        }

        // スキル動作開始判定
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            if (m_State == STATE.NONE)
            {
                // 設置状態でないなら失敗
                if (IsEnableSkill(current_player, target_player) == false)
                {
                    return false;
                }

                // リザルトフェイズではないなら失敗
                if (state_info.Phase != StateInfo.PHASE.RESULT)
                {
                    return false;
                }

                // 色が違うなら失敗
                if (current_player.HeroCard.Color != "2")
                {
                    return false;
                }

                // Each ATTACK_CHARGE skill is summed separately. Drawn costs 1 and 2 give 3, which
                // meets the border; costs 1 and 1 give 2, which does not.
                for (int index = 0; index < this.Card.Info.SkillList.Count; ++index)
                {
                    SkillBase skill = this.Card.Info.SkillList[index];
                    if (skill.GetSkillType() == SKILL_TYPE.ATTACK_CHARGE)
                    {
                        DefaultAttackCharge attack_charge = skill as DefaultAttackCharge;

                        int cost = 0;
                        int draw_num = attack_charge.GetDrawCardNum();
                        for (int i = 0; i < draw_num; ++i)
                        {
                            cost += attack_charge.GetDrawCard(i).Cost;
                        }

                        if (cost >= BORDER_LEVEL)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            else
            {
                // ターン終了時か
                if (IsEndTurn(state_info) == true)
                {
                    return true;
                }
            }

            return false;
        }

        // スキル動作開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                m_State = STATE.ACTIVE_OWN;

                // BattleToActive finds this card by its index in the owner's character area.
                m_BattleToActive.m_SelectCharaIndex = current_player.CharacterCard.IndexOf(this.Card.Info);
                m_BattleToActive.StartFlow(false, false);

                return true;
            }
            else
            {
                Stop();
                return false;
            }
        }

        // スキル動作更新
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
            // 自分のキャラクターを置く
            case STATE.ACTIVE_OWN:
                {
                    if (m_BattleToActive.UpdateFlow(this.Card.Info, current_player, target_player) == true)
                    {
                        // オフセット判定させなくする
                        for (int index = 0; index < this.Card.Info.SkillList.Count; ++index)
                        {
                            SkillBase skill = this.Card.Info.SkillList[index];
                            if (skill.GetSkillType() == SKILL_TYPE.ATTACK_CHARGE)
                            {
                                DefaultAttackCharge attack_charge = skill as DefaultAttackCharge;
                                // Runs only after the card is active again, and applies to every
                                // attack-charge skill on the card.
                                attack_charge.SetDisable();
                            }
                        }

                        m_State = STATE.END;
                    }
                }
                break;

            case STATE.END:
                // m_State stays END until Stop, or Reset, which calls Stop.
                is_end = true;
                break;
            }

            return is_end;
        }

        // スキル動作終了
        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        // リセット
        public override void Reset()
        {
            Stop();
        }
    }
}
