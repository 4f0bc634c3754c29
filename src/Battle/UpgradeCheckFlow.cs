/*
 * Decides whether a selected card may upgrade a target card, asks the player to confirm, takes the
 * energy payment and records the result as a play log entry. Init picks the card's UPGRADE skill
 * and its cost and chooses the starting state. Update is then polled each frame and moves through
 * LOG_WAIT or EXEC_CHECK, then UP_CONFIRM, ENERGY_PAY and EXEC_SKILL, to END. When Init gets a
 * log, the check and the confirmation are skipped and play goes straight to payment. Update
 * returns NONE while running, then EXEC or NON_EXEC once END is reached.
 */
using UnityEngine;


namespace Battle
{
	public partial class PhaseBase
	{
		//--------------------------------------------------------------------------
		/// <summary>
		/// 条件進化処理のフロー制御
		/// </summary>
		public class UpgradeCheckFlow
		{
			public enum STATE
			{
				NONE = 0,
				LOG_WAIT,
				EXEC_CHECK,
				UP_CONFIRM,
				ENERGY_PAY,
				EXEC_SKILL,
				END,
			}
			
			public enum FINISH_STATE
			{
				NONE = 0,
				NON_EXEC,           // 処理実行なし
				EXEC,               // 処理実行あり
			}

			private STATE m_State = STATE.NONE;
			private STATE m_NextState = STATE.NONE;
			private FINISH_STATE m_FinishState = FINISH_STATE.NONE;
			/// <summary>
			/// SetState sets this and IsInit clears it, so each state's setup block runs only on
			/// the first Update after entering that state.
			/// </summary>
			private bool m_IsInit = false;

			// 各フロー用
			private PhaseBase m_Phase;
			private StateInfo m_StateInfo;
			private SkillFlow m_SkillFlow;
			private Player m_SkillUser;
			public Card SkillCard{ get { return m_SelectCardInfo.Card; } }
			public Card TargetCard { get { return m_TargetCardInfo.Card; } }
			private CardInfo m_SelectCardInfo;
			private CardInfo m_TargetCardInfo;
			/// <summary>
			/// Stays default when no DefaultUpgrade skill is found, and is then still passed to the
			/// cost check.
			/// </summary>
			private CardInfo.CostInfo m_UpgradeCost;
			private DefaultUpgrade m_UpgradeSkill;

			/// <summary>
			/// Created on the first Init and reused by later Init calls.
			/// </summary>
			private PhaseBase.EnergyPayFlow m_EnergyPayFlow = null;
			/// <summary>
			/// Null on the interactive path. Non-null means the flow is replaying a recorded
			/// upgrade.
			/// </summary>
			private PlayLogInfo m_PlayLogInfo = null;

			protected void SetState( STATE st )
			{
				m_IsInit = true;
				m_State = st;
			}
			
			/// <summary>
			/// Returns true once after each SetState call, then false until the next one.
			/// </summary>
			protected bool IsInit()
			{
				bool is_init = m_IsInit;
				m_IsInit = false;
				return is_init;
			}

			//--------------------------------------------------------------------------

			/// <summary>
			/// 初期化
			/// </summary>
			public void Init( PhaseBase phase, StateInfo stateInfo, SkillFlow skillFlow, Player player, PlayLogInfo log )
			{
				// Both cards are looked up in the same player's lists, using the slots that
				// LogSkillUse writes.
				CardInfo.POSITION position = (CardInfo.POSITION)log.Param[(int)LOG_SELECT_PARAM.POSITION];
				int index = log.Param[(int)LOG_SELECT_PARAM.INDEX];
				m_SelectCardInfo = player.FindCard( position, index );

				position = (CardInfo.POSITION)log.Param[(int)LOG_SELECT_PARAM.E_POSITION];
				index = log.Param[(int)LOG_SELECT_PARAM.E_INDEX];
				m_TargetCardInfo = player.FindCard( position, index );

				Init( phase, stateInfo, skillFlow, player, m_SelectCardInfo, m_TargetCardInfo, log );
			}

			public void Init( PhaseBase phase, StateInfo stateInfo, SkillFlow skillFlow, Player player, CardInfo selectCard, CardInfo targetCard, PlayLogInfo log )
			{
				if( m_EnergyPayFlow == null )
				{
					m_EnergyPayFlow = new PhaseBase.EnergyPayFlow();
				}
				
				m_Phase = phase;
				m_StateInfo = stateInfo;
				m_SkillFlow = skillFlow;
				m_SkillUser = player;

				m_SelectCardInfo = selectCard;
				m_TargetCardInfo = targetCard;

				m_PlayLogInfo = log;


				// 終了処理
				m_FinishState = FINISH_STATE.NON_EXEC;

				// スキルを探す
				m_UpgradeSkill = null;
				// If no UPGRADE skill is found, both stay empty. If several entries are UPGRADE,
				// the last one sets m_UpgradeSkill.
				m_UpgradeCost = default( CardInfo.CostInfo );
				for( int i = 0; i < m_SelectCardInfo.SkillList.Count; i++ )
				{
					if( m_SelectCardInfo.SkillList[i].GetSkillType() == SKILL_TYPE.UPGRADE )
					{
						m_UpgradeSkill = m_SelectCardInfo.SkillList[i] as DefaultUpgrade;
						if( m_UpgradeSkill != null )
						{
							m_UpgradeCost = m_UpgradeSkill.CostList;
						}
					}
				}

				// 抜けたらコストチェックへい
				PhaseBase.m_IsOutsideFlow = true;
				// m_IsOutsideFlow, set just above, is cleared again only by SetFinish(false). A
				// replay skips the check and confirmation states.
				if( log == null )
				{
					SetState( STATE.EXEC_CHECK );
				}
				else
				{
					SetState( STATE.LOG_WAIT );
				}
			}

			
			//--------------------------------------------------------------------------
			
			/// <summary>
			/// 処理中フラグの更新
			/// </summary>
			public FINISH_STATE Update( bool next )
			{
				// ステートによって処理を分岐する
				switch( m_State )
				{
				// Waits one pass, then runs the recorded payment.
				case STATE.LOG_WAIT :
					SetState( STATE.ENERGY_PAY );
					break;

				case STATE.EXEC_CHECK:
					{
						// Every test below can only clear this flag, so the upgrade goes ahead
						// only if all of them pass.
						bool upgrade_ok = true;

						if( m_UpgradeSkill == null )
						{
							upgrade_ok = false;
						}
						else
						{
							// TargetType values other than these two pass this test unchanged.
							switch( m_UpgradeSkill.TargetType )
							{
							case DefaultUpgrade.TARGET_TYPE.CHARA_ID :
								if( m_UpgradeSkill.TargetName != m_TargetCardInfo.CharaID )
								{
									upgrade_ok = false;
								}
								break;

							case DefaultUpgrade.TARGET_TYPE.SYS_ID :
								if( m_UpgradeSkill.TargetSysID != m_TargetCardInfo.SysID )
								{
									upgrade_ok = false;
								}
								break;
							}
						}
						// コストが足りない
						if( BattleUtility.IsExistPayCost( m_SkillUser.EnergyCard, m_UpgradeCost, true ) == false )
						{
							upgrade_ok = false;
						}

						// すでに進化している
						if( m_TargetCardInfo.Position == CardInfo.POSITION.UPGRADE )
						{
							upgrade_ok = false;
						}

						// 条件進化できそう
						if( upgrade_ok == true )
						{
							// Both cards are locked under CONTROL and tweened over 0.6 s to zero
							// rotation, 0.8 scale and spots at x = 100 and x = -100, drawn on the
							// BattleTop layer.
							m_SelectCardInfo.SetState( CardInfo.STATE.CONTROL, true ); 
							m_SelectCardInfo.Card.SetMoveTween( new Vector3( 100f, 0f, -360f ), 0.6f );
							m_SelectCardInfo.Card.SetRotateTween( new Vector3( 0f, 0f, 0f ), 0.6f );
							m_SelectCardInfo.Card.SetScaleTween( new Vector3( 0.8f, 0.8f, 0.8f ), 0.6f );
							m_SelectCardInfo.Card.SetLayer( LayerMask.NameToLayer("BattleTop") );

							m_TargetCardInfo.SetState( CardInfo.STATE.CONTROL, true );
							m_TargetCardInfo.Card.SetMoveTween( new Vector3( -100f, 0f, -360f ), 0.6f );
							m_TargetCardInfo.Card.SetRotateTween( new Vector3( 0f, 0f, 0f ), 0.6f );
							m_TargetCardInfo.Card.SetScaleTween( new Vector3( 0.8f, 0.8f, 0.8f ), 0.6f );
							m_TargetCardInfo.Card.SetLayer( LayerMask.NameToLayer("BattleTop") );

							SetState( STATE.UP_CONFIRM );
						}
						else
						{
							SetFinish( false );
						}


					}
					break;
				
				case STATE.UP_CONFIRM :
					// After this one-time setup the state only idles. It leaves through one of the
					// two button callbacks below.
					if( IsInit() )
					{
						Field.Instance.m_HandScrollList.End();
						
						m_SelectCardInfo.SetState( CardInfo.STATE.CONTROL, true ); // operation_playerは操作できないように
						Field.Instance.m_FieldUI.FadeIn(0.4f);
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Upgrade_Confirm" ) );
						Field.Instance.m_FieldUI.SetConfirmButtonBluePos( Defines.CONFRIM_BUTTON_DOWN_Y );
						Field.Instance.m_FieldUI.SetConfirmButtonRedPos( Defines.CONFRIM_BUTTON_DOWN_Y );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
						Field.Instance.m_FieldUI.SetConfirmButtonActive( true );
						Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack( ()=>
                        {
							// Red button: the cards are put back and the flow ends with NON_EXEC.
							Reset();
							// 拒否ならキャンセル
							SetFinish( false );
						} );
						Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack( ()=>
                        {
							// Blue button: Reset clears CONTROL, so the selected card is locked
							// again, with MOVE off and UPGRADE_SELECT set for the payment step.
							Reset();
							m_SelectCardInfo.SetState( CardInfo.STATE.CONTROL, true );
							m_SelectCardInfo.SetState( CardInfo.STATE.MOVE, false );
							m_SelectCardInfo.SetState( CardInfo.STATE.UPGRADE_SELECT, true );
							m_SelectCardInfo.IsUpdateParam = true;
							SetState( STATE.ENERGY_PAY );
						} );

						Field.Instance.m_UpgradeArrowAnim.gameObject.SetActive( true );
						Field.Instance.m_UpgradeArrowAnim.ResetPlay( true );
					}
					break;

				case STATE.ENERGY_PAY :

					if( IsInit() )
					{
						// Closes the confirm window on entry. On the replay path the window was
						// never opened.
						WindowClose();
						m_EnergyPayFlow.Init( m_Phase, m_SkillUser, m_SkillUser.IsType( ), m_SelectCardInfo, m_SelectCardInfo.Card, true, m_UpgradeCost, true, m_PlayLogInfo );
					}

					// The payment flow is polled every frame with the caller's next flag until it
					// reports COMPLETE. Any other result keeps this state.
					PhaseBase.EnergyPayFlow.ENERGY_PAY ret = m_EnergyPayFlow.Update( next );	// エネルギー支払い処理の更新
					if( ret == PhaseBase.EnergyPayFlow.ENERGY_PAY.COMPLETE )
					{
						m_SelectCardInfo.SetState( CardInfo.STATE.UPGRADE_SELECT, false );
						m_SelectCardInfo.IsUpdateParam = true; // ゲージ関連の更新
						SetState( STATE.EXEC_SKILL );
					}
					break;

				case STATE.EXEC_SKILL :
					// ログのみ生成しておくのだ
					PlayLogInfo log = LogSkillUse();
					// The log is built on every run but added to PlayLog only for the operation
					// player.
					if( m_SkillUser.IsOperationPlayer() == true )
					{
						PlayLog.Instance.AddLog( log );
					}
					// m_IsOutsideFlow stays true on this path.
					SetFinish( true );

					break;
					
				case STATE.END :
					// Every later call also returns the finish state, and WindowClose runs each
					// time.
					WindowClose();
					return m_FinishState;
				}
				
				return FINISH_STATE.NONE;
			}

			//--------------------------------------------------------------------------
		
			private void Reset()
			{
				// Undoes the UP_CONFIRM staging: it fades the UI out, frees both cards to move
				// back, restores the Default layer and hides the arrow.
				Field.Instance.m_FieldUI.FadeOut();
				m_SelectCardInfo.SetState( CardInfo.STATE.CONTROL, false );
				m_SelectCardInfo.SetState( CardInfo.STATE.MOVE, true );
				m_SelectCardInfo.Card.SetLayer( LayerMask.NameToLayer("Default") );

				m_TargetCardInfo.SetState( CardInfo.STATE.CONTROL, false );
				m_TargetCardInfo.SetState( CardInfo.STATE.MOVE, true );
				m_TargetCardInfo.Card.SetLayer( LayerMask.NameToLayer("Default") );

				Field.Instance.m_UpgradeArrowAnim.gameObject.SetActive( false );
			}

			//--------------------------------------------------------------------------
			// 演出

			private void WindowClose()
			{
				m_SelectCardInfo.SetState( CardInfo.STATE.CONTROL, false );

				// The button positions return to CONFRIM_BUTTON_UP_Y only in the callback passed
				// along with closing the window.
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false, ()=>
                {
					Field.Instance.m_FieldUI.SetConfirmButtonBluePos( Defines.CONFRIM_BUTTON_UP_Y );
					Field.Instance.m_FieldUI.SetConfirmButtonRedPos( Defines.CONFRIM_BUTTON_UP_Y );
				} );
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
			}

			//--------------------------------------------------------------------------
			
			private void SetFinish( bool isExec )
			{
				// Only a run that did not execute clears m_IsOutsideFlow.
				if( isExec == false )
				{
					PhaseBase.m_IsOutsideFlow = false;
				}

				m_FinishState = isExec ? FINISH_STATE.EXEC : FINISH_STATE.NON_EXEC;
				SetState( STATE.END );
			}
			
			//--------------------------------------------------------------------------
			
			protected PlayLogInfo LogSkillUse()
			{
				// Writes the same slot layout that the first Init overload reads, so a replay of
				// this log finds the same two cards. The energies chosen during payment go into
				// the log too.
				PlayLogInfo log = new PlayLogInfo( m_StateInfo );

				m_EnergyPayFlow.SetPlayLogSelectEnergy( log );

				log.LogType = PlayLogInfo.TYPE.UPGRADE;
				log.Param[(int)LOG_SELECT_PARAM.POSITION] = (int)m_SelectCardInfo.Position;
				log.Param[(int)LOG_SELECT_PARAM.INDEX] = m_SelectCardInfo.PosIndex;

				log.Param[(int)LOG_SELECT_PARAM.E_POSITION] = (int)m_TargetCardInfo.Position;
				log.Param[(int)LOG_SELECT_PARAM.E_INDEX] = m_TargetCardInfo.PosIndex;

				return log;
			}
		}
	}
}
