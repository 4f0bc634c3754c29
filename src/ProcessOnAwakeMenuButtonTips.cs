/*
 * Creates the button tips prefab through the base class, then configures its MenuButtonTips
 * component in order: offset (default or m_Offset), then width type, then tips text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// メニュー固有のButtonTipsのプレハブを開始時に作成する
/// </summary>
public class ProcessOnAwakeMenuButtonTips : ProcessOnAwakeBase {

	[SerializeField]
	private MenuButtonTips.TEXT m_SetAutoText;	// デフォルトで割り振る文字
	[SerializeField]
	private MenuButtonTips.OFFSET_TYPE m_SetOffsetType;	// 強制的に改変する
	[SerializeField]
	private MenuButtonTips.WIDTH_TYPE m_SetWidthType;	// 幅の変更

	[SerializeField]
	private bool m_UseDefaultOffset = true;	// デフォルで設定
	/// <summary>
	/// Used only when m_UseDefaultOffset is false.
	/// </summary>
	[SerializeField]
	private Vector2 m_Offset = Vector2.zero;// 強制で設定

	private MenuButtonTips m_MenuButtonTips;

	override protected void InstantiateProc() {
		// The prefab must carry a MenuButtonTips component, because the calls below use it
		// directly.
		base.InstantiateProc();
		// MenuButtonTipsの取得.
		m_MenuButtonTips = m_PrefabInstance.GetComponent<MenuButtonTips>();
		// ズレ値の設定
		if( m_UseDefaultOffset ) {
			m_MenuButtonTips.SetOffsetDeffault();
		}
		else {
			m_MenuButtonTips.SetOffset( m_Offset );
		}
		// 長さの変更
		m_MenuButtonTips.SetWidth( m_SetWidthType );
		// 初期化
		m_MenuButtonTips.SetTipsText( m_SetAutoText );
	}
}
