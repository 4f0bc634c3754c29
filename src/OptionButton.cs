/*
 * Runs a looping carousel of four option buttons over a ring of icons. Init copies the names,
 * starts m_LeftIndex at the last icon, and gives OPTION_BUTTON0 to OPTION_BUTTON3 their sprites
 * and names by walking forward around the ring. A swipe detected in Update, or an arrow click,
 * starts ScrollTween, which slides m_ButtonRoot sideways with LeanTween. ScrollTweenFinish then
 * steps m_LeftIndex, snaps the root back to x 0 and reassigns the sprites, so the motion appears
 * continuous. m_NowTween blocks any new scroll until the finish step has run.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

using UnityEngine.EventSystems;

public class OptionButton : MonoBehaviour {

	/// <summary>
	/// Distance the root slides before it snaps back; positive for a left scroll, negative
	/// otherwise.
	/// </summary>
	private const float ICON_OUT_POS_X		= 400.0f;	// アイテム外に移動する座標
	private const float ICON_SCROLL_TIME	= 0.38f;	// アイテムが移動する時間.
	private const LeanTweenType ICON_SCROLL_EASE = LeanTweenType.linear;	// TweenType.
	/// <summary>
	/// Must match the number of OPTION_BUTTON children under m_ButtonRoot.
	/// </summary>
	private const int DRAW_ICON_NUM			= 4;		// 描画するアイコンの枚数
	private const string BUTTON_NAME		= "OPTION_BUTTON";
	
	[SerializeField]
	private bool m_ArrowClickEnable;

	[SerializeField]
	private List<Sprite> m_IconSprite;		// アイコンのスプライト

	[SerializeField]
	private GameObject m_ButtonRoot;		// ボタンのつながりを持つオブジェクト

	/// <summary>
	/// True from the start of a tween until ScrollTweenFinish ends.
	/// </summary>
	bool m_NowTween;		// 座標移動中判定
	float m_AutoScrollTimer;	// 自動移動のタイマー
	/// <summary>
	/// Index into m_IconSprite of the icon shown on OPTION_BUTTON0.
	/// </summary>
	int m_LeftIndex;		// リストの左にあるアイテムの添え字.
	List<string> m_ButtonNameList;	// ボタンに指定する名前.
	[System.Serializable]
	private class ClickEvent : UnityEvent<GameObject, PointerEventData> { } // ボタン押したとき用.
	[System.Serializable]
	private class ItemClickEvent : UnityEvent<EventButton> { } // ボタン押したとき用.

	// 初期化.
	public void Init( List<string> btn_name, UnityAction<GameObject, PointerEventData> proc ) {
		// Sprite and name lists must be the same length; on a mismatch Init returns without
		// setting anything.
		if( m_IconSprite.Count != btn_name.Count ) {
			Debug.LogError( "list unmatch!!!" );
			return;
		}
		// リストをコピー.
		m_ButtonNameList = new List<string>( btn_name );
		// 初期の左端はリストの一番端
		m_LeftIndex = m_IconSprite.Count - 1;
		m_NowTween = false;

		// For example, with 6 icons the four buttons get icons 5, 0, 1 and 2.
		int idx = m_LeftIndex;
		for( int i = 0; i < DRAW_ICON_NUM; ++i ) {
			string txt = BUTTON_NAME + i.ToString();
			Transform button_transform = m_ButtonRoot.transform.Find( txt );
			CustomImage image = button_transform.Find( "ButtonImage" ).gameObject.GetComponent<CustomImage>();
			EventButton button_event = button_transform.gameObject.GetComponent<EventButton>();

            image.sprite = m_IconSprite[idx];
			button_event.SetPointerClickProc( proc );
			// The image object is renamed to its button name; ScrollTweenFinish later finds the
			// image by searching for a child with one of these names.
			image.name = m_ButtonNameList[idx];

			idx = (idx + 1) % m_IconSprite.Count;
		}
		m_IsTouch = false;
		m_TouchPos = new Vector2( 0.0f, 0.0f );
	}

    bool m_IsTouch;
    Vector2 m_TouchPos;

	void Update() {
		// スワイプの検知
		// タッチが離されたときに他方向への移動があったかを見る
		if( false == m_NowTween && m_IsTouch ) {
            Vector2 last_pos = m_TouchPos;
            Vector2 now_pos = TouchScreen.Instance.GetTouchPos(0);
            float x_diff = last_pos.x - now_pos.x;
			// Per-frame threshold; for example, a finger moving from x 300 to 285 gives a
			// difference of 15, which exceeds 11.36, and because the difference is positive,
			// ScrollTween(false) is called.
			float scroll_aane = 11.36f;	// スワイプしたと見做す座標.
			if ( scroll_aane < Mathf.Abs( x_diff ) ) {
				// 方向によって左右のどちらに検出されたか
				if ( 0.0f < x_diff ) {
					// 左側に移動する
					ScrollTween( false );
				}
				else {
					// 右側に移動する
					ScrollTween( true );
				}
			}
		}
		// Stored every frame, even during a tween, for the next frame's comparison.
		m_IsTouch = ( TouchScreen.Instance.GetTouchCount() > 0 );
		m_TouchPos = TouchScreen.Instance.GetTouchPos(0);
	}
	
	// 左矢印をクリックしたとき.
	public void ClickLeftArrow() {
		// Arrows do nothing unless enabled in the inspector.
		if ( false == m_ArrowClickEnable ) {
			return;
		}
		ScrollTween( false );
	}

	// 右矢印をクリックしたとき.
	public void ClickRightArrow() {
		if ( false == m_ArrowClickEnable ) {
			return;
		}
		ScrollTween( true );
	}

	// ボタンをスワイプしていずれかの方向に動かす
	// leanTweenを使って移動させる
	// 移動が終わったらコールバックで画像を切り替え処理をする
	private void ScrollTween( bool left_scroll ) {
		// A scroll request during a running tween is dropped, not queued.
		if( m_NowTween == true ) {
			return;
		}

		// The root moves to +400 for a left scroll and to -400 otherwise, linearly over 0.38
		// seconds.
		float target_x = 0.0f;
		// 左方向に移動する
		if( left_scroll == true ) {
			target_x = ICON_OUT_POS_X;
		}
		else {
			// 右側に移動する
			target_x = ICON_OUT_POS_X * -1;
		}
		// 移動中
		m_NowTween = true;
		// 移動開始
		LeanTween.moveLocalX ( m_ButtonRoot.gameObject , target_x, ICON_SCROLL_TIME ).setEase( ICON_SCROLL_EASE ).setOnComplete(
			() => {
			ScrollTweenFinish( left_scroll );
		});
	}

	// ボタンスクロール完了.
	private void ScrollTweenFinish( bool left_scroll ) {

		// A left scroll steps back one with wrap-around (with 6 icons, 0 becomes 5); the other
		// direction steps forward (5 becomes 0).
		if( left_scroll == true ) {
			m_LeftIndex -= 1;
			// 負数になったら戻す.
			if (m_LeftIndex < 0) {
				m_LeftIndex = m_IconSprite.Count - 1;
			}
		}
		else {
			m_LeftIndex = (m_LeftIndex + 1) % m_IconSprite.Count;
		}

		// ボタン位置リセット.
		m_ButtonRoot.transform.localPosition = new Vector3( 0.0f, m_ButtonRoot.transform.localPosition.y, m_ButtonRoot.transform.localPosition.z );

		// After the root snaps back to x 0, filling the buttons from the shifted index makes each
		// icon look as if it moved one slot.
		int idx = m_LeftIndex;
		for( int i = 0; i < DRAW_ICON_NUM; ++i ) {
			string txt = BUTTON_NAME + i.ToString();
			Transform button_transform = m_ButtonRoot.transform.Find( txt );
			CustomImage image = null;
			// 次の画像情報をセットする
			foreach ( string name in m_ButtonNameList ) {
				Transform button_image_transform = button_transform.Find( name );
				if ( null != button_image_transform ) {
					// 他ボタンの画像内容設定.
					image = button_image_transform.gameObject.GetComponent<CustomImage>();
					break;
				}
			}
            EventButton button_event = button_transform.gameObject.GetComponent<EventButton>();
			if ( null == image ) {
				Debug.LogError( "Button Name Error!!!" );
			}
			image.sprite = m_IconSprite[idx];
			image.name = m_ButtonNameList[idx];
			idx = (idx + 1) % m_IconSprite.Count;
		}
		// Cleared only after all buttons are reassigned, so the next scroll starts from a
		// consistent layout.
		m_NowTween = false;
	}
}
