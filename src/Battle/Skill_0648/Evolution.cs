/*
 * Creates the evolution skill with a life border of 3, one draw and hand type, and leaves all
 * behaviour to DefaultEvolution.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0648
{
  //◆［コスト2/青/メガミ/チャージ］進化：（ライフが3以下の時、手札を1枚引いて使える）
  public class Evolution : DefaultEvolution
  {
    const int LIFE_BORDER = 3;
    const int DRAW_NUM = 1;

    public static SkillBase Create()
    {
      Evolution skill = new Evolution();

      skill.SetParam( LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND );

      return skill;
    }
  }
}
