/*
 * Provides a DefaultResetCoop through the Create factory, adding no behavior of its own.
 */
using UnityEngine;

namespace Battle.Skill_0594
{
    // 連携スキル 連携リセット
    public class ResetCoop : DefaultResetCoop
    {
        public ResetCoop( )
        {
        }

        public static SkillBase Create( )
        {
            return( new ResetCoop( ) );
        }
    }
}
