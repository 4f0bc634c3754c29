/*
 * Barricade skill built on the default barricade; Create returns an instance with its single
 * parameter set to 1.
 */
using System.Xml.Serialization;
using LitJson;

namespace Battle.Skill_0677
{
    public class Barricade : DefaultBarricade
    {
        public Barricade()
            : base()
        {
        }

        public new static SkillBase Create()
        {
            Barricade skill = new Barricade();
            skill.SetParam(1);
            return skill;
        }
    }
}
