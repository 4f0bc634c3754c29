/*
 * Defines the automatic skill for this card as a SkillBase subclass whose only member is a static
 * Create factory, so all its behavior comes from SkillBase.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_NA_0168
	{
		/****************************************************************//**
		 *
		 * 自動
		 *
		**********************************************************************/
		public class Automatic : SkillBase
		{
//----------------------------------------------------------------
			/**
			 * 自動からスキルクラスを生成
			 *
			 * @param    無し
			 * @return   作成したクラス
			 */
			//----------------------------------------------------------------
			public static SkillBase Create()
			{
				return new Automatic();
			}
		}
	}
}
