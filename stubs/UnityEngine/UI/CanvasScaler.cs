// Stand-in for the Unity engine: CanvasScaler, whose settings nothing reads back (no canvas is scaled for drawing), and GraphicRaycaster, which no input device uses.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	[DisallowMultipleComponent]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ScaleWithScreenSize
		}

		public enum ScreenMatchMode
		{
			Expand
		}

		public ScaleMode uiScaleMode
		{
			set { }
		}

		public float referencePixelsPerUnit
		{
			set { }
		}

		public Vector2 referenceResolution
		{
			set { }
		}

		public ScreenMatchMode screenMatchMode
		{
			set { }
		}
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : UIBehaviour
	{
	}
}
