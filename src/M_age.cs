/// <summary>
/// An age (属性) of the card master.
/// </summary>
public class M_age
{
	public string id;
	public string name_text_id;
	public int sort_order;
}
