/*
 * Factory for an automatic skill built on DefaultKOHandDropPlace, set up with a hand drop count of
 * 2, a target cost of 7, and fixed character id and color strings.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_NA_0138
    {
        public class Automatic : DefaultKOHandDropPlace
        {
            //-------------------------------------------------------------------------
            // static関数
            //-------------------------------------------------------------------------
            public static SkillBase Create()
            {
                Automatic skill = new Automatic();
                skill.SetHandDropNum(2);
                skill.SetTargetCost(7);
                skill.SetTargetCharaId("ブロリー：Br");
                skill.SetTargetColor("3");
                return skill;
            }
        }
    }
}
