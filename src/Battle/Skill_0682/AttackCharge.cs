/*
 * Builds a default attack-charge skill whose only setting, passed to SetParam, is a draw parameter
 * of 2.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0682
{
	public class AttackCharge : DefaultAttackCharge
	{
		// カード操作(ドロー)系
		private const int	DRAW_PARAM		= 2;
		
		public static SkillBase Create()
		{
			AttackCharge entity = new AttackCharge();
			entity.SetParam( DRAW_PARAM );
			return entity;
		}

	}
}
