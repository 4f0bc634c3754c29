/*
 * A bullet skill that asks its player to confirm, then discards one of their own energy cards and
 * one of the opponent's. Start picks the path. The active-turn side runs the confirm dialog
 * through FADE and CONFIRM, whose button callbacks move the state. The other side waits in
 * CONNECT_CONFIRM_WAITING for the confirm log. The own and opponent picks run through separate
 * EnergyToDrop flows; the side that owns the log records each pick, and the other side replays it
 * from the received log. A clock timeout on the opponent's pick substitutes a random card. Stop
 * forces END, while Reset returns the skill to NONE.
 */
using System.Runtime.Remoting;
using UnityEngine;

namespace Battle.Skill_0573	// 得点減済
{
	//---------------------------------------------------------------------------
	/*!	
	*	@brief		バレット
	*
	*	@date		2016/01
	*/
	//---------------------------------------------------------------------------
	public class Bullet : DefaultBullet
	{
		/// <summary>
		/// Own discard count. It is also the NeedNum for the own pick.
		/// </summary>
		private const int SELECT_OWN_NUM		= 1;	//減らすエネルギー枚数(自分)
		/// <summary>
		/// Opponent discard count. It also sizes the random pick on timeout and its replay.
		/// </summary>
		private const int SELECT_ENEMY_NUM	= 1;	//減らすエネルギー枚数(相手)
		
		/// <summary>
		/// Log slots: confirm at 3, own count at 4, own index at 5, opponent count at 6, opponent
		/// index at 7, random flag at 8. A count of 1 fills only the index slot after it.
		/// </summary>
		public enum SKILL_PARAM_0573
		{
			SELECT_CONFIRM				= 3,	//確認で選んだかどうか(1ならYES、0ならNO)
			SELECT_OWN_ENERGY_NUM		,		//減らしたエネルギーの枚数(自分)
			SELECT_OWN_ENERGY_INDEX		,		//減らしたエネルギーのindex(自分)
			SELECT_ENEMY_ENERGY_NUM		,		//減らしたエネルギーの枚数(相手)
			SELECT_ENEMY_ENERGY_INDEX	,		//減らしたエネルギーのindex(相手)
			USED_RANDOM					,		//乱数使用？
		}

		private enum SELECT_TYPE
		{
			NO	= 0,
			YES	= 1,
		}

		enum STATE
		{
			NONE				,

			// プレイ
			BULLET_PLACE		,	//コマンドプレイ
			BULLET_EXEC			,	//コマンド実行

			FADE				,
			CONFIRM				,
			/// <summary>
			/// CONFIRM_WAIT has no case in Update. Update returns false on each call until a
			/// confirm button callback replaces the state.
			/// </summary>
			CONFIRM_WAIT		,
			ENERGY_OWN_DROP_IN	,	//エネルギードロップ選択開始
			ENERGY_OWN_DROP		,	//エネルギードロップ選択(自分)
			ENERGY_ENEMY_DROP	,	//エネルギードロップ選択(相手)

			// タイムアウト関連
			TIME_OUT_AFTER		,	//タイムアウト後の処理

			// 通信待ち
			CONNECT_CONFIRM_WAITING	,	//通信待ち(確認)
			CONNECT_E2D_WAITING		,	//通信待ち(エネルギードロップ)

			// キャンセル
			CANCEL				,

			END					,
		}

		enum USED_RANDOM
		{
			NO,
			YES,
		}

		/// <summary>
		/// Advanced by IsExecute, Start and Update, and also by the button callbacks installed in
		/// CONFIRM.
		/// </summary>
		STATE			m_State;
		Player			m_CurrentPlayer;
		EnergyToDrop	m_OwnEnergyToDrop	= new EnergyToDrop();
		/// <summary>
		/// A second flow is kept so the opponent pick does not overwrite the own pick's selection
		/// indices.
		/// </summary>
		EnergyToDrop	m_EnemyEnergyToDrop	= new EnergyToDrop();
		//---------------------------------------------------------------------
		// 生成
		//---------------------------------------------------------------------
		public Bullet() : base()
		{
		}

		public static SkillBase Create()
		{
			return new Bullet();
		}
		
		//---------------------------------------------------------------------
		//!スキルの発動関数
		//---------------------------------------------------------------------
		protected override bool IsSkillExecute()
		{
			// 指定スキル以外は処理しない
			if ( ! IsBulletSkill( StateInfo ) ) return false;
			// Reads m_CurrentPlayer, so Start must have stored it first.
			if( m_CurrentPlayer.EnergyCard.Count < 1 ) return false;	// エネルギーがなければ効果を発動しない
			return true;
		}

		//---------------------------------------------------------------------
		// 演出状態か
		//---------------------------------------------------------------------
		protected override bool IsPlayEffectState()
		{
			// Only the dialog setup and the confirm wait count as effect states; the drop states
			// do not.
			return ( m_State == STATE.FADE || m_State == STATE.CONNECT_CONFIRM_WAITING );
		}

		//---------------------------------------------------------------------
		//!バレットのタイミングのチェック
		//-----------------------------------------------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Only the bullet-skill test gates activation. BULLET_EXEC then keeps answering true,
			// and any later state answers false.
			if ( m_State == STATE.NONE )
			{
				// 指定スキル以外は処理しない
				if ( ! IsBulletSkill( state_info ) ) return false;

				m_State	= STATE.BULLET_EXEC;
				return true;
			}
			else if ( m_State == STATE.BULLET_EXEC )
				return true;
			else
				return false;
		}

		//-----------------------------------------------------------------------------
		//!バレットの開始関数
		//!@param[in] current_player   発動プレイヤー
		//!@param[in] target_player    ターゲットプレイヤー
		//!@param[in] log              リプレイログ情報（参照渡し：出力）
		//-----------------------------------------------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer		= current_player;

			// Start fails in every state except BULLET_EXEC.
			if ( m_State == STATE.BULLET_EXEC )
			{
				m_State		= IsActiveTurnPlayer( StateInfo, current_player ) ? STATE.FADE : STATE.CONNECT_CONFIRM_WAITING;// ターンがかかっているかで演出の状態を決める
				return true;
			}

			return false;
		}

		//-----------------------------------------------------------------------------
		//!バレットの更新関数
		//!@param[in] current_player   発動プレイヤー
		//!@param[in] target_player    ターゲットプレイヤー
		//!@param[in] log              リプレイログ情報（参照渡し：入力）
		//!@return 終了したかどうか
		//-----------------------------------------------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool			b		= false;
			switch( m_State )
			{
			case STATE.FADE:
				{
					// Runs for one call. It creates the SKILL log that the confirm callbacks and
					// later the own pick write into.
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );		// 確認終了

					Field.Instance.m_FieldUI.FadeIn( 0.4f );
					this.PlayLogInfo				= new PlayLogInfo( StateInfo );
					this.PlayLogInfo.LogType		= PlayLogInfo.TYPE.SKILL;
					m_State							= STATE.CONFIRM;
				}
				break;

			case STATE.CONFIRM:
				{
					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Skill_Confirm" ) );		// スキルの確認文章を表示
					Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
					Field.Instance.m_FieldUI.SetConfirmButtonActive( true );

					// The clock starts for this skill's player only if it is stopped. Each button
					// callback stops it again.
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
					}

					// 赤(いいえ)ボタン
					Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack( ()=>
					{
						// Cancel path. The CANCEL state hides the dialog and adds a log with
						// confirm set to NO.
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						Field.Instance.m_FieldUI.FadeOut( null, 0.2f );
						m_State	= STATE.CANCEL;
					} );

					// 青(はい)ボタン
					Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack( ()=>
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
						// YES goes into the log created in FADE. ENERGY_OWN_DROP later adds the
						// own pick's indices to the same log, so both travel together.
						PlayLogInfo.Param[(int)SKILL_PARAM_0573.SELECT_CONFIRM]	= (int)SELECT_TYPE.YES;
						m_State	= STATE.ENERGY_OWN_DROP_IN;
					} );

					// Update idles here until one of the two callbacks fires.
					m_State							= STATE.CONFIRM_WAIT;
				}
				break;

			case STATE.ENERGY_OWN_DROP_IN:
				{
					Field.Instance.m_FieldUI.SetConfirmButtonActive( false );

					// ドロップ選択
					m_OwnEnergyToDrop.TypeClear();
					// b2 tells whether this side owns the log. If it does, it picks SELECT_OWN_NUM
					// cards itself. Otherwise it replays the own count and index carried by the
					// confirm log adopted in CONNECT_CONFIRM_WAITING. Example: Param[4]=1 and
					// Param[5]=2 preload index 2.
					bool	b2	= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					if( b2 )// プレイボード側で実行
					{
						m_OwnEnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
						m_OwnEnergyToDrop.SelectCardListFlow.NeedNum		= SELECT_OWN_NUM;
					}
					else// 通信
					{
						m_OwnEnergyToDrop.TypeClear();
						int num									= PlayLogInfo.Param[(int)SKILL_PARAM_0573.SELECT_OWN_ENERGY_NUM];
						m_OwnEnergyToDrop.m_SelectNum			= num;
						for(int i=0;i<num;i++)
						{
							m_OwnEnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0573.SELECT_OWN_ENERGY_INDEX+i] );
						}
					}

					// The own pick runs over current_player's energy, the reverse of the argument
					// order used for the opponent pick.
					m_OwnEnergyToDrop.StartFlow( b2, current_player, target_player );

					m_State		= STATE.ENERGY_OWN_DROP;
				}
				break;

			case STATE.CONNECT_CONFIRM_WAITING:
				{
					if( !Setting.Instance.m_IsPvp )
					{
						// Outside PvP, a NO confirm log is queued so the wait resolves locally.
						PlayLogInfo				log		= new PlayLogInfo( StateInfo.Clone() );
						log.LogStateInfo.PlayPlayerID	= current_player.Info.ID;
						log.LogType						= PlayLogInfo.TYPE.SKILL;
						log.Param[(int)SKILL_PARAM_0573.SELECT_CONFIRM]	= (int)SELECT_TYPE.NO;
						PlayLog.Instance.AddLog( log );
					}
					// The clock starts for this skill's player only when it is stopped, so
					// repeated passes leave it running.
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
					}
					PlayLogInfo				pLog		= PlayLog.Instance.GetLog();
					// Any SKILL log ends the wait. YES adopts it and replays the own pick, and any
					// other confirm value ends the skill. Logs of other types go to the phase's
					// common handling, and the wait continues.
					if (pLog != null)
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						if( pLog.LogType == PlayLogInfo.TYPE.SKILL )
						{
							if(pLog.Param[(int)SKILL_PARAM_0573.SELECT_CONFIRM]==(int)SELECT_TYPE.YES)
							{
								PlayLogInfo								= pLog;
								m_State									= STATE.ENERGY_OWN_DROP_IN;
							}
							else
							{
								m_State		= STATE.END;
							}
						}
						else
						{
							phase.CommonPlayLogSetting(pLog);
						}
					}
				}
				break;

			case STATE.ENERGY_OWN_DROP:
				// ドロップ終了
				if( m_OwnEnergyToDrop.UpdateFlow( phase, StateInfo, Info ) )
				{
					// Only the log's owner adds it, with the confirm flag and the own pick in one
					// log.
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						int num								= m_OwnEnergyToDrop.m_SelectNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_0573.SELECT_OWN_ENERGY_NUM]	= num;
						for(int i=0;i<num;i++)
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0573.SELECT_OWN_ENERGY_INDEX+i]	= m_OwnEnergyToDrop.m_SelectIndex[i];
						}
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					// With no opponent energy, the skill ends after the own discard.
					if( target_player.EnergyCard.Count > 0 )
					{
						OpponentSelectIn(current_player, target_player);//カットイン対象プレイヤーを指定する。

						// Cleared so the active-turn side holds no log until CONNECT_E2D_WAITING
						// adopts the received one. The other side builds a fresh log for the
						// opponent pick.
						PlayLogInfo  = null;

						// 相手のエネルギードロップ
						m_EnemyEnergyToDrop.TypeClear();
						if( IsActiveTurnPlayer( StateInfo, current_player ) )
						{
							// ターンかけているので通信待ち
							m_State		= STATE.CONNECT_E2D_WAITING;
						}
						else
						{
							// ロジック側が離席の場合は決定
							PlayLogInfo = new PlayLogInfo( StateInfo );
							PlayLogInfo.LogType		= PlayLogInfo.TYPE.SKILL;

							m_EnemyEnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
							m_EnemyEnergyToDrop.SelectCardListFlow.NeedNum = SELECT_ENEMY_NUM;
							m_EnemyEnergyToDrop.StartFlow( true, target_player, current_player );
							m_State					= STATE.ENERGY_ENEMY_DROP;
						}
					}
					else
					{
						m_State		= STATE.END;
					}
				}
				break;

			case STATE.ENERGY_ENEMY_DROP:
			case STATE.TIME_OUT_AFTER:
				// The timeout branch fires once, when the target's clock runs out on the side that
				// owns the log. After that, TIME_OUT_AFTER only keeps the flow updating.
				if( m_State != STATE.TIME_OUT_AFTER
				 && SingletonMonoBehaviour<ChessClock>.Instance.IsTimeOut( target_player.HeroCard.PlayerType )
				 && PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
				{
					//乱数使用フラグの設定
					int[] r = RandomSelectIndex(target_player.EnergyCard.Count, SELECT_ENEMY_NUM);
					//乱数で生成したパラメーターを用いて選択カードを配布
					m_EnemyEnergyToDrop.SelectCardListFlow.SelectCardClear();
					for (int i = 0; i < SELECT_ENEMY_NUM; i++)
					{
						m_EnemyEnergyToDrop.SelectCardListFlow.SetRandomCard(target_player.EnergyCard[r[i]].Card);
					}

					// The flag tells the replaying side to repeat the RandomSelectIndex call.
					PlayLogInfo.Param[(int)SKILL_PARAM_0573.USED_RANDOM] = (int)USED_RANDOM.YES;
					m_EnemyEnergyToDrop.SelectCardListFlow.RandomCardSetFinish();
					m_State = STATE.TIME_OUT_AFTER;
				}
				// ドロップ終了
				if( m_EnemyEnergyToDrop.UpdateFlow( phase, StateInfo, Info ) )
				{
					OpponentSelectEnd(current_player, target_player);

					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						int num								= m_EnemyEnergyToDrop.m_SelectNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_0573.SELECT_ENEMY_ENERGY_NUM]	= num;
						for(int i=0;i<num;i++)
						{
							// Example: with the opponent's card at index 1 chosen, the log holds
							// Param[6]=1 and Param[7]=1.
							PlayLogInfo.Param[(int)SKILL_PARAM_0573.SELECT_ENEMY_ENERGY_INDEX+i]	= m_EnemyEnergyToDrop.m_SelectIndex[i];
						}
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					m_State		= STATE.END;
				}
				break;

			case STATE.CONNECT_E2D_WAITING:
				{
					// 通信相手が降参でエラーがあった時に終了する
					if( !Setting.Instance.m_IsPvp )
					{
						// Outside PvP, each pass queues a zero-count opponent log, so the wait can
						// close with no opponent discard.
						PlayLogInfo				log		= new PlayLogInfo( StateInfo.Clone() );
						log.LogStateInfo.PlayPlayerID	= target_player.Info.ID;
						log.LogType						= PlayLogInfo.TYPE.SKILL;
						log.Param[(int)SKILL_PARAM_0573.SELECT_ENEMY_ENERGY_NUM]	= 0;
						PlayLog.Instance.AddLog( log );
					}
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( target_player.HeroCard.PlayerType );
					}
					PlayLogInfo				pLog		= PlayLog.Instance.GetLog();
					if (pLog != null)
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						if (pLog.LogType == PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = pLog;
							//乱数使用チェック
							if (PlayLogInfo.Param[(int)SKILL_PARAM_0573.USED_RANDOM] == (int)USED_RANDOM.YES)
							{
								// The result is discarded. The call mirrors the deciding side's
								// timeout call with the same arguments.
								RandomSelectIndex(target_player.EnergyCard.Count, SELECT_ENEMY_NUM);
							}
							int num										= PlayLogInfo.Param[(int)SKILL_PARAM_0573.SELECT_ENEMY_ENERGY_NUM];
							m_EnemyEnergyToDrop.m_SelectNum				= num;
							for( int i = 0; i < num; i++ )
							{
								m_EnemyEnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0573.SELECT_ENEMY_ENERGY_INDEX+i] );
							}
							// false is the value used wherever indices were preloaded from a
							// received log.
							m_EnemyEnergyToDrop.StartFlow( false, target_player, current_player );
							m_State						= STATE.ENERGY_ENEMY_DROP;
						}
						else
						{
							phase.CommonPlayLogSetting(pLog);
						}
					}
				}
				break;

			case STATE.CANCEL:
				// Reached only from the red button. Adding the FADE log with confirm NO leads the
				// waiting side, in CONNECT_CONFIRM_WAITING, to END as well.
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

				PlayLogInfo.Param[(int)SKILL_PARAM_0573.SELECT_CONFIRM]	= (int)SELECT_TYPE.NO;
				PlayLog.Instance.AddLog( PlayLogInfo );

				m_State			= STATE.END;
				break;

			case STATE.END:
				b		= true;
				break;
			}
			return b;
		}

		//-----------------------------------------------------------------------------
		//!バレットの強制終了
		//-----------------------------------------------------------------------------
		public override void Stop()
		{
			// Forces END rather than NONE, so the next Update reports completion. Only Reset makes
			// the skill ready to activate again.
			m_State			= STATE.END;
		}

		//--------------------------------------------------------------------------------
		//!バレットのリセット関数
		//--------------------------------------------------------------------------------
		public override void Reset()
		{
			m_State		= STATE.NONE;
		}
	}
}
