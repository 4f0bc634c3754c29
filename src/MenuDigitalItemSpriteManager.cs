/*
 * Maps item IDs to sprite paths under Resources by looking them up in per-category item tables. It
 * localizes each path through StringTable and delivers the loaded sprite to a callback. An empty
 * path means failure: it is logged and no callback fires. Only the matching_message and deck_slot
 * categories go through the static cache m_SpriteDic, which every caller shares and which Unload
 * and ClearSpriteCache empty. The static loaders finish synchronously with Resources.Load. The
 * instance method LoadAsyncWithCache instead runs a coroutine with Resources.LoadAsync for the two
 * cached categories, so it needs a live, active component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メニューデジタルアイテム（背景・キャラなど）のスプライト管理
/// </summary>
class MenuDigitalItemSpriteManager : MonoBehaviour
{
    //スプライトのディレクトリ群
    private const string BATTLE_BG_IMAGE_PATH = "image/battle_bg/";
    private const string BATTLE_EFFECT_IMAGE_PATH = "image/battle_effect/";
    private const string MENU_CHAR_IMAGE_PATH = "image/menu_char/";
    private const string MATCHING_MESSAGE_IMAGE_PATH = "image/matching_message/";
    private const string CARD_SLEEVE_IMAGE_PATH = "image/card_sleeve/";
    private const string DECK_SLOT_IMAGE_PATH = "image/deck_slot/";
    private const string CUTIN_IMAGE_PATH = "image/cutin/";
    /// <summary>
    /// Static, so every instance and every static call reads and writes the same cache.
    /// </summary>
    static Dictionary<string, Sprite> m_SpriteDic = new Dictionary<string, Sprite>();

    /// <summary>
    /// 指定したキャラチャット画像をロードする
    /// </summary>
    /// <param name="menu_char_id">メニューに表示するキャラチャット画像のID</param>
    public static void LoadAsync(string menu_char_id, System.Action<Sprite> on_load_complete, string category_id = null, System.Action on_load_failed = null)
    {
        string path = GetResourcePath(menu_char_id, category_id);
        if (path == string.Empty)
        {
            Debug.LogWarning("Failed LoadAsync !!!!! menu_char_id:" + menu_char_id);
            return;
        }

        // These two categories are the only ones cached; every other category reloads on each
        // call.
        if (category_id == "matching_message" || category_id == "deck_slot")
        {
            // マッチング、デッキ枠は毎回ロードしているため
            // パスの言語を解析して追加しキャッシュとして保存

            if (m_SpriteDic.ContainsKey(path) == false)
            {
                // 言語分割されたパスを追加
                path = StringTable.Instance.GetBuiltInFilePath(path);
                // 生成された言語のキャラチャット画像をロードする
                Sprite sprite = Resources.Load<Sprite>(path);
                // Resources.Load returns null for a missing asset, and that null is cached too, so
                // later calls hand back null without retrying.
                m_SpriteDic[path] = sprite;
            }

            // ロード完了を通知
            if (on_load_complete != null)
            {
                on_load_complete(m_SpriteDic[path]);
            }
        }
        else
        {
            // 言語分割されたパスを追加
            path = StringTable.Instance.GetBuiltInFilePath(path);
            // 生成された言語の指定アイテム画像をロード
            Sprite sprite = Resources.Load<Sprite>(path);

            // ロード完了を通知
            if (on_load_complete != null)
            {
                // The callback runs before LoadAsync returns and may receive null if no asset
                // exists at the localized path.
                on_load_complete(sprite);
            }
        }
    }

    /// <summary>
    /// 指定したキャラチャット画像をロードする
    /// </summary>
    /// <param name="menu_char_id">メニューに表示するキャラチャット画像のID</param>
    public void LoadAsyncWithCache(string menu_char_id, System.Action<Sprite> on_load_complete, string category_id = null, System.Action on_load_failed = null)
    {
        if (category_id == "matching_message" || category_id == "deck_slot")
        {
            // パスを生成
            string path = GetResourcePath(menu_char_id, category_id);
            if (path == string.Empty)
            {
                Debug.LogWarning("Failed LoadAsync !!!!! menu_char_id:" + menu_char_id);
                return;
            }

            // When the path is not cached, the callback arrives on a later frame. It only arrives
            // if this component stays enabled long enough for the coroutine to finish.
            StartCoroutine(LoadAsyncLocalResource(path, on_load_complete));
        }
        else
        {
            // Other categories fall back to the static loader and complete synchronously.
            LoadAsync(menu_char_id, on_load_complete, category_id, on_load_failed);
        }
    }

    /// <summary>
    /// 非同期にローカルリソースから画像を取得
    /// </summary>
    IEnumerator LoadAsyncLocalResource(string path, System.Action<Sprite> callback)
    {
        // キャッシュにない場合
        if (m_SpriteDic.ContainsKey(path) == false)
        {
            // 言語分割されたパスを追加
            path = StringTable.Instance.GetBuiltInFilePath(path);
            // 非同期にロードする
            ResourceRequest resReq = Resources.LoadAsync<Sprite>(path);
            // Yields one frame at a time until Unity finishes the asynchronous load.
            while (resReq.isDone == false) { yield return null; }

            // キャッシュに残しておく
            m_SpriteDic[path] = resReq.asset as Sprite;
        }

        // スプライトの生成完了を通知する
        if (callback != null)
        {
            callback(m_SpriteDic[path]);
        }
    }

    /// <summary>
    /// 指定したカットイン画像をロードする
    /// </summary>
    /// <param name="menu_char_id">メニューに表示するキャラチャット画像のID</param>
    public static void LoadAsyncCutIn(string menu_char_id, System.Action<Sprite> on_load_complete)
    {
        // Cutins reuse the menu-character table but look under a different folder with a "Cutin_"
        // prefix. For example, banner_image_id X gives "image/cutin/Cutin_X".
        string path = GetCutinPath(menu_char_id);
        if (path == string.Empty)
        {
            Debug.LogWarning("Failed LoadAsync !!!!! menu_char_id:" + menu_char_id);
            return;
        }

        // 言語分割されたパスを追加
        path = StringTable.Instance.GetBuiltInFilePath(path);
        // 生成された言語のキャラチャット画像をロードする
        Sprite sprite = Resources.Load<Sprite>(path);

        // ロード完了を通知
        if (on_load_complete != null)
        {
            on_load_complete(sprite);
        }
    }

    /// <summary>
    /// Battle-time sleeve art comes from the card sleeve table with a "Battle_" prefix. Like the
    /// cutin loader, it bypasses the cache.
    /// </summary>
    public static void LoadAsyncSleeveOnBattle(string sleeve_id, System.Action<Sprite> on_load_complete)
    {
        string path = GetSleeveOnBattlePath(sleeve_id);
        if (path == string.Empty)
        {
            Debug.LogWarning("Failed LoadAsync !!!!! sleeve_id:" + sleeve_id);
            return;
        }
        // 言語分割されたパスを追加
        path = StringTable.Instance.GetBuiltInFilePath(path);
        // 生成された言語のキャラチャット画像をロードする
        Sprite sprite = Resources.Load<Sprite>(path);
        // ロード完了を通知
        if (on_load_complete != null)
        {
            on_load_complete(sprite);
        }
    }

    /// <summary>
    /// ロードしたデジタルアイテムをアンロード
    /// </summary>
    /// <param name="sprite">アンロードするスプライト</param>
    public static void Unload(Sprite sprite)
    {
        if (sprite != null && sprite.texture != null)
        {
            //リソース開放
            Resources.UnloadAsset(sprite.texture);
            // The texture is unloaded before the sprite that references it. A null sprite or
            // texture skips both calls.
            Resources.UnloadAsset(sprite);
        }
        // The cache is cleared even when the sprite is null, so any item's destruction drops every
        // cached sprite.
        ClearSpriteCache();
    }

    /// <summary>
    /// 画像のキャッシュを削除
    /// </summary>
    public static void ClearSpriteCache()
    {
        m_SpriteDic.Clear();
    }

    /// <summary>
    /// ローカルリソースのパスを取得
    /// </summary>
    /// <param name="image_id"></param>
    public static string GetResourcePath(string image_id, string category_id)
    {
        string path = string.Empty;

        // With no category, IDs are looked up as menu characters, which is what MenuDigitalItem
        // gets when it sets no category.
        if (category_id == null)
        {
            category_id = "menu_char";
        }
        // A category that matches none of the branches below leaves path empty, which callers
        // treat as a failed load.
        if (category_id == "battle_bg")
        {
            var item = DigitalItemBattleBgTable.Get(image_id);

            if (item == null)
            {
                Debug.LogWarning("Failed LoadPath !!!!! battle_bg_id:" + image_id);
                return string.Empty;
            }

            path = BATTLE_BG_IMAGE_PATH + item.banner_image_id;
        }
        else if (category_id == "battle_effect")
        {
            var item = DigitalItemBattleEffectTable.Get(image_id);

            if (item == null)
            {
                Debug.LogWarning("Failed LoadPath !!!!! battle_effect_id:" + image_id);
                return string.Empty;
            }

            path = BATTLE_EFFECT_IMAGE_PATH + item.banner_image_id;
        }
        else if (category_id == "menu_char")
        {
            var item = DigitalItemMenuCharTable.Get(image_id);

            if (item == null)
            {
                Debug.LogWarning("Failed LoadPath !!!!! menu_char_id:" + image_id);
                return string.Empty;
            }

            path = MENU_CHAR_IMAGE_PATH + item.banner_image_id;
        }
        else if (category_id == "matching_message")
        {
            var item = DigitalItemMatchingMessageTable.Get(image_id);

            if (item == null)
            {
                Debug.LogWarning("Failed LoadPath !!!!! matching_message_id:" + image_id);
                return string.Empty;
            }

            path = MATCHING_MESSAGE_IMAGE_PATH + item.banner_image_id;
        }
        else if (category_id == "card_sleeve")
        {
            var item = DigitalItemCardSleeveTable.Get(image_id);

            if (item == null)
            {
                Debug.LogWarning("Failed LoadPath !!!!! card_sleeve_id:" + image_id);
                return string.Empty;
            }

            path = CARD_SLEEVE_IMAGE_PATH + item.banner_image_id;
        }
        else if (category_id == "deck_slot")
        {
            var item = DigitalItemDeckSlotTable.Get(image_id);

            if (item == null)
            {
                Debug.LogWarning("Failed LoadPath !!!!! matching_message_id:" + image_id);
                return string.Empty;
            }

            path = DECK_SLOT_IMAGE_PATH + item.banner_image_id;
        }

        return path;
    }
    static string GetCutinPath(string image_id)
    {
        string path = string.Empty;

        var item = DigitalItemMenuCharTable.Get(image_id);

        if (item == null)
        {
            Debug.LogWarning("Failed LoadPath !!!!! menu_char_id:" + image_id);
            return string.Empty;
        }

        path = "image/cutin/" + "Cutin_" + item.banner_image_id;

        return path;
    }

    static string GetSleeveOnBattlePath(string image_id)
    {
        string path = string.Empty;

        var item = DigitalItemCardSleeveTable.Get(image_id);

        if (item == null)
        {
            Debug.LogWarning("Failed LoadPath !!!!! menu_char_id:" + image_id);
            return string.Empty;
        }

        path = "image/card_sleeve/" + "Battle_" + item.banner_image_id;

        return path;
    }

    /// <summary>
    /// Passes no category, so the ID resolves as menu_char. That is not a cached category, so the
    /// call ends in the synchronous static LoadAsync.
    /// </summary>
    public void LoadAsyncCache(string digitalitem_id, System.Action<Sprite> on_load_complete)
    {
        LoadAsyncWithCache(digitalitem_id, (sprite) =>
        {
            on_load_complete(sprite);
        });
    }
}
