/// <summary>
/// One row of the menu character master, with where its small and large pictures start in the
/// sheet and the version (tab) it belongs to.
/// </summary>
public class M_menu_char : M_digital_item
{
	public int version;
	public int small_uv_pos_x;
	public int small_uv_pos_y;
	public int large_uv_pos_x;
	public int large_uv_pos_y;
}
