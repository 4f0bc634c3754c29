/*
 * Adds nothing to SkillBase; DeckDrawToHand derives from it.
 */
using UnityEngine;
using Battle;

namespace Battle
{
	public class SkillFlowBase : SkillBase
	{
		public SkillFlowBase()
		{
		}
	}
}
