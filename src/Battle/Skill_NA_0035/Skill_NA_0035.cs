/*
 * Configures two skills for NA_0035. Automatic sets up DefaultAttackBreak with one draw, one
 * break, a cost border of 3, no target type, DROP as destination and skipping allowed. Activated
 * adds nothing to SkillBase beyond its factory.
 */
using Battle;
using Battle.Skill_NA_0035;

namespace Battle
{
namespace Skill_NA_0035
{
    /// <summary>
    /// オート：味方のアタックフェイズはじめ：【コスト３】以上のシンボル持ちが１枚もないなら、相手の場のシンボルカードが攻め到達する前に、場すべてのシンボルを破壊できる。
    /// </summary>
    public class Automatic : DefaultAttackBreak
    {
        const int DRAW_CARD = 1;
        const int BREAK_NUM = 1;
        const int BORDER_COST = 3;

        public Automatic()
            : base()
        {
        }

        public static new SkillBase Create()
        {
            var auto = new Automatic();
            auto.SetParam(DRAW_CARD, BREAK_NUM, BORDER_COST, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
            // Destination and skip flag are written straight to base fields after SetParam rather
            // than passed through it.
            auto.m_DestPosition = CardInfo.POSITION.DROP;
            auto.m_EnableSkip = true;
            return auto;
        }
    }

    /// <summary>
    /// 起動：破壊したシンボル１枚につき、１ディスカード。ディスカードしたら次のアタックフェイズに攻める事ができる
    /// </summary>
    public class Activated : SkillBase
    {
        public Activated()
            : base()
        {
        }

        public static SkillBase Create()
        {
            var bre = new Activated();
            return bre;
        }
    } // Active
} // Skill_NA_0035
} // Battle
