/*
 * Builds a DefaultEvolution skill set up by one SetParam call with LIFE_BORDER 3, DRAW_NUM 2 and
 * TYPE.ENERGY; DefaultEvolution does all the work.
 */
#region UnityEngine
using UnityEngine;
#endregion

namespace Battle.Skill_0098
{
    public class Evolution : DefaultEvolution
    {
        private const int DRAW_NUM      = 2;
        private const int LIFE_BORDER   = 3;    //ライフ3枚以下

        
        public Evolution()
        {
        }
        public static SkillBase Create()
        {
            Evolution skill = new Evolution();
            skill.SetParam(LIFE_BORDER, DRAW_NUM, TYPE.ENERGY);
            return skill;
        }
    }
}
