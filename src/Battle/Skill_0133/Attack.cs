namespace Battle.Skill_0133
{
	// オラの修業が足りねえだけだっ！
	public class Attack : Skill_0132.Attack
	{
	};
}
