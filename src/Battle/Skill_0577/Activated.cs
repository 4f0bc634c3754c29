/*
 * Runs an activated main-phase skill as a per-frame state machine: pay one life, then, only when
 * the hero's Color is "2" and the opponent has energy, drop up to two of the opponent's energy
 * cards. Start records the log and begins the life drop, and Update then moves m_State through
 * LIFE_DROP and then either CONNECT_WAITING or ENEMY_ENERGY_DROP before reaching END. The energy
 * pick is either made through a local selection or replayed from a PlayLog entry received while
 * waiting. A chess-clock timeout swaps the pick for random cards and flags it in the log so the
 * other side replays the same result.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0577
{
	//「唯一神」
	public class Activated : SkillBase
	{
		//パラメータ
		public enum SKILL_PARAM_0577
		{
			SELECT_ENERGY_NUM = 3,

			SELECT_ENERGY_INDEX_1 = 4,

			SELECT_ENERGY_INDEX_2 = 5,

			/// <summary>
			/// Written as USED_RANDOM.YES when the picks were made by the timeout fallback rather
			/// than by the player.
			/// </summary>
			USED_RANDOM = 6,
		};
		
		enum USED_RANDOM
		{
			NO = 0,
			YES = 1,
		}
		
		//ステートタイプ.
		enum STATE
		{
			NONE = 0,
			LIFE_DROP = 1,
			SELECT_IN = 2,
			ENEMY_ENERGY_DROP = 3,
			TIME_OUT_AFTER = 4,
			CONNECT_WAITING = 5,
			END = 6,
		}
		/// <summary>
		/// NONE means idle, and IsRunning and IsExecute use this to tell whether a use is in
		/// progress; Stop and Reset return here.
		/// </summary>
		STATE m_State = STATE.NONE;

		/// <summary>
		/// Upper bound on energy cards dropped; GetSelectAbleNum lowers it when the opponent holds
		/// fewer.
		/// </summary>
		readonly int SELECT_NUM = 2;
		
		/// <summary>
		/// One life card is dropped as the cost, through StartFlow(1) in Start.
		/// </summary>
		LifeToDrop m_LifeToDrop = new LifeToDrop();
		EnergyToDrop m_EnergyToDrop = new EnergyToDrop();

		//生成
		public static SkillBase Create()
		{
			return	new Activated();
		}

		//
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}
		
		//特技演出開始
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play
			(
				EffectManager.EFFECT.SKILL_EXEC
				,Card.gameObject
				,Card.GetCardEffectRot()
				,0.0f
				
			);
		}

		public override bool IsPlayEffect()
		{
			return false;
		}
		
		//事前処理に切り替えて良いかチェック
		public override bool IsRunning( Player current_player, Player target_player )
		{
			// Any state other than NONE means a use is mid-flight and must keep control.
			if( m_State != STATE.NONE )
			{
				return true;
			}
			
			return false;
		}

		//対象フェイズで実行できる処理が存在するか
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// From NONE, the skill is only offered in the main phase, on the owner's turn, with
			// the card in the CHARACTER position.
			if( m_State == STATE.NONE )
			{
				//フェイズチェック
				if( state_info.Phase != Battle.StateInfo.PHASE.MAIN )
				{
					return SetReady( false );
				}

				//ターンチェック
				if( IsCurrentTurn( state_info, current_player ) == false )
				{
					return SetReady( false );
				}
				
				//スキル発動可能のキャラっていう場所にいること.
				if( Info.Position != CardInfo.POSITION.CHARACTER )
				{
					return SetReady( false );
				}

				return SetReady( true );
			}
			else
			{
				//エンドフェイズ.
				if( IsEndTurn( state_info ) == true )
				{
					return true;
				}
			}

			return SetReady( false );
		}
		
		//フェイズ処理
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// A second Start while already running cancels the current use through Stop instead of
			// restarting it.
			if( m_State == STATE.NONE )
			{
				PlayLogInfo = log;

				SetReady( false );

				//カウントが1だったらライフ0のログを作っておく
				if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true
				&&   current_player.LifeCard.Count == 1 )
				{
					PlayLogInfo.Param[(int)SKILL_PARAM_0577.SELECT_ENERGY_NUM] = 0;
					PlayLog.Instance.AddLog( PlayLogInfo );
				}
				
				// The life drop must finish before any energy effect; Update polls it in
				// LIFE_DROP.
				m_LifeToDrop.StartFlow( 1 );
				m_State = STATE.LIFE_DROP;
				
				return true;
			}
			else
			{
				Stop();
			}

			return false;
		}
		
		//更新処理
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;
			
			switch( m_State )
			{
			case STATE.LIFE_DROP:
				{
					//ライフドロップ演出完了待ち.
					if( m_LifeToDrop.UpdateFlow( phase, current_player,target_player ) == true )
					{
						//ログを保存.
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true )
						{
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						//神属性.
						if( current_player.HeroCard.Color == "2" )
						{
							//エナジーがある場合.
							if( target_player.EnergyCard.Count > 0 )
							{
								//対象側が戦闘に入らなければならない.
								OpponentSelectIn( current_player, target_player, false );

								//ログのリセット
								PlayLogInfo = null;

								//ドロップ演出初期化.
								m_EnergyToDrop.TypeClear();

								//プレイヤーのターンで特技が発動したかチェック
								if( IsActiveTurnPlayer( StateInfo, current_player ) == true )
								{
									m_State = STATE.CONNECT_WAITING;
								}
								else
								{
									PlayLogInfo = new PlayLogInfo( StateInfo );
									PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

									//ドロップするエナジー決定.
									m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
									// Example: with 1 opponent energy the selection needs 1 card;
									// with 4 it needs 2.
									m_EnergyToDrop.SelectCardListFlow.NeedNum = GetSelectAbleNum( target_player );
									
									//エナジードロップ演出開始.
									m_EnergyToDrop.StartFlow( true, target_player, current_player, false );
									m_State = STATE.ENEMY_ENERGY_DROP;
								}
							}
							else
							{
								// No opponent energy or a non-matching hero Color skips straight
								// to END with nothing dropped.
								m_State = STATE.END;
							}
						}
						else
						{
							m_State = STATE.END;
						}
					}
				}
				break;
			case STATE.ENEMY_ENERGY_DROP:
			case STATE.TIME_OUT_AFTER:
				{
					//チェスクロック停止しているか.
					if( m_State != STATE.TIME_OUT_AFTER
					&&   ChessClock.Instance.IsTimeOut( target_player.HeroCard.PlayerType ) == true
					&&   PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true )
					{
						//確率のインデックスを選ぶ.
						int[] random_num = RandomSelectIndex( target_player.EnergyCard.Count, GetSelectAbleNum( target_player ));

						m_EnergyToDrop.SelectCardListFlow.SelectCardClear();
						for( int i = 0; i < GetSelectAbleNum( target_player ); i++ )
						{
							m_EnergyToDrop.SelectCardListFlow.SetRandomCard( target_player.EnergyCard[ random_num[i]].Card );
						}
						
						PlayLogInfo.Param[(int)SKILL_PARAM_0577.USED_RANDOM] = (int)USED_RANDOM.YES;
						
						m_EnergyToDrop.SelectCardListFlow.RandomCardSetFinish();

						m_State = STATE.TIME_OUT_AFTER;
					}
					
					// Once the drop flow completes, the opponent's selection mode is closed with
					// OpponentSelectEnd, and the log player records the result.
					if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) == true )
					{
						//対象側の戦闘IN処理.
						OpponentSelectEnd( current_player, target_player );
						
						//セーブ.
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true )
						{
							int num = m_EnergyToDrop.m_SelectNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0577.SELECT_ENERGY_NUM] = num;
							for( int i = 0; i < num; i++ )
							{
								// Example: two drops write the count 2 at Param[3] and the energy
								// indices at Param[4] and Param[5].
								PlayLogInfo.Param[(int)SKILL_PARAM_0577.SELECT_ENERGY_INDEX_1 + i] = m_EnergyToDrop.m_SelectIndex[i];
							}
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						m_State = STATE.END;
					}
				}
				break;
			case STATE.CONNECT_WAITING:
				{
					//ログを保存してなかったら保存しておく.
					if( Setting.Instance.m_IsPvp == false )
					{
						PlayLogInfo play_log = new PlayLogInfo(StateInfo.Clone());
						play_log.LogStateInfo.PlayPlayerID = target_player.Info.ID;
						play_log.LogType = PlayLogInfo.TYPE.SKILL;
						
						play_log.Param[(int)SKILL_PARAM_0577.SELECT_ENERGY_NUM] = 0;
						
						PlayLog.Instance.AddLog( play_log );
					}
					
					//止まっていたら動かす
					if( ChessClock.Instance.IsStop() == true )
					{
						ChessClock.Instance.CountStart( target_player.HeroCard.PlayerType );
					}
					
					PlayLogInfo log = PlayLog.Instance.GetLog();
					
					//受け取れたら動かす.
					if( log != null )
					{
						//時間を止める.
						ChessClock.Instance.StopTime();
						
						if( log.LogType == PlayLogInfo.TYPE.SKILL )
						{
							PlayLogInfo = log;
							
							//セレクト情報のセット
							if( PlayLogInfo.Param[(int)SKILL_PARAM_0577.USED_RANDOM] == (int)USED_RANDOM.YES )
							{
								RandomSelectIndex( target_player.EnergyCard.Count, GetSelectAbleNum( target_player ));
							}
							
							// The received count and indices are fed into the drop flow, and
							// StartFlow(false, ...) then plays the drop without a local selection.
							int num = PlayLogInfo.Param[(int)SKILL_PARAM_0577.SELECT_ENERGY_NUM];
							m_EnergyToDrop.m_SelectNum = num;
							for( int i = 0; i < num; i++ )
							{
								m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0577.SELECT_ENERGY_INDEX_1 + i] );
							}
							
							//エナジードロップ演出開始.
							m_EnergyToDrop.StartFlow( false , target_player , current_player, false );
							m_State = STATE.ENEMY_ENERGY_DROP;
						}
						else
						{
							// Log entries that are not SKILL logs are handed to the phase's common
							// handling, and waiting continues.
							phase.CommonPlayLogSetting( log );
						}
					}
				}
				break;
			case STATE.END:
				{
					is_end = true;
				}
				break;
			default:
				break;
			}
			
			return is_end;
		}
		
		//処理を強制的に終了させたい場合.
		public override void Stop()
		{
			m_State = STATE.NONE;
		}
		
		//フェイズの初期化処理
		public override void Reset()
		{
			Stop();
		}
		
		//戦闘ＩＮする相手のEnergy枚数に合わせて対象枚数を補正
		int GetSelectAbleNum( Player target_player )
		{
			// Returns the smaller of the opponent's energy count and SELECT_NUM, and 0 when they
			// have no energy.
			return target_player.EnergyCard.Count < SELECT_NUM ? target_player.EnergyCard.Count : SELECT_NUM;
		}
	}
}
