/*
 * Runs a per-frame state machine that picks up to a set number of the current player's field
 * character cards and returns them to the hand. Picks come from touches when the player is in
 * control, or from preset indices in m_SelectCharaIndex otherwise. StartFlow must run first, and
 * the caller then polls UpdateFlow until it returns true. The chosen cards get HAND positions, the
 * lists are rebuilt and every hand card is renumbered and flagged MOVE. HAND_MOVE waits until the
 * MOVE flags on the picks are cleared, and then stashed pressure and dim states are restored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 対象キャラがフィールドにいるカードを1枚手札に移動する
	/// </summary>
	public class BattleToHand : SkillFlowBase
	{
		/// <summary>
		/// Steps of UpdateFlow; the branch order is the same as the break flow, with HAND_MOVE
		/// polling card MOVE flags in place of a callback counter.
		/// </summary>
		private enum STATE
		{
			NONE,
			SELECT_HAND_IN,
			SELECT_HAND_WAITING,
			SELECT_HAND,
			HAND_DECIDE,
			HAND_MOVE,
			DETAIL,
			END
		}

		private STATE m_State;
		private bool			m_IsPlay;
		private int				m_SelectMaxNum;
		/// <summary>
		/// When true, END leaves the MOVE state of field cards untouched.
		/// </summary>
		private bool				m_IsBattleChange;

		public bool				m_EnableSkip;

		// 演出データ
		private int				m_SelectNum;
		/// <summary>
		/// UIDs already dimmed when the flow began; SelectCardCancel keeps these dimmed.
		/// </summary>
		public List<int>		m_DIMTrueCardUID = new List<int>();
		/// <summary>
		/// Field positions of the picks: input on the non-player path, and output after a player
		/// confirms (-1 for empty slots). With 4 slots, m_SelectMaxNum must not exceed 4.
		/// </summary>
		public int[]			m_SelectCharaIndex = new int[4];
		public Card[]			m_SelectCard = new Card[4];
		/// <summary>
		/// UIDs whose PRESSURE flag was cleared at the start, restored on the moved card or in END.
		/// </summary>
		private List<int>		m_PressuredUID = new List<int>();

		#region FlowBase Function

		/// <summary>
		/// 補完スキル開始設定
		/// </summary>
		/// <param name="is_play">ユーザーが操作するか</param>
		/// <param name="select_max_num">選択できる枚数</param>
		/// <param name="enable_skip">スキップを選択できるか</param>
		/// <param name="is_battle_change">進化配布カードの場合はDIM状態を解除しない</param>
		public void StartFlow(bool is_play, int select_max_num, bool enable_skip, bool is_battle_change)
		{
			m_IsPlay				= is_play;
			m_EnableSkip			= enable_skip;
			m_IsBattleChange		= is_battle_change;
			m_SelectMaxNum			= select_max_num;
			m_SelectNum				= 0;
			// Only the card array is cleared; m_SelectCharaIndex keeps the caller's preset
			// indices.
			for (int i = 0; i < 4; ++i)
			{
				m_SelectCard[i] = null;
			}
			m_State	= STATE.SELECT_HAND_IN;
		}

		/// <summary>
		/// 補完スキルの更新
		/// </summary>
		public bool UpdateFlow( CardInfo current_info, Player current_player, Player target_player )
		{
			// At most one state is handled per call, and true is returned only from END.
			bool done = false;

			switch( m_State )
			{
			//======================================================
			case STATE.SELECT_HAND_IN:

				if ( m_IsPlay )
				{
					// 確認ウィンドウを表示
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
					Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_UP_Y);
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_ToHand"));

					// OKボタン表示
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );

					if(m_EnableSkip == false)
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}
				}

				// 対象のキャラクターを配置位置を取得する
				m_DIMTrueCardUID.Clear();
				for( int i = 0; i < current_player.CharacterCard.Count; ++i )
				{
					if( current_player.CharacterCard[i].IsState(CardInfo.STATE.DIM) == true )
					{
						m_DIMTrueCardUID.Add(current_player.CharacterCard[i].UID);
					}

					// Pressure is cleared during the flow, and the UID is stashed so it can be
					// restored on the same card.
					if( current_player.CharacterCard[i].IsState(CardInfo.STATE.PRESSURE) == true )
					{
						m_PressuredUID.Add(current_player.CharacterCard[i].UID);
						current_player.CharacterCard[i].SetState( CardInfo.STATE.PRESSURE, false );
						current_player.CharacterCard[i].IsUpdateParam = true;
					}
				}
				m_State = m_IsPlay ? STATE.SELECT_HAND : STATE.SELECT_HAND_WAITING;
				break;

			//======================================================
			case STATE.SELECT_HAND_WAITING:
				// Counts the preset picks, where entries >= 0 within m_SelectMaxNum count; for
				// example, {1,4} with a maximum of 2 gives 2.
				for( int i = 0; i < m_SelectMaxNum; ++i )
				{
					if( m_SelectCharaIndex[i] >= 0 )
					{
						m_SelectNum ++;
					}
				}

				if( m_SelectNum > 0 )
				{
					// カードを取得
					for( int i = 0; i < m_SelectNum; ++i )
					{
						var c_index = m_SelectCharaIndex[i];
						m_SelectCard[i] = current_player.CharacterCard[c_index].Card;
						if( m_SelectCard[i] == null )
						{
							Debug.LogError("NotFound BattleToHand Character SelectCard");
						}
					}
					m_State = STATE.HAND_DECIDE;
				}
				else
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					m_State = STATE.END;
				}
				break;

			//======================================================
			case STATE.SELECT_HAND:

				// 時間停止中の場合、時間を進める
				if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true )
				{
					// The clock runs for the acting player while they choose and is stopped on
					// confirm.
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(current_info.PlayerType);
				}

				var touch = TouchScreen.Instance.GetTouchInfo( 0 );
				switch( touch.state )
				{
				case TouchScreen.TouchState.Ended:
					Card card = GetTouchCard( touch.pos );
					if( card != null )
					{
						for( int i = 0; i < current_player.CharacterCard.Count; ++i )
						{
							// Only a non-dimmed field card matching the touched UID can be
							// toggled.
							if( card.Info.UID != current_player.CharacterCard[i].UID ||
								current_player.CharacterCard[i].IsState(CardInfo.STATE.DIM) == true )
							{
								continue;
							}

							int index = IsExistCard(card.Info);
							if( index >= 0 )
							{
								// キャンセル処理
								SelectCardCancel(index,card.Info,current_player.CharacterCard);
							}
							else
							{
								// New picks past the maximum are ignored until one is cancelled.
								if( m_SelectNum < m_SelectMaxNum )
								{
									AddSelectCard(card.Info,current_player.CharacterCard);
								}
							}
							break;
						}

						if(m_EnableSkip == false)
						{
							if(m_SelectNum >= m_SelectMaxNum)
							{
								Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
							}
							else
							{
								Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
							}
						}
					}
					break;
				}

				// On confirm, each pick's PosIndex is written back to m_SelectCharaIndex; with no
				// picks, all slots get -1 and the flow ends.
				if( Field.Instance.m_IsNextClick == true &&
					m_State == STATE.SELECT_HAND )
				{
					// 時間を停止
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					if(m_SelectNum > 0)
					{
						for( int i = 0; i < m_SelectMaxNum; ++i )
						{
							if(m_SelectCard[i] != null)
							{
								m_SelectCharaIndex[i] = m_SelectCard[i].Info.PosIndex;
							}
							else
							{
								m_SelectCharaIndex[i] = -1;
							}
						}
						m_State = STATE.HAND_DECIDE;
					}
					else
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

						for( int i = 0; i < m_SelectMaxNum; ++i )
						{
							m_SelectCharaIndex[i] = -1;
						}
						m_State = STATE.END;
					}
				}
				break;

			//======================================================
			case STATE.HAND_DECIDE:

				Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );

				// Cardのソート
				System.Array.Sort( m_SelectCard, (a,b) => { if (a == null) return 1; if (b == null) return -1; return a.Info.PosIndex.CompareTo(b.Info.PosIndex); });

				// Attack and target reservations on a card leaving the field are cleared.
				for( int i = 0; i < m_SelectNum; ++i )
				{
					if( current_player.AttackCard != null && current_player.AttackCard.UID == m_SelectCard[i].Info.UID )
					{
						current_player.AttackCard = null;
					}
					if( target_player.TargetCard != null && target_player.TargetCard.UID == m_SelectCard[i].Info.UID )
					{
						target_player.TargetCard = null;
					}

					// 選択枠を非表示
					SetSelectFrame(false,m_SelectCard[i]);

					m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
					m_SelectCard[i].Info.Position = CardInfo.POSITION.HAND;
					// New hand slots follow the existing hand. With 3 cards in hand and 2 picked,
					// they get PosIndex 3 and 4 and PosNum 5.
					m_SelectCard[i].Info.PosIndex = current_player.HandCard.Count+i;
					m_SelectCard[i].Info.PosNum   = current_player.HandCard.Count+m_SelectNum;
					m_SelectCard[i].Info.SetState( CardInfo.STATE.SELECT, false );
					m_SelectCard[i].Info.SetState( CardInfo.STATE.REST, false );
					m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );
					m_SelectCard[i].Info.IsUpdateParam = true;
				}
				// Cards are moved by their new HAND position, then the character list is trimmed
				// to cards still at CHARACTER.
				current_player.AppendList( current_player.HandCard, current_player.CharacterCard, CardInfo.POSITION.HAND );
				current_player.TrimList( current_player.CharacterCard, CardInfo.POSITION.CHARACTER );


				// Renumbers every card that is at HAND from 0, gives each the list count as PosNum
				// and flags it MOVE.
				int _pos_index = 0;
				List<CardInfo> _handlist = current_player.HandCard;
				for(int i = 0;i < _handlist.Count;++i)
				{
					if(_handlist[i].Position != CardInfo.POSITION.HAND)
					{
						continue;
					}
					_handlist[i].PosIndex = _pos_index++;
					_handlist[i].PosNum = _handlist.Count;
					_handlist[i].SetState(CardInfo.STATE.MOVE,true);
				}

				m_State = STATE.HAND_MOVE;
				break;

			//======================================================
			case STATE.HAND_MOVE:
				// This waits until no pick still has MOVE set, before layers and pressure are
				// restored.
				bool is_move = false;
				for( int i = 0; i < m_SelectNum; ++i )
				{
					if( m_SelectCard[i].Info.IsState( CardInfo.STATE.MOVE ) == true )
					{
						is_move = true;
					}
				}

				if( is_move == true )
				{
					break;
				}

				// Each moved card returns to the Default layer and gets its stashed pressure back.
				for( int i = 0; i < m_SelectNum; ++i )
				{
					m_SelectCard[i].SetLayer( LayerMask.NameToLayer("Default") );
					for( int c_i = 0; c_i < m_PressuredUID.Count; ++c_i )
					{
						var uid = m_PressuredUID[c_i];
						if(m_SelectCard[i].Info.UID == uid)
						{
							m_SelectCard[i].Info.SetState(CardInfo.STATE.PRESSURE, true);
							m_SelectCard[i].Info.IsUpdateParam = true;
							m_PressuredUID.Remove(uid);
							break;
						}
					}
				}
				m_State = STATE.END;
				break;

			//======================================================
			case STATE.END:

				// Skill state is reset on each card that left the field.
				for( int i = 0; i < m_SelectNum; ++i )
				{
					m_SelectCard[i].Info.SkillReset();
				}

				for( int i = 0; i < current_player.CharacterCard.Count; ++i )
				{
					if(m_IsBattleChange == false)
					{
						current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true);
					}
					// DIM is cleared on every field card, including cards that were dimmed before
					// the flow began.
					current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM,false);
					for( int c_i = 0; c_i < m_PressuredUID.Count; ++c_i )
					{
						var uid = m_PressuredUID[c_i];
						if(current_player.CharacterCard[i].UID == uid)
						{
							current_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE, true);
							m_PressuredUID.Remove(uid);
							break;
						}
					}

					current_player.CharacterCard[i].IsUpdateParam = true;
				}

				done = true;
				break;
			}

			return done;
		}

		#endregion
		#region Local Function

		/// <summary>
		/// 選択しているカード配列の中にすでに格納されているか
		/// </summary>
		private int IsExistCard(CardInfo info)
		{
			// Linear search over the current picks; returns the slot, or -1 when the card is not
			// picked.
			int index = -1;
			for( int i = 0; i < m_SelectNum; ++i )
			{
				if( m_SelectCard[i].Info.UID == info.UID )
				{
					index = i;
					break;
				}
			}
			return index;
		}

		/// <summary>
		/// 選択カードキャンセル処理
		/// </summary>
		private void SelectCardCancel( int index, CardInfo info, List<CardInfo> target_card_list )
		{
			// 選択枠を非表示
			SetSelectFrame(false,m_SelectCard[index]);

			// Shifts later picks left. For example, cancelling slot 1 of [A,B,C,null] gives
			// [A,C,null,null].
			m_SelectCard[index] = null;
			for( int i = index + 1; i < m_SelectCard.Length; ++i )
			{
				m_SelectCard[i-1] = m_SelectCard[i];
			}
			m_SelectCard[m_SelectCard.Length-1] = null;

			// 獲得できないカードのDIM状態解除
			for( int i = 0; i < target_card_list.Count; ++i )
			{
				if( target_card_list[i].IsState( CardInfo.STATE.SELECT ) == true )
				{
					continue;
				}

				bool is_select = false;

				// Only cards that were dimmed before the flow began stay dimmed; every other
				// non-selected card is undimmed.
				for( int j = 0; j < m_DIMTrueCardUID.Count; ++j )
				{
					if( target_card_list[i].UID == m_DIMTrueCardUID[j] )
					{
						is_select = true;
						break;
					}
				}

				if( is_select == false )
				{
					target_card_list[i].SetState(CardInfo.STATE.DIM,false);
					target_card_list[i].IsUpdateParam = true;
				}
			}

			// 選択数--
			if( m_SelectNum > 0 ){ m_SelectNum --; }
		}

		/// <summary>
		/// 選択カード追加処理
		/// </summary>
		private void AddSelectCard( CardInfo info, List<CardInfo> target_card_list )
		{
			// 選択リストに追加
			m_SelectCard[m_SelectNum] = info.Card;
			// The frame marks the card just stored, before the count is raised.
			SetSelectFrame(true,m_SelectCard[m_SelectNum]);
			m_SelectNum ++;

			// Once full, every card that is neither selected nor dimmed is dimmed, so it cannot be
			// touched until a pick is cancelled.
			if( m_SelectNum >= m_SelectMaxNum )
			{
				// 獲得できないカードをDIM状態にする
				for( int i = 0; i < target_card_list.Count; ++i )
				{
					if( target_card_list[i].IsState( CardInfo.STATE.SELECT ) == true )
					{
						continue;
					}

					if( target_card_list[i].IsState( CardInfo.STATE.DIM ) == true )
					{
						continue;
					}

					target_card_list[i].SetState(CardInfo.STATE.DIM,true);
					target_card_list[i].IsUpdateParam = true;
				}
			}
		}

		#endregion
	}
}
