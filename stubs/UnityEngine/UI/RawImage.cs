// Stand-in for the Unity engine: RawImage, a UI graphic that shows a texture; it keeps its texture, nothing is drawn.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set { m_Texture = value; }
		}

		public override Texture mainTexture
		{
			get { return (object)m_Texture != null ? m_Texture : base.mainTexture; }
		}
	}
}
