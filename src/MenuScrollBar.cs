/*
 * Draws a vertical scroll bar whose thumb (the "Bar" child) is sized from the ratio of visible
 * height to list height and slides within a track of length m_DefaultScaleY. Awake must run first,
 * since it finds the track and thumb children, gives them UV cells through SsceManager and takes
 * the thumb's initial Y scale as the track length. SetDefaultHeight resizes the track, and
 * SetBarScale then sizes the thumb and its travel range. UpdateTranslate and SetTranslateY move
 * the thumb. Each thumb change also moves the Bar_up/Bar_down edge pieces and a touch rectangle
 * registered with TouchCollisionManager under m_CollisionName.
 */
using UnityEngine;

// スクロールバークラス.
public class MenuScrollBar : MenuPlaneBase
{
	/// <summary>
	/// Gap between the thumb's ends and its edge pieces; SetDefaultHeight also adds it to the track
	/// height before placing the BG edge pieces.
	/// </summary>
	private const int    BAR_EDGE_SIZE = 3;		// バー端のサイズ.
	private const float  BAR_SIZE_W    = 1.7f;	// バーの幅.

	GameObject m_Bar;		// バー.
	GameObject m_BarUp;		// バー端・上.
	GameObject m_BarDown;	// バー端・下.
	/// <summary>
	/// Current thumb height as set by SetBarScale; used with m_DefaultScaleY to clamp, to place the
	/// edge pieces and to derive GetBarPos.
	/// </summary>
	float m_BarScaleY;		// バーのスケールY.
	/// <summary>
	/// Thumb centre Y at the top of its travel, where UpdateTranslate gets camera_pos.y 0;
	/// m_LastOffsetY is its mirror for camera_pos.y 1.
	/// </summary>
	float m_StartOffsetY;	// 開始位置の上下オフセット.
	float m_LastOffsetY;	// 終了位置の上下オフセット.
	/// <summary>
	/// Track length: taken from the thumb's scale in Awake, replaced by SetDefaultHeight.
	/// </summary>
	float m_DefaultScaleY;	// 標準のスケールY.

	readonly string SSCE_XML	= "ssa/battle/result/RESULT.ssce";	// リソース.
	readonly string BG_CELL		= "box01";							// セル名.
	readonly string BG_UP_CELL	= "box01";							// セル名.
	readonly string BG_DOWN_CELL = "box01";							// セル名.

	readonly string BAR_CELL	= "box01";							// セル名.
	readonly string BAR_UP_CELL	= "box01";							// セル名.
	readonly string BAR_DOWN_CELL = "box01";							// セル名.

	/// <summary>
	/// Base local scale of the whole bar; SetOfsSize replaces it and SetScaleX multiplies only its
	/// X.
	/// </summary>
	Vector2 m_BarSize = new Vector2( BAR_SIZE_W, 1.0f );				// サイズ指定.

	// 名前を設定する.
	public void SetCollisionName( string name )
	{
		m_CollisionName = name;
	}

	// オフセットとサイズを変更する.
	public void SetOfsSize( Vector2 ofs, Vector2 size )
	{
		Vector2 DEFAULT_OFS = new Vector2( 0.0f, -16.0f );	// オフセット.

		m_BarSize.x = size.x;
		m_BarSize.y = size.y;
		transform.localScale = new Vector3( m_BarSize.x, m_BarSize.y, 1.0f );
		// X and Z are kept; Y works out to ofs.y + 16 - 15 = ofs.y + 1, so an ofs.y of 100 gives a
		// local Y of 101.
		transform.localPosition = new Vector3( transform.localPosition.x, ofs.y - DEFAULT_OFS.y - 15.0f, transform.localPosition.z );

		// コリジョン作成.
		CreateCollision();
	}

	//! バーのスケールを設定する.
	public void SetBarScale(float camera_h, float list_h )
	{
		// Example: track 300, camera_h 200, list_h 600 gives a thumb of 100, ofs 100, start offset
		// 100 and last offset -100. A list_h of 0 gives a zero-height thumb with offsets of half
		// the track.
		float base_h = m_DefaultScaleY;
		float bar_h = 0;
		if( list_h != 0 )
		{
			bar_h = m_DefaultScaleY * (camera_h / list_h );
		}

		m_BarScaleY = bar_h;
		m_Bar.transform.localScale = new Vector3( m_Bar.transform.localScale.x, bar_h, 1.0f );

		float ofs = ( base_h - bar_h ) / 2.0f;
		m_StartOffsetY = ofs;
		m_LastOffsetY = - ofs;

		// 位置を更新.
		UpdateTranslate( new Vector3(0.0f,0.0f,0.0f) );

		// コリジョン作成.
		CreateCollision();
		// バーの端を更新.
		UpdateBarEdge();
	}

	//! 位置を更新する.
	public void UpdateTranslate( Vector3 camera_pos )
	{
		// Linear blend of the two offsets by camera_pos.y: 0 puts the thumb at the start offset, 1
		// at the last offset and 0.5 at the centre; camera X and Z are not used.
		m_Bar.transform.localPosition = new Vector3( m_Bar.transform.localPosition.x,
			m_StartOffsetY  * ( 1.0f - camera_pos.y ) + m_LastOffsetY * camera_pos.y, m_Bar.transform.localPosition.z );

		TouchCollisionManager.Instance.SetPosition( m_CollisionName,  m_Bar.transform.localPosition );

		// バーの端を更新.
		UpdateBarEdge();
	}

	//! 表示・非表示を設定する.
	public override void SetRenderEnable( bool flag, bool recursive = false )
	{
		// The BG pieces are looked up by child name on every call; the thumb pieces come from the
		// references cached in Awake.
		base.SetRenderEnable( flag, recursive );

		GameObject obj;
		// 背景.
		obj = transform.Find("BG").gameObject;
		obj.GetComponent<Renderer>().enabled = flag;
		obj = transform.Find("BG_up").gameObject;
		obj.GetComponent<Renderer>().enabled = flag;
		obj = transform.Find("BG_down").gameObject;
		obj.GetComponent<Renderer>().enabled = flag;
		// バー.
		m_Bar.GetComponent<Renderer>().enabled = flag;
		m_BarUp.GetComponent<Renderer>().enabled = flag;
		m_BarDown.GetComponent<Renderer>().enabled = flag;
	}



	/// <summary>
	/// Thumb and edge references are cached here, so the later methods depend on Awake having found
	/// the "Bar" child.
	/// </summary>
	void Awake()
	{
		// 背景.
		GameObject obj = transform.Find( "BG" ).gameObject;
		if( obj == null ) {
			Debug.Log( name + ".FindChild ('BG') Not Found !!" );
		} else {
			SsceManager.Instance.SetUV( obj, SSCE_XML, BG_CELL );
			GameObject item_up = transform.Find( "BG_up" ).gameObject;
			SsceManager.Instance.SetUV( item_up, SSCE_XML, BG_UP_CELL );
			GameObject item_down = transform.Find( "BG_down" ).gameObject;
			SsceManager.Instance.SetUV( item_down, SSCE_XML, BG_DOWN_CELL );
		}

		// バー.
		GameObject bar_obj = transform.Find( "Bar" ).gameObject;
		if( bar_obj == null ) {
			Debug.Log( name + ".FindChild ('Bar') Not Found !!" );
		} else {
			m_Bar = bar_obj;
			SsceManager.Instance.SetUV( bar_obj, SSCE_XML, BAR_CELL );

			m_BarUp = transform.Find( "Bar_up" ).gameObject;
			SsceManager.Instance.SetUV( m_BarUp, SSCE_XML, BAR_UP_CELL );
			m_BarDown = transform.Find( "Bar_down" ).gameObject;
			SsceManager.Instance.SetUV( m_BarDown, SSCE_XML, BAR_DOWN_CELL );
		}

		// The thumb's scale in the prefab becomes the default track length until SetDefaultHeight
		// replaces it.
		m_DefaultScaleY = m_Bar.transform.localScale.y;
		m_CollisionName = "ScrollBar_Col";
	}

	//! 破棄.
	void OnDestroy()
	{
		// The manager instance is checked before use because it may already be gone when this
		// object is destroyed.
		TouchCollisionManager tcm = TouchCollisionManager.Instance;
		if( tcm != null && tcm.IsExistCollision( m_CollisionName ) == true )
		{
			tcm.Remove( m_CollisionName );
		}
	}

	//! 標準の縦サイズを設定する.
	public void SetDefaultHeight( float size )
	{
		// Only the track changes here; call SetBarScale afterwards to recompute the thumb from the
		// new length.
		m_DefaultScaleY = size;

		// 背景サイズ更新.
		GameObject obj = transform.Find( "BG" ).gameObject;
		if( obj != null ) {
			Vector3 _scale = obj.transform.localScale;
			_scale.y = size;
			obj.transform.localScale = _scale;

			// バー端の位置更新.
			size += BAR_EDGE_SIZE;
			Vector3 pos;
			GameObject item_up = transform.Find( "BG_up" ).gameObject;
			pos = item_up.transform.localPosition;
			// With size 200, the edge pieces go to +101.5 and -101.5, since the 3-unit edge is
			// added before halving.
			pos.y = size / 2.0f;
			item_up.transform.localPosition = pos;
			GameObject item_down = transform.Find( "BG_down" ).gameObject;
			pos = item_down.transform.localPosition;
			pos.y = -size / 2.0f;
			item_down.transform.localPosition = pos;
		}
	}

	//! コリジョンを作成.
	public void CreateCollision()
	{
		TouchCollisionManager tcm = TouchCollisionManager.Instance; // タッチコリジョン管理.
		Vector3 pos = m_Bar.transform.localPosition;
		Vector3 sca = m_Bar.transform.localScale;

		// 作成する時に大きすぎると基準点押下でもタッチできてしまう.
		sca.x = 40.0f;
		if( sca.y < 20 ) 
		{
			sca.y = 20;
		}


		// An existing rectangle of the same name is moved and resized in place rather than created
		// again.
		if( tcm.IsExistCollision( m_CollisionName ) == true ) {
			tcm.SetPosition( m_CollisionName, pos );
			tcm.SetSize( m_CollisionName, sca );
		} else {
			tcm.CreateCollisionRect( gameObject, m_CollisionName, pos, sca );
		}
	}

	//! タッチ開始が発生した.
	public bool IsTouchStart()
	{
		return ( TouchCollisionManager.Instance.GetCollisionState( m_CollisionName ) == TouchScreen.TouchState.Began );
	}

	//! Barのポジションを取得する.
	public float GetBarPositionY()
	{
		// Returns the world Y, while the other methods here work in local coordinates.
		return m_Bar.transform.position.y;
	}

	public float GetBarPos()
	{
		Vector3 buff_pos = m_Bar.transform.localPosition;
		// Example: track 300 and thumb 100 give travel 200. A thumb at local Y 100 (the top) gives
		// (100+150-50)/200 = 1, and at -100 gives 0. This is the opposite of UpdateTranslate,
		// where 0 means the top.
		float buff_start = m_DefaultScaleY  - m_BarScaleY;//バーが動くことができる長さ
		float buff_pos_val = ( buff_pos.y + m_DefaultScaleY / 2 - m_BarScaleY / 2 );

		// A zero travel length (thumb as tall as the track) returns 0.
		if( buff_start == 0 || buff_pos_val == 0 ) return 0.0f;

		return buff_pos_val / buff_start;
	}

	// バーの位置をYだけずらす.
	public void SetTranslateY( float y )
	{
		// Moves the thumb along its own Y axis, then clamps it so neither end leaves the track.
		m_Bar.transform.Translate( 0, y, 0 );

		Vector3 pos = m_Bar.transform.localPosition;
		float top    = pos.y + m_BarScaleY/2;
		float bottom = pos.y - m_BarScaleY/2;

		if( top > m_DefaultScaleY / 2 )
		{
			// Example: track 300 and thumb 100 limit the thumb centre to the range -100 to +100.
			m_Bar.transform.localPosition = new Vector3( pos.x, (m_DefaultScaleY - m_BarScaleY) / 2, pos.z ); 
		}
		else if( bottom < -m_DefaultScaleY / 2 )
		{
			m_Bar.transform.localPosition = new Vector3( pos.x, -(m_DefaultScaleY - m_BarScaleY) / 2, pos.z ); 
		}

		// タッチ判定の位置を更新.
		TouchCollisionManager.Instance.SetPosition( m_CollisionName,  m_Bar.transform.localPosition );

		// バーの端を更新.
		UpdateBarEdge();
	}

	//! バーの端を更新する.
	void UpdateBarEdge()
	{
		Vector3 pos = m_Bar.transform.localPosition;
		float top    = pos.y + m_BarScaleY/2;
		float bottom = pos.y - m_BarScaleY/2;

		// Example: thumb centre 0 and height 100 put Bar_up at 53 and Bar_down at -53.
		m_BarUp.transform.localPosition   = new Vector3( pos.x, top    + BAR_EDGE_SIZE, pos.z );
		m_BarDown.transform.localPosition = new Vector3( pos.x, bottom - BAR_EDGE_SIZE, pos.z );
	}

	//! スケールⅩをセット.
	public void SetScaleX( float scale )
	{
		// サイズ指定.
		transform.localScale = new Vector3( m_BarSize.x * scale, m_BarSize.y, 1.0f );
	}

}
