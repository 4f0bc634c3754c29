using UnityEngine;

/// <summary>
/// ホームのバナーマーク
/// </summary>
public class HomeBannerMark : MonoBehaviour
{
	//! バナーマーク
	[SerializeField] private CustomImage	m_MarkLight = null;

	//! 自身のバナーマーク番号
	public int Index { get; set; }

	/// <summary>
	/// マークを保持するオブジェ
	/// </summary>
	/// <param name="active"> マークにライトを灯すかどうか </param>
	public void SetMarkLightActive( bool active )
	{
		// Only the light child is toggled; the mark itself stays active and can still be clicked.
		m_MarkLight.gameObject.SetActive( active );
	}
}
