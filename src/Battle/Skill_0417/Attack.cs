/*
 * Reuses the Skill_0416 attack behaviour through inheritance and adds only an empty constructor.
 */
namespace Battle
{
    using Battle.Skill_0416;

    namespace Skill_0417
    {
        public class Attack : Battle.Skill_0416.Attack
        {
            public Attack()
            {
            }
        }
    }
}
