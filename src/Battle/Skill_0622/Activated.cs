/*
 * Runs a main-phase activated skill as a state machine. IsExecute allows it only when the skill is
 * enabled, it is the owner's turn, the card is in the CHARACTER or HERO position, the phase is
 * MAIN and there are at least five energy cards. Start moves the state from NONE to IN, and each
 * Update call then advances IN, ENERGY_TO_DROP, DECK_TO_BATTLE and EXEC in that order. Five energy
 * cards are chosen through m_EnergyToDrop, then up to one deck card matching TARGET_CHARA_ID
 * through m_DeckToBattle. The acting client writes its choices into PlayLogInfo.Param and sends
 * them; the other client reads the same slots back to replay them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Battle
{
    namespace Skill_0622
	{
		public class Activated : SkillBase //メインスキル
		{
			//START,エネルギーからドロップ,デッキから表向きドロー
			public enum SKILL_PARAM_0622
			{
				/// <summary>
				/// Values are indices into PlayLogInfo.Param, starting at 3: the energy count is at
				/// 3 and its five index slots at 4 to 8, the deck count at 9 with one index slot at
				/// 10, the drop count at 11, and drop indices from 12 to the end of Param.
				/// </summary>
				SELECT_ENERGY_NUM = 3,
				SELECT_ENERGY_INDEX_1,
				SELECT_ENERGY_INDEX_2,
				SELECT_ENERGY_INDEX_3,
				SELECT_ENERGY_INDEX_4,
				SELECT_ENERGY_INDEX_5,
				SELECT_DECK_NUM,
				SELECT_DECK_INDEX,
				SELECT_DROP_NUM,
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
            /// <summary>
            /// E2D_SELECT_NUM is both the minimum energy count that enables the skill and the exact
            /// number of energy cards to pick; SELECT_NUM caps deck picks, matching the single
            /// SELECT_DECK_INDEX slot.
            /// </summary>
            private const int E2D_SELECT_NUM = 5;
            private const int SELECT_NUM = 1;			
			protected STATE m_State = STATE.NONE;
			private readonly string TARGET_CHARA_ID = "魔導師バビディ";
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
				// Only the entry state plays the effect, so nothing is played once the selection
				// flows are under way.
				if( m_State == STATE.IN )
				{
                    EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f);
				}
			}

			public override bool IsRunning( Player current_player, Player target_player )
			{
				// The skill counts as running from Start until Stop or Reset puts the state back
				// to NONE, including while it sits in EXEC.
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
					// Before starting, every check below must pass; SetReady stores the readiness
					// and its result is returned as the answer.
					if( !IsEnableSkill( current_player, target_player ) )
					{
						return SetReady( false );
					}

					if( !IsCurrentTurn( state_info, current_player ) )
					{
						return SetReady( false );
					}

                    if( Info.Position != CardInfo.POSITION.CHARACTER && Info.Position != CardInfo.POSITION.HERO )
					{
						return SetReady( false );
					}

                    if ( state_info.Phase != Battle.StateInfo.PHASE.MAIN )
                    {
						return SetReady( false );
                    }
					
                    // エネルギーが5枚ある時のみ使用可能であることをチェックする
                    if( current_player.EnergyCard.Count < E2D_SELECT_NUM )
					{
						return SetReady( false );
					}

					return SetReady( true );
				}
				else
				{
					// While running, readiness is cleared until the turn ends; then true is
					// returned without touching IsReady.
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
					// A Start while already running stops the skill and returns false instead of
					// restarting it.
					SetReady(false);
					PlayLogInfo = log;
					m_State = STATE.IN;
					return true;
				}

				Stop();
				return false;
			}

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool ret = false;

				// This flag picks the role for every state: true means this client chooses cards
				// and records them, false means the choices are replayed from PlayLogInfo.Param.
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
							// The acting player must pick exactly E2D_SELECT_NUM (5) energy cards.
							m_EnergyToDrop.SelectCardListFlow.NeedNum = E2D_SELECT_NUM;
						}
                        else
                        {
							// 自分が使用していない時は指定された番号に移動
							int energy_num = Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_0622.SELECT_ENERGY_NUM], 0, E2D_SELECT_NUM );
							m_EnergyToDrop.m_SelectNum = energy_num;
							for( int i = 0; i < energy_num; ++i )
                            {
								m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0622.SELECT_ENERGY_INDEX_1 + i] );
							}
						}

						// The flow starts only after its selection type or replayed indices are
						// set; the state then waits in ENERGY_TO_DROP until UpdateFlow reports
						// completion.
						m_EnergyToDrop.StartFlow( is_play_player_log, current_player, target_player );
						m_State = STATE.ENERGY_TO_DROP;
					}
					break;

					case STATE.ENERGY_TO_DROP:
					{
						// UpdateFlow is polled once per Update. The energy picks are saved and the
						// deck step is set up only after it returns true, so the two selections
						// never overlap.
						if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) == true )
						{
							if( is_play_player_log )
							{
								// 選択したカードを保存する
								int energy_num = m_EnergyToDrop.m_SelectNum;
								// The count and indices go into the same slots the replay branch
								// reads, so the other client rebuilds the identical selection.
								PlayLogInfo.Param[(int)SKILL_PARAM_0622.SELECT_ENERGY_NUM] = energy_num;
								for( int i = 0; i < energy_num; ++i )
								{
									PlayLogInfo.Param[(int)SKILL_PARAM_0622.SELECT_ENERGY_INDEX_1 + i] = m_EnergyToDrop.m_SelectIndex[i];
								}
							}

                            // デッキから「バトル場」カードを決める(表向きドロー)
							m_DeckToBattle.TypeClear();
							
							if( is_play_player_log )
							{
								// 自分が使用している時のみ指定
								m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
                                this.m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
                                // 該当キャラの枚数分を候補に
                                List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                                // exist counts deck cards whose CharaID contains TARGET_CHARA_ID,
                                // and NeedNum becomes the smaller of exist and SELECT_NUM: with
                                // three matches the player must pick 1, and with none NeedNum is
                                // 0.
                                int exist = 0;
                                for (int idx = 0; idx < deck.Count; ++idx)
                                {
                                    if (CardTable.IsContainChar(deck[idx].CharaID, TARGET_CHARA_ID))
                                    {
                                        exist++;
                                    }
                                }
                                m_DeckToBattle.SelectCardListFlow.NeedNum = (exist > SELECT_NUM) ? SELECT_NUM : exist;
								m_DeckToBattle.SelectCardListFlow.AddTargetCharaID( TARGET_CHARA_ID, SELECT_NUM );
                            }
							else
							{
								// 自分が使用していない時は指定された番号に移動
								int select_num = Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_0622.SELECT_DECK_NUM], 0, SELECT_NUM );
								m_DeckToBattle.m_SelectNum = select_num;
								for( int i = 0; i < select_num; ++i )
                                {
									m_DeckToBattle.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0622.SELECT_DECK_INDEX + i] );
								}

								// Drop indices have no fixed number of slots, so the count is
								// clamped to the slots left after SELECT_DROP_INDEX. For example,
								// with a Param length of 20, at most 8 indices are read, from
								// slots 12 to 19.
								int drop_num = Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_0622.SELECT_DROP_NUM], 0, PlayLogInfo.Param.Count() - (int)SKILL_PARAM_0622.SELECT_DROP_INDEX );
								for( int i = 0; i < drop_num; ++i )
								{
									m_DeckToBattle.AddDropIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0622.SELECT_DROP_INDEX + i] );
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
							// Only the acting client writes the deck and drop choices, and it
							// sends one log after both flows finish, so that log carries the
							// energy, deck and drop selections together.
							if( is_play_player_log )
							{
								// 選択したカードを保存する
								int select_num = m_DeckToBattle.m_SelectNum;
								PlayLogInfo.Param[(int)SKILL_PARAM_0622.SELECT_DECK_NUM] = select_num;
								for( int i = 0; i < select_num; ++i )
								{
									PlayLogInfo.Param[(int)SKILL_PARAM_0622.SELECT_DECK_INDEX + i] = m_DeckToBattle.m_SelectIndex[i];
								}

								int drop_num = m_DeckToBattle.m_DropNum;
								PlayLogInfo.Param[(int)SKILL_PARAM_0622.SELECT_DROP_NUM] = drop_num;
								for( int i = 0; i < drop_num; ++i )
								{
									PlayLogInfo.Param[(int)SKILL_PARAM_0622.SELECT_DROP_INDEX + i] = m_DeckToBattle.m_DropIndex[i];
								}
								
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
							
							// EXEC is terminal: Update returns true on every call from here until
							// Stop resets the state.
							m_State = STATE.EXEC;
						}
					}
					break;

					case STATE.EXEC:
					{
						ret = true;
					}
					break;
				}

				return ret;
			}

			public override void Stop()
			{
				// Stop and Reset both clear readiness and return the state to NONE, which
				// re-enables the entry checks in IsExecute and lets Start succeed again.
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
