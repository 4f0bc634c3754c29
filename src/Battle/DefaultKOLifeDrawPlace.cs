/*
 * An automatic skill that moves life cards into the hand and then puts a hand card that matches
 * m_Target_Cost and m_Target_Chara_Id onto the battle field. It can only fire when the hero's
 * Color is "3" and CardTable.IsFeatureFurizaGun passes for the hero's FeatureID. The operating
 * player picks 1 to m_Life_Draw_Num life cards through LifeToHand and then goes to HandToBattle.
 * The other side replays the choice from PlayLogInfo.Param through LifeDrawToHand, using the life
 * count in slot 3 and the hand PosIndex in slot 4. AIPlayLog fills both slots when the game is not
 * PvP. Update returns true from END until Reset.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    /// <summary>
    /// KO広場LIFE→ドロー
    /// </summary>
    public class DefaultKOLifeDrawPlace : SkillBase
    {
		#region Enum

		/// <summary>
		/// スキルパラメータ
		/// </summary>
		public enum SKILL_PARAM_SUB
		{
			/// <summary>
			/// Param slot 3 holds the number of life cards drawn, and slot 4 holds the PosIndex of
			/// the hand card to play, or -1.
			/// </summary>
			SELECT_LIFE_NUM		= 3,
			SELECT_HAND_INDEX_1 = 4,
		}

		private enum STATE
		{
			NONE = 0,
			SELECT,
			FADE_IN,
			LIFE_TO_DRAW,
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
		/// LifeToHand is the interactive selection; LifeDrawToHand replays a given count for the
		/// non-operating side.
		/// </summary>
		private LifeToHand m_LifeToHand			= new LifeToHand();
		private LifeDrawToHand m_LifeDrawToHand	= new LifeDrawToHand();
		private HandToBattle m_HandToBattle		= new HandToBattle();
		private SkillFlow m_SkillFlow			= new SkillFlow();

		/// <summary>
		/// Upper bound of the life selection; the minimum is fixed at 1 in Start.
		/// </summary>
		private int m_Life_Draw_Num				= 0;
		private int m_Target_Cost				= 0;
		private string m_Target_Chara_Id		= "";
		private string m_Target_Color			= "";
		/// <summary>
		/// SysID that AIPlayLog prefers among the matching hand cards.
		/// </summary>
		private string m_PreferentiallyId		= "";

		private STATE m_State					= STATE.NONE;
		private Player m_CurrentPlayer			= null;
		private bool m_IsPlace					= false;
		/// <summary>
		/// Latch that keeps IsExecute true until Start clears it.
		/// </summary>
		private bool m_WaitExec					= false;
		#endregion

		#region パブリック関数

		public DefaultKOLifeDrawPlace()
		{
		}

		/// <summary>
		/// パラメーターセット
		/// </summary>
		public void SetLifeDrawNum( int num ){ m_Life_Draw_Num = num; }
		public void SetTargetCost( int cost ){ m_Target_Cost = cost; }
		public void SetTargetCharaId( string chara_id ){ m_Target_Chara_Id = chara_id; }
		public void SetTargetColor( string color ){ m_Target_Color = color; }
		public void SetPreferentiallySysId( string sys_id ){ m_PreferentiallyId = sys_id; }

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
			if( m_State == STATE.NONE )
			{
				// The hero checks run before the latch test, so a latched trigger still yields
				// false when they fail.
				if( current_player.HeroCard.Color != "3" )
				{
					return ( false );
				}
				if( CardTable.IsFeatureFurizaGun( current_player.HeroCard.FeatureID ) == false )
				{
					return ( false );
				}
				if( m_WaitExec == true )
				{
					return true;
				}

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

				// Unlike the hand drop variant, there is no hand size check; only the hero check
				// below can veto.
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

			if( m_State == STATE.NONE )
			{
				PlayLogInfo	= log;
				m_WaitExec	= false;

				// 操作プレイヤーならば
				if( IsOperationPlayer( StateInfo, current_player ) == true )
				{

					// The selection type is cleared before it is set, and the player must take
					// between 1 and m_Life_Draw_Num cards, e.g. 1 or 2 when the limit is 2.
					m_LifeToHand.TypeClear();
					// LIFE枚数選択
					m_LifeToHand.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
					m_LifeToHand.SelectCardListFlow.MinNum = 1;
					m_LifeToHand.SelectCardListFlow.MaxNum = m_Life_Draw_Num;
					m_LifeToHand.StartFlow( true, current_player, target_player );

					m_State = STATE.SELECT;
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
				case STATE.SELECT:
					{
						// Once the life selection finishes, the operating player goes straight to
						// HandToBattle.
						if( m_LifeToHand.UpdateFlow( phase, StateInfo, Info ) == true )
						{
							bool is_operation = IsOperationPlayer( StateInfo, current_player );


							m_HandToBattle.SetTargetType( HandToBattle.TYPE.TARGET_LEVEL_EQUAL );
							m_HandToBattle.SetTargetType( HandToBattle.TYPE.TARGET_CHARA );
							m_HandToBattle.TargetLevel = m_Target_Cost;
							m_HandToBattle.AddTargetCharaID( m_Target_Chara_Id );
							m_HandToBattle.StartFlow( is_operation );
							m_State = STATE.HAND_TO_BATTLE;
						}
					} break;

				case STATE.LIFE_TO_DRAW:
					{
						if( m_LifeDrawToHand.UpdateFlow( phase, current_player, target_player ) == true )
						{
							OpponentSelectEnd( current_player, target_player );


							bool is_operation = IsOperationPlayer( StateInfo, current_player );
							if( is_operation == false )
							{
								// The log value may be -1 (the AIPlayLog default), which
								// SKILL_CHECK treats as nothing played.
								m_HandToBattle.m_SelectHandIndex = PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1 ];
							}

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
							bool is_operation = IsOperationPlayer( StateInfo, current_player );
							if( is_operation == false )
							{
								m_State = STATE.SKILL_CHECK;
							}
							else
							{
								// A zero-length fade, so FADE_OUT only waits for IsFadeActive to
								// clear.
								Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
								m_State = STATE.FADE_OUT;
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

								// A life count of 0 or less ends the skill without drawing.
								int select_num = PlayLogInfo.Param[ (int)SKILL_PARAM_SUB.SELECT_LIFE_NUM ];
								if( select_num > 0 )
								{
									m_LifeDrawToHand.StartFlow( select_num );
									m_State = STATE.LIFE_TO_DRAW;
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
						if( Field.Instance.m_FieldUI.IsFadeActive() == false )
						{
							m_State = STATE.SKILL_CHECK;
						}
					} break;

				case STATE.SKILL_CHECK:
					{
                        // 手札に加えてないなら処理スキップ
						if( m_HandToBattle.m_SelectHandIndex == -1 )
						{
							m_State = STATE.END;
						}
						else
						{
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

				case STATE.END:
					{
						// The confirm UI is hidden on every END call until Reset.
						Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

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

			// Defaults are one life card and no card to play; they stand if the IsEvert check
			// returns early.
			ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_LIFE_NUM ]		= 1;
			ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1 ]	= -1;

			if( current_player.HeroCard.IsEvert() == true )
			{
				int count = current_player.GetCharacterCardCount();
				if( count >= 2 )
				{
					return;
				}
			}
			List<CardInfo> list = new List<CardInfo>( current_player.HandCard );
			// Only cards that match cost, character id and color stay as candidates.
			list.RemoveAll( info=>info.Cost != m_Target_Cost );
			list.RemoveAll( info=>info.CharaID != m_Target_Chara_Id );
			list.RemoveAll( info=>info.Color != m_Target_Color );

			// The preferred SysID wins; otherwise the first remaining candidate is used.
			int index = list.FindIndex( info=>info.SysID == m_PreferentiallyId );

			if( index != -1 )
			{
				// 優先キャラがいたら、選択
				ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1 ] = list[ index ].PosIndex;
			}
			else if( list.Count > 0 )
			{
				// なんとなく最初から選ぶ
				ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1 ] = list[ 0 ].PosIndex;
			}

			// LIFE5枚より多いなら2枚引く
			if( current_player.LifeCard.Count > 5 )
			{
				// With 6 life cards the AI draws 2; with 5 or fewer it keeps the default of 1.
				ai_log.Param[ (int)SKILL_PARAM_SUB.SELECT_LIFE_NUM ]	= 2;
			}
		}
		#endregion
    }
}
