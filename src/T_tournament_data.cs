	/// <summary>
	/// A plain record of one tournament's settings: its name, start_at and end_at times,
	/// is_playable kept as a string, need_win_count, drop_lose_count and retry_jewel.
	/// </summary>
	class T_tournament_data{
		public string name;
		public int start_at;
		public int end_at;
		public string is_playable;
		public int need_win_count;
		public int drop_lose_count;
		public int retry_jewel;

		public T_tournament_data(string name, int start_at, int end_at, string is_playable, int need_win_count, int drop_lose_count, int retry_jewel)
        {
			this.name = name;
			this.start_at = start_at;
			this.end_at = end_at;
			this.is_playable = is_playable;
			this.need_win_count = need_win_count;
			this.drop_lose_count = drop_lose_count;
			this.retry_jewel = retry_jewel;
		}
}
