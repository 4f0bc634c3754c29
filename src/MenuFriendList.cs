/*
 * Shows one friend's name on a button and passes that friend's id to a registered callback when
 * the button is pressed. Pointer and drag events record whether the touch moved past a distance
 * threshold since the drag began. A press after such a move does not call the callback. Callers
 * should set the info, name and callback before a press can arrive.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuFriendList : MonoBehaviour,
IPointerDownHandler, // タッチした画面上の場所が伝わる
IBeginDragHandler,   // ドラッグを始めたときに伝わる
IDragHandler,        // ドラッグしたときに伝わる
IEndDragHandler      // ドラッグが終わったときに伝わる
{
	public delegate void Callback( string friend_id ) ;

	[SerializeField] private CanvasDummyButton m_NameButton = null;
	private FriendListInfo m_FriendListInfo;
	/// <summary>
	/// Starts at the interval, so the first Update resets it to zero.
	/// </summary>
	private float m_FriendListUpdateCnt = UPDATE_FRIENDLIST_INTERVAL;
	private const float UPDATE_FRIENDLIST_INTERVAL = 10.0f;                  // 10秒ごとの更新間隔

	// プレイヤーの顔画像
	private Dictionary<string, Sprite> m_SpriteCache;

	[SerializeField]
	private Font m_NameFont = null;

	// タッチ関係の情報

	// Moveを判定するしきい値
	private const float PRESS_MOVE_SQR_RADIUS = 800.0f ;

	private bool m_MoveInput = false ;		// 指が動いたので、ボタンが有効でなくなる。
	private bool m_PressNow = false ;		// 押しているかどうか
	private bool m_DragNow = false ;		// ドラッグしているかどうか

	// ドラッグ開始位置
	Vector2 m_DragStartPos = Vector2.zero ;

	// 名前ボタン押したときのコールバック
	protected Callback m_CallbackProc;

	// Function
	public void SetFriendListInfo( FriendListInfo friend )
	{
		m_FriendListInfo = friend;
	}
	
	public void SetNameText( string name )
	{
		m_NameButton.Instantiate();
		m_NameButton.m_CanvasButton.SetText( name, true );
	}

	public void SetNamePressProc( Callback proc )
	{
		m_CallbackProc = proc ;
	}

	//! 押した時
	public void PressNameButton( GameObject obj, PointerEventData eventdata )
	{
		// The callback fires only when one is registered and the touch has not moved. Otherwise
		// the button's one-time sound is turned off.
		if( m_CallbackProc != null && m_MoveInput == false )
		{
			// Needs SetFriendListInfo to have been called first.
			m_CallbackProc( m_FriendListInfo.m_Id );
		}
		else
		{
			// 無効に
			obj.GetComponent<EventButtonScale>().SetNotPlayOnceSE() ;
		}
	}

	// 押したときに呼ばれる
	public void OnPointerDown( PointerEventData event_data )
	{
		// Each new press clears the moved flag from the previous touch.
		m_MoveInput = false ;
	}

	// ドラッグを始めたときに呼ばれる
	public void OnBeginDrag( PointerEventData event_data )
	{
		// Input.GetTouch(0)はタッチした画面上の場所
		m_DragStartPos = Input.GetTouch( 0 ).position ;

		// Converted so that start and end are measured in the same space as the threshold.
		m_DragStartPos = CPositionConvert.ConvertRealToVirtualScreen( m_DragStartPos );

		m_MoveInput = false ;

		m_DragNow = true;
	}

	// ドラッグが終わったときに呼ばれる
	public void OnEndDrag( PointerEventData event_data )
	{
		m_DragNow = false ;
	}

	// ドラッグしたときに呼ばれる
	public void OnDrag( PointerEventData event_data )
	{
		if( m_MoveInput == false )
		{
			Vector2 end_pos = Vector2.zero;
			// Input.GetTouch(0)はタッチした画面上の場所
			end_pos = Input.GetTouch( 0 ).position ;

			end_pos = CPositionConvert.ConvertRealToVirtualScreen( end_pos );

			// From a start of (0,0), a touch at (20,20) gives 800 and still counts as a press,
			// while (21,20) gives 841 and marks the touch as moved.
			if( ( m_DragStartPos - end_pos ).sqrMagnitude > PRESS_MOVE_SQR_RADIUS )
			{
				m_MoveInput = true ;
			}
		}
	}

	// Unity
	// Use this for initialization

	void Awake()
	{
	}

	private void Start()
	{
		m_NameButton.m_CanvasButton.SetTextFontSize( 24 ) ;
		m_NameButton.SetFont( m_NameFont );
	}

	// MonoBehaviour
	// Update is called once per frame
	void Update()
	{
		// The counter adds up frame time and goes back to zero once it reaches 10 seconds.
		if (m_FriendListUpdateCnt >= UPDATE_FRIENDLIST_INTERVAL)
		{
			m_FriendListUpdateCnt = 0.0f;
		}
		else
		{
			m_FriendListUpdateCnt += Time.deltaTime;
		}
	}
}
