/*
 * Reuses the Skill_0298 activated skill, adding no members of its own.
 */
using Battle;
using Battle.Skill_0298;

namespace Battle
{
	namespace Skill_0304
	{
		public class Activated : Battle.Skill_0298.Activated
		{

		}
	}
}
