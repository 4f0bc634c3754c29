namespace Battle
{
	/// <summary>
	/// Who a battle player is: the ID that logs and cards carry, the name and win count shown,
	/// and whether the CPU plays it.
	/// </summary>
	public class PlayerInfo
	{
		public int ID;
		public string Name;
		public int WinNum;
		public bool IsAI;

		public PlayerInfo( int id, string name, int win_count, bool is_ai )
		{
			ID = id;
			Name = name;
			WinNum = win_count;
			IsAI = is_ai;
		}
	}
}
