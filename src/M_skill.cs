/// <summary>
/// A card skill's text and its extra times (SkillList).
/// </summary>
public class M_skill
{
	public string id;
	public string detail_text_id;
	public float time_1;
	public float time_2;
	public float time_3;
}
