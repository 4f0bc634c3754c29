/*
 * Attack skill whose behavior comes entirely from DefaultAttackBreak; Create only supplies its
 * settings through SetParam.
 */
using UnityEngine;

namespace Battle.Skill_0595
{
    // アタックスキル
    // ドロー1枚、レベル2以下のキャラクターにブレイク1回を行う。
    public class Attack : DefaultAttackBreak
    {
        private const int   DRAW_PARAM              = 1;
        private const int   BREAK_NUM               = 1;
        private const int   TARGET_LEVEL_BORDER     = 2;

        public Attack( ) : base( )
        {
        }

        public static SkillBase Create( )
        {
            Attack skill = new Attack( );

            // Passes a draw count of 1, a break count of 1 and a level border of 2, with LEADER
            // target type and HAND draw type.
            skill.SetParam( DRAW_PARAM, BREAK_NUM, TARGET_LEVEL_BORDER, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND );

            return skill;
        }
    }
}
