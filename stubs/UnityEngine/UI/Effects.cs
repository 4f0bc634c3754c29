// Stand-in for the Unity engine: Mask and the mesh effects Shadow and Outline; nothing is drawn or clipped on screen, so their settings are not kept.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic
		{
			set { }
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Shadow : UIBehaviour
	{
		public Color effectColor
		{
			set { }
		}

		public Vector2 effectDistance
		{
			set { }
		}
	}

	public class Outline : Shadow
	{
	}
}
