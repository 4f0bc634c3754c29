/*
 * Drives a tooltip bubble for menu buttons: SetTipsText looks up the localized text for a TEXT
 * value, SetOffset places the bubble background and SetWidth resizes it. Each enum value is used
 * as an index into a parallel array, so every enum and its array must stay in the same order and
 * length.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonTips : MonoBehaviour
{
    public const float OFFSET_X = 8f;

    [SerializeField]
    public RectTransform m_BgRect;
    [SerializeField]
    private Text m_TipsText;

    /// <summary>
    /// Indexed by (int)TEXT; entry 0 belongs to NONE and entry 25 to BATTLE_FRIEND_CODE, so a new
    /// TEXT value needs a key at the same position. FRIEND and FRIEND_BATTLE share one key.
    /// </summary>
    private readonly string[] TEXT_ID = new string[]
    {
        "dummy",
        "menu_button_tips_battle",
        "menu_button_tips_friend_battle",
        "menu_button_tips_tutorial"  ,
        "menu_button_tips_daily_bonus",
        // ランダム対戦
        "menu_button_tips_random_battle",
        
        "menu_button_tips_friend_battle",
        //天界一武道会リーグ
        "menu_button_tips_tenkaiti_league",
        //スターゲット
        "menu_button_tips_star_get_leader",
        //「ランキング」ボタン
        "menu_button_tips_rnaking",
        //「期間限定排出カードガシャ」ボタン
        "menu_button_tips_limited_gasha",
        //レアガシャ
        "menu_button_tips_rare_gasha",
        //ノーマルガシャ
        "menu_button_tips_normal_gasha",
        //「デッキリスト」ボタン
        "menu_button_tips_deck_list",
        //「デジバインダー」ボタン
        "menu_button_tips_digital_binder",
        //ドラゴンレーダー
        "menu_button_tips_dragon_radar",
        //「カード売却」ボタン
        "menu_button_tips_card_sell",
        //「フレンドリスト」ボタン
        "menu_button_tips_friend_list",
        //「フレンドコード」ボタン
        "menu_button_tips_friend_code",
        //「フレンドカード貸出」ボタン
        "menu_button_tips_friend_card_rental",
        //「ゲーム設定」ボタン
        "menu_button_tips_game_setting",
        //「アカウント設定」ボタン
        "menu_button_tips_account_setting",
        //「お問い合わせ」ボタン
        "menu_button_tips_contact",
        //「こうりゃく」ボタン
        "menu_button_tips_rule",
        "menu_button_tips_battle_friend",
        "menu_button_tips_battle_friend_code"
    };

    /// <summary>
    /// Indexes OFFSET: DEFAULT, NEAR and FAR pick Y offsets -180, -130 and -190; NUM has no entry.
    /// </summary>
    public enum OFFSET_TYPE
    {
        DEFAULT = 0,
        NEAR,   // 近い
        FAR,    // 遠い
        NUM,
    }

    // ずれ幅
    public readonly float[] OFFSET = new float[] { -180f, -130f, -190f };
    public enum TEXT
    {
        NONE = 0,
        BATTLE,
        FRIEND,
        TUTORIAL,
        DAILY_BONUS,
        // ランダム対戦
        RANDOM_BATTLE,
        // フレンド対戦
        FRIEND_BATTLE,
        //天界一武道会リーグ
        TENKAITI_LEAGUE,
        //スターゲット
        STAR_GET_LEADER,
        //「ランキング」ボタン
        RANKING,
        //「期間限定排出カードガシャ」ボタン
        LIMITED_GASHA,
        //レアガシャ
        RARE_GASHA,
        //ノーマルガシャ
        NORMAL_GASHA,
        //「デッキリスト」ボタン
        DECK_LIST,
        //「デジバインダー」ボタン
        DIGITAL_BINDER,
        //ドラゴンレーダー
        DRAGON_RADAR,
        //「カード売却」ボタン
        CARD_SELL,
        //「フレンドリスト」ボタン
        FRIEND_LIST,
        //「フレンドコード」ボタン
        FRIEND_CODE,
        //「フレンドカード貸出」ボタン
        FRIEND_CARD_RENTAL,
        //「ゲーム設定」ボタン
        GAME_SETTING,
        //「アカウント設定」ボタン
        ACCOUNT_SETTING,
        //「お問い合わせ」ボタン
        CONTACT,
        //「こうりゃく」ボタン
        RULE,

        BATTLE_FRIEND,
        BATTLE_FRIEND_CODE,

        /// <summary>
        /// NUM has no TEXT_ID entry, so passing it to SetTipsText throws an index-out-of-range
        /// exception.
        /// </summary>
        NUM,
    }

    public enum WIDTH_TYPE
    {
        DEFAULT = 0,
        LARGE,  // 大きい
        MORE_LARGE,// もっと大きい
        NUM,
    }
    /// <summary>
    /// Widths indexed by WIDTH_TYPE: DEFAULT 250, LARGE 310, MORE_LARGE 500.
    /// </summary>
    private readonly float[] WIDTH = new float[] { 250f, 310f, 500f };

    public void SetTipsText(TEXT type)
    {
        // NONE only logs a warning; the text is still set from the placeholder key at index 0.
        if (type == TEXT.NONE)
        {
            Debug.LogWarning("Failed SetTipsText !!!!! type:" + type);
        }
        m_TipsText.text = StringTable.Instance.GetText(TEXT_ID[(int)type]);
    }

    public void SetOffsetDeffault()
    {
        SetOffset(new Vector2(OFFSET_X, OFFSET[(int)OFFSET_TYPE.DEFAULT]));
    }

    public void SetOffset(OFFSET_TYPE ofs)
    {
        // X is fixed at OFFSET_X, e.g. NEAR places the background at (8, -130).
        SetOffset(new Vector2(OFFSET_X, OFFSET[(int)ofs]));
    }

    public void SetOffset(Vector2 ofs)
    {
        m_BgRect.anchoredPosition = ofs;
    }

    public void SetWidth(WIDTH_TYPE width)
    {
        // Only the width changes; the background's current height is kept.
        m_BgRect.sizeDelta = new Vector2(WIDTH[(int)width], m_BgRect.sizeDelta.y);
    }
}
