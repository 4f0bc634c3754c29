/// <summary>
/// The start and end of one tournament open window, with -1 for a missing time.
/// </summary>
class T_tournament_open_time_data{
    public int start_at;
    public int end_at;

    public T_tournament_open_time_data(int start_at, int end_at)
    {
        this.start_at = start_at;
        this.end_at = end_at;
    }

}
