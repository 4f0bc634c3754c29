/*
 * Builds this card's attack skill from DefaultAttack with a draw of 1, a 5000 power bonus, the
 * LEADER target type and the HAND draw type.
 */
using UnityEngine;

namespace Battle
{
namespace Skill_0231
{
/// 自：リーダーへのアタック時、パワー＋5000し、1枚ドローする。
public class Attack : DefaultAttack
{
    private const int DRAW_PARAM = 1;
    private const int POWER_UP_PARAM = 5000;
    public Attack()
    {
    }
    public static SkillBase Create()
    {
        Attack attack = new Attack();
        attack.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND );
        return attack;
    }
}
}
}
