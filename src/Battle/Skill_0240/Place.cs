//=============================================================================
//	《ヴィエネッタ》総攻撃（専用アッパス型スキル）
//=============================================================================
using System;
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle.Skill_0240
{
	public class Place : DefaultPlace
    {
        /// <summary>
        /// Slots in PlayLogInfo.Param shared by both sides: the yes/no answer, the discarded hand
        /// card's PosIndex, and the PosIndex of the deck card taken, or -1 when none was taken.
        /// </summary>
        public enum SKILL_PARAM_0240{
            SELECT_CONFIRM					= 3,			// 確認した結果
			HAND_INDEX						= 4,			// ドロップに送ったカードのインデックス.
			DECK_INDEX						= 5,			// デッキに入れたカードのインデックス.
		}

        /// <summary>
        /// Passed to AddTargetCharaID to limit which deck cards the selection list offers.
        /// </summary>
        private const string TARGET_NAME = "ウイス";	    // 移動元指定
		/// <summary>
		/// Upper pick count for the deck selection; MinNum is set to 0, so taking nothing is
		/// allowed.
		/// </summary>
		private const int    SELECT_NUM  = 1;			    // 一回の選択数

		private STATE m_State;                              // ステート
		private Player m_CurrentPlayer;                     // キャスト側

		private Card m_SelectCard;							// 選択したカード
		/// <summary>
		/// Time.time when the picked deck card starts moving; DECK_SELECT_FOCUS waits more than 1.0
		/// seconds from this value.
		/// </summary>
		private float m_WaitTime;							// 待つ時間
		private StateInfo m_StateInfo;						// ステート情報

		/// <summary>
		/// Cast to int and stored in Param[SELECT_CONFIRM], so NO is 0 and YES is 1.
		/// </summary>
		private enum SELECT_TYPE
        {
            NO,
            YES,
        }

		public Place( ) : base()
        {
			
		}

		public static SkillBase Create()
        {
			return new Place();
		}

		protected override bool IsSkillExecute()
        {
			if (!IsPlaceSkill (this.StateInfo)) {
				return false;
			}

			// m_CurrentPlayer is only set in Start, so this check needs Start to have run; an
			// empty hand or a hero Color other than "2" blocks the skill.
			if (m_CurrentPlayer.HandCard.Count <= 0) {
				return false;
			}

			if (m_CurrentPlayer.HeroCard.Color != "2") {
				return false;
			}

			return true;
		}
		// エフェクトプレイしていい状態か.
		protected override bool IsPlayEffectState()
        {
			return true;
		}

		// 実行できるかどうか
		public override bool IsExecute( StateInfo state_info , Player current_player , Player target_player ){
			// Unlike IsSkillExecute, only IsPlaceSkill gates readiness here; once PLACE_EXEC is
			// reached, every call returns true until Start moves the state on.
			if( m_State == STATE.NONE ){
				if (!IsPlaceSkill (state_info)) {
					return false;
				}

                m_StateInfo = state_info;
				m_State = STATE.PLACE_EXEC;
				return true;
			} 
			else if( m_State == STATE.PLACE_EXEC )
            {
                return true;
            }

			return false;
		}

		// 開始.
		public override bool Start( Player current_player , Player target_player, PlayLogInfo log )
		{
			// 実行処理へ移行
			m_CurrentPlayer = current_player;

			if( m_State == STATE.PLACE_EXEC ){
				// The side whose ID matches the StateInfo's play player runs the choice UI; the
				// other side waits for its log.
				m_State = m_StateInfo.PlayPlayerID == current_player.Info.ID ? STATE.FADE : STATE.CONNECT_WAITING;

				return true;
			}

			return false;
		}

		// 更新.
		public override bool Update( PhaseBase phase , Player current_player, Player target_player )
		{
			bool result = false;

			switch(m_State)
			{
				// フェード表示
				case STATE.FADE:
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID , false);
					Field.Instance.m_FieldUI.FadeIn( 0.4f );
					this.PlayLogInfo = new PlayLogInfo( this.m_StateInfo );
					this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
					// Hand cards are raised to the BattleTop layer during the fade; DECK_IN and
					// the cancel fade callback later return them to Default.
					for( int i = 0 ; i < current_player.HandCard.Count ; i ++ ){
						current_player.HandCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
					}

					m_State = STATE.CONFIRM;
					break;

				// 確認.
				case STATE.CONFIRM:

					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Skill_Confirm" ) );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
					Field.Instance.m_FieldUI.SetConfirmButtonActive( true );

					//チェスクロック稼働開始
					if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()){
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}

					// CONFIRM_WAIT has no Update case, so the skill idles until one of these
					// callbacks runs: blue moves to SELECT_IN and red moves to CANCEL, and each
					// stops the chess clock first.
					Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(
						delegate()
						{
                            //チェスクロック停止
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

							m_State = STATE.SELECT_IN;
						}
					);
					Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(
						delegate()
						{
                            //チェスクロック停止
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

							m_State = STATE.CANCEL;
						}
					);
					m_State = STATE.CONFIRM_WAIT;
					break;

				// 確認終了.
				case STATE.SELECT_IN:

					// The answer is stored now; the hand and deck indexes are filled in later, in
					// DECIDE and after the deck selection.
					this.PlayLogInfo.Param[ (int)SKILL_PARAM_0240.SELECT_CONFIRM ] = (int)SELECT_TYPE.YES;

					Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Drop" ) );
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE , false );
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID , false );
					m_State = STATE.SELECT;
					break;

				// 消す手札を選んでもらう
				case STATE.SELECT:
					//チェスクロック稼働開始
					if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()){
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}
					//選択
					TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo( 0 );
					TouchScreen.TouchState touch_state = touch_info.state;
					switch( touch_state ){
					// Only a finished touch counts. A touched hand card, matched by UID, becomes
					// the selection; touching the selected card again clears it, and touching
					// another card moves the frame to that card.
					case TouchScreen.TouchState.Ended:
						Card touch_card = this.GetTouchCard( touch_info.pos );
						if( touch_card != null){
							for( int i = 0 ; i < current_player.HandCard.Count ; i ++ ){
								if( touch_card.Info.UID == current_player.HandCard[ i ].UID ){
									if( m_SelectCard == null || m_SelectCard.Info.UID != touch_card.Info.UID ){
										if( m_SelectCard != null ){
											SetSelectFrame( false , m_SelectCard , 0 );
										}
										m_SelectCard = touch_card;
										SetSelectFrame( true , m_SelectCard , 0 );
									}
									else{
										SetSelectFrame( false , m_SelectCard , 0 );
										m_SelectCard = null;
									}
									break;
								}
							}
						}
						//消す手札を決める
						if (m_SelectCard != null) {
							// The next button is offered as DECIDE only while a card is selected.
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE , false);
						} else {
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID , false);
						}
						break;
					}
					// Proceeds only when the next button was clicked with a card still selected.
					if( Field.Instance.m_IsNextClick && m_SelectCard != null && m_State == STATE.SELECT ){

                        //チェスクロック停止
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						m_State = STATE.DECIDE;
					}
					break;

				// 手札を決定した.
				case STATE.DECIDE:

					// PosIndex is logged before it is overwritten with the drop count, so the
					// other side receives the card's hand slot.
					this.PlayLogInfo.Param[ (int)SKILL_PARAM_0240.HAND_INDEX ] = m_SelectCard.Info.PosIndex;

					m_SelectCard.Info.Position = CardInfo.POSITION.DROP;
					// The new drop slot is the current drop count; for example, 4 cards in the
					// drop gives PosIndex 4, the end of the pile.
					m_SelectCard.Info.PosIndex = current_player.DropCard.Count;
					m_SelectCard.Info.SetState( CardInfo.STATE.CONTROL , false );
					m_SelectCard.Info.SetState( CardInfo.STATE.MOVE , true );
					SetSelectFrame( false , m_SelectCard , 0);

					// The selected card is still in HandCard, so only cards still in HAND are
					// renumbered, and PosNum is Count - 1. With 5 cards and the third discarded,
					// the others get 0 to 3 and PosNum 4.
					int select_card = 0;
					for( int i = 0 ; i < current_player.HandCard.Count ; i ++ ){
						if( current_player.HandCard[ i ].Position == CardInfo.POSITION.HAND ){
							current_player.HandCard[ i ].PosIndex = select_card ++;
							current_player.HandCard[ i ].PosNum = ( current_player.HandCard.Count - 1 );
							current_player.HandCard[ i ].SetState( CardInfo.STATE.CONTROL , false );
							current_player.HandCard[ i ].SetState( CardInfo.STATE.MOVE , true );
						}
					}

					m_State = STATE.DECK_IN;
					break;

				// カードをドロップに送る処理.
				case STATE.DECK_IN:
					// Waits for the discarded card to stop moving before the hand and drop lists
					// are changed.
					if( !m_SelectCard.Info.IsState( CardInfo.STATE.MOVE ) ){

						for( int i = 0 ; i < current_player.HandCard.Count ; i ++ ){
							current_player.HandCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
						}
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );

						// 手札を捨てる.
						int start_pos = current_player.AppendList(current_player.DropCard, current_player.HandCard, CardInfo.POSITION.DROP );
						current_player.TrimList(current_player.HandCard, CardInfo.POSITION.HAND);

						// カードを選択する.
						Field.Instance.m_SelectCardListFlow.TypeClear();
						// Sets the deck selection up as a count-bounded, character-targeted pick
						// of 0 to SELECT_NUM cards from the deck.
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_CHARA );
						Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.MinNum = 0;
						Field.Instance.m_SelectCardListFlow.AddTargetCharaID( TARGET_NAME );
						Field.Instance.m_SelectCardListFlow.In( phase, current_player , Info.PlayerType , CardInfo.POSITION.DECK ,null );

						Field.Instance.DropParamUpdate( current_player.DropCard.Count , Info.PlayerType );

						Field.Instance.m_FieldUI.FadeOut();
						m_State = STATE.DECK_SELECT;
					}
					break;

				// カード選択を行う.
				case STATE.DECK_SELECT:

					//チェスクロック稼働開始
					if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()){
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}

					// 選択が終了した.
					if( Field.Instance.m_SelectCardListFlow.Update() ){

                        //チェスクロック停止
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						// The callback passed to Out decides the next state; DECK_SELECT_OUT has
						// no Update case and only holds the skill until then.
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

						Field.Instance.m_SelectCardListFlow.Out(
							delegate()
							{
								Card selected_card = Field.Instance.m_SelectCardListFlow.GetSelectCard( 0 );
								if( selected_card != null ){

									m_SelectCard = selected_card;

									m_SelectCard.Info.SetState( CardInfo.STATE.CONTROL , true );
									m_SelectCard.Info.Position = CardInfo.POSITION.HAND;
									m_SelectCard.SetMoveTween( 
										new Vector3( 0 , 0 , -300 ) , 
										0.5f ,
										0 ,
										false ,
										null //カードプレイ者に表示は不要。
									);
									m_SelectCard.SetRotateTween( 
										new Vector3( 0 , 0 , 0 ) , 
										0.5f ,
										0 ,
										false ,
										null //カードプレイ者に表示は不要。
									);
									m_SelectCard.SetScaleTween( 
										new Vector3( 1 , 1 , 1 ) , 
										0.5f 
									);
									m_WaitTime = Time.time;
									// Only Position changed above, so PosIndex still holds the
									// card's deck slot, which is the value the other side replays.
									this.PlayLogInfo.Param[ (int)SKILL_PARAM_0240.DECK_INDEX ] = m_SelectCard.Info.PosIndex;

									
									PlayLog.Instance.AddLog( this.PlayLogInfo );

									// Taking a card leaves fewer cards in the deck, so a deck-out
									// check runs before the focus wait.
									phase.CheckDeckOut( current_player , target_player);

									m_State = STATE.DECK_SELECT_FOCUS;

								}
								else{

									// -1 tells the other side that nothing was taken; the hand,
									// already without the discarded card, is renumbered 0 to Count
									// - 1 with PosNum set to Count.
									this.PlayLogInfo.Param[ (int)SKILL_PARAM_0240.DECK_INDEX ] = -1;
									PlayLog.Instance.AddLog( this.PlayLogInfo );

									// 取らなかったらデッキをシャッフル＆置いた手札を手札に戻す.
									for(int i = 0 ; i < current_player.HandCard.Count ; i ++ ){
										current_player.HandCard[ i ].PosIndex = i;
										current_player.HandCard[ i ].PosNum = current_player.HandCard.Count;
										current_player.HandCard[ i ].SetState( CardInfo.STATE.CONTROL , false );
										current_player.HandCard[ i ].SetState( CardInfo.STATE.MOVE , true );
									}

									m_State = STATE.END;
								}

								// デッキ選択のカードを動かす.
								List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
								// Both branches renumber the cards still in the deck, so the gap
								// left by a taken card closes, and then refresh the deck counter.
								for(int i = 0 ;i < deck_list.Count ; i ++ ){
									deck_list[i].PosIndex = i;
									deck_list[i].PosNum = deck_list.Count;
									deck_list[i].SetState( CardInfo.STATE.MOVE , true );
									deck_list[i].SetState( CardInfo.STATE.CONTROL , false );
								}


								Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum( true ) , Info.PlayerType );
							}
						);

						m_State = STATE.DECK_SELECT_OUT;
					}
					break;

				case STATE.CONNECT_WAITING:
					if (!Setting.Instance.m_IsPvp) {
						PlayLogInfo ai_log = new PlayLogInfo (this.m_StateInfo.Clone ());
						ai_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						ai_log.LogType = PlayLogInfo.TYPE.SKILL;	
						// Outside PvP the opponent's answer is produced locally as NO, so the AI
						// never discards or searches; GetLog below reads this log back.
						ai_log.Param[ (int)SKILL_PARAM_0240.SELECT_CONFIRM ] = (int)SELECT_TYPE.NO;
						PlayLog.Instance.AddLog (ai_log);
					}

					//対戦時必要処理
					//チェスクロック稼働開始
					if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()){
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}

					PlayLogInfo log = PlayLog.Instance.GetLog();
					if( log != null ){
						//チェスクロック停止
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						if( log.LogType == PlayLogInfo.TYPE.SKILL ){
							this.PlayLogInfo = log;

							int hand_index = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0240.HAND_INDEX ];
							// The discard is replayed only for a YES answer with a hand index
							// inside the current hand; any other skill log goes straight to EXEC
							// without the shuffle in END.
							if( this.PlayLogInfo.Param[ (int)SKILL_PARAM_0240.SELECT_CONFIRM ] == (int)SELECT_TYPE.YES &&
								hand_index >= 0 && hand_index < current_player.HandCard.Count ){

								current_player.HandCard[hand_index].Position = CardInfo.POSITION.DROP;
								current_player.HandCard[hand_index].PosIndex = current_player.DropCard.Count;
								current_player.HandCard[hand_index].SetState(CardInfo.STATE.CONTROL , false);
								current_player.HandCard[hand_index].SetState(CardInfo.STATE.MOVE, true);

								m_State = STATE.CONNECT_MOVE;
							}
							else{
								m_State = STATE.EXEC;
							}
						}
						else{
							// Logs of other types go to the phase, and the state stays so polling
							// continues.
							phase.CommonPlayLogSetting( log );
						}
					}
					break;

				case STATE.CONNECT_MOVE:
					// hand_index was range-checked in CONNECT_WAITING before this state was
					// entered.
					int hand_index_connect = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0240.HAND_INDEX ];
					if( !current_player.HandCard[ hand_index_connect ].IsState( CardInfo.STATE.MOVE ) ){

						int connect_start_pos = current_player.AppendList(current_player.DropCard, current_player.HandCard, CardInfo.POSITION.DROP );
						current_player.TrimList(current_player.HandCard, CardInfo.POSITION.HAND);

						Field.Instance.DropParamUpdate( current_player.DropCard.Count , Info.PlayerType );

						int deck_index = this.PlayLogInfo.Param[ (int)SKILL_PARAM_0240.DECK_INDEX ];
						List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);

						// Mirrors the local callback: a valid deck index lifts that card toward
						// the hand, while anything else, including -1, renumbers the hand and
						// ends.
						if( deck_index >= 0 && deck_index < deck_list.Count ){

							m_SelectCard = deck_list[deck_index].Card;

							m_SelectCard.Info.SetState( CardInfo.STATE.CONTROL , true );
							m_SelectCard.Info.Position = CardInfo.POSITION.HAND;
							m_SelectCard.SetMoveTween( 
								new Vector3( 0 , 0 , -300 ) , 
								0.5f ,
								0 ,
								false ,
								null //カードプレイ者に表示は不要。
							);
							m_SelectCard.SetRotateTween( 
								new Vector3( 0 , 0 , 0 ) , 
								0.5f ,
								0 ,
								false ,
								null //カードプレイ者に表示は不要。
							);
							m_SelectCard.SetScaleTween( 
								new Vector3( 1 , 1 , 1 ) , 
								0.5f 
							);
							m_WaitTime = Time.time;

							phase.CheckDeckOut( current_player , target_player);

							m_State = STATE.DECK_SELECT_FOCUS;
						}
						else{
							// 取らなかったらデッキをシャッフル＆置いた手札を手札に戻す.
							for(int i = 0 ; i < current_player.HandCard.Count ; i ++ ){
								current_player.HandCard[ i ].PosIndex = i;
								current_player.HandCard[ i ].PosNum = current_player.HandCard.Count;
								current_player.HandCard[ i ].SetState( CardInfo.STATE.CONTROL , false );
								current_player.HandCard[ i ].SetState( CardInfo.STATE.MOVE , true );
							}

							m_State = STATE.END;
						}

						// デッキ選択のカードを動かす.
						List<CardInfo> deck_list_get = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
						for(int i = 0 ; i < deck_list_get.Count ; i ++ ){
							deck_list_get[i].PosIndex = i;
							deck_list_get[i].PosNum = deck_list_get.Count;
							deck_list_get[i].SetState( CardInfo.STATE.MOVE , true );
							deck_list_get[i].SetState( CardInfo.STATE.CONTROL , false );
						}


						Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum( true ) , Info.PlayerType );

					}
					break;

				// デッキ画面を見せられるグルグル.
				case STATE.DECK_SELECT_FOCUS:
					// Holds the lifted card on screen for just over a second; a card lifted at
					// 10.0 joins the hand on the first frame after 11.0.
					if( Time.time - m_WaitTime > 1.0f ){

						m_SelectCard.Info.Position = CardInfo.POSITION.HAND;
						m_SelectCard.Info.SetState( CardInfo.STATE.CONTROL , false );
						m_SelectCard.Info.SetState( CardInfo.STATE.MOVE , true );
						// Every hand card is flagged MOVE so that all of them animate into the new
						// layout that includes the added card.
						current_player.AppendList(current_player.HandCard , m_SelectCard.Info);

						for(int i = 0;i < current_player.HandCard.Count ; i ++ ){
							current_player.HandCard[ i ].SetState( CardInfo.STATE.CONTROL , false );
							current_player.HandCard[ i ].SetState( CardInfo.STATE.MOVE , true );
						}

						m_State = STATE.END;
					}
					break;
				
				case STATE.END:
					// END waits for the selected card and the deck cards to finish moving, then
					// shuffles the deck whether or not a card was taken.
					if (m_SelectCard != null && m_SelectCard.Info.IsState (CardInfo.STATE.MOVE)) {
						break;
					}

					if (IsDeckMove (current_player)) {
						break;
					}

					current_player.Deck.Shuffle();
					m_SelectCard = null;

					m_State = STATE.EXEC;
					break;
				
				// キャンセル.
				case STATE.CANCEL:

					Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					// The fade-out callback restores the hand layers and sets EXEC; CANCEL_WAIT
					// has no Update case and holds the skill until then.
					Field.Instance.m_FieldUI.FadeOut( 
						delegate()
						{
							for( int i = 0 ; i < current_player.HandCard.Count ; i ++ ){
								current_player.HandCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
							}

							m_State = STATE.EXEC;
						},
						0.5f
					);

					// The NO answer is logged so that the waiting side ends in EXEC through its
					// CONNECT_WAITING check.
					this.PlayLogInfo.Param[ (int)SKILL_PARAM_0240.SELECT_CONFIRM ] = (int)SELECT_TYPE.NO;
					PlayLog.Instance.AddLog( this.PlayLogInfo );

					m_State = STATE.CANCEL_WAIT;
					break;

				// 実行
				case STATE.EXEC:
					// Returns true on every call while in EXEC, until Stop resets the state.
					m_SelectCard = null;
					result = true;
					break;
			}

			return result;
		}

		// 停止.
		public override void Stop()
		{
			m_State = STATE.NONE;
			return;
		}

		public override void Reset()
		{
			Stop();
		}
		public override void AlreadyDone()
		{
			// Skips the whole flow, so the next Update reports completion.
			m_State = STATE.EXEC;
		}

		//--------------------------
		// 独自
		//--------------------------

		private enum STATE
		{
			NONE,								// なし

			PLACE,								// 配置
			PLACE_EXEC,							// 配置実行

			FADE,								// フェードインして処理する.
			CONFIRM,							// 確認
			CONFIRM_WAIT,						// 確認中
			SELECT_IN,							// 選択ステート.

			SELECT,								// 選択
			DETAIL,								// 詳細
			DECIDE,								// 決定
			DECK_IN,							// デッキをめくって捨てる.

			DECK_SELECT,						// デッキから選択
			DECK_SELECT_OUT,					// 選択終了
			DECK_SELECT_FOCUS,					// 宙に浮いてるのを手札に追加
			END,								// 終了

			CONNECT_WAITING,					// 相手の行動を待つ.
			CONNECT_MOVE,						// 相手の行動終了を待つ.
			CANCEL,								// キャンセル.	
			CANCEL_WAIT,						// キャンセル待ち.
			EXEC								// 実行
		}
	}
}
