/*
 * Drives a notice dialog that shows a menu character image, a friend name, a message and an
 * optional type icon, with a CanvasGroup that gates input. Open scales m_DetailRoot up from zero
 * and fades in a backdrop. Close scales it back and fades the backdrop out, and only then makes
 * the group non-interactive and invisible before calling its callback. m_ViewState moves through
 * OPEN, OPENED, CLOSE and CLOSED along these steps. Awake wires each button in m_CanvasButtonList
 * to OnPointerClick, which calls the OK or cancel callback according to the number in the button's
 * name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

using UnityEngine.UI;

public class CanvasNoticeDialog : MonoBehaviour
{
	[SerializeField] private Canvas m_Canvas = null;
	[SerializeField] private CanvasGroup m_CanvasGroup = null;
	[SerializeField] private RectTransform m_FadeRectTrans = null;
	[SerializeField] private RectTransform m_DetailRoot = null;
	[SerializeField] private MenuDigitalItem m_DigitalItem = null;
	[SerializeField] private CustomImage m_TypeImage = null;
	[SerializeField] private GameObject m_CanvasButtonPrefab = null;
	[SerializeField] private Text m_TextMessage = null;
	[SerializeField] private Text m_TextFriendName = null;

	const float SCALE_TIME = 0.12f;
	const string BTN_NAME = "DetailButton";

	public enum VIEW_STATE
	{
		NONE,

		OPEN,
		OPENED,
		CLOSE,
		CLOSED,

	}

    /// <summary>
    /// Starts as NONE, so IsClosed returns false until a Close tween has completed at least once.
    /// </summary>
    private VIEW_STATE m_ViewState;

	[SerializeField]
	private List<CanvasButton> m_CanvasButtonList;

	private System.Action		m_OnOkClick;
	private System.Action		m_OnCanselClick;


	private string m_MenuCharID;

	private bool m_IsFrontSide = true;

    private Color m_FadeColor = new Color(0, 0, 0, 0.5f);


	public void SetMenuCharID( string menu_char_id, string name )
	{
		var menu_char = DigitalItemMenuCharTable.Get( menu_char_id );
		SetMenuChar( menu_char );
		m_TextFriendName.text = name;
	}

	public void SetMenuChar(M_menu_char menu_char)
	{
		// A null record only logs a warning and sets the id to "0"; no image is loaded.
		if (menu_char != null)
		{
			m_MenuCharID = menu_char.id;
			m_DigitalItem.SetDigitalItemID( m_MenuCharID, null );
			m_DigitalItem.SetSize( MenuDigitalItem.SIZE_TYPE.INFO );
			// リソース読み込み.
			m_DigitalItem.LoadSprite(()=>{
				// センタリングさせるためにデジタルアイテムコンポーネントを音石用に切り替えたためここで再度大きさを指定.
				m_DigitalItem.SetSize(MenuDigitalItem.SIZE_TYPE.INFO);
				// The table is read again with m_MenuCharID as it stands when loading finishes, so
				// a later SetMenuChar call made before then changes which record this callback
				// uses.
				M_menu_char tableData = DigitalItemMenuCharTable.Get(m_MenuCharID);
				m_DigitalItem.SetPosImageLeftUp(new Vector2(tableData.small_uv_pos_x, tableData.small_uv_pos_y));

			});
		}
		else
		{
			Debug.LogWarning("Failed SetCard !!!!!");
			m_MenuCharID = "0";
		}
	}


	public void SetMessageText(string msg)
    {
        m_TextMessage.text = msg;
	}

    public void SetTypeImage(string msg)
    {
        m_TypeImage.gameObject.SetActive(true);
        // The icon name is appended to image/Info/ and resolved to a path for Resources.Load; the
        // image object is activated before the sprite is assigned.
        string path = StringTable.Instance.GetBuiltInFilePath("image/Info/"+ msg);
        m_TypeImage.sprite = Resources.Load<Sprite>(path);
    }

	/// <summary>
	/// Open and Close both read this colour, so set it before Open; Close reuses its RGB with zero
	/// alpha.
	/// </summary>
	public void SetFadeColor( Color color )
	{
		m_FadeColor = color;
	}

	public void Open()
	{
		m_ViewState = VIEW_STATE.OPEN;

		// The group accepts input as soon as opening begins, not when the scale tween ends.
		m_CanvasGroup.interactable = true;
		m_CanvasGroup.blocksRaycasts = true;
		m_CanvasGroup.alpha = 1.0f;

		if (LeanTween.isTweening(m_DetailRoot.gameObject) == true)
		{
			LeanTween.cancel(m_DetailRoot.gameObject);
		}
		// The tween runs easeInQuad over 0.12 seconds; OPENED is reached only if no Close cancels
		// the tween first.
		LeanTween.scale(m_DetailRoot, Vector3.one, SCALE_TIME).setEase(LeanTweenType.easeInQuad).setOnComplete(()=>{
			m_ViewState = VIEW_STATE.OPENED;
		} );

        //黒板表示
        if (LeanTween.isTweening(m_FadeRectTrans.gameObject) == true) {
            LeanTween.cancel(m_FadeRectTrans.gameObject);
        }
        LeanTween.color(m_FadeRectTrans, m_FadeColor, SCALE_TIME);
	}

	public void Close( System.Action on_complete = null )
	{
		m_ViewState = VIEW_STATE.CLOSE;

		if (LeanTween.isTweening(m_DetailRoot.gameObject) == true)
		{
			LeanTween.cancel(m_DetailRoot.gameObject);
		}
		// The dialog stays interactive while it shrinks. Input is cut, alpha zeroed and
		// on_complete run only once this tween completes.
		LeanTween.scale(m_DetailRoot, new Vector3(0.0f, 0.0f, 1.0f), SCALE_TIME).setEase(LeanTweenType.easeOutQuad).setOnComplete(()=>{
			m_ViewState = VIEW_STATE.CLOSED;

			m_CanvasGroup.interactable = false;
			m_CanvasGroup.blocksRaycasts = false;
			m_CanvasGroup.alpha = 0.0f;

			if( on_complete != null )
			{
				on_complete();
			}
		});

        //黒板非表示
        if (LeanTween.isTweening(m_FadeRectTrans.gameObject) == true) {
            LeanTween.cancel(m_FadeRectTrans.gameObject);
        }
        LeanTween.color(m_FadeRectTrans, new Color(m_FadeColor.r, m_FadeColor.g, m_FadeColor.b, 0f), SCALE_TIME);
		
	}

	public void SetSortingLayerName( string sorting_layer_name )
	{
		// Setting either the layer or the order also turns on overrideSorting, so the canvas stops
		// inheriting its parent's sorting.
		m_Canvas.overrideSorting = true;
		m_Canvas.sortingLayerName = sorting_layer_name;
	}

	public void SetOrderInLayer( int order_in_layer )
	{
		m_Canvas.overrideSorting = true;
		m_Canvas.sortingOrder = order_in_layer;
	}

	public bool IsClosed()
	{
		return m_ViewState == VIEW_STATE.CLOSED;
	}

	void Awake()
	{
		// Starts at zero scale so the detail panel stays hidden until Open.
		m_DetailRoot.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

		if (m_CanvasButtonList != null)
		{
			for (int i = 0, max = m_CanvasButtonList.Count; i < max; i++)
			{
				m_CanvasButtonList[i].m_EventBtn.SetPointerClickProc(OnPointerClick);
			}
		}
	}

	void OnDestroy()
	{
	}

	public void SetOnOkClickProc( System.Action proc )
	{
		m_OnOkClick = proc;
	}

	public void SetOnCanselClickProc( System.Action proc )
	{
		m_OnCanselClick = proc;
	}

	 
	void OnPointerClick( GameObject obj, BaseEventData event_data )
	{
		// DetailButton1 yields 1 and calls the OK callback. DetailButton2 or DetailButton0 call
		// cancel. A bare DetailButton, or a suffix that is not a number, only logs a warning.
		if( obj.name.IndexOf( BTN_NAME ) != -1 )
		{
			int num;
			if( int.TryParse(obj.name.Replace( BTN_NAME, string.Empty ), out num ) )
			{
				if( num == 1 )
				{
					if( m_OnOkClick != null )
					{
						m_OnOkClick();
					}
				}
				else
				{
					if( m_OnCanselClick != null )
					{
						m_OnCanselClick();
					}
				}
			}
			else
			{
				Debug.LogWarning("OnPointerClick name:"+obj.name);
			}
		}
		else
		{
			Debug.LogWarning("OnPointerClick name:"+obj.name);
		}
	}
}
