/*
 * Runs a frame-by-frame selection flow in which the current player picks cards from their own hero
 * card plus character cards, up to m_SelectMaxNum of them. StartFlow fills the target list and
 * arms the state machine. UpdateFlow is then called every frame and returns true only once the END
 * state is reached. An optional predicate set through SetIsSelectableProc decides which targets
 * are dimmed, and an optional coroutine set through SetSelectEndProc runs after the choice is
 * confirmed, so both setters must be called before the first UpdateFlow. PRESSURE flags are
 * removed for the whole selection and put back afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	public class BattleHeroToCallback : SkillFlowBase
	{
		
		/// <summary>
		/// Returns true when the card may be chosen; consulted once per target when the flow enters
		/// selection.
		/// </summary>
		public delegate bool IsSelectableProc( CardInfo info );
		/// <summary>
		/// Coroutine run after the choice is confirmed; it receives this flow so it can read
		/// m_SelectCard.
		/// </summary>
		public delegate IEnumerator CallbackProc( BattleHeroToCallback flow );
		enum STATE
		{
			NONE,

			SELECT_TARGET_IN,
			SELECT_TARGET_WAITING,
			SELECT_TARGET,

			SELECT_DECIDE,

			SELECT_END_PROC,

			SELECT_FINISH,

			DETAIL,

			END
		}
		STATE m_State = STATE.NONE;

		bool m_IsPlay;
		int  m_SelectMaxNum;
		bool m_EnableSkip;

		IsSelectableProc m_IsSelectableProc;
		CallbackProc m_SelectEndProc;

		public List<CardInfo> m_SelectCard = new List<CardInfo>();
		List<CardInfo> m_TargetCard = new List<CardInfo>();

		/// <summary>
		/// UIDs that were already dimmed when selection began; RemoveSelectCard never un-dims
		/// these.
		/// </summary>
		List<int> m_DIMTrueCardUID = new List<int>();
		/// <summary>
		/// UIDs whose PRESSURE flag was removed for the selection; SELECT_FINISH restores them and
		/// removes each UID as it is matched.
		/// </summary>
		List<int> m_PressuredUID = new List<int>();

		public BattleHeroToCallback() { }

		/// <summary>
		/// Resets the selection limit and both lists but leaves m_State untouched, so a running
		/// flow is not stopped by this call.
		/// </summary>
		public void Clear()
		{
			m_SelectMaxNum = 1;
			m_SelectCard.Clear();
			m_TargetCard.Clear();
		}

		public void StartFlow( bool is_play, Player current_player, bool enable_skip, int select_max_num = 1 )
		{
			m_IsPlay = is_play;
			m_EnableSkip = enable_skip;
			m_SelectMaxNum = select_max_num;
			m_TargetCard.Clear();
			// Targets are always the current player's own hero followed by their character cards.
			m_TargetCard.Add( current_player.HeroCard );
			m_TargetCard.AddRange( current_player.CharacterCard );
			m_State = STATE.SELECT_TARGET_IN;
		}

		public bool UpdateFlow(CardInfo current_info, Player current_player, Player target_player)
		{
			bool is_update_ok = false;

			switch(m_State)
			{
				//--------------------------------
				// 対象 選択
				//--------------------------------
				case STATE.SELECT_TARGET_IN:
					if( m_IsPlay )
					{
						// When skipping is off, the button is set to DECIDE and immediately
						// switched to INVALID, so the player cannot confirm until enough cards are
						// picked.
						if( !Field.Instance.m_FieldUI.IsFadeActive() ) { Field.Instance.m_FieldUI.FadeIn(); }
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
						Field.Instance.m_FieldUI.SetConfirmWindowPos( Defines.CONFRIM_WIN_UP_Y );
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );
						if( !m_EnableSkip )
						{
							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
						}
					}

					// 無効対象、有効対象
					m_DIMTrueCardUID.Clear();
					m_PressuredUID.Clear();
					// With no predicate set, each card keeps whatever DIM flag it already had, and
					// that flag is still recorded.
					foreach( CardInfo info in m_TargetCard )
					{
						if( m_IsSelectableProc != null )
						{
							if( m_IsSelectableProc(info) ) 
							{ 
								info.Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
								info.SetState( CardInfo.STATE.DIM, false );
							}
							else
							{
								info.Card.SetLayer( LayerMask.NameToLayer("Default") );
								info.SetState( CardInfo.STATE.DIM, true );
							}
						}
						if( info.IsState(CardInfo.STATE.DIM) )
						{
							m_DIMTrueCardUID.Add( info.UID );
						}

						if( info.IsState(CardInfo.STATE.PRESSURE) )
						{
							m_PressuredUID.Add( info.UID );
							// PRESSURE is removed so the card shows its plain look while it can be
							// chosen.
							info.SetState( CardInfo.STATE.PRESSURE, false );
							info.IsUpdateParam = true;
						}
					}


					// Without player input the touch step is skipped and the waiting state decides
					// from whatever m_SelectCard already holds.
					m_State = m_IsPlay ? STATE.SELECT_TARGET : STATE.SELECT_TARGET_WAITING;
					break;

				case STATE.SELECT_TARGET_WAITING:
					if( m_SelectCard.Count > 0 )
					{
						m_State = STATE.SELECT_DECIDE;
					}
					else
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
						Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
						m_State = STATE.SELECT_FINISH;
					}
					break;

				//クリック待ち
				case STATE.SELECT_TARGET:
					// The clock runs only while the player is choosing and is stopped again when
					// Next is clicked.
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( current_info.PlayerType );
					}

					TouchScreen.TouchInfo touch = TouchScreen.Instance.GetTouchInfo(0);
					switch( touch.state )
					{
						case TouchScreen.TouchState.Ended:
							Card card = GetTouchCard(touch.pos);
							if( card != null && !card.Info.IsState(CardInfo.STATE.DIM)  )
							{
								// A touched card outside the target list changes no selection, but
								// the button check below still runs.
								if( m_TargetCard.Find( (CardInfo info) => { return info.UID == card.Info.UID; } ) != null )
								{
									if( !m_SelectCard.Contains( card.Info ) )
									{
										AddSelectCard( card.Info );
									}
									else
									{
										RemoveSelectCard( card.Info );
									}
								}

								if( !m_EnableSkip )
								{
									// For example, with a limit of 2 the button becomes DECIDE
									// after the second pick and returns to INVALID if one of them
									// is removed.
									if( m_SelectCard.Count >= m_SelectMaxNum )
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
						if( m_State != STATE.SELECT_TARGET ) { break; }

						ChessClock.Instance.StopTime();

						if( m_SelectCard.Count > 0 )
						{
							m_State = STATE.SELECT_DECIDE;
						}
						else
						{
							Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
							Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
							m_State = STATE.SELECT_FINISH;
						}
					}
			
					break;

				//--------------------------------
				//決定後
				//--------------------------------
				case STATE.SELECT_DECIDE:
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
					Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
					//位置順にソート
					m_SelectCard.Sort((CardInfo a, CardInfo b) => 
						{
							if( a==null ) { return 1; }
							if( b==null ) { return -1; }
							// The Position comparison is weighted by 100, so it outweighs the
							// PosIndex comparison and groups cards by Position first. For example,
							// a with Position 1 and PosIndex 3 against b with Position 2 and
							// PosIndex 0 gives 1 + (-1)*100 = -99, so a sorts first. Null entries
							// move to the end.
							return ((a.PosIndex).CompareTo( b.PosIndex ) + ((int)a.Position).CompareTo((int)b.Position)*100 );
						}
					);
					foreach( CardInfo info in m_SelectCard )
					{
						info.SetState( CardInfo.STATE.SELECT, false );
						info.SetState( CardInfo.STATE.DIM, false );
						info.IsUpdateParam = true;
					}
					Field.Instance.m_SelectFrame[0].gameObject.SetActive(false);


					if( m_SelectEndProc != null )
					{
						// The flow then idles in SELECT_END_PROC until the coroutine ends and its
						// finish action sets SELECT_FINISH.
						Field.Instance.m_FieldUI.StartCoroutine( WaitCoroutine( m_SelectEndProc, () => { m_State = STATE.SELECT_FINISH; }) );
						m_State = STATE.SELECT_END_PROC;
					}
					else
					{
						m_State = STATE.SELECT_FINISH;
					}
					break;

				//選択が終わった後の処理中
				case STATE.SELECT_END_PROC:
					break;

				//--------------------------------
				//選択終了後
				//--------------------------------
				case STATE.SELECT_FINISH:
					foreach( CardInfo info in m_TargetCard )
					{
						foreach( int uid in m_PressuredUID )
						{
							if( info.UID == uid )
							{
								info.SetState( CardInfo.STATE.PRESSURE, true );
								// The break right after Remove leaves the inner loop before its
								// enumerator moves over the changed list.
								m_PressuredUID.Remove( uid );
								break;
							}
						}
						info.IsUpdateParam = true;
					}
					m_State = STATE.END;
					break;

				case STATE.END:
					// END sets no new state, so each later call repeats this reset and returns
					// true again.
					foreach( CardInfo info in m_TargetCard )
					{
						info.Card.SetLayer( LayerMask.NameToLayer("Default") );
						info.SetState( CardInfo.STATE.MOVE, true );
						info.SetState( CardInfo.STATE.DIM, false );
						info.IsUpdateParam = true;
					}

					is_update_ok = true;
					break;
			}

			return is_update_ok;
		}

		void AddSelectCard( CardInfo card_info )
		{
			if( !m_SelectCard.Contains( card_info ) )
			{
				m_SelectCard.Add( card_info );
				SetSelectFrame( true, card_info.Card );
			}

			// Once the limit is reached, every target that is not selected and not already dim is
			// dimmed, so no further card can be picked.
			if( m_SelectCard.Count >= m_SelectMaxNum )
			{
				foreach( CardInfo info in m_TargetCard )
				{
					if( info.IsState(CardInfo.STATE.SELECT) ) { continue; }
					if( info.IsState(CardInfo.STATE.DIM) ) { continue; }

					//通常のインフォは無効扱いにしておく
					info.SetState( CardInfo.STATE.DIM, true );
					info.IsUpdateParam = true;
				}
			}
		}

		void RemoveSelectCard( CardInfo card_info )
		{
			if( m_SelectCard.Contains( card_info ) )
			{
				m_SelectCard.Remove( card_info );
				SetSelectFrame( false, card_info.Card );
			}

			// Un-dims every unselected target except the ones dimmed before selection began,
			// undoing the lock that AddSelectCard applied.
			foreach( CardInfo info in m_TargetCard )
			{
				if( info.IsState( CardInfo.STATE.SELECT ) ) { continue; }

				if( m_DIMTrueCardUID.Exists( (int uid) => { return info.UID == uid; } ) ) { continue; }
				
				//元々無効でなかったものは有効扱いに戻す
				info.SetState( CardInfo.STATE.DIM, false );
				info.IsUpdateParam = true;
			}
		}

		IEnumerator WaitCoroutine( CallbackProc call_proc, System.Action finish_proc )
		{
			// Runs the callback as a nested coroutine on FieldUI and calls finish_proc only after
			// it has completed.
			yield return Field.Instance.m_FieldUI.StartCoroutine( call_proc( this ) );
			finish_proc();
		}

		public void SetIsSelectableProc( IsSelectableProc proc ) { m_IsSelectableProc = proc; }
		public void SetSelectEndProc   ( CallbackProc proc )     { m_SelectEndProc = proc; } 

	}
}
