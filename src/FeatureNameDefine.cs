/*
 * Holds feature and group names as Japanese string constants, grouped first as races and then as
 * organizations. Each value is either a single name or two names joined by a slash into one
 * string.
 */
using UnityEngine;

/// <summary>
/// 特徴的な名前を列挙している
/// </summary>
static class FeatureNameDefine
{
	// --- 種族 ---
	public const string SAIYAJIN = "サイヤ人";
	public const string TIKYUJIN = "地球人";
	/// <summary>
	/// A combined value is one distinct string, so an exact string comparison against it matches
	/// neither of its parts alone, and neither part matches it.
	/// </summary>
	public const string SAIYAJIN_TIKYUJIN = "サイヤ人/地球人" ;
	public const string JINZOUNINGEN = "人造人間";
	public const string MAJIN = "魔人";
	public const string NAMEKKU = "ナメック星人";
	public const string KAMI = "神";
	public const string NAMEKKU_KAMI = "ナメック星人/神";
	// --- 団体 ---
	public const string FURIZA = "フリーザ一族";
	/// <summary>
	/// Being const, each value is copied at compile time into every assembly that uses it, so
	/// changing a string means rebuilding those callers.
	/// </summary>
	public const string FURIZAGUN = "フリーザ軍";
	public const string FURIZA_FURIZAGUN = "フリーザ一族/フリーザ軍";
	public const string DELUSION_WARRIOR = "妄想戦士";
	public const string DELUSION_ORGANISMS = "妄想生物";
	public const string COOPERATION = "共闘";
	public const string OOZARU = "大猿";
	public const string SAIYAJIN_OOZARU = "サイヤ人/大猿";
	public const string DEMON = "暗黒魔界人";
	public const string BO_JACK = "ボージャック一味";
	public const string KANASSA = "カナッサ星人";
	public const string PURANTO = "惑星プラントの民";
	public const string GINGA_PATORORU = "銀河パトロール隊";
	public const string GINYU = "ギニュー特戦隊";
	public const string GINYU_FURIZAGUN = "ギニュー特戦隊/フリーザ軍";
	public const string TIRUDOGUN = "チルド軍";
	public const string MOGINA = "モギーナ星人";
	public const string ALIEN = "異星人";
	public const string COOLER_ARMORED = "クウラ機甲戦隊";
	public const string META_STAR = "機械惑星";
	public const string ROBO = "ロボット";
	public const string WEST_GALAXY_SOLDIERS = "西の銀河戦士";
	public const string WEST_GALAXY_SOLDIERS_SAIYAJIN = "西の銀河戦士/サイヤ人";
	public const string FURIZA_JINZOUNINGEN = "フリーザ一族/人造人間";
	public const string NORTH_GALAXY_SOLDIERS = "北の銀河戦士";
	public const string EAST_GALAXY_SOLDIERS = "東の銀河戦士";
	public const string ALIEN_KAMI = "異星人/神";
	public const string SAIYAJIN_KAMI = "サイヤ人/神";
	public const string EVIL_WIZARD = "魔導師";
	public const string SAIYAJIN_EVIL_WIZARD = "サイヤ人/魔導師";
	/// <summary>
	/// SAIYAJIN_TIKYUJIN and TIKYUJIN_SAIYAJIN hold the same two names in opposite order, and as
	/// strings they are not equal to each other.
	/// </summary>
	public const string TIKYUJIN_SAIYAJIN = "地球人/サイヤ人";
	public const string AKKI = "悪鬼";
	public const string BAIO_SOLDIERS = "バイオ戦士";
	public const string SAIYAJIN_BAIO_SOLDIERS = "サイヤ人/バイオ戦士";
	public const string ALIEN_SAIYAJIN = "異星人/サイヤ人";
	public const string ALIEN_FURIZA = "異星人/フリーザ一族";

}
