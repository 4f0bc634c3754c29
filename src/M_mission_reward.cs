/// <summary>
/// The money a mission pays.
/// </summary>
public class M_mission_reward
{
	public string id;
	public string mission_id;
	public int money;
}
