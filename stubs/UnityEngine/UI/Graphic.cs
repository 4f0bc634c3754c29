// Stand-in for the Unity engine: Graphic and MaskableGraphic, the UI components that would draw; here they keep their values and nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public enum CanvasUpdate
	{
		Prelayout,
		Layout,
		PostLayout,
		PreRender
	}

	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual Material material
		{
			set { m_Material = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		// No mesh is built, so there is nothing to rebuild.
		public virtual void SetVerticesDirty()
		{
		}

		// No mesh is built: nothing is drawn.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}

		// No raycaster casts here (no input device): the raycast filters are not asked, only whether the graphic is active.
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			return isActiveAndEnabled;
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
