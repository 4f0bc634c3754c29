/*
 * Provides an invisible UI element that draws no geometry but still takes part in raycasts, which
 * SetRaycastEnable can switch off.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 空のグラフィック(RayCastを空ける当たられるように用意しているが普通にCGを描画してもよいかもしれない).
/// </summary>
internal class CanvasNonGraphic : Graphic
{
	[SerializeField] private bool m_DrawGizmosRect;
	[SerializeField] private bool m_RaycastEnable;

	public RectTransform m_RectTrans;

	/// <summary>
	/// レイキャストの有効・無効を切り替え(とりあえずこのスクリプトでも見れるようにしているが内部で設定してくれても良いかもしれない).
	/// </summary>
	/// <param name="enable"></param>
	public void SetRaycastEnable(bool enable)
	{
		m_RaycastEnable = enable;
	}

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		vh.Clear();
	}

	/// <summary>
	///  あたり判定.
	/// </summary>
	/// <param name="sp"></param>
	/// <param name="eventCamera"></param>
	/// <returns></returns>
	public override bool Raycast(Vector2 sp, Camera eventCamera)
	{
		if (m_RaycastEnable == false)
		{
			return false;
		}

		return base.Raycast(sp, eventCamera);
	}

	protected override void Awake()
	{
		base.Awake();

		m_DrawGizmosRect = false;
		// Awake overwrites both serialized flags, so raycasts start enabled whatever the Inspector
		// says; turn them off only after Awake has run.
		m_RaycastEnable = true;

		if (m_RectTrans == null)
		{
			m_RectTrans = this.gameObject.GetComponent<RectTransform>();
		}
	}
}
