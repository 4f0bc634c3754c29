/*
 * Creates the battle skill by passing DefaultCooperation a draw count of 0 and TYPE.HAND as the
 * draw destination; no member is overridden, so all behavior comes from the base class.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_0622
	{
		public class Cooperation : DefaultCooperation //バトルスキル
		{
			public const int DRAW_NUM = 0; // ドローなし
			
			public Cooperation()
			{
			}

			static public SkillBase Create()
			{
				Cooperation ret = new Cooperation();

                // 基底クラスにパラメータを設定する
                ret.SetParam(
                    DRAW_NUM,       // カードドロー枚数
                    TYPE.HAND);     // ドロー先
                
                return ret;
			}
		}
	}
}
