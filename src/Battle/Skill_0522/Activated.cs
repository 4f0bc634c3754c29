/*
 * Runs a main-phase activated skill for a card in the character area whose owner has at least 3
 * energy cards. Update moves the card itself to the drop through m_ThisDrop, then sends three
 * energy cards to the drop. If the hero card's Color is "4", it can then place up to one deck card
 * with system ID "523" into the character area. When that placement would exceed
 * Defines.CHARA_PLACE_MAX, existing characters are dropped first, and afterwards the deck is
 * shuffled. The acting side records each choice in PlayLogInfo.Param and sends the log. The other
 * side replays those params in the E2D_CONNECT_WAITING and CONNECT_MOVE states.
 */
using System.Collections.Generic;

namespace Battle.Skill_0522
{
	public class Activated : SkillBase
	{
		public static SkillBase Create()
		{
			return new Activated();
		}

		public override SKILL_TYPE GetSkillType( )
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		//==============================

		private const int	SELECT_ENERGY_NUM	= 3;
		/// <summary>
		/// At most one deck card is placed; this value also sizes m_SelectCard, m_MoveEnd and
		/// m_DropIndex.
		/// </summary>
		private const int	SELECT_NUM	= 1;
		/// <summary>
		/// Only deck cards with this system ID are offered in DECK_SELECT.
		/// </summary>
		private const string TARGET_SYS_ID = "523";

		/// <summary>
		/// Param 3 holds the energy count and 4 to 6 the energy indices. Params 7 and 8 hold the
		/// deck count and index, and 9 and 10 the drop count and index. The +i offsets rely on
		/// these values being consecutive.
		/// </summary>
		public enum	SKILL_PARAM_0522
		{
			E2D_SELECT_NUM			= 3,
			E2D_SELECT_INDEX_1		= 4,
			E2D_SELECT_INDEX_2		= 5,
			E2D_SELECT_INDEX_3		= 6,
			SELECT_DECK_NUM			= 7,
			SELECT_DECK_INDEX		= 8,
			SELECT_DROP_NUM			= 9,
			SELECT_DROP_INDEX		= 10,
		};

		//==============================
		enum STATE
		{
			NONE				= 0,
			FADE				,
			THIS_DROP			,
			E2D_CONNECT_WAITING	,
			E2D_CONNECT_MOVE	,
			E2D_IN				,
			E2D_SELECT			,
			ENERGY_TO_DROP		,
			DECK_SELECT			,
			DECK_SELECT_OUT		,
			BATTLE_DROP_CHECK	,
			BATTLE_DROP			,
			DECK_MOVE			,
			CONNECT_MOVE		,
			EXEC				,
		};

		STATE		m_State;
		int			m_ExecTurn;
		int			m_E2D_SelectNum;
		/// <summary>
		/// The last energy card resolved during replay; E2D_CONNECT_MOVE waits on its MOVE flag.
		/// </summary>
		Card		m_E2D_SelectCard;

		int			m_SelectNum;
		int			m_DropNum;
		int			m_DropCnt;
		Card[]		m_SelectCard = new Card[SELECT_NUM];
		bool[]		m_MoveEnd = new bool[SELECT_NUM];
		int[]		m_DropIndex = new int[SELECT_NUM];
		BattleToDrop	m_ThisDrop = new BattleToDrop();
		/// <summary>
		/// m_ThisDrop moves the activating card out of the character area; m_BattleToDrop removes
		/// surplus characters before the deck card is placed.
		/// </summary>
		BattleToDrop	m_BattleToDrop = new BattleToDrop();
		
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}

		public override bool IsPlayEffect()
		{
			return false;
		}
		//==============================
		// 処理リターン
		//==============================
		public override bool IsRunning( Player current_player, Player target_player )
		{
			// Any state other than NONE, including after confirmation, counts as running until
			// Stop.
			if( m_State != STATE.NONE )
			{
				return true;
			}

			return false;
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				// The skill arms only in the owner's main phase, with at least 3 energy cards and
				// this card in the character area. It records the turn when it arms.
				if( state_info.Phase != StateInfo.PHASE.MAIN )
				{
					return SetReady( false );
				}
				if( IsCurrentTurn( state_info, current_player ) == false)
				{
					return SetReady( false );
				}
				if( current_player.EnergyCard.Count < SELECT_ENERGY_NUM )
				{
					return SetReady( false );
				}
				if( Info.Position == CardInfo.POSITION.CHARACTER )
				{
					m_ExecTurn = state_info.Turn;
					return SetReady( true );
				}
				return SetReady( false );
			}

			// While armed, a call in the same turn as m_ExecTurn returns through SetReady(false);
			// a call in a later turn returns true.
			if( m_ExecTurn == state_info.Turn )
			{
				return SetReady( false );
			}

			return true;
		}

		//==============================
		// 処理開始
		//==============================
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Start works only from NONE: it clears the per-card effect flags, adopts the incoming
			// log and begins at FADE. Any other state stops the skill instead.
			if( m_State == STATE.NONE )
			{
				for( int i = 0; i < SELECT_NUM; i++ )
				{
					m_MoveEnd[i] = false;
				}

				PlayLogInfo = log;

				m_State = STATE.FADE;

				SetReady( false );

				return true;
			}

			Stop();

			return false;
		}

		//==============================
		// 更新
		//==============================
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool	is_confirm		= false;

			switch( m_State )
			{
				case STATE.FADE:
					m_ThisDrop.StartFlow( false, current_player.CharacterCard.IndexOf( Info ), StateInfo.IsBattleChange, true, false );
					m_State = STATE.THIS_DROP;
					break;

				case STATE.THIS_DROP:
					if( m_ThisDrop.UpdateFlow( Info, current_player ) )
					{
						// The acting side moves on to the energy selection UI; the other side
						// replays the energy choice from the log.
						m_State = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)? STATE.E2D_IN : STATE.E2D_CONNECT_WAITING;
					}

					break;

				case STATE.E2D_CONNECT_WAITING:
					// The count is clamped to 3, so only params 4 to 6 are read. Indices outside
					// the energy list are skipped. Each remaining card is retargeted to DROP and
					// flagged MOVE so it animates.
					m_E2D_SelectNum = PlayLogInfo.Param[ (int)SKILL_PARAM_0522.E2D_SELECT_NUM ];
					if( m_E2D_SelectNum > SELECT_ENERGY_NUM )
					{
						m_E2D_SelectNum = SELECT_ENERGY_NUM;
					}
					m_E2D_SelectCard = null;
					for( int i = 0; i < m_E2D_SelectNum; i++ )
					{
						int energy_index = PlayLogInfo.Param[ (int)SKILL_PARAM_0522.E2D_SELECT_INDEX_1 + i];
						if( energy_index < 0 || energy_index >= current_player.EnergyCard.Count )
						{
							continue;
						}
						m_E2D_SelectCard = current_player.EnergyCard[ energy_index ].Card;

						m_E2D_SelectCard.Info.Position	= CardInfo.POSITION.DROP;
						m_E2D_SelectCard.Info.PosIndex	= current_player.DropCard.Count;

						m_E2D_SelectCard.Info.SetState(CardInfo.STATE.CONTROL,false);
						m_E2D_SelectCard.Info.SetState(CardInfo.STATE.HIDE,false);
						m_E2D_SelectCard.Info.SetState(CardInfo.STATE.MOVE,true);
					}
					m_State = STATE.E2D_CONNECT_MOVE;
					break;

				case STATE.E2D_CONNECT_MOVE:
					// Waits on the last resolved card only. A null card, meaning no valid index,
					// lets the skill proceed at once.
					if( m_E2D_SelectCard == null || m_E2D_SelectCard.Info.IsState(CardInfo.STATE.MOVE) == false)
					{
						m_State = STATE.ENERGY_TO_DROP;
					}
					break;

				case STATE.E2D_IN:
					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Confirm_Select_Drop") );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

					Field.Instance.m_SelectCardListFlow.TypeClear();
					// NUM_NEED with NeedNum 3 requires exactly three energy cards.
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
					Field.Instance.m_SelectCardListFlow.NeedNum = SELECT_ENERGY_NUM;
					Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY );	// エネルギーのカードを対象とする
					Field.Instance.m_HandScrollList.End();
					m_State = STATE.E2D_SELECT;
					break;
					
				case STATE.E2D_SELECT:
					// カード選択待機
					if( Field.Instance.m_SelectCardListFlow.Update() )
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
						// The state advances only inside the OutDrop callback. There the acting
						// side stores the selected count and indices in params 3 to 6.
						Field.Instance.m_SelectCardListFlow.OutDrop( () =>
						{
							if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )	// 操作側のログ
							{
								m_E2D_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
								PlayLogInfo.Param[ (int)SKILL_PARAM_0522.E2D_SELECT_NUM ] = m_E2D_SelectNum;
								for( int i = 0; i < m_E2D_SelectNum; i++ )
								{
									m_E2D_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
									PlayLogInfo.Param[ (int)SKILL_PARAM_0522.E2D_SELECT_INDEX_1 + i ] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
								}
							}
							m_State = STATE.ENERGY_TO_DROP;
						});
					}
					break;

				case STATE.ENERGY_TO_DROP:
					// The drop and energy lists are rebuilt by position, then both UI counters are
					// refreshed from the new counts.
					current_player.AppendList( current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP );
					current_player.TrimList( current_player.EnergyCard, CardInfo.POSITION.ENERGY );
					Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, Info.PlayerType );
					Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);

					// Without Color "4" there is no deck step: the acting side sends its log now
					// and the skill goes straight to EXEC.
					if( current_player.HeroCard.Color != "4")
					{
						if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
						{
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						m_State = STATE.EXEC;
					}
					else if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
					{
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Confirm_Select_Target") );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

						Field.Instance.m_SelectCardListFlow.TypeClear();
						// The player may choose zero or one deck card, filtered by TARGET_SYS_ID.
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_ID );
						Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.MinNum = 0;

						Field.Instance.m_SelectCardListFlow.AddTargetID(TARGET_SYS_ID);

						Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK );

						m_State = STATE.DECK_SELECT;
					}
					else
					{
						m_State = STATE.CONNECT_MOVE;
					}
					break;

				case STATE.DECK_SELECT:
					// カード選択待機
					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
					{
						ChessClock.Instance.CountStart(Info.PlayerType);
					}

					if( Field.Instance.m_SelectCardListFlow.Update() )
					{
						ChessClock.Instance.StopTime();
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
						// The callback first resets params 7 to 10 to empty values (0 and -1), so
						// choosing no card still sends a well-formed log. Example: with the
						// character area already at CHARA_PLACE_MAX and one card chosen,
						// SELECT_DROP_NUM becomes 1.
						Field.Instance.m_SelectCardListFlow.Out(() =>
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0522.SELECT_DECK_NUM] = 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0522.SELECT_DECK_INDEX] = -1;
							PlayLogInfo.Param[(int)SKILL_PARAM_0522.SELECT_DROP_NUM] = 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0522.SELECT_DROP_INDEX] = -1;
							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[(int)SKILL_PARAM_0522.SELECT_DECK_NUM] = m_SelectNum;
							// カード取得
							// カードと展開番号の保存
							for (int i = 0; i < m_SelectNum; i++)
							{
								m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
								PlayLogInfo.Param[(int)SKILL_PARAM_0522.SELECT_DECK_INDEX + i] = m_SelectCard[i].Info.PosIndex;
							}

							if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0522.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX; ;
							}

							m_DropCnt = 0;
							m_State = STATE.BATTLE_DROP_CHECK;
						});
						// DECK_SELECT_OUT has no case, so Update idles here until the callback
						// sets BATTLE_DROP_CHECK.
						m_State = STATE.DECK_SELECT_OUT;
					}

					break;

				case STATE.CONNECT_MOVE:
					// Replay resolves the logged indices against the current deck list, skips
					// invalid ones and packs the valid cards to the front of m_SelectCard. Drop
					// indices are copied up to the array length.
					int log_select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0522.SELECT_DECK_NUM];
					List<CardInfo> deck_cards = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
					m_SelectNum = 0;
					for (int i = 0; i < log_select_num && i < m_SelectCard.Length; i++)
					{
						int index = PlayLogInfo.Param[(int)SKILL_PARAM_0522.SELECT_DECK_INDEX + i];
						if (index < 0 || index >= deck_cards.Count)
						{
							continue;
						}
						m_SelectCard[m_SelectNum] = deck_cards[index].Card;
						m_SelectNum++;
					}
					for (int i = 0; i < PlayLogInfo.Param[(int)SKILL_PARAM_0522.SELECT_DROP_NUM] && i < m_DropIndex.Length; i++)
					{
						m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0522.SELECT_DROP_INDEX + i];
					}
					m_DropCnt = 0;
					m_State = STATE.BATTLE_DROP_CHECK;
					break;
				case STATE.BATTLE_DROP_CHECK:
					// Repeats while placement would still overflow and fewer drops than
					// m_DropIndex.Length are done. The acting side chooses interactively (true,
					// 0); the other side uses the logged index.
					if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX && m_DropCnt < m_DropIndex.Length)
					{
						m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange, false, false);
						}
						else
						{
							m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange, false, false);
						}
						m_State = STATE.BATTLE_DROP;
					}
					else
					{
						m_State = STATE.DECK_MOVE;
					}
					break;

				case STATE.BATTLE_DROP:
					if (m_BattleToDrop.UpdateFlow(Info, current_player))
					{
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							// Each finished drop records its index (acting side only) and
							// increments m_DropCnt before the check repeats.
							PlayLogInfo.Param[(int)SKILL_PARAM_0522.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
						}
						m_DropCnt++;
						m_State = STATE.BATTLE_DROP_CHECK;
					}
					break;

				case STATE.DECK_MOVE:
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					// The log is sent only here, after BATTLE_DROP has filled in the drop indices.
					if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
					{
						PlayLog.Instance.AddLog(PlayLogInfo);
					}

					// Each chosen card is appended after the existing characters. Example: with 3
					// characters and 1 chosen card, PosIndex is 3 and PosNum is 4. Cards start
					// moving 0.5 s apart.
					for( int i = 0; i < m_SelectNum; i++ )
					{
						// 相手日志でも表示
						m_SelectCard[ i ].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);

						m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL,false);
						m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE,true);
						m_SelectCard[i].Info.Position	= CardInfo.POSITION.CHARACTER;
						m_SelectCard[i].Info.PosIndex	= current_player.CharacterCard.Count + i;
						m_SelectCard[i].Info.PosNum		= current_player.CharacterCard.Count + m_SelectNum;

						float delay = i * 0.5f;
						m_SelectCard[i].SetDelay(delay);

						current_player.AppendList( current_player.CharacterCard, m_SelectCard[i].Info );
					}

					// The deck-out check runs only when a card actually left the deck.
					if( m_SelectNum>0 )
					{
						phase.CheckDeckOut( current_player, target_player );
					}

					// The deck is shuffled even when no card was taken. Every remaining card is
					// then re-indexed from 0 and flagged MOVE so its position updates.
					current_player.Deck.Shuffle();
					List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
					for( int i = 0; i < deck.Count; i++ )
					{
						deck[i].PosIndex	= i;
						deck[i].PosNum		= deck.Count;
						deck[i].SetState(CardInfo.STATE.MOVE,true);
						deck[i].SetState(CardInfo.STATE.CONTROL,false);
					}
					Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), Info.PlayerType);

					m_State = STATE.EXEC;
					break;

				case STATE.EXEC:
					// As each placed card stops moving, it plays the aura effect and sound once,
					// tracked by m_MoveEnd. Update confirms when no card is moving, which happens
					// immediately if none was placed.
					bool is_move = false;
					for( int i = 0; i < m_SelectNum; i++ )
					{
						if( m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE) )
						{
							is_move = true;
						}
						else if( !m_MoveEnd[i] )
						{
							EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot() );

							DSM.Play("SE", "18_cardset");
							m_MoveEnd[i] = true;
						}
					}

					if( !is_move )
					{
						is_confirm = true;
					}
					break;

			}
			return is_confirm;
		}

		//==============================
		// 処理停止
		//==============================
		public override void Stop()
		{
			// Returning to NONE is what lets IsRunning report idle and IsExecute arm the skill
			// again.
			m_State = STATE.NONE;
		}

		//==============================
		// リセット
		// 現在処理が何もしていない場合は、そのまま次に行く
		//==============================
		public override void Reset()
		{
			Stop();
		}
	}
}
