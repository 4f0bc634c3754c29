/*
 * An Image that can be hidden without being disabled and can be made to ignore clicks. With
 * rendering off it emits no vertices, and SetRenderEnable marks vertices dirty so the mesh is
 * rebuilt. With raycast off, the base hit test is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomImage : Image
{
	[SerializeField] protected bool m_RaycastEnable = true;
	[SerializeField] protected bool m_RenderEnable = true;

	public void SetRaycastEnable( bool enable )
	{
		m_RaycastEnable = enable;
	}

	public void SetRenderEnable( bool enable )
	{
		m_RenderEnable = enable;
		SetVerticesDirty();
	}

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		if(!m_RenderEnable)
		{
			vh.Clear();
		}
		else
		{
			base.OnPopulateMesh(vh);
		}
	}

	public override bool Raycast(Vector2 sp, Camera eventCamera)
	{
		return m_RaycastEnable && base.Raycast(sp, eventCamera);
	}
}
