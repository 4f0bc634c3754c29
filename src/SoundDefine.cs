/*
 * Maps sound identifiers to string constants with no logic of their own. Four category names
 * select the group to play from, and the rest name individual effect and music clips. Most clip
 * values are a numeric prefix, an underscore and a label.
 */
using UnityEngine;

/// <summary>
/// サウンド名を文字列にしました
/// </summary>
static class SoundDefine
{
	// どこのカテゴリから鳴らしたいか
	public const string SE		= "SE";
	public const string BGM		= "BGM";
	public const string JINGLE	= "JINGLE";		
	/// <summary>
	/// Category values are bare words without an underscore, while every clip value below contains
	/// one, so a category string never equals a clip string.
	/// </summary>
	public const string VOICE	= "VOICE";
	/* =-=-=-=-=-=-=-=-=-+
	 * S | E
	 * =-=-=-=-=-=-=-=-=-=*/
	public const string SE_DECIDE			= "13_decide";
	/// <summary>
	/// A caller receives the string on the right, not the identifier. Renaming the identifier
	/// leaves the sound unchanged, and editing the string changes which sound is named.
	/// </summary>
	public const string SE_CANCEL			= "14_cancel";
	public const string SE_CARDMOVE			= "15_cardmove";
	public const string SE_CARDSHUFFLE		= "16_cardshuffle";
	public const string SE_CARDSHUFFLE2		= "17_cardshuffle2";
	public const string SE_CARDSET			= "18_cardset";
	public const string SE_ERROR			= "19_error";
	public const string SE_SKILL_POWERUP	= "20_skill_powerup";
	public const string SE_SKILL_WEAK		= "21_skill_weak";
	public const string SE_SKILL_ATTACK		= "22_skill_attack";
	/// <summary>
	/// Prefixes skip numbers (23, 24, 26, 27 and 29 to 31 are absent), so a prefix is not a count
	/// of entries.
	/// </summary>
	public const string SE_TARGETLOCKON		= "25_TargetLockon";
	public const string SE_ATTACK			= "28_attack";
	public const string SE_GURAD			= "32_gurad";
	public const string SE_TURNCHANGE		= "33_turnchange";
	public const string SE_ORASTART1		= "34_orastart1";
	public const string SE_ORASTART2		= "35_orastart2";
	public const string SE_ORALOOP			= "36_oraloop";
	public const string SE_CARDSCAN			= "37_cardscan";
	public const string SE_MATCHING			= "38_matching";
	public const string SE_ITEMBUYING		= "39_itembuying";
	public const string SE_POINTGET			= "40_pointget";
	public const string SE_GENKIDAMAGET		= "41_genkidamaget";
	public const string SE_DB				= "42_db";
	public const string SE_DAMAGE			= "43_damage";
	public const string SE_GASHACOMMON		= "44_gashacommon";
	public const string SE_GASHARARE		= "45_gasharare";
	public const string SE_GASHASUPERRARE	= "46_gashasuperrare";
	public const string SE_GASHALEGENDRARE	= "47_gashalegendrare";
	/// <summary>
	/// Unlike the entries around it, this value has no numeric prefix.
	/// </summary>
	public const string SE_ICDB_NA			= "ICDB_NA";
	/// <summary>
	/// Numbering resumes at 49 after 48, which BGM_KAKUSEIBGM in the music block uses.
	/// </summary>
	public const string SE_BATTLESTART		= "49_BattleStart";
	public const string SE_PHASEIN			= "50_PhaseIn";
	public const string SE_COMPPOWER		= "51_CompPower";
	public const string SE_SHINECARD		= "52_ShineCard";
	public const string SE_KAKUSEISTR		= "53_KakuseiStr";
	public const string SE_KAKUSEIBUTTON	= "54_KakuseiButton";
	public const string SE_KAKUSEION		= "55_KakuseiOn";
	public const string SE_KAKUSEIDEMO		= "56_KakuseiDemo";
	public const string SE_ATTACKCUTIN		= "57_AttackCutin";
	/// <summary>
	/// The identifier says SKILLON but the value ends in SkillButton, and the value is what a
	/// caller gets.
	/// </summary>
	public const string SE_SKILLON			= "60_SkillButton";
	public const string SE_ENERGYUP			= "61_EnergyUp";
	public const string SE_EXPKAMEHAME		= "62_ExpKamehame";
	public const string SE_GASHA_CARDNORMAL	= "63_CardAppearNormal";
	public const string SE_GASHA_CARDRARE	= "64_CardAppearRare";
	public const string SE_GASHA_OPENIT		= "65_OpenIt";
	public const string SE_GASHA_GASHASWIPE	= "66_GashaSwipe";
	public const string SE_GASHA_OPENNORMAL = "67_OpenCardNormal";
	public const string SE_GASHA_OPENRARE	= "68_OpenCardRare";
	public const string SE_GASHA_CARDFLY	= "69_CardFly";
	public const string SE_GASHA_CARDFIX	= "70_CardFix";
	public const string SE_DB_SHENGLONG		= "71_DB_Shenglong";
	public const string SE_DB_SHINEDB		= "72_DB_ShineDB";
	public const string SE_DB_SHINEEYE		= "73_DB_ShineEye";
	public const string SE_DB_FLYDB			= "74_DB_FlyDB";
	public const string SE_SCANSUCCESS		= "75_ScanSuccess";
	public const string SE_SCANFAIL			= "76_ScanFail";
	public const string SE_GASHA_OPENNORMALAPPEAR	= "77_OpenCardNormalAppear";
	public const string SE_GASHA_OPENCARDRAREAPPEAR	= "78_OpenCardRareAppear";
	public const string SE_CARDSELL			= "79_CardSell";
	public const string SE_TENKAICHIRANKUP		= "80_TenkaichiRankUp";
	public const string SE_TENKAICHIRANKDOWN	= "81_TenkaichiRankDown";
	public const string SE_TENKAICHIGETSTAR		= "82_TenkaichiGetStar";
	public const string SE_TENKAICHILOSTSTAR	= "83_TenkaichiLostStar";
	public const string SE_TENKAICHIREWARD		= "84_TenkaichiReward";
	public const string SE_TENKAICHI30STAR	= "85_Tenkaichi30Star";
	public const string SE_TENKAICHIRANKMATCH	= "86_TenkaichiRankMatch";
	public const string SE_DEATHBALLTAME	= "87_DeathBallTame";
	public const string SE_DEATHBALLFIRE	= "88_DeathBallFire";
	public const string SE_FINALFLASHTAME	= "89_FinalFlashTame";
	public const string SE_FINALFLASHFIRE	= "90_FinalFlashFire";
	public const string SE_MISSIONREWARD	= "91_MissionReward";
	public const string SE_TOURNAMENTWIN	= "92_TournamentWin";
	public const string SE_TOURNAMENTLOSE	= "93_TournamentLose";
	public const string SE_TOURNAMENTLOTTSUCCESS	= "94_TournamentLottSuccess";
	public const string SE_TOURNAMENTLOTTFAILURE	= "95_TournamentLottFailure";
	public const string SE_METALCOOLER		= "96_MetalCooler";
	public const string SE_BOJACKTAME		= "97_BojackTame";
	public const string SE_BOJACKFIRE		= "98_BojackFire";
	public const string SE_BOJACKEXP		= "99_BojackExp";
	public const string SE_TOURNAMENTSWITCH	= "100_TournamentSwitch";
	public const string SE_JYANKENWIN		= "101_JyankenWin";
	public const string SE_JYANKENLOSE		= "102_JyankenLose";
	public const string SE_JYANKENAIKO		= "103_JyankenAiko";
	/// <summary>
	/// SE_KYOTO, SE_KYOTO2 and SE_KYOTO3 take prefixes 104, 106 and 107, with SE_PKH at 105 between
	/// them, so the suffix digits of an identifier do not follow its prefix.
	/// </summary>
	public const string SE_KYOTO			= "104_Kyoto";
	public const string SE_PKH				= "105_PKH";
	public const string SE_KYOTO2			= "106_Kyoto2";
	/// <summary>
	/// The highest prefix in use is 107, and across both blocks no prefix number appears twice.
	/// </summary>
	public const string SE_KYOTO3			= "107_Kyoto3";


	/* =-=-=-=-=-=-=-=-=-+
	 * B | G | M
	 * =-=-=-=-=-=-=-=-=-=*/
	public const string BGM_BATTLE01			= "01_battle01";
	/// <summary>
	/// Music prefixes 01 to 12 lie below the first effect prefix, 13, and 48, 58 and 59 fill gaps
	/// that the effect list skips. 04, 05, 07 and 08 appear in neither block.
	/// </summary>
	public const string BGM_MENU01				= "02_menu01";
	/// <summary>
	/// A JINGLE category exists above, yet the jingle clips are listed in this music block; the
	/// constants themselves fix no pairing between clip and category.
	/// </summary>
	public const string BGM_JINGLE01_NORMAL		= "03_jingle01_normal";
	public const string BGM_JINGLE02_RARE		= "06_jingle02_rare";
	public const string BGM_JINGLE03_100REN		= "09_jingle03_100ren";
	public const string BGM_JINGLE04_WIN		= "10_jingle04_win";
	public const string BGM_JINGLE05_LOSE		= "11_jingle05_lose";
	public const string BGM_JINGLE06_DB			= "12_jingle06_db";
	public const string BGM_KAKUSEIBGM			= "48_kakuseiBGM";
	public const string BGM_SUPERRARE			= "58_jingle07_superrare";
	/// <summary>
	/// Being const, each string is copied at compile time into every assembly that uses it, so
	/// changing one means rebuilding those callers.
	/// </summary>
	public const string BGM_LEGENDRARE			= "59_jingle08_legendrare";
}
