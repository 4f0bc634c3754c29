/*
 * Loads banner sprites from Resources by numeric id and frees them again.
 */
using System;
using UnityEngine;

internal class BannerSpriteManager : MonoBehaviour
{
	private const string BANNER_IMAGE_PATH = "image/banner/";

	/// <summary>
	/// Loading is synchronous. The sprite from Resources.Load, which is null if nothing is at the
	/// path, is passed to on_load_complete before this method returns.
	/// </summary>
	public static void LoadAsync(int banner_id, Action<Sprite> on_load_complete, Action on_load_failed = null)
	{
		string resourcePath = StringTable.Instance.GetBuiltInFilePath(BannerSpriteManager.GetResourcePath(banner_id));
		Sprite sprite = Resources.Load<Sprite>(resourcePath);
		if (on_load_complete != null)
		{
			on_load_complete(sprite);
		}
	}

	public static void LoadAsyncWithCache(int banner_id, Action<Sprite> on_load_complete, Action on_load_failed = null)
	{
		LoadAsync(banner_id, on_load_complete, on_load_failed);
	}

	public static void Unload(Sprite sprite)
	{
		Resources.UnloadAsset(sprite.texture);
		Resources.UnloadAsset(sprite);
	}

	/// <summary>
	/// Example: id 7 gives "image/banner/Banner_07"; ids of three or more digits are written out in
	/// full.
	/// </summary>
	public static string GetResourcePath(int image_id)
	{
		return "image/banner/" + string.Format("Banner_{0:00}", image_id);
	}

	public void LoadAsyncCache(int banner_id, Action<Sprite> on_load_complete)
	{
		LoadAsyncWithCache(banner_id, delegate (Sprite sprite)
		{
			on_load_complete(sprite);
		}, null);
	}

    public void Release(Sprite sprite)
    {
        AssetBundleResourceCache.Release(sprite);
    }
}
