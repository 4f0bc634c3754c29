/// <summary>
/// The user's profile and flags (UserStatusManager.data).
/// </summary>
public class T_user_status_data
{
	public string disp_user_id = string.Empty;
	public string name = string.Empty;
	public int money;
	public int jewel;
	public int win_count;
	public int ranked_match_win_count;
	public int lose_count;
	public string menu_char_id = string.Empty;
	public string matching_message_id = string.Empty;
	public string battle_bg_id = string.Empty;
	public string battle_effect_id = "-1";
	public string card_sleeve_id = "-1";
	public string battle_rank_id = string.Empty;
	public string best_battle_rank_id_so_far = string.Empty;
	public int last_month_rank;
	public int star;
	public bool is_shown_explanation_ranked_battle;
	public bool is_shown_explanation_ranked_battle_terms_of_use;
	public bool is_shown_explanation_solo_adventure;
	public bool is_shown_explanation_tournament;
	public bool is_shown_explanation_tournament_terms_of_use;
	public int scan_bonus_stamp;
	public bool is_black_list;
	public bool is_received_battle_rank_reward;
	public int notice_count;
	public bool chalenger_new;
	public bool friend_req_new;
	public bool have_tournament_auth;
	public bool is_ranked_battle;
	public bool is_start_gacha;
}
