using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tab button of a row of tabs (information screen, digital item tabs). The tab knows its id
/// and hands it to the click callback; the active tab is drawn lighter, raised and in front.
/// </summary>
public class DeckTab : MonoBehaviour
{
	private static readonly Color COLOR_ACTIVE_TAB = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	private static readonly Color COLOR_INACTIVE_TAB = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
	private static readonly Color COLOR_ACTIVE_TEXT = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	private static readonly Color COLOR_INACTIVE_TEXT = new Color( 0.0f, 0.0f, 0.0f, 1.0f );
	private const float OFS_ACTIVE_TAB_Y = 6.0f;

	[SerializeField] private RectTransform	m_RectTrans;
	[SerializeField] private EventButton	m_EventBtn;
	[SerializeField] private Image			m_Bg;
	[SerializeField] private Text			m_Text;

	private int m_Id;
	private bool m_IsActive;
	private System.Action<int> m_ClickProc;

	void Awake()
	{
		if( m_RectTrans == null ) m_RectTrans = GetComponent<RectTransform>();
		if( m_EventBtn == null ) m_EventBtn = GetComponentInChildren<EventButton>();
		if( m_Bg == null ) m_Bg = GetComponent<Image>();
		if( m_Text == null ) m_Text = GetComponentInChildren<Text>();
		if( m_EventBtn != null )
		{
			m_EventBtn.SetPointerClickProc( OnClick );
		}
	}

	public void SetID( int id, string name )
	{
		m_Id = id;
		if( m_Text != null )
		{
			m_Text.text = name;
		}
	}

	public int GetID() { return m_Id; }

	public bool IsActiveTab() { return m_IsActive; }

	public void SetClickProc( System.Action<int> proc )
	{
		m_ClickProc = proc;
	}

	public void SetActiveTab( bool active )
	{
		m_IsActive = active;
		if( m_Bg != null ) m_Bg.color = active ? COLOR_ACTIVE_TAB : COLOR_INACTIVE_TAB;
		if( m_Text != null ) m_Text.color = active ? COLOR_ACTIVE_TEXT : COLOR_INACTIVE_TEXT;
		if( m_RectTrans != null )
		{
			Vector2 pos = m_RectTrans.anchoredPosition;
			pos.y = active ? OFS_ACTIVE_TAB_Y : 0.0f;
			m_RectTrans.anchoredPosition = pos;
		}
		// The active tab overlaps its neighbours.
		if( active )
		{
			SetAsLastSibling();
		}
	}

	public void SetAsLastSibling()
	{
		transform.SetAsLastSibling();
	}

	private void OnClick()
	{
		if( m_ClickProc != null )
		{
			m_ClickProc( m_Id );
		}
	}
}
