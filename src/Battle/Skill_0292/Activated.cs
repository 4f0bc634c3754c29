/*
 * Runs an activated main-phase skill as a state machine: the card must sit in the HERO position on
 * its owner's main phase. IsExecute gates it and Start drops one life card. Update then lets the
 * local player pick up to one matching deck card, or rebuilds that pick from the play log for the
 * other side. If the character area would overflow, Update loops battle-area drops, then moves the
 * pick to the character area, shuffles the deck and waits for card movement to finish. The chosen
 * indices are written into PlayLogInfo.Param so both sides replay the same result.
 */
using System.Collections.Generic;

namespace Battle
{
    namespace Skill_0292
    {
		// 【DS-VS01】最前線基地(Sec.17)
		public class Activated : SkillBase
		{
			/// <summary>
			/// Slots in PlayLogInfo.Param for this skill. Each _1/_2 pair is consecutive, so the
			/// code addresses slot i as the _1 value plus i.
			/// </summary>
			public enum SKILL_PARAM_0292
			{	// Logに記録する際の追加情報
				SELECT_HAND_INDEX = 3,	// 引いた事があるかどうか

				/// <summary>
				/// Number of deck cards picked, from 0 to SELECT_NUM; CONNECT_MOVE reads it back
				/// and clamps it.
				/// </summary>
				SELECT_DECK_NUM = 4,
				SELECT_DECK_INDEX_1 = 5,
				SELECT_DECK_INDEX_2 = 6,

				/// <summary>
				/// Number of battle-area drops needed, equal to the pick count plus the current
				/// character count minus Defines.CHARA_PLACE_MAX when positive, otherwise 0.
				/// </summary>
				SELECT_DROP_NUM = 7,
				SELECT_DROP_INDEX_1 = 8,
				SELECT_DROP_INDEX_2 = 9,
			};

			/// <summary>
			/// Steps driven by Update. DECK_SELECT_OUT has no case, so Update returns false until
			/// the Out callback moves on to BATTLE_DROP_CHECK.
			/// </summary>
			private enum STATE
			{
				NONE,			        //	初期状態

				LIFE_DROP,				//	ライフドロップフロー
				DECK_SELECT,			//	デッキ選択
				DECK_SELECT_OUT,		//	デッキ選択終了
				BATTLE_DROP_CHECK,		//	戦闘エリアドロップチェック
				BATTLE_DROP,			//	戦闘エリアドロップ
				DECK_MOVE,				//	デッキ移動
				CONNECT_MOVE,			//	通信接続時のカード移動
				EXEC,					//	実行
			};

            /// <summary>
            /// Caps the deck pick and sizes the selection, move-end and drop-index arrays; it is
            /// also the life-drop count given to LifeToDrop.
            /// </summary>
            private const int SELECT_NUM = 1;
			private STATE m_State = STATE.NONE;

			/// <summary>
			/// Turn in which IsExecute last found the skill ready.
			/// </summary>
			private int m_ExecTurn;
			private StateInfo m_StateInfo;

            /// <summary>
            /// Only entries below m_SelectNum are valid for the current activation.
            /// </summary>
            private Card[] m_SelectCard = new Card[SELECT_NUM];
            /// <summary>
            /// Per-card flag so the aura effect and sound play once when that card stops moving.
            /// </summary>
            private bool[] m_MoveEnd = new bool[SELECT_NUM];
            private int m_SelectNum;
            private int m_DropNum;
			/// <summary>
			/// Number of battle-area drops finished so far. It also picks the log slot and the
			/// logged index used for the next drop.
			/// </summary>
			private int m_DropCnt;
            /// <summary>
            /// Drop indices read from the log when replaying the other side's action.
            /// </summary>
            private int[] m_DropIndex = new int[SELECT_NUM];

            private LifeToDrop m_LifeToDrop = new LifeToDrop();
			private BattleToDrop m_BattleToDrop = new BattleToDrop();

            /// <summary>
            /// Feature filter passed to the deck selection list, so only cards with this feature
            /// can be picked.
            /// </summary>
            private readonly string TARGET_FEATURE_ID = "フリーザ軍";
            
            //	生成
			public static SkillBase Create()
			{
				return new Activated();
			}

			public override SKILL_TYPE GetSkillType()	{	return SKILL_TYPE.ACTIVATED_MAIN;				}
			
			public override void PlaySkillEffect()
			{
				// スキルエフェクトの再生
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
			}

			public override bool IsPlayEffect()	{	return false;	}
			
			//	動作中か
			//	戻り値		true:flow中		false:no run
			public override bool IsRunning(Player current_player, Player target_player)
			{
				// Any state other than NONE counts as running, including the wait in
				// DECK_SELECT_OUT.
				if ( m_State != STATE.NONE )	return true;

				return false;
			}

			//	発動できるか
			//	戻り値		true:発動できる false:できない
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				// From NONE, readiness needs an enabled skill, the MAIN phase, the owner's turn
				// and the card in the HERO position.
				if ( m_State == STATE.NONE )
				{
					// スキルが有効かどうかチェック
					if ( !IsEnableSkill(current_player, target_player) )	{	return SetReady(false);		}

					//	ターンフェイズがメインかチェック
					if ( state_info.Phase != StateInfo.PHASE.MAIN )			{	return SetReady(false);		}

					//	自分のターンかどうかチェック
					if ( !IsCurrentTurn(state_info, current_player) )		{	return SetReady(false);		}

					//	ヒーローズに居るかどうか
					if ( Info.Position == CardInfo.POSITION.HERO )
					{
						// Stores the turn and state info at the moment the skill becomes ready.
						m_ExecTurn = state_info.Turn;
                        m_StateInfo = state_info;
						return SetReady(true);
					}

					return SetReady(false);
				}
				else
				{
					//	ターンを跨いでいたら終了する
					if ( m_ExecTurn == state_info.Turn )					{	return SetReady(false);		}
				}

				return true;
			}

			//	発動
			//	戻り値		true:発動中 false:発動しない
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				// Only a skill at rest can start. Calling Start while a flow runs stops it and
				// returns false.
				if ( m_State == STATE.NONE )
				{
                    // Clears the per-card flags so the aura and sound play again on every
                    // activation.
                    for( int i = 0; i < SELECT_NUM; i++ )
					{
						m_MoveEnd[i] = false;
					}

					PlayLogInfo = log;

                    // プレイヤーの行動ログなら
                    if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
                    {
                        // LIFEが１枚なら
                        if( current_player.LifeCard.Count == 1 ){
                            // 取得枚数
                            PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DECK_NUM] = 0;
                            // With exactly one life card, the log is saved right away with an
                            // empty deck pick and no indices, before the life drop starts.
                            PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DECK_INDEX_1] = -1;
                            PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DECK_INDEX_2] = -1;
                            // ログを保存
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }
                    }

                    // ライフドロップを１枚落とす
                    m_LifeToDrop.StartFlow(SELECT_NUM);
                    // The life-drop flow started above runs first; Update advances it in
                    // LIFE_DROP.
                    m_State = STATE.LIFE_DROP;
                    return true;
                }
				else
				{
					Stop();
				}

				return false;
			}

			//	更新
			//	戻り値		true:終了		false:更新中
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				// Stays false until EXEC sees that no picked card is still moving.
				bool ret = false;

				switch( m_State )
				{
				// Waits for the life drop to finish, then branches: the local player picks
				// interactively, the other side replays from the log.
				case STATE.LIFE_DROP:
					if (m_LifeToDrop.UpdateFlow(phase, current_player, target_player))
					{
                        // プレイヤーの行動ログなら
                        if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
                        {
                            // Sets up the deck list: 0 to SELECT_NUM cards, filtered by feature, a
                            // level border of 2 and the no-skill check.
                            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

                            Field.Instance.m_SelectCardListFlow.TypeClear();
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL);
                            Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);
                            Field.Instance.m_SelectCardListFlow.TargetLevelBorder = 2;
                            Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                            Field.Instance.m_SelectCardListFlow.MinNum = 0;
                            Field.Instance.m_SelectCardListFlow.AddTargetFeatureID(TARGET_FEATURE_ID);
                            Field.Instance.m_HandScrollList.End();
                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
                            // Opens the list over this player's DECK position.
                            Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);

							m_State = STATE.DECK_SELECT;
						}
                        else
                        {
                            // The other side's action is rebuilt from the logged parameters, with
                            // no UI.
                            m_State = STATE.CONNECT_MOVE;
                        }
					}
					break;

				// Keeps the chess clock running for this player while they choose.
				case STATE.DECK_SELECT:
					// チェス時計が止まってたら再開させる
					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())		{	SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);  }

					if (Field.Instance.m_SelectCardListFlow.Update())
					{
						// Once the choice is confirmed, the clock stops and the list closes. The
						// work continues in the Out callback.
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
						Field.Instance.m_SelectCardListFlow.Out(delegate() {

                            // ログ初期化
                            PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DECK_NUM] = 0;       // 取得枚数
                            // Clears every slot first, so unused index slots stay -1 and counts
                            // stay 0 when nothing is picked.
                            PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DECK_INDEX_1] = -1;
                            PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DECK_INDEX_2] = -1;
                            PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DROP_NUM]     = 0;   // ドロップ数
                            PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DROP_INDEX_1] = -1;
                            PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DROP_INDEX_2] = -1;

                            // 選択枚数
                            m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();

                            PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DECK_NUM] = m_SelectNum;
                            for( int i = 0; i < m_SelectNum; i++ )
                            {
                                m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
                                // Logs each card's deck PosIndex, which CONNECT_MOVE uses to index
                                // the deck list on the other side.
                                PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DECK_INDEX_1 + i] = m_SelectCard[i].Info.PosIndex;
                            }

                            // ドロップが必要かどうか
							if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX ){
                                // Worked example: with 1 card picked, 5 characters on the field
                                // and a limit of 5, this logs 1 + 5 - 5 = 1 drop.
                                PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DROP_NUM]     = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;          // ドロップ数
                            }

							// Resets the drop counter before the drop check loop begins.
							m_DropCnt = 0;
							m_State = STATE.BATTLE_DROP_CHECK;
						});

						// Parks the machine until the Out callback sets BATTLE_DROP_CHECK.
						m_State = STATE.DECK_SELECT_OUT;
					}
					break;

				case STATE.CONNECT_MOVE:
                    // Clamps the logged count to 0..SELECT_NUM before it is used as a loop bound.
                    m_SelectNum = PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DECK_NUM];
                    if( m_SelectNum < 0 )           m_SelectNum = 0;
                    if( m_SelectNum > SELECT_NUM )  m_SelectNum = SELECT_NUM;

                    List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                    for( int i = 0; i < m_SelectNum; i++ ){
                        int no = PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DECK_INDEX_1 + i];
                        // Stops at the first out-of-range index and keeps only the valid picks.
                        // For example, a logged count of 1 with index -1 leaves m_SelectNum at 0.
                        if( no < 0 || no >= deck.Count ){
                            m_SelectNum = i;
                            break;
                        }
                        m_SelectCard[i] = deck[no].Card;
                    }

                    // Copies logged drop indices, bounded by both the logged drop count and the
                    // array length.
                    for( int i = 0; i < PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DROP_NUM] && i < m_DropIndex.Length; i++ ){
                        m_DropIndex[i] = PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DROP_INDEX_1 + i];
                    }
					
					m_DropCnt = 0;
                    m_State = STATE.BATTLE_DROP_CHECK;
					break;

                case STATE.BATTLE_DROP_CHECK:
                    // Re-evaluated after each drop. Once dropping has brought the pick plus the
                    // characters within the limit, the flow moves on to DECK_MOVE.
                    if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX ){
                        m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;

                        if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) ){
                            // The local player chooses which battle card to drop.
                            m_BattleToDrop.StartFlow( true,              0, StateInfo.IsBattleChange, false, false );
                        }else{
							// The other side drops the card at the logged index for the current
							// drop number.
							m_BattleToDrop.StartFlow( false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange, false, false );
                        }
						m_State = STATE.BATTLE_DROP;
					}
					else
					{
						m_State = STATE.DECK_MOVE;
					}
					break;

				case STATE.BATTLE_DROP:
					// After each completed drop, the local player's choice is logged in the slot
					// for this drop number, and the count check runs again.
					if ( m_BattleToDrop.UpdateFlow(Info, current_player) )
					{
                        if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
                        {   // 実際に選んだカードを記録しておく
                            PlayLogInfo.Param[(int) SKILL_PARAM_0292.SELECT_DROP_INDEX_1 + m_DropCnt] = m_BattleToDrop.m_DropIndex;
                        }

                        m_DropCnt++;
						m_State = STATE.BATTLE_DROP_CHECK;
					}
					break;

				case STATE.DECK_MOVE:
                    // Reached once no drop is needed or every needed drop is done.
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                    // プレイヤーの行動ログなら記録しておく
                    if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
                    {
                        // Saved only here, after all drop indices are written, so the log is
                        // complete.
                        PlayLog.Instance.AddLog( PlayLogInfo );
                    }

                    for( int i = 0; i < m_SelectNum; i++ )
                    {
                        m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);				// 制御
                        m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
                        m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
                        // Places each pick after the current characters. PosNum gives the total
                        // including all picks.
                        m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
                        m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;
                        // Staggers the cards' movement by 0.5 seconds per card; the first card
                        // moves at once.
                        float delay = i * 0.5f;
                        m_SelectCard[i].SetDelay(delay);

                        // 移動
                        current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
                    }

                    if( m_SelectNum > 0 ){
                        // Checks for deck-out only when a card actually left the deck.
                        phase.CheckDeckOut(current_player, target_player);
                    }

                    // デッキをシャッフル
                    current_player.Deck.Shuffle();
                    // After the shuffle, renumbers deck cards 0..n-1, sets their count to n and
                    // marks them as moving.
                    List<CardInfo> deck_card = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
                    for( int i = 0; i < deck_card.Count; i++ ){
                        deck_card[i].PosIndex = i;
                        deck_card[i].PosNum = deck_card.Count;
                        deck_card[i].SetState( CardInfo.STATE.MOVE, true );
                        deck_card[i].SetState( CardInfo.STATE.CONTROL, false );
                    }
                    // デッキカウンター表示更新
                    Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);

					// EXEC then waits for the move animations.
					m_State = STATE.EXEC;
					break;

				// Plays the aura and sound for each card as its MOVE state clears. The flow ends
				// only when no picked card is still moving; with 0 picks it ends at once.
				case STATE.EXEC:
					// カード移動が終了したらバトルエリアの取得フェイズに移る
					bool is_move = false;

					for( int i = 0; i < m_SelectNum; i++ )
					{
						if ( m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE) )									is_move = true;
						else																						
						{
							if ( !m_MoveEnd[i] )
							{
								// オーラエフェクトの再生
								EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot());

								// SEを再生
								DSM.Play("SE", "18_cardset");

								m_MoveEnd[i] = true;
							}
						}
					}

					// カードが移動していなかったらフローを終了する
					if ( is_move == false )
					{
						ret = true;
					}
					break;
				}

				return ret;
			}

			//	停止
			public override void Stop()
			{
				// Returning to NONE makes IsRunning false and lets IsExecute evaluate afresh.
				m_State = STATE.NONE;
			}

			//	完全リセット
			public override void Reset()
			{
				// A full reset does no more than stop the flow.
				Stop();
			}
        }
	}
}
