/*
 * Maps resource paths to asset bundle names by checking three folder tables in turn.
 * Character-image folders group files by the number after their first hyphen, folder-image folders
 * make one bundle per directory, and multi-folder groups share one bundle named after the group's
 * first folder. Any other path becomes its own file name. The public string tables feed both the
 * Is... checks and the converters, so editing a table changes which paths match and the names they
 * produce.
 */
using UnityEngine;
using System.IO;
using Security;

public class AssetBundleCommon{

    /// <summary>
    /// Keeps the text up to and including the first hyphen and appends the digit run after it
    /// divided by 25, so 25 consecutive numbers share a bundle: "chara-0123" gives 123 / 25 = 4, so
    /// "chara-4". With no hyphen it returns "Other", and with no digits after the hyphen the number
    /// is 0.
    /// </summary>
    public static string CovertCharImageFileName2AssetBundleName(string imageFileName)
    {
        int i = imageFileName.IndexOf('-');
        if (i < 0)
        {
            return "Other";
        }

        int n = 0;
        for (int j = i + 1; imageFileName.Length > j; j++)
        {
            var ch = imageFileName[j];
            if (ch.CompareTo('0') >= 0 && ch.CompareTo('9') <= 0)
            {
                n = n * 10 + (ch - '0');
            }
            else
            {
                break;
            }
        }

        n = n / 25;


        return imageFileName.Substring(0, i + 1) + n;
    }

	/// <summary>
	/// Uses the file's whole directory with slashes turned into underscores, so
	/// "image/Tutorial/step1.png" gives "image_Tutorial", and a file in a subfolder gets a bundle
	/// of its own.
	/// </summary>
	public static string CovertFolderImageFilePath2AssetBundleName(string imageFileName)
	{
		string ret = Path.GetDirectoryName (imageFileName);
		ret = ret.Replace ('/', '_');
		return ret;
	}

	/// <summary>
	/// Groups are tried in table order and the first prefix match wins. The bundle is named after
	/// the group's first folder, so "text/jp/story" gives "parameter". Returns an empty string when
	/// nothing matches.
	/// </summary>
	public static string CovertMultiFolderResource2AssetBundleName(string abPath)
	{
		foreach (string[] foldLists in MultiFolderAssetBundleResourceFolder)
		{
			for( int i = 0; i < foldLists.Length;++i)
			{
				if (abPath.StartsWith (foldLists[i]))
				{
					return foldLists[0].Replace ('/', '_');
				}
			}
		}
		return string.Empty;
	}

    /// <summary>
    /// リソース名かAssetBundle名に変換する
    /// </summary>
    /// <param name="path">扱いたいリソースのフルパス</param>
    public static string ConverResourceNameToAssetBundleName(string path)
    {
        // The path is tried against the character, folder and multi-folder tables in that order,
        // and the first match decides the bundle name.
        if (IsCharImageAssetBundle(path))
        {
            return CovertCharImageFileName2AssetBundleName(Path.GetFileNameWithoutExtension(path));
        }
		if (IsFolderImageAssetBundle(path))
		{
			return CovertFolderImageFilePath2AssetBundleName(path);
		}
		if (IsMultiFolderAssetBundle(path))
		{
			return CovertMultiFolderResource2AssetBundleName(path);
		}

        var name = Path.GetFileNameWithoutExtension(path);
        // Strips a trailing "_AutoMask", so "fire_AutoMask.png" maps to "fire", the same name as
        // "fire.png".
        if (name.EndsWith("_AutoMask"))
        {
            name = name.Substring(0, name.Length - "_AutoMask".Length);
        }
	    return name;
    }

 
    /// <summary>
    /// キャラクターごとにアセットバンドルにするフォルダ
    /// </summary>
    public static string[] CharImageAssetBundleResourceFolder = 
    {
		"image/card",
		"image/cutin",
    };

	/// <summary>
	/// フォルダ単位で変換するフォルダ
	/// </summary>
	public static string[] FolderImageAssetBundleResourceFolder = 
	{
		"image/Tutorial",
		"image/menu_char",
		"image/card_sleeve",
	};

	/// <summary>
	/// まとめて変換するフォルダ
	/// </summary>
	public static string[][] MultiFolderAssetBundleResourceFolder = 
	{
		new string[]{ "parameter" ,  "text/jp" },
		new string[]{ "image/battle_effect"  , "image/battle_bg"},
		new string[]{ "image/banner" , "image/battle_mode" , "image/menu_gasha" , "mission" , "image/common" },
	};

	public static bool IsCharImageAssetBundle(string abPath)
	{	
		foreach (string charFolderName in CharImageAssetBundleResourceFolder)
		{
			// Only this check appends a slash, so "image/card/x" matches while "image/cardX/x"
			// does not; the folder and multi-folder checks match bare prefixes.
			if (abPath.StartsWith (charFolderName + "/"))
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsFolderImageAssetBundle(string abPath)
	{	
		foreach (string charFolderName in FolderImageAssetBundleResourceFolder)
		{
			if (abPath.StartsWith (charFolderName))
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsMultiFolderAssetBundle(string abPath)
	{	
		foreach (string[] foldLists in MultiFolderAssetBundleResourceFolder)
		{
			for( int i = 0; i < foldLists.Length;++i)
			{
				if (abPath.StartsWith (foldLists[i]))
				{
					return true;
				}
			}
		}
		return false;
	}

	public static byte[] DiabolikDeathBurst { get { return new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00}; } }
	public static string EternalForceBlizzard { get { return "YOUR_ENCRYPTION_PASSWORD"; } }
}
