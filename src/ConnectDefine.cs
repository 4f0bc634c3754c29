/*
 * Static connection settings: GetURL picks the endpoint, and the asset bundle URLs are built from
 * Unity's streaming-assets and data paths.
 */
using UnityEngine;

public class ConnectDefine {

	public static readonly string MASTER_URL = "";

	public static string GOT_URL = "";
	public static string URL = MASTER_URL;
	public static bool HasAssetBundleURL { get { return !string.IsNullOrEmpty(AssetBundleURL); } }

	public const bool IS_CONNECT = false; 

	public static string AssetBundleURL = "file://" + Application.streamingAssetsPath + "/";
	public static string ASSET_BUNDLE_URL { get { return "jar:file://" + Application.dataPath + "!/assets/Android/"; } }
	public static readonly string PLATFORM = "android"; // プラットフォーム
	public static string ASSET_BUNDLE_LIST_FILE = "list";
	public static bool is_through_maintenance = false;

	public ConnectDefine() {
	}
	
	/// <summary>
	/// Returns GOT_URL when it holds text; when GOT_URL is null or empty it falls back to URL.
	/// </summary>
	public static string GetURL(){
		if(!string.IsNullOrEmpty(GOT_URL)){
			return GOT_URL;
		}
		return URL; // 指定の接続先
	}
	
	public static void SetConnectFlag(bool flag) {
	}
}
