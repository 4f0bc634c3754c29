// Stand-in for the Unity engine: Mask and the mesh effects Shadow and Outline; they keep their settings, nothing is drawn or clipped on screen.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour, ICanvasRaycastFilter
	{
		[SerializeField] bool m_ShowMaskGraphic = true;

		public bool showMaskGraphic
		{
			get { return m_ShowMaskGraphic; }
			set { m_ShowMaskGraphic = value; }
		}

		// A point passes the mask when it lies inside the mask's rect.
		public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled) return true;
			var rect = (RectTransform)transform;
			Vector3 local = rect.InverseTransformPoint(sp);
			return rect.rect.Contains(new Vector2(local.x, local.y));
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Shadow : UIBehaviour
	{
		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);

		public Color effectColor
		{
			get { return m_EffectColor; }
			set { m_EffectColor = value; }
		}

		// Each axis is kept within ±600, as Unity does.
		public Vector2 effectDistance
		{
			get { return m_EffectDistance; }
			set { m_EffectDistance = new Vector2(Mathf.Clamp(value.x, -600f, 600f), Mathf.Clamp(value.y, -600f, 600f)); }
		}
	}

	public class Outline : Shadow
	{
	}
}
