/*
 * Runs a frame-by-frame flow that chooses one character card of the current player and makes it
 * active. The card's REST flag is cleared and it is rotated to the angle of its position. One
 * StartFlow overload lets the player choose by touch, or decides without input when is_play is
 * false. The other starts from a card that is already chosen. UpdateFlow is called every frame and
 * returns true once END is reached. PRESSURE flags on the characters are removed while choosing
 * and restored, either in the rotation callback for the chosen card or in END for all the rest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	public class BattleToActive : SkillFlowBase
	{
		enum STATE
		{
			NONE,

			SELECT_ACTIVE_IN,
			SELECT_ACTIVE_WAITING,
			SELECT_ACTIVE,

			ACTIVE_DECIDE,
			ACTIVE_MOVE,

			DETAIL,

			END
		}
		STATE m_State = STATE.NONE;

		bool m_IsPlay;
		bool m_EnableSkip;

		/// <summary>
		/// UIDs whose PRESSURE flag was removed; each one is removed from this list when its flag
		/// is put back.
		/// </summary>
		List<int> m_PressuredUID = new List<int>();

		/// <summary>
		/// Position index of the chosen character, or -1 when the chosen card is not a character or
		/// nothing was chosen.
		/// </summary>
		public int m_SelectCharaIndex;
		public Card m_SelectCard;

		public BattleToActive() { }

		public void StartFlow(bool is_play, bool enable_skip)
		{
			m_IsPlay = is_play;
			m_EnableSkip = enable_skip;
			// m_SelectCharaIndex is not reset here, so a non-play run reads the value a caller
			// stored in the public field, or the one left from an earlier run.
			m_SelectCard = null;
			m_State = STATE.SELECT_ACTIVE_IN;
		}

		public void StartFlow(Card select_card)
		{
			m_IsPlay = false;
			m_EnableSkip = false;
			// A hero or other non-character card gives -1, so the waiting state uses m_SelectCard
			// directly rather than looking the card up by index.
			m_SelectCharaIndex = (select_card.Info.Position == CardInfo.POSITION.CHARACTER ) ? select_card.Info.PosIndex : -1;
			m_SelectCard = select_card;
			m_State = STATE.SELECT_ACTIVE_IN;
		}

		public bool UpdateFlow(CardInfo current_info, Player current_player, Player target_player)
		{
			bool is_update_ok = false;

			switch(m_State)
			{
				//--------------------------------
				// アクティブ化対象 選択
				//--------------------------------
				case STATE.SELECT_ACTIVE_IN:
					for( int i=0; i<current_player.CharacterCard.Count; i++ )
					{
						if( current_player.CharacterCard[i].IsState( CardInfo.STATE.PRESSURE ) )
						{
							m_PressuredUID.Add( current_player.CharacterCard[i].UID );
							current_player.CharacterCard[i].SetState( CardInfo.STATE.PRESSURE, false );
							current_player.CharacterCard[i].IsUpdateParam = true;
						}
					}
					
					if( m_IsPlay )
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
						Field.Instance.m_FieldUI.SetConfirmWindowPos( Defines.CONFRIM_WIN_UP_Y );
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Confirm_Select_Active"));
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );
						if( !m_EnableSkip )
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
						}
					}
					m_State = m_IsPlay ? STATE.SELECT_ACTIVE : STATE.SELECT_ACTIVE_WAITING;
					break;

				case STATE.SELECT_ACTIVE_WAITING:
					{
						int index = m_SelectCharaIndex;
						// The index is used directly as a position in CharacterCard, so it must be
						// in range.
						if( index == -1 )
						{
							Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
							m_State = (m_SelectCard != null ) ? STATE.ACTIVE_DECIDE : STATE.END;
						}
						else
						{
							m_SelectCard = current_player.CharacterCard[index].Card;
							// Only logs the problem; the flow still moves on to ACTIVE_DECIDE.
							if( m_SelectCard == null ) { Debug.LogError( "NotFound TargetCharaToEnergy Character SelectCard" ); }
							m_State = STATE.ACTIVE_DECIDE;
						}
					}
					break;

				//クリック待ち
				case STATE.SELECT_ACTIVE:
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( current_info.PlayerType );
					}

					TouchScreen.TouchInfo touch = TouchScreen.Instance.GetTouchInfo(0);
					switch( touch.state )
					{
						case TouchScreen.TouchState.Ended:
							Card touch_card = GetTouchCard(touch.pos);
							if( touch_card != null )
							{
								for( int i=0; i<current_player.CharacterCard.Count; i++ )
								{
									if( touch_card.Info.UID == current_player.CharacterCard[i].UID
									&& !current_player.CharacterCard[i].IsState(CardInfo.STATE.DIM) )
									{
										// Only one card can be selected: touching a different
										// character moves the frame to it, and touching the
										// selected one again clears the selection.
										if( m_SelectCard == null || m_SelectCard.Info.UID != touch_card.Info.UID )
										{
											if( m_SelectCard != null ) { SetSelectFrame( false, m_SelectCard ); }
											m_SelectCard = touch_card;
											SetSelectFrame( true, m_SelectCard );
										}
										else
										{
											SetSelectFrame( false, m_SelectCard );
											m_SelectCard = null;
										}
										break;
									}
								}

								if( !m_EnableSkip )
								{
									if( m_SelectCard != null )
									{
										Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );
									}
									else
									{
										Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
									}
								}
							}
							break;
					}



					if( Field.Instance.m_IsNextClick )
					{
						// 丸戻し対策
						if( m_State != STATE.SELECT_ACTIVE ) { break; }

						ChessClock.Instance.StopTime();

						if( m_SelectCard != null )
						{
							m_SelectCharaIndex = m_SelectCard.Info.PosIndex;
							m_State = STATE.ACTIVE_DECIDE;
						}
						else
						{
							Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
							m_SelectCharaIndex = -1;
							m_State = STATE.END;
						}
					}
			
					break;

				//--------------------------------
				//決定後
				//--------------------------------
				case STATE.ACTIVE_DECIDE:
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
					m_SelectCard.Info.SetState( CardInfo.STATE.REST, false );
					m_SelectCard.Info.SetState( CardInfo.STATE.CONTROL, true );
					m_SelectCard.Info.SetState( CardInfo.STATE.MOVE, false );
					m_SelectCard.Info.SetState( CardInfo.STATE.DIM, false );
					// CONTROL stays set while the 0.3 s rotation plays. The tween's completion
					// callback clears it, restores this card's PRESSURE and moves the flow to END.
					Vector3 active_rota = m_SelectCard.GetPositionRotate( m_SelectCard.Info );
					m_SelectCard.SetRotateTween( active_rota, 0.3f, 0.0f, true, () => {

						m_SelectCard.Info.SetState( CardInfo.STATE.CONTROL, false );
						foreach( int uid in m_PressuredUID )
						{
							if( m_SelectCard.Info.UID == uid )
							{
								m_SelectCard.Info.SetState( CardInfo.STATE.PRESSURE, true );
								m_SelectCard.Info.IsUpdateParam = true;
								m_PressuredUID.Remove( uid );
								break;
							}
						}
						
						m_State = STATE.END;
					});
					SetSelectFrame( false, m_SelectCard );
					// ACTIVE_MOVE has no case in the switch, so UpdateFlow returns false every
					// frame until the tween callback sets END.
					m_State = STATE.ACTIVE_MOVE;
					break;


				case STATE.END:
					// Restores PRESSURE for every character still listed, which covers the cards
					// that were not chosen or the case where nothing was chosen. Every character
					// is left un-dimmed.
					for( int i=0; i<current_player.CharacterCard.Count; i++ )
					{
						current_player.CharacterCard[i].SetState( CardInfo.STATE.DIM, false );
						foreach( int uid in m_PressuredUID )
						{
							if( current_player.CharacterCard[i].UID == uid )
							{
								current_player.CharacterCard[i].SetState( CardInfo.STATE.PRESSURE, true );
								m_PressuredUID.Remove( uid );
								break;
							}
						}
						current_player.CharacterCard[i].IsUpdateParam = true;
					}
					is_update_ok = true;
					break;
			}

			return is_update_ok;
		}
	}
}
