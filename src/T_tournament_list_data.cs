/// <summary>
/// A record for one tournament list entry. TournamentListDataManager.ParseJson sets start_at and
/// end_at to -1 when the JSON lacks them.
/// </summary>
class T_tournament_list_data{
    public string tournament_id;
    public string banner_image_id;
    public int start_at;
    public int end_at;

    public T_tournament_list_data(string tournament_id, string banner_image_id, int start_at, int end_at)
    {
        this.tournament_id = tournament_id;
        this.banner_image_id = banner_image_id;
        this.start_at = start_at;
        this.end_at = end_at;
    }

}
