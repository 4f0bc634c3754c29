/*
 * Creates an attack skill through DefaultAttack with a draw parameter of 1, a 5000 power boost, no
 * target type and hand draw.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0647
{
  //◆[コスト1/青/メガミ/チャージ]：アタック/アタック＋5000。
  public class Attack : DefaultAttack
  {
    const int DRAW_PARAM = 1;
    const int POWER_UP_PARAM = 5000;


    public static SkillBase Create()
    {
      Attack skill = new Attack();

      skill.SetParam
      (
        DRAW_PARAM,
        POWER_UP_PARAM,
        DefaultAttack.TARGET_TYPE.NONE,
        0,
        DefaultAttack.DRAW_TYPE.HAND
      );

      return skill;
    }
  }
}
