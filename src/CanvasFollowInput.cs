/*
 * Each frame, while the primary button or a touch is held, this moves m_MyRect to the world point
 * under the first touch or the mouse, plus m_Ofs.
 */
using UnityEngine;

/** 
* @file		CanvasFollowInput.cs
* @brief	画面上のUIを指でドラッグして相対した距離focus
*/
class CanvasFollowInput : MonoBehaviour
{
	[SerializeField]
	public Canvas m_ViewCanvas;

	[SerializeField]
	public RectTransform m_MyRect;

	Vector2 m_Ofs = Vector2.zero;

	public void SetOffset( Vector2 ofs )
	{
		m_Ofs = ofs;
	}
	public Vector2 GetOffset()
	{
		return m_Ofs;
	}

	public void Update()
	{
		if( m_MyRect == null ) {
			return;
		}

		if (Input.GetMouseButton(0))
		{		//マウスをクリックするかタッチしていたら
			Vector2 tmp = Vector2.zero;
			// Touch takes precedence: while any touch is active, touch 0 is used instead of the
			// mouse.
			if (Input.touchCount > 0) {
				tmp = Input.GetTouch (0).position;
			} else {
				tmp = Input.mousePosition;
			}

			// Converting through Vector2 drops z, so the rect's world z becomes 0; the canvas
			// needs a worldCamera for this conversion.
			m_MyRect.position = (Vector2)m_ViewCanvas.worldCamera.ScreenToWorldPoint(tmp) + m_Ofs;

		}
	}
}
