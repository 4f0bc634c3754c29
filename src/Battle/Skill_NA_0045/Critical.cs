/*
 * Critical skill that adds nothing to DefaultCritical; its constructor and factory only create the
 * instance, so all behaviour comes from the base class.
 */
using Battle;
using Battle.Skill_NA_0045;

namespace Battle
{
namespace Skill_NA_0045
{
    /// <summary>
    /// クリティカル：キャラクターyのみ判定
    /// </summary>
    public class Critical : DefaultCritical
    {
        public Critical()
            : base()
        {
        }
        /// <summary>
        /// スキル
        /// </summary>
        public static new SkillBase Create()
        {
            var critical = new Critical();
            return critical;
        }

    } // Critical
} // Skill_NA_0045
} // Battle
