/*
 * Extra skill in two stages. First, one character matching TARGET_CHARA_ID on either player's side
 * is broken through BothCharaToBreak. Then the active player picks the drop pile or the deck and
 * may put up to one card whose ID is TARGET_SYS_ID into battle. IsExecute allows activation in
 * battle or defense on the right turn, from hand or extra, and only if such a character exists on
 * either side. The acting side fills one PlayLogInfo with the broken player, character index, area
 * and selection, and sends it at the end. The other side waits in CONNECT_WAITING and replays
 * every stage from that log.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0689
{
	public class ExtraActivated : SkillBase
	{
		protected enum STATE
		{
			NONE = 0,
			IN,
			BATTLE_TO_ENERGY,
			SELECT_AREA,
			SEARCH_IN,
			SELECT_TO_BATTLE,
			CONNECT_WAITING,
			END,
		}
		
		/// <summary>
		/// A single break flow covers both players; replay writes m_BreakPlayer and
		/// m_SelectCharaIndex into it before StartFlow.
		/// </summary>
		protected BothCharaToBreak m_BothCharaToBreak = new BothCharaToBreak();
		protected DropToBattle m_DropToBattle = new DropToBattle();
		protected DeckToBattle m_DeckToBattle = new DeckToBattle();
		
		protected enum TARGET_AREA
		{
			DROP,
			DECK,
		}

		private STATE m_State = STATE.NONE;
		private TARGET_AREA m_TargetArea;
		/// <summary>
		/// Points at m_DropToBattle or m_DeckToBattle after SEARCH_IN.
		/// </summary>
		private SelectCardToBattlePlace m_SelectFlow;
		private readonly string TARGET_CHARA_ID = "孫悟飯";
		private readonly string TARGET_SYS_ID = "678";

		private const int	SELECT_TO_ENERGY_NUM	= 1;
		private const int	SELECT_NUM				= 1;
		
		/// <summary>
		/// Encodes which side's character was broken, relative to the acting player.
		/// </summary>
		public enum SELECT_PLAYER
		{
			CURRENT	= 0,
			TARGET	,
		}

		/// <summary>
		/// Param slots starting at 3: player 3, character index 4, area 5, selection count 6,
		/// selection indices from 7, drop count 8, drop indices from 9. Example: breaking the
		/// opponent's character at index 1 and choosing the deck writes 1 to slot 3, 1 to slot 4
		/// and 1 (DECK) to slot 5.
		/// </summary>
		public enum SKILL_PARAM_0689
		{
			SELECT_PLAYER		= 3,
			SELECT_CHARACTER_INDEX	,
			SELECT_AREA				,	
			SELECT_NUM				,	
			SELECT_INDEX			,	
			SELECT_DROP_NUM			,	
			SELECT_DROP_INDEX		,	
		}

		public static SkillBase Create()
		{
			ExtraActivated entity = new ExtraActivated();
			return entity;
		}
		
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.EXTRA;
		}
		
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );
		}

		public override bool IsPlayEffect()
		{
			return true;
		}

		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )
			{
				return true;
			}
			return false;
		}
		
		//====================================================================================
		//
		//	スキル発動条件判定
		//
		//------------------------------------------------------------------------------------
		//	aState_info		状態情報
		//	aCurrent_player	状態情報
		//	aTarget_player	状態情報
		//====================================================================================
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Only the idle state can become ready; while running, IsExecute reports not ready.
			if( m_State == STATE.NONE )
			{
				if( IsEnableSkill( current_player, target_player ) == false ) return SetReady(false);				
				// バトル～エンドターンフェイズ時に発動できる（ジャンプ可？）
				if( ( state_info.Phase != StateInfo.PHASE.BATTLE )
					&& ( state_info.Phase != StateInfo.PHASE.DEFENSE ) ) return SetReady(false);
				
				// 発動するのは自分のターン中のみ(詳細は別途確認)
				if( state_info.Phase != StateInfo.PHASE.DEFENSE )
				{
					// Outside DEFENSE the current player must own the turn; in DEFENSE the turn
					// must belong to target_player.
					if (IsCurrentTurn(state_info, current_player) == false) return SetReady(false);
				}
				else
				{
					if (IsCurrentTurn(state_info, target_player) == false) return SetReady(false);
				}
				// テキストはないが特殊効果カードなので、場所が特定エリアでないかもチェック済み
				if( Info.Position != CardInfo.POSITION.HAND
					&&	Info.Position != CardInfo.POSITION.EXTRA)
				{
					return SetReady(false);
				}

				// At least one character matching TARGET_CHARA_ID must exist on either side, so
				// the break stage has a candidate.
				bool is_exist_to_energy_card = IsExistToEnergyCard(current_player) || IsExistToEnergyCard(target_player);
				if( is_exist_to_energy_card == false )
				{
					return SetReady(false);
				}

				return SetReady(true);
			}
			return SetReady(false);
		}
		
		//====================================================================================
		//
		//	スキル開始時処理
		//
		//------------------------------------------------------------------------------------
		//	aCurrent_player	自プレイヤー	
		//	aTarget_player	プレイヤー
		//====================================================================================
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Start is accepted only from NONE and clears readiness; calling it while running
			// stops the skill instead.
			if( m_State == STATE.NONE )
			{
				PlayLogInfo = log;

				SetReady(false);
				m_State = STATE.IN;
				return true;
			}
			Stop();
			return false;
		}
		
		//====================================================================================
		//	毎フレームの処理
		//
		//------------------------------------------------------------------------------------
		//	aPahse			フェーズ
		//	aCurrent_player	自プレイヤー	
		//	aTarget_player	プレイヤー
		//====================================================================================
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool end_flag = false;

			switch( m_State )
			{
				case STATE.IN:
				{
					int deck_drop_num = current_player.DropCard.Count;
					// Only the active turn player runs the break selection live; the other side
					// waits for the log.
					bool is_active = IsActiveTurnPlayer( StateInfo, current_player );
					if( is_active == true )
					{
						// 選択データを登録
						PlayLogInfo = new PlayLogInfo( StateInfo );
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

						Field.Instance.m_FieldUI.FadeIn( 0.4f );
						
						// Highlights candidates on both sides before the break flow starts.
						SetDimCard( current_player );
						SetDimCard( target_player );

						// true marks a live selection and the count is SELECT_TO_ENERGY_NUM (1);
						// the replay path passes false instead.
						m_BothCharaToBreak.StartFlow( true, SELECT_TO_ENERGY_NUM, false, StateInfo.IsBattleChange, -1 );		// キャラを1体ブレイクするフロー

						#region [NSGUI]
						// The hand scroll list is closed while the player picks on the field.
						Field.Instance.m_HandScrollList.End();
						#endregion

						m_State = STATE.BATTLE_TO_ENERGY;
					}
					else
					{
						// 接続待ち
						m_State = STATE.CONNECT_WAITING;
					}
				}
					break;
				case STATE.BATTLE_TO_ENERGY:
					// When the break finishes, both sides' character cards return to the Default
					// layer before the area choice.
					if( m_BothCharaToBreak.UpdateFlow( Card.Info, current_player, target_player ) == true )
					{
						SetLayerDefault( current_player );
						SetLayerDefault( target_player );

						bool is_active = IsActiveTurnPlayer( StateInfo, current_player );
						if( is_active == true )
						{
							// The live side records whose character it broke: 0 if the break
							// player's ID equals the current player's, otherwise 1.
							PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_PLAYER] = ( m_BothCharaToBreak.m_BreakPlayer.Info.ID == current_player.Info.ID)
																							? (int)SELECT_PLAYER.CURRENT
																							: (int)SELECT_PLAYER.TARGET;
							// Only the first index is stored because exactly one character is
							// broken.
							PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_CHARACTER_INDEX] = m_BothCharaToBreak.m_SelectCharaIndex[0];
						}

						// 選択権のあるプレイヤーが変わるので
						if( is_active == true )
						{
							int deck_drop_num = current_player.DropCard.Count;
							// With an empty drop pile the deck is chosen without showing the
							// window.
							if( deck_drop_num > 0 )
							{
								Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
								Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Which_Area" ) );

								if( ChessClock.Instance.IsStop() )
								{
									ChessClock.Instance.CountStart( Info.PlayerType );
								}

								// These callbacks fire later from the UI. SELECT_AREA has no case
								// in Update, so Update returns false until a button is pressed.
								Field.Instance.m_FieldUI.SetSelectButtonLCallBack( () =>
								{
									// 選択した際のコールバック
									ChessClock.Instance.StopTime();
									m_TargetArea = TARGET_AREA.DROP;
									PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_AREA] = (int)m_TargetArea;

									m_State = STATE.SEARCH_IN;
								} );
								Field.Instance.m_FieldUI.SetSelectButtonRCallBack( () =>
								{
									// 選択した際のコールバック
									ChessClock.Instance.StopTime();
									m_TargetArea = TARGET_AREA.DECK;
									PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_AREA] = (int)m_TargetArea;

									m_State = STATE.SEARCH_IN;
								} );

								Field.Instance.m_FieldUI.SetSelectButtonActive( true, StringTable.Instance.GetText( "Battle_Confirm_Area_Drop" ), StringTable.Instance.GetText( "Battle_Confirm_Area_Deck" ) );

								m_State = STATE.SELECT_AREA;
							}
							else
							{
								m_TargetArea = TARGET_AREA.DECK;
								PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_AREA] = (int)m_TargetArea;
								m_State = STATE.SEARCH_IN;
							}

						}
						else
						{
							// Replay side: the area comes from the log received in
							// CONNECT_WAITING, which the acting side filled before sending.
							m_TargetArea = (TARGET_AREA)PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_AREA];
							m_State = STATE.SEARCH_IN;
						}
					}
					break;
				case STATE.SEARCH_IN:
					// Closes the area window on every path, including the automatic deck choice.
					Field.Instance.m_FieldUI.SetSelectButtonActive( false );
					Field.Instance.m_FieldUI.FadeOut( null );
					
					bool is_play = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					switch( m_TargetArea )
					{
						case TARGET_AREA.DROP:
							m_SelectFlow = m_DropToBattle;
							break;
						case TARGET_AREA.DECK:
							m_SelectFlow = m_DeckToBattle;
							break;
					}
					// TypeClear resets the reused flow before new selection types are set.
					m_SelectFlow.TypeClear();
					
					if( is_play == true )
					{
						// 自分の操作ならデータ生成
						// コマンドタイプ固定
						m_SelectFlow.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
						m_SelectFlow.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_ID );
						
						// Live selection allows 0 to SELECT_NUM (1) cards with ID TARGET_SYS_ID,
						// so picking nothing is valid.
						m_SelectFlow.SelectCardListFlow.MinNum = 0;
						m_SelectFlow.SelectCardListFlow.MaxNum = SELECT_NUM;
						m_SelectFlow.SelectCardListFlow.AddTargetID( TARGET_SYS_ID );
					}
					else
					{
						// 他人の操作の再生ならデータ参照
						int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_NUM];
						m_SelectFlow.m_SelectNum = select_num;
						for( int i = 0; i < select_num; i++ )
						{
							int index = PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_INDEX + i];
							m_SelectFlow.AddSelectIndex( index );
						}
						
						int drop_num = PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_DROP_NUM];
						for( int i = 0; i < drop_num; i++ )
						{
							int index = PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_DROP_INDEX + i];
							m_SelectFlow.AddDropIndex( index );
						}
					}
					
					m_SelectFlow.StartFlow( is_play, current_player, target_player );

					m_State = STATE.SELECT_TO_BATTLE;
					break;

				case STATE.SELECT_TO_BATTLE:
					if( m_SelectFlow.UpdateFlow( phase, StateInfo, Card.Info ) == true )
					{
						// Only the acting side copies the result into the log; AddLog then sends
						// the complete log once, after every stage has been recorded.
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true )
						{
							// 自分の操作なら選択枚数＆選択コマンドを送信
							int select_num = m_SelectFlow.m_SelectNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_NUM] = select_num;
							for( int i = 0; i < select_num; i++ )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_INDEX + i] = m_SelectFlow.m_SelectIndex[i];
							}

							int drop_num = m_SelectFlow.m_DropNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_DROP_NUM] = drop_num;
							for( int i = 0; i < drop_num; i++ )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_DROP_INDEX + i] = m_SelectFlow.m_DropIndex[i];
							}

							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						
						m_State = STATE.END;
					}
					break;
				// Waiting side: outside PvP each pass adds a SKILL log built from a cloned state
				// stamped with the current player's ID. The clock is then started if stopped and
				// the log queue is polled.
				case STATE.CONNECT_WAITING:
					// 対人戦では必要なし。情報格納場所がない
					if( Setting.Instance.m_IsPvp == false )
					{
						// 接続待ち開始時に状態情報を格納してる
						PlayLogInfo pre_log = new PlayLogInfo( StateInfo.Clone() );
						pre_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;

						pre_log.LogType = PlayLogInfo.TYPE.SKILL;
						PlayLog.Instance.AddLog( pre_log );
					}

					if( ChessClock.Instance.IsStop() )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					PlayLogInfo post_log = PlayLog.Instance.GetLog();
					if( post_log != null )
					{
						ChessClock.Instance.StopTime();
						
						// A SKILL log restores the break player and character index, restarts the
						// break flow in replay mode and continues from BATTLE_TO_ENERGY; other
						// logs go to the phase.
						if( post_log.LogType == PlayLogInfo.TYPE.SKILL )
						{
							PlayLogInfo = post_log;
							SELECT_PLAYER player = (SELECT_PLAYER)PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_PLAYER];
							m_BothCharaToBreak.m_BreakPlayer = ( player == SELECT_PLAYER.CURRENT ) ? current_player : target_player;
							m_BothCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0689.SELECT_CHARACTER_INDEX];
							m_BothCharaToBreak.StartFlow( false, SELECT_TO_ENERGY_NUM, false, StateInfo.IsBattleChange, -1 );		// キャラを1体ブレイクするフロー

							m_State = STATE.BATTLE_TO_ENERGY;
						}
						else
						{
							phase.CommonPlayLogSetting( post_log );
						}
					}
					break;
				case STATE.END:
					// END stays set and completion is reported on each call until Stop or Reset
					// returns the skill to NONE.
					end_flag = true;
					break;
			}
			return end_flag;
		}

		//====================================================================================
		//
		//	スキル終了時処理
		//
		//====================================================================================
		public override void Stop()
		{
			m_State = STATE.NONE;
		}
		
		//====================================================================================
		//
		//	リセット処理
		//
		//====================================================================================
		public override void Reset()
		{
			Stop();
		}
		
		bool IsAbleToEnergy( Player Player, CardInfo info )
		{
			// A character qualifies when CardTable finds TARGET_CHARA_ID in its CharaID.
			return ( CardTable.IsContainChar( info.CharaID, TARGET_CHARA_ID ) );
		}
		
		bool IsExistToEnergyCard( Player player )
		{
			// Returns true as soon as one character card of the player qualifies; an empty
			// character area gives false.
			for( int i = 0; i < player.CharacterCard.Count; i++ )
			{
				if( IsAbleToEnergy( player, player.CharacterCard[i] ) == true )
				{
					return true;
				}
			}
			return false;
		}
		
		void SetDimCard( Player player )
		{
			// Qualifying characters are lifted to the BattleTop layer, and all others get the DIM
			// state.
			for( int i = 0; i < player.CharacterCard.Count; i++ )
			{
				if( IsAbleToEnergy( player, player.CharacterCard[i] ) == true )
				{
					player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
				}
				else
				{
					player.CharacterCard[i].SetState( CardInfo.STATE.DIM, true );
				}
			}
		}

		void SetLayerDefault( Player player )
		{
			// Puts every character card of the player back on the Default layer, whether or not it
			// was lifted.
			for( int i = 0; i < player.CharacterCard.Count; i++ )
			{
				player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
			}
		}
	}
}
