/*
 * Reuses the Skill_0416 automatic draw skill through inheritance and adds only an empty
 * constructor.
 */
namespace Battle
{
    using Battle.Skill_0416;

    namespace Skill_0417
    {
        public class Automatic : Battle.Skill_0416.Automatic
        {
            public Automatic()
            {
            }
        }
    }
}
