/*
 * Runs a two-step surrender confirmation dialog. Open resets the flags, shows the first message,
 * builds two buttons on first use, scales the label and dialog in and fades the backdrop. Clicks
 * are ignored while m_IsScaleNow is set during scale tweens. Choosing yes in the first step
 * collapses the dialog and reopens it with the second message and the button roles swapped. The
 * second step records the answer in m_IsGiveup before CloseAll hides everything; callers poll
 * IsClosed and IsGiveup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 降参確認ダイアログ
/// </summary>
public class GiveupConfirm : MonoBehaviour
{
	private enum PHASE
	{
		FIRST_CONFIRM		= 0,	//		「(属性カード)の数が回復しますが、降参しますか？」
		SECOND_CONFIRM		= 1,	//		「一度降参すると試合を再開することは出来ません。本当に降参しますか？」
	}

	[SerializeField]
	private Canvas m_Canvas = null;					// ダイアログ背景
	[SerializeField]
	private UnityEngine.UI.GraphicRaycaster m_GraphicRaycaster = null;
	[SerializeField]
	private RectTransform m_ConfirmLabelRect = null;	// 確認テキスト
	[SerializeField]
	private Text m_ConfirmText = null;					// 確認テキスト
	[SerializeField]
	private RectTransform m_DialogRect = null;
	[SerializeField]
	private CanvasGroup m_CanvasGroup = null;				// DialogRect
	[SerializeField]
	private GameObject m_CanvasButtonPrefab = null;			//ボタン部品
	[SerializeField]
	private Sprite m_DecideButtonSprite = null;
	[SerializeField]
	private Sprite m_CancelButtonSprite = null;

	/// <summary>
	/// Buttons are named GiveupButton1, GiveupButton2 and so on; OnPointerClick reads the number
	/// after this prefix to tell them apart.
	/// </summary>
	private const string		BTN_NAME					= "GiveupButton";
	/// <summary>
	/// Button 1 sits left of the dialog centre and button 2 right.
	/// </summary>
	private readonly Vector3	BTN_POS_1					= new Vector3(-120.0f, 0.0f, 000.0f );
	private readonly Vector3	BTN_POS_2					= new Vector3( 120.0f, 0.0f, 000.0f );
	
	private const float			SCALE_TIME					= 0.2f;		// Scale演出時間
	
	private readonly Color		FADE_COLOR					= new Color( 0.0f, 0.0f, 0.0f, 0.3f );		// 透過色

	private PHASE				m_Phase;
	private RectTransform		m_MyRectTrans		= null;
	private List<Text>			m_TextList			= null;
	
	private List<CanvasButton>	m_ButtonList		= null;

	private bool				m_IsClosed			= false;		// 閉じたかどうか
	private bool				m_IsGiveup			= false;		// 降参したかどうか

	private bool				m_IsScaleNow		= false;		// Scale演出中フラグ

	#region public
	public void SetSortingLayer( string sorting_layer_name )
	{
		// overrideSorting is turned on so this canvas's own layer is used instead of the parent
		// canvas's.
		m_Canvas.overrideSorting	= true;
		m_Canvas.sortingLayerName	= sorting_layer_name;
	}

	public void SetOrderInLayer( int order_in_layer )
	{
		m_Canvas.overrideSorting = true;
		m_Canvas.sortingOrder    = order_in_layer;
	}
	
	/// <summary>
	/// 閉じたか
	/// </summary>
	public bool IsClosed()
	{
		return m_IsClosed;
	}
	
	/// <summary>
	/// 降参したか
	/// </summary>
	public bool IsGiveup()
	{
		return m_IsGiveup;
	}

	public void Open()
	{
		this.m_IsClosed			= false;
		this.m_IsGiveup			= false;
		// Blocks clicks until the dialog's opening tween finishes.
		this.m_IsScaleNow		= true;

		m_Phase					= PHASE.FIRST_CONFIRM;
		
		m_CanvasGroup.interactable		= true;
		m_CanvasGroup.blocksRaycasts	= true;
		m_CanvasGroup.alpha				= 1.0f;

		m_ConfirmText.text = StringTable.Instance.GetText( "Battle_Giveup_Confirm_First" );

		// Buttons are created once and reused on later opens.
		if ( this.m_ButtonList == null || this.m_ButtonList.Count <= 0 )
		{
			m_ButtonList	= new List<CanvasButton>();

			AddButton( string.Empty, BTN_POS_1 );
			AddButton( string.Empty, BTN_POS_2 );
			
			m_ButtonList[ 0 ].m_EventBtn.SetPointerClickProc( this.OnPointerClick );
			m_ButtonList[ 1 ].m_EventBtn.SetPointerClickProc( this.OnPointerClick );

			// Both buttons are widened to 200 while keeping their height.
			RectTransform rect		= m_ButtonList[0].m_EventBtn.transform as RectTransform;
			rect.sizeDelta			= new Vector2( 200.0f, rect.sizeDelta.y );

			rect					= m_ButtonList[1].m_EventBtn.transform as RectTransform;
			rect.sizeDelta			= new Vector2( 200.0f, rect.sizeDelta.y );
		}
		
		// Labels and sprites are set again on every open because OpenScond swaps them.
		m_ButtonList[ 0 ].SetTextFromStringTable( "word_yes", true );
		m_ButtonList[ 1 ].SetTextFromStringTable( "word_no", true );
		m_ButtonList[ 0 ].m_BtnImage.sprite = m_DecideButtonSprite;
		m_ButtonList[ 1 ].m_BtnImage.sprite = m_CancelButtonSprite;

		// リセット
		if ( LeanTween.isTweening( m_ConfirmLabelRect.gameObject ) )
		{
			// Cancelling first keeps an unfinished close tween from fighting the new open.
			LeanTween.cancel( m_ConfirmLabelRect.gameObject );
		}
		LeanTween.scale( m_ConfirmLabelRect, Vector3.one, SCALE_TIME ).setEase( LeanTweenType.easeOutBack );

		// リセット
		if ( LeanTween.isTweening( m_DialogRect.gameObject ) )
		{
			LeanTween.cancel( m_DialogRect.gameObject );
		}
		LeanTween.scale( m_DialogRect, Vector3.one, SCALE_TIME ).setEase( LeanTweenType.easeOutBack ).setOnComplete( () =>
		{
			// Only the dialog tween's completion clears m_IsScaleNow; the label and backdrop
			// tweens share its 0.2 s duration.
			this.m_IsScaleNow = false;
		} );

		if ( LeanTween.isTweening( m_MyRectTrans.gameObject ) )
		{
			LeanTween.cancel( m_MyRectTrans.gameObject );
		}
		// Fades the backdrop toward black at 0.3 alpha.
		LeanTween.color( m_MyRectTrans, this.FADE_COLOR, SCALE_TIME );

	}

	private void CloseFirst()
	{
		// Stays set across both halves of the transition; OpenScond's completion clears it.
		m_IsScaleNow = true;
		
		// リセット
		if ( LeanTween.isTweening( m_DialogRect.gameObject ) )
		{
			LeanTween.cancel( m_DialogRect.gameObject );
		}
		// Collapses the dialog vertically, then reopens it with the second message from the
		// completion callback; the label keeps its scale.
		LeanTween.scale( m_DialogRect, new Vector3( 1.0f, 0.0f, 1.0f ), SCALE_TIME ).setEase( LeanTweenType.easeInBack ).setOnComplete( () =>
		{
			this.OpenScond();
		} );
	}

	private void OpenScond()
	{
		m_ConfirmText.text = StringTable.Instance.GetText( "Battle_Giveup_Confirm_Second" );
		
		// Order swaps: button 1 (left) becomes no and button 2 becomes yes, matching the
		// second-phase branch in OnPointerClick.
		m_ButtonList[ 0 ].SetTextFromStringTable( "word_no", true );
		m_ButtonList[ 1 ].SetTextFromStringTable( "word_yes", true );
		m_ButtonList[ 0 ].m_BtnImage.sprite = m_CancelButtonSprite;
		m_ButtonList[ 1 ].m_BtnImage.sprite = m_DecideButtonSprite;
		
		// リセット
		if ( LeanTween.isTweening( m_DialogRect.gameObject ) )
		{
			LeanTween.cancel( m_DialogRect.gameObject );
		}
		LeanTween.scale( m_DialogRect, new Vector3( 1.0f, 1.0f, 1.0f ), SCALE_TIME ).setEase( LeanTweenType.easeOutBack ).setOnComplete( () =>
		{
			this.m_IsScaleNow = false;
		} );
	}
	
	public void CloseAll( Action on_complete = null )
	{
		m_IsScaleNow = true;
		
		// リセット
		if ( LeanTween.isTweening( m_ConfirmLabelRect.gameObject ) )
		{
			LeanTween.cancel( m_ConfirmLabelRect.gameObject );
		}
		LeanTween.scale( m_ConfirmLabelRect, new Vector3( 1.0f, 0.0f, 1.0f ), SCALE_TIME ).setEase( LeanTweenType.easeInBack );
		
		// リセット
		if ( LeanTween.isTweening( m_DialogRect.gameObject ) )
		{
			LeanTween.cancel( m_DialogRect.gameObject );
		}
		// After the collapse the group is hidden and stops taking input, m_IsClosed is set, and
		// then on_complete runs. The label tween runs alongside without a callback.
		LeanTween.scale( m_DialogRect, new Vector3( 1.0f, 0.0f, 1.0f ), SCALE_TIME ).setEase( LeanTweenType.easeInBack ).setOnComplete( () =>
		{
			this.m_IsClosed					= true;
			m_CanvasGroup.interactable		= false;
			m_CanvasGroup.blocksRaycasts	= false;
			m_CanvasGroup.alpha				= 0.0f;

			if ( on_complete != null )
			{
				on_complete();
			}
		} );

		if ( LeanTween.isTweening( m_MyRectTrans.gameObject ) )
		{
			LeanTween.cancel( m_MyRectTrans.gameObject );
		}
		// Fades the backdrop to full transparency while keeping its black colour.
		LeanTween.color( m_MyRectTrans, new Color( this.FADE_COLOR.r, this.FADE_COLOR.g, this.FADE_COLOR.b, 0.0f ), SCALE_TIME );
	}
	
	
	public int AddButton( string btn_text, Vector3 pos )
	{
		GameObject btn_obj		= GameObject.Instantiate( m_CanvasButtonPrefab );
		
		// Parenting under the dialog makes the button scale with it; false keeps the prefab's
		// local layout.
		btn_obj.transform.SetParent( m_DialogRect, false );
		btn_obj.transform.localPosition	= pos;
		
		// Blink-effect objects in the prefab are destroyed, so these buttons do not blink.
		CustomImageBlink[] blink_list = btn_obj.GetComponentsInChildren<CustomImageBlink>();
		if( blink_list != null )
		{
			for( int i=0;i < blink_list.Length;i++ )
			{
				GameObject.Destroy( blink_list[i].gameObject );
			}
		}
		
		CanvasButton canvas_btn	= btn_obj.GetComponent<CanvasButton>();
		canvas_btn.m_EventBtn.SetPointerClickProc( this.OnPointerClick );
		
		canvas_btn.SetText( btn_text, true );
		
		if ( m_ButtonList == null )
		{
			m_ButtonList = new List<CanvasButton>();
		}
		// The name number is 1-based and follows list order, so the returned index is that number
		// minus one: GiveupButton1 is at index 0.
		canvas_btn.name	= BTN_NAME  + ( m_ButtonList.Count + 1 );
		m_ButtonList.Add( canvas_btn );
		
		return m_ButtonList.Count - 1;
	}


	#endregion	// public

	#region private

	// Use this for initialization
	void Awake()
	{
		m_MyRectTrans = this.gameObject.GetComponent<RectTransform>();
		
		// Label and dialog start collapsed (y scale 0) so that Open can grow them.
		m_ConfirmLabelRect.localScale	= new Vector3( 1.0f, 0.0f, 1.0f );
		m_DialogRect.localScale			= new Vector3( 1.0f, 0.0f, 1.0f );
	}

	private void OnPointerClick( GameObject obj, BaseEventData event_data )
	{
		// Dropping clicks during any scale tween prevents a second choice mid-transition.
		if ( this.m_IsScaleNow ) { return; }

		if ( obj.name.IndexOf( BTN_NAME ) != -1 )
		{
			// int.Parse throws if the part after the prefix is not a number.
			int button_num = int.Parse( obj.name.Replace( BTN_NAME, string.Empty ) );
			
			if ( m_Phase == PHASE.FIRST_CONFIRM )
			{
				// First phase: button 1 is yes and advances; button 2 is no and closes.
				if ( button_num == 1 )
				{
					m_Phase	= PHASE.SECOND_CONFIRM;
					CloseFirst();
				}
				else if ( button_num == 2 )
				{
					CloseAll( () =>{
						this.m_IsClosed = true;
					} );
				}
			}
			else if ( m_Phase == PHASE.SECOND_CONFIRM )
			{
				// Second phase: the buttons are swapped, so only button 2 (yes) sets m_IsGiveup,
				// and either choice closes.
				if ( button_num == 1 )
				{
					// いいえ押下
				}
				else if ( button_num == 2 )
				{
					// はい押下
					m_IsGiveup	= true;
				}
				
				CloseAll( () =>{
					this.m_IsClosed = true;
				} );	
			}
		}
		else
		{
			Debug.LogWarning( "OnPointerClick name:" + obj.name );
		}
	}
	#endregion
}
