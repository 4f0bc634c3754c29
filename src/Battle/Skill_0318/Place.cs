/*
 * Reuses Skill_0316's Place skill unchanged, adding no members of its own.
 */
using LitJson;



namespace Battle.Skill_0318
{
	public class Place : Battle.Skill_0316.Place
	{
	}
}
