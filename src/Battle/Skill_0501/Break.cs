
/*
 * Runs a break skill that offers the owner a choice: discard one hand card to raise field power by
 * POWER_UP_PARAM until the skill is stopped. A local player answers through a yes/no window, and
 * the answer and the discarded card's index are written into PlayLogInfo. Otherwise the flow waits
 * in CONNECT_WAITING for a skill log and replays that choice; outside PvP a "no" log is queued for
 * the CPU. Update returns true once the flow ends. The power bonus stays while the state is
 * UP_WAITING and is removed by Stop.
 */
namespace Battle
{
	namespace Skill_0501
	{
        public class Break : SkillBase
        {
			/// <summary>
			/// Stored in the SELECT_CONFIRM slot as 0 for NO and 1 for YES; CONNECT_WAITING tests
			/// for 1.
			/// </summary>
			private enum SELECT_TYPE
			{
				NO,
				YES,
			}

			/// <summary>
			/// CONFIRM_WAIT has no case and only leaves through a confirm button callback.
			/// UP_WAITING marks that the power bonus is active.
			/// </summary>
			private enum STATE
			{
				NONE,
				FADE,
				CONFIRM,
				CONFIRM_WAIT,
				HAND_DROP_IN,
				HAND_DROP,
				CONNECT_WAITING,
				UP_PARAM,
				CLOSE,
				UP_WAITING,
				END,
			}

			/// <summary>
			/// Param slot 3 holds the yes/no answer and slot 4 holds the index of the discarded
			/// hand card.
			/// </summary>
			public enum SKILL_PARAM_0501
			{
				SELECT_CONFIRM	= 3,
				SELECT_HAND_INDEX,
			}

			private const int POWER_UP_PARAM	= 4000;

			private STATE m_State;

			/// <summary>
			/// ダメージや手札を捨てるクラス
			/// </summary>
			private HandToDrop m_HandToDrop				= new HandToDrop();

			/// <summary>
			/// 開始プレイヤー
			/// </summary>
			private Player m_CurrentPlayer;

			//=========================================================
			/// <summary>
			/// 生成
			/// </summary>
			public static SkillBase Create()
			{
				return new Break();
			}
			
			//=========================================================
			// SkillBase
			//=========================================================
			/// <summary>
			/// スキルタイプを返す
			/// </summary>
			public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.BREAK; }

			/// <summary>
			/// エフェクト中かどうか
			/// </summary>
			public override bool IsPlayEffect(){ return ( m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING ); }

			//=========================================================
			/// <summary>
			/// 実行
			/// </summary>
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new UnityEngine.Vector3(0,0,0) );
			}

			//=========================================================
			/// <summary>
			/// 実行する
			/// </summary>
			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				if( m_State == STATE.NONE )
				{
					// The skill can start only on a break reported by IsAttackBreakSkill, with at
					// least one card in hand and a leader that has the Frieza-race feature.
					if( !IsAttackBreakSkill( state_info, current_player, target_player, null ) )
					{
						return false;
					}

					//手札は1枚以上ある
					if( current_player.HandCard.Count < 1 )
					{
						return false;
					}

					//フリーザ族のキャラの攻撃
					CardInfo hero_card = current_player.HeroCard;
					if( !CardTable.IsFeatureFuriza( hero_card.FeatureID ) )
					{
						return false;
					}

					return true;
				}
				else
				{
					//ターン終了か
					if( IsEndTurn( state_info ) || IsEffectExitPos( Info ) )
					{
						// While running, the end of the turn or this card leaving its effect
						// position reports true; a Start call on a running skill then calls Stop.
						return true;
					}
				}
				
				return false;
			}
			
			/// <summary>
			/// スタート
			/// </summary>
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
			{
				m_CurrentPlayer = current_player;

				if( m_State == STATE.NONE )
				{
					// The local player goes to the fade and confirm flow; any other side waits for
					// a logged choice.
					m_State = StateInfo.IsPlayPlayer( ) ? STATE.FADE : STATE.CONNECT_WAITING;
					return true;
				}
				else
				{
					Stop();
				}
				
				return false;
			}
			
			//=========================================================
			/// <summary>
			/// 更新処理
			/// </summary>
			public override bool Update( PhaseBase phase, Player current_player, Player target_player )
			{		
				bool is_end = false;

				switch( m_State )
				{
				//フェードイン中
				case STATE.FADE:
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
					Field.Instance.m_FieldUI.FadeIn( 0.4f );

					// A new log is created here, so the local choice always starts from fresh
					// Param values.
					PlayLogInfo	= new PlayLogInfo( StateInfo );
					PlayLogInfo.LogType			= PlayLogInfo.TYPE.SKILL;

					//確認へ
					m_State = STATE.CONFIRM;
					break;

				//はい・いいえ確認メッセージウィンドウ
				case STATE.CONFIRM:
					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Skill_Confirm" ) );

					Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
					Field.Instance.m_FieldUI.SetConfirmButtonActive( true );

					//コスト時間が開始されていない場合は開始する
					if( ChessClock.Instance.IsStop() ){ ChessClock.Instance.CountStart( Info.PlayerType ); }

					// Red means no: the "no" answer is logged right away and the flow closes
					// without a discard.
					Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack( () =>
					{
						ChessClock.Instance.StopTime();

						PlayLogInfo.Param[(int)SKILL_PARAM_0501.SELECT_CONFIRM]		= (int)SELECT_TYPE.NO;
						PlayLog.Instance.AddLog( PlayLogInfo );

						m_State = STATE.CLOSE;
					} );

					// Blue means yes: the log is written later, in HAND_DROP, once the discarded
					// card's index is known.
					Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack( () =>
					{
						ChessClock.Instance.StopTime();

						//はいを選んだら
						PlayLogInfo.Param[(int)SKILL_PARAM_0501.SELECT_CONFIRM]		= (int)SELECT_TYPE.YES;

						//手札を1枚捨てる
						m_HandToDrop.TargetType	= HandToDrop.TARGET.NONE;
						m_HandToDrop.StartFlow( true );
						m_State = STATE.HAND_DROP_IN;
					} );

					// Waits until one of the two callbacks above changes the state.
					m_State = STATE.CONFIRM_WAIT;
					break;

				case STATE.HAND_DROP_IN:
					Field.Instance.m_FieldUI.SetConfirmButtonActive( false );

					m_State = STATE.HAND_DROP;
					break;

				//選択終了後、手札を捨てる
				case STATE.HAND_DROP:
					// StartFlow(true) lets the local player pick the card to discard, while
					// StartFlow(false) replays the index taken from the log.
					if( m_HandToDrop.UpdateFlow( Info, current_player ) )
					{
						if( StateInfo.IsPlayPlayer( ) )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0501.SELECT_HAND_INDEX]	= m_HandToDrop.m_SelectHandIndex;
							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						Field.Instance.m_FieldUI.FadeOut( null, 0.2f );
						// The card's MOVE state is set, and UP_PARAM waits until it clears before
						// applying power.
						Info.SetState( CardInfo.STATE.REST, false );
						Info.SetState( CardInfo.STATE.CONTROL, false );
						Info.SetState( CardInfo.STATE.MOVE, true );

						m_State = STATE.UP_PARAM;
					}
					break;

				//パワーアップ
				case STATE.UP_PARAM:
					if( Info.IsState( CardInfo.STATE.MOVE ) ){ break; }
					
					// The bonus is applied once. The flow then ends in UP_WAITING, so Stop can
					// tell that the bonus must be removed.
					CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM );
					m_State = STATE.UP_WAITING;
					break;

				//CPUの選択待ち
				case STATE.CONNECT_WAITING:
					// Outside PvP, every pass through this state queues a skill log with
					// SELECT_CONFIRM 0, so the CPU always declines.
					if( !Setting.Instance.m_IsPvp )
					{
						//CPUはいいえを選ぶ
						PlayLogInfo log	= new PlayLogInfo( StateInfo.Clone() );
						log.LogStateInfo.PlayPlayerID				= current_player.Info.ID;
						log.LogType									= PlayLogInfo.TYPE.SKILL;
						log.Param[(int)SKILL_PARAM_0501.SELECT_CONFIRM]	= 0;
						PlayLog.Instance.AddLog( log );
					}

					//コスト時間が開始されていない場合は開始する
					if( ChessClock.Instance.IsStop() ){ ChessClock.Instance.CountStart( Info.PlayerType ); }

					PlayLogInfo log_get	= PlayLog.Instance.GetLog();
					if( log_get != null )
					{
						ChessClock.Instance.StopTime();
						
						//自分のスキルログ
						if( log_get.LogType == PlayLogInfo.TYPE.SKILL )
						{
							// The received log replaces PlayLogInfo, so its Param values drive the
							// replayed discard.
							PlayLogInfo		= log_get;

							//選んだログ
							if( PlayLogInfo.Param[(int)SKILL_PARAM_0501.SELECT_CONFIRM] == 1 )
							{
								//手札から選ばせて
								m_HandToDrop.m_SelectHandIndex	= PlayLogInfo.Param[(int)SKILL_PARAM_0501.SELECT_HAND_INDEX];

								m_HandToDrop.TargetType	= HandToDrop.TARGET.NONE;
								m_HandToDrop.StartFlow( false );
								m_State = STATE.HAND_DROP_IN;
							}
							else
							{
								// A declined choice opened no window, so the flow goes straight to
								// END without CLOSE.
								m_State = STATE.END;
							}
						}
						//共通
						else
						{
							// Logs of any other type are handed to the phase, and the flow keeps
							// waiting for this skill's log.
							phase.CommonPlayLogSetting( log_get );
						}
					}
					break;
					
				//終了
				case STATE.CLOSE:
					Field.Instance.m_FieldUI.FadeOut( null, 0.2f );

					Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					m_State = STATE.END;
					break;

				// UP_WAITING also ends the flow, but unlike END it keeps the marker that Stop
				// checks to remove the bonus.
				case STATE.UP_WAITING:
				//完了
				case STATE.END:
					is_end = true;
					break;
				}

				return is_end;
			}

			//=========================================================
			/// アクティブスキル
			public override void Stop()
			{
				// The bonus is removed only when it was applied, which is the UP_WAITING case;
				// every other state just resets.
				if( m_State == STATE.UP_WAITING )
				{
					CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM );
				}
				
				m_State = STATE.NONE;
			}
			public override void Reset()
			{
				Stop();
			}
        }
    }
}
