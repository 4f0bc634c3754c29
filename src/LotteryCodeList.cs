/*
 * Shows a list of lottery code strings through an InfiniteScroll that reuses row objects: Init
 * stores the list and starts the scroller, which calls OnSetupItem to size the content and
 * OnUpdateItem to fill each visible LotteryCode row with a numbered label and its code. Scrolling
 * can be switched off, which hides the scroll bar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class LotteryCodeList : MonoBehaviour
{
    [SerializeField]
    public CustomScrollRect m_CustomScrollRect;

	[SerializeField]
	private InfiniteScroll m_InfiniteScroll;

    [SerializeField]
    private GameObject m_MenuScrollBar;

	[Serializable]
	private class ClickEvent : UnityEvent<GameObject, PointerEventData>
	{
	}

	[SerializeField]
	private ClickEvent m_ClickEvent;

	/// <summary>
	/// Row height handed to the InfiniteScroll in Awake as its item scale.
	/// </summary>
	private const float INTERVAL_HEIGHT = 70.0f;

	private bool				m_IsScroll						= false;

	private UnityAction<GameObject,PointerEventData> m_ClickProc					= null;

	//情報パック用
	private  int				m_ItemMax						= 0;

	List<ResponseStarObtainLeaderData>	m_ResponseStarObtainLeaderData	= new List<ResponseStarObtainLeaderData>();
	Dictionary<string,string>	m_SpriteLoadDic					= new Dictionary<string, string>();

    int m_sound_hndl = -1;

	/// <summary>
	/// The event is created on first use, and each call adds another listener rather than replacing
	/// one.
	/// </summary>
	public void SetClickProc(UnityAction<GameObject, PointerEventData> proc)
	{
		if (m_ClickEvent == null)
		{
			m_ClickEvent = new ClickEvent();
		}

		m_ClickEvent.AddListener(proc);
	}


	//情報設定
	List<string> m_CodeList = null;
    bool m_enable_scroll = true;
    public void Init( List<string> data )
	{
		m_ItemMax	= data.Count;
		m_CodeList	= data;
        m_enable_scroll = true;
        m_InfiniteScroll.onSetupItem.AddListener(OnSetupItem);
        m_InfiniteScroll.onUpdateItem.AddListener(OnUpdateItem);
        m_InfiniteScroll.Init();
    }

    public void setNotScroll()
    {
        m_MenuScrollBar.gameObject.SetActive(false);
        m_enable_scroll = false;
    }

    public bool IsEnableScroll()
    {
        return m_enable_scroll;
    }
    

    private void OnSetupItem()
	{
        // Content height is row scale times item count, e.g. 70 × 5 codes = 350; the width is
        // kept.
        m_CustomScrollRect.content.sizeDelta = new Vector2(m_CustomScrollRect.content.sizeDelta.x , m_InfiniteScroll.ItemScale*m_ItemMax);
	}

	private void OnUpdateItem(int idx, GameObject go)
	{
        if (go == null)
        {
            Debug.LogWarning("Failed OnUpdateItem !!!!! go is null idx:" + idx);
            return;
        }

        // An index outside the list hides the reused row object, so it cannot show a stale code.
        if (idx < 0
			|| idx >= m_ItemMax)
		{
			go.SetActive(false);
			return;
		}

        LotteryCode lottery_code	= null;

		// Because idx is already in range, the modulo leaves it unchanged, so labels are numbered
		// from zero.
		int data_idx = idx%m_ItemMax;

		//バグ回避
		if (go.activeSelf == false)
		{
			go.SetActive(true);
		}

		lottery_code		= go.GetComponent<LotteryCode>();

		lottery_code.SetText( string.Format(StringTable.Instance.GetText("menu_lottery_code_format"),data_idx), m_CodeList[data_idx]);
	}

	void Awake()
	{
		m_InfiniteScroll.SetItemScale(INTERVAL_HEIGHT);

		m_InfiniteScroll.onSetupItem.AddListener(OnSetupItem);

		m_InfiniteScroll.onUpdateItem.AddListener(OnUpdateItem);
	}

    private void OnClickEvent(GameObject obj, PointerEventData eventdata)
    {
        if (m_ClickEvent == null || m_CustomScrollRect.IsStopVelocity() || obj == null)
        {
            return;
        }
    }
}
