/*
 * Creates this card's barricade skill from DefaultBarricade with a parameter of 1.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0650
{
  //◆[コスト2/青/メガミ/書類]：請求
  public class Barricade : DefaultBarricade
  {
    public static SkillBase Create()
    {
      Barricade skill = new Barricade();

      skill.SetParam( 1 );

      return skill;
    }
  }
}
