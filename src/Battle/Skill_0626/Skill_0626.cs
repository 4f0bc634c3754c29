/*
 * Three skills keyed to a card of the TARGET_CHARA_ID character being the hero or a character card
 * of either player. Eternity activates once while such a card exists. Attack only configures
 * DefaultAttack with DRAW_PARAM 1, POWER_UP_PARAM 5000 and a leader target. Evolution becomes
 * ready when such a card exists or the owner's life is at or below the border.
 */
using Battle;
using LitJson;
using UnityEngine;

namespace Battle.Skill_0626 {
    public class Eternity : SkillBase {
        private readonly string TARGET_CHARA_ID = "ベジータ";
        private bool m_IsExecute;

        public static SkillBase Create() {
            return new Eternity();
        }

        public override SKILL_TYPE GetSkillType() {
            return SKILL_TYPE.ETERNITY;
        }

        /// <summary>
        /// The effect plays while the latch is set.
        /// </summary>
        public override bool IsPlayEffect() {
            return m_IsExecute;
        }

        public override void PlaySkillEffect() {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0, 0, 0), 0.0f);
        }

        /// <summary>
        /// Fires once. The result is true only while m_IsExecute is false, and Start sets it and
        /// returns false, so later calls report false. Losing the enabled state or the character
        /// clears the latch, which allows a fresh activation once the condition holds again.
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player) {
            if (IsEnableSkill(current_player, target_player) == false) {
                m_IsExecute = false;
                return false;
            }
            if (IsExistVegita(current_player) == false && IsExistVegita(target_player) == false) {
                m_IsExecute = false;
                return false;
            }
            return m_IsExecute == false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log) {
            if (m_IsExecute == false) {
                m_IsExecute = true;
            }
            return false;
        }

        /// <summary>
        /// Checks the hero card first, then each character card. With no character cards only the
        /// hero counts.
        /// </summary>
        private bool IsExistVegita(Player player) {
            if (IsVegita(player.HeroCard) == true) {
                return true;
            }
            for (int i = 0 ; i < player.CharacterCard.Count ; i++) {
                if (IsVegita(player.CharacterCard[i]) == true) {
                    return true;
                }
            }
            return false;
        }
        private bool IsVegita(CardInfo info) {
            return CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID);
        }
    }

    public class Attack : DefaultAttack {
        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 5000;
        public static new SkillBase Create() {
            Attack skill = new Attack();
            skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
            return skill;
        }
    }

    public class Evolution : DefaultEvolution {
        private readonly string TARGET_CHARA_ID = "ベジータ";
        private const int DRAW_NUM = 1;
        private const int LIFE_BORDER = 3;

        public static new SkillBase Create() {
            Evolution skill = new Evolution();
            skill.SetParam(LIFE_BORDER, DRAW_NUM, TYPE.HAND);
            return skill;
        }

        /// <summary>
        /// Evaluated only in NONE; any other state returns false without changing readiness.
        /// </summary>
        public override bool IsExecute(
        StateInfo state_info,
        Player current_player,
        Player target_player
    ) {
            if (m_State == STATE.NONE) {
                if (IsEnableSkill(current_player, target_player) == false) {
                    return SetReady(false);
                }
                // For example, with no such character and m_LifeBorder at 3, three life cards make
                // the skill ready and four do not.
                if (IsExistVegita(current_player) == true || IsExistVegita(target_player) == true || current_player.LifeCard.Count <= m_LifeBorder) {
                    // SetEvolutionPossible is called only when readiness changes, since IsReady
                    // still holds the previous value here. The card flag therefore follows
                    // readiness without being set again on every call.
                    if (IsReady == false) {
                        this.Card.SetEvolutionPossible(true);
                    }
                    return SetReady(true);
                } else {
                    if (IsReady) {
                        this.Card.SetEvolutionPossible(false);
                    }
                    return SetReady(false);
                }
            }
            return false;
        }

        private bool IsExistVegita(Player player) {
            if (IsVegita(player.HeroCard) == true) {
                return true;
            }
            for (int i = 0 ; i < player.CharacterCard.Count ; i++) {
                if (IsVegita(player.CharacterCard[i]) == true) {
                    return true;
                }
            }
            return false;
        }

        private bool IsVegita(CardInfo info) {
            return CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID);
        }
    }
}
