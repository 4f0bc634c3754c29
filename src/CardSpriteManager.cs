/*
 * Resolves a card id through CardTable to its image id and builds a resource path from a fixed
 * folder prefix. It maps that path through StringTable's built-in path, loads the sprite with
 * Resources.Load, and calls the completion callback before returning. The instance wrappers
 * forward to these static loaders, and release goes through AssetBundleResourceCache; Unload frees
 * a sprite and its texture through Resources instead.
 */
using UnityEngine;
using System;

/// <summary>
/// カードのSpriteを管理するクラス
/// </summary>
class CardSpriteManager : MonoBehaviour
{
	[SerializeField] public Sprite m_CardBackSprite = null; //albam用カード裏面画像
    const string CARD_IMAGE_PATH = "image/card/";

    public static void LoadAsync( string card_id, Action<Sprite> on_load_complete, Action on_load_failed = null )
    {
        var _card = CardTable.Get(card_id);
        // Unknown ids only log a warning; neither callback runs, so callers keep whatever they
        // were showing.
        if( _card == null )
        {
            Debug.LogWarning("Failed LoadAsync !!!!! card_id:" + card_id);
            return;
        }

        var _path = StringTable.Instance.GetBuiltInFilePath(GetResourcePath(_card.image_id));
        var _sprite = Resources.Load<Sprite>( _path );
        if( on_load_complete != null ){ on_load_complete( _sprite ); }
    }

    public static void LoadAsyncWithCache( string card_id, Action<Sprite> on_load_complete, Action on_load_failed = null )
    {
        var _card = CardTable.Get( card_id );
        if( _card == null )
        {
            Debug.LogWarning("Failed LoadAsync !!!!! card_id:" + card_id);
            return;
        }

        var _path = StringTable.Instance.GetBuiltInFilePath(GetResourcePath(_card.image_id));
        var _sprite = Resources.Load<Sprite>( _path );
        if( on_load_complete != null ){ on_load_complete( _sprite ); }
    }

    public static void Unload( Sprite sprite )
    {
        if( sprite == null ){ return; }
        Resources.UnloadAsset( sprite.texture );
        Resources.UnloadAsset( sprite );
    }

    public static string GetResourcePath( string image_id )
    {
        // For image id "x" this yields "image/card/x".
        return CARD_IMAGE_PATH + image_id;
    }

    public void LoadAsyncCache( string card_id, Action<Sprite> on_load_complete )
    {
        LoadAsyncWithCache(card_id, (Sprite sprite) =>
        {            
            on_load_complete( sprite );
            
        }, null);
    }

    public void Release( Sprite sprite )
    {        
        Release2(sprite);
    }

    public static void Release2( Sprite sprite )
    {
        AssetBundleResourceCache.Release( sprite );
    }
}
