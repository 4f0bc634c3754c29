/*
 * Holds shared values used across the game: drawing sort orders, screen size, colours, card and
 * currency codes and limits, item counts and search separators. Nearly every member is const, so
 * its value is copied into each caller at compile time. The static readonly members are read at
 * run time instead, and STRETCH_VERTICAL_UI is a plain static that code can reassign while
 * running.
 */
using UnityEngine;

//--------------------------------------------------------
// ゲーム中に使用する共通定義は
// ここにまとめて記述する
//--------------------------------------------------------
public class GameDefine {

	public const string MAJOR_VERSION = "2.3.0";		// クライアント大規模バージョン
	public const int BUNDLE_VERSION_CODE = 7;			// AndroidマニフェストのBundleVersionCode
	public const string PUN_VERSION = "v0.8.0";

	// 描画に関する定義
    public const int MENU_SORT_ORDER_BG = -50;
    /// <summary>
    /// Sort orders rise from the background (-50) through the UI layers to the top frame (150). A
    /// larger value draws in front, so a new menu layer must fit into these gaps to keep its place.
    /// </summary>
    public const int MENU_SORT_ORDER_DEFAULT = 0;
    public const int MENU_SORT_ORDER_UI_BACK = 25;
    public const int MENU_SORT_ORDER_UI = 50;
    public const int MENU_SORT_ORDER_UI_FRONT = 75;
    public const int MENU_SORT_ORDER_BG_FRAME = 100;
    public const int MENU_SORT_ORDER_TOP = 150;
	/// <summary>
	/// The fade and system layers sit above every menu order, so they cover all menu content.
	/// </summary>
	public const int SORT_ORDER_FADE = 300;
	public const int SORT_ORDER_SYSTEM = 500;

	public const int FPS = 60;

	public const float LONG_PRESS = 1f;

    public const float TOUCH_SCALE = 1.2f;

    /// <summary>
    /// This is static readonly, unlike the constants around it, so callers read the current value
    /// at run time rather than a compiled-in copy.
    /// </summary>
    public static readonly int ResourceVersion = 1;

    public static bool STRETCH_VERTICAL_UI = false;

	/// <summary>
	/// Color32 channels are bytes from 0 to 255, and 0xff gives full opacity.
	/// </summary>
	public static readonly Color32 TEXT_COLOR = new Color32( 93, 60, 60, 0xff );
    /// <summary>
    /// Color channels here are floats from 0 to 1, and this three-argument form leaves alpha at 1.
    /// </summary>
    public static readonly Color COLOR_DARK_RED = new Color(0.7f, 0, 0);

	// 画面設定
	public const int SCREEN_W = 1136;
	public const int SCREEN_H = 639;

	public static readonly Vector3 SCREEN_ORIGIN_POS = new Vector3(-320, 319, 0);


	/// <summary>
	/// Members are numbered 0 to 5 in declaration order, so each integer value matches its
	/// position.
	/// </summary>
	public enum QUALITY_SETTING
	{
		FASTEST,
		FAST,
		SIMPLE,
		GOOD,
		BEAUTIFUL,
		FANTASTIC
	}

	/// <summary>
	/// NONE is 0, so a default-initialised field of this type reads as before matching.
	/// </summary>
	public enum BATTLE_TYPE
	{
		NONE,			// マッチング前		
		RANDOM,			// ランダム
		FRIEND,			// 友達
		RANK,			// ランク
		MISSION,		// ミッション
		TOURNAMENT,		// トーナメント

	}

	public enum GACHA_TYPE
	{
		NONE,			// 無し
		NORMAL,			// 通常ガチャ
		EVENT,			// イベントガチャ
		RARE			// レアガチャ
	};

	//-------------------------------------
	// イベントタグ
	//-------------------------------------
	public enum TAG {
		/// <summary>
		/// TAG declares only NONE, so any other tag value has to be cast from an integer.
		/// </summary>
		NONE = 0,
	}

	//---------------------------------
	// デッキ数の上限
	//---------------------------------
	public const int DECK_NUM_MAX = 5;

	//---------------------------------
	// デッキのカード枚数＋主人公２枚（HPを入れるための２枚です）
	//---------------------------------
	public const int DECK_CARD_NUM_MAX = 51;

	//---------------------------------
	// 無効なタイムスタンプ
	//---------------------------------
	public const int INVALID_TIME_STAMP = -1;

	//---------------------------------
	// 修繕情報は今のところ1件
	// 増えた場合ここの値修正
	//---------------------------------
	public const int FIXING_INFO_NUM = 1;

	// card
	public const string CARD_COLOR_NONE = "0";
	/// <summary>
	/// The colour, rarity and type codes are strings, so they are compared as text, and "0" marks
	/// none in each group.
	/// </summary>
	public const string CARD_COLOR_RED = "1";
	public const string CARD_COLOR_BLUE = "2";
	public const string CARD_COLOR_GREEN = "3";
	public const string CARD_COLOR_YELLOW = "4";
	public const string CARD_COLOR_RED_AND_GREEN = "5";

	public const string CARD_RARITY_NONE = "0";
	public const string CARD_RARITY_COMMON = "1";
	public const string CARD_RARITY_RARE = "2";
	public const string CARD_RARITY_SUPER_RARE = "3";
	public const string CARD_RARITY_LEGEND_RARE = "4";
	public const string CARD_RARITY_PROMOTION = "5";
	public const string CARD_RARITY_SECRET = "7";

	public const string CARD_TYPE_NONE = "0";
	public const string CARD_TYPE_LEADER = "1";
	public const string CARD_TYPE_BATTLE = "2";
	public const string CARD_TYPE_EXTRA = "3";

	// Zenny
	public const int ZENNY_VIEW_MAX = 999999999;
    /// <summary>
    /// Both Zenny limits fit in a signed int, whose maximum is 2147483647. The display cap of
    /// 999999999 is lower than the held cap of 2000000000.
    /// </summary>
    public const int ZENNY_MAX = 2000000000;

	// Genkidama
	public const int GENKIDAMA_VIEW_MAX = 99999999;

	// バトル回数制限
	public const int BATTLE_COUNT_VIEW_MAX = 9999;

	//-------------------------------------------------------------------------
	// カードの所持数
	//-------------------------------------------------------------------------
	public const int CARD_VIEW_MAX = 18000;	// 表示最大数の制限
	public const int CARD_HAS_BLOCK_MAX = 6000;
	public const int CARD_BLOCK_NUM = 3;		// ブロックの数
	/// <summary>
	/// This evaluates to 6000 × 3 = 18000, the same value as CARD_VIEW_MAX above.
	/// </summary>
	public const int CARD_HAS_MAX  = CARD_HAS_BLOCK_MAX * CARD_BLOCK_NUM;

	public const int ONE_CARD_VIEW_MAX = 99;

	//---------------------------------
	// 勝敗の所持金定義
	//---------------------------------
	public const int WIN_MONEY = 10;

	//---------------------------------
	// スキャンボーナスに関する設定
	//---------------------------------
	public const int SCAN_BONUS_NORMAL_NUM = 10;		// 10枚使用でボーナス
	public const int SCAN_BONUS_SPECIAL_NUM = 50;		// 50枚使用でもう一つボーナス

	public const int SCAN_BONUS_NORMAL_MONEY = 3000;
	public const int SCAN_BONUS_SPECIAL_MONEY = 10000;

	//---------------------------------
	// ジュエル１つあたりの金額
	//---------------------------------
	public const int JEWEL_MONEY = 300;

	//-----------------------------------
	// アイテム限界数
	//-----------------------------------
	public const int DEGIITEM_MAX_BG = 16;				// 戦闘背景画像
	public const int DEGIITEM_MAX_EFFECT = 8;			// 戦闘時の演出
	public const int DEGIITEM_MAX_ICON = 114;			// アイコン画像
	public const int DEGIITEM_MAX_MESSAGE = 39;			// フレンド戦の場合送信するメッセージ画像
	public const int DEGIITEM_MAX_SLEEVE = 21;			// カードスリーブ

	//---------------------------------
	// デジアイテムに関連する定義
	//---------------------------------
	public const int DEGIITEM_MAX_DECK = 3;

	//---------------------------------
	// 通常ガチャの価格
	//---------------------------------
    public const int NORMAL_GACHA_PRICE = 300;


	//---------------------------------
	// 天下一武道会の星数
	//---------------------------------
	public const int TENKAITI_LEAGUE_STAR_VIEW_MAX = 9999;

	//---------------------------------
	// カードのLVの最大値
	//---------------------------------
	public const int CARD_LEVEL_MAX = 5;

	//---------------------------------
	// 一度に売却できるカードの最大数
	//---------------------------------
	public const int SELL_ONCE_CARD_MAX = 10;

    //---------------------------------
    // プレイヤー名に登録できるレンジ
    //---------------------------------
    public const int PLAYER_NAME_LENGTH_MAX = 8;        // 8文字まで

	//---------------------------------
	// カードを探す際の条件に入れるためのもの
	//---------------------------------
	public const char SPLIT_WORD_CHARCTER = '/';		// 複数キャラクターを検索するための分割
	/// <summary>
	/// Both separators are the same '/' character.
	/// </summary>
	public const char SPLIT_WORD_FEATURE  = '/';		// 複数特徴の検索

    /// <summary>
    /// This is a const false, so any branch that tests it is fixed at compile time.
    /// </summary>
    public const bool IS_VERSION_THREE = false;
}
