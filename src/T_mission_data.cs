/// <summary>
/// The user's progress on one mission.
/// </summary>
public class T_mission_data
{
	public string mission_id;
	public string status;
	public int progress_value;

	/// <summary>
	/// Both strings start empty rather than null, and progress_value keeps its default of 0.
	/// </summary>
	public T_mission_data()
	{
		mission_id = string.Empty;
		status = string.Empty;
	}

	public T_mission_data( string mission_id, string status, int progress_value )
	{
		this.mission_id = mission_id;
		this.status = status;
		this.progress_value = progress_value;
	}
}
