using Battle;
using Battle.Skill_NA_0023;

namespace Battle
{
namespace Skill_NA_0023
{
    /// <summary> ブロッカー:相手のアタックフェイズ </summary>
    public class Blocker : DefaultBlocker
    {
        public Blocker()
            : base()
        {
        }

        /// <summary> インスタンス生成 </summary>
        public static new SkillBase Create()
        {
            return new Blocker();
        }

    } // Blocker
} // Skill_NA_0023
} // Battle
