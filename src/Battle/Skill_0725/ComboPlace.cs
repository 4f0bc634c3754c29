/*
 * Combo-place skill that configures DefaultComboPlace with RETURN_TYPE.INSERT_LAST.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0725
{
	public class ComboPlace : DefaultComboPlace
	{
		public static SkillBase Create()
		{
			ComboPlace com_place = new ComboPlace();
			com_place.SetParam(RETURN_TYPE.INSERT_LAST);
			return com_place;
		}
	};
}
