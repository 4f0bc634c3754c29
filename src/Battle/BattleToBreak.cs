/*
 * Runs a per-frame state machine that picks up to a set number of the current player's field
 * character cards and sends each one to the energy zone. The picks come from touches when the
 * player is in control, or from preset field indices in m_SelectCharaIndex when not. StartFlow
 * resets the flow and must run first; the caller then polls UpdateFlow each frame until it returns
 * true. Pressure flags are cleared and stashed by UID at the start and restored later, and
 * AddSelectCard and SelectCardCancel keep the dim state in step with the picks. The moves are
 * animated one after another, and the tween callbacks count finished cards so that END waits for
 * all of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// フィールドにいるキャラカードを選択してエネルギーに移動する
	/// </summary>
	public class BattleToBreak : SkillFlowBase
	{
		/// <summary>
		/// Steps of UpdateFlow. The _IN step prepares, then SELECT_BREAK (touch input) or
		/// SELECT_BREAK_WAITING (preset indices) leads to BREAK_DECIDE, BREAK_MOVE waits for the
		/// animations, and END restores card states.
		/// </summary>
		private enum STATE
		{
			NONE,
			SELECT_BREAK_IN,
			SELECT_BREAK_WAITING,
			SELECT_BREAK,
			BREAK_DECIDE,
			BREAK_MOVE,
			DETAIL,
			END
		}

		private STATE m_State;
		/// <summary>
		/// Character IDs added through AddTargetChara. While this is non-empty, each pick also dims
		/// the other field cards that share its CharaID. Cleared in END.
		/// </summary>
		private List<string> m_TargetCharaID = new List<string>();
		private bool			m_IsPlay;
		private int				m_SelectMaxNum;
		/// <summary>
		/// Raised by each tween completion callback; BREAK_MOVE compares it with m_SelectNum to
		/// know when every card has reached energy.
		/// </summary>
		private int				m_BreakCnt;
		/// <summary>
		/// When true, END leaves the MOVE state of field cards untouched.
		/// </summary>
		private bool				m_IsBattleChange;

		public bool				m_EnableSkip;

		// 演出データ
		private int				m_SelectNum;
		/// <summary>
		/// UIDs dimmed only because they share a CharaID with a pick, so that cancelling that pick
		/// can undim them again.
		/// </summary>
		private List<int>		m_DIMTrueCharaUID = new List<int>();
		/// <summary>
		/// UIDs that were already dimmed when the flow began; SelectCardCancel never undims these.
		/// </summary>
		public List<int>		m_DIMTrueCardUID = new List<int>();
		/// <summary>
		/// Field positions of the picks. On the non-player path these are read as input, and
		/// entries &gt;= 0 count as picks. After a player confirms, they are written as output,
		/// with -1 for empty slots. Both arrays hold 4 entries, so m_SelectMaxNum must not exceed
		/// 4.
		/// </summary>
		public int[]			m_SelectCharaIndex = new int[4];
		/// <summary>
		/// Picked cards packed at the front: the first m_SelectNum entries are set and the rest are
		/// null.
		/// </summary>
		public Card[]			m_SelectCard = new Card[4];
		/// <summary>
		/// UIDs whose PRESSURE flag was cleared at the start; each one is restored on its card
		/// after the move or in END.
		/// </summary>
		private List<int>		m_PressuredUID = new List<int>();


		#region FlowBase Function

		/// <summary>
		/// Register character IDs before the selection starts so that AddSelectCard dims
		/// same-character cards.
		/// </summary>
		public void AddTargetChara( string chara_id ){ m_TargetCharaID.Add(chara_id); }

		/// <summary>
		/// 突破スキル開始設定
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
			m_BreakCnt				= 0;
			// Only the card array is cleared here; m_SelectCharaIndex keeps what the caller set,
			// because the non-player path reads it.
			for (int i = 0; i < 4; ++i)
			{
				m_SelectCard[i] = null;
			}
			m_State	= STATE.SELECT_BREAK_IN;
		}

		/// <summary>
		/// 補完スキルの更新
		/// </summary>
		public bool UpdateFlow( CardInfo current_info, Player current_player, Player target_player )
		{
			// At most one state is handled per call, and true is returned only on the call that
			// runs END.
			bool done = false;

			switch( m_State )
			{
			//======================================================
			case STATE.SELECT_BREAK_IN:

				if ( m_IsPlay )
				{
					// 確認ウィンドウを表示
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
					Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_UP_Y);
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Break"));

					// OKボタン表示
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );

					// With skip disabled the confirm button starts invalid, so the player cannot
					// finish until the maximum number of cards is picked.
					if(m_EnableSkip == false)
					{
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
					}
				}

				// 対象のキャラクターを配置位置を取得する
				m_DIMTrueCardUID.Clear();
				m_DIMTrueCharaUID.Clear();
				for( int i = 0; i < current_player.CharacterCard.Count; ++i )
				{
					if( current_player.CharacterCard[i].IsState(CardInfo.STATE.DIM) == true )
					{
						m_DIMTrueCardUID.Add(current_player.CharacterCard[i].UID);
					}

					// Pressure is switched off for the length of the flow, and the UID is kept so
					// it can be put back on the same card.
					if( current_player.CharacterCard[i].IsState(CardInfo.STATE.PRESSURE) == true )
					{
						m_PressuredUID.Add(current_player.CharacterCard[i].UID);
						current_player.CharacterCard[i].SetState( CardInfo.STATE.PRESSURE, false );
						current_player.CharacterCard[i].IsUpdateParam = true;
					}
				}
				m_State = m_IsPlay ? STATE.SELECT_BREAK : STATE.SELECT_BREAK_WAITING;
				break;

			//======================================================
			case STATE.SELECT_BREAK_WAITING:
				// Counts the preset picks. For example, m_SelectMaxNum 2 with indices {3,-1} gives
				// m_SelectNum 1. Entries past m_SelectMaxNum are not read.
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
						// Each preset index is used directly as a position in the CharacterCard
						// list.
						var c_index = m_SelectCharaIndex[i];
						m_SelectCard[i] = current_player.CharacterCard[c_index].Card;
						if( m_SelectCard[i] == null )
						{
							Debug.LogError("NotFound TargetCharaToEnergy Character SelectCard");
						}
					}
					m_State = STATE.BREAK_DECIDE;
				}
				else
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					m_State = STATE.END;
				}
				break;

			//======================================================
			case STATE.SELECT_BREAK:

				// 時間停止中の場合、時間を進める
				if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true )
				{
					// The clock runs for the acting player while they choose, and it is stopped
					// again when they confirm.
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(current_info.PlayerType);
				}

				// Only a finished touch (release) on finger 0 toggles a card.
				var touch = TouchScreen.Instance.GetTouchInfo( 0 );
				switch( touch.state )
				{
				case TouchScreen.TouchState.Ended:
					Card card = GetTouchCard( touch.pos );
					if( card != null )
					{
						// Only a field card that matches the touched UID and is not dimmed reacts,
						// so dimming is what limits which cards can be picked.
						for( int i = 0; i < current_player.CharacterCard.Count; ++i )
						{
							if( card.Info.UID != current_player.CharacterCard[i].UID ||
								current_player.CharacterCard[i].IsState(CardInfo.STATE.DIM) == true )
							{
								continue;
							}

							// A card that is already picked is cancelled; otherwise it is added.
							int index = IsExistCard(card.Info);
							if( index >= 0 )
							{
								// キャンセル処理
								SelectCardCancel(index,card.Info,current_player.CharacterCard);
							}
							else
							{
								// Once the maximum is reached, new picks are ignored until one is
								// cancelled.
								if( m_SelectNum < m_SelectMaxNum )
								{
									AddSelectCard(card.Info,current_player.CharacterCard);
								}
							}
							break;
						}

						// Without skip, confirm is enabled only when exactly the maximum is
						// picked; cancelling below it disables confirm again.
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

				// On confirm, each pick's PosIndex is written to m_SelectCharaIndex, with -1 for
				// empty slots, so the chosen positions can be read from outside.
				if( Field.Instance.m_IsNextClick == true &&
					m_State == STATE.SELECT_BREAK )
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
						m_State = STATE.BREAK_DECIDE;
					}
					else
					{
						// Confirming with nothing picked ends the flow without moving any card.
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
			case STATE.BREAK_DECIDE:

				Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
				// The acting card logs the breaking action once; each moved card logs its own
				// BREAK below.
				current_info.AddActionLog(current_info, CardInfo.ACT_TYPE.BREAKING);

				// Cardのソート
				System.Array.Sort( m_SelectCard, (a,b) => { if (a == null) return 1; if (b == null) return -1; return a.Info.PosIndex.CompareTo(b.Info.PosIndex); } );

				// After the sort above, nulls sit at the end and picks are in ascending PosIndex
				// order. Card i is staggered by t = 0.6*i seconds: its effect starts at t, its
				// move at 1.5+t and its shrink at 1.8+t. For example, the second card moves at
				// 2.1s and shrinks at 2.4s.
				float t = 0f;
				for( int i = 0; i < m_SelectNum; ++i )
				{
					// A separate local for each iteration, so each completion callback acts on its
					// own card.
					var c = m_SelectCard[i];

					// 攻撃予約カードになっているカードの場合予約を解除
					if( current_player.AttackCard != null && current_player.AttackCard.UID == m_SelectCard[i].Info.UID )
					{
						// A card that leaves the field can no longer stay reserved as the attacker
						// or as the opponent's target.
						current_player.AttackCard = null;
					}

					// ターゲット確定になっているカードの場合予約を解除
					if( target_player.TargetCard != null && target_player.TargetCard.UID == m_SelectCard[i].Info.UID )
					{
						target_player.TargetCard = null;
					}

					// エフェクト
					EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_BREAK, c.gameObject.transform.position, c.GetCardEffectRot(), 1f, LayerMask.NameToLayer("BattleTop"), t );
					DSM.PlayDelayed("SE","22_skill_attack",0.3f+t);

					// The Position changes at once, while the list moves wait for the tween
					// callback.
					c.Info.Position = CardInfo.POSITION.ENERGY;
					c.Info.AddActionLog(current_info, CardInfo.ACT_TYPE.BREAK);

					// 選択枠を非表示
					SetSelectFrame( false, c );

					//エネルギーアイコンの位置に移動
					Vector3 pos = Field.Instance.m_FieldUI.GetEnergyPos(c.Info.PlayerType);
					LeanTween.move(c.gameObject, new Vector3( pos.x, pos.y, 0f), 0.3f)
							.setEase(LeanTweenType.easeOutQuad)
							.setDelay(1.5f+t);
					LeanTween.scale(c.gameObject, new Vector3( 0.0f, 0.0f, 0f), 0.2f)
						.setDelay(1.8f+t)
						.setEase(LeanTweenType.easeOutQuad)
						.setOnComplete( () =>
					{
						// This runs when the shrink finishes. It restores the card's stashed
						// pressure, moves it into the energy list, hides it, updates the energy
						// count and finally bumps m_BreakCnt.
						if( c != null )
						{
							for( int c_i = 0; c_i < m_PressuredUID.Count; ++c_i )
							{
								var uid = m_PressuredUID[c_i];
								if(c.Info.UID == uid)
								{
									c.Info.SetState(CardInfo.STATE.PRESSURE, true);
									c.Info.IsUpdateParam = true;
									m_PressuredUID.Remove(uid);
									break;
								}
							}
						}

						// エネルギーに移動
						current_player.AppendList( current_player.EnergyCard, c.Info, null );
						// Position was already set to ENERGY, so it no longer matches CHARACTER
						// for this TrimList call.
						current_player.TrimList( current_player.CharacterCard, CardInfo.POSITION.CHARACTER );
						c.Info.SetState( CardInfo.STATE.CONTROL, false );
						c.Info.SetState( CardInfo.STATE.HIDE, true );
						c.Info.SetState( CardInfo.STATE.REST, false );
						c.SetLayer( LayerMask.NameToLayer("Default") );
						Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard,c.Info.PlayerType);
						m_BreakCnt ++;
					} );
					// This adds the 0.6s stagger before the next card's effect and tweens.
					t += 0.6f;
				}
				m_State = STATE.BREAK_MOVE;
				break;

			//======================================================
			case STATE.BREAK_MOVE:

				// This holds until every callback has fired; the completion check is m_BreakCnt >=
				// m_SelectNum.
				if( m_BreakCnt >= m_SelectNum )
				{
					m_State = STATE.END;
				}
				break;

			//======================================================
			case STATE.END:

				// Each remaining field card gets its stashed pressure back and loses DIM,
				// including cards that were dimmed before the flow began.
				for( int i = 0; i < current_player.CharacterCard.Count; ++i )
				{
					if(m_IsBattleChange == false)
					{
						current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true);
					}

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
					current_player.CharacterCard[i].SetState(CardInfo.STATE.DIM,false);
					current_player.CharacterCard[i].IsUpdateParam = true;

				}

				// Target IDs are per use, so the next StartFlow begins without them.
				m_TargetCharaID.Clear();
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
			// Linear search among the current picks only; returns the slot, or -1 when the card is
			// not picked.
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

			// Shifts later picks left. For example, cancelling slot 0 of [A,B,C,null] gives
			// [B,C,null,null].
			m_SelectCard[index] = null;
			for( int i = index + 1; i < m_SelectCard.Length; ++i )
			{
				m_SelectCard[i-1] = m_SelectCard[i];
			}
			m_SelectCard[m_SelectCard.Length-1] = null;

			// 選択できないカードのDIM状態解除
			for( int i = 0; i < target_card_list.Count; ++i )
			{
				// Cards in the SELECT state keep their dim state.
				if( target_card_list[i].IsState( CardInfo.STATE.SELECT ) == true )
				{
					continue;
				}

				bool is_select = false;

				// A card dimmed for sharing a CharaID stays dimmed unless the cancelled card has
				// that CharaID. In that case its UID is dropped from the list, and it can be
				// undimmed below.
				for( int j = m_DIMTrueCharaUID.Count - 1; j >= 0; --j )
				{
					if( target_card_list[i].UID == m_DIMTrueCharaUID[j] )
					{
						if( info.CharaID != target_card_list[i].CharaID )
						{
							is_select = true;
						}
						else
						{
							m_DIMTrueCharaUID.RemoveAt(j);
						}
						break;
					}
				}

				// Cards that were dimmed before the flow began always stay dimmed.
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
			// The frame is shown before the count moves on, so it marks the card just stored in
			// slot m_SelectNum.
			SetSelectFrame(true,m_SelectCard[m_SelectNum]);
			m_SelectNum ++;

			// 同じキャラのカードをDIM状態にする
			if( m_TargetCharaID.Count > 0 )
			{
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

					if( info.CharaID == target_card_list[i].CharaID )
					{
						m_DIMTrueCharaUID.Add(target_card_list[i].UID);
						target_card_list[i].SetState(CardInfo.STATE.DIM,true);
						target_card_list[i].IsUpdateParam = true;
					}
				}
			}

			// Once full, every other card that is neither selected nor dimmed is dimmed, so
			// touches ignore it; a later cancel undims these.
			if( m_SelectNum >= m_SelectMaxNum )
			{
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
