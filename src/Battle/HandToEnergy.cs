/*
 * Lets a player move one hand card into the energy zone. In play mode the player picks by touch
 * and confirms with Next; otherwise the card at a preset m_SelectHandIndex is used. FADE dims
 * cards that fail the filter, which is either a color match (COLOR) or membership in a feature
 * list (FEATURE). It also lifts PRESSURE, remembering the UIDs, and raises the hand cards to the
 * BattleTop layer. ENERGY_DECIDE moves the card between the lists and animates it into the gauge.
 * The tween callback then restores hand states and sets END, and the next UpdateFlow returns true.
 * TargetType and the feature setters must be set before StartFlow.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	public class HandToEnergy : Battle.SkillFlowBase
	{
		public enum TARGET
		{
			NONE = 0,
			COLOR,
			FEATURE,
		};

		
		private enum STATE
		{
			NONE = 0,
			FADE,
			SELECT_ENERGY_WAITING,
			SELECT_ENERGY,
			DETAIL,
			ENERGY_DECIDE,
			ENERGY_MOVE,
			END,
		};
		
		private STATE m_State = STATE.NONE;
		
		private string m_ChoiceColor = null;
		
		private bool m_IsPlay = false;
		
		private Card m_SelectCard = null;
		public int m_SelectHandIndex = 0;
		
		/// <summary>
		/// UIDs of hand cards whose PRESSURE was lifted in FADE, so the completion callback can
		/// restore it.
		/// </summary>
		private List<int>　m_PressuredUID = new List<int>();
		
		// 対象ターゲット
		private TARGET m_TargetType = TARGET.COLOR;
		// キャラクターフィーチャー
		private List<string> m_ChoiceFeatureID = new List<string>();
		
		public HandToEnergy()
		{

		}
		
		public void StartFlow( string color, bool is_play )
		{
			// A null color switches the COLOR filter off, so every card stays selectable by color.
			m_ChoiceColor = color;
			m_IsPlay = is_play;
			m_SelectCard = null;
			m_PressuredUID.Clear();
			
			m_State = STATE.FADE;
		}
		
		/// <summary>
		/// Picks which filter FADE applies; values other than COLOR and FEATURE dim nothing.
		/// </summary>
		public TARGET TargetType { set { m_TargetType = value; } }
		
		// エナジーに置くフィーチャーを指定
		public string FeatureID
		{
			set
			{
				// Replaces the filter with a single feature ID; the whole list can also be set
				// through FeatureIDList.
				m_ChoiceFeatureID.Clear();
				m_ChoiceFeatureID.Add( value );
			}
		}
		
		// エナジーに置くフィーチャーを指定
		public List<string> FeatureIDList { set { m_ChoiceFeatureID = value; } }
		
		public bool UpdateFlow( CardInfo current_info, Player current_player )
		{
			bool ret = false;
			
			switch( m_State )
			{
				case STATE.FADE:
				{
					for( int i=0; i<current_player.HandCard.Count; i++ )
					{
						switch( m_TargetType )
						{
							case TARGET.COLOR:
							{
								// 選べないカラーのBC
								if( m_ChoiceColor != null && current_player.HandCard[i].Color != m_ChoiceColor )
								{
									current_player.HandCard[i].SetState( CardInfo.STATE.DIM, true );
									current_player.HandCard[i].IsUpdateParam = true;
								}
								break;
							}
							
							case TARGET.FEATURE:
							{
								// 選べないフィーチャーのBC
								bool is_dim = false;
								if( m_ChoiceFeatureID != null )
								{
									foreach( var id in m_ChoiceFeatureID )
									{
										if( CardTable.IsContainFeature( current_player.HandCard[i].FeatureID, id ) )
										{
											is_dim = true;
											break;
										}
									}
								}
								if( !is_dim )
								{
									current_player.HandCard[i].SetState( CardInfo.STATE.DIM, true );
									current_player.HandCard[i].IsUpdateParam = true;
								}
								
								break;
							}
						}
						

						//プレッシャー解除
						
						if( current_player.HandCard[i].IsState( CardInfo.STATE.PRESSURE ) )
						{
							m_PressuredUID.Add( current_player.HandCard[i].UID );
							current_player.HandCard[i].SetState( CardInfo.STATE.PRESSURE, false );
							current_player.HandCard[i].IsUpdateParam = true;
						}
						
						current_player.HandCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
					}
					
					
					if( m_IsPlay )
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Energy" ) );
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
						// The Next button ends up INVALID until a card is picked, when the touch
						// handling switches it to DECIDE.
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}
					
					Field.Instance.m_HandScrollList.End();
					m_State = m_IsPlay ? STATE.SELECT_ENERGY : STATE.SELECT_ENERGY_WAITING;
					break;
				}

				case STATE.SELECT_ENERGY_WAITING:
				{
					{
						var select_hand_index = m_SelectHandIndex;
						// Non-play path: the card is read straight from the preset hand index with
						// no range check.
						m_SelectCard = current_player.HandCard[ select_hand_index ].Card;
						if( m_SelectCard == null )
						{
							Debug.LogError("NotFound Hand SelectCard");
						}
					}
					m_State = STATE.ENERGY_DECIDE;
					break;
				}
				
				case STATE.SELECT_ENERGY:
				{
					// タッチ
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( current_info.PlayerType );
					}
					
					TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);
					switch (touch_info.state)
					{
					case TouchScreen.TouchState.Ended:
						{
							Card frit_card = GetTouchCard( touch_info.pos );
							if( frit_card != null )
							{								
								// 自分の情報、手札内にある
								for( int i=0; i<current_player.HandCard.Count; i++ )
								{
									// Besides DIM, cards in the TU_NON_SELECT state also ignore
									// taps.
									if( frit_card.Info.UID == current_player.HandCard[i].UID && !current_player.HandCard[i].IsState( CardInfo.STATE.DIM ) && !current_player.HandCard[i].IsState( CardInfo.STATE.TU_NON_SELECT ) )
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
								
								// 手札にないもの弾く
								if( m_SelectCard != null )
								{
									if( m_IsPlay )
									{
										Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
									}
				
								}
								else
								{
									Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
								}
							}
								

						}
						break;
					}
					
					
					// Unlike HandToBattle, confirming with nothing selected does nothing, so play
					// mode cannot finish without choosing a card.
					if( Field.Instance.m_IsNextClick && m_SelectCard != null && m_State == STATE.SELECT_ENERGY )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					
						m_SelectHandIndex = m_SelectCard.Info.PosIndex;
						m_State = STATE.ENERGY_DECIDE;
					}
					break;
				}
								
				case STATE.ENERGY_DECIDE:
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
										
					// 見た目差し替え
					SetSelectFrame( false, m_SelectCard );
					
					// The position is set before AppendList and TrimList, which are passed the
					// ENERGY and HAND positions.
					m_SelectCard.Info.Position = CardInfo.POSITION.ENERGY;
					current_player.AppendList( current_player.EnergyCard, current_player.HandCard, CardInfo.POSITION.ENERGY );
					current_player.TrimList( current_player.HandCard, CardInfo.POSITION.HAND );


					for( int i=0; i<current_player.HandCard.Count; i++ )
					{
						current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
					}	
					
					Vector3 energy_pos = Field.Instance.m_FieldUI.GetEnergyPos( m_SelectCard.Info.PlayerType );
					LeanTween.move(m_SelectCard.gameObject, new Vector3( energy_pos.x, energy_pos.y, 0.0f ), 0.3f).setEase (LeanTweenType.easeInQuad);
					// A 0.3 s move into the gauge, then a 0.2 s shrink after a 0.3 s delay.
					// Cleanup waits for the shrink to finish.
					LeanTween.scale(m_SelectCard.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), 0.2f)
						.setDelay( 0.3f ).setEase (LeanTweenType.easeInQuad)
							.setOnComplete( delegate
							{
								// ソート順番編集
								m_SelectCard.Info.SetState( CardInfo.STATE.CONTROL, false );
								m_SelectCard.Info.SetState( CardInfo.STATE.HIDE, true );
								
								#region プレッシャー解除中なら、ハンドに戻す
								if( m_SelectCard != null )
								{
									foreach( var id in m_PressuredUID )
									{
										if( m_SelectCard.Info.UID == id )
										{
											m_SelectCard.Info.SetState( CardInfo.STATE.PRESSURE, true );
											m_SelectCard.Info.IsUpdateParam = true;

											m_PressuredUID.Remove(id);
											break;

										}
									}
								}
								#endregion
								
								// The energy count is refreshed with the full EnergyCard list once
								// the card has vanished.
								Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard, current_player.HeroCard.PlayerType );
								
								m_SelectCard.SetLayer( LayerMask.NameToLayer("Default") );
								
								for( int i=0; i<current_player.HandCard.Count; i++ )
								{
									current_player.HandCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
									current_player.HandCard[i].SetState( CardInfo.STATE.DIM, false );
									
									#region プレッシャー解除中なら、ハンドに戻す
									foreach( var id in m_PressuredUID )
									{
										if( current_player.HandCard[i].UID == id )
										{
											current_player.HandCard[i].SetState( CardInfo.STATE.PRESSURE, true );
											m_PressuredUID.Remove(id);
											break;
										}
									}
									#endregion
									current_player.HandCard[i].IsUpdateParam = true;
								}
								
								// ENERGY_MOVE has no case, so only this callback moves the flow on
								// to END. The selection is cleared here, so SelectCard-style reads
								// after completion see null.
								m_State = STATE.END;
								m_SelectCard = null;
							} );
		
					
					m_State = STATE.ENERGY_MOVE;
					break;
				}
			
				case STATE.END:
				{
					// END returns true immediately because the animation wait is handled by the
					// callback.
					ret = true;
					break;
				}
			}
			
			return ret;
		}
	}
}
