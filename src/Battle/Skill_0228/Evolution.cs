/*
 * Builds this card's evolution skill by setting up DefaultEvolution with a border of 4, a draw
 * count of 0 and the HAND type.
 */
using UnityEngine;

namespace Battle
{
namespace Skill_0228
{
/// 進化：自分の手札が４枚以下の場合、発揮できる。
public class Evolution : DefaultEvolution
{
    private const int DRAW_NUM = 0;
    private const int LIFE_BORDER = 4;
    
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
