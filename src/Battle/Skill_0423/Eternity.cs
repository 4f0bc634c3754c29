/*
 * Reuses Skill_0422.Eternity unchanged under the Skill_0423 namespace.
 */
namespace Battle.Skill_0423
{
    public class Eternity : Skill_0422.Eternity
    {
        public Eternity()
        {

        }
    }
}
