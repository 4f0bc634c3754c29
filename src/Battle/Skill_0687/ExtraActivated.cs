/*
 * Extra skill that, when the player's life is at most LIFE_BORDER, lets the active player bring up
 * to one character matching TARGET_CHARA_ID from the drop pile or the deck into battle. IsExecute
 * gates activation by phase, turn, card position and the ban skill. Start moves to IN, and Update
 * then drives a state machine through area choice, selection and logging. The acting side builds a
 * PlayLogInfo with its choices and sends it. The other side waits in CONNECT_WAITING for that log
 * and replays the same selection from its parameters. A finished activation registers a ban skill
 * that blocks reuse until an end turn removes it.
 */
using System;
using System.Linq;
using Battle;
using UnityEngine;

namespace Battle.Skill_0687
{
	public class ExtraActivated : SkillBase
	{
		protected enum STATE
		{
			NONE = 0,
			IN,
			SELECT_AREA,
			SEARCH_IN,
			SELECT_TO_BATTLE,
			CONNECT_WAITING,
			END,
		}
		
		/// <summary>
		/// Both selection flows are kept; SEARCH_IN points m_SelectFlow at one of them according to
		/// m_TargetArea.
		/// </summary>
		protected DropToBattle m_DropToBattle = new DropToBattle();
		protected DeckToBattle m_DeckToBattle = new DeckToBattle();
		
		protected enum TARGET_AREA
		{
			DROP,
			DECK,
		}
		
		private const int LIFE_BORDER = 3;

		private STATE m_State = STATE.NONE;
		private TARGET_AREA m_TargetArea;
		private SelectCardToBattlePlace m_SelectFlow;
		private readonly string TARGET_CHARA_ID = "ベジット";

		private const int	SELECT_NUM = 1;
		
		/// <summary>
		/// Slots in PlayLogInfo.Param used by this skill, starting at 3: area 3, selection count 4,
		/// selection indices from 5, drop count 6, drop indices from 7. With one selection and no
		/// drops, the index goes to slot 5 and 0 goes to slot 6.
		/// </summary>
		public enum SKILL_PARAM_0687
		{
			SELECT_AREA		= 3,	
			SELECT_NUM			,	
			SELECT_INDEX		,	
			SELECT_DROP_NUM		,	
			SELECT_DROP_INDEX	,	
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
			// Checked before the NONE test so the ban is cleared at end turn even while the skill
			// is busy; clearing also stops the skill and marks it not ready.
			if( IsExistBanSkill(current_player) )
			{
				// 禁止スキルがある時はエンドターンで消すとする
				if( IsEndTurn( state_info ) )
				{
					DeleteBanSkill(current_player);
					Stop();
					return SetReady(false);
				}
			}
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
					// must belong to target_player, so the card can also be used while defending.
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

				// A ban registered when a previous use finished blocks activation until the
				// end-turn cleanup above removes it.
				if( IsExistBanSkill(current_player) )
				{
					// 禁止スキルがある時は発動できない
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
					// Life threshold: with 3 life cards the effect proceeds, with 4 it goes
					// straight to END and does nothing.
					if( current_player.LifeCard.Count <= LIFE_BORDER )
					{
						int deck_drop_num = current_player.DropCard.Count;
						// Only the active turn player chooses; the other side waits for that
						// player's log in CONNECT_WAITING.
						bool is_active = IsActiveTurnPlayer( StateInfo, current_player );
						if( is_active == true )
						{
							// 選択データを登録
							PlayLogInfo = new PlayLogInfo( StateInfo );
							PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

							// With an empty drop pile there is nothing to choose, so the deck is
							// taken without showing the window.
							if( deck_drop_num > 0 )
							{
								Field.Instance.m_FieldUI.FadeIn( 0.4f );
								Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
								Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Which_Area" ) );

								// The clock is started only if stopped, so an already running
								// count is not restarted.
								if( ChessClock.Instance.IsStop() )
								{
									ChessClock.Instance.CountStart( Info.PlayerType );
								}
								// The button callbacks run later from the UI. Until one fires the
								// state is SELECT_AREA, which has no case in Update, so Update
								// just returns false each frame.
								Field.Instance.m_FieldUI.SetSelectButtonLCallBack( () =>
								{
									// 選択した際のコールバック
									ChessClock.Instance.StopTime();
									m_TargetArea = TARGET_AREA.DROP;
									// The choice is stored in the log so the other side can replay
									// the same area.
									PlayLogInfo.Param[(int)SKILL_PARAM_0687.SELECT_AREA] = (int)m_TargetArea;

									m_State = STATE.SEARCH_IN;
								} );
								Field.Instance.m_FieldUI.SetSelectButtonRCallBack( () =>
								{
									// 選択した際のコールバック
									ChessClock.Instance.StopTime();
									m_TargetArea = TARGET_AREA.DECK;
									PlayLogInfo.Param[(int)SKILL_PARAM_0687.SELECT_AREA] = (int)m_TargetArea;

									m_State = STATE.SEARCH_IN;
								} );

								Field.Instance.m_FieldUI.SetSelectButtonActive( true, StringTable.Instance.GetText( "Battle_Confirm_Area_Drop" ), StringTable.Instance.GetText( "Battle_Confirm_Area_Deck" ) );

								m_State = STATE.SELECT_AREA;
							}
							else
							{
								m_TargetArea = TARGET_AREA.DECK;
								PlayLogInfo.Param[(int)SKILL_PARAM_0687.SELECT_AREA] = (int)m_TargetArea;
								m_State = STATE.SEARCH_IN;
							}
						}
						else
						{
							// 接続待ち
							m_State = STATE.CONNECT_WAITING;
						}
					}
					else
					{
						m_State = STATE.END;
					}
					break;
				case STATE.SEARCH_IN:
					// Closes the area window on every path, including the automatic deck choice
					// where it was never opened.
					Field.Instance.m_FieldUI.SetSelectButtonActive( false );
					Field.Instance.m_FieldUI.FadeOut( null );
					
					// is_play separates the player making the choice from the replay of someone
					// else's log.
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
					// The flow objects are reused across activations, so their previous selection
					// types are cleared first.
					m_SelectFlow.TypeClear();
					
					if( is_play == true )
					{
						// 自分の操作ならデータ生成
						// コマンドタイプ固定
						m_SelectFlow.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
						m_SelectFlow.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_CHARA );
						
						// Live selection allows 0 or 1 card whose character matches
						// TARGET_CHARA_ID, so choosing none is valid.
						m_SelectFlow.SelectCardListFlow.MinNum = 0;
						m_SelectFlow.SelectCardListFlow.MaxNum = 1;
						m_SelectFlow.SelectCardListFlow.AddTargetCharaID( TARGET_CHARA_ID, 1 );
					}
					else
					{
						// 他人の操作の再生ならデータ参照
						int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0687.SELECT_NUM];
						m_SelectFlow.m_SelectNum = select_num;
						for( int i = 0; i < select_num; i++ )
						{
							int index = PlayLogInfo.Param[(int)SKILL_PARAM_0687.SELECT_INDEX + i];
							m_SelectFlow.AddSelectIndex( index );
						}
						
						// Drop indices are restored the same way, from the count in slot 6 and the
						// indices from slot 7 on.
						int drop_num = PlayLogInfo.Param[(int)SKILL_PARAM_0687.SELECT_DROP_NUM];
						for( int i = 0; i < drop_num; i++ )
						{
							int index = PlayLogInfo.Param[(int)SKILL_PARAM_0687.SELECT_DROP_INDEX + i];
							m_SelectFlow.AddDropIndex( index );
						}
					}
					
					m_SelectFlow.StartFlow( is_play, current_player, target_player );

					m_State = STATE.SELECT_TO_BATTLE;
					break;

				case STATE.SELECT_TO_BATTLE:
					// UpdateFlow returns true once selection and placement have finished.
					if( m_SelectFlow.UpdateFlow( phase, StateInfo, Card.Info ) == true )
					{
						// Only the acting side writes its result into the log and sends it with
						// AddLog; the replaying side already received it.
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true )
						{
							// 自分の操作なら選択枚数＆選択コマンドを送信
							int select_num = m_SelectFlow.m_SelectNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0687.SELECT_NUM] = select_num;
							for( int i = 0; i < select_num; i++ )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0687.SELECT_INDEX + i] = m_SelectFlow.m_SelectIndex[i];
							}

							int drop_num = m_SelectFlow.m_DropNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0687.SELECT_DROP_NUM] = drop_num;
							for( int i = 0; i < drop_num; i++ )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0687.SELECT_DROP_INDEX + i] = m_SelectFlow.m_DropIndex[i];
							}

							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						
						// Registered on both sides, so IsExecute refuses further use until the
						// end-turn cleanup removes it.
						RegisterBanSkill(current_player);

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
					
					// GetLog returns null until a log arrives. A SKILL log is adopted and its
					// stored area sends the flow to SEARCH_IN; any other log is passed to the
					// phase to handle.
					PlayLogInfo post_log = PlayLog.Instance.GetLog();
					if( post_log != null )
					{
						ChessClock.Instance.StopTime();
						
						if( post_log.LogType == PlayLogInfo.TYPE.SKILL )
						{
							PlayLogInfo = post_log;
							m_TargetArea = (TARGET_AREA)PlayLogInfo.Param[(int)SKILL_PARAM_0687.SELECT_AREA];

							m_State = STATE.SEARCH_IN;
						}
						else
						{
							phase.CommonPlayLogSetting( post_log );
						}
					}
					break;
				case STATE.END:
					// END reports completion on every call without resetting m_State, so IsRunning
					// stays true until Stop or Reset returns the skill to NONE.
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
	}
}
