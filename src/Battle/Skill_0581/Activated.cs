/*
 * Runs an activated skill that drops one of the owner's energy cards carrying the feature "神",
 * then lets the owner return zero to two cards from the drop pile to energy. IsExecute requires at
 * least one energy card that CardTable.IsFeatureKami accepts. Update then runs IN, ENERGY_TO_DROP,
 * DROP_TO_ENERGY and EXEC. On the local log player's side each choice is made through a selection
 * and written into PlayLogInfo.Param. On the other side the same indices are read back from the
 * log so both clients replay identical moves.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0581
{
	//「天ノ刻 星導 ナハト」
	public class Activated : SkillBase
	{
		//パラメータ
		public enum SKILL_PARAM_0581
		{
			SELECT_ENERGY_NUM = 3,

			SELECT_ENERGY_INDEX_1 = 4,

			SELECT_DROP_NUM = 5,

			SELECT_DROP_INDEX_1 = 6,

			SELECT_DROP_INDEX_2 = 7, 
		};
		
		//特技実行で使用するステート.
		protected enum STATE
		{
			NONE = 0,
			IN = 1,
			ENERGY_TO_DROP = 2,
			DROP_TO_ENERGY = 3,
			EXEC = 4,
		};

		STATE m_State = STATE.NONE;

		/// <summary>
		/// Exactly one energy card must be chosen; the drop-to-energy step allows from 0 up to
		/// SELECT_DROP_NUM cards.
		/// </summary>
		readonly int	SELECT_ENERGY_NUM = 1;
		readonly int	SELECT_DROP_NUM = 2;
		
		EnergyToDrop    m_EnergyToDrop = new EnergyToDrop();
		DropToEnergy    m_DropToEnergy = new DropToEnergy();

		//生成
		public static SkillBase	Create()
		{
			return new Activated();
		}
		
		//特殊演出が存在するかのチェック.
		public override bool IsPlayEffect()
		{
			return false;
		}

		//
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}
		
		//特技演出開始
		public override void PlaySkillEffect()
		{
			//With演出
			if( m_State == STATE.IN )
			{
				EffectManager.Instance.Play
				(
					EffectManager.EFFECT.SKILL_EXEC
					,Card.gameObject
					,Card.GetCardEffectRot()
					,0.0f
				);
			}
		}

		//事前処理に切り替えて良いかチェック
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )
			{
				return true;
			}
			
			return false;
		}
		
		//対象フェイズで実行できる処理が存在するか.
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if( m_State == STATE.NONE )
			{
				if( IsEnableSkill( current_player, target_player ) == false )
				{
					return SetReady( false );
				}
				
				//ターンチェック
				if( IsCurrentTurn( state_info, current_player ) == false )
				{
					return SetReady( false );
				}

				//スキル発動可能のキャラっていう場所にいること.
				if( Info.Position != CardInfo.POSITION.CHARACTER
				&&   Info.Position != CardInfo.POSITION.HERO )
				{
					return SetReady( false );
				}
				
				//フェイズチェック
				if( state_info.Phase != Battle.StateInfo.PHASE.MAIN )
				{
					return SetReady( false );
				}
				
				//味方の場に「神属性かつ特性持ち」が配置されているか.
				int feature_num = 0;
				// Counts the owner's energy cards whose FeatureID IsFeatureKami accepts; at least
				// one is needed because the first step must drop such a card.
				for( int i = 0; i < current_player.EnergyCard.Count; i++ )
				{
					if( CardTable.IsFeatureKami( current_player.EnergyCard[i].FeatureID ) == true )
					{
						feature_num++;
					}
				}
				
				if( feature_num < 1 )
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
			// A second Start while running cancels the use through Stop instead of restarting it.
			if( m_State == STATE.NONE )
			{
				SetReady( false );
				PlayLogInfo = log;
				
				m_State = STATE.IN;

				return true;
			}
			else
			{
				Stop();
			}
			
			return false;
		}
		
		//更新処理.
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			// Computed on each Update from the current log, it decides whether this client selects
			// and records or only replays.
			bool is_play_player = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
			bool is_end = false;
			
			switch( m_State )
			{
			case STATE.IN:
				{
					//エナジードロップ演出を決める.
					m_EnergyToDrop.TypeClear();

					//プレイヤー
					if( is_play_player == true )
					{
						// The selection needs exactly NeedNum cards and only offers cards whose
						// target feature is "神".
						m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
						m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_FEATURE );
						m_EnergyToDrop.SelectCardListFlow.NeedNum = SELECT_ENERGY_NUM;
						m_EnergyToDrop.SelectCardListFlow.AddTargetFeatureID( "神" );
					}
					//対戦相手
					else
					{
						// On the replaying side, the energy count and index are read from the log
						// instead of being chosen.
						int num = PlayLogInfo.Param[(int)SKILL_PARAM_0581.SELECT_ENERGY_NUM];
						m_EnergyToDrop.m_SelectNum = num;
						for( int i = 0; i < num; i++ )
						{
							m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0581.SELECT_ENERGY_INDEX_1 + i] );
						}
					}

					m_EnergyToDrop.StartFlow( is_play_player ,current_player, target_player );
					m_State = STATE.ENERGY_TO_DROP;
				}
				break;
			case STATE.ENERGY_TO_DROP:
				{
					// The chosen energy card goes to the drop zone through EnergyToDrop.
					if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) == true )
					{
						//既にセレクト登録があるかチェック
						if( is_play_player == true )
						{
							//セーブ
							int num = m_EnergyToDrop.m_SelectNum;
							PlayLogInfo.Param[(int)SKILL_PARAM_0581.SELECT_ENERGY_NUM] = num;
							for( int i = 0; i < num; i++ )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0581.SELECT_ENERGY_INDEX_1 + i] = m_EnergyToDrop.m_SelectIndex[i];
							}
						}
						
						// An empty drop pile skips the return step, and the log is added with only
						// the energy pick.
						if( current_player.DropCard.Count > 0 )
						{
							//ドロップからエナジー演出をきめる.
							m_DropToEnergy.TypeClear();

							//プレイヤー
							if( is_play_player == true )
							{
								// A minimum of 0 lets the player return no cards at all.
								m_DropToEnergy.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
								m_DropToEnergy.SelectCardListFlow.MinNum = 0;
								m_DropToEnergy.SelectCardListFlow.MaxNum = SELECT_DROP_NUM;
							}
							//操作対象
							else
							{
								int num = PlayLogInfo.Param[(int)SKILL_PARAM_0581.SELECT_DROP_NUM];
								m_DropToEnergy.m_SelectNum = num;
								for( int i = 0; i < num; i++ )
								{
									m_DropToEnergy.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0581.SELECT_DROP_INDEX_1 + i] );
								}
							}
							
							m_DropToEnergy.StartFlow( is_play_player ,current_player, target_player, SelectCardToEnergy.TYPE.DEFAULT );
							m_State = STATE.DROP_TO_ENERGY;
						}
						else
						{
							//ログ
							if( is_play_player == true )
							{
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
							
							m_State = STATE.EXEC;
						}
					}
				}
				break;
			case STATE.DROP_TO_ENERGY:
				{
					if( m_DropToEnergy.UpdateFlow( phase, StateInfo, Info ) == true )
					{
						//プレイヤー側だったらセレクトの情報を保存
						if( is_play_player == true )
						{
							//セーブ
							int num = m_DropToEnergy.m_SelectNum;
							// Example: returning two cards writes 2 at Param[5] and their indices
							// at Param[6] and Param[7], and then the whole log is added.
							PlayLogInfo.Param[(int)SKILL_PARAM_0581.SELECT_DROP_NUM] = num;
							for( int i = 0; i < num; i++ )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0581.SELECT_DROP_INDEX_1 + i] = m_DropToEnergy.m_SelectIndex[i];
							}
							
							//ログ
							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						m_State = STATE.EXEC;
					}
				}
				break;
			case STATE.EXEC:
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
	}
}
