/*
 * Runs an activated main-phase skill as a state machine that advances once per Update call. Start
 * begins a one-life drop; if the leader matches TARGET_LEADER_CHARA, up to SELECT_NUM deck cards
 * are picked, moved into the hand one at a time, and then the deck is shuffled. A local player's
 * log picks the cards through the shared selection list UI and writes the choice into PlayLogInfo.
 * Any other log reads the picks back from the same PlayLogInfo.Param slots, which SetAILog fills
 * for an AI player. Some states have no case in the switch and only move on when a UI or tween
 * callback changes m_State.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	namespace Skill_0489
	{
		//=====================================================
		/// <summary>
		/// 起動型。
		/// </summary>
		public class Activated : SkillBase
		{
			/// <summary>
			/// Steps of the Update flow. DECK_SELECT_OUT and DECK_FOCUS_WAIT have no case, so
			/// Update returns false in them until a callback sets the next state.
			/// </summary>
			private enum STATE
			{
				NONE,
				LIFE_DROP,
				DECK_SELECT,
				DECK_SELECT_OUT,
				DECK_FOCUS,
				DECK_FOCUS_WAIT,
				DECK_MOVE,
				DECK_MOVE_WAIT,
				CONNECT_MOVE,
				EXEC,
				END,
			}

			/// <summary>
			/// Slots in PlayLogInfo.Param for this skill: slot 3 holds the pick count and slots 4
			/// to 6 hold deck PosIndex values, with -1 meaning unused.
			/// </summary>
			public enum SKILL_PARAM_0489
			{
				SELECT_DECK_NUM = 3,	//選択したデッキの枚数
				SELECT_DECK_INDEX_1,	//選択したデッキのインデックス１
				SELECT_DECK_INDEX_2,	//選択したデッキのインデックス２
				SELECT_DECK_INDEX_3,	//選択したデッキのインデックス３
			}

			//リーダーキャラID
			private readonly string[] TARGET_LEADER_CHARA = {
				"メタルクウラ",
				"メタルクウラ・コア"
			};

			//キャラクター指定
			private readonly string[] TARGET_CHARA_ID = {
				"メタルクウラ",
				"ロボット兵",
				"誘導ロボット"
			};

			//表示枚数
			private const int HEAD_DRAW_NUM = 4;

			//選ぶ枚数
			private const int SELECT_NUM = 3;

			/// <summary>
			/// NONE means idle; any other value makes IsRunning true.
			/// </summary>
			private STATE m_State;

			/// <summary>
			/// Turn recorded when readiness was last checked from NONE; while running, it is
			/// compared with the current turn to allow one use per turn.
			/// </summary>
			private int m_ExecTurn;

			//選択したカード
			private Card[] m_SelectCard = new Card[SELECT_NUM];

			//ライフダメージ
			private LifeToDrop m_LifeToDrop = new LifeToDrop();

			//選択した枚数
			private int m_SelectNum;

			//移動数
			private int m_MoveIndex;
			
			//=========================================================
			/// <summary>
			/// 生成
			/// </summary>
			public static SkillBase Create()
			{
				return new Activated();
			}

			//=========================================================
			// SkillBase
			//=========================================================
			/// <summary>
			/// スキルタイプを返す
			/// </summary>
			public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ACTIVATED_MAIN; }
			
			//=========================================================
			/// <summary>
			/// 実行
			/// </summary>
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );
			}

			/// <summary>
			/// エフェクト中かどうか
			/// </summary>
			public override bool IsPlayEffect()
			{
				return false;
			}

			//=========================================================
			/// <summary>
			/// 実行中ならtrue
			/// </summary>
			public override bool IsRunning( Player current_player, Player target_player )
			{
				// END still counts as running until Stop or Reset puts the state back to NONE.
				if( m_State != STATE.NONE ){ return true; }
				
				return false;
			}

			//=========================================================
			/// <summary>
			/// 実行する
			/// </summary>
			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				// From NONE the skill is ready only in the MAIN phase, on the owner's turn, with
				// this card in the CHARACTER position.
				if( m_State == STATE.NONE )
				{
					//フェイズチェック
					if( state_info.Phase != StateInfo.PHASE.MAIN )
					{
						return SetReady( false );
					}
					
					//ターンプレイヤー
					if( !IsCurrentTurn( state_info, current_player ) )
					{
						return SetReady( false );
					}
					
					//メインポジションにいるか？
					if( Info.Position != CardInfo.POSITION.CHARACTER )
					{
						return SetReady( false );
					}
					
					//このターンに実行しているかどうかのチェック
					m_ExecTurn = state_info.Turn;
					
					return SetReady( true );
				}
				else
				{
					//同じターンに実行できるのは一回のみ
					if( m_ExecTurn == state_info.Turn )
					{
						// While running, a check in the recorded turn reports not ready; a check
						// in a later turn falls through to true below.
						return SetReady( false );
					}
				}
				
				return true;
			}
			
			/// <summary>
			/// スタート
			/// </summary>
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
			{
				if( m_State == STATE.NONE )
				{
					//移動数
					m_MoveIndex = 0;

					//接続情報
					PlayLogInfo = log;

					//AIのログ設定
					SetAILog( current_player, target_player, log );

					// When the current player has exactly one life card, a local log is written at
					// once with a pick count of 0 and all three index slots at -1, before the life
					// drop starts.
					if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) && current_player.LifeCard.Count == 1)
					{
						PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_NUM] = 0;
						PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_INDEX_1] = -1;
						PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_INDEX_2] = -1;
						PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_INDEX_3] = -1;
						PlayLog.Instance.AddLog(PlayLogInfo);
					}

					//開始
					m_LifeToDrop.StartFlow( 1 );
					// Readiness is cleared once the flow starts; from here the non-NONE state
					// sends IsExecute to its once-per-turn branch.
					SetReady( false );

					// Update takes over from here; the drop of one life card started above is
					// polled in LIFE_DROP.
					m_State = STATE.LIFE_DROP;

					return true;
				}
				else
				{
					Stop();
				}
				
				return false;
			}
			
			//=========================================================
			/// <summary>
			/// 更新処理
			/// </summary>
			public override bool Update( PhaseBase phase, Player current_player, Player target_player )
			{		
				bool is_end = false;

				switch( m_State )
				{
				//ライフドロップ
				case STATE.LIFE_DROP:
					//起動スキル成立
					if( m_LifeToDrop.UpdateFlow( phase, current_player, target_player ) )
					{
						//リーダーが起動スキル持ち(起動1)ではない
						if( !IsTargetLeader( current_player.HeroCard, TARGET_LEADER_CHARA ) )
						{
							// Without a matching leader, no card is picked and no shuffle happens;
							// a local log is still recorded before the flow ends.
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								PlayLog.Instance.AddLog( PlayLogInfo );
							}

							m_State = STATE.END;
						}
						//プレイヤーかCPUのログか
						else if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							//上を向いた状態ならカードを選んで
							Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
							// The confirm window is opened without a callback; the selection list
							// below decides when the choice ends.
							Field.Instance.m_FieldUI.SetConfirmWindowActive( true, null );
							
							//デッキでカードのリストを初期化して
							Field.Instance.m_SelectCardListFlow.TypeClear();
							// TypeClear comes first so that types left from an earlier use of the
							// shared selection list do not carry over into this one.
							Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
							Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_CHARA );
							Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.HEAD_DRAW );
							Field.Instance.m_SelectCardListFlow.MaxNum		= SELECT_NUM;
							Field.Instance.m_SelectCardListFlow.MinNum		= 0;
							Field.Instance.m_SelectCardListFlow.HeadDrawNum	= HEAD_DRAW_NUM;
							// Each TARGET_CHARA_ID entry is registered with a count of 1, so the
							// list accepts at most one card per listed character, up to MaxNum in
							// total.
							for( int i = 0; i < TARGET_CHARA_ID.Length; ++i )
							{
								Field.Instance.m_SelectCardListFlow.AddTargetCharaID( TARGET_CHARA_ID[i], 1 );
							}

							//手札横スクロールリストを閉じる
							Field.Instance.m_HandScrollList.End();

							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );
							
							//デッキポジションのカード一覧
							Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK );
							
							// The selection list now drives input; DECK_SELECT polls it every
							// frame.
							m_State = STATE.DECK_SELECT;
						}
						//CPUの場合
						else
						{
							// For a log that is not the local player's, the picks are taken from
							// PlayLogInfo in CONNECT_MOVE instead of the UI.
							m_State = STATE.CONNECT_MOVE;
						}
					}
					break;
					
				//カードを選ぶ
				case STATE.DECK_SELECT:
					// The chess clock runs only while the player is choosing and is stopped as
					// soon as the list reports that a choice was made.
					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
					}
					
					//選択したカードを覚える
					if( Field.Instance.m_SelectCardListFlow.Update() )
					{
						ChessClock.Instance.StopTime();
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false, null );
						// The log and the picks are written inside the Out callback, after the
						// list has closed, and only this callback moves the state on from
						// DECK_SELECT_OUT.
						Field.Instance.m_SelectCardListFlow.Out( () =>
						{
							//ログ
							PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_NUM]	 = 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_INDEX_1] = -1;
							PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_INDEX_2] = -1;
							PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_INDEX_3] = -1;

							// Slots are reset to 0 and -1 first, so any slot beyond the pick count
							// stays -1. For example, two picks with PosIndex 5 and 9 give
							// Param[3]=2, Param[4]=5, Param[5]=9, Param[6]=-1.
							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_NUM] = m_SelectNum;
							for( int i = 0; i < m_SelectNum; ++i )
							{
								m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
								
								Debug.Log( "SetLogIndex:" + m_SelectCard[i].Info.PosIndex );
								
								PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_INDEX_1 + i] = m_SelectCard[i].Info.PosIndex;
							}
							PlayLog.Instance.AddLog( PlayLogInfo );
							m_State = STATE.DECK_FOCUS;
						} );
						// The selection has finished, but the callback above has not run yet;
						// Update idles here until it does.
						m_State = STATE.DECK_SELECT_OUT;
					}
					break;
				
				//変数から
				case STATE.CONNECT_MOVE:
					// A count of 0 leaves the loop empty, and DECK_FOCUS then goes straight to
					// EXEC.
					m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_NUM];
					List<CardInfo> deck = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					for( int i = 0; i < m_SelectNum; ++i )
					{
						int index = PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_INDEX_1 + i];
						// The logged PosIndex is used directly as an index into the list from
						// GetCard, so it must match that list's order.
						m_SelectCard[i] = deck[index].Card;
					}
					
					m_State = STATE.DECK_FOCUS;
					break;
					
				//カードを表に向ける
				case STATE.DECK_FOCUS:
					// m_MoveIndex starts at 0 in Start and selects which picked card is being
					// animated.
					if( m_SelectNum > 0 )
					{
						// The card is marked as a HAND card and put under CONTROL before its
						// tweens start.
						m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
						m_SelectCard[m_MoveIndex].Info.SetState( CardInfo.STATE.CONTROL, true );
						m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
						// Only the move tween has a completion callback, so DECK_MOVE starts when
						// the move to z -300 ends; the rotate and scale tweens run for the same
						// 0.5 seconds.
						m_SelectCard[m_MoveIndex].SetMoveTween(		new Vector3(0.0f,0.0f,-300.0f), 0.5f, 0.0f, true, () =>
						{
							m_State = STATE.DECK_MOVE;
						} );

						m_SelectCard[m_MoveIndex].SetRotateTween(	new Vector3(0.0f,0.0f,0.0f), 0.5f, 0.0f, false );
						m_SelectCard[m_MoveIndex].SetScaleTween(	new Vector3(1.0f,1.0f,1.0f), 0.5f, 0.0f );
						
						// Waits here until the move tween's callback sets DECK_MOVE.
						m_State = STATE.DECK_FOCUS_WAIT;
					}
					else
					{
						// With no picks, the flow still shuffles the deck in EXEC.
						m_State = STATE.EXEC;
					}
					break;

				//デッキから実体を出して手札に移動
				case STATE.DECK_MOVE:
					// The card is appended to the hand list; the deck list is then fetched again
					// by position, so the moved card is no longer in it.
					m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
					current_player.AppendList( current_player.HandCard, m_SelectCard[m_MoveIndex].Info );
					// Every hand card gets a fresh PosIndex, and PosNum is set to the new hand
					// size. CONTROL is cleared and MOVE is set so each card animates into its new
					// slot.
					for( int i = 0; i < current_player.HandCard.Count; ++i )
					{
						current_player.HandCard[i].PosIndex = i;
						current_player.HandCard[i].PosNum = current_player.HandCard.Count;
						current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, false );
						current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
					}
					
					// Deck cards are renumbered the same way, which closes the gap left by the
					// card that was removed.
					List<CardInfo> deck_list = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					for( int i = 0; i < deck_list.Count; ++i )
					{
						deck_list[i].PosIndex = i;
						deck_list[i].PosNum = deck_list.Count;
						deck_list[i].SetState( CardInfo.STATE.CONTROL, false );
						deck_list[i].SetState( CardInfo.STATE.MOVE, true );
					}

					// The deck counter display is refreshed with the remaining count.
					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum( true ), Info.PlayerType );

					// Taking cards from the deck can empty it, so deck-out is checked after every
					// move.
					phase.CheckDeckOut( current_player, target_player );

					m_State = STATE.DECK_MOVE_WAIT;
					break;
				//手札移動待ち
				case STATE.DECK_MOVE_WAIT:
					// Waits until no picked card has the MOVE state set. This includes picks still
					// in the deck, since the renumbering loop above also set MOVE on them.
					bool is_move = false;
					for( int i = 0; i < m_SelectNum; ++i )
					{
						if( m_SelectCard[i].Info.IsState( CardInfo.STATE.MOVE ) ){ is_move = true; break; }
					}
					
					//移動終了
					if( !is_move )
					{
						// For example, with 3 picks the index goes 1, 2 and 3; at 3 the flow
						// leaves for EXEC, and otherwise the next card is brought into focus.
						m_MoveIndex++;
						if( m_MoveIndex >= m_SelectNum )
						{
							m_State = STATE.EXEC;
						}
						else
						{
							m_State = STATE.DECK_FOCUS;
						}
					}
					break;

				//デッキをシャッフル
				case STATE.EXEC:
					// The deck is shuffled after all picks are in the hand, and also when nothing
					// was picked.
					current_player.Deck.Shuffle();

					m_State = STATE.END;
					break;

				//完了
				case STATE.END:
					is_end = true;
					break;
				}

				return is_end;
			}

			//=========================================================
			/// アクティブスキル
			public override void Stop()
			{
				// Returning to NONE makes IsRunning false and lets IsExecute check the start
				// conditions again.
				m_State = STATE.NONE;
			}
			public override void Reset()
			{
				Stop();
			}

			/// <summary>
			/// リーダーが対象キャラかどうか
			/// </summary>
			private bool IsTargetLeader( CardInfo hero_card, string[] target_array )
			{
				// Returns true as soon as one entry matches the leader's CharaID through
				// CardTable.IsContainChar; an empty array gives false.
				for( int i = 0; i < target_array.Length; ++i )
				{
					if( CardTable.IsContainChar( hero_card.CharaID, target_array[i] ) )
					{
						return true;
					}
				}
				return false;
			}

			//=========================================================
			/// <summary>
			/// AIのスキル使用評価
			/// </summary>
			public override void AutoSkillEvaluationData( Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data )
			{
				// The AI scores the skill only when it has 2 life cards or at least 4; with 1 or 3
				// it adds nothing.
				if( ai_player.LifeCard.Count >= 4 || ai_player.LifeCard.Count == 2 )
				{
					List<CardInfo> deck = ai_player.Deck.GetCard( CardInfo.POSITION.DECK );
					
					bool[] is_add = new bool[TARGET_CHARA_ID.Length];
					//先頭のカードをｎ枚選んで
					for( int i = 0; i < Math.Min(deck.Count,4); ++i )
					{
						//1種類ずつ判定して
						for( int j = 0; j < TARGET_CHARA_ID.Length; ++j )
						{
							//指定したキャラのカードが1枚手札に加える	
							if( CardTable.IsContainChar( deck[i].CharaID, TARGET_CHARA_ID[j] ) )
							{
								// Each of the top cards (at most four, or fewer if the deck is
								// smaller) marks only the first TARGET_CHARA_ID entry it matches.
								is_add[j] = true; break;
							}
						}
					}
					
					//配列が一つ以上trueが立っていたら
					int add_num = 0;
					// Counts how many different target characters appear among the top cards, not
					// how many cards matched.
					for( int i = 0; i < is_add.Length; ++i )
					{
						if( is_add[i] ){ ++add_num; }
					}
					
					//2枚以上
					if( add_num >= 2 )
					{
						// Two or more different characters among the top four add 5 to the
						// existing card_point. For example, one card for each of two entries gives
						// add_num 2, which adds 5; two cards for the same entry give add_num 1 and
						// add nothing.
						data.card_point += 5;
					}
				}
			}

			/// <summary>
			/// 考える為の評価リストを取得する
			/// </summary>
			public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList( Player ai_player, Player  target_player, bool is_last )
			{
				if( ai_player.LifeCard.Count >= 4 || ai_player.LifeCard.Count == 2 )
				{
					List<ThinkingRoutineBase.EvaluationData> list = new List<ThinkingRoutineBase.EvaluationData>();
					
					//使う
					ThinkingRoutineBase.EvaluationData default_data = new ThinkingRoutineBase.EvaluationData();
					default_data.SetDefault( ai_player );
					
					List<CardInfo> deck = ai_player.Deck.GetCard( CardInfo.POSITION.DECK );
					
					bool[] is_add = new bool[TARGET_CHARA_ID.Length];
					//先頭のカードをｎ枚選んで
					for( int i = 0; i < Math.Min(deck.Count,4); ++i )
					{
						//1種類ずつ判定して
						for( int j = 0; j < TARGET_CHARA_ID.Length; ++j )
						{
							//指定したキャラのカードが1枚手札に加える	
							if( CardTable.IsContainChar( deck[i].CharaID, TARGET_CHARA_ID[j] ) )
							{
								is_add[j] = true; break;
							}
						}
					}
					
					//配列が一つ以上trueが立っていたら
					int add_num = 0;
					for( int i = 0; i < is_add.Length; ++i )
					{
						if( is_add[i] ){ ++add_num; }
					}
					
					//2枚以上
					if( add_num >= 2 )
					{
						//5
						default_data.card_point = 5;
					}
					
					
					//追加する
					list.Add( default_data );
					
					// A single option is returned; its card_point is set to 5 (not added to) when
					// two or more different characters are found, and otherwise stays at the
					// SetDefault value.
					return list;
				}
				
				// Outside the 2 or 4-plus life range this returns null, not an empty list.
				return null;
			}

			/// <summary>
			/// 接続時のログ設定
			/// </summary>
			private void SetAILog( Player current_player, Player target_player, PlayLogInfo log )
			{
				// Picks are prefilled only when the log belongs to this player and that player is
				// an AI; otherwise PlayLogInfo is left as it came in.
				if( log.LogStateInfo.PlayPlayerID == current_player.Info.ID )
				{
					if( current_player.IsAI() )
					{
						// One slot per TARGET_CHARA_ID entry, starting at -1 for "not found".
						int[] select_card = new int[TARGET_CHARA_ID.Length];
						for( int i = 0; i < select_card.Length; ++i )
						{
							select_card[i] = -1;
						}

						List<CardInfo> deck = current_player.Deck.GetCard( CardInfo.POSITION.DECK );

						//先頭のカードをｎ枚選んで
						for( int i = 0; i < Math.Min(deck.Count,4); ++i )
						{
							//1種類ずつ判定して
							for( int j = 0; j < TARGET_CHARA_ID.Length; ++j )
							{
								//指定したキャラのカードが1枚手札に加える	
								if( CardTable.IsContainChar( deck[i].CharaID, TARGET_CHARA_ID[j] ) )
								{
									// The inner loop does not stop at a match, so one card can
									// fill several slots. A later card among the top four
									// overwrites an earlier one for the same entry, so the last
									// match is kept.
									select_card[j] = deck[i].PosIndex;
								}
							}
						}

						int log_count = 0;
						for( int i = 0; i < select_card.Length; ++i )
						{
							if( select_card[i] != -1 )
							{
								// Found positions are packed into consecutive index slots. For
								// example, slots {-1, 7, 2} write Param[4]=7 and Param[5]=2.
								PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_INDEX_1 + log_count++] = select_card[i];
							}
						}

						// The pick count equals the number of packed slots, at most the three
						// TARGET_CHARA_ID entries; CONNECT_MOVE reads this count back.
						PlayLogInfo.Param[(int)SKILL_PARAM_0489.SELECT_DECK_NUM] = log_count;
					}
				}
			}
		}
	}
}
