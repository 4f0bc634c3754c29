// Stand-in for the Unity engine: the text layout enums and TextMesh; nothing is drawn, the members keep their values.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		MiddleLeft,
		MiddleCenter,
		MiddleRight
	}

	public enum TextAlignment
	{
		Center
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public Color color { get; set; } = Color.white;
	}
}
