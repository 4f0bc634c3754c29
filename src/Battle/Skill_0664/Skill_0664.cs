/*
 * Pairs a barrier skill configured with SetParam(1) and a defense skill; both rely entirely on
 * their default base classes and expose static Create factories.
 */
using Battle;

namespace Battle.Skill_0664
{
    /// <summary>
    /// <<バリアー>>
    ///</summary>
    public class Barricade : DefaultBarricade
    {
        public static SkillBase Create()
        {
            Barricade ins =  new Barricade();
            ins.SetParam(1);
            return ins;

        }

    }
    /// <summary>
    /// <<オーラアーマー>>
    ///</summary>
    public class Deffense : DefaultDeffense
    {
       public static SkillBase Create()
        {
            return new Deffense();

        }

    }

}
