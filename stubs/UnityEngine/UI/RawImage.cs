// Stand-in for the Unity engine: RawImage, a UI graphic that would show a texture; nothing is drawn.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
	}
}
