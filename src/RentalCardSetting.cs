/*
 * One rental slot: Awake clones a card prefab under this object, SetCardInfo stores card info and
 * can redraw it, and CardViewUpdate hides the card or shows it and loads its sprite
 * asynchronously. Sprites are released when replaced or destroyed, CreateCardInfoList copies the
 * info out of the slots, and CheckInnerPoint hit-tests the slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// レンタルタブのカードひとつに付与するクラス
// MenuSceneMainから各数値の振り分けを行う

class RentalCardSetting : MonoBehaviour
{
	[SerializeField] private GameObject m_MenuCardPrefab;
	[SerializeField] public RectTransform m_Rect;	// 複数配置する親

	[System.NonSerialized] public CanvasCardEvent m_CanvasCardEvent;
	private string m_CardSpriteLoad;

	/// <summary>
	/// Copies the info of each slot that holds a card and skips empty slots; null or empty input
	/// gives an empty list.
	/// </summary>
	public static List<CardSystemInfo> CreateCardInfoList( List<RentalCardSetting> rental_list )
	{
		List<CardSystemInfo> card_info_list = new List<CardSystemInfo>();
		if (rental_list != null && rental_list.Count > 0)
		{
			foreach (var item in rental_list) {
				if (item.m_CanvasCardEvent.m_CardInfo != null) {
					card_info_list.Add(new CardSystemInfo(item.m_CanvasCardEvent.m_CardInfo));
				}
			}
		}
		return card_info_list;
	}

	public void SetCardInfo( CardSystemInfo info, bool refresh_view )
	{
		m_CanvasCardEvent.m_CardInfo = info;
		if (refresh_view) {
			CardViewUpdate();
		}
	}

	public void CardViewUpdate()
	{
		if (m_CanvasCardEvent.m_CardInfo == null) {
			// 非表示
			m_CardSpriteLoad = null;
			m_CanvasCardEvent.gameObject.SetActive(false);
		}
		else {
			if (m_CanvasCardEvent.gameObject.activeSelf == false) m_CanvasCardEvent.gameObject.SetActive(true);

			var card_decoration = m_CanvasCardEvent.GetCardDecoration();
			if (card_decoration != null) {
				card_decoration.SetIconType( m_CanvasCardEvent.m_CardInfo );
				card_decoration.SetCardNumVisible( false );
			}
			else {
				Debug.LogWarning("decoration is null");
			}

			{
				// Releases the old sprite before requesting the new one, so each load is paired
				// with a release.
				AssetBundleResourceCache.Release(m_CanvasCardEvent.m_CardImage.sprite);
				string load_id = m_CanvasCardEvent.m_CardInfo.m_Card.id;
				// Records the newest request; the callback compares against it, so a late sprite
				// from an older request, or one arriving after the card was hidden, is released
				// rather than shown.
				m_CardSpriteLoad = load_id;
				CardSpriteManager.LoadAsyncWithCache(load_id, (sprite) =>
				{
					if (m_CardSpriteLoad == load_id && m_CanvasCardEvent.m_CardInfo != null && m_CanvasCardEvent.m_CardInfo.m_Card.id == load_id) {  // 読み込み直前に非同期キャンセルが行われていない場合のみセットする
						m_CanvasCardEvent.m_CardImage.sprite = sprite;
					}
					else {
						AssetBundleResourceCache.Release(sprite);
						Debug.LogWarning("<color=#a0ff00>Cancel LoadAsyncCache Sprite Set set_sprite:" + sprite.name
							+ " card_evet:" + m_CanvasCardEvent + " card_info:" + m_CanvasCardEvent.m_CardInfo + "</color>");
					}
				}
				, null);
			}
		}
	}

	public bool CheckInnerPoint( Vector2 point )
	{
		// Divides by the canvas scale and adds the rect origin. For example, position (200,100),
		// scale 2, origin (-50,-25) and size (100,50) give x 50..150 and y 25..75, edges included.
		Vector2 pos = new Vector2(m_Rect.position.x / MenuSceneMain.Instance.m_MainCanvasTrans.localScale.x, m_Rect.position.y / MenuSceneMain.Instance.m_MainCanvasTrans.localScale.y);
		pos += m_Rect.rect.position;
		Vector2 sz = m_Rect.rect.size;

		bool inner_point = (pos.x <= point.x && pos.y <= point.y && point.x <= (pos.x + sz.x) && point.y <= (pos.y + sz.y));
		return inner_point;
	}


	private void Awake()
	{
		// Every other method uses m_CanvasCardEvent, so it must run after this.
		GameObject clone_item_go = Instantiate<GameObject>(m_MenuCardPrefab);
		m_CanvasCardEvent = clone_item_go.GetComponent<CanvasCardEvent>();
		m_CanvasCardEvent.m_CardRect.SetParent(this.transform,false);
		m_CanvasCardEvent.m_CardRect.anchoredPosition = new Vector2(0,12);
	}
	void OnDestroy()
	{
		if (m_CanvasCardEvent != null && m_CanvasCardEvent.m_CardImage != null)
		{
			AssetBundleResourceCache.Release(m_CanvasCardEvent.m_CardImage.sprite);
		}
	}
}
