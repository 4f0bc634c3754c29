/*
 * Same attack-charge skill as Skill_0682, inherited without any change.
 */
using Battle;

namespace Battle.Skill_0683
{
    public class AttackCharge : Battle.Skill_0682.AttackCharge
    {
    }
}
