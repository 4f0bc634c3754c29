/*
 * Runs a two-sided discard skill as a per-frame state machine on top of the inherited attack flow.
 * Once the defence state reaches UP, the turn player discards one card from hand, then the
 * opponent discards one. Finally a field power-up can apply when the opponent is left with three
 * or fewer cards. Each pick is made here when IsPlayPlayerLog holds for the current log and is
 * then written into fixed Param slots; otherwise it is read back from a received log. The side
 * that is not picking waits in a state that runs the chess clock and polls PlayLog until a skill
 * log arrives.
 */
using System;
using UnityEngine;

namespace Battle.Skill_0696
{
	/// <summary>
	/// アタック.
	/// </summary>
	public class Attack : DefaultAttack {
		/// <summary>
		/// Current step of the switch in Update; Start sets the first step, and it is only read
		/// while m_DefState is UP.
		/// </summary>
		private STATE m_State;
		/// <summary>
		/// Slots in PlayLogInfo.Param where the picks travel, so a received log can replay the same
		/// discards: 3 holds the own hand index, 4 the opponent's, 5 the random flag.
		/// </summary>
		public enum SKILL_PARAM_0696
		{
			SELECT_OWN_HAND_INDEX		= 3,
			SELECT_ENEMY_HAND_INDEX		= 4,
			USED_RANDOM					= 5,
		};

		/// <summary>
		/// Values stored in the USED_RANDOM slot; YES marks that the opponent's discard was forced
		/// at random after their clock ran out.
		/// </summary>
		private enum USED_RANDOM
		{
			NO			= 0,
			YES			= 1,
		};

		private const int POWER_UP_PARAM	= 5000;

		private enum STATE
		{
			IN = 0,
			CONNECT_WAITING,
			ENEMY_CONNECT_WAITING,
			OWN_HAND_DROP,
			ENEMY_IN,
			ENEMY_HAND_DROP,
			TIME_OUT_AFTER,
			EXEC
		};
		private HandToDrop m_OwnHandToDrop		= new HandToDrop();
		private HandToDrop m_EnemyHandToDrop	= new HandToDrop();

		private const int ENEMY_DROP_NUM = 1;
		/// <summary>
		/// EXEC sets m_UpFlag only when the opponent holds at most this many cards: 3 cards
		/// qualifies, 4 does not.
		/// </summary>
		private const int ENEMY_HAND_BORDER = 3;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public Attack() {

		}
		
		/// <summary>
		/// 生成.
		/// </summary>
		public static SkillBase Create() 
		{
			Attack attack = new Attack();
			attack.SetParam( 0, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND );
			return attack;
		}

		/// <summary>
		/// スキル開始処理.
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// The first step is chosen only on a fresh activation: the turn player starts at IN,
			// and the other side starts in CONNECT_WAITING to wait for that player's log.
			if( m_DefState == DEF_STATE.NONE )
			{
				m_State = IsActiveTurnPlayer( StateInfo, current_player ) ? STATE.IN : STATE.CONNECT_WAITING;
			}
			
			return base.Start( current_player, target_player, log );
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool done = false;

			// Until the defence state is UP, the base class drives the frame and done stays false,
			// so the switch below never runs before then.
			if( m_DefState != DEF_STATE.UP )
			{
				base.Update( phase, current_player, target_player );
			}
			else
			{
				switch( m_State )
				{
					case STATE.IN:

						// 現在の手札の枚数を確認
						if( IsActiveTurnPlayer( StateInfo, current_player ) != false )
						{
							// Only the turn player opens a new log; on the other side PlayLogInfo
							// already holds the log received in CONNECT_WAITING, which IN then
							// replays.
							PlayLogInfo = new PlayLogInfo( StateInfo );
							PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
						}
						{
							int num = current_player.HandCard.Count;
	
							// 手札がある場合カードを１枚選択しトラッシュ
							if( ( num > 0 ) && ( current_player.IsBroryControll == false ) )
							{
								bool play_player = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
								if( play_player != false )
								{
									Field.Instance.m_FieldUI.FadeIn();
								}

								// When replaying, the card comes from Param slot 3 of the received
								// log instead of an interactive pick.
								if( play_player == false )
								{
									m_OwnHandToDrop.m_SelectHandIndex = PlayLogInfo.Param[ ( int )SKILL_PARAM_0696.SELECT_OWN_HAND_INDEX ];
								}
								m_OwnHandToDrop.TargetType = HandToDrop.TARGET.NONE;
								m_OwnHandToDrop.StartFlow( play_player );

								m_State = STATE.OWN_HAND_DROP;
							}
							else
							{
								m_State = STATE.ENEMY_IN;
							}
						}
						break;

					case STATE.OWN_HAND_DROP:

						// 自分の手札をトラッシュ
						if( m_OwnHandToDrop.UpdateFlow( Card.Info, current_player ) != false )
						{
							// Only the picking side records its index; the log is not sent until
							// ENEMY_IN.
							bool write_log = ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) );
							if( write_log != false )
							{
								PlayLogInfo.Param[ ( int )SKILL_PARAM_0696.SELECT_OWN_HAND_INDEX ] =  m_OwnHandToDrop.m_SelectHandIndex;
							}
							m_State = STATE.ENEMY_IN;
						}
						break;

					case STATE.ENEMY_IN:

						// 自分で選択したカードを設定
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) != false )
						{
							// Sends the own-discard log before the opponent's step, because the
							// other side is polling for it in CONNECT_WAITING.
							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						// 相手の手札をトラッシュ
						{
							int num = target_player.HandCard.Count;
		
							// 手札がある場合カードを１枚選択しトラッシュ
							if( num > 0 )
							{
								OpponentSelectIn( current_player, target_player, false );

								// The sent log is dropped. The side that is not the turn player
								// then opens a fresh log for the opponent's pick, while the turn
								// player waits for it in ENEMY_CONNECT_WAITING.
								PlayLogInfo = null;

								bool write_log = IsActiveTurnPlayer( StateInfo, current_player );
	
								if( write_log == false )
								{
									Field.Instance.m_FieldUI.FadeIn();

									PlayLogInfo = new PlayLogInfo( StateInfo );
									PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

									m_EnemyHandToDrop.TargetType = HandToDrop.TARGET.NONE;
									m_EnemyHandToDrop.StartFlow( true );
									m_State = STATE.ENEMY_HAND_DROP;
								}
								else
								{
									Field.Instance.m_FieldUI.FadeOut();
									m_State = STATE.ENEMY_CONNECT_WAITING;
								}
							}
							else
							{
								// With the opponent's hand empty, EXEC sees a count of 0, which is
								// within ENEMY_HAND_BORDER, so m_UpFlag is true.
								m_State = STATE.EXEC;
							}
						}
						break;

					case STATE.ENEMY_HAND_DROP:
					case STATE.TIME_OUT_AFTER:

						// 時間切れ
						if( ( m_State != STATE.TIME_OUT_AFTER ) &&
							( SingletonMonoBehaviour<ChessClock>.Instance.IsTimeOut( target_player.HeroCard.PlayerType ) != false ) &&
							( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) != false ) )
						{
							int[] random = RandomSelectIndex( target_player.HandCard.Count, 1 );
							m_EnemyHandToDrop.SetRandomCard( target_player.HandCard[ random[ 0 ] ].Card );
							PlayLogInfo.Param[ ( int )SKILL_PARAM_0696.USED_RANDOM ] = ( int )USED_RANDOM.YES;
							m_State = STATE.TIME_OUT_AFTER;
						}

						// 相手が選択するのを待ち
						if( m_EnemyHandToDrop.UpdateFlow( Info, target_player ) != false )
						{
							OpponentSelectEnd( current_player, target_player );

							// The enemy index and the random flag go out together in one log
							// entry.
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) != false )
							{
								PlayLogInfo.Param[ ( int )SKILL_PARAM_0696.SELECT_ENEMY_HAND_INDEX ] = m_EnemyHandToDrop.m_SelectHandIndex;
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
							m_State = STATE.EXEC;
						}
						break;

					case STATE.CONNECT_WAITING:
						// Outside PvP, a skill log tagged with the current player's ID is queued
						// on every pass through this state, so the GetLog poll below can return
						// it.
						if( Setting.Instance.m_IsPvp == false )
						{
							PlayLogInfo pl_info = new PlayLogInfo( m_StateInfo.Clone() );
							pl_info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
							pl_info.LogType = PlayLogInfo.TYPE.SKILL;
							
							PlayLog.Instance.AddLog( pl_info );
						}

						// カウント開始
						if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() != false )
						{
							// The owner's clock runs while waiting and is stopped as soon as any
							// log arrives.
							SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
						}

						PlayLogInfo get_log = PlayLog.Instance.GetLog();
						if( get_log != null )
						{
							// カウントストップ
							SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

							// スキルログなら
							if( get_log.LogType == PlayLogInfo.TYPE.SKILL )
							{
								// A skill log restarts at IN, which replays the other player's own
								// discard from it; other log types go to the phase's common
								// handling, and waiting continues.
								PlayLogInfo = get_log;
								m_State = STATE.IN;
							}
							else
							{
								// 共通の処理
								phase.CommonPlayLogSetting( get_log );
							}
						}
						break;

					case STATE.ENEMY_CONNECT_WAITING:
						if( Setting.Instance.m_IsPvp == false )
						{
							PlayLogInfo pl_info = new PlayLogInfo( m_StateInfo.Clone() );
							// Mirrors CONNECT_WAITING for the opponent's pick, tagging the log
							// with the target player's ID.
							pl_info.LogStateInfo.PlayPlayerID = target_player.Info.ID;
							pl_info.LogType = PlayLogInfo.TYPE.SKILL;
							
							PlayLog.Instance.AddLog( pl_info );
						}
						
						// カウント開始
						if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() != false )
						{
							// The opponent's clock is the one that runs while their discard is
							// awaited.
							SingletonMonoBehaviour<ChessClock>.Instance.CountStart( target_player.HeroCard.PlayerType );
						}

						PlayLogInfo get_log0 = PlayLog.Instance.GetLog();
						if( get_log0 != null )
						{
							// カウントストップ
							SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

							// スキルログなら
							if( get_log0.LogType == PlayLogInfo.TYPE.SKILL )
							{
								PlayLogInfo = get_log0;

								if( PlayLogInfo.Param[ ( int )SKILL_PARAM_0696.USED_RANDOM ] == ( int )USED_RANDOM.YES )
								{
									int[] random = RandomSelectIndex( target_player.HandCard.Count, 1 );
								}
								m_EnemyHandToDrop.TargetType = HandToDrop.TARGET.NONE;
								// The opponent's pick is replayed from Param slot 4 through a
								// non-interactive flow, which still finishes via ENEMY_HAND_DROP.
								m_EnemyHandToDrop.m_SelectHandIndex = PlayLogInfo.Param[ ( int )SKILL_PARAM_0696.SELECT_ENEMY_HAND_INDEX ];
								m_EnemyHandToDrop.StartFlow( false );

								m_State = STATE.ENEMY_HAND_DROP;
							}
							else
							{
								// 共通の処理
								phase.CommonPlayLogSetting( get_log0 );
							}
						}
						break;

					case STATE.EXEC:
						Field.Instance.m_FieldUI.FadeOut();
						// Uses the hand count after both discards: an opponent with 4 cards who
						// drops 1 is left with 3, so m_UpFlag becomes true.
						m_UpFlag = ( target_player.HandCard.Count <= ENEMY_HAND_BORDER );
						if( ( m_UpParam > 0 ) && ( m_UpFlag != false ) )
						{
							CommonFieldPowerUp( aip, m_UpParam, null );
						}
			
						// UP_WAITING returns control to the inherited states, and returning true
						// ends this pass.
						m_DefState = DEF_STATE.UP_WAITING;
						done = true;
						break;
				}
			}

			return done;
		}
		
		/// <summary>
		/// 中断処理.
		/// </summary>
		public override void Stop()
		{
			// Rewinds to IN before the base Stop, so the next fresh activation does not resume
			// partway through.
			m_State = STATE.IN;

			base.Stop();
		}
	}
}
