/*
 * Defines two skill factories. Automatic matches a DefaultAttack with draw count 1, a 5000 power
 * boost, no target type and END_TYPE.TURN_END. AutomaticCounterBlocker overrides nothing and
 * relies entirely on SkillBase.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_NA_0006
{
public class Automatic : DefaultAttack
{
    const int DRAW_NUM = 1;
    const int POWER_UP_PARAM = 5000;

    //--ID--------------------------------------------------------------------------
    public static SkillBase Create()
    {
        Automatic instance = new Automatic();
        instance.SetParam(DRAW_NUM, POWER_UP_PARAM, TARGET_TYPE.NONE, END_TYPE.TURN_END, 0, DRAW_TYPE.HAND);
        return instance;
    }
}

public class AutomaticCounterBlocker : SkillBase
{
    public static SkillBase Create()
    {
        AutomaticCounterBlocker instance = new AutomaticCounterBlocker();
        return instance;
    }
}
}
