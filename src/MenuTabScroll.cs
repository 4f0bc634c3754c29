using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A horizontal scroll of DeckTab buttons, one per category name. Tab ids count from 1 in the
/// order of the names; a tap hands the tab's id to the click event.
/// </summary>
public class MenuTabScroll : MonoBehaviour
{
	[SerializeField] public CustomScrollRect m_CustomScrollRect;
	[SerializeField] private GameObject m_TabPrefab;
	[SerializeField] private float m_TabWidth = 160.0f;

	private List<DeckTab> m_TabList = new List<DeckTab>();
	private System.Action<int> m_TabClickProc;

	public void Init( int active_tab_id, List<string> tab_names )
	{
		RectTransform content = GetContentRect();
		for( int i = 0; i < tab_names.Count; i++ )
		{
			GameObject obj = Instantiate( m_TabPrefab );
			obj.transform.SetParent( content, false );
			RectTransform rect = obj.GetComponent<RectTransform>();
			rect.anchoredPosition = new Vector2( m_TabWidth * i, 0.0f );

			DeckTab tab = obj.GetComponent<DeckTab>();
			tab.SetID( i + 1, tab_names[i] );
			tab.SetClickProc( OnClickTab );
			m_TabList.Add( tab );
		}
		content.sizeDelta = new Vector2( m_TabWidth * tab_names.Count, content.sizeDelta.y );
		SetActiveTabSet( active_tab_id );
	}

	public void SetTabClickEvent( System.Action<int> proc )
	{
		m_TabClickProc = proc;
	}

	public void SetActiveTabSet( int active_tab_id )
	{
		foreach( DeckTab tab in m_TabList )
		{
			tab.SetActiveTab( tab.GetID() == active_tab_id );
		}
	}

	public RectTransform GetContentRect()
	{
		return m_CustomScrollRect.content;
	}

	/// <summary>
	/// Content position that brings the tab with this id (from 1) to the middle of the view.
	/// </summary>
	public Vector2 GetCenterViewContentPos( int idx )
	{
		RectTransform rt = m_CustomScrollRect.GetComponent<RectTransform>();
		Vector2 pos = Vector2.zero;
		pos.x = rt.rect.width * 0.5f - m_TabWidth * ( idx - 1 ) - m_TabWidth * 0.5f;
		pos.y = GetContentRect().anchoredPosition.y;
		return pos;
	}

	/// <summary>
	/// Keeps the content inside the view: from 0 to the width it overflows by.
	/// </summary>
	public float ClampScrollX( float pos_x )
	{
		RectTransform rt = m_CustomScrollRect.GetComponent<RectTransform>();
		return Mathf.Clamp( pos_x, Mathf.Min( -GetContentRect().rect.width + rt.rect.width, 0.0f ), 0.0f );
	}

	private void OnClickTab( int id )
	{
		if( m_TabClickProc != null )
		{
			m_TabClickProc( id );
		}
	}
}
