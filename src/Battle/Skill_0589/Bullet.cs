/*
 * Runs a bullet skill that lets the owner return zero or one energy card to hand, only when the
 * owner's hero Color is "2". On the active turn player's side the choice is made locally and
 * logged with its count and index. The other side waits in CONNECT_WAITING for a SKILL log and
 * then replays the same pick. Stop forces END, and Reset re-arms the skill to NONE.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0589
{
	//ッ「[ONE'sTwilight]愛依　ＬＶ２-１」
	public class Bullet : DefaultBullet
	{
		//パラメータ
		public enum SKILL_PARAM_0589
		{
			SELECT_ENERGY_NUM = 3,

			SELECT_ENERGY_INDEX = 4,
		};

		//ステートタイプ.
		enum STATE
		{
			NONE = 0,
			BULLET_PLACE = 1,
			BULLET_EXEC = 2,
			IN = 3,
			ENERGY_TO_HAND = 4,
			CONNECT_WAITING = 5,
			END = 6,
		}
		STATE m_State = STATE.NONE;
		
		readonly int SELECT_NUM = 1;
		
		/// <summary>
		/// Assigned only in Start, so IsSkillExecute depends on Start having run first, because it
		/// reads the hero through this field.
		/// </summary>
		Player m_CurrentPlayer;
		
		EnergyToHand m_EnergyToHand = new EnergyToHand();
		
		//生成
		public static SkillBase Create()
		{
			return	new Bullet();
		}

		//ッ侵入を置けるかチェック.
		protected override bool IsSkillExecute()
		{
			//キャラクターにいるか.
			if( IsBulletSkill( StateInfo ) == false )
			{
				return false;
			}
			
			//神ルート優愛か
			if( m_CurrentPlayer.HeroCard.Color != "2" )
			{
				return false;
			}
			
			return true;
		}

		//演出再生ができる状態かチェック.
		protected override bool IsPlayEffectState()
		{
			// The effect may play only on the first Update after Start, while the state is IN.
			if( m_State == STATE.IN )
			{
				return true;
			}
			
			return false;
		}
		
		//対象フェイズで実行できる処理が存在するか
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			//実行できる状態なのか？
			if( m_State == STATE.NONE )
			{
				//条件式が合っているのか?
				if( IsBulletSkill( state_info ) == false )
				{
					return false;
				}
				
				// Arming happens inside IsExecute, and later calls keep returning true until Start
				// advances the state.
				m_State = STATE.BULLET_EXEC;
				
				return true;
			}
			else
			if( m_State == STATE.BULLET_EXEC )
			{
				return true;
			}
			
			return false;
		}

		//フェイズ処理
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;
			
			if( m_State == STATE.BULLET_EXEC )
			{
				m_State = STATE.IN;
				return true;
			}
			
			return false;
		}

		//更新処理
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;

			switch( m_State )
			{
			case STATE.IN:
				{
					//エナジーがあるか
					if( current_player.EnergyCard.Count > 0 )
					{
						//エナジー回収演出をセット
						m_EnergyToHand.TypeClear();

						//アクティブ側の場合.
						if( IsActiveTurnPlayer( StateInfo, current_player ) == true )
						{
							PlayLogInfo = new PlayLogInfo( StateInfo );
							PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
							
							//エナジー回収演出を作る.
							m_EnergyToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
							// A minimum of 0 lets the player decline and keep all energy.
							m_EnergyToHand.SelectCardListFlow.MinNum = 0;
							m_EnergyToHand.SelectCardListFlow.MaxNum = SELECT_NUM;

							m_EnergyToHand.StartFlow( true, current_player, target_player );
							m_State = STATE.ENERGY_TO_HAND;
						}
						else
						{
							m_State = STATE.CONNECT_WAITING;
						}
					}
					else
					{
						m_State = STATE.END;
					}
				}
				break;
			case STATE.CONNECT_WAITING:
				{
					// Outside PvP a zero-pick log is built here and added to PlayLog.
					if( Setting.Instance.m_IsPvp == false )
					{
						PlayLogInfo play_log = new PlayLogInfo(StateInfo.Clone());
						play_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						play_log.LogType = PlayLogInfo.TYPE.SKILL;
						
						play_log.Param[(int)SKILL_PARAM_0589.SELECT_ENERGY_NUM] = 0;
						PlayLog.Instance.AddLog( play_log );
					}
					
					//止まっていたら動かす
					if( ChessClock.Instance.IsStop() == true )
					{
						ChessClock.Instance.CountStart( Info.PlayerType );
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
							int num = PlayLogInfo.Param[(int)SKILL_PARAM_0589.SELECT_ENERGY_NUM];
							m_EnergyToHand.m_SelectNum = num;
							for( int i = 0; i < num; i++ )
							{
								m_EnergyToHand.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0589.SELECT_ENERGY_INDEX + i] );
							}
							
							//エナジー回収演出を作る.
							m_EnergyToHand.StartFlow( false , current_player, target_player );
							m_State = STATE.ENERGY_TO_HAND;
						}
						else
						{
							// Log entries that are not SKILL logs go to the phase's common
							// handling, and waiting continues.
							phase.CommonPlayLogSetting( log );
						}
					}
				}
				break;
			case STATE.ENERGY_TO_HAND:
				{
					if( m_EnergyToHand.UpdateFlow( phase, StateInfo, Info ) == true )
					{
						// Only the side that made the choice writes it into the log and adds the
						// log.
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) == true )
						{
							int num = m_EnergyToHand.m_SelectNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0589.SELECT_ENERGY_NUM] = num;
							for( int i = 0; i < num; i++ )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0589.SELECT_ENERGY_INDEX + i] = m_EnergyToHand.m_SelectIndex[i];
							}
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						m_State = STATE.END;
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
			//アクティブに切り替え.
			m_State = STATE.END;
		}
		
		//フェイズの初期化処理
		public override void Reset()
		{
			m_State = STATE.NONE;
		}
	}
}
