/*
 * Provides the re-battle skill purely by inheriting DefaultReBattle and exposing it through a
 * static Create factory.
 */
using Battle;


/// <summary>
/// リ・バトルがある。
/// </summary>
namespace Battle.Skill_0661
{
    //-------------------------------------
    //背後
    //リ・バトル
    public class ReBattle : DefaultReBattle
    {
        public static SkillBase Create()
        {
            return new ReBattle();
        }

    }
}
