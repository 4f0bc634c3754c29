/*
 * Shows a confirmation dialog with one digital item, a formatted message and an OK button, all
 * held as serialized references whose components are edited in place. Awake hides m_ScalingRoot at
 * zero scale, blocks input, and builds and labels the OK button. ReSetItem points the item view at
 * a new item and rewrites the message. Open scales the root up and fades this object's color in,
 * and Close reverses both and blocks input again once the tween completes. m_ViewState moves
 * through OPEN to OPENED and CLOSE to CLOSED, as the tweens start and finish.
 */
using UnityEngine;

/** 
* @file		CanvasDigitalItemSetDialog.cs
* @brief	デジタルアイテムセットダイアログ
*/

public class CanvasDigitalItemSetDialog : CanvasLayerSorting
{
	public enum VIEW_STATE
	{
		INIT = 0,
		OPEN,
		OPENED,
		CLOSE,
		CLOSED,
	}

	[SerializeField]
	public UnityEngine.UI.GraphicRaycaster m_GraphicRaycaster;	//!< 外部からマスクされるのを防ぐためコンポーネントで変更するフラグ 最初にOFFにする

	[SerializeField]
	CanvasGroup m_CanvasGroup;

	[SerializeField]
	private GameObject m_MenuDigitalItemPrefab = null;

	//! ダイアログ表示ページ用テキストプレハブ
	[SerializeField]
	private GameObject m_DialogTextPrefab = null;

	//! ダイアログボタンプレハブ
	[SerializeField]
	private GameObject m_CanvasButtonPrefab = null;
	
    [SerializeField]
    private RectTransform m_ScalingRoot;
    
	/// <summary>
	/// Open fades this object's color to this alpha-0.4 black, and Close returns the alpha to 0.
	/// </summary>
	readonly Color	FADE_COLOR_DEFAULT = new Color( 0.0f, 0.0f, 0.0f,	0.4f );
	const float		SCALE_TIME = 0.2f;						// ダイアログの開閉経過時間
	VIEW_STATE		m_ViewState = VIEW_STATE.INIT;
		
	RectTransform m_MyRectTrans;						// RectTransform
	string m_Message = string.Empty;


	/**
	* @brief 表示するアイテムとメッセージを設定し直す
	*/
	public void ReSetItem(string item_system_id, string item_name, string item_category_name, string item_category)
	{
		// The component on the referenced object is edited directly; nothing is instantiated here.
		MenuDigitalItem digitalitem = m_MenuDigitalItemPrefab.GetComponent<MenuDigitalItem>();
		digitalitem.SetDigitalItemID(item_system_id, item_category);
		digitalitem.SetSize(MenuDigitalItem.SIZE_TYPE.LIST);
		// Once the sprite has loaded, the size is applied again, followed by the item's UV
		// position from DigitalItemMenuCharTable.
		digitalitem.LoadSprite(() =>
		{
            digitalitem.SetSize(MenuDigitalItem.SIZE_TYPE.LIST);
            var menu_char = DigitalItemMenuCharTable.Get(item_system_id);
            digitalitem.SetPosImageLeftUp(new Vector2(menu_char.small_uv_pos_x, menu_char.small_uv_pos_y));
        });

		// Format argument 0 is the category name and argument 1 is the item name.
		m_Message = string.Format(StringTable.Instance.GetText("meun_digitalitem_change_item"), item_category_name, item_name);
		UnityEngine.UI.Text message_text = m_DialogTextPrefab.GetComponent<UnityEngine.UI.Text>();
		message_text.text = m_Message;
    }

	public VIEW_STATE GetViewState()
	{
		return m_ViewState;
	}

	public void Open()
	{
		m_ViewState = VIEW_STATE.OPEN;

		m_CanvasGroup.interactable = true;
		m_CanvasGroup.blocksRaycasts = true;


		// 広がるアニメーション
		if( LeanTween.isTweening( m_ScalingRoot.gameObject ) ) {
			LeanTween.cancel( m_ScalingRoot.gameObject );
		}
        // Open uses easeInQuad and Close uses easeOutQuad, and each takes SCALE_TIME.
        LeanTween.scale( m_ScalingRoot, Vector3.one, SCALE_TIME)
            .setEase(LeanTweenType.easeInQuad )
            .setOnComplete( ()=>{
            m_ViewState = VIEW_STATE.OPENED;
        } );

		// フェード色を付けるアニメーション
		if( LeanTween.isTweening( m_MyRectTrans.gameObject ) ) {
			LeanTween.cancel( m_MyRectTrans.gameObject );
		}
		LeanTween.color( m_MyRectTrans, FADE_COLOR_DEFAULT, SCALE_TIME );
	}

	public void Close( System.Action on_complete = null )
	{
		m_ViewState = VIEW_STATE.CLOSE;

		// 縮まるアニメーション
		if( LeanTween.isTweening( m_ScalingRoot.gameObject ) ) {
			LeanTween.cancel( m_ScalingRoot.gameObject );
		}
        // The target is zero x and y scale, the same hidden scale that Awake sets.
        LeanTween.scale( m_ScalingRoot, new Vector3(0.0f, 0.0f, 1.0f ), SCALE_TIME)
            .setEase(LeanTweenType.easeOutQuad )
            .setOnComplete( ()=>{
            m_ViewState = VIEW_STATE.CLOSED;

            // 完全に非表示にして
            m_CanvasGroup.interactable = false;
            m_CanvasGroup.blocksRaycasts = false;

            if( on_complete != null ){
                on_complete();
            }

        } );

		// フェード色を解除するアニメーション
		if( LeanTween.isTweening( m_MyRectTrans.gameObject ) ) {
			LeanTween.cancel( m_MyRectTrans.gameObject );
		}
		LeanTween.color( m_MyRectTrans, new Color( 0.0f, 0.0f, 0.0f, 0.0f), SCALE_TIME );

	}
	
	public void SetOnClickProc( UnityEngine.Events.UnityAction proc )
	{
		// The handler goes on the EventButton of the OK button object.
		EventButton eb = m_CanvasButtonPrefab.GetComponent<EventButton>();
		eb.SetPointerClickProc( proc );
	}

	void Awake()
	{
        m_MyRectTrans = gameObject.GetComponent<RectTransform>();
        m_ScalingRoot.localScale = new Vector3(0.0f, 0.0f, 1.0f);   // 最初は出現させない
        m_CanvasGroup.interactable = false;
		m_CanvasGroup.blocksRaycasts = false;

		// ボタン初期化
		CanvasDummyButton eb = m_CanvasButtonPrefab.GetComponent<CanvasDummyButton>();
		// Instantiate returns early if the button already created its instance in its own Awake,
		// so either Awake order leaves one instance.
		eb.Instantiate();
		eb.m_CanvasButton.SetTextFromStringTable("word_ok", true );
	}
}
