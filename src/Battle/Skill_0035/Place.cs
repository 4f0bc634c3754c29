using UnityEngine;
using Battle;

// Leisure Wear (4)
// リーダー：青悟空
// 【配置】
// 【自】：このカードが、登場した時、カードを1枚引き、エネルギーへ置いても良い。
namespace Battle.Skill_0035
{
public class Place : Battle.Skill_0033.LeaderBluePlace
{
	public static SkillBase Create()
	{
		return new Place();
	}
}
}
