/*
 * Builds this card's evolution skill by setting up DefaultEvolution with a border of 3, a draw
 * count of 1 and the HAND type.
 */
using UnityEngine;

namespace Battle
{
namespace Skill_0230
{
/// 進化：自分の手札が３枚以下の場合、発揮できる。（１枚ドローする）
public class Evolution : DefaultEvolution
{
    private const int DRAW_NUM = 1;
    private const int LIFE_BORDER = 3;
    
    public Evolution()
    {
    }

    public static SkillBase Create()
    {
        Evolution evolution = new Evolution();
        evolution.SetParam( LIFE_BORDER, DRAW_NUM, TYPE.HAND );
        return evolution;
    }
}
}
}
