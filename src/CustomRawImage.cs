/*
 * A RawImage whose hit test can be switched off. Awake forces it on whatever the serialized value,
 * so turning it off must come after Awake.
 */
using UnityEngine;
using UnityEngine.UI;

internal class CustomRawImage : RawImage
{
	[SerializeField] private bool m_RaycastEnable;

	public void SetRaycastEnable(bool enable)
	{
		m_RaycastEnable = enable;
	}

	public override bool Raycast(Vector2 sp, Camera eventCamera)
	{
		return m_RaycastEnable && base.Raycast(sp, eventCamera);
	}

	override protected void Awake()
	{
		base.Awake();
		m_RaycastEnable = true;
	}
}
