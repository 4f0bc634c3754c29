/*
 * Displays a ball whose sprite is chosen by a star count from 1 to 7, or an empty sprite, and
 * turns three effect renderers on when a star is set and off when it is emptied. m_Star holds the
 * current count, with 0 meaning empty; SetStar and SetEmpty act only when the count changes, so
 * repeated calls do not reset anything. StartEffectScale grows or shrinks the effect objects with
 * LeanTween, apart from their visibility, and the sorting methods apply one layer name or order to
 * every entry of m_SortingLayers.
 */
using UnityEngine;
using System.Collections.Generic;



//----------------------------------------------
// ドラゴンボール表示
//----------------------------------------------
public class DragonBall : MonoBehaviour
{
    // 通常ドラゴンボール
    [SerializeField]
    private Transform m_Trans = null;

    // 虹色ドラゴンボールができてないとき用
    [SerializeField]
    private Sprite m_EmptyDragonBallSprite = null;

    // ドラゴンボールの星
    [SerializeField]
    private List<Sprite> m_DragonBallSprites = null;

    /// <summary>
    /// A null list makes both sorting setters do nothing.
    /// </summary>
    [SerializeField]
    private List<SortingLayer> m_SortingLayers = null;

    // 星の表示用
    [SerializeField]
    private SpriteRenderer m_DragonBallSpriteRenderer = null;
    // 演出メインスプライトレンダラー
    [SerializeField]
    private SpriteRenderer m_FlashEffectMainSprite = null;
    // 演出サブスプライトレンダラー
    [SerializeField]
    private SpriteRenderer m_FlashEffectSubSprite = null;
    // 演出グローエフェクトスプライトレンダラー
    [SerializeField]
    private SpriteRenderer m_GlowEffectSprite = null;

    // エフェクト拡大率（メイン）
    private const float EFFECT_SCALE_MAIN = 1.0f;
    // エフェクト拡大率（サブ）
    private const float EFFECT_SCALE_SUB = 0.85f;
    // エフェクト拡大率（グローエフェクト）
    private const float EFFECT_SCALE_GLOW = 1.0f;
    // エフェクト拡大時間
    private const float EFFECT_SCALE_TIME = 0.4f;

    /// <summary>
    /// Starts at 0, so SetEmpty before any SetStar changes nothing and the effect renderers keep
    /// their initial enabled state.
    /// </summary>
    private int m_Star = 0;

    public void SetSortingLayerName(string sorting_layer_name)
    {
        if (m_SortingLayers == null)
        {
            return;
        }

        foreach (SortingLayer sortingLayer in m_SortingLayers)
        {
            sortingLayer.LayerName = sorting_layer_name;
        }
    }

    public void SetOederInLayer(int order_in_layer)
    {
        if (m_SortingLayers == null)
        {
            return;
        }

        foreach (SortingLayer sortingLayer in m_SortingLayers)
        {
            sortingLayer.OrderInLayer = order_in_layer;
        }
    }

    // ドラゴンボール非表示
    public void SetEmpty()
    {
        if (m_Star != 0)
        {
            m_Star = 0;

            m_DragonBallSpriteRenderer.sprite = m_EmptyDragonBallSprite;

            SetVsisbleEffect(false);
        }
    }

    // 星の数のドラゴンボールを表示
    public void SetStar(int star)
    {
        // Out-of-range counts log a warning and leave the display unchanged.
        if (star < 1 || star > 7)
        {
            Debug.LogWarning("Failed SetStar !!!!! star:" + star);
            return;
        }

        if (m_Star != star)
        {
            m_Star = star;

            // Sprites are indexed from zero: star 3 uses entry 2, so star 7 needs a list of at
            // least seven entries.
            m_DragonBallSpriteRenderer.sprite = m_DragonBallSprites[star - 1];

            SetVsisbleEffect(true);
        }

    }

    // エフェクトの拡大縮小
    public void StartEffectScale(bool scale_up = true)
    {
        if (scale_up)
        {
            // Growth restarts from zero scale, so each call replays the full 0.4 second growth to
            // 1, 0.85 and 1; shrinking starts from whatever scale the objects currently have.
            m_FlashEffectMainSprite.gameObject.transform.localScale = new Vector3(0, 0, 1);
            m_FlashEffectSubSprite.gameObject.transform.localScale = new Vector3(0, 0, 1);
            m_GlowEffectSprite.gameObject.transform.localScale = new Vector3(0, 0, 1);

            EffectScaleTween(m_FlashEffectMainSprite.gameObject, EFFECT_SCALE_MAIN);
            EffectScaleTween(m_FlashEffectSubSprite.gameObject, EFFECT_SCALE_SUB);
            EffectScaleTween(m_GlowEffectSprite.gameObject, EFFECT_SCALE_GLOW);
        }
        else
        {
            EffectScaleTween(m_FlashEffectMainSprite.gameObject, 0);
            EffectScaleTween(m_FlashEffectSubSprite.gameObject, 0);
            EffectScaleTween(m_GlowEffectSprite.gameObject, 0);
        }
    }

    // ドラゴンボール演出拡大TWEEN
    private void EffectScaleTween(GameObject go, float scale)
    {
        // Any running tween on the object is cancelled first, so only one scale tween acts on it
        // at a time.
        if (LeanTween.isTweening(go)) {
            LeanTween.cancel(go);
        }

        LeanTween.scale(go, new Vector3(scale, scale, 1), EFFECT_SCALE_TIME);
    }

    // ドラゴンボール演出表示設定
    private void SetVsisbleEffect(bool visible)
    {
        m_FlashEffectMainSprite.GetComponent<Renderer>().enabled = visible;
        m_FlashEffectSubSprite.GetComponent<Renderer>().enabled = visible;
        m_GlowEffectSprite.GetComponent<Renderer>().enabled = visible;
    }
}
