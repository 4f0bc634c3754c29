/*
 * Runs an activated main-phase skill as a state machine that Update moves forward one step per
 * call. The skill puts this card from the character area into the drop and sends one energy card
 * to the drop. When the hero card's Color is "3", it then lets the owner pick up to one matching
 * card from the deck, places that card on the board and shuffles the deck. Start arms the machine
 * at OWN_DROP_IN, IsRunning reports busy until Stop returns it to NONE, and Update returns true
 * only when EXEC finds every placed card finished moving. When the log is the local player's,
 * choices are written into PlayLogInfo.Param; otherwise they are read back from the same slots, so
 * both sides move the same cards. Picks that would push the board past CHARA_PLACE_MAX first send
 * board cards to the drop through BattleToDrop.
 */
namespace Battle.Skill_0282
{
	/// <summary>
	///     起動メイン
	///     自分の《デジモン3》にいるこのデジモンをトラッシュに置く。エネルギーを1枚トラッシュに置き、自分のデッキの上から《デジモン3》があれば1枚選択し、自分のバトル状態にして、残りのデッキをシャッフルする。
	/// </summary>
	public class Activated : SkillBase
	{
		/// <summary> スキルパラメータ </summary>
		public enum SKILL_PARAM_0282
		{
			/// <summary>
			/// These are slots in PlayLogInfo.Param that carry this skill's choices. The slots are
			/// adjacent, so the "+ i" offsets used with them stay inside their own slot only while
			/// ENERGY_NUM and SELECT_NUM are 1.
			/// </summary>
			SELECT_ENERGY_INDEX = 3, // 選択したエネルギーのカードインデックス
			SELECT_DECK_NUM = 4, // デッキから選択した枚数
			/// <summary>
			/// A value of -1 here means no deck card was picked, and replay skips it as out of
			/// range.
			/// </summary>
			SELECT_DECK_INDEX = 5, // デッキから選択したカードのインデックス配列
			/// <summary>
			/// This count is filled before any drop happens, in the DECK_SELECT callback, as picks
			/// plus board count minus CHARA_PLACE_MAX. The indices after it are filled one per drop
			/// in BATTLE_DROP.
			/// </summary>
			SELECT_DROP_NUM = 6, // バトル化でトラッシュに置くカードの枚数
			SELECT_DROP_INDEX = 7, // バトル化でトラッシュに置くカードのインデックス配列
		};

	  /// <summary> スキル内部ステート </summary>
    private enum STATE
    {
      /// <summary>
      /// The states are listed in the order Update walks them, and NONE means idle to IsRunning and
      /// IsExecute. ENERGY_SELECT_OUT and DECK_SELECT_OUT have no case in Update, so the machine
      /// rests in them until the OutDrop or Out callback sets the next state.
      /// </summary>
      NONE = 0,           // 無し
			OWN_DROP_IN,        // 自分のドロップ開始
			OWN_DROP,           // 自分のドロップ終了
			/// <summary>
			/// The two CONNECT_ENERGY states run only when the log is not the local player's.
			/// ENERGY_IN through ENERGY_SELECT_OUT run only when it is, and both paths meet again
			/// at DECK_SELECT_IN.
			/// </summary>
			CONNECT_ENERGY_WAITING, // エネルギーの移動を待つ
			CONNECT_ENERGY_MOVE,    // エネルギーの移動
			ENERGY_IN,          // カードIN
			ENERGY_SELECT,      // エネルギー選択
			ENERGY_SELECT_OUT,  // エネルギー選択終了
      /// <summary>
      /// CONNECT_DECK_MOVE replays the logged deck picks, while DECK_SELECT_IN and DECK_SELECT show
      /// the choice to the local player.
      /// </summary>
      CONNECT_DECK_MOVE,  // デッキからの移動を待つ
      DECK_SELECT_IN,     // カードIN
      DECK_SELECT,        // デッキから選択
			DECK_SELECT_OUT,		// デッキから選択終了
			BATTLE_DROP_CHECK,	// バトル化したカードをトラッシュに置く チェック
			BATTLE_DROP,				// バトル化したカードをトラッシュに置く
			DECK_MOVE,					// カードの移動
			EXEC,               // 実行
		};

    /// <summary> 選択カード数 </summary>
    private const int ENERGY_NUM = 1;
		/// <summary> 自分のダークティラノモンのシステムID </summary>
		private const string TARGET_SYS_ID = "283";
    /// <summary> 選択カード数 </summary>
    private const int SELECT_NUM = 1;

    /// <summary> スキル内部ステート </summary>
    private STATE m_State = STATE.NONE;
    /// <summary> デッキから選択した枚数 </summary>
    private int m_SelectNum = 0;
		/// <summary> デッキから選択したカード </summary>
		private Card[] m_SelectCard = new Card[SELECT_NUM];
		/// <summary> カードの移動完了フラグ </summary>
		private bool[] m_MoveEnd = new bool[SELECT_NUM];
		/// <summary> カードのドロップカウント </summary>
		private int m_DropCnt = 0;
		/// <summary> カードのドロップ数 </summary>
		private int m_DropNum = 0;
		/// <summary> カードのドロップインデックス </summary>
		private int[] m_DropIndex = new int[SELECT_NUM];
		/// <summary> このデジモンのドロップフロー </summary>
		private BattleToDrop m_ThisDrop = new BattleToDrop();
    /// ドロップフロー
    private BattleToDrop m_BattleToDrop = new BattleToDrop();

    /// <summary>
    /// 起動メインスキル作成
    /// </summary>
    /// <returns></returns>
    public static SkillBase Create()
		{
			// Each call returns a new instance, so the state, selection arrays and drop flows
			// below belong to that instance alone.
			return new Skill_0282.Activated();
		}

		/// <summary>
		/// 起動メイン：スキルタイプ取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		/// <summary>
		/// 起動メイン：スキル説明
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot() );
		}

		/// <summary>
		/// 起動メイン：効果を再生するかどうか
		/// </summary>
		public override bool IsPlayEffect()
		{
			return false;
		}

		/// <summary>
		/// 起動メイン：実行中チェック
		/// </summary>
		/// <param name="current_player">自分のデータ</param>
		/// <param name="target_player">相手のデータ</param>
		public override bool IsRunning( Player current_player, Player target_player )
		{
			// The skill counts as busy from a successful Start until Stop puts the state back to
			// NONE.
			if ( m_State != STATE.NONE )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 起動メイン：実行チェック
		/// </summary>
		/// <param name="state_info">局面・ステップ</param>
		/// <param name="current_player">自分のデータ</param>
		/// <param name="target_player">相手のデータ</param>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// While idle, the skill is ready only in the main phase, on the owner's turn, with
			// this card in the character area and at least ENERGY_NUM energy cards to pay. Each
			// outcome returns the result of SetReady.
			if ( m_State == STATE.NONE )
			{
				if ( state_info.Phase != StateInfo.PHASE.MAIN )
				{
					return SetReady( false );
				}

				if ( !IsCurrentTurn( state_info, current_player ) )
				{
					return SetReady( false );
				}

        if ( ( Info.Position != CardInfo.POSITION.CHARACTER ) )
				{
					return SetReady( false );
				}

				if ( current_player.EnergyCard.Count < ENERGY_NUM )
				{
					return SetReady( false );
				}

				return SetReady( true );
			}
			else
			{
				// While running, the method returns SetReady(false) unless IsEndTurn holds for
				// state_info, in which case it returns true.
				if ( !IsEndTurn( state_info ) )
				{
					return SetReady( false );
				}
			}

			return true;
		}

		/// <summary>
		/// 起動メイン：開始
		/// </summary>
		/// <param name="current_player">自分のデータ</param>
		/// <param name="target_player">相手のデータ</param>
		/// <param name="log">ログ</param>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Only an idle skill starts. Starting clears the per-card flags EXEC uses to play the
			// placement effect once, stores the log that later steps read and write, drops
			// readiness and enters OWN_DROP_IN. Calling Start while running stops the machine and
			// returns false instead.
			if ( m_State == STATE.NONE )
			{
				for ( int i = 0; i < SELECT_NUM; i++ )
				{
					m_MoveEnd[i] = false;
				}

				this.PlayLogInfo = log;

				SetReady( false );
				m_State = STATE.OWN_DROP_IN;
				return true;
			}
			else
			{
				Stop();
			}

			return false;
		}

		/// <summary>
		/// 起動メイン：更新
		/// </summary>
		/// <param name="phase">局面・ステップ</param>
		/// <param name="current_player">自分のデータ</param>
		/// <param name="target_player">相手のデータ</param>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			// This stays false on every state except EXEC, which sets it once no placed card is
			// still moving.
			bool is_end = false;

			switch ( m_State )
			{
				case STATE.OWN_DROP_IN: // 自分のドロップ開始
				{
					// This starts the flow that puts this card into the drop, finding its slot by
					// IndexOf on the owner's character list.
					m_ThisDrop.StartFlow( false, current_player.CharacterCard.IndexOf( this.Info ), this.StateInfo.IsBattleChange, true );
					m_State = STATE.OWN_DROP;
				}
				break;
				case STATE.OWN_DROP: // 自分のドロップ終了
				{
					// Once this card's drop flow finishes, the local player goes to the energy
					// choice screen and the other side goes to replaying the logged energy index.
					if ( m_ThisDrop.UpdateFlow( this.Info, current_player ) )
					{
						// ログ上では、ここでエネルギードロップ分のログを流する
						m_State = (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) ) ? STATE.ENERGY_IN : STATE.CONNECT_ENERGY_WAITING;
					}
				}
				break;
				case STATE.CONNECT_ENERGY_WAITING: // エネルギーの移動を待つ
				{
					// This replays the logged energy choice. An index with 0 ≤ index <
					// EnergyCard.Count is marked DROP at the next drop slot (PosIndex =
					// DropCard.Count), shown and set moving; values outside that range, such as
					// -1, are skipped and nothing moves.
					for ( int i = 0; i < ENERGY_NUM; i++ )
					{
						int energy_index = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_ENERGY_INDEX + i ];
						if ( energy_index < 0 || energy_index >= current_player.EnergyCard.Count )
						{
							continue;
						}
						Card card = current_player.EnergyCard[ energy_index ].Card;
						card.Info.Position = CardInfo.POSITION.DROP;
						card.Info.PosIndex = current_player.DropCard.Count;

						card.Info.SetState( CardInfo.STATE.CONTROL, false );
						card.Info.SetState( CardInfo.STATE.HIDE, false );
						card.Info.SetState( CardInfo.STATE.MOVE, true );
					}

					m_State = STATE.CONNECT_ENERGY_MOVE;
				}
				break;
				case STATE.CONNECT_ENERGY_MOVE: // エネルギーの移動
				{
					// This waits while any energy card already placed at DROP still has its MOVE
					// flag. Once none does, the lists are rebuilt in DECK_SELECT_IN.
					bool is_end_move = false;
					for ( int i = 0; i < current_player.EnergyCard.Count; i++ )
					{
						if ( current_player.EnergyCard[ i ].Position == CardInfo.POSITION.DROP && current_player.EnergyCard[i].IsState( CardInfo.STATE.MOVE ) )
						{
							is_end_move = true;
							break;
						}
					}
					if ( !is_end_move )
					{
						m_State = STATE.DECK_SELECT_IN;
					}
				}
				break;
				case STATE.ENERGY_IN: // カードIN
				{
          // This opens a selection list over the owner's energy cards with NeedNum set to
          // ENERGY_NUM and closes the hand scroll list while the choice is open.
          Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Drop" ) );
          Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
          Field.Instance.m_SelectCardListFlow.TypeClear();
          Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
          Field.Instance.m_SelectCardListFlow.NeedNum = ENERGY_NUM;
          Field.Instance.m_SelectCardListFlow.In( phase, current_player, this.Info.PlayerType, CardInfo.POSITION.ENERGY );
					Field.Instance.m_HandScrollList.End();

					m_State = STATE.ENERGY_SELECT;
				}
				break;
				case STATE.ENERGY_SELECT: // エネルギー選択
				{
					// When the list reports done, OutDrop closes it. Its callback writes each
					// chosen energy index into the log for replay and moves on to DECK_SELECT_IN;
					// until then the state waits at ENERGY_SELECT_OUT.
					if ( Field.Instance.m_SelectCardListFlow.Update() )
					{
          	Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
            Field.Instance.m_SelectCardListFlow.OutDrop( () =>
						{
							for ( int i = 0; i < ENERGY_NUM; i++ )
							{
								this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_ENERGY_INDEX + i ] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
	            }
							m_State = STATE.DECK_SELECT_IN;
						} );
						m_State = STATE.ENERGY_SELECT_OUT;
					}
				}
				break;
				case STATE.DECK_SELECT_IN: // 選択カードIN
				{
					// Both energy paths arrive here. Energy cards now at DROP are appended to the
					// drop list, the energy list is trimmed to cards still at ENERGY, and the
					// on-screen energy and drop counters are refreshed from the new counts.
					int trash_count = current_player.AppendList( current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP );
					int energy_count = current_player.TrimList( current_player.EnergyCard, CardInfo.POSITION.ENERGY );
					Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, this.Info.PlayerType );
					Field.Instance.DropParamUpdate( current_player.DropCard.Count, this.Info.PlayerType );

          // The deck search runs only when the hero card's Color equals "3". The local player gets
          // a deck list allowing 0 to SELECT_NUM picks, filtered to TARGET_SYS_ID; the other side
          // replays the picks from the log.
          if ( current_player.HeroCard.Color == "3" )
					{
						if ( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
						{
		          Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
		          Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
		          Field.Instance.m_SelectCardListFlow.TypeClear();
		          Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
		          Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_ID );
		          Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
		         	Field.Instance.m_SelectCardListFlow.MinNum = 0;
		          Field.Instance.m_SelectCardListFlow.AddTargetID( TARGET_SYS_ID );
		          Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );
		          Field.Instance.m_SelectCardListFlow.In( phase, current_player, this.Info.PlayerType,  CardInfo.POSITION.DECK );

		          m_State = STATE.DECK_SELECT;
						}
						else
						{
							m_State = STATE.CONNECT_DECK_MOVE;
						}
					}
					else
					{
						if ( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
						{
							// With no search, the local side writes an empty selection (count 0,
							// index -1) and sends the log here. This is needed because the path
							// goes straight to EXEC and never reaches the send in DECK_MOVE.
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DECK_NUM ] = 0;
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DECK_INDEX ] = -1;
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DROP_NUM ] = 0;
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DROP_INDEX ] = -1;

							// ありえないのでここでログ送信
							PlayLog.Instance.AddLog( this.PlayLogInfo );
						}
						
						m_State = STATE.EXEC;
					}
				}
				break;
				case STATE.DECK_SELECT: // 選択
				{
        	// The owner's chess clock is started if it is stopped, so time runs while the deck
        	// list is open, and it is stopped once the choice is made.
        	if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
        	{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
        	}
					if ( Field.Instance.m_SelectCardListFlow.Update() )
					{
        		SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
          	Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
            Field.Instance.m_SelectCardListFlow.Out( () =>
						{
							// The callback resets the deck and drop slots to their empty values
							// before writing the real choice, so nothing from an earlier write
							// survives.
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DECK_NUM ] = 0;
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DECK_INDEX ] = -1;
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DROP_NUM ] = 0;
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DROP_INDEX ] = -1;

							// This stores how many cards were picked and each pick's deck
							// PosIndex, which replay uses to find the same card in its own deck
							// list.
							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DECK_NUM ] = m_SelectNum;
							for ( int i = 0; i < m_SelectNum; i++ )
							{
								this.m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
								this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DECK_INDEX + i ] = this.m_SelectCard[i].Info.PosIndex;
							}

              // この次のログを先に出しておく
              if ( ( m_SelectNum + current_player.CharacterCard.Count ) > Defines.CHARA_PLACE_MAX )
              {
								// This is the number of board cards that must go. Example: one
								// pick while the board already holds CHARA_PLACE_MAX cards gives 1
								// + CHARA_PLACE_MAX − CHARA_PLACE_MAX = 1.
								this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DROP_NUM ] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
              }

							m_DropCnt = 0;
							m_State = STATE.BATTLE_DROP_CHECK;
						} );
						m_State = STATE.DECK_SELECT_OUT;
					}
				}
				break;
				case STATE.CONNECT_DECK_MOVE: // デッキからの移動を待つ
				{
					// パラメータから値を取得
					int select_num = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DECK_NUM ];
					// m_SelectNum counts only the logged picks whose index is in range of the
					// current deck list. A logged count of 1 with index -1 therefore gives 0
					// picks, and later steps move nothing.
					m_SelectNum = 0;
					var cards = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					for ( int i = 0; i < select_num && i < m_SelectCard.Length; i++ )
					{
						var index = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DECK_INDEX + i ];
						if ( index < 0 || index >= cards.Count )
						{
							continue;
						}
						m_SelectCard[ m_SelectNum ] = cards[ index ].Card;
						m_SelectNum++;
					}

					// 選択したカードのインデックス
					for ( int i = 0; i < this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DROP_NUM ] && i < m_DropIndex.Length; i++ )
					{
						// This copies up to m_DropIndex.Length logged board slots, one of which
						// BATTLE_DROP_CHECK uses on each pass.
						m_DropIndex[ i ] = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DROP_INDEX + i ];
					}

					m_DropCnt = 0;
					m_State = STATE.BATTLE_DROP_CHECK;
				}
				break;
				case STATE.BATTLE_DROP_CHECK: // 選択したカードをトラッシュに
				{
					// This state loops with BATTLE_DROP: while picks plus board count exceed
					// CHARA_PLACE_MAX, another drop flow starts. The local player chooses the card
					// (StartFlow with true and index 0); the other side uses the logged slot for
					// this pass, or 0 once m_DropCnt is past the array.
					if ( ( m_SelectNum + current_player.CharacterCard.Count ) > Defines.CHARA_PLACE_MAX )
					{
              m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
              if ( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
              {
                m_BattleToDrop.StartFlow( true, 0, this.StateInfo.IsBattleChange, false, false );
              }
              else
              {
                int drop_index = ( m_DropCnt < m_DropIndex.Length ) ? m_DropIndex[m_DropCnt] : 0;
                m_BattleToDrop.StartFlow( false, drop_index, this.StateInfo.IsBattleChange, false, false );
              }
							m_State = STATE.BATTLE_DROP;
					}
					else
					{
						m_State = STATE.DECK_MOVE;
					}
				}
				break;
				case STATE.BATTLE_DROP: // バトルカードをトラッシュに置く
				{
					// When a drop finishes, the local side logs the dropped board slot at
					// SELECT_DROP_INDEX + m_DropCnt. The count then advances and the overflow
					// check runs again.
					if ( m_BattleToDrop.UpdateFlow( this.Info, current_player ) )
					{
						if ( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
						{
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0282.SELECT_DROP_INDEX + m_DropCnt ] = m_BattleToDrop.m_DropIndex;
						}

						m_DropCnt++;
						m_State = STATE.BATTLE_DROP_CHECK;
					}
				}
				break;
				case STATE.DECK_MOVE: // カードの移動
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					// The log is sent from the local side only here, after every drop index has
					// been filled in and before the cards move.
					if ( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
					{
						PlayLog.Instance.AddLog( this.PlayLogInfo );
					}

					// Each pick is logged as placed in battle, set moving to the end of the
					// character area and appended to the character list, with its delay staggered
					// as 0, 0.5 and so on. Example: with 2 cards on the board and one pick,
					// PosIndex is 2 and PosNum is 3.
					for ( int i = 0; i < m_SelectNum; i++ )
					{
						m_SelectCard[i].Info.AddActionLog( this.Info, CardInfo.ACT_TYPE.PLACE_BATTLE );
						
						m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
						m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );
						m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
						m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
						m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;

						float delay = i * 0.5f;
						m_SelectCard[i].SetDelay( delay );

						current_player.AppendList( current_player.CharacterCard, m_SelectCard[i].Info );
					}
					// 山札から場に出した時の処理を追加
					if ( m_SelectNum > 0 )
					{
						// Deck-out is checked only when at least one card left the deck.
						phase.CheckDeckOut( current_player, target_player );
					}

					// After the shuffle, every deck card gets PosIndex 0..n−1 and PosNum n and is
					// flagged to move to its new spot. The deck counter is then refreshed with the
					// remaining count.
					current_player.Deck.Shuffle();

					var after_cards = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					for ( int i = 0; i < after_cards.Count; i++ )
					{
						after_cards[i].PosIndex = i;
						after_cards[i].PosNum = after_cards.Count;

						after_cards[i].SetState( CardInfo.STATE.MOVE, true );
						after_cards[i].SetState( CardInfo.STATE.CONTROL, false );
					}

					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(true), this.Info.PlayerType );
					
					m_State = STATE.EXEC;
				}
				break;
				case STATE.EXEC: // 実行
				{
					// This waits until no placed card still has MOVE. As each card arrives, its
					// aura effect and sound play once, guarded by m_MoveEnd. With no picks the
					// loop does nothing and the skill ends on this call.
					bool is_move = false;
					for ( int i = 0; i < m_SelectNum; i++ )
					{
						if ( m_SelectCard[i].Info.IsState( CardInfo.STATE.MOVE ) )
						{
							is_move = true;
							continue;
						}

						if ( m_MoveEnd[i] == false )
						{
							EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot() );
              DSM.Play( "SE", "18_cardset" );
							m_MoveEnd[i] = true;
						}
					}
					if ( is_move == false )
					{
						is_end = true;
					}
				}
				break;
			}

			return is_end;
		}

		/// <summary>
		/// 起動メイン：止める
		/// </summary>
		public override void Stop()
		{
			// IsRunning and IsExecute read NONE as idle. Other fields keep their values until a
			// later Start or step overwrites them.
			m_State = STATE.NONE;
		}

		/// <summary>
		/// 起動メイン：リセット
		/// </summary>
		public override void Reset()
		{
			// Only a running skill is stopped and has its readiness cleared; an idle one is left
			// as it is.
			if ( m_State != STATE.NONE )
			{
				Stop();
				SetReady( false );
			}
		}
	}
};
