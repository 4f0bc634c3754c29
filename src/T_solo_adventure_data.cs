/// <summary>
/// The user's state of one solo adventure; a solo_adventure_id of "-1" marks an empty one.
/// </summary>
public class T_solo_adventure_data
{
	public string solo_adventure_id;
	public int start_at;
	public int end_at;
	public string banner_image_id;
	public int cleared_count;
	public int reward_count;
	public int received_reward_count;
	public bool is_weekness;

	public T_solo_adventure_data()
	{
		Clear();
	}

	public void Clear()
	{
		solo_adventure_id = "-1";
		start_at = 0;
		end_at = 0;
		banner_image_id = string.Empty;
		cleared_count = 0;
		reward_count = 0;
		received_reward_count = 0;
		is_weekness = false;
	}
}
