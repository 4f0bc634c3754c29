/// <summary>
/// A mission; it is cleared when the user's progress_value reaches clear_value.
/// </summary>
public class M_mission
{
	public string id;
	public int clear_value;
}
