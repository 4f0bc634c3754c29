/*
 * Same automatic energy skill as Skill_0682, inherited without any change.
 */
using Battle;

namespace Battle.Skill_0683
{
    public class Automatic : Battle.Skill_0682.Automatic
    {
    }
}
