/*
 * Builds two skills whose behaviour lives entirely in their base classes. Automatic is a
 * DefaultAttack set up with draw count 0, a 5000 power boost, no target type and
 * END_TYPE.TURN_END. Evolution is a DefaultEvolution set up with life border 4 and draw count 2.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_NA_0005
{
public class Automatic : DefaultAttack
   {
        const int DRAW_NUM = 0;
        const int POWER_UP_PARAM = 5000;
        
        //--ID--------------------------------------------------------------------------
        public static SkillBase Create()
        {
            Automatic instance = new Automatic();
            instance.SetParam(DRAW_NUM,POWER_UP_PARAM,TARGET_TYPE.NONE,END_TYPE.TURN_END,0,DRAW_TYPE.HAND);
            return instance;
        }
   }

public class Evolution : DefaultEvolution
   {
        const int DRAW_NUM = 2;
        const int LIFE_BORDER = 4;
        public static SkillBase Create()
        {
            Evolution instance = new Evolution();
            instance.SetParam(LIFE_BORDER,DRAW_NUM,TYPE.HAND);
            
            return instance;
        }
   }
}
