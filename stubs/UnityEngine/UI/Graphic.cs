// Stand-in for the Unity engine: Graphic and MaskableGraphic, the UI components that would draw; here they keep their values and nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public enum CanvasUpdate
	{
		Prelayout,
		Layout,
		PostLayout,
		PreRender,
		LatePreRender,
		MaxUpdateValue
	}

	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static readonly Material defaultGraphicMaterial = new Material(Shader.Find("UI/Default"));

		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual Material material
		{
			get { return (object)m_Material != null ? m_Material : defaultGraphicMaterial; }
			set { m_Material = value; }
		}

		public virtual Texture mainTexture
		{
			get { return material.mainTexture; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public Canvas canvas
		{
			get { return GetComponentInParent<Canvas>(); }
		}

		// No mesh is built: nothing is drawn.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}

		// True when every raycast filter on this object and its parents up to the canvas lets the point through.
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled) return false;
			for (Transform t = transform; (object)t != null; t = t.parent)
			{
				foreach (Component c in t.GetComponents<Component>())
				{
					if (c is Behaviour b && !b.isActiveAndEnabled) continue;
					if (c is ICanvasRaycastFilter filter && !filter.IsRaycastLocationValid(sp, eventCamera)) return false;
				}
				if ((object)t.GetComponent<Canvas>() != null) break;
			}
			return true;
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	// The mesh a graphic would build; no mesh is built here, so it holds nothing.
	public class VertexHelper
	{
		public void Clear()
		{
		}
	}
}
