/*
 * Extends the draw effect with a break step. After the inherited draw sequence finishes, the
 * opponent's characters at or below a cost border are highlighted and the others dimmed, and a
 * selection flow removes up to m_BreakNum of them. On the active turn player's side the choice is
 * made locally and written to the play log. The other side waits for a SKILL log entry and replays
 * the logged choice. m_BreakState moves from CHARA_BREAK_IN to END and stays there until Stop
 * resets it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// スキル効果　バトル
	/// </summary>
	public class DefaultAttackBreak : DefaultAttack
	{
		/// <summary>
		/// ブレイク状態
		/// </summary>
		protected enum BREAK_STATE
		{
			CHARA_BREAK_IN = 0,	// キャラを場に表示
			CHARA_BREAK,		// ブレイク
			CONNECT_WAITING,	// 通信待ち
			END,
		}

		/// <summary>
		/// 値取得インデックス
		/// </summary>
		protected enum SKILL_PARAM_BREAK
		{
			/// <summary>
			/// Play log Param layout: index 3 holds the number of characters chosen, and the chosen
			/// indices follow from index 4.
			/// </summary>
			SELECT_NUM = 3,
			SELECT_INDEX,
		}

		protected BREAK_STATE m_BreakState = BREAK_STATE.CHARA_BREAK_IN;
		/// <summary>
		/// ブレイクボーダー
		/// </summary>
		protected const int NON_BORDER_COST = -1;
		protected int m_BorderCost;
		/// <summary>
		/// ブレイク数
		/// </summary>
		protected int m_BreakNum;
		/// <summary>
		/// ブレイク数スキップ判定
		/// </summary>
		protected bool m_EnableSkip = false;
		/// <summary>
		/// 破棄先
		/// </summary>
		protected CardInfo.POSITION m_DestPosition = CardInfo.POSITION.ENERGY;
		/// <summary>
		/// キャラターゲットフロー
		/// </summary>
		protected TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

		/// <summary>
		/// パラメータ設定
		/// </summary>
		protected void SetParam(int draw_card , int break_num , int border_cost , TARGET_TYPE type , int energy_border = 0 , DRAW_TYPE draw_type = DRAW_TYPE.HAND)
		{
			m_BreakNum = break_num;
			m_BorderCost = border_cost;
			// Passes 0 as the power-up amount, so the base effect applies no field power-up.
			SetParam( draw_card , 0 , type , energy_border , draw_type );
		}

		/// <summary>
		/// パラメータ設定
		/// </summary>
		protected void SetParam(List<DrawParam> draw_param, int break_num, int border_cost, TARGET_TYPE type, int energy_border = 0)
		{
			m_BreakNum = break_num;
			m_BorderCost = border_cost;
			SetParam(draw_param, 0, type, energy_border);
		}
		
		/// <summary>
		/// パラメータ設定
		/// </summary>
		protected void SetParam(int draw_card , int break_num , int border_cost , TARGET_TYPE type , END_TYPE end_type , int energy_border = 0 , DRAW_TYPE draw_type = DRAW_TYPE.HAND)
		{
			m_BreakNum = break_num;
			m_BorderCost = border_cost;
			SetParam( draw_card , 0 , type , end_type , energy_border , draw_type );
		}

		/// <summary>
		/// スキル効果更新
		/// </summary>
		/// <returns></returns>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool b_end = false;

			switch( m_BreakState )
			{
			// ドロー演出
			case BREAK_STATE.CHARA_BREAK_IN:
				// The base state machine is driven each call until it leaves the draw and move
				// states, and its return value is ignored. Because the break step begins as soon
				// as the base reaches UP, the base's UP step is not run through this Update.
				base.Update( phase , current_player , target_player );
				if( !IsBaseUpdateState() )
				{
					int n_break_count = 0;
					for( int i = 0 ; i < target_player.CharacterCard.Count ; i++ )
					{
						// Example: with m_BorderCost 3, a cost-2 character is lifted to the
						// BattleTop layer and counted, while a cost-5 one is dimmed.
						if ( target_player.CharacterCard[i].Cost <= m_BorderCost )
						{
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
							n_break_count++;
						}
						else
						{
							target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM , true );
						}
					}

					// 破壊可能なキャラがいる
					if( n_break_count > 0 )
					{
						if( IsActiveTurnPlayer( StateInfo , current_player ) )
						{
							Field.Instance.m_FieldUI.FadeIn( 0.4f );
							PlayLogInfo = new PlayLogInfo( m_StateInfo );
							PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

							// Local selection: the flow is started with up to m_BreakNum picks and
							// the configured skip option and destination.
							m_TargetCharaToBreak.StartFlow( true , m_BreakNum , m_EnableSkip , StateInfo.IsBattleChange , NON_BORDER_COST , m_DestPosition );
							m_BreakState = BREAK_STATE.CHARA_BREAK;
						}
						else
						{
							// The side that is not the active turn player waits for the choice to
							// arrive through the play log.
							m_BreakState = BREAK_STATE.CONNECT_WAITING;
						}
					}
					else
					{
						// No character qualifies, so the break step is skipped; END still clears
						// the dimming applied above.
						m_BreakState = BREAK_STATE.END;
					}
				}
				break;

			// 通信待ち
			case BREAK_STATE.CONNECT_WAITING:
				// When this side is not the operating player, a SKILL entry with zero selections
				// is queued under current_player's ID; this runs on each call made in this state.
				if( !IsOperationPlayer( StateInfo , current_player ) )	// アクティブプレイヤーではない
				{
					PlayLogInfo log = new PlayLogInfo( m_StateInfo.Clone() );
					log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					log.LogType = PlayLogInfo.TYPE.SKILL;
					log.Param[(int)SKILL_PARAM_BREAK.SELECT_NUM] = 0;
					PlayLog.Instance.AddLog( log );
				}

				// 時計が停止している場合は時計稼働
				if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
				}

				// Entries that are not SKILL go to the phase's common handler, and polling
				// continues on later calls.
				PlayLogInfo get_log = PlayLog.Instance.GetLog();
				if( get_log != null )
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					if( get_log.LogType == PlayLogInfo.TYPE.SKILL )
					{
						PlayLogInfo = get_log;
						// Example: a logged count of 5 with m_BreakNum 2 becomes 2, and a negative
						// count becomes 0; m_BreakNum keeps the clamped value.
						m_BreakNum = Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_BREAK.SELECT_NUM] , 0 , m_BreakNum );
						for( int i = 0 ; i < m_BreakNum ; i++ )
						{
							m_TargetCharaToBreak.m_SelectCharaIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_BREAK.SELECT_INDEX + i];
						}

						// Replays the logged choice with the indices preset from the log, passing
						// false where the local branch passes true.
						m_TargetCharaToBreak.StartFlow( false , m_BreakNum , m_EnableSkip , StateInfo.IsBattleChange , NON_BORDER_COST , m_DestPosition );
						m_BreakState = BREAK_STATE.CHARA_BREAK;
					}
					else
					{
						phase.CommonPlayLogSetting( get_log );	// ログ内容によってチャットやシンキンググラフ通知を行う
					}
				}
				break;

			// ブレイク演出
			case BREAK_STATE.CHARA_BREAK:
				// When the flow finishes, the count and indices are written and logged only if
				// IsPlayPlayerLog accepts the log, so the other side can replay them.
				if( m_TargetCharaToBreak.UpdateFlow( Info , current_player , target_player ) )
				{
					if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
					{
						PlayLogInfo.Param[(int)SKILL_PARAM_BREAK.SELECT_NUM] = m_BreakNum;
						for (int i = 0; i < m_BreakNum; i++)
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_BREAK.SELECT_INDEX + i] = m_TargetCharaToBreak.m_SelectCharaIndex[i];
						}
						PlayLog.Instance.AddLog(PlayLogInfo);
					}
					Field.Instance.m_FieldUI.FadeOut();
					m_BreakState = BREAK_STATE.END;
				}
				break;

			case BREAK_STATE.END:
				// Restores every opponent character, highlighted or dimmed, and reports
				// completion; later calls repeat this until Stop.
				for( int i = 0 ; i < target_player.CharacterCard.Count ; i++ )
				{
					target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
					target_player.CharacterCard[i].SetState( CardInfo.STATE.DIM , false );
				}
				b_end = true;
				break;
			}

			return b_end;
		}

		/// <summary>
		/// スキル効果中断
		/// </summary>
		public override void Stop()
		{
			// Reset before base.Stop so the next activation starts with the draw step again.
			m_BreakState = BREAK_STATE.CHARA_BREAK_IN;
			base.Stop();
		}

		/// <summary>
		/// ベース更新状態か
		/// </summary>
		protected bool IsBaseUpdateState()
		{
			// False once the base reaches UP or UP_WAITING, that is, after all drawing and card
			// movement are done.
			return m_DefState != DEF_STATE.UP && m_DefState != DEF_STATE.UP_WAITING;
		}
	}
}
