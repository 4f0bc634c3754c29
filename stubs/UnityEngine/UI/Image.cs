// Stand-in for the Unity engine: Image, a UI graphic that shows a sprite; it keeps its sprite, nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic, ILayoutElement
	{
		public enum Type
		{
			Simple,
			Sliced
		}

		[SerializeField] Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		// Nothing is drawn: the type is not kept.
		public Type type
		{
			set { }
		}

		// The alpha below which a raycast passes through; kept only, since no pixel is read.
		public float alphaHitTestMinimumThreshold { get; set; }

		// The sprite's pixel size (what a ContentSizeFitter sizes the image to).
		public virtual float preferredWidth
		{
			get { return (object)m_Sprite == null ? 0f : m_Sprite.rect.width; }
		}

		public virtual float preferredHeight
		{
			get { return (object)m_Sprite == null ? 0f : m_Sprite.rect.height; }
		}
	}
}
