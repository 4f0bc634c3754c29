/*
 * Holds the user's status as a static T_user_status_data, along with a list of notice flags and a
 * list of login dates, and keeps each in its own save file. ParseJson copies server fields into
 * the status, folds jewel into money, resets the notice flags and pads the login list, then saves
 * all three. Load reads them back and fails if any file is missing. The login list is a
 * fixed-length log of dates where a year of 0 marks an unused entry. SetLogin fills that log and
 * IsExistLogin checks it. Instance methods build a menu status view, compute a win ratio and look
 * up the battle rank.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using LitJson;




#region UserStatusManager
internal class UserStatusManager : ParamSaveLoad
{
    /// <summary>
    /// Save form of the status: every string becomes a fixed-length char array pre-filled with '/'
    /// (20 for name, 10 for the others). The constructor fills it from a T_user_status_data and
    /// GetData rebuilds one.
    /// </summary>
    public class T_user_status_data_save
    {
        public char[] disp_user_id = Enumerable.Repeat('/', 10).ToArray();
        public char[] name = Enumerable.Repeat('/', 20).ToArray();
        public int money = 0;
        public int jewel = 0;
        public int win_count = 0;
        public int ranked_match_win_count = 0;
        public int lose_count = 0;
        public char[] menu_char_id = Enumerable.Repeat('/', 10).ToArray();
        public char[] matching_message_id = Enumerable.Repeat('/', 10).ToArray();
        public char[] battle_bg_id = Enumerable.Repeat('/', 10).ToArray();
        public char[] battle_effect_id = Enumerable.Repeat('/', 10).ToArray();
        public char[] card_sleeve_id = Enumerable.Repeat('/', 10).ToArray();
        public char[] battle_rank_id = Enumerable.Repeat('/', 10).ToArray();
        public char[] best_battle_rank_id_so_far = Enumerable.Repeat('/', 10).ToArray();
        public int last_month_rank = 0;
        public int star = 0;
        public bool is_shown_explanation_ranked_battle = false;
        public bool is_shown_explanation_ranked_battle_terms_of_use = false;
        public bool is_shown_explanation_solo_adventure = false;
        public bool is_shown_explanation_tournament = false;
        public bool is_shown_explanation_tournament_terms_of_use = false;
        public int scan_bonus_stamp = 0;
        public bool is_black_list = false;
        public bool is_received_battle_rank_reward = false;
        public int notice_count = 0;
        public bool chalenger_new = false;
        public bool friend_req_new = false;
        public bool have_tournament_auth = false;
        public bool is_start_gacha = false;
        public T_user_status_data_save()
        {

        }
        /// <summary>
        /// Each string is copied into its pre-filled array through
        /// UtilityFunc.CharArrayToCharArray; numbers and flags are copied as they are.
        /// </summary>
        public T_user_status_data_save( T_user_status_data data )
        {
            UtilityFunc.CharArrayToCharArray( ref disp_user_id, data.disp_user_id.ToCharArray() );
            UtilityFunc.CharArrayToCharArray( ref name, data.name.ToCharArray() );
            money = data.money;
            jewel = data.jewel;
            win_count = data.win_count;
            ranked_match_win_count = data.ranked_match_win_count;
            lose_count = data.lose_count;

            UtilityFunc.CharArrayToCharArray( ref menu_char_id, data.menu_char_id.ToCharArray() );
            UtilityFunc.CharArrayToCharArray( ref matching_message_id, data.matching_message_id.ToCharArray() );
            UtilityFunc.CharArrayToCharArray( ref battle_bg_id, data.battle_bg_id.ToCharArray() );
            UtilityFunc.CharArrayToCharArray( ref battle_effect_id, data.battle_effect_id.ToCharArray() );
            UtilityFunc.CharArrayToCharArray( ref card_sleeve_id, data.card_sleeve_id.ToCharArray() );
            UtilityFunc.CharArrayToCharArray( ref battle_rank_id, data.battle_rank_id.ToCharArray() );
            UtilityFunc.CharArrayToCharArray( ref best_battle_rank_id_so_far, data.best_battle_rank_id_so_far.ToCharArray() );
            last_month_rank = data.last_month_rank;
            star = data.star;
            is_shown_explanation_ranked_battle = data.is_shown_explanation_ranked_battle;
            is_shown_explanation_ranked_battle_terms_of_use = data.is_shown_explanation_ranked_battle_terms_of_use;
            is_shown_explanation_solo_adventure = data.is_shown_explanation_solo_adventure;
            is_shown_explanation_tournament = data.is_shown_explanation_tournament;
            is_shown_explanation_tournament_terms_of_use = data.is_shown_explanation_tournament_terms_of_use;
            scan_bonus_stamp = data.scan_bonus_stamp;
            is_black_list = data.is_black_list;
            is_received_battle_rank_reward = data.is_received_battle_rank_reward;
            notice_count = data.notice_count;
            chalenger_new = data.chalenger_new;
            friend_req_new = data.friend_req_new;
            have_tournament_auth = data.have_tournament_auth;
            is_start_gacha = data.is_start_gacha;
        }

        public T_user_status_data GetData()
        {
            return new T_user_status_data()
            {
                disp_user_id = UtilityFunc.CharArrayToString( disp_user_id ),
                name = UtilityFunc.CharArrayToString( name ),
                money = money,
                jewel = jewel,
                win_count = win_count,
                ranked_match_win_count = ranked_match_win_count,
                lose_count = lose_count,
                menu_char_id = UtilityFunc.CharArrayToString( menu_char_id ),
                matching_message_id = UtilityFunc.CharArrayToString( matching_message_id ),
                battle_bg_id = UtilityFunc.CharArrayToString( battle_bg_id ),
                battle_effect_id = UtilityFunc.CharArrayToString( battle_effect_id ),
                card_sleeve_id = UtilityFunc.CharArrayToString( card_sleeve_id ),
                battle_rank_id = UtilityFunc.CharArrayToString( battle_rank_id ),
                best_battle_rank_id_so_far = UtilityFunc.CharArrayToString( best_battle_rank_id_so_far ),
                last_month_rank = last_month_rank,
                star = star,
                is_shown_explanation_ranked_battle = is_shown_explanation_ranked_battle,
                is_shown_explanation_ranked_battle_terms_of_use = is_shown_explanation_ranked_battle_terms_of_use,
                is_shown_explanation_solo_adventure = is_shown_explanation_solo_adventure,
                is_shown_explanation_tournament = is_shown_explanation_tournament,
                is_shown_explanation_tournament_terms_of_use = is_shown_explanation_tournament_terms_of_use,
                scan_bonus_stamp = scan_bonus_stamp,
                is_black_list = is_black_list,
                is_received_battle_rank_reward = is_received_battle_rank_reward,
                notice_count = notice_count,
                chalenger_new = chalenger_new,
                friend_req_new = friend_req_new,
                have_tournament_auth = have_tournament_auth,
                is_start_gacha = is_start_gacha,
            };
        }

    }

    /// <summary>
    /// Three separate files back data, info and login. IsSaveDataExist, DataDelete and Load each
    /// handle all three in this order.
    /// </summary>
    private static readonly string FILE_NAME = "StatusData";
    private static readonly string INFO_FILE_NAME = "InfoData";
    private static readonly string LOGIN_FILE_NAME = "LoginData";


    // インスタンス
    static UserStatusManager instance;


    // ユーザデータ
    public static T_user_status_data data = new T_user_status_data();


    // UIPrefab
    [SerializeField]
    private GameObject m_UserStatusPrefab;


    /// <summary>
    /// info holds one flag per notice, with true counted as new by GetNewInfo. login holds dated
    /// entries, and a year of 0 marks an unused one.
    /// </summary>
    public static List<bool>		        info = new List<bool>();
    public static List<LoginInfo>		    login = new List<LoginInfo>();
    /// <summary>
    /// Length CreateLogin fills the list to with empty entries, and the point at which SetLogin starts dropping
    /// the oldest entry.
    /// </summary>
    private static int                      LOGIN_MAX = 30;


    /// <summary>
    /// A login day; the all-zero default is how SetLogin recognises an unused entry.
    /// </summary>
    public class LoginInfo
    {
        public int                          year = 0;
        public int                          month = 0;
        public int                          day = 0;
    }

    // コンストラクタ
    public UserStatusManager()
    {

    }



    // インスタンスの取得
    public static UserStatusManager Instance
    {
        // Created on first access; DeleteInstance clears it so the next access makes a new one.
        get
        {
            if ( instance == null )
            {
                instance = new UserStatusManager();
            }
            return instance;
        }
    }






    // インスタンスの削除
    public static void DeleteInstance()
    {
        instance = null;
    }





    // 解析
    public static bool ParseJson( JsonData json )
    {
        // Each field is copied only when its key is present, so absent keys keep the values
        // already held in data.
        JsonData disp_user_id = json.GetField("disp_user_id");
        if (disp_user_id != null) data.disp_user_id = disp_user_id.ToString();

        JsonData name = json.GetField("name");
        if ( name != null ) data.name					= ConnectBase.ReplaceUTF16( name.ToString() );

        // money is read as text and parsed as a long so that values beyond int range can be
        // clamped to GameDefine.ZENNY_MAX before the cast. The key is required: without it the
        // empty string reaches long.Parse, which throws FormatException.
        JsonData money_tmp = json.GetField("money");
        long money = 0;
        string money_str = string.Empty;
        if ( money_tmp != null ) money_str = money_tmp.ToString();
        money = long.Parse( money_str );

        if ( money > GameDefine.ZENNY_MAX ) money = GameDefine.ZENNY_MAX;

        data.money							= (int)money;

        // jewel and the counts below are cast straight from JsonData to int, so they are read as
        // JSON integers rather than as text.
        JsonData jewel = json.GetField("jewel");
        if ( jewel != null ) data.jewel					= (int)jewel;

        JsonData win_count = json.GetField("win_count");
        if ( win_count != null ) data.win_count				= (int)win_count;

        JsonData ranked_match_win_count = json.GetField("ranked_match_win_count");
        if ( ranked_match_win_count != null ) data.ranked_match_win_count = (int)ranked_match_win_count;

        JsonData lose_count = json.GetField("lose_count");
        if ( lose_count != null ) data.lose_count				= (int)lose_count;

        JsonData menu_char_id = json.GetField("menu_char_id");
        if ( menu_char_id != null ) data.menu_char_id = menu_char_id.ToString();

        JsonData matching_message_id = json.GetField("matching_message_id");
        if ( matching_message_id != null ) data.matching_message_id = matching_message_id.ToString();

        JsonData battle_bg_id = json.GetField("battle_bg_id");
        if ( battle_bg_id != null ) data.battle_bg_id = battle_bg_id.ToString();

        JsonData battle_effect_id = json.GetField("battle_effect_id");
        if ( battle_effect_id != null ) data.battle_effect_id = battle_effect_id.ToString();

        JsonData card_sleeve_id = json.GetField("card_sleeve_id");
        if ( card_sleeve_id != null ) data.card_sleeve_id = card_sleeve_id.ToString();

        JsonData battle_rank_id = json.GetField("battle_rank_id");
        if ( battle_rank_id != null ) data.battle_rank_id = battle_rank_id.ToString();

        JsonData best_battle_rank_id_so_far = json.GetField("best_battle_rank_id_so_far");
        if ( best_battle_rank_id_so_far != null ) data.best_battle_rank_id_so_far = best_battle_rank_id_so_far.ToString();

        JsonData last_month_rank = json.GetField("last_month_rank");
        if ( last_month_rank != null ) data.last_month_rank = (int)last_month_rank;

        JsonData star = json.GetField("star");
        if ( star != null ) data.star = (int)star;

        JsonData is_shown_explanation_ranked_battle = json.GetField("is_shown_explanation_ranked_battle");
        // Each of these flags is true only when its text is exactly "true".
        if ( is_shown_explanation_ranked_battle != null ) data.is_shown_explanation_ranked_battle = is_shown_explanation_ranked_battle.ToString() == "true";

        JsonData is_shown_explanation_ranked_battle_terms_of_use = json.GetField("is_shown_explanation_ranked_battle_terms_of_use");
        if ( is_shown_explanation_ranked_battle_terms_of_use != null ) data.is_shown_explanation_ranked_battle_terms_of_use = is_shown_explanation_ranked_battle_terms_of_use.ToString() == "true";

        JsonData is_shown_explanation_solo_adventure = json.GetField("is_shown_explanation_solo_adventure");
        if ( is_shown_explanation_solo_adventure != null ) data.is_shown_explanation_solo_adventure = is_shown_explanation_solo_adventure.ToString() == "true";

        JsonData is_shown_explanation_tournament = json.GetField("is_shown_explanation_tournament");
        if ( is_shown_explanation_tournament != null ) data.is_shown_explanation_tournament = is_shown_explanation_tournament.ToString() == "true";

        JsonData is_shown_explanation_tournament_terms_of_use = json.GetField("is_shown_explanation_tournament_terms_of_use");
        if ( is_shown_explanation_tournament_terms_of_use != null ) data.is_shown_explanation_tournament_terms_of_use = is_shown_explanation_tournament_terms_of_use.ToString() == "true";

        JsonData scan_bonus_stamp = json.GetField("scan_bonus_stamp");
        if ( scan_bonus_stamp != null ) data.scan_bonus_stamp = (int)scan_bonus_stamp;

        // The JSON key is is_blacklist; its value is stored in is_black_list.
        JsonData is_blacklist = json.GetField("is_blacklist");
        if (is_blacklist != null) data.is_black_list = is_blacklist.ToString() == "true";

        JsonData is_received_battle_rank_reward = json.GetField("is_received_battle_rank_reward");
        if (is_received_battle_rank_reward != null) data.is_received_battle_rank_reward = is_received_battle_rank_reward.ToString() == "true";

        // Set to true on every parse, whatever the server sent.
        data.is_start_gacha = true;

        // JewelToMoney needs the jewel value read above. The two lists are reset and padded before
        // Save writes all three files.
        JewelToMoney();
        SetFixingInfo();
        CreateLogin();

        if ( !Save( data, info, login ) )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True only when all three files exist.
    /// </summary>
    public static bool                               IsSaveDataExist()
    {
        if ( !IsExist( FILE_NAME ) ) return false;
        if ( !IsExist( INFO_FILE_NAME ) ) return false;
        if ( !IsExist( LOGIN_FILE_NAME ) ) return false;
        return true;
    }

    /// <summary>
    /// Stops at the first failed delete, leaving the later files in place.
    /// </summary>
    public static bool                              DataDelete()
    {
        if ( !DataDelete( FILE_NAME ) ) return false;
        if ( !DataDelete( INFO_FILE_NAME ) ) return false;
        if ( !DataDelete( LOGIN_FILE_NAME ) ) return false;
        return true;
    }

    // ロード
    public static bool Load()
    {
        // Each file is assigned to its field as soon as it loads, so a later failure leaves the
        // earlier fields already replaced.
        T_user_status_data_save data_save = Load<T_user_status_data_save>( FILE_NAME );

        if ( data_save == null )
        {
            Debug.LogError( "Failded Load " + FILE_NAME );
            return false;
        }
        data = data_save.GetData();

        info = Load<List<bool>>( INFO_FILE_NAME );

        if ( info == null )
        {
            Debug.LogError( "Failded Load " + INFO_FILE_NAME );
            return false;
        }

        login = Load<List<LoginInfo>>( LOGIN_FILE_NAME );

        if ( login == null )
        {
            Debug.LogError( "Failded Load " + LOGIN_FILE_NAME );
            return false;
        }


        // Raised only after all three files have loaded.
        UserStatusView.status_update = true;

        return true;
    }






    // セーブ
    public static bool Save()
    {
        return Save( data, info, login );
    }
    /// <summary>
    /// Writes status, info and login in that order, and assigns each static field only after its
    /// own file is saved. On a failure, the remaining files and fields keep their old contents.
    /// </summary>
    public static bool Save( T_user_status_data _data, List<bool> _info, List<LoginInfo> _login )
    {
        T_user_status_data_save data_save = new T_user_status_data_save( _data );
        if ( !Save( FILE_NAME, data_save ) )
        {
            Debug.Log( "Failded Save " + FILE_NAME );
            return false;
        }

        data = _data;

        if( !Save( INFO_FILE_NAME, _info ) )
        {
            Debug.Log( "Failded Save " + INFO_FILE_NAME );
            return false;
        }

        info = _info;

        if ( !Save( LOGIN_FILE_NAME, _login ) )
        {
            Debug.Log( "Failded Save " + LOGIN_FILE_NAME );
            return false;
        }

        login = _login;

        return true;
    }





    // メニュー用のステータスView
    public GameObject InstantiateMenuStatusView( Transform parent )
    {
        GameObject status_view = Object.Instantiate(m_UserStatusPrefab);


        // Passing false to SetParent keeps the prefab's local position, rotation and scale rather
        // than its world placement. With no parent, the view stays at the scene root.
        if ( parent != null )
        {
            status_view.transform.SetParent(parent, false);
        }

        return status_view;
    }



    // 勝率
    public float		CalcWinPercent()
    {
        // Returns 0 with a warning when there is no status.
        if( data == null )
        {
            Debug.LogWarning( "Failed CaclWinPercent !!!!!" );
            return			0.0f;
        }
        
        float			percent	= 0.0f;
        
        // -1 marks a user with no games, so it differs from the 0 of a user who has only lost.
        // Otherwise no losses gives 1, no wins gives 0, and the ratio is wins over games: 3 wins
        // and 1 loss give 3 / 4 = 0.75.
        if( data.lose_count <= 0 && data.win_count <= 0 )
        {
            percent			= -1.0f;
        }
        else if( data.lose_count <= 0 )
        {
            percent			= 1.0f;
        }
        else if( data.win_count <= 0 )
        {
            percent			= 0.0f;
        }
        else if( data.win_count == data.lose_count )
        {
            percent			= 0.5f;
        }
        else
        {
            percent = (float)data.win_count / (data.win_count + data.lose_count);
        }
        
        return percent;
    }

    public M_battle_rank GetBattleRank()
    {
        return RankerTable.Get(data.battle_rank_id);
    }


    /// <summary>
    /// Converts all jewels into money at GameDefine.JEWEL_MONEY each, then zeroes jewel. The sum is
    /// held in a long so a total above ZENNY_MAX can be clamped before the cast to int. At a rate
    /// of 50, money 100 and jewel 2 would give 200.
    /// </summary>
    public static void JewelToMoney()
    {
        long money = data.money;
        money += ( data.jewel * GameDefine.JEWEL_MONEY );
        if ( money > GameDefine.ZENNY_MAX )
        {
            data.money = GameDefine.ZENNY_MAX;
        }
        else
        {
            data.money = (int)money;
        }
        data.jewel = 0;
    }


    /// <summary>
    /// Forces notice_count to 1 and rebuilds info as that many true flags, so after ParseJson
    /// GetNewInfo reports one new notice.
    /// </summary>
    public static void SetFixingInfo()
    {
        data.notice_count   = 1;

        info.Clear();

        for ( int i = 0; i < data.notice_count; i++ )
        {
            info.Add( true );
        }
    }



    /// <summary>
    /// Counts the true flags in info; after ParseJson this is 1 because SetFixingInfo leaves a
    /// single true flag.
    /// </summary>
    public static int GetNewInfo()
    {
        int count = 0;
        for( int i = 0; i < info.Count; ++i )
        {
            if ( info[i] )
            {
                count++;
            }
        }
        return count;
    }


    /// <summary>
    /// Keeps the existing entries and appends empty ones until the list holds LOGIN_MAX
    /// entries.
    /// </summary>
    public static void CreateLogin()
    {
        for ( int i = login.Count; i < LOGIN_MAX; i++ )
        {
            login.Add( new LoginInfo() );
        }
    }

    // ログインを記録しているかどうかのチェック
    public static bool IsExistLogin( System.DateTime now )
    {
        // Matches year, month and day only; the time of day in now is ignored.
        for ( int i = 0; i < login.Count; i++ )
        {
            if ( login[i].year == now.Year &&
                login[i].month == now.Month &&
                login[i].day == now.Day )
            {
                return true;
            }
        }
        return false;
    }



    /// <summary>
    /// Records the date of now without saving and without checking whether that date is already
    /// present. Used entries are counted by a non-zero year, and the new date goes into the entry
    /// right after them, which assumes used entries sit at the front. With 5 used entries, the date
    /// lands at index 5. The list must already hold that index, which CreateLogin ensures. Once
    /// LOGIN_MAX entries are used, push_back drops the oldest.
    /// </summary>
    public static void SetLogin( System.DateTime now )
    {
        // This local info hides the static info list of notice flags.
        LoginInfo info = new LoginInfo();
        info.year = now.Year;
        info.month = now.Month;
        info.day = now.Day;

        int count = 0;
        for ( int i = 0; i < login.Count; i++ )
        {
            if ( login[i].year != 0 )
            {
                count++;
            }
        }

        // count reaches LOGIN_MAX only when every entry of a padded list has a non-zero year.
        if ( count >= LOGIN_MAX )
        {
            push_back( info );
        }
        else
        {
            login[count] = info;
        }
    }

    /// <summary>
    /// Shifts every entry one place toward the front, dropping index 0, and writes the new date
    /// into the last index; the list length stays the same.
    /// </summary>
    static void push_back( LoginInfo info )
    {
        for ( int i = 1; i < login.Count; i++ )
        {
            login[i - 1] = login[i];
        }
        login[login.Count - 1] = info;
    }


}
#endregion
