/*
 * Holds one UI tab's ID, label, image, shadow and button, which a list creates and numbers through
 * SetID. SetActiveTab switches the tab between an active look (raised, white, larger text, shadow)
 * and an inactive look (lower, grey tab, black text, no shadow). In both states the font shrinks
 * for labels longer than six characters.
 */
using UnityEngine;
using UnityEngine.UI;

class MenuTab : MonoBehaviour
{
	[SerializeField]
	private RectTransform	m_RectTrans;
	[SerializeField]
	private Image			m_Image;
	[SerializeField]
	public EventButtonScale m_EventBtn;
	// テキスト.
	[SerializeField]
	private Text	m_Text;
	[SerializeField]
	private Shadow	m_TextShadow;


	[SerializeField]
	private int 	m_TabID;

	private static readonly Color ACTIVE_TAB_COLOR      = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	private static readonly Color INACTIVE_TAB_COLOR    = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
	private static readonly Color ACTIVE_TEXT_COLOR     = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	private static readonly Color INACTIVE_TEXT_COLOR    = new Color( 0.0f, 0.0f, 0.0f, 1.0f );
	private const int ACTIVE_FONT_SIZE    = 22;		// アクティブ.
	private const int INACTIVE_FONT_SIZE  = 20;		// 非アクティブ.
	private const int STR_MAX_NUM		  = 6;		// 基準文字数.
	private const int STR_ADJUST	      = 3;		// 長い文字数調整文字数.
	private const float ACTIVE_POS_Y      = 170.0f;
	private const float INACTIVE_POS_Y    = 164.0f;


	public void SetID( int tab_id, string tab_text )
	{
		// The GameObject is renamed after the ID, for example "Tab2".
		name = "Tab" + tab_id;
		m_TabID = tab_id;
		m_Text.text = tab_text;
	}

	public int GetID()
	{
		return m_TabID;
	}

	public void SetAsFirstSibling()
	{
		m_RectTrans.SetAsFirstSibling();
	}

	public void SetAsLastSibling()
	{
		m_RectTrans.SetAsLastSibling();
	}


	//! アクティブ化.
	public void SetActiveTab( bool active )
	{
		Vector3 pos = m_RectTrans.localPosition;
		// Z is forced to -10 in both states; Y comes from the active or inactive constant, and X
		// is kept.
		pos.z = -10.0f;
		
		if( active )
		{
			pos.y = ACTIVE_POS_Y;
			m_Image.color = ACTIVE_TAB_COLOR;
			m_Text.color = ACTIVE_TEXT_COLOR;
			int font_size = ACTIVE_FONT_SIZE;
			if( m_Text.text.Length > STR_MAX_NUM )
			{
				// Each character past six takes 3 points off: 8 characters active gives 22 - 6 =
				// 16, and 14 characters gives -2, which is raised to 1.
				font_size -= STR_ADJUST * ( m_Text.text.Length - STR_MAX_NUM );
				if( font_size < 0 )
				{
					font_size = 1;
				}
			}
			m_Text.fontSize = font_size;
			m_TextShadow.effectDistance = new Vector2(2.0f,-2.0f);
		}
		else
		{
			pos.y = INACTIVE_POS_Y;
			m_Image.color = INACTIVE_TAB_COLOR;
			m_Text.color = INACTIVE_TEXT_COLOR;
			int font_size = INACTIVE_FONT_SIZE;
			if( m_Text.text.Length > STR_MAX_NUM )
			{
				font_size -= STR_ADJUST * ( m_Text.text.Length - STR_MAX_NUM );
				if( font_size < 0 )
				{
					font_size = 1;
				}
			}
			m_Text.fontSize = font_size;
			// The inactive state removes the shadow offset that the active state sets to (2,-2).
			m_TextShadow.effectDistance = Vector2.zero;
		}

		m_RectTrans.localPosition = pos;
	}

}
