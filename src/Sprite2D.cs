/*
 * Every public and override method calls InitRenderer before touching the SpriteRenderer, so the
 * plane works even when a method runs before Awake. InitRenderer uses a SpriteRenderer found among
 * the children, or else creates a child named "Sprite" that holds one.
 */
using UnityEngine;

/// <summary>
/// 2Dスプライト1枚の板(MenuCommon.InstantiateSprite2D のプレハブのルート)
/// 子の SpriteRenderer に絵を貼り、レイヤー・並び順・アルファを設定する。
/// </summary>
public class Sprite2D : MenuPlaneBase
{
	GameObject		m_SpriteObject = null;	// SpriteRenderer を持つ子
	SpriteRenderer	m_Renderer = null;

	void Awake()
	{
		InitRenderer();
	}

	void InitRenderer()
	{
		// Once a renderer has been found, later calls return at once, so repeated calls never add
		// a second child.
		if( m_Renderer != null ) {
			return;
		}
		m_Renderer = GetComponentInChildren<SpriteRenderer>();
		if( m_Renderer == null ) {
			GameObject obj = new GameObject( "Sprite" );
			obj.transform.SetParent( transform, false );
			// The new child takes the plane's layer, so cameras that cull by layer draw it along
			// with the plane.
			obj.layer = gameObject.layer;
			m_Renderer = obj.AddComponent<SpriteRenderer>();
		}
		m_SpriteObject = m_Renderer.gameObject;
	}

	public GameObject GetSpriteObject()
	{
		InitRenderer();
		return m_SpriteObject;
	}

	public void SetSprite( Sprite sprite )
	{
		InitRenderer();
		m_Renderer.sprite = sprite;
	}

	public override void SetRenderEnable( bool flag, bool recursive = false )
	{
		base.SetRenderEnable( flag, recursive );
		InitRenderer();
		m_Renderer.enabled = flag;
	}

	public override void SetSortingLayer( string name )
	{
		InitRenderer();
		m_Renderer.sortingLayerName = name;
	}

	public override void SetSortingOrder( int order_in_layer )
	{
		InitRenderer();
		m_Renderer.sortingOrder = order_in_layer;
	}

	public float GetAlpha()
	{
		InitRenderer();
		return m_Renderer.color.a;
	}

	protected override void SetVertexColor( Color color )
	{
		InitRenderer();
		m_Renderer.color = color;
	}

	protected override void SetVertexAlpha( float alpha )
	{
		InitRenderer();
		// Color is a struct, so the copy is changed and written back, which keeps the RGB values.
		Color color = m_Renderer.color;
		color.a = alpha;
		m_Renderer.color = color;
	}
}
