/*
 * Holds two card skills. Place runs on placement: the turn player discards up to two cards from
 * hand, then the opponent discards up to two. Each pick is made locally and written to log Param
 * slots, or read back from a received log, while the non-picking side waits on the chess clock and
 * polls PlayLog. Activated is a battle-step character skill: it trashes one energy card, makes the
 * card active again if it is rested, then drops one of the player's characters, and it sends the
 * energy and character picks in a single log entry. Both keep their progress in m_State, which
 * IsExecute and Start must advance before Update acts; Stop returns both to NONE.
 */
using System;
using UnityEngine;

namespace Battle.Skill_0697
{
	/// <summary>
	/// スキル.プレイス.
	/// </summary>
	public class Place : DefaultPlace {
		/// <summary>
		/// Place progress: IsExecute moves NONE to PLACE, Start moves PLACE to IN or
		/// CONNECT_WAITING, Update walks the rest, and AlreadyDone jumps to EXEC.
		/// </summary>
		private STATE m_State;
		/// <summary>
		/// Log slots: own count at 3 with indices at 4 and 5, enemy count at 6 with indices at 7
		/// and 8, random flag at 9. Two index slots per side match the drop limit of two.
		/// </summary>
		public enum SKILL_PARAM_0697
		{
			SELECT_OWN_HAND_NUM			= 3,
			SELECT_OWN_HAND_INDEX_1		= 4,
			SELECT_OWN_HAND_INDEX_2		= 5,
			SELECT_ENEMY_HAND_NUM		= 6,
			SELECT_ENEMY_HAND_INDEX_1	= 7,
			SELECT_ENEMY_HAND_INDEX_2	= 8,
			USED_RANDOM					= 9,
		};

		private enum USED_RANDOM
		{
			NO			= 0,
			YES			= 1,
		};

		private enum STATE
		{
			NONE,
			PLACE,
			IN,
			CONNECT_WAITING,
			ENEMY_CONNECT_WAITING,
			OWN_HAND_DROP,
			ENEMY_IN,
			ENEMY_HAND_DROP,
			TIME_OUT_AFTER,
			EXEC
		};
		private Player m_CurrentPlayer			= null;
		private MultiHandToDrop m_OwnHandToDrop		= new MultiHandToDrop();
		private MultiHandToDrop m_EnemyHandToDrop	= new MultiHandToDrop();

		/// <summary>
		/// Upper bound per side; the real count is the smaller of hand size and 2, so a one-card
		/// hand drops one.
		/// </summary>
		private const int OWN_DROP_NUM		= 2;
		private const int ENEMY_DROP_NUM	= 2;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public Place() {

		}

		/// <summary>
		/// 生成.
		/// </summary>
		public static SkillBase Create() 
		{
			Place place = new Place();
			return place;
		}

		protected override bool IsSkillExecute()
		{
			// プレース中かどうか.
			if( IsPlaceSkill( StateInfo ) == false ) { return false; }
			return true;
		}

		protected override bool IsPlayEffectState()
		{
			// These are the two states Start can leave Place in before its first Update.
			return ( m_State == STATE.IN || m_State == STATE.CONNECT_WAITING );
		}
		
		/// <summary>
		/// スキル実行チェック処理.
		/// </summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// IsPlaceSkill is only checked on the call from NONE. After that the skill reports
			// true while it waits in PLACE, and false once Start has moved it on.
			if( m_State == STATE.NONE )
			{
				// プレース中かどうか.
				if( IsPlaceSkill( state_info ) == false ) { return false; }
				
				m_State = STATE.PLACE;
				return true;
			}

			if( m_State == STATE.PLACE ) { return true; }
			return false;
		}
		
		/// <summary>
		/// スキル開始処理.
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;

			if( m_State == STATE.PLACE )
			{
				// Unless IsExecute has already reached PLACE, Start changes nothing except
				// m_CurrentPlayer and returns false.
				m_State = IsActiveTurnPlayer( StateInfo, current_player ) ? STATE.IN : STATE.CONNECT_WAITING;

				return true;
			}
			
			return false;
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool done = false;

			switch( m_State )
			{
				case STATE.IN:

					// 現在の手札の枚数を確認
					if( IsActiveTurnPlayer( StateInfo, current_player ) != false )
					{
						// Only the turn player opens a log here; the other side keeps the log
						// received in CONNECT_WAITING and replays it.
						PlayLogInfo = new PlayLogInfo( StateInfo );
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
					}
					{
						int num = current_player.HandCard.Count;

						// 手札がある場合カードを最大２枚選択しトラッシュ
						if( ( num > 0 ) && ( current_player.IsBroryControll == false ) )
						{
							bool play_player = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
							if( play_player != false )
							{
								Field.Instance.m_FieldUI.FadeIn();
							}

							// Emptied before any replayed indices are added, so picks from an
							// earlier activation do not carry over.
							m_OwnHandToDrop.Clear();

							// A hand of 5 gives 2 and a hand of 1 gives 1. The picking side drops
							// that many; a replay clamps the logged count to 0 through select_num,
							// so a logged 2 against a one-card hand gives 1.
							int select_num = ( ( current_player.HandCard.Count > OWN_DROP_NUM ) ? OWN_DROP_NUM : current_player.HandCard.Count );
							int drop_num = ( play_player != false ) ? select_num : Mathf.Clamp( PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_OWN_HAND_NUM ], 0, select_num );
							if( play_player == false )
							{
								for( int i = 0; i < drop_num; i++ )
								{
									// Reads consecutive slots from 4 upward; drop_num is at most
									// 2, so only slots 4 and 5 are used.
									m_OwnHandToDrop.m_SelectHandIndex.Add( PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_OWN_HAND_INDEX_1 + i ] );
								}
							}
							m_OwnHandToDrop.StartFlow( play_player, drop_num );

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
						bool write_log = ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) );
						if( write_log != false )
						{
							// The count goes in slot 3 and each index in the slots after it; the
							// log is sent later in ENEMY_IN.
							int select_num = m_OwnHandToDrop.SelectNum;
							PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_OWN_HAND_NUM ] = select_num;
							for( int i = 0; i < select_num; i++ )
							{
								PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_OWN_HAND_INDEX_1 + i ] =  m_OwnHandToDrop.m_SelectHandIndex[ i ];
							}
						}
						m_State = STATE.ENEMY_IN;
					}
					break;

				case STATE.ENEMY_IN:

					// 自分で選択したカードを設定
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) != false )
					{
						// Sends the own-discard log so the waiting side can replay it before the
						// opponent picks.
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					// 相手の手札をトラッシュ
					{
						int num = target_player.HandCard.Count;
	
						// 手札がある場合カードを最大２枚選択しトラッシュ
						if( num > 0 )
						{
							OpponentSelectIn( current_player, target_player, false );

							// The sent log is dropped; the side that is not the turn player opens
							// a new one below for the enemy pick.
							PlayLogInfo = null;

							// Cleared before the branch, so both the picking path and the replay
							// in ENEMY_CONNECT_WAITING start from an empty index list.
							m_EnemyHandToDrop.Clear();

							bool write_log = IsActiveTurnPlayer( StateInfo, current_player );

							if( write_log == false )
							{
								Field.Instance.m_FieldUI.FadeIn();

								PlayLogInfo = new PlayLogInfo( StateInfo );
								PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

								// An opponent holding 1 card picks 1, and one holding 4 picks 2.
								int select_num = ( ( target_player.HandCard.Count > ENEMY_DROP_NUM ) ? ENEMY_DROP_NUM : target_player.HandCard.Count );
								m_EnemyHandToDrop.StartFlow( true, select_num );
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
						m_EnemyHandToDrop.SetRandomCard( target_player );
						PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.USED_RANDOM ] = ( int )USED_RANDOM.YES;
						m_State = STATE.TIME_OUT_AFTER;
					}

					// 相手が選択するのを待ち
					if( m_EnemyHandToDrop.UpdateFlow( Info, target_player ) != false )
					{
						OpponentSelectEnd( current_player, target_player );

						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) != false )
						{
							// Count into slot 6 and indices into 7 and 8, sent with the random
							// flag in one AddLog.
							int select_num = m_EnemyHandToDrop.SelectNum;
							PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_ENEMY_HAND_NUM ] = select_num;
							for( int i = 0; i < select_num; i++ )
							{
								PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_ENEMY_HAND_INDEX_1 + i ] = m_EnemyHandToDrop.m_SelectHandIndex[ i ];
							}
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						m_State = STATE.EXEC;
					}
					break;

				case STATE.CONNECT_WAITING:
					// Outside PvP, a skill log tagged with the current player's ID is queued on
					// each pass, so GetLog below can return it.
					if( Setting.Instance.m_IsPvp == false )
					{
						PlayLogInfo pl_info = new PlayLogInfo( StateInfo.Clone() );
						pl_info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						pl_info.LogType = PlayLogInfo.TYPE.SKILL;
						
						PlayLog.Instance.AddLog( pl_info );
					}

					// カウント開始
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() != false )
					{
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
							// A skill log restarts at IN to replay the own discard; other log
							// types go to the phase and waiting continues.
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
						PlayLogInfo pl_info = new PlayLogInfo( StateInfo.Clone() );
						pl_info.LogStateInfo.PlayPlayerID = target_player.Info.ID;
						pl_info.LogType = PlayLogInfo.TYPE.SKILL;
						
						PlayLog.Instance.AddLog( pl_info );
					}

					// カウント開始
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() != false )
					{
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
							// The logged enemy count is clamped to the smaller of hand size and 2:
							// a logged 2 against an opponent now holding 1 card reads only slot 7.
							int max_num = ( ( target_player.HandCard.Count > ENEMY_DROP_NUM ) ? ENEMY_DROP_NUM : target_player.HandCard.Count );
							int drop_num = Mathf.Clamp( PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_ENEMY_HAND_NUM ], 0, max_num );

							if( PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.USED_RANDOM ] == ( int )USED_RANDOM.YES )
							{
								int[] random = RandomSelectIndex( target_player.HandCard.Count, drop_num );
							}

							for( int i = 0; i < drop_num; i++ )
							{
								m_EnemyHandToDrop.m_SelectHandIndex.Add( PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_ENEMY_HAND_INDEX_1 + i ] );
							}
							// The replayed pick runs non-interactively but finishes through the
							// same ENEMY_HAND_DROP path.
							m_EnemyHandToDrop.StartFlow( false, drop_num );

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
					// Once both discards are done, Place only fades the field UI out and reports
					// done.
					Field.Instance.m_FieldUI.FadeOut();

					done = true;
					break;
			}
			
			return done;
		}
		
		/// <summary>
		//// 終了処理.
		/// </summary>
		public override void Stop()
		{
			// Returning to NONE lets IsExecute check placement again on the next activation.
			m_State = STATE.NONE;
		}
		
		/// <summary>
		//// 解放処理.
		/// </summary>
		public override void Reset()
		{
			Stop();
		}

		/// <summary>
		/// 解決済み通知.
		/// </summary>
		public override void AlreadyDone()
		{
			// Jumping to EXEC means the next Update only fades out and returns true.
			m_State = STATE.EXEC;
		}
	}

	/// <summary>
	/// 発動.
	/// </summary>
	public class Activated : SkillBase {
		/// <summary>
		/// Activated progress: NONE is idle, Start moves to ENERGY_TO_DROP_IN, and Update walks
		/// through to END.
		/// </summary>
		private STATE m_State;
		/// <summary>
		/// Log slots: energy count at 3, energy index at 4, dropped character index at 5, which
		/// holds -1 when no character was dropped.
		/// </summary>
		public enum SKILL_PARAM_0697
		{
			SELECT_ENERGY_NUM		= 3,
			SELECT_ENERGY_INDEX		= 4,
			SELECT_CHARACTER_INDEX	= 5,
		};

		private enum STATE
		{
			NONE,
			ENERGY_TO_DROP_IN,
			ENERGY_TO_DROP,
			OWN_ACTIVE,
			CHARA_DROP_IN,
			CHARA_DROP,
			FADEOUT,
			END
		};
		private EnergyToDrop m_EnergyToDrop			= new EnergyToDrop();
		private BattleToActive m_OwnActive			= new BattleToActive();
		private BattleToDrop m_BattleToDrop			= new BattleToDrop();

		/// <summary>
		/// IsExecute refuses while the player holds fewer energy cards than this, and the picking
		/// side must choose exactly this many.
		/// </summary>
		private const int SELECT_ENERGY_NUM	= 1;
		private const int LEVEL_BORDER		= 3;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public Activated() {

		}

		/// <summary>
		/// 生成.
		/// </summary>
		public static SkillBase Create() 
		{
			Activated activated = new Activated();
			return activated;
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_BATTLE;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}
		
		/// <summary>
		/// エフェクトを再生するかどうか.
		/// </summary>
		public override bool IsPlayEffect()
		{
			return false;
		}

		public override bool IsRunning( Player current_player, Player target_player )
		{
			// Any state other than NONE counts as running, including END before it is stopped.
			if( m_State != STATE.NONE ) { return true; }
			return false;
		}

		/// <summary>
		/// スキル実行チェック処理.
		/// </summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Each failing check below reports not ready through SetReady(false); passing all of
			// them reports ready.
			if( m_State == STATE.NONE )
			{
				// 発動制限チェック.
				if( IsEnableSkill( current_player, target_player ) == false ) { return SetReady( false ); }

				// キャラクター以外はチェックしない
				if( Card.Info.Position != CardInfo.POSITION.CHARACTER ) { return SetReady( false ); }

				// バトルステップ以外はチェックしない
				if( ( state_info.Phase != StateInfo.PHASE.BATTLE ) && ( state_info.Phase != StateInfo.PHASE.DEFENSE ) ) { return SetReady( false ); }

				// デフェンス
				if( state_info.Phase != StateInfo.PHASE.DEFENSE )
				{
					// 自分のターンかどうか
					if( IsCurrentTurn( state_info, current_player ) == false ) { return SetReady( false ); }
				}
				else
				{
					if( IsCurrentTurn( state_info, target_player ) == false ){ return SetReady( false ); }
				}

				// エネルギーが１枚以上ない場合は発動しない
				if( current_player.EnergyCard.Count < SELECT_ENERGY_NUM ) { return SetReady( false ); }

				return SetReady( true );
			}
			else if( IsEndTurn( state_info ) == false )
			{
				return SetReady( false );
			}

			return true;
		}

		/// <summary>
		/// スキル開始処理.
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.NONE )
			{
				// Adopts the passed log; later steps check IsPlayPlayerLog on it to decide between
				// picking and replaying. A Start from any other state stops the skill and returns
				// false.
				PlayLogInfo = log;
				m_State = STATE.ENERGY_TO_DROP_IN;
				SetReady( false );
				return true;
			}

			Stop();
			return false;
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool done = false;

			switch( m_State )
			{
				// エネルギーをトラッシュ
				case STATE.ENERGY_TO_DROP_IN:
					m_EnergyToDrop.TypeClear();
					bool play_player = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					if( play_player != false )
					{
						m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
						m_EnergyToDrop.SelectCardListFlow.NeedNum = SELECT_ENERGY_NUM;
					}
					else
					{
						// A replay clamps the logged count to 0 through the smaller of 1 and the
						// energy count: a logged 1 with no energy left gives 0.
						int num = Mathf.Clamp( PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_ENERGY_NUM ], 0, Mathf.Min( SELECT_ENERGY_NUM, current_player.EnergyCard.Count ) );
						m_EnergyToDrop.m_SelectNum = num;
						for( int i = 0; i < num; i++ ){ m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_ENERGY_INDEX + i ] ); }
					}
					m_EnergyToDrop.StartFlow( play_player, current_player, target_player, false );
					
					m_State = STATE.ENERGY_TO_DROP;
					break;

				// トラッシュ後のエネルギーチェック
				case STATE.ENERGY_TO_DROP:
					if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) != false )
					{
						// The energy pick is written now but only sent later, together with the
						// character pick.
						bool write_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
						if( write_log != false )
						{
							int num = m_EnergyToDrop.m_SelectNum;
							PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_ENERGY_NUM ] = num;
							for( int i = 0; i < num; i++ ){ PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_ENERGY_INDEX + i ] = m_EnergyToDrop.m_SelectIndex[ i ]; }
						}

						// レストならアクティブにする
						if( Card.Info.IsState( CardInfo.STATE.REST ) != false )
						{
							// The rested card is made active by its position in the player's
							// CharacterCard list.
							m_OwnActive.m_SelectCharaIndex = current_player.CharacterCard.IndexOf( Card.Info );
							m_OwnActive.StartFlow( false, false );

							m_State = STATE.OWN_ACTIVE;
						}
						else
						{
							m_State = STATE.CHARA_DROP_IN;
						}
					}
					break;

				// アクティブ
				case STATE.OWN_ACTIVE:
					if( m_OwnActive.UpdateFlow( Card.Info, current_player, target_player ) != false )
					{
						m_State = STATE.CHARA_DROP_IN;
					}
					break;

				// キャラクタートラッシュに移動
				case STATE.CHARA_DROP_IN:
					// キャラクターカードが1枚以上
					{
						// The loop raises every own character to the BattleTop layer, and
						// chara_num ends equal to CharacterCard.Count.
						int chara_num = 0;
						for( int i = 0; i < current_player.CharacterCard.Count; i++ )
						{
							current_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
							chara_num += 1;
						}
						
						if( ( chara_num > 0 ) && ( current_player.IsBroryControll == false ) )
						{
							// play_player was declared in the first case; a switch block shares
							// one scope, so it is reassigned here. A replay passes the logged slot
							// 5 index to the drop flow.
							play_player = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
							Field.Instance.m_FieldUI.FadeIn();
							m_BattleToDrop.StartFlow( play_player, PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_CHARACTER_INDEX ], StateInfo.IsBattleChange, true, true );
							m_State = STATE.CHARA_DROP;
						}
						else
						{
							// With no character, or under IsBroryControll, slot 5 gets -1 and the
							// log is still sent, so the energy pick reaches the other side.
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) != false )
							{
								PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_CHARACTER_INDEX ] = -1;
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
							m_State = STATE.FADEOUT;
						}
					}
					break;
					
				// キャラクタートラッシュに移動
				case STATE.CHARA_DROP:
					if( m_BattleToDrop.UpdateFlow( Info, current_player ) != false )
					{
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) != false )
						{
							// The dropped index is sent in the same entry as the energy pick.
							PlayLogInfo.Param[ ( int )SKILL_PARAM_0697.SELECT_CHARACTER_INDEX ] = m_BattleToDrop.m_DropIndex;
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						Field.Instance.m_FieldUI.FadeOut();
						m_State = STATE.FADEOUT;
					}
					break;
					
				case STATE.FADEOUT:
					// Layers are restored only after the fade ends; END reports done on the
					// following frame.
					if( Field.Instance.m_FieldUI.IsFadeActive() == false )
					{
						for( int i = 0; i < current_player.CharacterCard.Count; i++ )
						{
							current_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
						}
						m_State = STATE.END;
					}
					break;

				case STATE.END:
					done = true;
					break;
			}
			
			return done;
		}
		
		/// <summary>
		//// 終了処理.
		/// </summary>
		public override void Stop()
		{
			m_State = STATE.NONE;
		}
		
		/// <summary>
		//// 解放処理.
		/// </summary>
		public override void Reset()
		{
			Stop();
		}
	}
}
