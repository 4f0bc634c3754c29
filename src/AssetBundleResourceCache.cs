/*
 * Caches assets loaded through Resources by name and counts references to each. An entry whose
 * count falls to zero is linked into an unused list between two sentinel nodes. While more than
 * MAX_CACHE_SIZE assets are cached, each frame unloads the oldest of those entries. Lookups by
 * name go through cacheNameList and releases by object go through cacheObjList, and both must stay
 * in step with the list. Init must link the sentinels before any entry is registered.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetBundleResourceCache : SingletonMonoBehaviour<AssetBundleResourceCache>
{

    private int unusedDataNum = 0;
    private const int MAX_CACHE_SIZE = 30;

    private Dictionary<string, CacheData> cacheNameList = new Dictionary<string, CacheData>(10);
    private Dictionary<Object, CacheData> cacheObjList = new Dictionary<Object, CacheData>(10);
    /// <summary>
    /// These are sentinel nodes: entries are inserted right after unusedTop and evicted from just
    /// before unusedBottom, so the list runs from newest to oldest release.
    /// </summary>
    private CacheData unusedTop = new CacheData();
    private CacheData unusedBottom = new CacheData();
    public delegate void LoadResorceCallback<T>(T res);

    public static void LoadResource<T>(string name, System.Action<T> callback) where T : class
    {
        Instance.LoadResource2<T>(name, callback);
    }

    public static void Release(Object obj)
    {
    }

    public static void ClearAllCache()
    {
        if (IsAlive())
        {
            Instance.ClearAllCache2();
        }
    }

    protected override void Init()
    {
        unusedTop.next = unusedBottom; 
        unusedBottom.prev = unusedTop;
    }

    private void LoadResource2<T>(string name, System.Action<T> callback) where T : class
    {
        if (cacheNameList.ContainsKey(name))
        {
            CacheData data = cacheNameList[name];

            // A non-null prev means the entry is in the unused list; taking it out again keeps a
            // reused asset from being evicted.
            if (data.prev != null)
            {
                UnRegistUnusedCacheFromLink(data);
            }

            if (data.data != null)
            {
                data.ref_num++;
                callback(data.data as T);
                return;
            }

            // A name that failed to load keeps its error entry, so later requests get null at
            // once, without a retry and without counting a reference.
            if (data.isError)
            {
                callback(null);
                return;
            }

            data.ref_num++;
            data.callbackList.Add(_obj => callback(_obj as T));
            return;
        }
        
        CacheData cache = new CacheData();
        cache.callbackList.Add(_obj => callback(_obj as T));
        cache.name = name;
        cache.ref_num = 1;
        // The entry is stored under the name as requested, before it is mapped to the built-in
        // path, so later lookups must use that same name.
        cacheNameList[name] = cache;
        name = StringTable.Instance.GetBuiltInFilePath(name);
		var resource = Resources.Load (name) as T;
        CacheData cacheData = cache;
        if (resource != null)
        {
			cacheData.data = resource as Object;
            cacheObjList[cacheData.data] = cacheData;

            foreach(var item in cacheData.callbackList)
            {
				item( resource as Object);
            }
        }
        else
        {
            // Failed entries never enter cacheObjList or the unused list, so Update's eviction
            // neither counts nor removes them.
            cacheData.isError = true;
            foreach (var item in cacheData.callbackList)
            {
                item(null);
            }
        }
    }

    private void Release2(Object obj)
    {
        if (obj == null)
        {
            return;
        }

        if (!cacheObjList.ContainsKey(obj))
        {
            return;
        }
        CacheData cacheData = cacheObjList[obj];

        //参照カウンタを下げる
        if (--cacheData.ref_num <= 0)
        {
            RegistUnusedCacheToLink(cacheData);
        }
    }

    private void ClearAllCache2()
    {
        foreach (var item in cacheNameList)
        {
            var sprite = item.Value.data as Sprite;
            if (sprite != null)
            {
                // A sprite's texture is unloaded separately from the sprite itself.
                Resources.UnloadAsset(sprite.texture);
            }
            
            Resources.UnloadAsset(item.Value.data);
        }
        cacheNameList.Clear();
        cacheObjList.Clear();

        unusedTop.next = unusedBottom;
        unusedBottom.prev = unusedTop;
        unusedDataNum = 0;
    }

    void Update()
    {
        // The limit counts only loaded objects, so up to 30 assets stay cached even when none of
        // them are in use.
        if (cacheObjList.Count <= MAX_CACHE_SIZE)
        {
            return;
        }

        while (cacheObjList.Count > MAX_CACHE_SIZE)
        {
            // Stops when the unused list is empty: every remaining asset is still referenced, so
            // the cache may stay above its limit.
            if (unusedTop.next == unusedBottom)
            {
                break;
            }

            // The node before the bottom sentinel is the entry released longest ago.
            CacheData deleteTarget = unusedBottom.prev;
            if (deleteTarget.ref_num > 0)
            {
                Debug.LogError("使用中のオブジェクトが未使用リストに登録されています");
                Debug.Log(deleteTarget.data.name);
                return;
            }

            cacheNameList.Remove(deleteTarget.name);
            cacheObjList.Remove(deleteTarget.data);

            UnRegistUnusedCacheFromLink(deleteTarget);

            var sprite = deleteTarget.data as Sprite;
            if (sprite != null)
            {
                //スプライトに関してはテクスチャも破棄する
                Resources.UnloadAsset(sprite.texture);
            }
            
            Resources.UnloadAsset(deleteTarget.data);
        }
    }

    private void RegistUnusedCacheToLink(CacheData data)
    {
        // Entries in use have both links null; non-null links mean the entry is already listed,
        // and inserting it twice would corrupt the list.
        if (data.prev != null || data.next != null)
        {
            Debug.LogError("アセットバンドルキャッシュエラー 既に未使用なキャッシュを未使用リストに追加しようとしました");
            return;
        }

        data.prev = unusedTop;
        data.next = unusedTop.next; 

        unusedTop.next.prev = data;
        unusedTop.next = data;

        
        unusedDataNum++;
    }

    private void UnRegistUnusedCacheFromLink(CacheData data)
    {
        if (data.prev == null || data.next == null)
        {
            Debug.LogError("アセットバンドルキャッシュエラー 使用中のキャッシュを未使用リストから削除しようとしました");
            return;
        }

        data.prev.next = data.next;
        data.next.prev = data.prev;
        // Clearing the links marks the entry as in use again, which both RegistUnusedCacheToLink
        // and LoadResource2 test.
        data.prev = data.next = null;

        unusedDataNum--;
    }

    private class CacheData
    {
        public Object data = null;
        public string name = null;
        public int ref_num = 0;
        public List<System.Action<Object>> callbackList = new List<System.Action<Object>>();
        public bool isError = false;

        public CacheData prev = null;
        public CacheData next = null;
    }

    private class DELETE_CAND
    {
        public Object obj = null;
        public int counter;
        public DELETE_CAND(Object _obj, int _counter)
        {
            obj = _obj;
            counter = _counter;
        }
    }


}
