/*
 * Defines one card's three skills. Attack and Evolution only hand constant settings to their base
 * classes; Break runs its own state machine. Break fires when IsAttackBreakSkill holds and the
 * player holds at least one hand card. Start then sends the playing side to FADE and the other
 * side to CONNECT_WAITING, and Update walks through confirm window, hand drop and close until END
 * returns true. The playing side writes its yes/no answer and chosen hand index into one
 * PlayLogInfo, and the waiting side reads those same Param slots back to replay the drop.
 */
using UnityEngine;

namespace Battle.Skill_0100 {
	/**
	 * @brief アタック:04弾(アスナ&キリト&ユウキ)
	 */
	public class Attack : DefaultAttack {
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 5000;
		public Attack() {
			
		}
		public static SkillBase Create() {
			Attack _obj = new Attack();
			// Passes the constant draw count 1 and power 5000 with a leader target and hand draw;
			// the base class decides what they do.
			_obj.SetParam( DRAW_PARAM , POWER_UP_PARAM , TARGET_TYPE.LEADER , 0 , DRAW_TYPE.HAND );
			return _obj;
		}
	}	//class Attack
	
	/**
	 * @brief 進化:04弾(アスナ&キリト&ユウキ)
	 */
	public class Evolution : DefaultEvolution {
		private const int DRAW_NUM = 1;
		private const int LIFE_BORDER = 3;
		
		public Evolution() {
			
		}
		
		public static SkillBase Create() {
			Evolution _obj = new Evolution();
			_obj.SetParam( LIFE_BORDER , DRAW_NUM , TYPE.HAND );
			return _obj;
		}
	}	//class Evolution
	
	/**
	 * @brief 破壊:04弾(アスナ&キリト&ユウキ)
	 */
	public class Break : SkillBase {
		/** スキル固有パラメータ */
		public enum SKILL_PARAM_0100 {
			/// <summary>
			/// These values index PlayLogInfo.Param, so slots 3 and 4 (SELECT_HAND_INDEX follows
			/// implicitly) must match on the writing and the reading side.
			/// </summary>
			SELECT_CONFIRM		= 3 ,	// カードドロップ選択ウインドウ
			SELECT_HAND_INDEX			,	// カードのインデックス
		}
		
		//制御状態
		private enum STATE {
			NONE = 0 ,						//使用しない
			FADE ,							//フェードイン
			CONFIRM ,						//カードドロップ選択ウインドウ(0:いいえ , 1:はい)
			
			/// <summary>
			/// Update has no case for this state, so it idles here until one of the confirm button
			/// callbacks changes m_State.
			/// </summary>
			CONFIRM_WAIT ,					//選択決定待ち
			HAND_DROP_IN ,					//ハンドドロップ侵入
			HAND_DROP ,						//ハンドドロップ選択
			
			CONNECT_WAITING ,				//通信待ち状態
			
			CLOSE ,							//閉じる
			END ,							//終了
		}
		
		// カードドロップ選択
		private enum SELECT_TYPE {
			NO = 0 ,
			YES = 1 ,
		}
		
		private STATE				m_State;			//制御管理
		private StateInfo			m_StateInfo;
		/// <summary>
		/// Turn at which the skill fired; IsExecute compares it to block a second trigger in the
		/// same turn.
		/// </summary>
		private int      			m_ExecTurn;
		
		private HandToDrop			m_HandToDrop = new HandToDrop();
		
		public Break() {
			
		}
		public static SkillBase Create() {
			Break _obj = new Break();
			return _obj;
		}
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.BREAK; }
		/// <summary>
		/// True right after Start on either side, since Start only ever leaves these two states.
		/// </summary>
		public override bool IsPlayEffect() { return (( m_State == STATE.FADE )||( m_State == STATE.CONNECT_WAITING )); }
		/**
		 *	@brief	スキルエフェクト演出
		 */
		public override void PlaySkillEffect() {
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC , Card.gameObject , new Vector3(0,0,0) , 0.0f );
		}
		/// <summary>
		/// Outside NONE this always returns false; once a different turn is seen it drops back to
		/// NONE so a later call can trigger again, which also clears an END left from the previous
		/// run.
		/// </summary>
		public override bool IsExecute( StateInfo state_info , Player current_player , Player target_player ) {
			if( m_State == STATE.NONE ) {
				//発動判定
				if( IsAttackBreakSkill( state_info , current_player , target_player ) == false ) {
					return false;
				}
				// Nothing could be dropped, so the skill does not fire.
				if( current_player.HandCard.Count <= 0 ) {
					//手札がない
					return false;
				}
				// Kept because Start uses IsPlayPlayer on it and Update builds the log from it.
				m_StateInfo = state_info;
				m_ExecTurn = state_info.Turn;
				return true;
			} else {
				//同一ターンに複数回起動しない
				if( m_ExecTurn != state_info.Turn ) {
					m_State = STATE.NONE;
					return false;
				}
			}
			return false;
		}
		public override bool Start( Player current_player , Player target_player , PlayLogInfo log ) {
			// Start only acts from NONE, so a running skill is not started twice.
			if( m_State == STATE.NONE ) {
				//多重起動防止
				m_State = m_StateInfo.IsPlayPlayer()? STATE.FADE : STATE.CONNECT_WAITING;
				
				//起動スキルはゲージアップ
				return true;
			}
			return false;
		}
		public override bool Update( PhaseBase phase, Player current_player , Player target_player ) {
			bool result = false;
			switch( m_State ) {
			case STATE.FADE:
				// Blocks the next button while the yes/no choice is open.
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID , false );
				Field.Instance.m_FieldUI.FadeIn( 0.4f );
				
				// Fresh log for this use; its Param slots are filled by the callbacks and the hand
				// drop below.
				PlayLogInfo = new PlayLogInfo( m_StateInfo );
				PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
				
				m_State = STATE.CONFIRM;
				break;
			case STATE.CONFIRM:
				Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Skill_Confirm") );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
				Field.Instance.m_FieldUI.SetConfirmButtonActive( true );
				// Restarts the clock for the card's owner only if it was stopped, so a running
				// count is not restarted.
				if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() ) {
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
				}
				// Red button means no: the log goes out at once with only SELECT_CONFIRM set, and
				// CLOSE tears the window down.
				Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack( delegate() {
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					PlayLogInfo.Param[(int)SKILL_PARAM_0100.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
					PlayLog.Instance.AddLog( PlayLogInfo );
					m_State = STATE.CLOSE;
				} );
				// Blue button means yes: the log is held back until HAND_DROP knows the chosen
				// index; StartFlow(true) runs the local selection.
				Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack( delegate() {
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					PlayLogInfo.Param[(int)SKILL_PARAM_0100.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
					m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
					m_HandToDrop.StartFlow( true );
					m_State = STATE.HAND_DROP_IN;
				} );
				// Set after both callbacks are registered, so a click cannot be overwritten by
				// this assignment.
				m_State = STATE.CONFIRM_WAIT;
				break;
			// Both the local yes and the replayed yes pass here, hiding the confirm buttons one
			// step before the drop flow runs.
			case STATE.HAND_DROP_IN:
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
				m_State = STATE.HAND_DROP;
				
				break;
			case STATE.HAND_DROP:
				// UpdateFlow returns true once the drop is done; only the playing side then
				// records the index and sends the log.
				if( m_HandToDrop.UpdateFlow( Info , current_player ) == true ) {
					if( m_StateInfo.IsPlayPlayer() == true ) {
						PlayLogInfo.Param[(int)SKILL_PARAM_0100.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					Field.Instance.m_FieldUI.FadeOut( null , 0.2f );
					
					// Clears REST and sets MOVE on the skill's card after the drop.
					Info.SetState( CardInfo.STATE.REST , false );
					Info.SetState( CardInfo.STATE.MOVE , true );
					
					m_State = STATE.END;
				}
				break;
			case STATE.CONNECT_WAITING:
				// Outside PvP no remote reply arrives, so a NO answer is queued under
				// current_player's ID for GetLog below to pick up.
				if( Setting.Instance.m_IsPvp == false ) {
					PlayLogInfo log = new PlayLogInfo( m_StateInfo.Clone() );
					log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					log.LogType = PlayLogInfo.TYPE.SKILL;
					log.Param[(int)SKILL_PARAM_0100.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
					PlayLog.Instance.AddLog( log );
				}
				
				//カウンターストップされていたら再開
				if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() ) {
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
				}
				
				//相手が行動を起こすまで待つ
				PlayLogInfo LogInfo = PlayLog.Instance.GetLog();
				// Null means no reply yet; the state stays here and the check repeats next Update.
				if( LogInfo != null ) {
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					if( LogInfo.LogType == PlayLogInfo.TYPE.SKILL ) {
						PlayLogInfo = LogInfo;
						// Yes replays the opponent's drop: the logged index is preset and
						// StartFlow(false) runs without local selection.
						if( PlayLogInfo.Param[(int)SKILL_PARAM_0100.SELECT_CONFIRM] == (int)SELECT_TYPE.YES ) {
							m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0100.SELECT_HAND_INDEX];
							m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
							m_HandToDrop.StartFlow( false );
							m_State = STATE.HAND_DROP_IN;
						}
						else {
							m_State = STATE.END;
						}
					} 
					else {
						// A log of another type is handed to the phase and the skill keeps waiting
						// for its own.
						phase.CommonPlayLogSetting( LogInfo );
					}
				}
				break;
			case STATE.CLOSE:
				// Reached only from the red button; fades out and hides the window that CONFIRM
				// opened.
				Field.Instance.m_FieldUI.FadeOut( null , 0.2f );
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
				
				m_State = STATE.END;
				break;
			// Stays in END, returning true on each Update until Reset or a new turn in IsExecute
			// sets NONE.
			case STATE.END:
				result = true;
				break;
			}
			return result;
		}
		public override void Reset() { 
			m_State = STATE.NONE;
		}
	}	//class Break
}	//namespace Battle.Skill_0100
