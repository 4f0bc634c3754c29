/*
 * Holds three skills. Upgrade and Automatic are bare SkillBase factories with no overrides.
 * TripleStrike adds two strikes while active: PlaySkillEffect raises Info.Strike by
 * STRIKE_UP_PARAM and Stop lowers it by the same amount before the base Stop.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_NA_0007
{
public class Upgrade : SkillBase
{
    public static SkillBase Create()
    {
        return new Upgrade();
    }
}
public class TripleStrike : DefaultAttack
{
    const int STRIKE_UP_PARAM = 2;

    //--ID--------------------------------------------------------------------------

    //------------------------------------------------------------------
    public static SkillBase Create()
    {
        TripleStrike instance = new TripleStrike();
        instance.SetParam(0,0,TARGET_TYPE.LEADER,0,DRAW_TYPE.HAND);
        return instance;
    }
    //------------------------------------------------------------------
    //   スキル効果再生
    public override void PlaySkillEffect()
    {
        EffectManager.Instance.Play (
            EffectManager.EFFECT.SKILL_EXEC ,
            Card.gameObject ,
            Card.GetCardEffectRot() ,
            0.0f
            );

        //ストライク加算効果　加算.
        CheckUpdateStrikeParam( aip , STRIKE_UP_PARAM );
        // The same constant is added here and subtracted in Stop, so Strike 1 becomes 3 and
        // returns to 1.
        Info.Strike += STRIKE_UP_PARAM;
        Info.IsUpdateParam = true;
    }

    //------------------------------------------------------------------
    //   停止
    public override void Stop ()
    {
        //ストライク加算効果　減算.
        CheckUpdateStrikeParam( aip , STRIKE_UP_PARAM );
        Info.Strike -= STRIKE_UP_PARAM;
        Info.IsUpdateParam = true;

        base.Stop();
    }

    //-------------------------------------------------------------------------------
    //   ストライク数　元のストライク数に追加で何回攻撃するか？予想用.
    public override int ExpectationStrike()
    {
        // Reports +2 for prediction, matching what PlaySkillEffect applies.
        return STRIKE_UP_PARAM;
    }
}

public class Automatic : SkillBase
{
    public static SkillBase Create()
    {
        return new Automatic();
    }
}
}
