// Stand-in for the Unity engine: Image, a UI graphic that shows a sprite; it keeps its sprite and settings, nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic, ILayoutElement
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		[SerializeField] Sprite m_Sprite;
		[SerializeField] Type m_Type = Type.Simple;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Type type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}

		// The alpha below which a raycast passes through; kept only, since no pixel is read.
		public float alphaHitTestMinimumThreshold { get; set; }

		public override Texture mainTexture
		{
			get { return (object)m_Sprite == null ? base.mainTexture : m_Sprite.texture; }
		}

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
