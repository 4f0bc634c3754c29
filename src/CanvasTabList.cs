/*
 * Builds a horizontal row of tabs in a scroll rect from a list of names, reusing pooled tab
 * instances. SetTabList creates or reactivates one tab per name, hides the rest, then runs
 * ResetLayout to size each tab from its fitted text width and center the row. SetActiveTab then
 * styles the chosen tab and draws it on top. Tab ids are 1-based throughout. Clicks reach the
 * SetTabClickEvent callback through OnPointerClickTab, and UpdateScrollEnable shows the arrow
 * buttons only when the row is wider than m_ScrollNeedSize.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class CanvasTabList : MonoBehaviour
{
	private const int DEFAULT_FONT_SIZE = 22;
	private const float DEFAULT_TAB_MARGIN = 64.0f;
	/// <summary>
	/// The negative split makes neighbouring tabs overlap by 10 units, so sibling order decides
	/// which one shows on top.
	/// </summary>
	private const float DEFAULT_TAB_SPLIT_WIDTH = -10.0f;
	private const float DEFAULT_SCROLL_NEED_SIZE = 690.0f;

	private static readonly Vector3 DEFAULT_OFS_BASE = new Vector3( -180.0f, 164.0f, -10.0f );
	private static readonly Vector2 DEFAULT_OFS_ACTIVE_TAB = new Vector2( 0.0f, 6.0f );
	private static readonly Vector2 DEFAULT_OFS_INACTIVE_TAB = new Vector2( 0.0f, 0.0f );
	private static readonly Vector2 DEFAULT_SIZE_ACTIVE_SHADOW = new Vector2( 2.0f, -2.0f );
	private static readonly Vector2 DEFAULT_SIZE_INACTIVE_SHADOW = new Vector2( 0.0f, 0.0f );

	private static readonly Color DEFAULT_COLOR_ACTIVE_TAB = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	private static readonly Color DEFAULT_COLOR_INACTIVE_TAB = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
	private static readonly Color DEFAULT_COLOR_ACTIVE_TEXT = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	private static readonly Color DEFAULT_COLOR_INACTIVE_TEXT = new Color( 0.0f, 0.0f, 0.0f, 1.0f );
	private static readonly Color DEFAULT_COLOR_TEXT_SHADOW = new Color( 0.0f, 0.0f, 0.0f, 0.5f );

	[SerializeField] private GameObject m_CanvasTabPrefab;
	[SerializeField] private CustomScrollRect m_ScrollRect;
	[SerializeField] private EventButton m_ArrowBtnLeft;
	[SerializeField] private EventButton m_ArrowBtnRight;

	private int m_ActiveTabID;
	private string m_ActiveTabName;
	private string m_TabTextFormat = string.Empty;

	private List<CanvasTab> m_TabList;
	private int m_TabNum;
	private System.Action<int> m_TabClickProc;

	//setting
	private Vector3 m_BaseOfs = DEFAULT_OFS_BASE;
	private int m_FontSize = DEFAULT_FONT_SIZE;
	private float m_TabMargin = DEFAULT_TAB_MARGIN;
	private float m_TabSplitWidth = DEFAULT_TAB_SPLIT_WIDTH;
	private float m_ScrollNeedSize = DEFAULT_SCROLL_NEED_SIZE;
	private Color m_ColorActiveTab = DEFAULT_COLOR_ACTIVE_TAB;
	private Color m_ColorInactiveTab = DEFAULT_COLOR_INACTIVE_TAB;
	private Color m_ColorActiveText = DEFAULT_COLOR_ACTIVE_TEXT;
	private Color m_ColorInactiveText = DEFAULT_COLOR_INACTIVE_TEXT;
	private Color m_ColorTextShadow = DEFAULT_COLOR_TEXT_SHADOW;

	public void SetDefaultOffsets( Vector3 ofs )  { m_BaseOfs = ofs; }
	public void SetDefaultFontSize( int size )  { m_FontSize = size; }
	public void SetDefaultTabMargin( float width ) { m_TabMargin = width; }
	public void SetDefaultActiveTabColor( Color color )   { m_ColorActiveTab = color; }
	public void SetDefaultInactiveTabColor( Color color ) { m_ColorInactiveTab = color; }
	public void SetDefaultActiveTextColor( Color color )  { m_ColorActiveText = color; }
	public void SetDefaultInactiveTextColor( Color color ){ m_ColorInactiveText = color; }


	void Awake()
	{
		m_ScrollRect.m_MyRect.anchoredPosition = m_BaseOfs;
		m_ArrowBtnLeft.SetPointerClickProc(() =>
		{
			m_ScrollRect.StartAutoScrollLeft();
		});
		m_ArrowBtnRight.SetPointerClickProc(() =>
		{
			m_ScrollRect.StartAutoScrollRight();
		});
	}

	public void ResetLayout()
	{
		if(m_TabList == null || m_TabList.Count <= 0)
		{
			Debug.LogWarning("Failed Relayout !!!!!");
			return;
		}

		float width = 0.0f;
		float pos_x = 0.0f;
		// Only the first m_TabNum tabs are laid out; hidden pooled extras keep their old
		// positions.
		for(int i = 0, count = Mathf.Min(m_TabNum, m_TabList.Count); i < count; i ++)
		{
			var tab = m_TabList[i];
			// Forces the fitter now, so sizeDelta.x holds the current text width before it is
			// read.
			tab.m_TextSizeFitter.SetLayoutHorizontal();
			float tab_width = tab.m_TextRect.sizeDelta.x + m_TabMargin;

			Debug.Log("<color=#ffffff>tab_width i:" + i + " width:" + tab_width + "</color>");

			tab.m_RectTrans.sizeDelta = new Vector2( tab_width, tab.m_RectTrans.sizeDelta.y );
			Vector3 pos = m_TabList[i].m_RectTrans.anchoredPosition;
			// Example with margin 64 and split -10: text widths 36 and 56 give tab widths 100 and
			// 120, centers at 50 and 100 - 10 + 60 = 150, and a total of 210. Shifting by 105
			// later puts the centers at -55 and 45.
			pos.x = pos_x + tab_width * 0.5f;
			m_TabList[i].m_RectTrans.anchoredPosition = pos;
			pos_x += tab_width + m_TabSplitWidth;
			width += tab_width;
		}
		// n tabs have n - 1 gaps between them.
		width += (Mathf.Min(m_TabNum, m_TabList.Count) - 1) * m_TabSplitWidth;
		
		m_ScrollRect.content.sizeDelta = new Vector2( width, m_ScrollRect.content.sizeDelta.y );

		bool need_scroll = width > m_ScrollNeedSize;
		// UpdateScrollEnable sets horizontal again from the content width.
		m_ScrollRect.horizontal = false;

		// Moving every tab left by half the total width centers the row on the content origin.
		width *= 0.5f;
		for(int i = 0, count = Mathf.Min(m_TabNum, m_TabList.Count); i < count; i ++)
		{
			m_TabList[i].m_RectTrans.anchoredPosition -= new Vector2( width, 0.0f );
		}
	}

	public void ResetView()
	{
		ResetLayout();
		SetActiveTab(m_ActiveTabID);
	}

	public void UpdateScrollEnable()
	{
		bool need_scroll = m_ScrollRect.content.sizeDelta.x > m_ScrollNeedSize;
		m_ScrollRect.horizontal = need_scroll;

		m_ArrowBtnLeft.gameObject.SetActive(need_scroll);
		m_ArrowBtnRight.gameObject.SetActive(need_scroll);
	}

	public void SetActiveTab( int id )
	{
		// Every pooled tab is restyled, hidden ones included.
		for(int i = 0, count = m_TabList.Count; i < count; i ++)
		{
			var tab = m_TabList[i];
			Vector3 ofs = tab.m_RectTrans.anchoredPosition;
			// Ids are 1-based, so the tab at index i has id i + 1.
			if(i+1 == id)
			{
				ofs.y = DEFAULT_OFS_ACTIVE_TAB.y;
				tab.m_Bg.color = m_ColorActiveTab;
				tab.m_Text.color = m_ColorActiveText;
				tab.m_TextShadow.effectDistance = DEFAULT_SIZE_ACTIVE_SHADOW;
			}
			else
			{
				ofs.y = DEFAULT_OFS_INACTIVE_TAB.y;
				tab.m_Bg.color = m_ColorInactiveTab;
				tab.m_Text.color = m_ColorInactiveText;
				tab.m_TextShadow.effectDistance = DEFAULT_SIZE_INACTIVE_SHADOW;
			}

			tab.m_RectTrans.anchoredPosition = ofs;
			tab.m_Text.fontSize = m_FontSize;

			// Moving each tab to the front in turn reverses the order, so earlier tabs draw over
			// later ones where they overlap. The active tab is then moved last, so it draws above
			// all of them.
			tab.m_RectTrans.SetAsFirstSibling();
		}

		// id must be from 1 to the pool size, or this index throws.
		m_TabList[id-1].m_RectTrans.SetAsLastSibling();

		m_ActiveTabID = id;
		m_ActiveTabName = m_TabList[id-1].m_Text.text;
	}

	public void SetTextFormat( string format )
	{
		m_TabTextFormat = format;
	}

	public void SetTabClickEvent(System.Action<int> proc)
	{
		m_TabClickProc = proc; 
	}

	public void SetTabList(List<string> tab_names, int active_tab_id = 1)
	{
		if(tab_names == null || tab_names.Count <= 0)
		{
			Debug.LogWarning("Failed InstantiateTabList !!!!!");
			return;
		}

		if(m_TabList == null)
		{
			m_TabList = new List<CanvasTab>();
		}

		Transform parent = m_ScrollRect.content;

		m_TabNum = tab_names.Count;
		for(int i = 0; i < m_TabNum; i ++)
		{
			// New instances are made only when the pool is too small. Reused tabs get new text but
			// keep the id and click handler from creation, which still match because ids follow
			// pool index.
			if(i >= m_TabList.Count)
			{
				//instantiate
				GameObject obj = GameObject.Instantiate( m_CanvasTabPrefab );
				obj.transform.SetParent( parent, false );

				CanvasTab tab = obj.GetComponent<CanvasTab>();
				tab.m_TabId = i + 1;
				tab.m_EventBtn.SetPointerClickProc(OnPointerClickTab);
				tab.m_EventBtn.SetThrowEventFlag( typeof(IPointerUpHandler), true );
				m_TabList.Add(tab);
			}

			if(!m_TabList[i].gameObject.activeSelf)
			{
				m_TabList[i].gameObject.SetActive(true);
			}

			//Setting
			m_TabList[i].m_Text.text = tab_names[i];
		}

		// Tabs left over from a longer earlier list are hidden, not destroyed.
		for(int i = m_TabNum, count = m_TabList.Count; i < count; i ++)
		{
			m_TabList[i].gameObject.SetActive(false);
		}

		//Relayout
		ResetLayout();
		SetActiveTab(active_tab_id);
	}

	public void SetContentPositionFromId( int id )
	{
		float width = 0.0f;
		float pos_x = 0.0f;
		float tab_width = 0.0f;
		// Sums the widths and gaps of the tabs before id, and the content is scrolled left by that
		// amount.
		for(int i = 0, count = m_TabList.Count; i < count && i < id - 1; i ++)
		{
			var tab = m_TabList[i];
			tab.m_TextSizeFitter.SetLayoutHorizontal();
			tab_width = tab.m_TextRect.sizeDelta.x + m_TabMargin;
			pos_x += tab_width + m_TabSplitWidth;
			width += tab_width;
		}

		m_ScrollRect.content.anchoredPosition = new Vector2( -pos_x, 0.0f );

		// Past the content's end, the view is clamped so the content's right edge meets the
		// viewport's. Example: content 900, viewport 690, pos_x 400 gives 1090 > 900, so x becomes
		// -210. Min with 0 keeps content narrower than the viewport at 0.
		if(-m_ScrollRect.content.anchoredPosition.x + m_ScrollRect.m_MyRect.sizeDelta.x > m_ScrollRect.content.sizeDelta.x)
		{
			float ofs_x = Mathf.Min( 0.0f, -m_ScrollRect.content.sizeDelta.x + m_ScrollRect.m_MyRect.sizeDelta.x );
			m_ScrollRect.content.anchoredPosition = new Vector2( ofs_x, 0.0f );
		}
	}

	public int GetActiveTab() { return m_ActiveTabID; }
	public string GetActiveTabName() { return m_ActiveTabName; }

	public int GetTabNum() { return m_TabNum; }


	/// <summary>
	/// obj is the clicked tab's object; the callback receives that tab's 1-based id.
	/// </summary>
	private void OnPointerClickTab(GameObject obj, PointerEventData event_data)
	{
		if(m_TabClickProc == null) { return; }

		CanvasTab tab = obj.GetComponent<CanvasTab>();
		if(tab == null) { return; }

		m_TabClickProc(tab.m_TabId);
	}
}
