/*
 * Builds an evolution skill by passing LIFE_BORDER, DRAW_NUM and TYPE.HAND to the inherited
 * SetParam, and otherwise keeps all DefaultEvolution behaviour.
 */
using UnityEngine;

namespace Battle.Skill_0053
{
  /// <summary>
  /// 進化制御
  /// </summary>
  public class Evolution : DefaultEvolution
  {
    // ドロー数
    private const int    DRAW_NUM          = 1;
    // ドロー後のライフ枚数制限
    private const int    LIFE_BORDER       = 3;

    // コンストラクタ
    public Evolution() : base()
    {
    }

    // 生成
    public static SkillBase Create()
    {
      Evolution skill = new Evolution();
      skill.SetParam( LIFE_BORDER, DRAW_NUM, TYPE.HAND );
      
      return skill;
    }
  }
}
