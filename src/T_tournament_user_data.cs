/// <summary>
/// The player's tournament state: status and is_tournament_auth as strings, and win and lose
/// counts, which the parser sets to -1 when missing.
/// </summary>
class T_tournament_user_data{
    public string status;
    public string is_tournament_auth;
    public int win_count;
    public int lose_count;

    public T_tournament_user_data(string status, string is_tournament_auth, int win_count, int lose_count)
    {
        this.status = status;
        this.is_tournament_auth = is_tournament_auth;
        this.win_count = win_count;
        this.lose_count = lose_count;
    }
}
