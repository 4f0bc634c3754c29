/*
 * Create builds the skill and passes DRAW_PARAM (1), POWER_UP_PARAM (5000), TARGET_TYPE.LEADER, 0
 * and DRAW_TYPE.HAND to SetParam; all other behaviour comes from DefaultAttack.
 */
namespace Battle.Skill_0450
{
    /// <summary>
    /// スキル0450：アタック時
    /// </summary>
    public class Attack : DefaultAttack
    {
        // パラメータ
        private const int POWER_UP_PARAM = 5000;
        private const int DRAW_PARAM = 1;
        
        /// <summary>
        /// 生成
        /// </summary>
        public Attack()
        {
        }
        
        public static SkillBase Create()
        {
            Attack work = new Attack();
            work.SetParam(DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND);
            return work;
        }
    }
}
