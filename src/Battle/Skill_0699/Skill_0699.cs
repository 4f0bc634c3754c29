/*
 * Holds two skills. Place runs the break flow on one of the opponent's characters when the card is
 * placed, and IsSkillExecute allows this only while the owner has fewer life cards than the
 * opponent. The turn player picks interactively and sends the index in Param slot 3; the other
 * side runs the chess clock, polls PlayLog and replays that index. Start stores both players, and
 * IsSkillExecute reads them, so Start must come first. Barricade only sets a parameter on its base
 * class.
 */
using System;
using UnityEngine;

namespace Battle.Skill_0699
{
	/// <summary>
	/// プレース.
	/// </summary>
	public class Place : DefaultPlace {
		private STATE m_State;
		public enum SKILL_PARAM_0699
		{
			SELECT_INDEX			= 3,
		};

		private enum STATE
		{
			NONE = 0,
			PLACE,				// プレース
			PLACE_EXEC,			// プレース解決
			IN,					// バトルエリアのキャラからブレイク
			CHARA_BREAK,		// バトルエリアのキャラからブレイク
			CONNECT_WAITING,	// 相手がブレイクするのを待ち
			EXEC				// 完了
		};
		private Player m_CurrentPlayer						= null;
		private Player m_TargetPlayer						= null;
		private TargetCharaToBreak m_TargetCharaToBreak		= new TargetCharaToBreak();

		private const int SELECT_NUM = 1;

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

		/// <summary>
		/// With 3 life cards against 4 it proceeds; at 4 against 4 it does not.
		/// </summary>
		protected override bool IsSkillExecute()
		{
			// プレース中かどうか.
			if( IsPlaceSkill( StateInfo ) == false ) { return false; }
			// ライフが相手のほうが多いかどうかのチェック.
			if( m_CurrentPlayer.LifeCard.Count >= m_TargetPlayer.LifeCard.Count ) { return false; }
			return true;
		}

		protected override bool IsPlayEffectState()
		{
			return true;
		}
		
		/// <summary>
		/// スキル実行チェック処理.
		/// </summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Goes directly from NONE to PLACE_EXEC, the state Start requires before moving to IN.
			if( m_State == STATE.NONE )
			{
				// プレース中かどうか.
				if( IsPlaceSkill( state_info ) == false ) { return false; }
				
				m_State = STATE.PLACE_EXEC;
				return true;
			}

			if( m_State == STATE.PLACE_EXEC ) { return true; }
			return false;
		}
		
		/// <summary>
		/// スキル開始処理.
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;
			m_TargetPlayer = target_player;

			if( m_State == STATE.PLACE_EXEC )
			{
				m_State = STATE.IN;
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
				// バトルエリアのキャラからブレイク
				case STATE.IN:
					{
						int chara_num = target_player.CharacterCard.Count;
	
						// 相手のキャラクターがいる場合のみ選択
						if( chara_num > 0 )
						{
							bool write_log = IsActiveTurnPlayer( StateInfo, current_player );

							if( write_log != false )
							{
								PlayLogInfo = new PlayLogInfo( StateInfo );
								PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

								for( int i = 0; i < target_player.CharacterCard.Count; i++ )
								{
									target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
								}

								Field.Instance.m_FieldUI.FadeIn();
								// Interactive break of SELECT_NUM targets; the same -1 and
								// POSITION.ENERGY arguments are passed in the replay below.
								m_TargetCharaToBreak.StartFlow( true, SELECT_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
								
								m_State = STATE.CHARA_BREAK;
							}
							else
							{
								m_State = STATE.CONNECT_WAITING;
							}
						}
						else
						{
							m_State = STATE.EXEC;
						}
					}
					break;

				case STATE.CONNECT_WAITING:
					if( Setting.Instance.m_IsPvp == false )
					{
						PlayLogInfo pl_info = new PlayLogInfo( StateInfo.Clone() );
						pl_info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						pl_info.LogType = PlayLogInfo.TYPE.SKILL;
						// Outside PvP this local entry is built and added, so the waiting loop
						// below picks it up.
						pl_info.Param[ ( int )SKILL_PARAM_0699.SELECT_INDEX ] = 0;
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
							PlayLogInfo = get_log;
							
							// The replayed index fills the first selection slot before the
							// non-interactive flow starts.
							m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ] = PlayLogInfo.Param[ ( int )SKILL_PARAM_0699.SELECT_INDEX ];
							m_TargetCharaToBreak.StartFlow( false, SELECT_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
								
							m_State = STATE.CHARA_BREAK;
						}
						else
						{
							// 共通の処理
							phase.CommonPlayLogSetting( get_log );
						}
					}
					break;
					
				case STATE.CHARA_BREAK:
					if( m_TargetCharaToBreak.UpdateFlow( Card.Info, current_player, target_player ) != false )
					{
						// Only the picking side writes the chosen index to slot 3 and sends the
						// log.
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) != false )
						{
							PlayLogInfo.Param[ ( int )SKILL_PARAM_0699.SELECT_INDEX ] =  m_TargetCharaToBreak.m_SelectCharaIndex[ 0 ];

							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						Field.Instance.m_FieldUI.FadeOut();
		
						m_State = STATE.EXEC;
					}
					break;
					
				// 解決完了
				case STATE.EXEC:
					// Every opponent character returns to the Default layer; AlreadyDone also
					// leads here.
					for( int i = 0; i < target_player.CharacterCard.Count; i++ )
					{
						target_player.CharacterCard[ i ].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
					}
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

		/// <summary>
		/// 解決済み通知.
		/// </summary>
		public override void AlreadyDone()
		{
			m_State = STATE.EXEC;
		}

	}

	/// <summary>
	/// バリケイド.
	/// </summary>
	public class Barricade : DefaultBarricade {
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public Barricade() {

		}

		/// <summary>
		/// 生成.
		/// </summary>
		public static SkillBase Create() 
		{
			Barricade barricade = new Barricade();
			// Barricade only passes 1 to the inherited setup, and all its behaviour comes from
			// DefaultBarricade.
			barricade.SetParam( 1 );
			return barricade;
		}
	}
}
