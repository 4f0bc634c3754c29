/*
 * Shows a pop-up with a friend's rental cards, a message and two buttons. It opens and closes with
 * a short LeanTween scale of the detail root, alongside a color tween of the fade backdrop.
 * SetCardID splits a comma-separated id list, looks each id up in CardTable and hands the result
 * to SetCard. SetCard resets every card slot to the loading sprite and starts an asynchronous
 * sprite load for each card it has. Open and Close move m_ViewState through OPEN/OPENED and
 * CLOSE/CLOSED, and button clicks are routed by GameObject name to one of the two SetOnClickProc
 * callbacks.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CanvasFriendRentalCard : MonoBehaviour {

	//========================================
	public enum VIEW_STATE{
		/// <summary>
		/// OPEN and CLOSE hold while a tween runs; OPENED and CLOSED are set only in the tweens'
		/// completion callbacks.
		/// </summary>
		NONE = 0,
		OPEN,
		OPENED,
		CLOSE,
		CLOSED,
	}

	//========================================
	[SerializeField] private Canvas m_Canvas;
	[SerializeField] private CanvasGroup m_CanvasGroup;
	[SerializeField] private RectTransform m_FadeRectTrans;
	[SerializeField] private RectTransform m_DetailRoot;
	[SerializeField] private CanvasCard[] m_CanvasCard;
	[SerializeField] private GameObject m_CanvasButtonPrefab;
	[SerializeField] private Text m_TextMessage;
	[SerializeField] private Sprite m_CardLoadingSprite;

	//====================
	private const float SCALE_TIME = 0.12f;

	private const string BTN_NAME = "DetailButton";

	/// <summary>
	/// Open tweens the backdrop toward this color and Close toward the same RGB at alpha zero, so a
	/// SetFadeColor call takes effect on the next Open or Close.
	/// </summary>
	private Color m_FadeColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);

	private VIEW_STATE m_ViewState = VIEW_STATE.NONE;
	/// <summary>
	/// One entry per card slot; "0" marks a slot that received no card.
	/// </summary>
	private string[] m_CardID;
	private string m_FriendID;

	[SerializeField] private List<CanvasButton> m_CanvasButtonList;
	private Action m_OnPointerClick = null;
	private Action<string> m_OnPointerClickIdx = null;
	//====================
	public void SetCardID(string card_system_id, string friend_id)
	{
		m_FriendID = friend_id;

		// Ids beyond the slot count are ignored, and slots with no id stay null. For example,
		// "a,b" with three slots gives cards [A, B, null], so the third slot logs a warning in
		// SetCard.
		string[] card_ids = card_system_id.Split(',');
		M_card[] cards = new M_card[m_CanvasCard.Length];
		m_CardID = new string[m_CanvasCard.Length];

		for (int i = 0; i < card_ids.Length && i < cards.Length; i++) {
			cards[i] = CardTable.Get(card_ids[i]);
		}

		SetCard(cards);
	}

	/// <summary>
	/// Indexes cards[i] for every slot, so the array must be at least as long as m_CanvasCard. It
	/// also writes into m_CardID, which only SetCardID allocates.
	/// </summary>
	public void SetCard(M_card[] cards)
	{
		for (int i = 0; i < m_CanvasCard.Length; i++) {
			if (m_CanvasCard[i].m_CardImage.sprite != null) {
				Resources.UnloadAsset(m_CanvasCard[i].m_CardImage.sprite.texture);
				Resources.UnloadAsset(m_CanvasCard[i].m_CardImage.sprite);
			}
			m_CanvasCard[i].m_CardInfo.m_Card = null;
			m_CanvasCard[i].m_CardImage.sprite = m_CardLoadingSprite;

			if (cards[i] != null) {
				m_CardID[i] = cards[i].id;
				m_CanvasCard[i].m_CardInfo.m_Card = cards[i];
				if (m_CanvasCard[i].m_CardImage.sprite != null && m_CanvasCard[i].m_CardImage.sprite != m_CardLoadingSprite) {
					Resources.UnloadAsset(m_CanvasCard[i].m_CardImage.sprite.texture);
					Resources.UnloadAsset(m_CanvasCard[i].m_CardImage.sprite);
				}
				m_CanvasCard[i].m_CardImage.sprite = m_CardLoadingSprite;
				// Copies i into a local so each callback captures its own slot index, not the loop
				// variable after the loop has moved on.
				int no = i;
				CardSpriteManager.LoadAsync(m_CardID[i], (sprite) => 
				{
					// The load finishes later; Unity's bool conversion on the image skips the
					// assignment if the image has been destroyed by then.
					if (m_CanvasCard != null && m_CanvasCard[no].m_CardImage) {
						m_CanvasCard[no].m_CardImage.sprite = sprite;
					}
				},
				null);
			}
			else {
				Debug.LogWarning("Failed SetCard !!!!!");
				m_CardID[i] = "0";
			}
		}
	}

	public void SetMessageText(string msg)
	{
		m_TextMessage.text = msg;
	}

	public void SetFadeColor(Color color)
	{
		m_FadeColor = color;
	}

	public void Open()
	{
		m_ViewState = VIEW_STATE.OPEN;

		m_CanvasGroup.interactable = true;
		m_CanvasGroup.blocksRaycasts = true;
		m_CanvasGroup.alpha = 1.0f;

		// Cancelling the running tween lets Open interrupt a Close in progress; LeanTween's cancel
		// drops that Close's completion callback, so its on_complete does not run.
		if (LeanTween.isTweening(m_DetailRoot.gameObject))
		{
			LeanTween.cancel(m_DetailRoot.gameObject);
		}

		LeanTween.scale(m_DetailRoot, Vector3.one, SCALE_TIME).
			setEase(LeanTweenType.easeInQuad).
			setOnComplete(()=> {
				m_ViewState = VIEW_STATE.OPENED;
			});

		if(LeanTween.isTweening(m_FadeRectTrans.gameObject))
		{
			LeanTween.cancel(m_FadeRectTrans.gameObject);
		}
		LeanTween.color(m_FadeRectTrans, m_FadeColor, SCALE_TIME);
	}

	public void Close(Action on_complete = null)
	{
		m_ViewState = VIEW_STATE.CLOSE;

		if (LeanTween.isTweening(m_DetailRoot.gameObject))
		{
			LeanTween.cancel(m_DetailRoot.gameObject);
		}

		// Collapses X and Y while keeping Z at 1, the same collapsed scale Awake sets.
		LeanTween.scale(m_DetailRoot, new Vector3(0.0f, 0.0f, 1.0f), SCALE_TIME).
			setEase(LeanTweenType.easeOutQuad).
			setOnComplete( ()=>{
				// Input is turned off only after the scale reaches zero, so the pop-up keeps
				// blocking raycasts during the closing animation.
				m_ViewState = VIEW_STATE.CLOSED;

				m_CanvasGroup.interactable = false;
				m_CanvasGroup.blocksRaycasts = false;
				m_CanvasGroup.alpha = 0.0f;

				if (on_complete != null)
				{
					on_complete();
				}
			});

		if(LeanTween.isTweening(m_FadeRectTrans.gameObject))
		{
			LeanTween.cancel(m_FadeRectTrans.gameObject);
		}
		LeanTween.color(m_FadeRectTrans, new Color(m_FadeColor.r, m_FadeColor.g, m_FadeColor.b, 0.0f), SCALE_TIME);
	}

	public void SetSortingLayerName(string sorting_layer_name){
		// overrideSorting must be on for this canvas's own layer and order to apply instead of its
		// parent canvas's.
		this.m_Canvas.overrideSorting = true;
		this.m_Canvas.sortingLayerName = sorting_layer_name;
	}
	public void SetOrderInLayer(int order_in_layer){
		this.m_Canvas.overrideSorting = true;
		this.m_Canvas.sortingOrder = order_in_layer;
	}

	public bool IsClosed()
	{
		return m_ViewState == VIEW_STATE.CLOSED;
	}

	public void SetOnClickProc( Action proc )
	{
		m_OnPointerClick = proc;
	}

	public void SetOnClickProc( Action<string> proc )
	{
		m_OnPointerClickIdx = proc;
	}

	public void SetCardClickProc(UnityEngine.Events.UnityAction<CanvasCard> proc) {
		foreach (var card in m_CanvasCard) {
			card.SetPointerClickProc(proc);
		}
	}

	//====================
	/** クリック */
	private void OnPointerClick( GameObject obj, BaseEventData event_data )
	{
		// Button names must contain "DetailButton" followed by a number. "DetailButton1" calls the
		// plain callback and "DetailButton2" passes m_FriendID to the string callback; other
		// numbers do nothing, and names that don't parse are logged.
		if(obj.name.IndexOf(BTN_NAME) != -1)
		{
			int idx = 0;
			if( int.TryParse( obj.name.Replace(BTN_NAME, string.Empty), out idx ) )
			{
				switch(idx){
				case 1:
					if (m_OnPointerClick != null) {
						m_OnPointerClick();
					}
					break;
				case 2:
					if (m_OnPointerClickIdx != null) {
						m_OnPointerClickIdx(m_FriendID);
					}
					break;
				}
			}
			else
			{
				Debug.LogWarning("OnPointerClick name:" + obj.name);
			}
		}
		else
		{	Debug.LogWarning("OnPointerClick name:" + obj.name);
		}
	}

	//====================
	void Awake()
	{
		// Starts collapsed, so the detail root stays invisible until Open scales it to one.
		m_DetailRoot.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

		if(m_CanvasButtonList != null)
		{
			for(int i = 0, max = m_CanvasButtonList.Count; i < max; i++)
			{
				m_CanvasButtonList[i].m_EventBtn.SetPointerClickProc(OnPointerClick);
			}

		}
		// Requires at least two buttons in the list: the first gets the OK label and the second
		// gets the delete label.
		m_CanvasButtonList[0].SetTextFromStringTable("word_ok",true);
		m_CanvasButtonList[1].SetTextFromStringTable("menu_friend_list_delete_button",true);
	} 

	void OnDestroy()
	{
		// Hands whatever sprite each slot still shows to CardSpriteManager.Unload when the pop-up
		// is destroyed.
		if (m_CanvasCard != null && m_CanvasCard.Length > 0) {
			for (int i = 0, max = m_CanvasCard.Length; i < max; i++) {
				if (m_CanvasCard[i].m_CardImage != null) {
					CardSpriteManager.Unload(m_CanvasCard[i].m_CardImage.sprite);
				}
			}
		}
	}
}
