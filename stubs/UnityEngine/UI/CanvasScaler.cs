// Stand-in for the Unity engine: CanvasScaler, which sets its canvas's scaleFactor from the screen size and the reference resolution, and GraphicRaycaster, which no input device uses.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	[DisallowMultipleComponent]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize,
			ConstantPhysicalSize
		}

		public enum ScreenMatchMode
		{
			MatchWidthOrHeight,
			Expand,
			Shrink
		}

		[SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
		[SerializeField] float m_ReferencePixelsPerUnit = 100f;
		[SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
		[SerializeField] ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;

		public ScaleMode uiScaleMode
		{
			get { return m_UiScaleMode; }
			set { m_UiScaleMode = value; Handle(); }
		}

		public float referencePixelsPerUnit
		{
			get { return m_ReferencePixelsPerUnit; }
			set { m_ReferencePixelsPerUnit = value; }
		}

		public Vector2 referenceResolution
		{
			get { return m_ReferenceResolution; }
			set { m_ReferenceResolution = value; Handle(); }
		}

		public ScreenMatchMode screenMatchMode
		{
			get { return m_ScreenMatchMode; }
			set { m_ScreenMatchMode = value; Handle(); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Handle();
		}

		// The factor that fits the reference resolution to the screen, by the match mode.
		float ScreenSizeFactor()
		{
			float sx = Screen.width / m_ReferenceResolution.x, sy = Screen.height / m_ReferenceResolution.y;
			switch (m_ScreenMatchMode)
			{
				case ScreenMatchMode.Expand:
					return Mathf.Min(sx, sy);
				case ScreenMatchMode.Shrink:
					return Mathf.Max(sx, sy);
				default:
					// Matching the width.
					return sx;
			}
		}

		void Handle()
		{
			Canvas canvas = GetComponent<Canvas>();
			if ((object)canvas == null) return;
			float factor = m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0 && m_ReferenceResolution.y > 0 ? ScreenSizeFactor() : 1f;
			canvas.scaleFactor = factor;
		}

		// The screen may change size: the factor follows it each frame, as Unity's does.
		protected virtual void Update()
		{
			Handle();
		}
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : UIBehaviour
	{
	}
}
