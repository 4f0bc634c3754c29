/*
 * Serializable record pairing a texture file path with an import preset, plus a display label for
 * each preset.
 */
using UnityEngine;

/// <summary>
/// テクスチャのインポート設定をもたせるクラス。
/// スクリプタブルオブジェクト化したのですが、インスペクタで値が書き換わるとシリアライズ化され
/// インポート設定のJsonファイルを更新するために再度エディターを起動しクリックしなければならない
/// 問題点あり。
/// </summary>
[System.Serializable]
public class TextureImportSetting {
	// インポート設定
	public enum COMPRESS_TYPE
	{
		Default,
		SPRITE_AND_GUI_NONE_GENERATE_MIPMAP,
		SPRITE_AND_GUI,
		SPRITE_AND_GUI_COMP,
		LEGACY_GUI_MASK,
		LEGACY_GUI_COMP,
		LEGACY_GUI_NO_COMP,
		for3D,
		for3D_ANISO,
		SPRITE_AND_GUI_NONE_GENERATE_MIPMAP_ATLAS,
	}
	/// <summary>
	/// Ten labels for the ten COMPRESS_TYPE members in the same order, so a new member needs a
	/// label at the same position.
	/// </summary>
	public static string[] typeStr 	= new string[]{
		"設定変更なし",
		"Sprite＆GUI(16bit|MipMap非生成)",
		"Sprite＆GUI(圧縮|MipMap非生成)",
		"Sprite＆GUI(圧縮|MapMapあり|カード画像用)",
		"LegacyGUI用(圧縮|マスク)",
		"LegacyGUI用(圧縮|減色)",
		"LegacyGUI用(無圧縮)",
		"3D用",
		"3D用(異方性フィルタ)",
		"Sprite＆GUI(16bit|MipMap非生成)アトラス化用"
	};
	public COMPRESS_TYPE compType;
	// ファイルパス
	public string filePath = string.Empty;
}
