/*
 * Builds a flat colored quad to use as a background screen filter. Create adds the component to a
 * new object under the parent, with the parent's layer; Awake then attaches a 1x1 plane mesh and a
 * black-tinted material, and hides the object. The setters then change color, material, size,
 * position, layer and sorting on the cached transform and renderer.
 */
using UnityEngine;

// 背景用画面フィルター
public class ColorPlate : MonoBehaviour
{	
	Transform				m_CachedTransform	= null;
	MeshRenderer			m_CachedMeshRenderer= null;

	static public ColorPlate Create( GameObject parent, string name = "ColorPlate" )
	{
		GameObject go = new GameObject( name );
		ColorPlate colorPlate = go.AddComponent<ColorPlate>();
		colorPlate.gameObject.transform.parent	= parent.transform;
		colorPlate.gameObject.layer				= parent.layer;

		return colorPlate;
	}
	
	void Awake()
	{
		// 1x1サイズの平面モデルをセット
		string		objPath = StringTable.Instance.GetBuiltInFilePath( "other/plane1x1" );
		Mesh		mesh = Resources.Load( objPath ) as Mesh;
		MeshFilter	meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.mesh = mesh;
		
		// 全部同じシェーダーで描画出来るように色を掛け算するOnly版(αはそのまま反映）
		Material matrial = new Material( Shader.Find( "Ss/NonColorMixAlphaMulMatCol" ) );

		matrial.SetTexture( "_MainTex", null );
		matrial.SetColor( "_Color", Color.black );

		m_CachedTransform		= transform;
		m_CachedMeshRenderer	= gameObject.AddComponent<MeshRenderer>();
		m_CachedMeshRenderer.material = matrial;
		
		// Awake leaves the plate hidden, so callers must call SetVisible(true) before it draws.
		gameObject.SetActive( false );
	}

	public void SetColor( Color col )
	{
		m_CachedMeshRenderer.material.SetColor( "_Color", col );
	}

	public void SetMatrial( Material mat )
	{
		m_CachedMeshRenderer.material = mat;
	}
	
	public void SetSize( float width, float height )
	{
		// The mesh is 1x1, so the scale is the size in local units: SetSize(4, 2) gives a 4 by 2
		// plate.
		m_CachedTransform.localScale = new Vector3( width, height, 1.0f );
	}

	public void SetPosition( Vector3 pos )
	{
		m_CachedTransform.localPosition = pos;
	}
	
	public void SetVisible( bool flg )
	{
		gameObject.SetActive( flg );
	}
	
	public void SetLayer( int layer )
	{
		gameObject.layer = layer;
	}
	
	public void SetSortingLayer( string layer )
	{
		m_CachedMeshRenderer.sortingLayerName = layer;
	}

	public void SetSortingOrder( int order )
	{
		m_CachedMeshRenderer.sortingOrder = order;
	}
}
