/*
 * Runs an activated main-phase skill as a state machine that Update moves forward one step per
 * call. The skill puts this card from the character area into the drop, then draws one card
 * through LifeDrawToHand. When the hero card's Color is "3", it lets the owner pick up to one card
 * matching TARGET_SYS_ID from the deck, places that card on the board and shuffles the deck. Start
 * arms the machine at OWN_DROP_IN, Stop returns it to NONE, and Update returns true only when EXEC
 * finds every placed card finished moving. The local player's choices go into PlayLogInfo.Param
 * and the other side reads the same slots back. Picks that would push the board past
 * CHARA_PLACE_MAX first send board cards to the drop through BattleToDrop.
 */
namespace Battle.Skill_0283
{
	/// <summary>
	///     起動メイン
	///     自分の《デジモン4》にいるこのデジモンをトラッシュに置く、デジタマ回復を使いカードを1枚引き、自分のデッキの上から《デジモン4》があれば1枚選択し、自分のバトル状態にして、残りのデッキをシャッフルする。
	/// </summary>
	public class Activated : SkillBase
	{
		/// <summary> スキルパラメータ </summary>
		public enum SKILL_PARAM_0283
		{
			/// <summary>
			/// These are slots in PlayLogInfo.Param for this skill's choices. SELECT_ENERGY_INDEX
			/// is only ever set to -1 here, when the log is sent early in OWN_DROP.
			/// </summary>
			SELECT_ENERGY_INDEX = 3, // 選択したエネルギーのカードインデックス
			SELECT_DECK_NUM = 4, // デッキから選択した枚数
			SELECT_DECK_INDEX = 5, // デッキから選択したカードのインデックス配列
			/// <summary>
			/// This count is filled before any drop happens, in the DECK_SELECT callback. The
			/// indices after it are filled one per drop in BATTLE_DROP.
			/// </summary>
			SELECT_DROP_NUM = 6, // バトル化でトラッシュに置くカードの枚数
			SELECT_DROP_INDEX = 7, // バトル化でトラッシュに置くカードのインデックス配列
		};

	  /// <summary> スキル内部ステート </summary>
    private enum STATE
    {
      /// <summary>
      /// NONE means idle. DECK_SELECT_OUT has no case in Update, so the machine rests there until
      /// the Out callback sets BATTLE_DROP_CHECK.
      /// </summary>
      NONE = 0,           // 無し
			OWN_DROP_IN,        // 自分のドロップ開始
			OWN_DROP,           // 自分のドロップ終了
			LIFE_DROW,          // ライフドロー
			/// <summary>
			/// CONNECT_DECK_MOVE runs only when the log is not the local player's, replaying the
			/// logged deck picks instead of showing the list.
			/// </summary>
			CONNECT_DECK_MOVE,  // デッキからの移動を待つ
      DECK_SELECT,        // デッキから選択
			DECK_SELECT_OUT,		// デッキから選択終了
			BATTLE_DROP_CHECK,	// バトル化したカードをトラッシュに置く チェック
			BATTLE_DROP,				// バトル化したカードをトラッシュに置く
			DECK_MOVE,					// カードの移動
			EXEC,               // 実行
		};

		/// <summary> 自分のネフェルティモンのシステムID </summary>
		private const string TARGET_SYS_ID = "284";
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
		/// <summary> ライフドローフロー </summary>
		private LifeDrawToHand m_LifeDrowToHand = new LifeDrawToHand();
    /// ドロップフロー
    private BattleToDrop m_BattleToDrop = new BattleToDrop();

    /// <summary>
    /// 起動メインスキル作成
    /// </summary>
    /// <returns></returns>
    public static SkillBase Create()
		{
			// Each call returns a new instance, so the state, arrays and flows belong to that
			// instance alone.
			return new Skill_0283.Activated();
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
			// this card in the character area. No energy count is checked.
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
			// Only an idle skill starts. Starting clears the per-card effect flags, stores the log
			// that later steps read and write, drops readiness and enters OWN_DROP_IN. Calling
			// Start while running stops the machine and returns false.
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
					// After this card's drop flow finishes, the local side fills every slot with
					// empty values and sends the log early, but only when exactly one life card
					// remains. In every case a one-card life draw then starts.
					if ( m_ThisDrop.UpdateFlow( this.Info, current_player ) )
					{
						// ログ上では、ここでライフ・デジメンタルドロップ分のログを流する
						if ( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) && current_player.LifeCard.Count == 1 )
						{
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_ENERGY_INDEX ] = -1;
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DECK_NUM ] = 0;
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DECK_INDEX ] = -1;
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DROP_NUM ] = 0;
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DROP_INDEX ] = -1;

							// ありえないのでここでログ送信
							PlayLog.Instance.AddLog( this.PlayLogInfo );
						}

						m_LifeDrowToHand.StartFlow( 1 );
						m_State = STATE.LIFE_DROW;
					}
				}
				break;
				case STATE.LIFE_DROW: // ライフドロー
				{
					// Once the draw flow finishes, the deck search runs only when the hero card's
					// Color equals "3". The local player gets a deck list allowing 0 to SELECT_NUM
					// picks, filtered to TARGET_SYS_ID; the other side replays from the log.
					if ( m_LifeDrowToHand.UpdateFlow( phase, current_player, target_player ) )
					{
	          if ( current_player.HeroCard.Color == "3" )
						{
							if ( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
							{
			          Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
			          Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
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
								// With no search, the local side writes an empty selection and
								// sends the log here. This is needed because the path goes
								// straight to EXEC and never reaches the send in DECK_MOVE.
								this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DECK_NUM ] = 0;
								this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DECK_INDEX ] = -1;
								this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DROP_NUM ] = 0;
								this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DROP_INDEX ] = -1;

								// ありえないのでここでログ送信
								PlayLog.Instance.AddLog( this.PlayLogInfo );
							}
							
							m_State = STATE.EXEC;
						}
					}
				}
				break;
				case STATE.DECK_SELECT: // 選択
				{
        	// The owner's chess clock is started if it is stopped while the deck list is open, and
        	// it is stopped once the choice is made.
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
							// The callback resets the slots to their empty values before writing
							// the real picks and their deck PosIndex values.
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DECK_NUM ] = 0;
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DECK_INDEX ] = -1;
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DROP_NUM ] = 0;
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DROP_INDEX ] = -1;

							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DECK_NUM ] = m_SelectNum;
							for ( int i = 0; i < m_SelectNum; i++ )
							{
								this.m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
								this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DECK_INDEX + i ] = this.m_SelectCard[i].Info.PosIndex;
							}

              // この次のログを先に出しておく
              if ( ( m_SelectNum + current_player.CharacterCard.Count ) > Defines.CHARA_PLACE_MAX )
              {
								// This is the number of board cards that must go. Example: one
								// pick with the board at CHARA_PLACE_MAX gives 1 + CHARA_PLACE_MAX
								// − CHARA_PLACE_MAX = 1.
								this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DROP_NUM ] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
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
					int select_num = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DECK_NUM ];
					// Only logged indices in range of the current deck list are kept. A logged
					// index of -1 leaves m_SelectNum at 0, so nothing is placed.
					m_SelectNum = 0;
					var cards = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					for ( int i = 0; i < select_num && i < m_SelectCard.Length; i++ )
					{
						var index = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DECK_INDEX + i ];
						if ( index < 0 || index >= cards.Count )
						{
							continue;
						}
						m_SelectCard[ m_SelectNum ] = cards[ index ].Card;
						m_SelectNum++;
					}

					// 選択したカードのインデックス
					for ( int i = 0; i < this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DROP_NUM ] && i < m_DropIndex.Length; i++ )
					{
						// This copies up to m_DropIndex.Length logged board slots, one of which is
						// used on each pass of BATTLE_DROP_CHECK.
						m_DropIndex[ i ] = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DROP_INDEX + i ];
					}

					m_DropCnt = 0;
					m_State = STATE.BATTLE_DROP_CHECK;
				}
				break;
				case STATE.BATTLE_DROP_CHECK: // 選択したカードをトラッシュに
				{
					// This state loops with BATTLE_DROP until picks plus board count fit within
					// CHARA_PLACE_MAX. The local player chooses each card; the other side uses the
					// logged slot for this pass, or 0 once m_DropCnt is past the array.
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
					if ( m_BattleToDrop.UpdateFlow( this.Info, current_player ) )
					{
						if ( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
						{
							// The local side records which board slot this drop removed, so the
							// other side can replay the same drop.
							this.PlayLogInfo.Param[ (int)SKILL_PARAM_0283.SELECT_DROP_INDEX + m_DropCnt ] = m_BattleToDrop.m_DropIndex;
						}

						m_DropCnt++;
						m_State = STATE.BATTLE_DROP_CHECK;
					}
				}
				break;
				case STATE.DECK_MOVE: // カードの移動
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					// The log is sent from the local side here, after every drop index is known
					// and before the cards move.
					if ( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
					{
						PlayLog.Instance.AddLog( this.PlayLogInfo );
					}

					// Each pick is appended to the end of the character area with a delay of 0.5
					// times its position. Example: with 3 cards on the board and one pick,
					// PosIndex is 3 and PosNum is 4.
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

					// After the shuffle, deck cards are renumbered 0..n−1 with PosNum n and
					// flagged to move. The deck counter is then refreshed.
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
					// This waits until no placed card still has MOVE, playing each card's aura
					// effect and sound once, guarded by m_MoveEnd. With no picks it ends on this
					// call.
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
			// IsRunning and IsExecute read NONE as idle.
			m_State = STATE.NONE;
		}

		/// <summary>
		/// 起動メイン：リセット
		/// </summary>
		public override void Reset()
		{
			// Only a running skill is stopped and has its readiness cleared.
			if ( m_State != STATE.NONE )
			{
				Stop();
				SetReady( false );
			}
		}
	}
};
