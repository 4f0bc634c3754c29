/*
 * Sizes a background rect around a text element. SetText and SetWidth first let the text's
 * ContentSizeFitter resize the text rect. UpdateRectSize then grows the background to at least the
 * text size plus the frame margin on each axis. The Fit methods instead copy the text rect's size
 * straight onto the background.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasTextWindow : MonoBehaviour
{
	public const float WINDOW_WIDTH_DEFAULT = 300.0f;

	public const float FRAME_WIDTH = 20.0f;
	public const float FRAME_HEIGHT = 16.0f;

	[SerializeField] public RectTransform m_BgRect;
	[SerializeField] public CustomImage m_BgImage;

	[SerializeField] private Text m_Text;
	[SerializeField] private RectTransform m_TextRect;
	[SerializeField] private ContentSizeFitter m_TextContentSizeFitter;

	public void SetTextFromStringTable(string text_label)
	{
		// Looks up the label in the string table singleton, then proceeds as SetText does.
		SetText(StringTable.Instance.GetText(text_label));
	}

	public void SetText(string text)
	{
		m_Text.text = text;

		if(m_TextContentSizeFitter != null)
		{
			UpdateTextRectFit();
		}
		UpdateRectSize();
	}

	public string GetText() { return m_Text.text; }

	public void SetWidth( float width )
	{
		// The width is applied before fitting, and UpdateRectSize may widen it again if the text
		// plus frame does not fit.
		m_BgRect.sizeDelta = new Vector2( width, m_BgRect.sizeDelta.y );

		if(m_TextContentSizeFitter != null)
		{
			UpdateTextRectFit();
		}
		UpdateRectSize();
	}

	public void UpdateTextRectFit()
	{
		if(m_TextContentSizeFitter != null)
		{
			// Only axes the fitter controls are laid out; Unconstrained axes are left as they are.
			if(m_TextContentSizeFitter.horizontalFit != ContentSizeFitter.FitMode.Unconstrained)
			{
				m_TextContentSizeFitter.SetLayoutHorizontal();
			}

			if(m_TextContentSizeFitter.verticalFit != ContentSizeFitter.FitMode.Unconstrained)
			{
				m_TextContentSizeFitter.SetLayoutVertical();
			}
		}
		else
		{
			Debug.LogWarning("Faield UpdateContentFit !!!!! fitter is null");
		}
	}

	public void UpdateTextBgRectFit()
	{
		m_BgRect.sizeDelta = m_TextRect.sizeDelta;
	}

	public void UpdateTextBgRectFitWidth()
	{
		m_BgRect.sizeDelta = new Vector2( m_TextRect.sizeDelta.x, m_BgRect.sizeDelta.y );
	}

	public void UpdateTextBgRectFitHeight()
	{
		m_BgRect.sizeDelta = new Vector2( m_BgRect.sizeDelta.x, m_TextRect.sizeDelta.y );
	}

	public void UpdateRectSize()
	{
		float width = m_BgRect.sizeDelta.x;
		// Example: text width 300 and background 310 give 320 >= 310, so width becomes 320. The
		// background only changes when it is no wider than text plus frame, and it is then set to
		// exactly that.
		if(m_TextRect.rect.width + FRAME_WIDTH >= m_BgRect.rect.width)
		{
			// Skipped when the text's x anchors differ, since its width is then stretched by its
			// parent rather than set on its own.
			if(m_TextRect.anchorMin.x == m_TextRect.anchorMax.x)
			{
				width = m_TextRect.rect.width + FRAME_WIDTH;
			}
		}

		float height = m_BgRect.sizeDelta.y;
		if(m_TextRect.rect.height + FRAME_HEIGHT >= m_BgRect.rect.height)
		{
			if(m_TextRect.anchorMin.y == m_TextRect.anchorMax.y)
			{
				height = m_TextRect.rect.height + FRAME_HEIGHT;
			}
		}

		m_BgRect.sizeDelta = new Vector2( width, height );
	}

	public void UpdateRectSizeWidth()
	{
		// Same rule as UpdateRectSize, on the width only; height is kept.
		float width = m_BgRect.sizeDelta.x;
		if(m_TextRect.rect.width + FRAME_WIDTH >= m_BgRect.rect.width)
		{
			if(m_TextRect.anchorMin.x == m_TextRect.anchorMax.x)
			{
				width = m_TextRect.rect.width + FRAME_WIDTH;
			}
		}

		float height = m_BgRect.sizeDelta.y;

		m_BgRect.sizeDelta = new Vector2( width, height );
	}

	public void UpdateRectSizeHeight()
	{
		float width = m_BgRect.sizeDelta.x;

		float height = m_BgRect.sizeDelta.y;
		// Same rule as UpdateRectSize, on the height only; width is kept.
		if(m_TextRect.rect.height + FRAME_HEIGHT >= m_BgRect.rect.height)
		{
			if(m_TextRect.anchorMin.y == m_TextRect.anchorMax.y)
			{
				height = m_TextRect.rect.height + FRAME_HEIGHT;
			}
		}

		m_BgRect.sizeDelta = new Vector2( width, height );
	}
}
