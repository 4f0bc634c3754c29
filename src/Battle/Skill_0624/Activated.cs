/*
 * Main-phase skill that sends two energy cards through EnergyToDrop and then lets the owner put up
 * to one matching deck card onto the field through DeckToBattle. IsExecute arms it when every
 * condition holds, Start moves NONE to IN, and each Update call advances IN, ENERGY_TO_DROP,
 * DECK_TO_BATTLE and EXEC in that order. The acting side sets up the selections and writes its
 * choices into PlayLogInfo.Param, sending a single log once the deck step ends; the replaying side
 * reads the same slots back instead of taking input. After EXEC, IsExecute reports true only at
 * turn end.
 */
using UnityEngine;
using System.Linq;

namespace Battle
{
	namespace Skill_0624
	{
		/// <summary>
		/// Same flow as the other main skill: discard two energy cards, then optionally field one
		/// deck card whose chara ID is in the list and whose level meets TARGET_LEVEL_BORDER.
		/// </summary>
		public class Activated : SkillBase //メインスキル
		{
			//START,エネルギーからドロップ,デッキから表向きドロー
			public enum SKILL_PARAM_0624
			{
				/// <summary>
				/// Param slots run from 3 to 9: energy count at 3, its two indices at 4 and 5, deck
				/// count at 6, one deck index at 7, drop count at 8, and drop indices from 9 on.
				/// </summary>
				SELECT_ENERGY_NUM = 3,
				SELECT_ENERGY_INDEX_1,
				SELECT_ENERGY_INDEX_2,
				/// <summary>
				/// With only two energy index slots, SELECT_DECK_NUM is 6 here; this layout differs
				/// from the five-slot skills and must match what the log writer uses.
				/// </summary>
				SELECT_DECK_NUM,
				/// <summary>
				/// Only one deck index slot exists because SELECT_NUM caps deck picks at 1; a
				/// second index would land on SELECT_DROP_NUM.
				/// </summary>
				SELECT_DECK_INDEX,
				SELECT_DROP_NUM,
				/// <summary>
				/// Drop indices fill the rest of Param, so this must stay the last member.
				/// </summary>
				SELECT_DROP_INDEX,
			};

			protected enum STATE
			{
				NONE,
                IN,
                ENERGY_TO_DROP,
                DECK_TO_BATTLE,
				EXEC,
			}
            private const int TARGET_LEVEL_BORDER = 2; // 2以下の条件
            /// <summary>
            /// Used three ways: the minimum energy count in IsExecute, the exact number the acting
            /// side must pick, and the clamp on replayed counts, which matches the two energy index
            /// slots.
            /// </summary>
            private const int E2D_SELECT_NUM = 2;
            private const int SELECT_NUM = 1;			
			protected STATE m_State = STATE.NONE;
			private readonly string[] TARGET_CHARA_ID =
			{
				"孫悟飯",
				"グレートサイヤマン"
			};
			protected EnergyToDrop m_EnergyToDrop = new EnergyToDrop();
			protected DeckToBattle m_DeckToBattle = new DeckToBattle();
					
			public Activated()
			{
			}

            static public SkillBase Create()
            {
                return new Activated();
            }

            public override bool IsPlayEffect()
            {
                return false; //独自演出
            }

			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ACTIVATED_MAIN;
			}

			public override void PlaySkillEffect()
			{
				if( m_State == STATE.IN )
				{
                    EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f);
				}
			}

			public override bool IsRunning( Player current_player, Player target_player )
			{
				if( m_State != STATE.NONE )
				{
					return true;
				}

				return false;
			}

			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				if( m_State == STATE.NONE )
				{
					if( !IsEnableSkill( current_player, target_player ) )
					{
						return SetReady( false );
					}

					if( !IsCurrentTurn( state_info, current_player ) )
					{
						return SetReady( false );
					}

                    // Either the character or the hero position is accepted.
                    if( Info.Position != CardInfo.POSITION.CHARACTER && Info.Position != CardInfo.POSITION.HERO )
					{
						return SetReady( false );
					}

                    if ( state_info.Phase != Battle.StateInfo.PHASE.MAIN )
                    {
						return SetReady( false );
                    }
					
                    // エネルギーが2枚以上ある時のみ使用可能であることをチェックする
                    if (current_player.EnergyCard.Count < E2D_SELECT_NUM)
					{
						return SetReady( false );
					}

					return SetReady( true );
				}
				else
				{
					// While running, the skill stays not ready and reports true only once the turn
					// ends, even if EXEC was reached earlier.
					if( !IsEndTurn( state_info ) )
					{
						return SetReady( false );
					}

					return true;
				}
			}
            
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				if( m_State == STATE.NONE )
				{
					// Ready is cleared before the state leaves NONE, so a running skill is no
					// longer reported as available.
					SetReady(false);
					PlayLogInfo = log;
					m_State = STATE.IN;
					return true;
				}

				// A Start in any state other than NONE resets through Stop and refuses to run.
				Stop();
				return false;
			}

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool ret = false;

				// This flag decides for every step whether this side picks and records the cards
				// or replays them from the log.
				bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

				switch( m_State )
				{
					case STATE.IN:
					{
						// TargetPlayerの「ドロップ」カードを決める
						m_EnergyToDrop.TypeClear();
						
						if( is_play_player_log )
						{
							// 自分が使用している時のみ指定
							m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
							m_EnergyToDrop.SelectCardListFlow.NeedNum = E2D_SELECT_NUM;
						}
                        else
                        {
							// 自分が使用していない時は指定された番号に移動
							int energy_num = Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_0624.SELECT_ENERGY_NUM], 0, E2D_SELECT_NUM );
							// The count is clamped to 0..2, so a logged count of 5 reads only
							// Param[4] and Param[5], and a negative count reads nothing.
							m_EnergyToDrop.m_SelectNum = energy_num;
							for( int i = 0; i < energy_num; ++i )
                            {
								m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0624.SELECT_ENERGY_INDEX_1 + i] );
							}
						}

						m_EnergyToDrop.StartFlow( is_play_player_log, current_player, target_player );
						m_State = STATE.ENERGY_TO_DROP;
					}
					break;

					case STATE.ENERGY_TO_DROP:
					{
						if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) == true )
						{
							// The energy choices are only written into Param here; AddLog waits
							// until the deck step so both choices go out together.
							if( is_play_player_log )
							{
								// 選択したカードを保存する
								int energy_num = m_EnergyToDrop.m_SelectNum;
								PlayLogInfo.Param[(int)SKILL_PARAM_0624.SELECT_ENERGY_NUM] = energy_num;
								for( int i = 0; i < energy_num; ++i )
								{
									PlayLogInfo.Param[(int)SKILL_PARAM_0624.SELECT_ENERGY_INDEX_1 + i] = m_EnergyToDrop.m_SelectIndex[i];
								}
							}

                            // デッキから「バトル場」カードを決める(表向きドロー)
							m_DeckToBattle.TypeClear();
							
							if( is_play_player_log )
							{
								// 自分が使用している時のみ指定
								m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX ); // ドローは最大1枚
                                this.m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
								m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_LEVEL ); // レベルも条件
								
								// A minimum of 0 makes taking a deck card optional, so a replayed
								// count of 0 is valid.
								m_DeckToBattle.SelectCardListFlow.MinNum = 0;
								m_DeckToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;
								for( int i = 0 ; i < TARGET_CHARA_ID.Length ; ++i )
								{
									// Each listed ID is added with limit 1; MaxNum still caps the
									// total at one card.
									m_DeckToBattle.SelectCardListFlow.AddTargetCharaID( TARGET_CHARA_ID[i], SELECT_NUM );
								}
								// TARGET_LEVEL_BORDER is 2, and the constant's comment reads this
								// as level 2 or lower.
								m_DeckToBattle.SelectCardListFlow.TargetLevelBorder = TARGET_LEVEL_BORDER;
							}
							else
							{
								// 自分が使用していない時は指定された番号に移動
								int select_num = Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_0624.SELECT_DECK_NUM], 0, SELECT_NUM );
								// Clamped to 0..1, so a logged count of 3 still reads only
								// Param[7].
								m_DeckToBattle.m_SelectNum = select_num;
								for( int i = 0; i < select_num; ++i )
                                {
									m_DeckToBattle.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0624.SELECT_DECK_INDEX + i] );
								}

								// Bounded by the Param slots left after SELECT_DROP_INDEX so the
								// loop stays in range.
								int drop_num = Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_0624.SELECT_DROP_NUM], 0, PlayLogInfo.Param.Count() - (int)SKILL_PARAM_0624.SELECT_DROP_INDEX );
								for( int i = 0; i < drop_num; ++i )
								{
									m_DeckToBattle.AddDropIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0624.SELECT_DROP_INDEX + i] );
								}
							}

							m_DeckToBattle.StartFlow( is_play_player_log, current_player, target_player );
							m_State = STATE.DECK_TO_BATTLE;
						}
					}
					break;

					case STATE.DECK_TO_BATTLE:
					{
						if( m_DeckToBattle.UpdateFlow( phase, StateInfo, Info ) == true )
						{
							if( is_play_player_log )
							{
								// 選択したカードを保存する
								int select_num = m_DeckToBattle.m_SelectNum;
								PlayLogInfo.Param[(int)SKILL_PARAM_0624.SELECT_DECK_NUM] = select_num;
								for( int i = 0; i < select_num; ++i )
								{
									PlayLogInfo.Param[(int)SKILL_PARAM_0624.SELECT_DECK_INDEX + i] = m_DeckToBattle.m_SelectIndex[i];
								}

								// The deck flow also reports drop indices, with the count at
								// Param[8] and the indices from Param[9] on; the replaying side
								// feeds these back through AddDropIndex before it starts its own
								// flow.
								int drop_num = m_DeckToBattle.m_DropNum;
								PlayLogInfo.Param[(int)SKILL_PARAM_0624.SELECT_DROP_NUM] = drop_num;
								for( int i = 0; i < drop_num; ++i )
								{
									PlayLogInfo.Param[(int)SKILL_PARAM_0624.SELECT_DROP_INDEX + i] = m_DeckToBattle.m_DropIndex[i];
								}
								
								// One log entry holds both the energy and the deck choices.
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
							
							m_State = STATE.EXEC;
						}
					}
					break;

					// EXEC keeps returning true on each Update while the state stays non-NONE, so
					// IsRunning holds until Stop.
					case STATE.EXEC:
					{
						ret = true;
					}
					break;
				}

				return ret;
			}

			/// <summary>
			/// The ready flag is cleared along with the state, and Reset does exactly the same.
			/// </summary>
			public override void Stop()
			{
				IsReady = false;
				m_State = STATE.NONE;
			}

			public override void Reset()
			{
				Stop();
			}
        }
    }
}
