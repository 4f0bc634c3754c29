/// <summary>
/// パワー＋４０００。
/// リ・バトル
/// </summary>
namespace Battle.Skill_0660
{
    public class Attack : DefaultAttack
    {
        private const int POWER_UP_PARAM = 4000;

        public static SkillBase Create()
        {

            Attack attack = new Attack();
            // All behavior comes from DefaultAttack; only the 4000 power amount and the HAND draw
            // type are set here.
            attack.SetParam(0, POWER_UP_PARAM, TARGET_TYPE.NONE, 0,DRAW_TYPE.HAND);
            return attack;
        }

    }
    //-------------------------------------
    //背後
    //リ・バトル
    public class ReBattle : DefaultReBattle
    {
        /// <summary>
        /// Factory returning the unchanged DefaultReBattle behavior.
        /// </summary>
        public static SkillBase Create()
        {
            return new ReBattle();
        }

    }
}
