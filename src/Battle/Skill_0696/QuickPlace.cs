/*
 * Create passes COST_DOWN_PARAM of 2 to DefaultQuickPlace through SetParam; all behaviour comes
 * from the base class.
 */
using UnityEngine;

namespace Battle.Skill_0696
{
    public class QuickPlace : DefaultQuickPlace
    {
        const int COST_DOWN_PARAM = 2;
            
        public QuickPlace()
        {

        }

        public static SkillBase Create()
        {
            QuickPlace cost_down = new QuickPlace();
            cost_down.SetParam(COST_DOWN_PARAM);
            return cost_down;
        }
    }
}
