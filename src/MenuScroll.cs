/*
 * Scrolls a list of menu items vertically by moving a dedicated orthographic camera over them
 * instead of moving the items. Create builds that camera, a scroll bar from a prefab and a touch
 * rectangle registered with TouchCollisionManager. SetScrollHeight then supplies the content
 * height, derives the lowest camera position and places the camera through InitScroll.
 * UpdateScroll runs each frame, either from the owner or from Update when auto update is on. Bar
 * drags map the bar position onto the camera. Area drags set a speed that is damped and then
 * clamped or eased back at the ends, and a release on an item without sliding is reported as a
 * tap. Because only the camera moves, item touch collisions are shifted by the scroll offset after
 * each move.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuScroll : MonoBehaviour {

	/// <summary>
	/// Seconds a touch must stay within the slide threshold before IsLongPress reports true;
	/// compared against m_PressSec.
	/// </summary>
	public static readonly float PRESS_SEC = 1.0f;


	private GameObject		m_ItemRoot;
	private MenuScrollBar	m_ScrollBar;
	private GameObject		m_ListCamera = null;
	/// <summary>
	/// Camera Y range: start is the top position; end is the lowest, derived as start minus the
	/// part of the content that does not fit in the view.
	/// </summary>
	private float			m_ListCameraStartPosY;
	private float			m_ListCameraEndPosY;
	private float			m_ListCameraSizeH;
	/// <summary>
	/// Current camera Y clamped to the start/end range; used to place the scroll bar even while the
	/// camera is overscrolled.
	/// </summary>
	private float			m_ListViewPosY;
	private float			m_ListSizeH;
	private bool			m_IsScrollEnable = true;

	/// <summary>
	/// Ring buffer of the last 10 per-frame drag deltas, read on release to derive the fling speed.
	/// </summary>
	private float[]			m_ScrollYArray = new float[10];
	
	/// <summary>
	/// Index of the item pressed in the current touch, or -1 for none; in named-collision mode it
	/// is the position in m_UseCollisionList's enumeration order.
	/// </summary>
	private int				m_TouchItemIdx = -1;
	
	private Vector2			m_Old;
	private Vector2			m_Start;
	private bool			m_isTouchStart = false;
	private float			m_ScrollSpeed = 0.0f;
	private int				m_ScrollYArrayIdx = 0;
	private MenuPlaneBase	m_TouchSprite = null;

	private string			m_CollisionName;
	/// <summary>
	/// Time accumulated during Moved frames while the touch has not become a slide; -1 marks a
	/// slide so the long press cannot fire for that touch.
	/// </summary>
	private float			m_PressSec = 0.0f;

	private int				m_Layer;

	private float			m_CameraScrollStartPosY;
	/// <summary>
	/// Initial offset from the start position that InitScroll applies when scrolling is enabled.
	/// </summary>
	private float			m_CameraScrollStartOfsY;

	private bool			m_IsAutoUpdate = false;

	/// <summary>
	/// Scroll bar height override; 0 means the viewport height is used.
	/// </summary>
	private float			m_ScrollBarSize = 0.0f;
	/// <summary>
	/// When true, overscroll past either end eases back over several frames instead of being
	/// clamped at once.
	/// </summary>
	private bool			m_IsEdgeMove = false;

	private bool			m_isBarTouchStart = false;
	private Vector2			m_BarTouchLastPos;
	/// <summary>
	/// Vertical distance from the bar position to the finger at grab time; the bar only follows
	/// once the finger passes that grab point.
	/// </summary>
	private float			m_BarTouchOffset;
	
	/// <summary>
	/// Named touch collisions and their unscrolled positions; a non-empty list switches item hit
	/// tests from MenuPlaneBase children to these names.
	/// </summary>
	private Dictionary<string, Vector2>	m_UseCollisionList = new Dictionary<string, Vector2>();
	private bool						m_UseCollisionName = false;

	/// <summary>
	/// The rate multiplies drag deltas into speed; speeds below the minimum snap to zero.
	/// </summary>
	private float			m_ScrollSpeedRate = 1.0f;
	private float			m_ScrollSpeedMin = 0.01f;

	public void SetAutoUpdate(bool flag)
	{
		m_IsAutoUpdate = flag;
	}
	public void SetScrollEnable(bool flag)
	{
		m_IsScrollEnable = flag;
	}

	/// <summary>
	/// Must run once before the other methods, since most of them dereference the camera and scroll
	/// bar created here; the bar stays hidden until SetScrollHeight finds content taller than the
	/// view.
	/// </summary>
	public void Create( int layer,
						float scroll_ofs,
						Vector2 ofs,
						Vector2 size,
						bool edgeMove = false,
						string name = "",
						float bar_bg_height = 0.0f )
	{
		m_IsEdgeMove = edgeMove;
		GameObject cameraObject = new GameObject("ScrollMenu1Camera" );
		cameraObject.transform.parent = this.transform;
		cameraObject.AddComponent<Camera>();
		m_ListCamera = cameraObject;

		// Built from the name and the rectangle so several scroll areas get distinct collision
		// names, e.g. name "A", ofs (0,10), size (400,300) gives "scroll_areaA010400300".
		m_CollisionName = "scroll_area" + name + ofs.x.ToString() + ofs.y.ToString() + size.x.ToString() + size.y.ToString();

		string path = StringTable.Instance.GetBuiltInFilePath( "prefab/menu/ScrollBar Prefab" );
		m_ScrollBar = ( Instantiate( Resources.Load( path ) ) as GameObject ).GetComponent<MenuScrollBar>();
		m_ScrollBar.transform.parent = this.transform;
		m_ScrollBar.SetCollisionName( "ScrollBar_Col_" + name );
		m_ScrollBarSize = bar_bg_height;
		if( bar_bg_height != 0.0f )
		{
			m_ScrollBar.SetDefaultHeight( bar_bg_height );
		}
		else
		{
			m_ScrollBar.SetDefaultHeight( size.y );
		}
		m_ScrollBar.SetRenderEnable( false, false );
		
		// The layer must be stored before SetCameraSetting, because SetCamera turns it into the
		// culling mask.
		m_Layer = layer;
		SetCameraSetting( scroll_ofs, ofs, size );
	}

	public void SetCameraSetting( float scroll_ofs,
								  Vector2 ofs,
								  Vector2 size )
	{
		SetCamera( ofs, size );
		m_CameraScrollStartOfsY = scroll_ofs;

		// Example: start 10, content 1000, view 300 gives end 10 - 700 = -690. Until
		// SetScrollHeight runs, this uses whatever content height is already stored.
		m_ListCameraEndPosY = m_ListCameraStartPosY - (m_ListSizeH-m_ListCameraSizeH);
		
		m_ListViewPosY = m_ListCameraStartPosY;

		SetScrollBarOfsSize( ofs, new Vector2(1.7f,1.0f) );

		CreateCollisionRect(ofs, size);
	}

	/// <summary>
	/// Same as the other overload, but afterwards replaces the viewport rect's normalized y with
	/// cam_ofs.y; cam_ofs.x is not used.
	/// </summary>
	public void SetCameraSetting( float scroll_ofs,
								  Vector2 ofs,
								  Vector2 size,
								  Vector2 cam_ofs )
	{
		SetCamera( ofs, size );

		Camera camera = m_ListCamera.GetComponent<Camera> ();
		Rect CamRect = camera.rect;
		CamRect.y = cam_ofs.y;
		camera.rect = CamRect;
		
		m_CameraScrollStartOfsY = scroll_ofs;

		m_ListCameraEndPosY = m_ListCameraStartPosY - (m_ListSizeH-m_ListCameraSizeH);
		
		m_ListViewPosY = m_ListCameraStartPosY;

		SetScrollBarOfsSize( ofs, new Vector2(1.7f,1.0f) );

		CreateCollisionRect(ofs, size);
	}

	/// <summary>
	/// Converts a rectangle given in a 1136x639 layout, with ofs measured from the screen centre,
	/// into a normalized viewport rect. Example: ofs (0,0) and size (568,319.5) give width and
	/// height 0.5 at x = y = 0.25.
	/// </summary>
	public void SetCamera( Vector2 ofs, Vector2 size )
	{
		Camera camera					= m_ListCamera.GetComponent<Camera>();
		camera.clearFlags				= CameraClearFlags.Nothing;
		camera.cullingMask				= 1 << m_Layer;
		camera.orthographic				= true;
		camera.orthographicSize			= 319.0f;
		camera.nearClipPlane			= -1000;
		camera.useOcclusionCulling		= false;
		
		float offsetX = ofs.x;
		float offsetY = ofs.y;
		float sizeX = size.x;
		float sizeY = size.y;
		
		float AspectRate = 0.5625f;
		float ScreenAspectRate = (float)Screen.height/Screen.width;

		Rect CamRect = camera.rect;
		float ofsWidth = offsetX / 1136.0f;
		float ofsHeight = offsetY / 639.0f;
		float camWidth = sizeX / 1136.0f;
		float camHeight = sizeY / 639.0f;
		
		// On screens wider than 16:9 (height/width below 0.5625), horizontal values shrink by the
		// ratio; a 2:1 screen scales them by 0.5/0.5625 ≈ 0.889.
		if( ScreenAspectRate < AspectRate )
		{
			ofsWidth *= ScreenAspectRate/AspectRate;
			camWidth *= ScreenAspectRate/AspectRate;
		}
		
		CamRect.x		= ofsWidth + ((1.0f-camWidth)/2.0f);
		CamRect.y		= ofsHeight + ((1.0f-camHeight)/2.0f);
		CamRect.width	= camWidth;
		CamRect.height	= camHeight;
		camera.rect		= CamRect;
		
		// Half the rect height, so one world unit matches one layout unit vertically and the
		// camera height equals sizeY.
		camera.orthographicSize	= sizeY/2;
		
		m_ListCameraStartPosY	= offsetY;
		m_ListCameraSizeH		= camera.orthographicSize * 2;
		
		Vector3 CamPos;
		CamPos.x = 0.0f;
		CamPos.y = offsetY;
		CamPos.z = 0.0f;
		m_ListCamera.transform.localPosition = CamPos;
		
		// The bar height is reapplied because the viewport may have changed.
		if( m_ScrollBarSize != 0.0f )
		{
			m_ScrollBar.SetDefaultHeight( m_ScrollBarSize );
		}
		else
		{
			m_ScrollBar.SetDefaultHeight( size.y );
		}
	}

	public void CreateCollisionRect(Vector2 ofs, Vector2 size)
	{
		TouchCollisionManager instance = TouchCollisionManager.Instance;
		
		// Removing first lets repeated calls replace the rectangle registered under the same name.
		instance.Remove(m_CollisionName);
		
		instance.CreateCollisionRect(m_CollisionName, ofs, size);
	}
	public void SetScrollBarOfsSize( Vector2 ofs, Vector2 size )
	{
		m_ScrollBar.SetOfsSize( ofs, size );
	}

	public void SetCameraDepth(int depth)
	{
		Camera camera = m_ListCamera.GetComponent<Camera>();

		camera.depth = depth;
	}
	public void SetScrollBarPosZ( float z )
	{
		m_ScrollBar.transform.localPosition = new Vector3(	m_ScrollBar.transform.localPosition.x,
															m_ScrollBar.transform.localPosition.y,
															z );
	}
	public void SetScrollBarPos( Vector3 pos )
	{
		m_ScrollBar.transform.localPosition = pos;
	}

	/// <summary>
	/// Sets the content height, recomputes the end position and enables scrolling only when the
	/// content is taller than the view, then repositions the camera through InitScroll.
	/// </summary>
	public void SetScrollHeight(GameObject item_root, float h)
	{
		m_ListSizeH = h;
		
		m_ListCameraEndPosY = m_ListCameraStartPosY - (m_ListSizeH-m_ListCameraSizeH);

		m_ScrollBar.SetBarScale( m_ListCameraSizeH, m_ListSizeH );

		if( m_ListSizeH <= m_ListCameraSizeH )
		{
			m_ListSizeH = m_ListCameraSizeH;
			m_ScrollBar.SetRenderEnable( false, false );
			SetScrollEnable( false );
		}
		else
		{
			m_ScrollBar.SetRenderEnable( true, false );
			SetScrollEnable( true );
		}
		// Keeps the initial offset from starting below the end, e.g. start 10, end -690, ofs -800
		// gives 10-800 = -790, so ofs becomes -700.
		if( m_CameraScrollStartOfsY + m_ListCameraStartPosY < m_ListCameraEndPosY )
		{
			m_CameraScrollStartOfsY = m_ListCameraEndPosY - m_ListCameraStartPosY;
		}

		InitScroll( item_root );
	}

	public void SetDefaultScrollSpeedParam()
	{
		m_ScrollSpeedRate = 1.0f;
		m_ScrollSpeedMin = 0.01f;
	}
	public void SetScrollSpeedParam( float rate, float min )
	{
		m_ScrollSpeedRate = rate;
		m_ScrollSpeedMin = min;
	}
	
	/// <summary>
	/// Sends the bar a fraction that is 0 at the start and 1 at the end, e.g. view -340, start 10,
	/// content 1000, view height 300 gives -350 / -700 = 0.5.
	/// </summary>
	private void SetScrollBarPos()
	{
		if( m_ListSizeH > m_ListCameraSizeH )
		{
			float ratePos = m_ListSizeH-m_ListCameraSizeH;
			
			float fObjectDiff_y = m_ListViewPosY  - m_ListCameraStartPosY;
			float fCameraDiff_y = fObjectDiff_y / -ratePos;

			m_ScrollBar.UpdateTranslate( new Vector3( 0.0f, fCameraDiff_y, 0 ) );
		}
	}
	/// <summary>
	/// Linear map from the bar's value, where 1 is the start and 0 is the end, e.g. 0.25 with start
	/// 10 and end -690 gives 700*0.25 - 690 = -515.
	/// </summary>
	private void BarPosToCameraPos()
	{
		float barPos = m_ScrollBar.GetBarPos();

		float camPosY = ( m_ListCameraStartPosY - m_ListCameraEndPosY ) * barPos + m_ListCameraEndPosY;

		m_ListCamera.transform.localPosition = new Vector3( 0, camPosY, 0 );
	}


	// 長押し判定
	public bool IsLongPress()
	{
		// Reporting clears the touch start and the timer, so a long press fires once and the next
		// UpdateScroll waits for a new Began.
		if( m_PressSec >= PRESS_SEC )
		{
			m_isTouchStart = false;
			m_PressSec = 0.0f;
			return true;
		}

		return false;
	}
	//ドラッグ中判定
	private bool IsSlide()
	{
		if( !m_IsScrollEnable )
		{
			return false;
		}
		
		float rate = 1.0f;
		// Only vertical travel counts; squares are compared to avoid a square root, e.g. 20 units
		// gives 400 < 900, which is not a slide.
		float dis = Mathf.Pow(m_Old.y - m_Start.y, 2);
		
		if(dis < Mathf.Pow(30*rate, 2))
		{
			return false;
		}
		return true;
	}

	// 大判などを押下してるかを判定する
	private bool IsItemTouch()
	{
		// True while the collision of the pressed item, found by name or by sprite, still reports
		// a touch.
		if( m_TouchItemIdx != -1 )
		{
			if( ( m_UseCollisionName ) )
			{
				TouchScreen.TouchState touchState = TouchCollisionManager.Instance.GetCollisionState( GetCollisionIndexName(m_TouchItemIdx));
				if( touchState != TouchScreen.TouchState.None )
				{
					return true;
				}
			}
			else if( m_TouchSprite != null )
			{
				TouchScreen.TouchState touchState = m_TouchSprite.GetCollisionState();
				if( touchState != TouchScreen.TouchState.None )
				{
					return true;
				}
			}
		}
		return false;	
	}

	public TouchScreen.TouchState GetTouchState()
	{
		return TouchCollisionManager.Instance.GetCollisionState( m_CollisionName );
	}

	/// <summary>
	/// Returns true only on the frame the finger lifts after pressing an item without sliding; the
	/// touched item can then be read with GetTouchItemIdx or GetTouchSprite.
	/// </summary>
	public bool UpdateScroll( bool se_flg = true )
	{
		GameObject objItemRoot = m_ItemRoot;
		bool isTap = false;
		bool isScroll = false;

		
		if( m_IsScrollEnable &&
			m_ScrollBar.gameObject.activeSelf )
		{
			// The bar grab is checked first; the finger-to-bar offset is recorded, any fling is
			// stopped and the bar is widened while held.
			if( !m_isBarTouchStart &&
				m_ScrollBar.IsTouchStart() )
			{
				m_BarTouchLastPos = TouchScreen.Instance.GetTouchPos(0);
				m_ScrollSpeed = 0.0f;
				m_isBarTouchStart = true;
				float barPosY = m_ScrollBar.GetBarPositionY();
				m_BarTouchOffset = m_BarTouchLastPos.y - barPosY;

				m_ScrollBar.SetScaleX(1.25f);
			}
			
			if( m_isBarTouchStart )
			{
				if( TouchScreen.Instance.GetTouchState(0)!= TouchScreen.TouchState.None )
				{
					Vector2 nowPos = TouchScreen.Instance.GetTouchPos(0);
					Vector2 diff = nowPos - m_BarTouchLastPos;

					float barPosY = m_ScrollBar.GetBarPositionY();
					// The bar moves by the finger delta only when the finger is beyond the grab
					// point in the direction of motion, so it does not run ahead of the finger.
					if( diff.y < 0.0f )
					{
						if( barPosY + m_BarTouchOffset > nowPos.y )
						{
							m_ScrollBar.SetTranslateY( diff.y );
						}
					}
					else if( diff.y > 0.0f )
					{
						if( barPosY + m_BarTouchOffset < nowPos.y )
						{
							m_ScrollBar.SetTranslateY( diff.y );
						}
					}

					BarPosToCameraPos();
					m_BarTouchLastPos = nowPos;
				}
				else
				{
					m_ScrollBar.SetScaleX(1.0f);
					m_isBarTouchStart = false;
				}							
				UpdateChildCollision(objItemRoot);

				// While the bar is dragged, the method returns early and skips area touches,
				// damping, clamping and bar placement.
				return isTap;
			}
		}

		
		TouchScreen.TouchState touchState = GetTouchState();	

		if( m_isTouchStart==false )
		{
			// A touch starts only on Began inside this area's rectangle; the pressed item is
			// resolved once, at that moment.
			if( touchState == TouchScreen.TouchState.Began )
			{
				m_Start = new Vector2( TouchScreen.Instance.GetTouchPos( 0 ).x, TouchScreen.Instance.GetTouchPos( 0 ).y );
				m_Old = m_Start;
				m_isTouchStart = true;
				m_CameraScrollStartPosY = m_ListCamera.transform.localPosition.y;
				m_TouchItemIdx = -1;
				m_PressSec = 0.0f;
				
				if (objItemRoot != null)
				{
					int idx = 0;
					if(	m_UseCollisionName )
					{
						TouchCollisionManager collisionManager = TouchCollisionManager.Instance;
						foreach( KeyValuePair<string, Vector2> pair in m_UseCollisionList )
						{
							if( collisionManager.GetCollisionState(pair.Key) == TouchScreen.TouchState.Began )
							{
								m_TouchItemIdx = idx;
								
								break;
							}
							idx++;
						}
					}
					else
					{
						// Each child and then its direct children are checked; idx counts only
						// children that have a collision on themselves or a direct child, so it
						// follows the order of touchable items.
						foreach (Transform child in objItemRoot.transform)
						{
							GameObject childObj = child.gameObject;
							
							MenuPlaneBase menu = childObj.GetComponent<MenuPlaneBase> ();
							if( menu != null )
							{
								bool isCreatedCollision = false;
								if( menu.IsCreatedCollision() )
								{
									isCreatedCollision = true;
								}
								
								if( menu.GetCollisionState() == TouchScreen.TouchState.Began )
								{
									m_TouchItemIdx = idx;
									m_TouchSprite = menu;
									break;
								}
								
								bool isChildTouched = false;

								foreach (Transform chchild in child.transform)
								{
									GameObject chchildObj = chchild.gameObject;
									
									MenuPlaneBase sort_list = chchildObj.GetComponent<MenuPlaneBase> ();
									if( sort_list != null )
									{
										if( sort_list.IsCreatedCollision() )
										{
											isCreatedCollision = true;
										}
										if( sort_list.GetCollisionState() == TouchScreen.TouchState.Began )
										{
											m_TouchItemIdx = idx;
											m_TouchSprite = sort_list;
											isChildTouched = true;
											break;
										}
									}
								}
								if( isChildTouched ){
									break;
								}	
								
								if( isCreatedCollision )
								{
									idx++;
								}
							}
						}
					}
				}
			}
		}
		else
		{
			if( TouchScreen.Instance.GetTouchCount() > 0 )
			{
				TouchScreen.TouchState sstate = TouchScreen.Instance.GetTouchState(0);
				if(sstate == TouchScreen.TouchState.Moved )
				{
					if( !IsItemTouch() )
					{
						ResetTouchItem();
					}

					isScroll = true;
					
					float touchX = TouchScreen.Instance.GetTouchPos( 0 ).x;
					float touchY = TouchScreen.Instance.GetTouchPos( 0 ).y;
					
					// Negated so the camera moves opposite to the finger and the content follows
					// it; the speed is the latest frame delta.
					float def = -(touchY - m_Old.y);

					m_ScrollSpeed = def*m_ScrollSpeedRate;
					
					m_Old = new Vector2( touchX, touchY );
					
					// The timer grows only before the touch becomes a slide; -1 stops it until the
					// touch ends.
					if(IsSlide() == false)
					{
						if(m_PressSec >= 0.0f)
						{
							m_PressSec += Time.deltaTime;
						}
					}
					else
					{
						m_PressSec = -1.0f;
					}

					m_ScrollYArray[m_ScrollYArrayIdx] = def;
					m_ScrollYArrayIdx++;
					if( m_ScrollYArrayIdx >= 10 )
					{
						m_ScrollYArrayIdx = 0;
					}
				}
				else if(sstate == TouchScreen.TouchState.Ended)
				{
					m_PressSec = 0.0f;

					// Fling speed is the mean of up to three newest deltas, stopping at the first
					// sign change; e.g. newest 12, then 8, then -3 gives 12, because the second
					// step compares 8 with -3. Indexes wrap, so index 1 reads slots 0 and 9.
					float spd = 0;
					int c = 0;
					for(int i = 0; i < 3; i++)
					{
						int idx1 = m_ScrollYArrayIdx - (1 + i);
						int idx2 = m_ScrollYArrayIdx - (2 + i);
						if(idx1 < 0)
						{
							idx1 += 10;
						}
						if(idx2 < 0)
						{
							idx2 += 10;
						}

						if((m_ScrollYArray[idx1] > 0 && m_ScrollYArray[idx2] < 0) || (m_ScrollYArray[idx1] < 0 && m_ScrollYArray[idx2] > 0))
						{
							break;
						}

						spd += m_ScrollYArray[idx1];
						c++;
					}
					if(c != 0)
					{
						spd /= c;
					}

					m_ScrollSpeed = spd*m_ScrollSpeedRate;
				}
			}
			else
			{
				// No touches remain, so the touch is over; it is a tap only if an item was pressed
				// and travel stayed under the slide threshold.
				m_isTouchStart = false;
				m_PressSec = 0.0f;
				if ( (m_TouchItemIdx != -1) && !IsSlide() )
				{
					isTap = true;
				}
			}
		}
		
		// Dropping the pressed item on any slide is what cancels an item press when the list is
		// dragged.
		if ( (!isTap && !m_isTouchStart) || IsSlide() )
		{
			ResetTouchItem();
		}

		if( m_IsScrollEnable )
		{
			if (m_ScrollSpeed != 0)
			{

				// Beyond either end the speed is cut to 20% per frame, giving resistance while
				// overscrolled.
				if( m_ListCamera.transform.localPosition.y > m_ListCameraStartPosY )
				{
					m_ScrollSpeed *= 0.2f;
				}
				if( m_ListCamera.transform.localPosition.y < m_ListCameraEndPosY)
				{
					m_ScrollSpeed *= 0.2f;
				}
				
				if (Mathf.Abs(m_ScrollSpeed) < m_ScrollSpeedMin )
				{
					m_ScrollSpeed = 0.0f;
				}
				
				m_ListCamera.transform.Translate(new Vector3(0, m_ScrollSpeed, 0));
				
				UpdateChildCollision(objItemRoot);
			}
			
			m_ListViewPosY = m_ListCamera.transform.localPosition.y;
			
			if(m_IsEdgeMove) //エッジムーブ
			{
				bool hit = false;
				
				// Eases back when the finger is not moving this frame: a third of the overshoot
				// per frame, at least 7, e.g. 30 gives 10 and 12 gives 7, then it snaps to the
				// limit.
				if( m_ListViewPosY > m_ListCameraStartPosY ) //開始表示位置より上に行ってるか
				{
					if(isScroll == false)
					{
						hit = true;
						float s = (m_ListViewPosY - m_ListCameraStartPosY)/3.0f;
						if(s < 7)
						{
							s = 7;
						}
						
						m_ListCamera.transform.Translate(new Vector3(0, -s, 0));
						if(m_ListCamera.transform.localPosition.y <= m_ListCameraStartPosY)
						{
							m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraStartPosY, 0);
						}
					}
					// The view position is held at the limit even while the camera is still
					// overscrolled, so the bar stays in range.
					m_ListViewPosY = m_ListCameraStartPosY;
				}
				
				if( m_ListViewPosY < m_ListCameraEndPosY )
				{
					if(isScroll == false)
					{
						hit = true;
						float s = (m_ListCameraEndPosY - m_ListViewPosY)/3.0f;
						if(s < 7)
						{
							s = 7;
						}
						
						m_ListCamera.transform.Translate(new Vector3(0, s, 0));
						if(m_ListCamera.transform.localPosition.y >= m_ListCameraEndPosY)
						{
							m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraEndPosY, 0);
						}
					}
					m_ListViewPosY = m_ListCameraEndPosY;
				}
				
				if(hit == true)
				{
					UpdateChildCollision(m_ItemRoot);
				}
			}
			else
			{
				if( m_ListViewPosY > m_ListCameraStartPosY )
				{
					m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraStartPosY, 0);
					m_ListViewPosY = m_ListCameraStartPosY;
				}
				
				if( m_ListViewPosY < m_ListCameraEndPosY )
				{
					m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraEndPosY, 0);
					m_ListViewPosY = m_ListCameraEndPosY;
				}
			}
			
			// Friction of 10% per frame, e.g. 20, 18, 16.2, until the speed falls below the
			// minimum.
			m_ScrollSpeed *= 0.9f;
		}
		
		SetScrollBarPos();	
		return isTap;
	}
	
	/// <summary>
	/// Places the camera at the start plus the initial offset, or at the start when scrolling is
	/// disabled, stores the item root and shifts collisions to match.
	/// </summary>
	public void InitScroll(GameObject item_root)
	{
		if( m_IsScrollEnable )
		{
			m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraStartPosY + m_CameraScrollStartOfsY, 0);
		}
		else
		{
			m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraStartPosY, 0);
		}
		if( item_root != null )
		{
			m_ItemRoot = item_root;
			UpdateChildCollision(item_root);
		}
		
		m_ListViewPosY = m_ListCamera.transform.localPosition.y;
		SetScrollBarPos();
	}
	public void ResetScroll(bool camera_pos_reset = true)
	{
		ClearScrollSpeed();
		if( camera_pos_reset )
		{
			m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraStartPosY, 0);
		}
	}
	public void ClearScrollSpeed()
	{
		m_ScrollSpeed = 0.0f;
	}

	/// <summary>
	/// 0 at the top and negative when scrolled down.
	/// </summary>
	public float GetScrollOffset()
	{
		return m_ListCamera.transform.localPosition.y - m_ListCameraStartPosY;
	}
	/// <summary>
	/// Clamps to the range, e.g. posY 50 with start 10 leaves the camera at 10.
	/// </summary>
	public void SetScrollOffset( float posY )
	{
		Vector3 pos = m_ListCamera.transform.localPosition;
		pos.y = m_ListCameraStartPosY + posY;
		if( pos.y > m_ListCameraStartPosY )
		{
			pos.y = m_ListCameraStartPosY;
		}
		if( pos.y < m_ListCameraEndPosY )
		{
			pos.y = m_ListCameraEndPosY;
		} 
		m_ListCamera.transform.localPosition = pos;
	}
	public float GetCameraEndPosY()
	{
		return m_ListCameraEndPosY;
	}

	public int GetTouchItemIdx()
	{
		return m_TouchItemIdx;
	}
	public string GetTouchItemName()
	{
		if( m_TouchSprite != null )
		{
			return m_TouchSprite.GetCollisionName();
		}

		return string.Empty;
	}
	public MenuPlaneBase GetTouchSprite()
	{
		return m_TouchSprite;
	}
	
	public void RenderEnable( bool flag )
	{
		RenderEnableScrollBar( flag );
		m_ItemRoot.SetActive(flag);
	}
	public void RenderEnableScrollBar( bool flag )
	{
		m_ScrollBar.gameObject.SetActive(flag);
	}
	public void SetLayerScrollBar( int layer )
	{
		m_ScrollBar.SetLayer ( layer );
	}
	
	// Use this for initialization
	void Awake () {
	}
	
	void Start () {
	}

	void Update () {
		if( m_IsAutoUpdate )
		{
			UpdateScroll();
		}
	}

	/// <summary>
	/// m_CollisionName is null if Create never ran, so the check skips the removal.
	/// </summary>
	void OnDestroy ()
	{
		TouchCollisionManager instance = TouchCollisionManager.Instance;
		if( instance != null && m_CollisionName != null )
		{
			instance.Remove( m_CollisionName );
		}
	}



	public bool IsScrollEnable()
	{
		return m_IsScrollEnable;
	}
	
	public float GetScrollUpperOffset()
	{
		float offsetY = Mathf.Abs( m_ListCameraStartPosY - m_ListCamera.transform.localPosition.y );
		
		return offsetY;
	}
	
	public float GetScrollLowerOffset()
	{
		float offsetY =	Mathf.Abs( m_ListCameraEndPosY - m_ListCamera.transform.localPosition.y );
		
		return offsetY;
	}
	
	/// <summary>
	/// Returns the absolute end position, not a distance from the start.
	/// </summary>
	public float GetScrollEndOffset()
	{
		float offsetY = m_ListCameraEndPosY;
		return offsetY;
	}

	
	/// <summary>
	/// Dictionary.Add throws on a duplicate name.
	/// </summary>
	public void AddCollisionList( string name, Vector2 pos )
	{
		m_UseCollisionName = true;
		m_UseCollisionList.Add( name, pos );
	}

	public void ClearCollisionList()
	{
		m_UseCollisionName = false;
		m_UseCollisionList.Clear();
	}

	public void SetCollisionPos( string name, Vector2 pos )
	{
		if( m_UseCollisionList.ContainsKey( name ) )
		{
			m_UseCollisionList[ name ] = pos;
		}
	}

	/// <summary>
	/// Walks the enumeration to the given position; returns null when the index is out of range.
	/// </summary>
	public string GetCollisionIndexName( int index )
	{
		int idx = 0;
		foreach( KeyValuePair<string, Vector2> pair in m_UseCollisionList )
		{
			if( idx == index )
			{
				return pair.Key;
			}
			idx++;
		}		

		return null;
	}

	/// <summary>
	/// Moves collisions opposite to the camera: scrolling down by 100 gives off = 100, so each
	/// collision rises by 100 to stay under its drawn item.
	/// </summary>
	private void UpdateChildCollision(GameObject item_root)
	{
		if( item_root == null )
		{
			return;
		}

		if(	m_UseCollisionName )
		{
			TouchCollisionManager collisionManager = TouchCollisionManager.Instance;
			float off = -GetScrollOffset();
			foreach( KeyValuePair<string, Vector2> pair in m_UseCollisionList )
			{
				Vector2 pos = pair.Value;
				collisionManager.SetGlobalPosition( pair.Key, new Vector2( pos.x, pos.y + off ));
			}
		}
		else
		{
			foreach (Transform child in item_root.transform)
			{
				GameObject childObj = child.gameObject;
				
				float off = -GetScrollOffset();
				SetCollisionOffsetRecursively( childObj, off, childObj.transform.localScale.y);
		    }
		}
	}

	/// <summary>
	/// Divides the offset by the parent's Y scale (for top-level children, their own scale), e.g.
	/// scale 2 and offset 100 give 50.
	/// </summary>
	private void SetCollisionOffsetRecursively(GameObject obj, float offset, float parent_scale_y)
	{
		if( obj == null )
		{
			return;
		}

		MenuPlaneBase child_sprite = obj.GetComponent<MenuPlaneBase>();
		if(child_sprite != null)
		{
			child_sprite.SetCollisionPosOffset(new Vector2(0, 1.0f/parent_scale_y * offset));
		}
		
		foreach(Transform grand_child in obj.transform)
		{
			if( grand_child != null )
			{
				SetCollisionOffsetRecursively(grand_child.gameObject, offset, obj.transform.localScale.y);
			}
		}
	}

	public void UpdateCollision()
	{
		UpdateChildCollision( m_ItemRoot );
	}

	/// <summary>
	/// A slide forces the pressed collision back to None; the pressed item is forgotten once its
	/// state reads None or its name is no longer found.
	/// </summary>
	private void ResetTouchItem()
	{
		if( m_UseCollisionName )
		{
			if( m_TouchItemIdx != -1 )
			{
				TouchCollisionManager.CollisionInfo collisionInfo = TouchCollisionManager.Instance.GetCollisionInfo( GetCollisionIndexName(m_TouchItemIdx) );
				if( IsSlide() && collisionInfo != null )
				{
					collisionInfo.state = TouchScreen.TouchState.None;
				}

				if( collisionInfo == null || collisionInfo.state == TouchScreen.TouchState.None )
				{
					m_TouchItemIdx = -1;
				}
			}
		}
		else if(m_TouchSprite != null )
		{
			if( IsSlide() )
			{
				m_TouchSprite.ResetTouchState();
			}
			
			if( m_TouchSprite.GetCollisionState() == TouchScreen.TouchState.None )
			{
				m_TouchSprite = null;
				m_TouchItemIdx = -1;
			}
		}
	}
}
