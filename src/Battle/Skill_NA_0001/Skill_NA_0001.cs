/*
 * Registers two skills for one card. Automatic adds nothing to SkillBase, and Evolution configures
 * DefaultEvolution through SetParam with a life border of 4, a draw count of 2 and TYPE.HAND.
 */
using UnityEngine;

namespace Battle
{
//================================================================================
// シャオ・ラン
//================================================================================
namespace Skill_NA_0001
{
//----------------------------------
// 常時
//----------------------------------
public class Automatic : SkillBase
{
	//カード生成
	public static SkillBase Create()
	{
		return( new Automatic() );
	}
}

//----------------------------------
// 進化
//----------------------------------
public class Evolution : DefaultEvolution
{
	const int DRAW_NUM = 2;
	const int LIFE_BORDER = 4;

	//カード生成
	public static SkillBase Create()
	{
		Evolution skill = new Evolution();
		// Arguments in order: life border, draw count, then type.
		skill.SetParam( LIFE_BORDER, DRAW_NUM, TYPE.HAND );
		return( skill );
	}
}
}
}
