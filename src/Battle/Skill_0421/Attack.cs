/*
 * Reuses Skill_0420.Attack unchanged under the Skill_0421 namespace.
 */
namespace Battle.Skill_0421
{
    public class Attack : Skill_0420.Attack
    {
        public Attack()
        {

        }
    }
}
