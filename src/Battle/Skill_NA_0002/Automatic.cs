/*
 * Configures DefaultAttack through SetParam with a draw count of 1, a power-up of 0,
 * TARGET_TYPE.NONE, a zero argument and DRAW_TYPE.HAND; no member is overridden.
 */
using UnityEngine;

namespace Battle
{
//================================================================================
// コバセロ
//================================================================================
namespace Skill_NA_0002
{
//----------------------------------
// 常時
//----------------------------------
public class Automatic : DefaultAttack
{
	const int DRAW_NUM = 1;
	const int POWER_UP_PARAM = 0;

	//カード生成
	public static SkillBase Create()
	{
		Automatic skill = new Automatic();
		skill.SetParam( DRAW_NUM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND );
		return( skill );
	}
}
}
}
