/// <summary>
/// 描画優先度レイヤーを文字列にしました
/// </summary>
using UnityEngine;

/// <summary>
/// Values must match the sorting layer names set in the Unity project; a typo compiles but names no
/// layer. Listed from back (BG) to front (Top).
/// </summary>
static class SortingLayerName
{
	public const string BG			= "BG";			// 背景
	public const string Area		= "Area";		// カードを投げる箇所
	public const string Default		= "Default";	// デフォルト
	public const string Card		= "Card";		// プレイヤーモデル
	public const string Effect		= "Effect";		// プレイヤーブレンドモデルパーティクル
	public const string MoveCard	= "MoveCard";	// 動きのあるカード　ドローの時とか
	public const string FadePlate	= "FadePlate";	// 進化とか
	public const string SelectCard	= "SelectCard";	// セレクトカード
	public const string GUI			= "GUI";		// GUI
	public const string Top			= "Top";		// 一番上
}
