/*
 * Cooperation skill whose behavior is DefaultCooperation's, configured in Create with a draw count
 * of zero and the HAND type.
 */
using UnityEngine;

namespace Battle.Skill_0595
{
    // 連携スキル 連携
    public class Cooperation : DefaultCooperation
    {
        public const int    DRAW_NUM            = 0;                        // ドロー

        public Cooperation( ) : base( )
        {
        }

        public static SkillBase Create( )
        {
            Cooperation skill = new Cooperation( );

            skill.SetParam( DRAW_NUM, DefaultCooperation.TYPE.HAND );

            return skill;
        }
    }
}
