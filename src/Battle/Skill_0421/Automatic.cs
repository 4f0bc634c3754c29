/*
 * Reuses Skill_0420.Automatic unchanged under the Skill_0421 namespace.
 */
namespace Battle.Skill_0421
{
    public class Automatic : Skill_0420.Automatic
    {
        public Automatic()
        {

        }
    }
}
