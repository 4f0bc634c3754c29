/*
 * Shows the cards of one player at one card position (energy, drop, bullet, deck or life) as a
 * horizontal strip on a sliding plate, and animates them in and out with LeanTween. A caller runs
 * In with the full card list and then calls Update every frame. Update moves from IN to VIEW once
 * the entry tweens finish, and in VIEW turns touch drags into rubber-banded scrolling of a root
 * object that the listed cards are reparented under. Out, OutSelectDrop or OutSelectRest starts
 * the exit. The plate's fade-out completion runs OutComplete, which restores card parents and
 * flags, calls the supplied callback and returns the state to NONE so In can run again. The card
 * array, count, tail index and list width set by In are shared by every later step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{

public class ScrollCardList
{
	/// <summary>
	/// NONE means idle and ready for In; IN lasts while entry tweens run; VIEW lasts while touch
	/// scrolling is handled; OUT lasts from an exit call until OutComplete.
	/// </summary>
	public enum STATE
	{
		NONE,
		IN,
		VIEW,
		OUT,
	}

	/// <summary>
	/// BEGIN is set by CheckTouchStart and MOVE and END by Update; any other touch phase resets it
	/// to NONE.
	/// </summary>
	public enum TOUCH_STATE
	{
		NONE,
		BEGIN,
		MOVE,
		END,
	}

	// 使用カード数
	private int m_CardNum = 0;

	// 状態
	private STATE m_State = STATE.NONE;

	/// <summary>
	/// Spacing between neighbouring cards; In lays cards out with this width only, so seven cards
	/// span 6 × 75 = 450 units, from -225 to 225.
	/// </summary>
	private const float CARD_WIDTH = 75.0f;				// カードの間隔
	private const float REST_CARD_WIDTH = 92.0f;		// カードの間隔2
	private const float REST_REST_CARD_WIDTH = 109.0f;  // カードの間隔3
	/// <summary>
	/// Half the width of a full seven-card strip; the first card sits at -LIST_POSX when seven or
	/// more cards are listed.
	/// </summary>
	private const float LIST_POSX = 225.0f;				// 表示位置の左右の座標

	// カードリストの最大表示数
	private const int LIST_VIEW_NUM = 7;

	/// 画面端の座標
	private const float START_PLATE_X = 650.0f;
	/// <summary>
	/// START_PLATE_X and this value are off-screen x offsets that the plate, the texts and the
	/// cards start from and return to; In picks their sign per position and player.
	/// </summary>
	private const float START_CARD_X = 935.0f;

	// カメラ
	private Camera m_Camera;

	// ルートオブジェクト
	private GameObject m_Root;

	// 親オブジェクトのバックアップ
	private Transform m_ParentBackUp;

	// 座標
	private readonly Vector3 P_PlatePos = new Vector3(0.0f, -85.0f, -380.0f);
	/// <summary>
	/// Player-side (P_) and opponent-side (E_) anchors; In copies one set into m_PlatePos,
	/// m_CardPos, m_TextPos and m_ListTextPos, and only their y and z are used.
	/// </summary>
	private readonly Vector3 P_CardPos = new Vector3(0.0f, -83.0f, -391.0f);
	private readonly Vector3 P_TextPos = new Vector3(0.0f, -95.0f, -390.0f);
	private readonly Vector3 P_ListTextPos = new Vector3(0.0f, -80.0f, -390.0f);
	private readonly Vector3 E_PlatePos = new Vector3(0.0f, 75.0f, -300.0f);
	private readonly Vector3 E_CardPos = new Vector3(0.0f, 74.0f, -311.0f);
	private readonly Vector3 E_TextPos = new Vector3(0.0f, 65.0f, -310.0f);
	private readonly Vector3 E_ListTextPos = new Vector3(0.0f, 75.0f, -310.0f);

	// タッチ位置
	private Vector3 m_StartTouchPos;
	/// <summary>
	/// m_StartTouchPos and m_TouchPos are touch points in world space at depth 410 minus the
	/// camera's local position; m_StartPos is the root's local position when the touch began.
	/// </summary>
	private Vector3 m_StartPos;
	private Vector3 m_TouchPos;

	// 表示するプレート
	private Sprite2D m_Plate;

	// タッチされたか
	private bool m_IsTouch = false;

	// 落とせないカードがタッチされているか
	private bool m_IsNonSelect = false;

	//置き場所によってコストの消費がない場合
	private bool m_IsNonCost = false;

	// カードのリスト
	private Card[] m_CardList = new Card[50];

	// スクロールのTween
	private LTDescr m_ScrollTween;

	// リストの幅
	private float m_ListWidth;

	// 最後尾のインデックス
	private int m_TailIndex;

	/// テキスト
	private MenuText m_ListText;
	private MenuText m_ConfirmText;

	/// 属性
	private Defines.PLAYER m_PlayerType;
	private CardInfo.POSITION m_CardPosition;

	//カードの座標
	private Vector3 m_PlatePos;
	private Vector3 m_CardPos;
	private Vector3 m_TextPos;
	private Vector3 m_ListTextPos;

	//プレートの座標
	private float m_StartPlatePosX;
	/// <summary>
	/// Both signed values are chosen in In; the sign also decides which way the cards are fanned
	/// out beyond the screen edge.
	/// </summary>
	private float m_StartCardPosX;

	//カード置き場のTexture
	private Sprite m_EnergyTex;
	private Sprite m_DeckTex;
	private Sprite m_DropTex;
	private Sprite m_BulletTex;

	//touchの状態
	TOUCH_STATE m_TouchState = TOUCH_STATE.NONE;

	//---------------------------------
	//	生成
	//---------------------------------
	public ScrollCardList( GameObject root, Camera camera )
	{
		//ルートオブジェクトの作成
		m_Root = new GameObject ("ScrollCardList");
		// While the list is shown its cards are reparented under this object, so scrolling only
		// changes this root's local x.
		m_Root.transform.parent = root.transform;

		//カメラ
		m_Camera = camera;

		//プレートの作成
		m_Plate = MenuCommon.InstantiateSprite2D(root).GetComponent<Sprite2D>();
		m_Plate.transform.localScale = new Vector3(150.0f, 0.44f, 1.0f);

		//プレートのテクスチャ
		m_DropTex = SingletonMonoBehaviour<BattleResource>.Instance.GetSprite(SPRITE_NAME.Obj_BG00);
		m_BulletTex = SingletonMonoBehaviour<BattleResource>.Instance.GetSprite(SPRITE_NAME.Obj_BG01);
		m_EnergyTex = SingletonMonoBehaviour<BattleResource>.Instance.GetSprite(SPRITE_NAME.Obj_ENAREA);
		m_DeckTex = SingletonMonoBehaviour<BattleResource>.Instance.GetSprite(SPRITE_NAME.Obj_BG03);

		// The sprite object gets a BoxCollider so raycasts can hit the plate; the plate stays
		// inactive until In.
		m_Plate.SetSprite(m_EnergyTex);
		m_Plate.SetSortingLayer("FadePlate");
		m_Plate.GetSpriteObject().AddComponent<BoxCollider>();
		m_Plate.name = "ScrollPlate";
		m_Plate.gameObject.SetActive(false);

		//エネルギーテキスト
		m_ListText = MenuCommon.InstantiateMenuText().GetComponent<MenuText>();
		m_ListText.transform.parent = root.transform;
		m_ListText.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		m_ListText.ChangeFont("font/FOT-RodinNTLGPro-B_Big");
		m_ListText.SetShader("ICE/BattleText");		//レンダリング影を消す
		m_ListText.SetCharacterSize(8.0f);
		m_ListText.SetLineSpacing(0.5f);
		m_ListText.SetAlpha(0.5f);
		m_ListText.SetAnchor(TextAnchor.MiddleCenter);
		m_ListText.SetSortingLayer("FadePlate");
		m_ListText.name = "ListText";
		// Both texts stay hidden until In decides for each position whether to show them.
		m_ListText.SetRenderEnable(false,false);

		//確認テキスト
		m_ConfirmText = MenuCommon.InstantiateMenuText().GetComponent<MenuText>();
		m_ConfirmText.transform.parent = root.transform;
		m_ConfirmText.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		m_ConfirmText.SetText( StringTable.Instance.GetText("Battle_Energy_NoCost") );
		m_ConfirmText.ChangeFont("font/FOT-RodinNTLGPro-B_Big");
		m_ConfirmText.SetCharacterSize(6.0f);
		m_ConfirmText.SetAnchor(TextAnchor.MiddleCenter);
		m_ConfirmText.SetSortingLayer("FadePlate");
		m_ConfirmText.name = "ConfirmText";
		m_ConfirmText.SetRenderEnable(false,false);

		m_State = STATE.NONE;
	}

	//---------------------------------
	//	破棄
	//---------------------------------
	public void Destroy()
	{
		GameObject.Destroy(m_Root);
		m_Root = null;
	}

	//---------------------------------
	//	アニメ中か
	//---------------------------------
	public bool IsAnim()
	{
		// Only the plate's tweens are checked, not those of the cards or the texts.
		return LeanTween.isTweening(m_Plate.gameObject);
	}

	//---------------------------------
	//	表示中か
	//---------------------------------
	public bool IsView()
	{
		// NONE is the only state that counts as not shown, so the OUT phase before OutComplete
		// still counts as shown.
		switch( m_State )
		{
			case STATE.IN:	return true;
			case STATE.VIEW:return true;
			case STATE.OUT:	return true;
		}
		return false;
	}

	//---------------------------------
	//	入っているか
	//---------------------------------
	public bool IsIn()
	{
		return (m_State == STATE.IN);
	}

	//---------------------------------
	//	抜けているか
	//---------------------------------
	public bool IsOut()
	{
		return (m_State == STATE.OUT);
	}

	//---------------------------------
	//	開始
	//---------------------------------
	public bool In( List<Card> card_list, Defines.PLAYER player_type, CardInfo.POSITION position, bool is_no_cost = false )
	{
		// Refuses to start while an earlier cycle has not reached OutComplete; it returns false
		// then and changes nothing.
		if (m_State != STATE.NONE)
		{
			return false;
		}

		m_PlayerType = player_type;
		m_IsNonCost = is_no_cost;
        
		// リストの更新
		ListUpdate(card_list,m_PlayerType,position);
		// 最後尾を0番目に戻す
		m_TailIndex = 0;

		// ルートの座標を戻しておく
		m_Root.transform.localPosition = Vector3.zero;

		//座標を変更わけ
		m_PlatePos = (m_PlayerType == Defines.PLAYER.PLAY) ? P_PlatePos : E_PlatePos;
		m_CardPos = (m_PlayerType == Defines.PLAYER.PLAY) ? P_CardPos : E_CardPos;
		m_TextPos = (m_PlayerType == Defines.PLAYER.PLAY) ? P_TextPos : E_TextPos;
		m_ListTextPos = (m_PlayerType == Defines.PLAYER.PLAY) ? P_ListTextPos : E_ListTextPos;

		float card_width = CARD_WIDTH;
		m_CardPosition = position;

		//カード置場の判定
		switch (m_CardPosition)
		{
			case CardInfo.POSITION.ENERGY:
				m_Plate.SetSprite(m_EnergyTex);

				// Energy enters from the left for the player and from the right for the opponent;
				// every other position mirrors this.
				m_StartPlatePosX = (m_PlayerType == Defines.PLAYER.PLAY) ? -START_PLATE_X : START_PLATE_X;
				m_StartCardPosX = (m_PlayerType == Defines.PLAYER.PLAY) ? -START_CARD_X : START_CARD_X;

				//エネルギーの場合敵をなコストと判定
				m_ListText.SetRenderEnable((m_PlayerType == Defines.PLAYER.PLAY && is_no_cost) ? false : true, false);
				m_ListText.SetText( StringTable.Instance.GetText("Battle_Energy_Energy") );
				break;
			case CardInfo.POSITION.DROP:
				m_Plate.SetSprite(m_DropTex);

				m_StartPlatePosX = (m_PlayerType == Defines.PLAYER.PLAY) ? START_PLATE_X : -START_PLATE_X;
				m_StartCardPosX = (m_PlayerType == Defines.PLAYER.PLAY) ? START_CARD_X : -START_CARD_X;

				// The drop label is hidden in no-cost mode for either side, while the energy label
				// is hidden only for the player.
				m_ListText.SetRenderEnable(!is_no_cost, false);
				m_ListText.SetText( StringTable.Instance.GetText("Battle_Energy_Drop") );
				break;
			case CardInfo.POSITION.BULLET:
				m_Plate.SetSprite(m_BulletTex);

				m_StartPlatePosX = (m_PlayerType == Defines.PLAYER.PLAY) ? START_PLATE_X : -START_PLATE_X;
				m_StartCardPosX = (m_PlayerType == Defines.PLAYER.PLAY) ? START_CARD_X : -START_CARD_X;

				// The bullet label is shown only on the player side.
				m_ListText.SetRenderEnable(m_PlayerType == Defines.PLAYER.PLAY, false);
				m_ListText.SetText( StringTable.Instance.GetText("Battle_Energy_Bullet") );
				break;
			case CardInfo.POSITION.DECK:
				m_Plate.SetSprite(m_DeckTex);

				m_StartPlatePosX = (m_PlayerType == Defines.PLAYER.PLAY) ? START_PLATE_X : -START_PLATE_X;
				m_StartCardPosX = (m_PlayerType == Defines.PLAYER.PLAY) ? START_CARD_X : -START_CARD_X;

				m_ListText.SetRenderEnable(true, false);
				m_ListText.SetText( StringTable.Instance.GetText("Battle_Energy_Deck") );

				// Deck cards are renumbered in the order ListUpdate found them and are shown face
				// up.
				for (int i = 0; i < m_CardNum; i++)
				{
					m_CardList[i].Info.PosIndex = i;
					m_CardList[i].Info.PosNum = m_CardNum;
					m_CardList[i].m_Front.SetActive(true);
				}
				break;
			case CardInfo.POSITION.LIFE:
				m_Plate.SetSprite(m_DeckTex);

				m_StartPlatePosX = (m_PlayerType == Defines.PLAYER.PLAY) ? START_PLATE_X : -START_PLATE_X;
				m_StartCardPosX = (m_PlayerType == Defines.PLAYER.PLAY) ? START_CARD_X : -START_CARD_X;

				m_ListText.SetRenderEnable(true, false);
				m_ListText.SetText( StringTable.Instance.GetText("Battle_Energy_Deck") );

				// Life cards get the same renumbering, but their fronts are turned off and they
				// are rotated 180° on y further down.
				for (int i = 0; i < m_CardNum; i++)
				{
					m_CardList[i].Info.PosIndex = i;
					m_CardList[i].Info.PosNum = m_CardNum;
					m_CardList[i].m_Front.SetActive(false);
				}
				break;
		}

		m_Plate.gameObject.SetActive(true);
		// The plate starts transparent and fades to 0.7 over 0.4 s while it slides from the
		// off-screen x to 0 in 0.3 s.
		m_Plate.SetAlpha(0.0f);

		// Clearing earlier tweens stops an unfinished exit from running against the entry
		// animation.
		LeanTween.cancel(m_Plate.gameObject);
		LeanTween.cancel(m_ListText.gameObject);

		// プレートの演出
		m_Plate.transform.localPosition = new Vector3( m_StartPlatePosX, m_PlatePos.y, m_PlatePos.z );
		LeanTween.moveLocal( m_Plate.gameObject, new Vector3( 0.0f, m_PlatePos.y, m_PlatePos.z ), 0.3f ).setEase( LeanTweenType.easeOutExpo );
		LeanTween.value( m_Plate.gameObject, 0.0f, 0.7f, 0.4f ).setEase( LeanTweenType.linear ).setOnUpdate( PlateAlpha );

		// 置き場所の演出
		m_ListText.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,0.0f));
		m_ListText.transform.localPosition = new Vector3( m_StartPlatePosX, m_ListTextPos.y, m_ListTextPos.z );
		LeanTween.moveLocal( m_ListText.gameObject, new Vector3( 0.0f, m_ListTextPos.y, m_ListTextPos.z ), 0.3f ).setEase( LeanTweenType.easeOutExpo );

		// カードの演出
		float plus = (m_CardNum < LIST_VIEW_NUM) ? (LIST_VIEW_NUM - m_CardNum) * (card_width * 0.5f) : 0.0f;
		// plus centres a short list: with 3 cards plus = (7 - 3) × 37.5 = 150, so PosIndex 0, 1
		// and 2 land at -75, 0 and 75. With seven or more cards plus is 0. m_ListWidth, set after
		// the loop, is 225 minus the same shift (75 here), the distance from the root origin to
		// the first card. In no-cost mode no card is moved and m_CardNum is set to 0, which also
		// turns off scrolling and the later per-card steps.
		if (!m_IsNonCost)
		{
			// プラスする幅を計算しつつ、カードを移動
			int index_max = 0;
			for (int i = 0; i < m_CardNum; i++)
			{
				LeanTween.cancel(m_CardList[i].gameObject);

				// 親を変更
				if( m_ParentBackUp == null )
				{
					// Only the first card's parent is recorded; OutComplete later gives every
					// listed card this same parent.
					m_ParentBackUp = m_CardList[i].transform.parent;
				}
				m_CardList[i].transform.parent = m_Root.transform;

				// 情報を更新
				CardInfo info = m_CardList[i].GetCardInfo(false);
				// HIDE is cleared so the cards become visible; OutComplete sets it again for cards
				// still at the energy position.
				info.SetState(CardInfo.STATE.HIDE, false);
				info.SetState(CardInfo.STATE.CONTROL, true);

				// 最後尾を計算
				if (info.PosIndex > index_max)
				{
					// m_TailIndex ends as the array index of the card with the greatest PosIndex,
					// which the scroll limits measure against; it stays 0 when every PosIndex is
					// 0.
					index_max = info.PosIndex;
					m_TailIndex = i;
				}

				// カードの移動
				m_CardList[i].transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
				float now_index = info.PosIndex;
				if (m_StartCardPosX > 0.0f)
				{
					// The start x fans outward by PosIndex × 75 beyond the edge the list enters
					// from, so higher-index cards travel farther.
					m_CardList[i].transform.localPosition = new Vector3(m_StartCardPosX + now_index * card_width, m_CardPos.y, m_CardPos.z);
				}
				else
				{
					m_CardList[i].transform.localPosition = new Vector3(m_StartCardPosX - now_index * card_width, m_CardPos.y, m_CardPos.z);
				}

				//ライフの場合裏向き
				if (m_CardPosition == CardInfo.POSITION.LIFE)
				{
					m_CardList[i].transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
				}
				else
				{
					m_CardList[i].transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
				}

				// Each card's z gains PosIndex × 0.01 to order overlapping cards; Update waits on
				// these 0.6 s card tweens, not on the plate, before entering VIEW.
				Vector3 move_pos = new Vector3(-LIST_POSX + now_index * card_width + plus, m_CardPos.y, m_CardPos.z + now_index * 0.01f);
				m_CardList[i].SetMoveTween(move_pos, 0.6f);
				m_CardList[i].SetSortingLayer("SelectCard");
				m_CardList[i].m_CardStatus.UpdateView(m_CardList[i].GetCardInfo(false));
			}

			// リストの最大幅
			m_ListWidth = LIST_POSX - Math.Max(LIST_VIEW_NUM - m_CardNum, 0) * (card_width * 0.5f);
		}
		else
		{
			//落とせないエネルギーエリアだった場合
			m_ConfirmText.SetRenderEnable(m_PlayerType == Defines.PLAYER.PLAY, false);

			// エネルギー置場の演出
			m_ConfirmText.transform.localPosition = new Vector3(m_StartPlatePosX, m_TextPos.y, m_TextPos.z);
			// No-cost mode shows only the confirmation text, and only for the player, sliding it
			// in like the label.
			LeanTween.cancel(m_ConfirmText.gameObject);
			LeanTween.moveLocal(m_ConfirmText.gameObject, new Vector3(0.0f, m_TextPos.y, m_TextPos.z), 0.3f).setEase(LeanTweenType.easeOutExpo);

			//カードを使用しない
			m_CardNum = 0;
		}
		//状態をInに移行
		m_State = STATE.IN;

		return true;
	}

	//---------------------------------
	//	更新
	//---------------------------------
	public bool Update()
	{
		switch( m_State )
		{
			case STATE.IN:

				// With cards, VIEW waits until no listed card is tweening, and otherwise it waits
				// on the plate; is_anim stays true only when the loop finds no running tween.
				if (!m_IsNonCost && m_CardNum > 0 )
				{
					//カードの演出待ち
					bool is_anim = true;
					for (int i = 0; i < m_CardNum; i++)
					{
						if (LeanTween.isTweening(m_CardList[i].gameObject))
						{
							is_anim = false;
							break;
						}
					}

					if (is_anim)
					{
						m_State = STATE.VIEW;
					}
				}
				else
				{
					//プレートの演出待ち
					if ( !LeanTween.isTweening(m_Plate.gameObject) )
					{
						m_State = STATE.VIEW;
					}
				}
				break;

			case STATE.VIEW:

				// Only the first touch is read, and its phase drives the scrolling.
				TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);

				switch( touch_info.state )
				{
					case TouchScreen.TouchState.Began:

						CheckTouchStart( touch_info );
						break;

					case TouchScreen.TouchState.Moved:

						// If the Began frame was missed, the first Moved frame starts the touch
						// here so the start positions exist.
						if ( m_TouchState == TOUCH_STATE.NONE )
						{
							CheckTouchStart( touch_info );
							m_TouchState = TOUCH_STATE.MOVE;
						}
						else
						{
							m_TouchState = TOUCH_STATE.MOVE;
						}

						// Dragging works only when CheckTouchStart's raycast hit the list and
						// cards are listed; any running fling tween is stopped so the root follows
						// the finger.
						if (m_IsTouch && m_CardNum > 0)
						{
							// タッチを動かしたらTweenをキャンセル
							if (m_ScrollTween != null)
							{
								m_ScrollTween.cancel();
								m_ScrollTween = null;
							}

							// 座標変換
							Vector3 now_pos = m_Camera.ScreenToWorldPoint(new Vector3(touch_info.pos.x, touch_info.pos.y, 410.0f)) - m_Camera.transform.localPosition;

							// 動いた量を計算
							Vector3 move_pos = now_pos - m_StartTouchPos;
							// Only horizontal movement scrolls; y and z are dropped.
							move_pos = new Vector3(move_pos.x, 0.0f, 0.0f);

							//落とせないカードをタッチしていた場合そのままの座標になる
							if (!m_IsNonSelect && Math.Abs(move_pos.x) > 10.0f)
							{
								// A drag past 10 units marks every card NON_SELECT once per touch;
								// CheckTouchStart clears the flag for the next touch, and
								// SelectReset clears the cards.
								SetNonSelect();
							}

							// 動かせる量を計算
							float tail = -m_ListWidth + m_StartPos.x + move_pos.x;
							// tail is the first card's x after the move, since that card sits at
							// -m_ListWidth relative to the root, and head is the last card's x.
							// Beyond either limit only 30% of the overshoot is kept. For example,
							// with the root at 0 and a 20-unit drag right, diff = 20 and
							// move_pos.x becomes 20 - 14 = 6.
							float head = m_CardList[m_TailIndex].transform.localPosition.x + m_StartPos.x + move_pos.x;

							// 先頭のカードが中心より右に来た場合
							if (tail > -(m_ListWidth + 1.0f))
							{
								float diff = tail - -m_ListWidth;
								move_pos.x -= (diff * 0.7f);
							}
							// 最後尾が中心より左に来た場合
							else if (head < (m_ListWidth + 1.0f))
							{
								// In the mirror case the last card is left of +m_ListWidth, so 70%
								// of the gap is added back, pulling the list right.
								float diff = m_ListWidth - head;
								move_pos.x += diff * 0.7f;
							}

							// タッチ位置を滑らかにさせる
							m_TouchPos += (now_pos - m_TouchPos) * 0.15f;

							// 移動
							m_Root.transform.localPosition = m_StartPos + move_pos;
						}
						break;

					case TouchScreen.TouchState.Ended:

						if ( m_TouchState == TOUCH_STATE.NONE )
						{
							// As with Moved, a release whose earlier frames were missed still gets
							// start positions before it is handled.
							CheckTouchStart( touch_info );
							m_TouchState = TOUCH_STATE.END;
						}
						else
						{
							m_TouchState = TOUCH_STATE.END;
						}

						if (m_IsTouch && m_CardNum > 0)
						{
							// 座標変換
							Vector3 now_pos = m_Camera.ScreenToWorldPoint(new Vector3(touch_info.pos.x, touch_info.pos.y, 410.0f)) - m_Camera.transform.localPosition;

							// タッチ速度を計算
							float speed = Vector3.Distance(new Vector3(m_TouchPos.x, 0.0f, 0.0f), new Vector3(now_pos.x, 0.0f, 0.0f));

							// m_TouchPos follows the finger by 15% of the remaining gap on each
							// Moved frame, so the fling grows with the square of its lag: a
							// 20-unit gap gives 20 × (20 × 0.05) = 20, and a 40-unit gap gives 40
							// × 2 = 80, with the gap's sign kept.
							float scroll_val = now_pos.x - m_TouchPos.x;
							scroll_val *= (speed * 0.05f);

							// 動かせる量を計算
							float tail = -m_ListWidth + m_Root.transform.localPosition.x + scroll_val;
							float head = m_CardList[m_TailIndex].transform.localPosition.x + m_Root.transform.localPosition.x + scroll_val;

							// 先頭のカードが中心より右に来た場合
							if (tail > -m_ListWidth)
							{
								// tail is greater than -m_ListWidth exactly when the root would
								// end right of 0, so the root eases back to its rest position.
								m_ScrollTween = LeanTween.moveLocal(m_Root, Vector3.zero, 0.5f).setEase(LeanTweenType.easeOutExpo);
							}
							// 最後尾が中心より左に来た場合
							else if (head < m_ListWidth)
							{
								float diff = m_ListWidth - head;
								// The target is moved by diff so that the last card finishes at
								// +m_ListWidth.
								m_ScrollTween = LeanTween.moveLocal(m_Root, new Vector3(m_Root.transform.localPosition.x + scroll_val + diff, 0.0f, 0.0f), 0.5f).setEase(LeanTweenType.easeOutExpo);
							}
							else
							{
								// 後の演出は滑らかに
								float time = (Mathf.Abs(scroll_val) / Screen.width) + 0.8f;
								// Duration is 0.8 s plus |scroll_val| divided by the screen width
								// in pixels, for example 0.9 s for a 192-unit fling on a
								// 1920-pixel screen.
								m_ScrollTween = LeanTween.moveLocal(m_Root, new Vector3(m_Root.transform.localPosition.x + scroll_val, 0.0f, 0.0f), time).setEase(LeanTweenType.easeOutCubic);
							}
						}
						else
						{
							//カードを出せないプレートだった場合
							switch (m_CardPosition)
							{
								// A release that did not start on the list returns false from
								// Update for energy, drop and bullet; other positions just end the
								// touch.
								case CardInfo.POSITION.ENERGY:
									return false;
								case CardInfo.POSITION.DROP:
									return false;
								case CardInfo.POSITION.BULLET:
									return false;
							}
						}

						m_IsTouch = false;
						break;

					default:
						// A stationary touch or no touch resets the touch state, so the next Moved
						// or Ended frame starts a fresh touch.
						m_TouchState = TOUCH_STATE.NONE;
						break;
				}

				break;
		}

		// true is returned in every other case, including IN and OUT.
		return true;
	}

	//---------------------------------
	//	終了
	//---------------------------------
	public void Out( Action comp_func )
	{
		// Only an exit already in progress is ignored.
		if (m_State == STATE.OUT)
		{
			return;
		}

		// プレートを抜ける演出
		LeanTween.cancel(m_Plate.gameObject);
		LeanTween.cancel(m_ListText.gameObject);

		LeanTween.moveLocal( m_Plate.gameObject, new Vector3( m_StartPlatePosX, m_PlatePos.y, m_PlatePos.z ), 0.3f ).setEase( LeanTweenType.easeOutExpo );
		// OutComplete is attached to the 0.4 s fade rather than the 0.3 s slide, so it runs after
		// both finish; comp_func travels as its object parameter.
		LeanTween.value( m_Plate.gameObject, 0.7f, 0.0f, 0.4f ).setEase( LeanTweenType.linear ).setOnUpdate( PlateAlpha ).setOnComplete( OutComplete ).setOnCompleteParam( comp_func );

		//置き場所も抜ける
		LeanTween.moveLocal( m_ListText.gameObject, new Vector3( m_StartPlatePosX, m_ListTextPos.y, m_ListTextPos.z ), 0.3f ).setEase( LeanTweenType.easeOutExpo ).setOnComplete(() => 
			{
				m_ListText.SetRenderEnable(false, false);
			});

		// カードの演出
		if (!m_IsNonCost)
		{
			switch (m_CardPosition)
			{
				case CardInfo.POSITION.ENERGY:
					// Energy cards slide back to the off-screen start x with z offset by PosIndex;
					// cards at other positions are flagged MOVE with CONTROL off, and no tween is
					// set for them here.
					for (int i = 0; i < m_CardNum; i++)
					{
						CardInfo info = m_CardList[i].GetCardInfo(false);
						info.SetState(CardInfo.STATE.SELECT, false);

						LeanTween.cancel(m_CardList[i].gameObject);
						m_CardList[i].SetMoveTween(new Vector3(m_StartCardPosX, m_CardPos.y, m_CardPos.z + info.PosIndex), 0.3f);
					}
					break;
				default:
					for (int i = 0; i < m_CardNum; i++)
					{
						LeanTween.cancel(m_CardList[i].gameObject);

						CardInfo info = m_CardList[i].GetCardInfo(false);
						info.SetState(CardInfo.STATE.SELECT, false);
						info.SetState(CardInfo.STATE.CONTROL, false);
						info.SetState(CardInfo.STATE.MOVE, true);
					}
					break;
			}
			
		}
		else
		{
			// No-cost mode has no listed cards, so only the confirmation text slides out and is
			// hidden when it arrives.
			LeanTween.moveLocal( m_ConfirmText.gameObject, new Vector3( m_StartPlatePosX, m_TextPos.y, m_TextPos.z ), 0.3f ).setEase( LeanTweenType.easeOutExpo ).setOnComplete(() => 
				{
					m_ConfirmText.SetRenderEnable(false, false);
				});
		}

		// 状態を移行
		m_State = STATE.OUT;
	}

	//---------------------------------
	//	終了演出
	//---------------------------------
	public void OutSelectDrop( Player player, Action comp_func )
	{
		if (m_State == STATE.OUT)
		{
			return;
		}

		// プレートを抜ける演出
		LeanTween.cancel(m_Plate.gameObject);
		LeanTween.cancel(m_ListText.gameObject);

		// Every exit tween in this method starts after a 0.2 s delay.
		LeanTween.moveLocal( m_Plate.gameObject, new Vector3( m_StartPlatePosX, m_PlatePos.y, m_PlatePos.z ), 0.3f ).setDelay(0.2f).setEase( LeanTweenType.easeOutExpo );
		LeanTween.value( m_Plate.gameObject, 0.7f, 0.0f, 0.4f ).setDelay(0.2f).setEase( LeanTweenType.linear ).setOnUpdate( PlateAlpha ).setOnComplete( OutComplete ).setOnCompleteParam( comp_func );

		//置き場所も抜ける
		LeanTween.moveLocal( m_ListText.gameObject, new Vector3( m_StartPlatePosX, m_ListTextPos.y, m_ListTextPos.z ), 0.3f ).setDelay(0.2f).setEase( LeanTweenType.easeOutExpo ).setOnComplete(() => 
			{
				m_ListText.SetRenderEnable(false, false);
			});

		// add_index numbers the selected cards so they follow the player's existing drop cards:
		// with four drop cards and two selected, they get PosIndex 4 and 5 in list order.
		int add_index = 0;
		// カードの演出
		if (!m_IsNonCost)
		{
			// Selected cards are moved to the drop position and flagged MOVE with no tween here;
			// the others slide back to the start x after the same 0.2 s delay.
			for (int i = 0; i < m_CardNum; i++)
			{
				CardInfo info = m_CardList[i].GetCardInfo(false);
				LeanTween.cancel(m_CardList[i].gameObject);

				// 選択されている場合
				if (info.IsState(CardInfo.STATE.SELECT))
				{
					// 情報を更新
					info.SetState(CardInfo.STATE.SELECT, false);
					info.SetState(CardInfo.STATE.CONTROL, false);
					info.SetState(CardInfo.STATE.MOVE, true);

					// ドロップのリストに追加
					info.Position = CardInfo.POSITION.DROP;
					info.PosIndex = player.DropCard.Count + add_index;

					// 追加カウント
					add_index++;
				}
				else
				{
					// カードの移動
					m_CardList[i].SetMoveTween(new Vector3(m_StartCardPosX, m_CardPos.y, m_CardPos.z + info.PosIndex), 0.3f, 0.2f);
				}
			}
		}
		else
		{
			LeanTween.cancel(m_ConfirmText.gameObject);
			LeanTween.moveLocal( m_ConfirmText.gameObject, new Vector3( m_StartPlatePosX, m_TextPos.y, m_TextPos.z ), 0.3f ).setDelay(0.2f).setEase( LeanTweenType.easeOutExpo ).setOnComplete(() => 
				{
					m_ConfirmText.SetRenderEnable(false, false);
				});
		}

		// 状態を移行
		m_State = STATE.OUT;
	}

	//---------------------------------
	//	終了演出
	//---------------------------------
	public void OutSelectRest( Player player, Action comp_func )
	{
		if (m_State == STATE.OUT)
		{
			return;
		}

		// プレートを抜ける演出
		LeanTween.cancel(m_Plate.gameObject);
		LeanTween.cancel(m_ListText.gameObject);

		LeanTween.moveLocal( m_Plate.gameObject, new Vector3( m_StartPlatePosX, m_PlatePos.y, m_PlatePos.z ), 0.3f ).setDelay(0.2f).setEase( LeanTweenType.easeOutExpo );
		LeanTween.value( m_Plate.gameObject, 0.7f, 0.0f, 0.4f ).setDelay(0.2f).setEase( LeanTweenType.linear ).setOnUpdate( PlateAlpha ).setOnComplete( OutComplete ).setOnCompleteParam( comp_func );

		//置き場所も抜ける
		LeanTween.moveLocal( m_ListText.gameObject, new Vector3( m_StartPlatePosX, m_ListTextPos.y, m_ListTextPos.z ), 0.3f ).setDelay(0.2f).setEase( LeanTweenType.easeOutExpo ).setOnComplete(() => 
			{
				m_ListText.SetRenderEnable(false, false);
			});

		int add_index = 0;
		// カードの演出
		if (!m_IsNonCost)
		{
			// Unlike in OutSelectDrop, every card slides back after 0.2 s; selected cards also get
			// REST and MOVE but keep their Position and PosIndex.
			for (int i = 0; i < m_CardNum; i++)
			{
				CardInfo info = m_CardList[i].GetCardInfo(false);
				LeanTween.cancel(m_CardList[i].gameObject);

				// 選択されている場合
				if (info.IsState(CardInfo.STATE.SELECT))
				{
					// 情報を更新
					info.SetState(CardInfo.STATE.SELECT, false);

					//消滅数を増やす
					info.SetState(CardInfo.STATE.REST, true);
					info.SetState(CardInfo.STATE.MOVE, true);
					add_index++;
				}

				// カードの移動
				m_CardList[i].SetMoveTween(new Vector3(m_StartCardPosX, m_CardPos.y, m_CardPos.z + info.PosIndex), 0.3f, 0.2f);
			}
		}
		else
		{
			LeanTween.cancel(m_ConfirmText.gameObject);
			LeanTween.moveLocal( m_ConfirmText.gameObject, new Vector3( m_StartPlatePosX, m_TextPos.y, m_TextPos.z ), 0.3f ).setDelay(0.2f).setEase( LeanTweenType.easeOutExpo ).setOnComplete(() => 
				{
					m_ConfirmText.SetRenderEnable(false, false);
				});
		}

		// 状態を移行
		m_State = STATE.OUT;
	}

	//---------------------------------
	//	非選択にする
	//---------------------------------
	void SetNonSelect()
	{
		// The flag makes Update call this at most once per touch.
		m_IsNonSelect = true;

		//落とせないカードの表示
		for (int i = 0; i < m_CardNum; i++)
		{
			CardInfo info = m_CardList[i].GetCardInfo(false);
			info.SetState(CardInfo.STATE.NON_SELECT, true);
		}
	}

	//---------------------------------
	//	非選択を解除する
	//---------------------------------
	public void SelectReset()
	{
		// Does nothing unless a drag set the flag during this display.
		if (m_IsNonSelect)
		{
			m_IsNonSelect = false;

			//落とせないカードの解除
			for (int i = 0; i < m_CardNum; i++)
			{
				CardInfo info = m_CardList[i].GetCardInfo(false);
				info.SetState(CardInfo.STATE.NON_SELECT, false);
			}
		}
	}

	//---------------------------------
	//	リストを取得
	//---------------------------------
	void ListUpdate( List<Card> card_list, Defines.PLAYER player_type, CardInfo.POSITION position )
	{
		// 数えなおす
		m_CardNum = 0;

		// リストの削除
		for (int i = 0; i < 50; i++)
		{
			// All 50 slots are cleared so that no card from an earlier display remains.
			m_CardList[i] = null;
		}

		// 同じ属性のカードのみ取得
		for (int i = 0; i < card_list.Count; i++)
		{
			CardInfo info = card_list[i].GetCardInfo(false);
			// Cards are kept in card_list order; more than 50 matching cards would run past the
			// array and throw IndexOutOfRangeException.
			if (info.PlayerType == player_type && info.Position == position)
			{
				info.SetState(CardInfo.STATE.CONTROL, true);
				m_CardList[m_CardNum++] = card_list[i];
			}
		}

		//カードの数をすべてコピーしておく
		for (int i = 0; i < m_CardNum; i++)
		{
			CardInfo info = m_CardList[i].GetCardInfo(false);
			// PosNum is written after the scan because the matched total is only known then.
			info.PosNum = m_CardNum;
		}
	}

	//---------------------------------
	//	プレートの透明度
	//---------------------------------
	void PlateAlpha( float value )
	{
		// setOnUpdate callback for both the 0 to 0.7 fade-in and the 0.7 to 0 fade-out.
		m_Plate.SetAlpha( value );
	}

	//---------------------------------
	//	終了
	//---------------------------------
	void OutComplete( object comp_func )
	{
		// Runs when the fade-out of any exit call completes, and undoes In's per-card changes for
		// the m_CardNum cards still listed.
		m_Plate.gameObject.SetActive(false);

		for (int i = 0; i < m_CardNum; i++)
		{
			CardInfo info = m_CardList[i].GetCardInfo(false);
			
			// Only cards still at the energy position are hidden again, so cards whose Position
			// OutSelectDrop changed stay visible.
			if( info.Position == CardInfo.POSITION.ENERGY )
			{
				info.SetState(CardInfo.STATE.HIDE, true);
			}

			info.SetState(CardInfo.STATE.CONTROL, false);
			info.SetState(CardInfo.STATE.NON_SELECT, false);

			// 親を戻す
			if( m_ParentBackUp != null )
			{
				m_CardList[i].transform.parent = m_ParentBackUp;
			}
		}
		// Clearing the backup lets the next In record a fresh parent.
		m_ParentBackUp = null;

		// 終了コールバック
		if( comp_func != null )
		{
			( (Action)comp_func)();
		}

		// The state returns to NONE only after the callback, so a call to In from inside the
		// callback is refused because the state is still OUT.
		m_State = STATE.NONE;
	}

	//---------------------------------
	//	タッチしているのがカードかどうかの判定
	//---------------------------------
	void CheckTouchStart( TouchScreen.TouchInfo touch_info )
	{
		// With no listed cards, nothing is recorded and m_TouchState stays as it was.
		if( m_CardNum > 0 )
		{
			// タッチ判定
			Ray ray = m_Camera.ScreenPointToRay(touch_info.pos);
			RaycastHit hit;
			hit = new RaycastHit();

			// The touch counts as on the list if the first hit is an object named Sprite or a Card
			// at the displayed position; any other hit, or no hit, leaves m_IsTouch unchanged.
			if( Physics.Raycast(ray, out hit) )
			{
				//スプライトの対応
				if( hit.collider.gameObject.name == "Sprite" )
				{
					m_IsTouch = true;
				}
				else
				{
					// カードを触ったか
					Card card = hit.collider.gameObject.GetComponent<Card>();
					if( ( card != null ) && ( card.Info.Position == m_CardPosition ) )
					{
						m_IsTouch = true;
					}
					else
					{
						Debug.Log("test");
					}
				}
				
			}

			// The start point uses the same depth and camera offset as Update, so drag deltas
			// compare points in the same space.
			m_StartTouchPos = m_Camera.ScreenToWorldPoint(new Vector3(touch_info.pos.x, touch_info.pos.y, 410.0f)) - m_Camera.transform.localPosition;
			m_TouchPos = m_StartTouchPos;

			// Tweenをキャンセルしておく
			if (m_ScrollTween != null)
			{
				// A new touch stops any fling still running, so the root stays where the finger
				// caught it.
				m_ScrollTween.cancel();
				m_ScrollTween = null;
			}

			// リセット
			m_IsNonSelect = false;

			// タッチ開始の位置
			m_StartPos = m_Root.transform.localPosition;

			// タッチを始めたのでタッチ状態にする
			m_TouchState = TOUCH_STATE.BEGIN;
		}
	}
	}

} // namespace Battle
