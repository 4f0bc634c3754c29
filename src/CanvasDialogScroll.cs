/*
 * Builds a modal dialog on a Canvas with a scrollable text page and zero, one or two buttons, and
 * animates it open and closed with LeanTween. Init sizes the background from m_SizeTable and
 * derives the text mask, scrollbar and button row positions from it. It then reuses or creates
 * text page 0 and the buttons, and destroys any buttons the chosen layout no longer keeps. Open
 * and Close move m_ViewState through OPEN to OPENED and CLOSE to CLOSED, and can also tween a fade
 * Image added by AddFade. Each button is named BTN_NAME plus a 1-based number when it is created,
 * and OnPointerClick parses that number back to report which button was pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/** 
* @file		CanvasDialogScroll.cs
* @brief	画面周りのUIをCanvasで作成するダイアログ
* @date		2016-12-07
*/

public class CanvasDialogScroll : MonoBehaviour
{
	/** CanvasDialogScroll.BTN_TYPE*/
	public enum BTN_TYPE
	{
		OK,			//!< 「OK」ボタンのみ
		YES_NO	,	//!< 「Yes」「No」ボタンの２択
		TEXT_ONLY,  //!< ボタンなし テキストのみ

		/// <summary>
		/// MAX is not a layout: Init's switch sends it to the default branch, which logs a warning,
		/// and any existing buttons are then destroyed.
		/// </summary>
		MAX
	}
	/** CanvasDialogScroll.SIZE_TYPE*/
	public enum SIZE_TYPE
	{
		MEDIUM,			//!< n マジックメニュ関係などほとんどのメニュー
		INFO_DIALOG ,	//!< n 利用規約、お知らせ

		MAX
	}
	/// <summary>
	/// OPEN and CLOSE are set when a tween starts; OPENED and CLOSED are set only from that tween's
	/// completion callback.
	/// </summary>
	public enum VIEW_STATE
	{
		INIT = 0,
		OPEN,
		OPENED,
		CLOSE,
		CLOSED,
	}
	

	// UI周りのパーツ
	[SerializeField]
	public Canvas m_Canvas;		//!< キャンバスUI
	[SerializeField]
	public GraphicRaycaster m_GraphicRaycaster;	//!< 外部からマスクされるのを防ぐためコンポーネントで変更するフラグ 最初にOFFにする

	[SerializeField]
	public RectTransform m_BgRectTrans;		//!< 最終的なダイアログの範囲
	[SerializeField]
	public RectTransform m_BgMaskTrans;		//!< ダイアログのマスク範囲
	[SerializeField]
	public RectTransform m_BgDispTrans;		//!< Hyphnationの親 スクロールさせたいのはこいつ

	[SerializeField]
	CanvasGroup m_CanvasGroup;
	[SerializeField]
	public Scrollbar	m_Scroll;
	[SerializeField]
	RectTransform	m_ScrollRect;

	//! ダイアログ表示ページ用テキストプレハブ
	[SerializeField]
	private GameObject m_DialogTextPrefab = null;

	//! ダイアログボタンプレハブ
	[SerializeField]
	private GameObject m_CanvasButtonPrefab = null;

	// ダイアログのボタン管理 -------------------------------------------
	const string	BTN_NAME = "DialogButton";	//!< ポップアップボタンのオブジェクト名
	/// <summary>
	/// This is the full spacing between the Yes and No centers; Init offsets each by half, so they
	/// sit 100 units left and right of the row center.
	/// </summary>
	readonly Vector3	BTN_WIDTH_OFS = new Vector3( 200.0f, 0.0f );	//!< 横並びボタンを配置する際の横幅オフセット

	const float		SCALE_TIME = 0.2f;						// ダイアログの開閉経過時間
	VIEW_STATE		m_ViewState = VIEW_STATE.INIT;
	/// <summary>
	/// When true, Close keeps the CanvasGroup visible and interactive and leaves the fade color in
	/// place; it is set through VisibleClosedEnable.
	/// </summary>
	bool			m_VisibleClosed = false;		// 閉じる時に完全に非表示にするか

	const float WINDOW_MARGIN_W = 40.0f;	//!< ウィンドウ遊び
	const float WINDOW_MARGIN_H = 30.0f;	//!< ウィンドウ遊び
	const float BTN_HEIGHT = 90.0f;		//!< ボタン幅 ボタンの占める範囲
	readonly Color	FADE_COLOR_DEFAULT = new Color( 0.0f, 0.0f, 0.0f,	0.7f );


	/// <summary>
	/// Rows follow SIZE_TYPE order and give the full dialog width and height; SIZE_TYPE.MAX has no
	/// row.
	/// </summary>
	readonly Vector2[] m_SizeTable =
	new Vector2[]{
		new Vector2(650.0f,		400.0f),		// MEDIUM
		new Vector2(960.0f,		600.0f),		// INFO_DIALOG

	};

	/// <summary>
	/// Init sets this from the measured text height; when Init gets null text, it keeps its
	/// previous value.
	/// </summary>
	bool	m_IsNeedScroll;			// ハイフネーションがスクロールしなければいけないか

	RectTransform m_MyRectTrans;						// RectTransform
	List<HyphenationJpn>		m_HyphnationList;
	/// <summary>
	/// Buttons are kept in creation order, and the button at index i is named BTN_NAME followed by
	/// i+1.
	/// </summary>
	List<CanvasButton>		m_ButtonList;			// ダイアログのページ管理

	/// <summary>
	/// Each SetOnClickProc overload sets one of these callbacks; OnPointerClick calls every one
	/// that is non-null, in declaration order.
	/// </summary>
	Action		m_OnPointerClick;
	Action<bool> m_OnPointerClickIsYes;
	Action<int>	m_OnPointerClickIdx;

	Color	m_FadeColor;
	/// <summary>
	/// AddFade creates this Image on this object; while it is null, Open and Close skip the fade
	/// tween.
	/// </summary>
	Image	m_FadeImage;		//!< 背景をフェードさせるなら

	/** ダイアログ作成 */
	public void Init( string text, CanvasDialogScroll.BTN_TYPE btn_type, CanvasDialogScroll.SIZE_TYPE size_type)
	{
		// この段階でダイアログ自身の大きさを求めておかないと、
		// ダイアログテキストががたつく


		// ダイアログが来る可能性のある画面領域をテーブルから設定
		Vector2 dialog_size = m_SizeTable[(int)size_type];
		// For MEDIUM, the background becomes 650 by 400.
		m_BgRectTrans.sizeDelta = dialog_size;

		//! ダイアログテキストスペースを設定 表示部ほどボタンの大きさがないので上にずらす
		m_BgMaskTrans.sizeDelta = new Vector2( dialog_size.x - WINDOW_MARGIN_W * 2.0f, dialog_size.y - WINDOW_MARGIN_H * 2.0f - BTN_HEIGHT );

		// 親の位置を指定
		Vector2 text_root = new Vector2( m_BgRectTrans.anchoredPosition.x, m_BgRectTrans.anchoredPosition.y );
		// Worked for MEDIUM: the mask is 570 by 250, so its center sits 200 - (30 + 125) = 45
		// above the background center, leaving 30 above it and 120 below it for the button row.
		text_root.y += dialog_size.y / 2.0f;		// 親の一番上に移動
		text_root.y -= ( WINDOW_MARGIN_H + m_BgMaskTrans.sizeDelta.y / 2.0f );	// 文章が出せる範囲の一番上まで移動

		// The scrollbar below takes the mask height and is placed with its left edge 8 units right
		// of the mask's right edge.
		m_BgMaskTrans.anchoredPosition = text_root;

		// スクロールバーサイズはセット
		m_ScrollRect.sizeDelta = new Vector2( m_ScrollRect.sizeDelta.x, m_BgMaskTrans.sizeDelta.y );

		// スクロールより右を指定
		m_ScrollRect.anchoredPosition = new Vector2( text_root.x + m_BgMaskTrans.sizeDelta.x / 2.0f + m_ScrollRect.sizeDelta.x / 2.0f + 8.0f, text_root.y);	//※　余白に違和感があるようなら実機で調整

		// スクロールさせる時、条件分岐が入るので
		// 一回、オープン時の価にしてから入れる
		Vector3 old_root_scale = m_BgRectTrans.localScale;
		// The text is measured at full scale and the old scale is restored afterwards, so Open
		// still animates from the collapsed scale left by Awake or Close.
		m_BgRectTrans.localScale = Vector3.one;

		// ここで親の位置から少し左にずらしておく
		text_root.x -= 10.0f;

		// With null text, no page is touched and m_IsNeedScroll is not recomputed.
		if( text != null )
		{
			// テキストを格納
			if( m_HyphnationList != null && m_HyphnationList.Count > 0 )
			{
				// 再利用
				m_HyphnationList[0].transform.localPosition = text_root;
				// The reused page is moved to the new origin, which is 10 units left of the mask
				// center.
				m_HyphnationList[0].SetText( text );
			}
			else
			{
				// AddText creates the list and page 0, so the lookups below have a page 0.
				AddText( text, text_root );
			}

			// 強制的に高さを合わせる
			var content_filter = m_HyphnationList[0].GetComponent<ContentSizeFitter>();
			if( content_filter != null ) {
				// This forces the fitter to recompute the height now, rather than at the next
				// layout pass, so sizeDelta.y below reflects the new text.
				content_filter.SetLayoutVertical();
			}
			// Scrolling is needed only when the text is strictly taller than the mask, for example
			// 300 against MEDIUM's 250.
			var text_rect = m_HyphnationList[0].GetComponent<RectTransform>();


			// テキストがマスクよりでかい時はスクロール
			m_IsNeedScroll = ( text_rect.sizeDelta.y > m_BgMaskTrans.sizeDelta.y );
		}
		
		// スクロールバーを上にする
		m_Scroll.value = 1.0f;
		
		// スクロールが必要なら、スクロールを表示する
		m_Scroll.gameObject.SetActive( m_IsNeedScroll );

		// 最終的なサイズに戻す
		m_BgRectTrans.localScale = old_root_scale;

		// ここでようやくボタン類を配置する

		// ボタン親（ダイアログ最下部）の位置を指定
		Vector3	btn_root = new Vector3( m_BgRectTrans.anchoredPosition.x, m_BgRectTrans.anchoredPosition.y );
		// Worked for MEDIUM: -200 + (400 - (250 + 30)) / 2 = -140, and the -10 below puts the
		// button row 150 below the background center.
		btn_root.y -= dialog_size.y / 2.0f;
		btn_root.y += (dialog_size.y - (m_BgMaskTrans.sizeDelta.y + WINDOW_MARGIN_H)) / 2.0f;	// ダイアログの一番下から求める

		//ダイアログテキストスペースを設定 余白で縮小表示できるかも
		btn_root.y -= 10.0f;

		// These are the indices of the buttons the chosen layout keeps; null means none are kept.
		List<int>	add_list = null;

		switch(btn_type)
		{
		case BTN_TYPE.OK:
			// ボタン１つ
			add_list = new List<int>{ 0 };

			// A reused button 0 gets its label and sprite reset, since it may have been the Yes
			// button of an earlier YES_NO layout.
			if( m_ButtonList != null && m_ButtonList.Count > 0 )
			{
				// 再利用
				m_ButtonList[0].SetText( StringTable.Instance.GetText("word_ok"), true );
				m_ButtonList[0].m_Rect.localPosition = btn_root;
				m_ButtonList[0].SetButtonSprite( CanvasButton.SPRITE.NORMAL );
			}
			else
			{
				// 新規追加
				AddButton( StringTable.Instance.GetText("word_ok"), btn_root );
			}
			break;
			
		case BTN_TYPE.YES_NO:
			// ボタン２つ
			add_list = new List<int>{ 0, 1 };

			// Existing buttons are reused as far as they go and only the missing ones are created,
			// so a list with one button gains only the No button.
			if( m_ButtonList != null )
			{
				if( m_ButtonList.Count > 1 )
				{
					m_ButtonList[0].SetText( StringTable.Instance.GetText("word_yes"), true );
					m_ButtonList[0].m_Rect.localPosition = ( btn_root - BTN_WIDTH_OFS/2.0f );
					m_ButtonList[0].SetButtonSprite( CanvasButton.SPRITE.DECIDE );
					
					m_ButtonList[1].SetText( StringTable.Instance.GetText("word_no"), true );
					m_ButtonList[1].m_Rect.localPosition = ( btn_root + BTN_WIDTH_OFS/2.0f );
					m_ButtonList[1].SetButtonSprite( CanvasButton.SPRITE.CANCEL );
				}
				else if( m_ButtonList.Count > 0 )
				{
					m_ButtonList[0].SetText( StringTable.Instance.GetText("word_yes"), true );
					m_ButtonList[0].m_Rect.localPosition = ( btn_root - BTN_WIDTH_OFS/2.0f );
					m_ButtonList[0].SetButtonSprite( CanvasButton.SPRITE.DECIDE );
					
					AddButton( StringTable.Instance.GetText("word_no"), ( btn_root + BTN_WIDTH_OFS/2.0f ) );	//新規追加
				}
				else
				{
					// リストが空なので新規追加
					AddButton( StringTable.Instance.GetText("word_yes"), ( btn_root - BTN_WIDTH_OFS/2.0f ) );
					AddButton( StringTable.Instance.GetText("word_no"), ( btn_root + BTN_WIDTH_OFS/2.0f ) );
				}
			}
			else
			{
				// クリエイトのみ
				AddButton( StringTable.Instance.GetText("word_yes"), ( btn_root - BTN_WIDTH_OFS/2.0f ) );
				AddButton( StringTable.Instance.GetText("word_no"), ( btn_root + BTN_WIDTH_OFS/2.0f ) );
			}
			break;

		// add_list stays null, so the cleanup below destroys every existing button.
		case BTN_TYPE.TEXT_ONLY:
			// ボタン無し
			break;

		default:
			Debug.LogWarning("Not supported btn_type !!!!! btn_type:" + btn_type );
			break;
		}

		// ダイアログボタン管理
		if( m_ButtonList != null && m_ButtonList.Count > 0 )
		{
			if( add_list != null && add_list.Count > 0 )
			{
				// ボタンの後ろから使用しなくなったものを削除
				add_list.Sort( ( idx, next ) => next - idx );

				// This only logs each kept index; the list is not changed.
				for (int i = 0, max = add_list.Count; i < max; i++)
				{
					Debug.Log("<color=#ffffff>idx:" + add_list[i] + "</color>");
				}

				// The loop walks from the end so RemoveAt does not shift indices still to be
				// checked; for OK after YES_NO, button 1 is destroyed and button 0 is kept.
				for( int i = m_ButtonList.Count-1; i >= 0; i-- )
				{
					if( add_list.Exists( (idx) => idx == i ) == false ) 
					{
						// 使わない
						Destroy( m_ButtonList[i].gameObject );
						m_ButtonList.RemoveAt(i);
					}
				}
			}
			else
			{
				// リストが使われなくなったので削除
				for (int i = m_ButtonList.Count-1; i >= 0; i--)
				{
					// Destroy takes effect at the end of the frame, but the list is cleared right
					// away so later code sees no buttons.
					Destroy ( m_ButtonList[i].gameObject );
				}
				m_ButtonList.Clear();
			}
		}

	}

	/** ソートさせるレイヤーを変更する　CS(1) */
	public void SetSortingLayer( string sorting_layer_name )
	{
		// overrideSorting makes this Canvas use its own sorting values rather than those of a
		// parent Canvas.
		m_Canvas.overrideSorting = true;
		m_Canvas.sortingLayerName = sorting_layer_name;
	}
	/** レイヤー内のソートオーダーを変更する CS(1) */
	public void SetOrderInLayer( int order_in_layer )
	{
		m_Canvas.overrideSorting = true;
		m_Canvas.sortingOrder = order_in_layer;		// ソートオーダーを強制する
	}

	/** ダイアログの座標を変更　CS(2) */
	public void SetDialogPosition( Vector2 pos )
	{
		m_BgRectTrans.anchoredPosition = pos;
	} 

	public VIEW_STATE GetViewState()
	{
		return m_ViewState;
	}

	public void Open()
	{
		m_ViewState = VIEW_STATE.OPEN;

		// Input and visibility are restored before the tween starts, since Close may have zeroed
		// them.
		m_CanvasGroup.interactable = true;
		m_CanvasGroup.blocksRaycasts = true;
		// The scrollbar value set next differs slightly from the 1.0 left by Init, so it counts as
		// a change.
		m_CanvasGroup.alpha = 1.0f;

		// 最初から動かしたいので
		m_Scroll.value = 1.0f - 0.00001f;

		// 広がるアニメーション
		if( LeanTween.isTweening( m_BgRectTrans.gameObject ) ) {
			// Canceling first leaves a single scale tween on the background; a canceled Close
			// never reaches its completion, so it cannot hide the dialog after this Open.
			LeanTween.cancel( m_BgRectTrans.gameObject );
		}
		LeanTween.scale( m_BgRectTrans, Vector3.one, SCALE_TIME)
			.setEase(LeanTweenType.easeOutBounce )
			.setOnComplete( ()=>{
				m_ViewState = VIEW_STATE.OPENED;
			} );

		if( m_FadeImage != null ) {
			// フェード色を付けるアニメーション
			if( LeanTween.isTweening( m_MyRectTrans.gameObject ) ) {
				LeanTween.cancel( m_MyRectTrans.gameObject );
			}
			// This tweens the Image added by AddFade from its current color to m_FadeColor.
			LeanTween.color( m_MyRectTrans, m_FadeColor, SCALE_TIME );
		}
	}

	public void Close( Action on_complete = null )
	{
		m_ViewState = VIEW_STATE.CLOSE;

		if( LeanTween.isTweening( m_BgRectTrans.gameObject ) ) {
			LeanTween.cancel( m_BgRectTrans.gameObject );
		}
		// Only the x scale collapses, which matches the hidden scale set in Awake.
		LeanTween.scale( m_BgRectTrans, new Vector3(0.0f, 1.0f, 1.0f ), SCALE_TIME)
			.setEase(LeanTweenType.easeOutExpo )
			.setOnComplete( ()=>{
				m_ViewState = VIEW_STATE.CLOSED;

				// With m_VisibleClosed set, the dialog stays drawn and clickable at zero width.
				if( m_VisibleClosed == false )
				{
					// 完全に非表示にして
					m_CanvasGroup.interactable = false;
					m_CanvasGroup.blocksRaycasts = false;
					m_CanvasGroup.alpha = 0.0f;
				}
			
				// on_complete runs only once the close tween finishes and the state is already
				// CLOSED.
				if( on_complete != null ){
					on_complete();
				}

				
			} );

		if( m_FadeImage != null && m_VisibleClosed == false ) {
			// フェード色を解除するアニメーション

			if( LeanTween.isTweening( m_MyRectTrans.gameObject ) ) {
				LeanTween.cancel( m_MyRectTrans.gameObject );
			}
			// The target is the fade color with alpha 0, the same state that AddFade starts from.
			LeanTween.color( m_MyRectTrans, new Color(m_FadeColor.r, m_FadeColor.g, m_FadeColor.b, 0.0f ), SCALE_TIME );
		}


	}

	public void VisibleClosedEnable( bool enable )
	{
		m_VisibleClosed = enable;
	}

	/** ダイアログにテキストを一ページ追加　CS(3) */
	public int AddText( string text, Vector3 pos )
	{
		// プレハブのrootをセットし、座標を設定して
		GameObject text_obj = GameObject.Instantiate( m_DialogTextPrefab );
		// SetParent with false keeps the prefab's local values, so pos is local to m_BgDispTrans.
		text_obj.transform.SetParent( m_BgDispTrans, false );
		text_obj.transform.localPosition = pos;

		// テキストをセットする
		HyphenationJpn hypnation = text_obj.GetComponent<HyphenationJpn>();
		hypnation.SetText( text );

		// テキスト配列にこのインスタンスを追加
		if( m_HyphnationList == null ) {
			m_HyphnationList = new List<HyphenationJpn>();
		}
		// The returned index is this page's position in the list, 0 for the first page.
		m_HyphnationList.Add( hypnation );

		// 配列ページ番号を渡す
		return ( m_HyphnationList.Count - 1 );	// 最後にいるから
	}

	/** ダイアログにテキストを一ページ追加　CS(3) */
	public int AddText( string text )
	{
		// The page is placed at the origin of m_BgDispTrans.
		return AddText( text, Vector3.zero );
	}

	/** ダイアログにテキストが格納されていたらそのテキストを返す　CS(3) 編集禁止*/
	public HyphenationJpn GetText( int idx ) 
	{
		// Returns null and logs when the list does not exist, idx is not below the count, or the
		// entry is null.
		if( m_HyphnationList != null &&
		   idx < m_HyphnationList.Count && m_HyphnationList[idx] != null
		   ) {
			return m_HyphnationList[idx];
		}
		Debug.LogWarning("Failed GetText !!!!! texts:" + ( (object)m_HyphnationList ?? "null" ) + " idx:" + idx );
		return null;
	}

	/** ダイアログにボタンを追加　CS(3) */
	public int AddButton( string btn_text, Vector3 pos )
	{
		// プレハブのrootをセットして、座標を設定
		GameObject btn_obj = GameObject.Instantiate( m_CanvasButtonPrefab );
		btn_obj.transform.SetParent( m_BgRectTrans, false );
		btn_obj.transform.localPosition = pos;

		// テキストをセットして
		CanvasButton canvas_button = btn_obj.GetComponent<CanvasButton>();
		// Every button routes its clicks to OnPointerClick, and the handler is set before the
		// label as the existing note requires.
		canvas_button.m_EventBtn.SetPointerClickProc( OnPointerClick );	// 先に設定しないと
		// The sprite is then chosen by looking up the label in CanvasButton's text lists; a label
		// found in none of them gets no SetButtonSprite call.
		canvas_button.SetText( btn_text, true );

		//ボタンのテキストに合わせてスプライトを貼り替え
		// ※　共通テキストの時はリストを参考に　そうでない時は毎回フレーム置くから
		if( CanvasButton.NORMAL_BTN_TEXT.Contains( btn_text ) )
		{
			// NORMAL
			canvas_button.SetButtonSprite( CanvasButton.SPRITE.NORMAL );
		}
		else if( CanvasButton.DECIDE_BTN_TEXT.Contains( btn_text ) )
		{
			//DECIDE
			canvas_button.SetButtonSprite( CanvasButton.SPRITE.DECIDE );
		}else if( CanvasButton.CANCEL_BTN_TEXT.Contains( btn_text ) )
		{
			// CANCEL
			canvas_button.SetButtonSprite( CanvasButton.SPRITE.CANCEL );
		}
		
		// ボタン配列にこのインスタンスを追加
		if( m_ButtonList == null ) {
			m_ButtonList = new List<CanvasButton>();
		}

		// インスタンスにIDを設定し、リストに追加
		canvas_button.name = BTN_NAME + ( m_ButtonList.Count + 1 );
		m_ButtonList.Add( canvas_button );

		// 配列ページ番号を渡す
		return ( m_ButtonList.Count - 1 );	// 最後にいるから
	}

	/** ダイアログにボタンが格納されていたらそのポインタを返す　CS(3) 編集禁止*/
	public CanvasButton GetButton( int idx ) 
	{
		// Returns null and logs under the same conditions as GetText.
		if( m_ButtonList != null &&
		    idx < m_ButtonList.Count && m_ButtonList[idx] != null
		   ) {
			return m_ButtonList[idx];
		}
		Debug.LogWarning("Failed GetButton !!!!! buttons:" + ( (object)m_ButtonList ?? "null" ) + " idx:" + idx );
		return null;
	}

	public void SetOnClickProc( Action proc )
	{
		m_OnPointerClick = proc;
	}
	public void SetOnClickProc( Action<bool> proc )
	{
		m_OnPointerClickIsYes = proc;
	}
	public void SetOnClickProc( Action<int> proc )
	{
		m_OnPointerClickIdx = proc;
	}

	/** ダイアログの背景を薄暗くする 半透明 指定色 */
	public void AddFade()
	{
		AddFade( FADE_COLOR_DEFAULT );
	}
	public void AddFade( Color color )
	{
		if( m_FadeImage == null ) {
			// The Image is added once, on this dialog's own object, which is the object Open and
			// Close tween through m_MyRectTrans.
			m_FadeImage = gameObject.AddComponent<Image>();
		}
		m_FadeColor = color;
		// The fade starts fully transparent, and Open raises its alpha to that of m_FadeColor.
		m_FadeImage.color = new Color(color.r, color.g, color.b, 0.0f);

		// This moves this object to the end of its sibling order, so it draws after its siblings.
		m_FadeImage.transform.SetAsLastSibling();	// 自身より上に表示しておきたいので　色づけ対象子オブジェクトをそのひとつ上の層にもってく
	}

	void Awake()
	{
		m_MyRectTrans = gameObject.GetComponent<RectTransform>();
		// A zero x scale hides the background without changing the CanvasGroup; Open scales it
		// back to one.
		m_BgRectTrans.localScale = new Vector3(0.0f, 1.0f, 1.0f );	// 最初は出現させない
	}

	void OnPointerClick( GameObject obj, UnityEngine.EventSystems.BaseEventData event_data )
	{
		// Only objects whose name contains the button prefix count; any other object is logged and
		// ignored.
		if( obj.name.IndexOf( BTN_NAME ) != -1 ) {

			if( m_OnPointerClick != null ) {
				// 最初にセットした値にジャンプ
				m_OnPointerClick();
			}

			// The name without the prefix is parsed, so DialogButton1 yields 1; in a YES_NO layout
			// that is Yes, hence idx == 1 below.
			int idx = int.Parse( obj.name.Replace(BTN_NAME, string.Empty) );	// 名前からインデックスを取得

			if( m_OnPointerClickIsYes != null ) {
				m_OnPointerClickIsYes( idx == 1 );
			}
			if( m_OnPointerClickIdx != null ) {
				m_OnPointerClickIdx( idx );
			}
		}
		else
		{
			Debug.LogWarning("OnPointerClick name:" + obj.name );
		}
	}
}
