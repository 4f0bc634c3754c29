/// <summary>
/// One gacha on offer: its type ("rare", "limited", ...), its price in money or jewels, and its
/// period in Unix seconds.
/// </summary>
public class T_gasha_data
{
	public string gasha_id;
	public string type;
	public int money;
	public int jewel;
	public int start_at;
	public int end_at;
	public string banner_image_id;

	public T_gasha_data( string gasha_id, string type, int money, int jewel, int start_at, int end_at, string banner_image_id )
	{
		this.gasha_id = gasha_id;
		this.type = type;
		this.money = money;
		this.jewel = jewel;
		this.start_at = start_at;
		this.end_at = end_at;
		this.banner_image_id = banner_image_id;
	}
}
