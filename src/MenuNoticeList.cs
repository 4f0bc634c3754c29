// UGUI
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuNoticeList : MonoBehaviour
	,IPointerDownHandler
	,IBeginDragHandler
	,IDragHandler
	,IEndDragHandler
{
	public delegate void Callback (NoticeInfo notice);

	/// <summary>
	/// The value is a squared distance. A drag beyond about 28.3 virtual-screen units counts as
	/// movement; for example, a 30-unit move gives 900, which is over 800.
	/// </summary>
	private const float PRESS_MOVE_SQR_RADIUS = 800.0f;     // 移動入力判定にする移動量の二乗

	private NoticeInfo	m_NoticeInfo;

	public Text 		m_SubjectText;
	public Text 		m_MsgText;
	public CustomImage	m_FriendTypeImage;
	public CustomImage	m_NewIcon;

	[SerializeField]
	private Font			m_NameFont;
	[SerializeField]
	private CanvasDummyButton m_OKButton;

	//Button,Trigger押下時の呼び出し関数を保持.
	protected Callback 	m_CallbackProc;

	private bool m_MoveInput;    // 動かせたかどうか
	private bool m_PressNow;     // マウス押され中
	private bool m_DragNow;      // ドラッグ中
	private Vector2 m_DragStartPos;

	//=============================================
	// 設定.
	//=============================================
	public void SetNoticeListInfo(NoticeInfo notice)
	{
		m_NoticeInfo = notice;
	}

	/// <summary>Okボタンのテキストを設定する.</summary>
	public void SetNameButtonText( string name )
	{
		// The button content is instantiated before its text is set.
		m_OKButton.Instantiate();
		m_OKButton.m_CanvasButton.SetText( name, true );
	}

	/// <summary>Okボタンのアクティブ状態を設定する.</summary>
	public void SetNameButtonEnable( bool enable )
	{
		m_OKButton.gameObject.SetActive( enable );
	}

	/// <summary>プレスコールバック設定.</summary>
	public void SetNamePressProc( Callback proc )
	{
		m_CallbackProc = proc;
	}

	public void PressNameButton(GameObject obj, PointerEventData eventdata)
	{
		// The callback fires with the stored notice only if no drag passed the threshold since the
		// last press. Otherwise, including when no callback is set, obj must carry an
		// EventButtonScale, on which SetNotPlayOnceSE is called.
		if( m_CallbackProc != null && !m_MoveInput )
		{
			m_CallbackProc( m_NoticeInfo);
		}
		else
		{ 
			obj.GetComponent<EventButtonScale> ().SetNotPlayOnceSE ();
		
		}
	}

	public void OnPointerDown(PointerEventData event_data)
	{
		// Each new press clears the movement flag, so an earlier drag does not block the next tap.
		m_MoveInput = false;
	}

	public void OnBeginDrag(PointerEventData event_data)
	{
		// The start point is read from the first touch and converted to virtual screen space, the
		// same space that OnDrag compares in.
		m_DragStartPos = Input.GetTouch(0).position;
		m_DragStartPos = CPositionConvert.ConvertRealToVirtualScreen(m_DragStartPos);

		m_MoveInput = false;
		m_DragNow = true;
	}

	public void OnEndDrag(PointerEventData event_data)
	{
		m_DragNow = false;
	}

	public void OnDrag(PointerEventData event_data)
	{
		// Once set, the movement flag stays true until the next pointer down or drag start.
		if (!m_MoveInput)
		{
			Vector2 pos = Vector2.zero;
			pos = Input.GetTouch(0).position;
			pos = CPositionConvert.ConvertRealToVirtualScreen(pos);
			
			if ((m_DragStartPos - pos).sqrMagnitude > PRESS_MOVE_SQR_RADIUS)
			{
				Debug.Log("<color=#ff00ff>ListInputMoved !! vec:" + (m_DragStartPos - pos) + "</color>");
				m_MoveInput = true;    // ドラッグ入力
			}
		}
	}
	// Use this for initialization
	void Start () 
	{
		// The font size and font are applied at Start to the button already assigned in the
		// serialized field.
		m_OKButton.m_CanvasButton.SetTextFontSize( 24 );
		m_OKButton.m_CanvasButton.SetFont(m_NameFont);
	}

}
