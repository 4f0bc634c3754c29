/*
 * Lets a player move one hand card into the character area. In play mode the player picks by touch
 * and confirms with the Next button; otherwise the card is taken from a preset m_SelectHandIndex.
 * FADE dims the hand cards that fail the filters, which are bit flags set through SetTargetType
 * plus the TargetLevel and character-ID lists. It also lifts PRESSURE for the duration,
 * remembering the UIDs in m_PressuredUID, and raises every hand card to the BattleTop layer.
 * BATTLE_DECIDE moves the chosen card between the lists. END waits for its MOVE state to clear,
 * then undoes the dimming, layer and pressure changes before UpdateFlow returns true. Filters must
 * be set before StartFlow.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	public class HandToBattle : Battle.SkillFlowBase
	{
		/// <summary>
		/// Single-bit flags 2, 4 and 8 that can be combined in m_TargetType; bit 1 is unused.
		/// </summary>
		public enum TYPE
		{
			NONE				= (0),
			TARGET_LEVEL        = (1<<1),	// バトル対象コストを指定(0基準)
			TARGET_CHARA        = (1<<2),	// 特定キャラのみ
			TARGET_LEVEL_EQUAL  = (1<<3),	// バトル対象コストを指定(0基準)
		};		
		
		private enum STATE
		{
			NONE = 0,
			FADE,
			SELECT_BATTLE_WAITING,
			SELECT_BATTLE,
			DETAIL,
			BATTLE_DECIDE,
			BATTLE_MOVE,
			END,
		};
		
		private STATE m_State = STATE.NONE;
		
		private string m_ChoiceColor = null;
		
		private bool m_IsPlay = false;
		
		private Card m_SelectCard = null;
		/// <summary>
		/// UIDs of hand cards whose PRESSURE was lifted in FADE, so that END can put PRESSURE back
		/// on exactly those cards.
		/// </summary>
		private List<int>　m_PressuredUID = new List<int>();
		/// <summary>
		/// -1 until TargetLevel is set; with TARGET_LEVEL active and level -1, every card with a
		/// cost of 0 or more is dimmed.
		/// </summary>
		private int m_TargetLevel = -1;
		/// <summary>
		/// Input for the non-play path and output of the play path: a hand index, or -1 for no
		/// selection.
		/// </summary>
		public int m_SelectHandIndex = 0;
		
		// 対象ビットMAP
		private uint m_TargetType = (uint)TYPE.NONE;
		// 対象ターゲット
		private List<string> m_TargetCharaID = new List<string>();
		
		public HandToBattle()
		{
			// SetTargetType only ORs bits in and nothing here clears them, so filters persist
			// across StartFlow calls on the same instance.
			m_TargetType = (uint)TYPE.NONE;
			m_TargetLevel = -1;
		}
		
		public void StartFlow( bool is_play = false )
		{
			m_IsPlay = is_play;
			m_SelectCard = null;
			m_PressuredUID.Clear();
			
			m_State = STATE.FADE;
		}
		
		public Card SelectCard { get { return m_SelectCard; } }
		
		// バトル対象になるコストのキャラのみ選択可能
		public void SetTargetType( TYPE type )	{ m_TargetType |= (uint)type; }
		/// <summary>
		/// Example: with m_TargetType = 2|8 = 10, IsTargetType(TARGET_CHARA) gives 10 &amp; 4 = 0,
		/// so it is false.
		/// </summary>
		public bool IsTargetType( TYPE type )	{ return ((m_TargetType & (uint)type) != (uint)TYPE.NONE) ? true : false; }
		public int TargetLevel { set { m_TargetLevel = value; } }
		
		// 指定キャラクターのみバトル可能
		public void AddTargetCharaID( string target_chara_id )
		{
			m_TargetCharaID.Add( target_chara_id );
		}
		
		
		public bool UpdateFlow( CardInfo current_info, Player current_player )
		{
			bool ret = false;
			
			switch( m_State )
			{
				case STATE.FADE:
				{
					for( int i=0; i<current_player.HandCard.Count; i++ )
					{
						// バトル対象のコストのみ有効化
						if( IsTargetType( TYPE.TARGET_LEVEL ) )
						{
							// Strictly above the level is dimmed, e.g. level 2 leaves costs 0 to 2
							// selectable.
							if( current_player.HandCard[i].Cost > m_TargetLevel )
							{
								current_player.HandCard[i].SetState( CardInfo.STATE.DIM, true );
								current_player.HandCard[i].IsUpdateParam = true;
							}
						}
						
						// キャラクター指定(ファイター等)
						if( IsTargetType( TYPE.TARGET_CHARA ) )
						{
							if( !CardTable.IsContainCharList( current_player.HandCard[i].CharaID, m_TargetCharaID ) )
							{
								current_player.HandCard[i].SetState( CardInfo.STATE.DIM, true );
								current_player.HandCard[i].IsUpdateParam = true;
							}
						}
						
						// バトル対象のコストのみ有効化
						if( IsTargetType( TYPE.TARGET_LEVEL_EQUAL ) )
						{
							// Only an exact cost match stays selectable under TARGET_LEVEL_EQUAL.
							if( current_player.HandCard[i].Cost != m_TargetLevel )
							{
								current_player.HandCard[i].SetState( CardInfo.STATE.DIM, true );
								current_player.HandCard[i].IsUpdateParam = true;
							}
						}
						//エクストラカード無効化
						
						if( current_player.HandCard[i].IsExtraCard() )
						{
							current_player.HandCard[i].SetState(CardInfo.STATE.DIM, true);
							current_player.HandCard[i].IsUpdateParam = true;
						}
						//プレッシャー解除
						
						if( current_player.HandCard[i].IsState( CardInfo.STATE.PRESSURE ) )
						{
							// PRESSURE is lifted while choosing and restored in END.
							m_PressuredUID.Add( current_player.HandCard[i].UID );
							current_player.HandCard[i].SetState( CardInfo.STATE.PRESSURE, false );
							current_player.HandCard[i].IsUpdateParam = true;
						}
						
						current_player.HandCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
					}
					
					
					if( m_IsPlay )
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
					}
					
					Field.Instance.m_HandScrollList.End();
					// Play mode goes to touch selection; otherwise the preset index is used
					// directly.
					m_State = m_IsPlay ? STATE.SELECT_BATTLE : STATE.SELECT_BATTLE_WAITING;
					break;
				}

				case STATE.SELECT_BATTLE_WAITING:
				{
					{
						int select_hand_index = m_SelectHandIndex;
						// -1 means no card was chosen, so the flow skips straight to END without
						// placing anything.
						if(select_hand_index != -1){
							m_SelectCard = current_player.HandCard[ select_hand_index ].Card;
							if( m_SelectCard == null )
							{
								Debug.LogError("NotFound Hand SelectCard");
							}
							m_State = STATE.BATTLE_DECIDE;
						}else{
							m_State = STATE.END;
						}
						
					}
					
					break;
				}
				
				case STATE.SELECT_BATTLE:
				{
					// Restarts the clock for the acting player if it is stopped, so selection time
					// is counted.
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( current_info.PlayerType );
					}
					
					// タッチ
					TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);
					switch (touch_info.state)
					{
						case TouchScreen.TouchState.Ended:
						{
							Card frit_card = GetTouchCard( touch_info.pos );
							if( frit_card != null )
							{
								// 自分の場所
								for( int i=0; i<current_player.HandCard.Count; i++ )
								{
									// 自分の情報、手札内にある
									if( frit_card.Info.UID == current_player.HandCard[i].UID && !current_player.HandCard[i].IsState( CardInfo.STATE.DIM ) )
									{
										if( m_SelectCard == null || (m_SelectCard.Info.UID != frit_card.Info.UID) )
										{							
											// 見た目差し替え、古い
											if( m_SelectCard != null )
											{
												SetSelectFrame( false, m_SelectCard );
											}
											
											m_SelectCard = frit_card;
											
											// 見た目差し替え、新しい
											SetSelectFrame( true, m_SelectCard );
										}
										else
										{
											// 見た目差し替え
											SetSelectFrame( false, m_SelectCard );
											m_SelectCard = null;
										}
										
										break;
									}
								}
							}
							
							break;
							
						}
					}
					
					// The state check stops a confirm from being handled again once the flow has
					// moved on in the same frame.
					if( Field.Instance.m_IsNextClick && m_State == STATE.SELECT_BATTLE )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
						
						if( m_SelectCard != null )
						{
							// The card's PosIndex in the hand becomes the reported hand index, so
							// callers get the same value the non-play path consumes.
							m_SelectHandIndex = m_SelectCard.Info.PosIndex;
							m_State = STATE.BATTLE_DECIDE;
						}
						else
						{
							m_SelectHandIndex = -1;
							m_State = STATE.END;
						}
						
					}
					break;
				}
								
				case STATE.BATTLE_DECIDE:
				{
					// 見た目差し替え
					SetSelectFrame( false, m_SelectCard );

                    m_SelectCard.Info.Position = CardInfo.POSITION.CHARACTER;
                    m_SelectCard.Info.AddActionLog(current_info, CardInfo.ACT_TYPE.PLACE_BATTLE);
                    m_SelectCard.Info.SetState( CardInfo.STATE.CONTROL, false );
                    m_SelectCard.Info.SetState( CardInfo.STATE.MOVE, true );
                    m_SelectCard.Info.SetState( CardInfo.STATE.HIDE, false );
                    m_SelectCard.Info.SetState( CardInfo.STATE.REST, false );
					m_SelectCard.Info.Position = CardInfo.POSITION.CHARACTER;
					// The card is appended after the existing characters, e.g. with 2 characters
					// it gets PosIndex 2 and PosNum 3.
					m_SelectCard.Info.PosIndex = current_player.CharacterCard.Count;
					m_SelectCard.Info.PosNum = current_player.CharacterCard.Count + 1;
					
					current_player.AppendList( current_player.CharacterCard, current_player.HandCard, CardInfo.POSITION.CHARACTER );
					current_player.TrimList( current_player.HandCard, CardInfo.POSITION.HAND );

					// Every remaining hand card and character is flagged MOVE so both rows re-lay
					// out after the list change.
					for( int i=0; i<current_player.HandCard.Count; i++ )
					{
						current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
					}

					for( int i=0; i<current_player.CharacterCard.Count; i++ )
					{
						current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
					}
					m_State = STATE.END;
					break;
				}

				case STATE.END:
				{
					
					// Stays in END, returning false, until the placed card's move animation clears
					// MOVE.
					if( m_SelectCard != null && m_SelectCard.Info.IsState( CardInfo.STATE.MOVE ) )
					{
						// アニメ終了待ち
					}
					else
					{			
						// ソート順番編集
						if( m_SelectCard != null )
						{						
							m_SelectCard.SetLayer( LayerMask.NameToLayer("Default") );
							foreach( var id in m_PressuredUID )
							{
								if( m_SelectCard.Info.UID == id )
								{
									m_SelectCard.Info.SetState( CardInfo.STATE.PRESSURE, true );
									m_SelectCard.Info.IsUpdateParam = true;
									
									// The loop breaks right after Remove so the list is not
									// enumerated again after it changes.
									m_PressuredUID.Remove(id);
									break;
									
								}
							}
						}
						
						for( int i=0; i<current_player.HandCard.Count; i++ )
						{
							current_player.HandCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
							// DIM is cleared on all hand cards, including those the filters dimmed
							// in FADE.
							current_player.HandCard[i].SetState( CardInfo.STATE.DIM, false );
							
							foreach( var id in m_PressuredUID )
							{
								if( current_player.HandCard[i].UID == id )
								{
									current_player.HandCard[i].SetState( CardInfo.STATE.PRESSURE, true );
									m_PressuredUID.Remove(id);
									break;
								}
							}
							current_player.HandCard[i].IsUpdateParam = true;
						}
						
						ret = true;
						
						break;
					}
					break;
				}
			}
			
			return ret;
		}
	}
}
