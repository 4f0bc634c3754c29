/*
 * Per-frame touch reader that copies up to four touches, or the left mouse button as slot 0 when
 * no finger is down, into TouchInfo slots that other code reads by index. UpdateTouch runs once a
 * frame, from Update or LateUpdate as DoLateUpdate picks: it resets every state to None, fills
 * states and positions, converts them to a centred 1136x639 space when doCalib is set, and stores
 * the start point on Began. TouchEmurate replays a tap on slot 0 over several frames and holds off
 * real input until it ends.
 */
using UnityEngine;
using System.Collections;

public class TouchScreen : MonoBehaviour
{
	/**
	 * インスタンス変数
	 */

	// ゲームオブジェクト作成時、クラスのインスタンスを格納するためのメソッド・変数
	protected static TouchScreen instance;
	/// <summary>
	/// Caches the first TouchScreen found in the scene; with none it logs an error, returns null
	/// and searches again on the next access.
	/// </summary>
	public static TouchScreen Instance
	{
		get { 
			// もしインスタンスに値が格納されていない場合はインスタンスを探す
			if (instance == null) {
				instance = (TouchScreen)FindObjectOfType (typeof(TouchScreen));
				// それでも見つからなかった場合はエラー表示
				if (instance == null) {
					Debug.LogError ("Instance Error");
				}
			}  
			return instance; 
		}
	}

	/// <summary>
	/// Out-of-range indexes, and any slot before Start, give null; otherwise the live slot is
	/// returned, rewritten by the next update.
	/// </summary>
	public TouchInfo GetTouchInfo(int idx = 0)
	{
		if( 0 > idx || idx >= TOUCH_COUNT_MAX ) return null;
		if( m_TouchInfo[idx] == null ) return null;
		return m_TouchInfo[idx];
	}
	public TouchState GetTouchState(int idx)
	{
		if( 0 > idx || idx >= TOUCH_COUNT_MAX ) return TouchState.None;
		if( m_TouchInfo[idx] == null ) return TouchState.None;
		return m_TouchInfo[idx].state;
	}
	public Vector2 GetTouchPos(int idx)
	{
		// (-1, -1) marks no data; otherwise pixels, or base-space units when doCalib is set.
		if( 0 > idx || idx >= TOUCH_COUNT_MAX ) return new Vector2(-1, -1);
		if( m_TouchInfo[idx] == null ) return new Vector2(-1, -1);
		return m_TouchInfo[idx].pos;
	}

	// タッチの無効化
	public void SetTouchInValid(bool invalid)
	{
		// While set, UpdateTouch returns at once, so slots keep the last states instead of being
		// reset to None.
		m_IsTouchInValid = invalid;
	}






	/**
	 * クラスの内部定義
	 */
	public class TouchInfo
	{
		/// <summary>
		/// pos is the current point, last the point from this slot's previous update, start the
		/// point where it entered Began.
		/// </summary>
		public Vector2 pos;
		public Vector2 start;
		public Vector2 last;
		public TouchState state;
	}
	public enum TouchState
	{
		None,
		Began,
		Moved,
		Ended,
	}

	/**
	 * メンバ変数
	 */
	private const int TOUCH_COUNT_MAX = 4;

	// TOUCH PROC
	int m_TouchCount;
	TouchInfo[] m_TouchInfo = new TouchInfo[TOUCH_COUNT_MAX];

	// Debug Print
	public bool DEBUG_PRINT = false;
	// Dring Touch Point
	public bool DEBUG_DRAW_TOUCH_POINT = false;



	// 各デバッグ表示用
	#region Debug Draw

	// プリミティブ配列
	private const int PRIMITIVE_MAX = 10;
	private GameObject[] m_PrimitiveArray;
	private int m_PrimitiveCount;
    #endregion


	// タッチイベント処理を停止するフラグ
	public bool m_timeStop = false;

	// Dev.htmlのタッチイベントから座標を取得する場合は調整が必要になる項目が入ったフラグをONにする
	public bool doCalib = false;
    // Devのタッチイベント座標取得を停止(シミュレータからのイベント実行)フラグ
    private bool isTouchEmurating = false;

	public bool DoLateUpdate = true;

	// タッチの無効化
	bool m_IsTouchInValid = false;


	/// <summary>
	/// Slots are allocated here; until then the getters treat every index as empty.
	/// </summary>
	void Start()
	{
		for( int i = 0; i < m_TouchInfo.Length; i++ ) {
			m_TouchInfo[i] = new TouchInfo();
		}
		
		m_TouchCount = 0;
	}

	void Update()
	{
		if( !DoLateUpdate ) {
			UpdateTouch();
		}
	}

	void LateUpdate()
	{
		if( DoLateUpdate ) {
			UpdateTouch();
		}
	}

	private void UpdateTouch()
	{
		if( m_IsTouchInValid ) return;
		if (isTouchEmurating) return;

		int tcount = Input.touchCount;
		if( tcount > TOUCH_COUNT_MAX ) tcount = TOUCH_COUNT_MAX;
		m_TouchCount = tcount;
		// Reset first so any slot without input this frame reads None.
		for( int i = 0; i < TOUCH_COUNT_MAX; i++ ) {
			m_TouchInfo[i].state = TouchState.None;
		}
		TouchState mouseState = TouchState.None;
		if ( Input.GetMouseButtonDown(0) ) {
			mouseState = TouchState.Began;	// タッチ開始
		}
		else if ( Input.GetMouseButton(0) ) {
			mouseState = TouchState.Moved;	// タッチ中
		}
		// Up is tested after the other two, so a click pressed and released in one frame reads
		// Ended.
		if( Input.GetMouseButtonUp(0) ) {
			mouseState = TouchState.Ended;	// タッチ終了
		}
		
		if( mouseState != TouchState.None ) {
			// Mouse input fills slot 0 only when no finger is down.
			if( m_TouchCount == 0 ) {
				m_TouchCount = 1;
				m_TouchInfo[0].state         = mouseState;
				m_TouchInfo[0].last.x        = m_TouchInfo[0].pos.x;
				m_TouchInfo[0].last.y        = m_TouchInfo[0].pos.y;
				m_TouchInfo[0].pos.x         = Input.mousePosition.x;
				m_TouchInfo[0].pos.y         = Input.mousePosition.y;
			}
		}
		
		for( int i = 0; i < tcount; i++ ) {
			// タイプに応じPhaseで処理
			if (Input.GetTouch(i).phase == TouchPhase.Began) {
				m_TouchInfo[i].state = TouchState.Began;
			}
			else if( Input.GetTouch(i).phase == TouchPhase.Moved) {
				m_TouchInfo[i].state = TouchState.Moved;
			}
			else if( Input.GetTouch(i).phase == TouchPhase.Stationary) {
				m_TouchInfo[i].state = TouchState.Moved;
			}
			if( Input.GetTouch(i).phase == TouchPhase.Ended ) {
				m_TouchInfo[i].state = TouchState.Ended;
			}
			
			m_TouchInfo[i].last.x         = m_TouchInfo[i].pos.x;
			m_TouchInfo[i].last.y         = m_TouchInfo[i].pos.y;
			m_TouchInfo[i].pos.x          = Input.GetTouch(i).position.x;
			m_TouchInfo[i].pos.y          = Input.GetTouch(i).position.y;
		}

		// 外部環境(ブラウザ)から座標を取得する場合は調整が必要
		if( doCalib ) {
			float w = Screen.width;
			float h = Screen.height;
			
			float local_rect_x = 0.0f;	// ウィンドウ座標系内のオブジェクトの位置X
			float local_rect_y = 0.0f;	// ウィンドウ座標系内のオブジェクトの位置Y
			// The base screen's height over width (639/1136 = 0.5625). On a 1024x768
			// screen, ratio 0.75 is larger, so y is multiplied by about 1.33.
			float base_ratio = (float)SCREEN_BASE_HEIGHT/SCREEN_BASE_WIDTH;
			float ratio = (float)h/(float)w;
			for( int i = 0; i < TOUCH_COUNT_MAX; i++ ) {
				if( TouchState.None != m_TouchInfo[i].state ) {
					// 変換
					m_TouchInfo[i].pos.x = m_TouchInfo[i].pos.x	/ (float)w * SCREEN_BASE_WIDTH;
					m_TouchInfo[i].pos.y = m_TouchInfo[i].pos.y / (float)h * SCREEN_BASE_HEIGHT;
					
					// SCREEN_BASE_HEIGHT/2 is integer division, 319, so y 0 maps to -319.
					m_TouchInfo[i].pos.x += (-(SCREEN_BASE_WIDTH/2)) + local_rect_x;
					m_TouchInfo[i].pos.y += (-(SCREEN_BASE_HEIGHT/2) + local_rect_y);
					if( ratio > base_ratio ) {
						m_TouchInfo[i].pos.y *= ratio/base_ratio;
					}
					else if( ratio < base_ratio ) {
						m_TouchInfo[i].pos.x *= base_ratio/ratio;
					}
				}
			}
		}

		// Runs after conversion, so start is in the same space as pos.
		for( int idx = 0; idx < m_TouchCount; idx++ ) {
			if( TouchState.Began == m_TouchInfo[idx].state ) {
				m_TouchInfo[idx].start.x = m_TouchInfo[idx].pos.x;
				m_TouchInfo[idx].start.y = m_TouchInfo[idx].pos.y;
			}
		}
	}

    // Devのタッチイベントからの座標取得をしたくない場合に用いる
    public Coroutine TouchEmurate(Vector2 pos)
    {
        return StartCoroutine(TouchEmurator(pos));
    }

    /// <summary>
    /// Slot 0 reads Began for one frame, Moved for six (the do-while body runs for wait 5 down to
    /// 0), Ended for one, then None with count 0; start, last and pos all hold pos, unconverted, so
    /// the tap never moves, and other slots keep their old values.
    /// </summary>
    IEnumerator TouchEmurator(Vector2 pos)
    {
        isTouchEmurating = true;

        m_TouchInfo[0].state = TouchState.Began;
        m_TouchInfo[0].start.x = m_TouchInfo[0].last.x = m_TouchInfo[0].pos.x = pos.x;
        m_TouchInfo[0].start.y = m_TouchInfo[0].last.y = m_TouchInfo[0].pos.y = pos.y;
        m_TouchCount = 1;
        yield return null;

        int wait = 5;
        do
        {
            m_TouchInfo[0].state = TouchState.Moved;
            m_TouchInfo[0].start.x = m_TouchInfo[0].last.x = m_TouchInfo[0].pos.x = pos.x;
            m_TouchInfo[0].start.y = m_TouchInfo[0].last.y = m_TouchInfo[0].pos.y = pos.y;
            yield return null;
        } while (wait-- > 0);

        m_TouchInfo[0].state = TouchState.Ended;
        m_TouchInfo[0].start.x = m_TouchInfo[0].last.x = m_TouchInfo[0].pos.x = pos.x;
        m_TouchInfo[0].start.y = m_TouchInfo[0].last.y = m_TouchInfo[0].pos.y = pos.y;
        yield return null;

        m_TouchInfo[0].state = TouchState.None;
        m_TouchInfo[0].start.x = m_TouchInfo[0].last.x = m_TouchInfo[0].pos.x = pos.x;
        m_TouchInfo[0].start.y = m_TouchInfo[0].last.y = m_TouchInfo[0].pos.y = pos.y;
        m_TouchCount = 0;

        // Clearing the flag lets the next UpdateTouch read real input again.
        isTouchEmurating = false;
    }


    #region Function

    public int GetTouchCount()
	{
		return m_TouchCount;
	}
	
	/// <summary>
	/// Same conversion as the doCalib branch, for any screen point. On 1024x768, (512, 384) scales
	/// to (568, 319.5), shifts to (0, 0.5), and since the screen is relatively taller, y is
	/// multiplied by 0.75/0.5625, giving about 0.67.
	/// </summary>
	public static Vector2 ConverTouchPos(Vector2 pos)
	{
		float w = Screen.width;
		float h = Screen.height;
		
		float local_rect_x = 0.0f;	// ウィンドウ座標系内のオブジェクトの位置X
		float local_rect_y = 0.0f;	// ウィンドウ座標系内のオブジェクトの位置Y
		float base_ratio = (float)SCREEN_BASE_HEIGHT/SCREEN_BASE_WIDTH;
		float ratio = (float)h/(float)w;
		// 変換
		pos.x = pos.x / (float)w * SCREEN_BASE_WIDTH;
		pos.y = pos.y / (float)h * SCREEN_BASE_HEIGHT;

		pos.x += (-(SCREEN_BASE_WIDTH/2)) + local_rect_x;
		pos.y += (-(SCREEN_BASE_HEIGHT/2) + local_rect_y);
		if( ratio > base_ratio ) {
			pos.y *= ratio/base_ratio;
		}
		else if( ratio < base_ratio ) {
			pos.x *= base_ratio/ratio;
		}
		return pos;
	}

	#endregion

	private const int SCREEN_BASE_WIDTH = 1136;
	private const int SCREEN_BASE_HEIGHT = 639;
	private const int CAMERA_POS_X = 0;
	private const int CAMERA_POS_Y = 0;


	
}
