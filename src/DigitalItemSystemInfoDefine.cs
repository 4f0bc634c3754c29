/*
 * Lowercase snake_case keys naming each category of digital item, kept as const so every reference
 * compiles in the literal text.
 */
using UnityEngine;

public static class DigitalItemSystemInfoDefine
{
	// アイテム名称
	// 背景
	public const string BATTLE_BG = "battle_bg";
	// エフェクト
	public const string BATTLE_EFFECT = "battle_effect";
	// メニューの立ち絵
	public const string MENU_CHAR = "menu_char";
	// マッチング待機場メッセージ
	public const string MATCHING_MESSAGE = "matching_message";
	// カードスリーブ
	public const string CARD_SLEEVE = "card_sleeve";
	// デッキスロット
	public const string DECK_SLOT = "deck_slot";

}
