using UnityEngine;

/// <summary>
/// 描画優先度の設定コンポーネント. Puts this object's Renderer, and with SetAllChildren every
/// Renderer under it, on LayerName at OrderInLayer. Applied when a value is set and again each
/// frame, so renderers spawned under the object later are drawn on the same layer.
/// </summary>
public class SortingLayer : MonoBehaviour
{
	[SerializeField]
	private string m_LayerName = SortingLayerName.Default;
	[SerializeField]
	private int m_OrderInLayer = 0;
	[SerializeField]
	private bool m_SetAllChildren = false;

	public string LayerName
	{
		get { return m_LayerName; }
		set { m_LayerName = value; Apply(); }
	}

	public int OrderInLayer
	{
		get { return m_OrderInLayer; }
		set { m_OrderInLayer = value; Apply(); }
	}

	public bool SetAllChildren
	{
		get { return m_SetAllChildren; }
		set { m_SetAllChildren = value; Apply(); }
	}

	void LateUpdate()
	{
		Apply();
	}

	void Apply()
	{
		if( m_SetAllChildren ) {
			foreach( Renderer renderer in GetComponentsInChildren<Renderer>(true) ) {
				renderer.sortingLayerName = m_LayerName;
				renderer.sortingOrder = m_OrderInLayer;
			}
		} else {
			Renderer renderer = GetComponent<Renderer>();
			if( renderer!=null ) {
				renderer.sortingLayerName = m_LayerName;
				renderer.sortingOrder = m_OrderInLayer;
			}
		}
	}
}
