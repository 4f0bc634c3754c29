/*
 * Creates one tab per name from a prefab in a horizontal row and numbers the tabs from 1.
 * SetActiveTab highlights one tab and orders its siblings so it draws last. Clicks on a tab's
 * button reach OnPointerClickTab, which sends that tab's ID to the callback set with
 * SetTabClickEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// タブリストクラス.
// タブの数は3~5(3):を想定.
public class MenuTabList : MonoBehaviour
{
	[SerializeField]
	private GameObject m_MenuTabPrefab;

	// 現在アクティブなタブID(1~).
	private int						m_ActiveTabID;
	private List<MenuTab>			m_TabList;
	private System.Action<int>		m_TabClickProc;

	public void SetTabClickEvent( System.Action<int> proc )
	{
		m_TabClickProc = proc;
	}

	//　タブを作成する.
	public void CreateTabs( int active_tab_id, List<string> tab_names )
	{
		// タブがなければ実行しない.
		if( tab_names == null || tab_names.Count <= 0 )
		{
			Debug.LogWarning( "Failed CreateTabs !!!!!" );
			return;
		}

		// タブリスト生成.
		if( m_TabList == null )
		{
			m_TabList = new List<MenuTab>();
	}

		Transform parent = transform;
		for( int i = 0, num = tab_names.Count ; i < num ; ++i )
		{
			// タブの生成.
			GameObject tab_obj = GameObject.Instantiate( m_MenuTabPrefab );
			tab_obj.transform.SetParent( parent, false );
			// Tabs are spaced 150 apart from -430, so the third tab sits at -130;
			// MenuTab.SetActiveTab later replaces their Y.
			tab_obj.transform.localPosition = new Vector3( -430.0f + i * 150 , 0.0f );

			MenuTab menu_tab = tab_obj.GetComponent<MenuTab>();
			menu_tab.SetID( i + 1, tab_names[ i ] );
			// ボタン設定.
			menu_tab.m_EventBtn.SetPointerClickProc( OnPointerClickTab ); 

			m_TabList.Add( menu_tab );
		}

		// アクティブなタブを設定.
		SetActiveTab( active_tab_id );
	}

	//! アクティブ設定.
	public void SetActiveTab( int id ) 
	{
		for( int i = 0, num = m_TabList.Count ; i < num ; ++i )
		{
			// Moving each tab to first sibling in turn leaves the list order reversed; the active
			// tab is then moved last so it draws over its neighbours.
			m_TabList[ i ].SetActiveTab( ( i + 1 ) == id );
			m_TabList[ i ].SetAsFirstSibling();
		}

		// id must be between 1 and the tab count, since it indexes the list directly.
		m_TabList[ id - 1 ].SetAsLastSibling();

		m_ActiveTabID = id;
	}

	//! アクティブなIDを取得する.
	public int GetActiveTab()
	{
		return m_ActiveTabID;
	}

	// タブクリック時のコールバック.
	private void OnPointerClickTab( GameObject obj, PointerEventData event_data )
	{
		// Clicks are ignored until a callback is set, and also when the clicked object has no
		// MenuTab.
		if( m_TabClickProc == null )
		{
			return;
		}

		MenuTab	menu_tab = obj.GetComponent<MenuTab>();
		if( menu_tab == null )
		{
			return;
		}

		// タブクリック発生.
		m_TabClickProc.Invoke( menu_tab.GetID() );
	}
}
