/*
 * An automatic skill that lets a player discard m_Hand_Drop_Num hand cards and then put one hand
 * card that matches m_Target_Cost and m_Target_Chara_Id onto the battle field. IsExecute watches
 * for the card being dropped while its place flag is set and latches m_WaitExec. Start then sends
 * the operating player to CONFIRM and the other side to CONNECT_WAITING. Update advances the STATE
 * machine by one step per call and returns true once END is reached. The other side replays the
 * choice from PlayLogInfo.Param, which AIPlayLog fills when the game is not PvP. Reset is called
 * at turn end and returns the skill to NONE.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    /// <summary>
    /// KO広場手札捨て
    /// </summary>
    public class DefaultKOHandDropPlace : SkillBase
    {
		#region Enum

		/// <summary>
		/// スキルパラメータ
		/// </summary>
		public enum SKILL_PARAM_SUB
		{
			/// <summary>
			/// Slots in PlayLogInfo.Param: slot 3 holds how many hand cards are dropped, and the
			/// n-th dropped card's PosIndex is read from slot 4 + n.
			/// </summary>
			SELECT_HAND_NUM		= 3,
			SELECT_HAND_INDEX_1 = 4,
			SELECT_HAND_INDEX_2 = 5,
		}

		/// <summary>
		/// CONFIRM_WAIT has no case in Update, so Update idles in that state until a confirm button
		/// callback moves the state on.
		/// </summary>
		private enum STATE
		{
			NONE = 0,
			CONFIRM,
			CONFIRM_WAIT,
			FADE_IN,
			HAND_TO_DROP,
			HAND_TO_BATTLE,
			CONNECT_WAITING,
			FADE_OUT,
			SKILL_CHECK,
            SKILL_UPDATE,
            END,
		}
		#endregion

		#region メンバ変数
		/// <summary>
		/// Runs the discard step, and is fed indices directly when the choice is replayed from a
		/// log.
		/// </summary>
		private MultiHandToDrop m_MultiHandToDrop = new MultiHandToDrop();
		private HandToBattle m_HandToBattle	= new HandToBattle();

		private SkillFlow m_SkillFlow		= new SkillFlow();

		/// <summary>
		/// Number of hand cards to discard; IsExecute needs strictly more cards in hand than this,
		/// so drop count 2 needs at least 3 hand cards.
		/// </summary>
		private int m_Hand_Drop_Num			= 0;
		/// <summary>
		/// Cost, character id and color together pick the card that is played after the discard;
		/// see GetTargetIndex.
		/// </summary>
		private int m_Target_Cost			= 0;
		private string m_Target_Chara_Id	= "";
		private string m_Target_Color		= "";

		private STATE m_State				= STATE.NONE;
		private Player m_CurrentPlayer		= null;
		/// <summary>
		/// Set when the place skill is seen and cleared once a trigger is consumed, when the card
		/// reaches the bullet position, or on Reset.
		/// </summary>
		private bool m_IsPlace				= false;
		/// <summary>
		/// Latch that makes IsExecute return true until Start clears it, even if the trigger
		/// conditions no longer hold.
		/// </summary>
		private bool m_WaitExec				= false;
		/// <summary>
		/// True only after the red confirm button; SKILL_CHECK then ends without the counter check.
		/// </summary>
		private bool m_SkipCounter			= false;
		#endregion

		#region パブリック関数

		public DefaultKOHandDropPlace()
		{
		}

		/// <summary>
		/// パラメーターセット
		/// </summary>
		public void SetHandDropNum( int num ){ m_Hand_Drop_Num = num; }
		public void SetTargetCost( int cost ){ m_Target_Cost = cost; }
		public void SetTargetCharaId( string chara_id ){ m_Target_Chara_Id = chara_id; }
		public void SetTargetColor( string color ){ m_Target_Color = color; }

		/// <summary>
		/// スキルタイプ取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}


		/// <summary>
		/// スキルエフェクト再生
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		/// <summary>
		/// エフェクトを再生するか
		/// </summary>
		public override bool IsPlayEffect()
		{
			return ( true );
		}


		/// <summary>
		/// スキル発動するか
		/// </summary>
		public override bool IsExecute(
			StateInfo	state_info,
			Player	current_player,
			Player	target_player )
		{
			// Triggers are evaluated only while idle; while a flow runs, IsExecute only watches
			// for turn end.
			if( m_State == STATE.NONE )
			{
				// 入場時スキルか
				if( IsPlaceSkill( StateInfo ) == true )
				{
					m_IsPlace = true;
				}

				// 戻ったら実行しない
				if( Info.Position == CardInfo.POSITION.BULLET )
				{
					m_IsPlace = false;
				}

				// A latched trigger returns true before the hero and hand checks below are re-run.
				if( m_WaitExec == true )
				{
					return true;
				}

				if( m_IsPlace == true )
				{
					//===================================
					// キャラバフ
					//===================================
					if( current_player.HeroCard.SysID == "135" && 
							current_player.GetCharacterCardCount() >= 3 )
					{
						m_IsPlace = false;
						return ( false );
					}

					// 手札がない
					if( current_player.HandCard.Count <= m_Hand_Drop_Num )
					{
						m_IsPlace = false;
						return ( false );
					}


					//===================================
					// 捨てる
					//===================================
					// アクションスキルでの捨てた時
					if( Info.IsAction( CardInfo.ACT_TYPE.DROP ) != null )
					{
						m_IsPlace = false;
						m_WaitExec = true;
						return ( true );
					}
					// 死んだ時
					// 手札破棄
					if( Info.Position == CardInfo.POSITION.DROP )
					{
						m_IsPlace = false;
						m_WaitExec = true;
						return ( true );
					}
				}
				return ( false );
			}
			else
			{
				// ターンが終了したらフラグリセット
				if( IsEndTurn( state_info ) == true )
				{
					// Reset clears m_State and m_IsPlace but leaves m_WaitExec as it is.
					Reset();
				}
			}

			return ( false );
		}

		/// <summary>
		/// 開始
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;

			// A second Start while a flow is running is refused with false.
			if( m_State == STATE.NONE )
			{
				PlayLogInfo	= log;
				m_WaitExec	= false;

				// 操作プレイヤーならば
				if( IsOperationPlayer( StateInfo, current_player ) == true )
				{
					Field.Instance.m_FieldUI.FadeIn( 0.4f );
					m_State = STATE.CONFIRM;
				}
				else
				{
					m_State = STATE.CONNECT_WAITING;
				}
				return true;
			}
			return ( false );
		}

		/// <summary>
		/// 更新
		/// true:終了
		/// </summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool result = false;

			switch( m_State )
			{
				case STATE.CONFIRM:
					{
						// The window and both callbacks are set up once, and the state moves
						// straight to CONFIRM_WAIT.
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Hand_Drop" ) );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

						// コンファームボタンの有効化
						Field.Instance.m_FieldUI.SetConfirmButtonActive( true );

						// 決定
						Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(()=>
							{
								// The red button skips the discard: it goes directly to FADE_OUT
								// with m_SkipCounter set, so the skill ends without a counter
								// check.
								SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

								Field.Instance.m_FieldUI.FadeOut( null, 0.2f );
								m_SkipCounter = true;
								m_State = STATE.FADE_OUT;
							 });

						// キャンセル
						Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(()=>
							{
								// The blue button continues into FADE_IN, which starts the discard
								// selection.
								SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

								Field.Instance.m_FieldUI.FadeOut( null, 0.2f );
								m_SkipCounter = false;
								m_State = STATE.FADE_IN;
							 });

						m_State = STATE.CONFIRM_WAIT;
					} break;

				case STATE.FADE_IN:
					{
						OpponentSelectIn( current_player, target_player, false );

						Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
						m_MultiHandToDrop.Clear();
						// The true argument lets the local player choose the cards, and exactly
						// m_Hand_Drop_Num cards are required.
						m_MultiHandToDrop.StartFlow( true, m_Hand_Drop_Num );
						m_State = STATE.HAND_TO_DROP;
					} break;

				case STATE.HAND_TO_DROP:
					{
						if( m_MultiHandToDrop.UpdateFlow( Info, current_player ) == true )
						{
							OpponentSelectEnd( current_player, target_player );


							int select_num = m_MultiHandToDrop.SelectNum;
							// If fewer cards were chosen than required, nothing is played and the
							// flow goes through FADE_OUT to SKILL_CHECK.
							if( select_num != m_Hand_Drop_Num )
							{
								// 捨てる処理失敗
								m_State = STATE.FADE_OUT;
								break;
							}


							bool is_operation = IsOperationPlayer( StateInfo, current_player );
							// The non-operating side chooses its own card from a copy of the hand;
							// with no matching card the skill ends without a counter check.
							if( is_operation == false )
							{
								// 相手プレイヤーは手札データから優先プレイカードを選択
								List<CardInfo> list = new List<CardInfo>( current_player.HandCard );
								int index  = GetTargetIndex( list );
								if( index != -1 )
								{
									// GetTargetIndex returns the card's PosIndex, not a list
									// position.
									m_HandToBattle.m_SelectHandIndex = index;
								}
								else
								{
									m_State = STATE.END;
									break;
								}
							}

							// Both filters are applied, so a playable card must have cost equal to
							// m_Target_Cost and the target character id.
							m_HandToBattle.SetTargetType( HandToBattle.TYPE.TARGET_LEVEL_EQUAL );
							m_HandToBattle.SetTargetType( HandToBattle.TYPE.TARGET_CHARA );
							m_HandToBattle.TargetLevel = m_Target_Cost;
							m_HandToBattle.AddTargetCharaID( m_Target_Chara_Id );
							m_HandToBattle.StartFlow( is_operation );
							m_State = STATE.HAND_TO_BATTLE;
						}
					} break;

				case STATE.HAND_TO_BATTLE:
					{
						if( m_HandToBattle.UpdateFlow( Info, current_player ) == true )
						{
							// The operating player fades out first; the other side goes straight
							// to the counter check.
							bool is_operation = IsOperationPlayer( StateInfo, current_player );
							if( is_operation == true )
							{
								m_State = STATE.FADE_OUT;
							}
							else
							{
								m_State = STATE.SKILL_CHECK;
							}
						}
					} break;

				case STATE.CONNECT_WAITING:
					{
						// マルチプレイじゃないならログ作成
						if( Setting.Instance.m_IsPvp == false )
						{
							PlayLogInfo	ai_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill( current_player, this );
							if ( ai_log != null )
							{
								PlayLog.Instance.AddLog( ai_log );
							}
						}

						// The opponent's clock runs while the log is awaited, and is stopped once
						// a log arrives.
						if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
						{
							SingletonMonoBehaviour<ChessClock>.Instance.CountStart( target_player.HeroCard.PlayerType );
						}
						PlayLogInfo log = PlayLog.Instance.GetLog();
						if( log != null )
						{
							SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

							if( log.LogType == PlayLogInfo.TYPE.SKILL )
							{
								PlayLogInfo	= log;

								OpponentSelectIn( current_player, target_player, false );

								m_MultiHandToDrop.Clear();
								// Rebuilds the opponent's discard from the log; a count of 0 (the
								// AIPlayLog default) ends the skill without discarding.
								int select_num = PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_HAND_NUM ];
								for( int n = 0; n < select_num; n++ )
								{
									m_MultiHandToDrop.m_SelectHandIndex.Add( PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1 + n ] );
								}
								if( select_num > 0 )
								{
									m_MultiHandToDrop.StartFlow( false, select_num );
									m_State = STATE.HAND_TO_DROP;
								}
								else
								{
									m_State = STATE.END;
								}
							}
						}
					} break;

				case STATE.FADE_OUT:
					{
						// The confirm UI is hidden only after the fade has finished.
						if( Field.Instance.m_FieldUI.IsFadeActive() == false )
						{
							Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
							Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

							m_State = STATE.SKILL_CHECK;
						}
					} break;

				case STATE.SKILL_CHECK:
					{
                        // カウンターの確認を飛ばすか
						if( m_SkipCounter == true )
						{
							m_State = STATE.END;
						}
						else
						{
							// Gives the other player a chance to respond with an interrupting
							// skill before the flow ends.
							if( m_SkillFlow.CheckInterruptSkill( StateInfo, current_player, target_player ) == true )
							{
								m_SkillFlow.StartAppearCounter( phase, StateInfo, current_player, target_player );
								m_State = STATE.SKILL_UPDATE;
							}
							else
							{
								m_State = STATE.END;
							}
						}
					} break;

                case STATE.SKILL_UPDATE:
					{
						if( m_SkillFlow.UpdateCounter() == true )
						{
							m_State = STATE.END;
						}
					} break;

				// END returns true on every call until Reset moves the state back to NONE.
				case STATE.END:
					{
						result = true;
					} break;
			}

			return ( result );
		}

		/// <summary>
		/// リセット
		/// </summary>
		public override void Reset()
		{
			m_State		= STATE.NONE;
			m_IsPlace	= false;
		}


		public override void AIPlayLog( PlayLogInfo ai_log, Player current_player, Player target_player )
		{
			base.AIPlayLog( ai_log, current_player, target_player );

			// Defaults mean no discard; they stay in place whenever one of the checks below
			// returns early.
			ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_HAND_NUM ]	= 0;
			ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1 ]	= -1;
			ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_2 ]	= -1;

			// With IsEvert true and two or more character cards, the AI declines the skill.
			if( current_player.HeroCard.IsEvert() == true )
			{
				int count = current_player.GetCharacterCardCount();
				if( count >= 2 )
				{
					return;
				}
			}

			List<CardInfo> list = new List<CardInfo>( current_player.HandCard );
			// The AI needs the drop count plus one card to keep, so drop count 2 needs 3 hand
			// cards.
			if( list.Count >= m_Hand_Drop_Num + 1 )
			{
				// 広場に残す手札を選択
				int select = -1;
				// The card to keep is the first hand card that matches all three targets; its
				// PosIndex is then turned into a list position.
				select = GetTargetIndex( list );

				// 捨てる手札を確定させる為、データ上から削除
				int target_index = -1;
				for( int n = 0; n < list.Count; n++ )
				{
					if( list[ n ].PosIndex == select )
					{
						target_index = n;
						break;
					}
				}

				if( select != -1 )
				{
					list.RemoveAt( target_index );

					ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_HAND_NUM ] = m_Hand_Drop_Num;

					int count = 0;

					// The remaining cards are split into non-extra cards (fandam_list) and extra
					// cards (other_list).
					List<CardInfo> fandam_list = new List<CardInfo>( list );
					List<CardInfo> other_list = new List<CardInfo>( list );
					fandam_list.RemoveAll( info=>info.IsExtraCard() == true );
					other_list.RemoveAll( info=>info.IsExtraCard() == false );

					// Extra cards are discarded first, up to m_Hand_Drop_Num.
					for( int n = 0; n < other_list.Count; n++ )
					{
						if( other_list[ n ].IsExtraCard() )
						{
							ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1 + count ] = other_list[ n ].PosIndex;
							count++;

							if( count == m_Hand_Drop_Num )
							{
								break;
							}
						}
					}

					if( count < m_Hand_Drop_Num )
					{
						// Any shortfall is filled with non-extra cards in descending ComboPower
						// order; powers 1, 5, 3 become 5, 3, 1, so the strongest are dropped
						// first.
						fandam_list.Sort( delegate(CardInfo x, CardInfo y){
								return ( -x.ComboPower.CompareTo( y.ComboPower ) );
							});

						for( int n = 0; n < fandam_list.Count; n++ )
						{
							ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1 + count ] = fandam_list[ n ].PosIndex;
							count++;

							if( count == m_Hand_Drop_Num )
							{
								break;
							}
						}
					}
				}
			}
		}
		#endregion

		#region プライベート関数

		/// <summary>
		/// リストからターゲットカードを選ぶ
		/// </summary>
		public int GetTargetIndex( List<CardInfo> list )
		{
			// Returns the PosIndex of the first card that matches cost, character id and color, or
			// -1 if none does.
			int result = -1;
			for( int n = 0; n < list.Count; n++ )
			{
				if( list[ n ].Cost == m_Target_Cost &&
					list[ n ].CharaID == m_Target_Chara_Id &&
					list[ n ].Color == m_Target_Color )
				{
					return ( list[ n ].PosIndex );
				}
			}
			return -1;
		}
		#endregion
    }
}
