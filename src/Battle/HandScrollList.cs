/*
 * Tracks touch input on the first player's hand so that one card can be dragged out of it. Start
 * flags the hand cards as controllable and enters WAIT. Update, called each frame, picks a card
 * when an upward swipe passes over it and moves to DRAG. In DRAG the card follows the touch with
 * smoothing and is tilted and scaled in a band near the hand. Releasing low sends the card back by
 * tween through ReqDragReturn. End clears the hand flags and sets END.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// This is not a component, so its owner must call Update every frame for touches to be read.
	/// </summary>
	public class HandScrollList
	{
		// ----------------------------------------
		/* ステートス定義 */
		public enum STATE {
			/// <summary>
			/// NONE and END both mean idle: Start accepts either one, and IsHandWait treats both as
			/// not waiting.
			/// </summary>
			NONE = 0,
			WAIT,
			DRAG,
			DRAG_RETURN,
			END,
		}
		// ----------------------------------------
		/* パラメータ */
		private const float DRAG_Y = 5.0f;
		// ----------------------------------------
		/* ステートス変数定義 */
		private int							m_CardNum;				// カード枚数

		/// <summary>
		/// The caller's list is held by reference; End, SetNonSelect and SelectReset index it up to
		/// m_CardNum, so the count taken at Start must still fit the list.
		/// </summary>
		private List<Card>					m_CardList;

		private STATE						m_State;				// 現在のスクロールステートス

		private Camera						m_Camera = null;		// ハンドスクロール操作用カメラ

		private Vector3						m_StartTouchPos;			// 判定開始座標

		private bool						m_IsNonSelect;			// 選択不可状態
		private bool						m_IsDrag;				// ドラッグフラグ

		private int							m_TouchCardIndex;

		private Vector3						m_DragStartPos;
		private Card						m_DragCard;

		private Defines.PLAYER				m_PlayerType;

		// -----------------------------------------------------------
		/* メソッド定義 */
		// コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="root">親</param>
		/// <param name="camera">ハンドスクロール操作用カメラ</param>
		public HandScrollList(GameObject root,Camera camera) {
			
			m_Camera		= camera;
			m_State			= STATE.NONE;
		}

		/// <summary>
		/// 終了時破棄処理
		/// </summary>
		public void Destroy()
		{
		}
		
		/// <summary>
		/// 手札操作待ち状態か
		/// </summary>
		/// <returns></returns>
		public bool IsHandWait()
		{
			return ( m_State != STATE.NONE && m_State != STATE.END );
		}

		/// <summary>
		/// ドラッグ中か
		/// </summary>
		/// <returns></returns>
		public bool IsDrag()
		{
			return (m_State == STATE.DRAG || m_State == STATE.DRAG_RETURN);
		}

		/// <summary>
		/// 開始
		/// </summary>
		/// <param name="card_list">カードリスト</param>
		/// <param name="is_drag">ドラッグ可否</param>
		public bool Start(List<Card> card_list, Defines.PLAYER player_type, bool is_drag = true)
		{
			// Refuses while a session is active or for any player other than FIRST, returning
			// false with nothing changed.
			if ( ( m_State != STATE.NONE && m_State != STATE.END ) || player_type != Defines.PLAYER.FIRST )
			{
				return false;
			}

			m_IsDrag				= is_drag;
			m_CardNum				= card_list.Count;
			m_CardList				= card_list;
			m_DragCard				= null;
			
			for ( int i = 0; i < card_list.Count; ++i )
			{
				CardInfo info = card_list[ i ].GetCardInfo();
				
				// Only the first player's hand cards get flags; other cards in the list are
				// skipped but still counted in m_CardNum.
				if ( info.PlayerType == Defines.PLAYER.FIRST && info.Position == CardInfo.POSITION.HAND )
				{
					info.SetState( CardInfo.STATE.HIDE, false );
					info.SetState( CardInfo.STATE.CONTROL, true );
					info.SetState( CardInfo.STATE.HAND_WAIT, true );
				}
			}
			
			m_State					= STATE.WAIT;
			
			return true;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Update()
		{
			// Does nothing for an empty hand, or before Start, while m_CardNum is still zero.
			if ( m_CardNum <= 0 )
				return;

			switch (m_State)
			{
			case STATE.WAIT:
				// Restores HAND_WAIT on a card still held as the drag card, the flag that DRAG
				// clears each frame.
				if ( m_DragCard != null )
				{
					m_DragCard.Info.SetState( CardInfo.STATE.HAND_WAIT , true );
				}

				TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo( 0 );		// タッチ情報

				switch (touch_info.state)
				{
				case TouchScreen.TouchState.Began:
					// The touch is projected 450 units in front of the camera and made relative to
					// the camera's local position, so the start point and later points share one
					// frame of reference.
					m_StartTouchPos			= m_Camera.ScreenToWorldPoint( new Vector3( touch_info.pos.x , touch_info.pos.y , 450.0f ) ) - m_Camera.transform.localPosition;
					break;

				case TouchScreen.TouchState.Moved:
					Vector3 now_touch_pos	= m_Camera.ScreenToWorldPoint( new Vector3( touch_info.pos.x , touch_info.pos.y , 450.0f ) ) - m_Camera.transform.localPosition;
					Vector3 move_dir		= now_touch_pos - m_StartTouchPos;

					if ( m_IsDrag )
					{
						// Only an upward move of more than DRAG_Y (5 units) since touch-down
						// starts a drag; sideways or downward motion keeps waiting.
						if ( move_dir.y > DRAG_Y )
						{
							Card  card		= this.GetTouchCard( touch_info.pos );
							if( card != null )
							{
								CardInfo info = card.GetCardInfo();
								
								// Cards under pressure, dimmed, marked TU_NON_SELECT or outside
								// the first player's hand are rejected, and the swipe is checked
								// again on later Moved frames.
								if ( info.PlayerType == Defines.PLAYER.FIRST 
								    && info.Position == CardInfo.POSITION.HAND 
								    && info.IsState( CardInfo.STATE.PRESSURE ) == false
								    && info.IsState( CardInfo.STATE.DIM ) == false
								    && info.IsState( CardInfo.STATE.TU_NON_SELECT ) == false )
								{
									m_DragCard = card;
									
									// 非選択状態;
									SetNonSelect();
									
									// Card Layer
									m_DragCard.SetSortingLayer( "SelectCard" );
									m_DragStartPos			= m_DragCard.transform.localPosition;
									
									// 状態を変更
									m_State = STATE.DRAG;
								}
								
								// Ensures a rejected card never stays behind as the drag card.
								if ( m_State != STATE.DRAG )
								{
									m_DragCard = null;
								}
							}
						}
					}
					break;

				case TouchScreen.TouchState.Ended:
					break;
				}
				break;

			case STATE.DRAG:
				
				if ( m_DragCard != null )
				{
					// HAND_WAIT is cleared every frame while dragging; WAIT sets it back.
					m_DragCard.Info.SetState( CardInfo.STATE.HAND_WAIT , false );
				}
				else
				{
					// ドラッグカード地がない場合は手札待ち状態へ
					m_State = STATE.WAIT;
					break;
				}
				
				TouchScreen.TouchInfo down_touch_info			= TouchScreen.Instance.GetTouchInfo( 0 );		// タッチ情報

				switch ( down_touch_info.state )
				{
				case TouchScreen.TouchState.Moved:
					if ( m_DragCard != null )
					{
						Vector3 down_now_touch_pos	= m_Camera.ScreenToWorldPoint( new Vector3( down_touch_info.pos.x , down_touch_info.pos.y , 450.0f ) ) - m_Camera.transform.localPosition;
						// Offset from the drag anchor. Its z is then forced to -10, so the target
						// becomes the touch's x and y at the anchor's depth minus 10.
						Vector3 down_move_dir		= down_now_touch_pos - m_DragStartPos;
						
						down_move_dir				= new Vector3( down_move_dir.x , down_move_dir.y , -10.0f );
						
						
						// 移動
						Vector3 down_pos				= m_DragStartPos + down_move_dir - m_DragCard.transform.localPosition;
						
						// 減速
						down_pos						*= ( 2.0f * 12 * Time.deltaTime );
						
						// Moves the card by 24·deltaTime of the remaining gap, an exponential
						// follow: at 60 fps that is 0.4 of the gap per frame.
						m_DragCard.transform.localPosition	+= down_pos;
						
						// 非選択状態;
						m_DragCard.GetCardInfo().SetState( CardInfo.STATE.NON_SELECT, true );
						
						// 位置に合わせてCardの回転と拡縮を変更;
						if ( m_DragCard.transform.localPosition.y <= -110.0f )
						{
							// Between y = -230 and -110 the tilt and scale grow linearly. For
							// example, y = -170 gives (60/120)·20 = 10 degrees and 0.6 + 0.1 = 0.7
							// scale. The break leaves NON_SELECT set.
							if ( m_DragCard.transform.localPosition.y >= -230.0f )
							{
								float rotate						= ( m_DragCard.transform.localPosition.y + 230.0f ) / 120.0f * 20.0f;
								float scale							= ( m_DragCard.transform.localPosition.y + 230.0f ) / 120.0f * 0.2f;
								
								scale								+= 0.6f;
								
								m_DragCard.transform.localRotation	= Quaternion.Euler( new Vector3( rotate , 0.0f , 0.0f ) );
								m_DragCard.transform.localScale		= new Vector3( scale , scale , scale );
								
								break;
							}
						}
						
						// 位置に合わせてCardの回転と拡縮を変更;
						if ( m_DragCard.transform.localPosition.y > -110.0f )
						{
							// Above -110 the card is selectable again and held at a fixed 30
							// degree tilt and 0.8 scale. The scale matches the band's top edge,
							// while the tilt jumps there from 20 to 30 degrees.
							m_DragCard.GetCardInfo().SetState( CardInfo.STATE.NON_SELECT, false );
							m_DragCard.transform.localRotation	= Quaternion.Euler( new Vector3(30.0f, 0.0f, 0.0f) );
							m_DragCard.transform.localScale		= new Vector3( 0.8f , 0.8f , 0.8f );
							break;
						}
						else
						{
							// Below -230 only the rotation is reset; the scale keeps its last
							// value.
							m_DragCard.transform.localRotation	= Quaternion.Euler( new Vector3(0.0f , 0.0f , 0.0f) );
						}
					}
					

					
					break;
					
					
				default:
					// On any touch state other than Moved, a card at or below -110 is sent back to
					// the hand. A card released higher stays where it is, the state stays DRAG,
					// and GetDragCard keeps returning it.
					if ( m_DragCard != null )
					{
						if ( m_DragCard.transform.localPosition.y <= -110.0f )
						{
							this.ReqDragReturn();
						}
					}
					
					break;
				}
				
				
			
				break;
			
			}
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public void End()
		{
			// Clears only CONTROL and HAND_WAIT; NON_SELECT set by SetNonSelect stays until
			// SelectReset.
			for ( int i = 0; i < m_CardNum; ++i )
			{
				CardInfo info = m_CardList[ i ].GetCardInfo();
				
				if ( info.PlayerType == Defines.PLAYER.FIRST && info.Position == CardInfo.POSITION.HAND )
				{
					info.SetState( CardInfo.STATE.CONTROL, false );
					info.SetState( CardInfo.STATE.HAND_WAIT, false );
				}
			}
			
			m_State = STATE.END;
		}

		/// <summary>
		/// ドラッグカードを取得する
		/// </summary>
		public Card GetDragCard()
		{
			// A card that has been released back to the hand yields null here, since ReqDragReturn
			// cleared m_DragCard.
			if ( this.m_State == STATE.DRAG && m_DragCard != null )
			{
				return this.m_DragCard;
			}
			
			return null;
		}

		/// <summary>
		///  非選択状態にする 
		/// </summary>
		private void SetNonSelect()
		{
			// This flag lets SelectReset skip its loop when nothing was marked.
			m_IsNonSelect = true;
			
			for ( int i = 0; i < m_CardNum; ++i )
			{
				CardInfo info = m_CardList[ i ].GetCardInfo();
				
				if ( info.PlayerType == Defines.PLAYER.FIRST && info.Position == CardInfo.POSITION.HAND )
				{
					info.SetState( CardInfo.STATE.NON_SELECT, true );
				}
			}
		}

		/// <summary>
		/// 選択状態にする
		/// </summary>
		public void SelectReset()
		{
			if ( m_IsNonSelect )
			{
				m_IsNonSelect = false;
				
				for ( int i = 0; i < m_CardNum; ++i )
				{
					CardInfo info = m_CardList[ i ].GetCardInfo();
						
					if ( info.PlayerType == Defines.PLAYER.FIRST && info.Position == CardInfo.POSITION.HAND )
					{
						info.SetState( CardInfo.STATE.NON_SELECT , false );
					}
				}
			}
		}

		/// <summary>
		/// ドラッグ戻り完了
		/// </summary>
		private void DragReturnComplete()
		{
			if ( m_State != STATE.END )
			{
				// A completion arriving after End leaves END in place, so a late tween cannot
				// restart input.
				m_State = STATE.WAIT;
			}
		}

		/// <summary>
		/// ドラッグ戻り要求
		/// </summary>
		public void ReqDragReturn()
		{
			// Tweens the card back over 0.3 s to the position, rotation and scale returned by its
			// own hand-position getters. Clearing m_DragCard makes the next DRAG update fall back
			// to WAIT.
			if ( m_DragCard != null )
			{
				CardInfo card_info = m_DragCard.GetCardInfo();
				
				// Card Layer
				m_DragCard.SetSortingLayer( "Card" );
				
				Vector3 next_pos	= m_DragCard.GetPositionPos( card_info ); //手札状態のpos
				
				// tween
				m_DragCard.SetMoveTween( next_pos , 0.3f , 0.0f, true , DragReturnComplete );
				m_DragCard.SetRotateTween( m_DragCard.GetPositionRotate( card_info, next_pos) , 0.3f , 0.0f );
				m_DragCard.SetScaleTween( m_DragCard.GetPositionScale( card_info ) , 0.3f , 0.0f );
				
				m_DragCard			= null;
			}
		}

		/// <summary>
		/// 触れているカードを取得する
		/// </summary>
		/// <param name="touch_pos">タッチした座標</param>
		private Card GetTouchCard(Vector2 touch_pos)
		{
			Ray ray = m_Camera.ScreenPointToRay(touch_pos);

			RaycastHit hit;
			hit = new RaycastHit();

			// The first collider hit decides: if that object has no Card, null is returned even
			// when a card lies behind it.
			if (Physics.Raycast(ray, out hit))
			{
				Card card   = hit.collider.gameObject.GetComponent<Card>();
				
				if ( card != null )
				{
					return card;
				}
			}

			return null;
		}
	}
}
