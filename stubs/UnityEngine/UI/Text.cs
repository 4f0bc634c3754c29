// Stand-in for the Unity engine: Text, a UI label that keeps its string and font settings; nothing is drawn.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic, ILayoutElement
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;
		[SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
		[SerializeField] float m_LineSpacing = 1f;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public FontStyle fontStyle
		{
			get { return m_FontStyle; }
			set { m_FontStyle = value; }
		}

		// Nothing is drawn: the alignment is not kept.
		public TextAnchor alignment
		{
			set { }
		}

		public float lineSpacing
		{
			get { return m_LineSpacing; }
			set { m_LineSpacing = value; }
		}

		// No font is measured: a character is taken as fontSize wide when full-width (beyond Latin-1) and half that otherwise.
		float CharWidth(char c)
		{
			return c > '\u00ff' ? m_FontSize : m_FontSize * 0.5f;
		}

		// The text as shown: rich text tags are not counted.
		string ShownText()
		{
			return System.Text.RegularExpressions.Regex.Replace(m_Text, "</?(b|i|size|color|material|quad)(=[^>]*)?>", "");
		}

		// The width of the widest line, unwrapped (what a ContentSizeFitter sizes the label to).
		public virtual float preferredWidth
		{
			get
			{
				float widest = 0f;
				foreach (string line in ShownText().Split('\n'))
				{
					float w = 0f;
					foreach (char c in line) w += CharWidth(c);
					widest = Mathf.Max(widest, w);
				}
				return widest;
			}
		}

		// The height of the lines, wrapped at the rect's width.
		public virtual float preferredHeight
		{
			get
			{
				float width = (object)rectTransform == null ? 0f : rectTransform.rect.width;
				int lines = 0;
				foreach (string line in ShownText().Split('\n'))
				{
					lines++;
					float w = 0f;
					foreach (char c in line)
					{
						float cw = CharWidth(c);
						if (width > 0f && w > 0f && w + cw > width)
						{
							lines++;
							w = 0f;
						}
						w += cw;
					}
				}
				return lines * m_FontSize * m_LineSpacing;
			}
		}
	}
}
