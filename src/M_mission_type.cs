/// <summary>
/// A kind of mission.
/// </summary>
public class M_mission_type
{
	public string id;
	public string name_text_id;
}
