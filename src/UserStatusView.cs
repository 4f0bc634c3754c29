/*
 * Shows the player's name and money in a header and refreshes them from UserStatusManager.data
 * whenever the static status_update flag is raised. Awake positions the panel, attaches a money
 * animation drawn one sorting order above the canvas, and starts the view hidden.
 */
using UnityEngine;
using UnityEngine.UI;


public class UserStatusView : MonoBehaviour
{
	[SerializeField] Text m_UserName;
	[SerializeField] Text m_ZennyText;
	[SerializeField] Canvas				m_Canvas;
	[SerializeField] RectTransform				m_Rect;
	[SerializeField] RectTransform				m_BgRect;
	[SerializeField] GameObject					m_ZennyAnimPrefab;

	// 表示
	public void SetVisible(bool visible) {
		// Shows or hides the canvas and background according to the argument.
		m_Canvas.enabled = visible;
		m_BgRect.gameObject.SetActive(visible);
	}

	// 最新データで再表示
	public void UpdateStatus() {
		T_user_status_data	data = UserStatusManager.data;
		if(data == null) {
			return;
		}

		// Only the name and money affect the view; the jewel value is passed on but SetStatus does
		// not display it.
		SetStatus(data.name, data.money, data.jewel);
	}

	// ステータスの設定
	public void SetStatus(string user_name, int zenny, int genkidama) {
		m_UserName.text		= user_name;
		// The "#,0" format inserts group separators, so 1234567 shows as 1,234,567 under an
		// English culture; amounts above GameDefine.ZENNY_VIEW_MAX show as that cap.
		m_ZennyText.text	= string.Format(
			"{0:#,0}", 
			Mathf.Min(zenny, GameDefine.ZENNY_VIEW_MAX)
		);
	}

	// レイアウトの更新
	public void UpdateLayout() {
		// Anchors are reset to the centre first so that repeated calls do not add the offset below
		// more than once.
		m_Rect.anchorMin	= m_Rect.anchorMax = Vector2.one * 0.5f;
		//----------------------------------------
		// 端末が横長の場合、UI位置を修正
		//----------------------------------------
		if(GameDefine.STRETCH_VERTICAL_UI) {
			// 画面サイズ適合率
			float	aspect		= Screen.width / 1136f;
			// 解像度の高さ
			float	base_height	= 639f * aspect;
			// 画面の高さ
			float	dif_height	= Screen.height - base_height;
			// アスペクト比を考慮した画面ズレ分
			float	offset		= dif_height / Screen.height * 0.5f;
			// ズレ分を加えて座標を調整
			m_Rect.anchorMin		+= new Vector2(0f, offset);
			// Both anchors shift by the same fraction, so the rect moves without stretching. For
			// example, 1136x852 gives aspect 1, base height 639, difference 213 and offset
			// 213/852*0.5 = 0.125.
			m_Rect.anchorMax		+= new Vector2(0f, offset);
		}
		return;
	}

	void Awake() {
		UpdateLayout();
		MenuSpritePlayAwake zenny_anim = GameObject.Instantiate(m_ZennyAnimPrefab).GetComponent<MenuSpritePlayAwake>();
		zenny_anim.transform.SetParent(m_BgRect,false);
		zenny_anim.transform.localPosition = new Vector3(220,12);
		zenny_anim.m_MenuSprite.SetSortingLayer(m_Canvas.sortingLayerName);
		zenny_anim.m_MenuSprite.SetSortingOrder(m_Canvas.sortingOrder + 1);
		
		SetVisible(false);

	}

	/// <summary>
	/// Any code can set this flag; the first view whose Update runs refreshes its status and clears
	/// the flag.
	/// </summary>
	public static bool status_update = false;
	void Update()
	{
		if(UserStatusView.status_update)
		{
			// 現在所持している状態の更新
			this.UpdateStatus();
			UserStatusView.status_update = false;
		}

	}
}
