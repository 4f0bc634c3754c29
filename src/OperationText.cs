/*
 * Shows a one-line operation hint that scrolls inside its rect when too wide, and opens a help
 * dialog with the full text while the player holds it. SetText strips line breaks, measures the
 * result against the rect, picks a looping marquee or a centred one-shot scroll, and hands the
 * unstripped text to the dialog. The pointer handlers share m_IsDialogOperationView, so only a
 * press that opened the dialog leads to a close, on release or on exit. ScrollOut and IsScrollOut
 * let callers scroll the text away and wait until it is gone.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OperationText : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	private const float SCROLL_SPEED_FINISH = 100.0f;	//スクロールさせる速さ (スクロール終了時)
	private const float SCROLL_SPEED_FIRST  = 40.0f; 	//スクロールさせる速さ (初期化時)
	private const float SCROLL_SPEED_SLOW   = 2.0f; 	//スクロール時にテキストを流す速さ

	[SerializeField] private RectTransform m_TextRect;
	[SerializeField] private CanvasScrollText m_ScrollText;
	[SerializeField] private ContentSizeFitter m_TextContentSizeFitter;
    [SerializeField] private CanvasDialog m_CanvasDialog;

    /// <summary>
    /// Gates all three pointer handlers. SetEnableDialogOperation sets it, and SetText clears it
    /// when the text is empty.
    /// </summary>
    private bool m_IsDialogOperationEnable;
    private bool m_IsDialogOperationView;
    private bool m_IsOverTextLength;

    private const float DIALOG_POS_X = 0.0f;
    private const float DIALOG_POS_Y = 319.5f;

    /// <summary>
    /// フォントの初期化
    /// </summary>
    public void InitFont( Font font, Material mat = null )
	{
		m_ScrollText.SetFont( font, mat );
	}

	/// <summary>
	/// テキストの初期化
	/// </summary>
	public void InitCustomFontOffset( Vector2 offset, float line_spacing )
	{
		m_ScrollText.SetTextOffset( offset );
		m_ScrollText.SetLineSpacing( line_spacing );
	}

	/// <summary>
	/// テキストのセット
	/// </summary>
	public void SetText( string text )
	{
        // Empty text only switches the dialog off; nothing here switches it back on. The text must
        // not be null, since Replace below is called on it.
        if( string.IsNullOrEmpty( text ) && m_IsDialogOperationEnable )
        {
            // 入力されていない場合は機能をOFF
            m_IsDialogOperationEnable = false;
        }

		// Line breaks are removed without inserting spaces, so a text of Tap, newline, here is
		// shown as Taphere.
		string base_text = text.Replace( "\r\n", string.Empty ).Replace( "\r", string.Empty ).Replace( "\n", string.Empty );
		m_ScrollText.SetText( base_text );
		// Laying out before measuring lets the width check see the new text in this frame instead
		// of after the next layout pass.
		m_TextContentSizeFitter.SetLayoutHorizontal();
		// Only strictly wider text counts as overflow; text exactly as wide as the rect is treated
		// as fitting and centred.
		m_IsOverTextLength = m_ScrollText.GetTextWidth() > m_TextRect.rect.width;
		if( m_IsOverTextLength )
		{
			m_ScrollText.SetLoopEnable( true );
			m_ScrollText.SetCenterStopEnable( false );
			m_ScrollText.SetCenterWaitEnable( true );
			m_ScrollText.SetCenterWaitTiming( true, 45.0f );
			m_ScrollText.SetCenterWaitTime( 2.0f );
			m_ScrollText.SetScrollSpeed( SCROLL_SPEED_FIRST, SCROLL_SPEED_SLOW );
			m_ScrollText.Play( true );
		}
		else
		{
			// Fitting text is centred, runs at 40 for both speeds without looping, and stops at
			// the centre.
			m_ScrollText.ResetTextPosCenter();
			m_ScrollText.SetLoopEnable( false );
			m_ScrollText.SetScrollSpeed( SCROLL_SPEED_FIRST, SCROLL_SPEED_FIRST );
			m_ScrollText.Play( true );
			m_ScrollText.SetCenterStopEnable( true );
			m_ScrollText.SetCenterWaitTiming( false, SCROLL_SPEED_FIRST * 0.5f );
		}

        // ダイアログの初期化
        m_CanvasDialog.Init( text, CanvasDialog.BTN_TYPE.TEXT_ONLY, CanvasDialog.SIZE_TYPE.BATTLE_HELP );
        // The dialog was given the original text, line breaks included; this line zeroes the
        // anchored position of its first text element.
        m_CanvasDialog.GetText( 0 ).GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
	}

    /// <summary>
    /// ダイアログ操作の有効化をセット
    /// </summary>
    public void SetEnableDialogOperation( bool enable )
    {
        m_IsDialogOperationEnable = enable;
    }

    /// <summary>
    /// 押されたので判定
    /// </summary>
    public void OnPointerDown( PointerEventData event_data )
    {
        if( !m_IsDialogOperationEnable )
        {
            return;
        }

        // Unity gives mouse buttons negative pointer ids and the first touch id 0, so mouse
        // presses and the first finger pass this check.
        if( event_data.pointerId >= 1 )
        {
            // マルチタッチはしない
            return;
        }

        m_IsDialogOperationView = true;
        m_CanvasDialog.Open();
    }

    /// <summary>
    /// 離されたので判定
    /// </summary>
    public void OnPointerUp( PointerEventData event_data )
    {
        if( !m_IsDialogOperationEnable )
        {
            return;
        }

        // Only a press that opened the dialog closes it. Whichever of release or exit comes first
        // clears the flag, and the other then does nothing.
        if( m_IsDialogOperationView )
        {
            m_IsDialogOperationView = false;
            m_CanvasDialog.Close();
        }
    }

    /// <summary>
    /// 範囲外に移動したら消滅
    /// </summary>
    public void OnPointerExit( PointerEventData event_data )
    {
        if( !m_IsDialogOperationEnable )
        {
            return;
        }

        if( m_IsDialogOperationView )
        {
            m_IsDialogOperationView = false;
            m_CanvasDialog.Close();
        }
    }

	/// <summary>
	/// テキストをスクロールさせて終了させる
	/// </summary>
	public void ScrollOut()
	{
		// Switches off looping and centre pauses and scrolls at 100, so the text leaves quickly;
		// poll IsScrollOut to learn when it has gone.
		m_ScrollText.SetLoopEnable( false );
		m_ScrollText.SetScrollSpeed( SCROLL_SPEED_FINISH, SCROLL_SPEED_FINISH );
		m_ScrollText.SetCenterWaitEnable( false );
		m_ScrollText.SetCenterStopEnable( false );
		m_ScrollText.Play( false );
	}

    /// <summary>
    /// テキストのスクロールが終わったか取得
    /// </summary>
    public bool IsScrollOut()
	{
		return m_ScrollText.IsScrollFinish();
	}

    /// <summary>
    /// ダイアログのソートレイヤー名をセットで、前後関係を補正します
    /// </summary>
    public void SetDialogSortingLayerName( string sorting_layer_name )
    {
        m_CanvasDialog.SetSortingLayer( sorting_layer_name );
    }

    /// <summary>
    /// ダイアログの同レイヤー内での並び順をセットで、前後関係を補正します
    /// </summary>
    public void SetDialogOrderInLayer( int order_in_layer )
    {
        m_CanvasDialog.SetOrderInLayer( order_in_layer );
    }
}
