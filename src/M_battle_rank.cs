/// <summary>
/// A ranked-battle class: a user with start_star up to end_star stars is in it. rank_order is the
/// class's place as text (int.Parse by its users).
/// </summary>
public class M_battle_rank
{
	public string id;
	public string name;
	public string rank_order;
	public int start_star;
	public int end_star;
	public string name_image_id;
	public string rank_image_id;
}
