/*
 * Lets the turn player return up to one drop card whose ID matches TARGET_SYSID to the hand,
 * through DropToHand. Choosing none is allowed. The other player waits in CONNECT_WAITING for the
 * SKILL log, then replays the same selection from Param slots 3 and up. Outside PvP, a local log
 * with a selection count of zero is added, so the wait ends without a card being returned.
 */
using UnityEngine;

//*********************************************************************************

// 悟空：ヒヤシミントコラボ④『悟空』
namespace Battle.Skill_0693
{
	//*********************************************************************************
	//【自動】
	//自分のターン中自分のドロップからベジータを1枚を手札へ戻す
	//ドロップにベジータのレアリティが一種類でもあれば使う
	//PARAM				= ベジータ選択任意
	//*********************************************************************************
	public class Automatic1 : SkillBase
	{
		/// <summary>
		/// Registered as the only target ID for the selection list; it is compared as a string.
		/// </summary>
		readonly string TARGET_SYSID	=	"711";
		
		/// <summary>
		/// Upper bound of the selection, paired with MinNum 0, so a choice of 0 or 1 card is valid.
		/// </summary>
		const int SELECT_NUM = 1;	// 選択数
		
		/// <summary>
		/// Slot 3 holds how many cards were chosen, and the chosen drop indices follow from slot 4.
		/// </summary>
		public enum SKILL_PARAM_0693{
			SELECT_DROP_NUM			= 3,
			SELECT_DROP_INDEX		= 4,
		}
		
		private enum STATE
		{
			NONE,
			DROP_TO_HAND_IN,
			CONNECT_WAITING,
			DROP_TO_HAND,
			EXEC,
		}
		STATE m_State = STATE.NONE;

		DropToHand				m_DropToHand = new DropToHand();

		//===============================================================
		// 必須の、カード固有メソッド
		public static SkillBase Create(){
			return new Automatic1();
		}
		
		//------------------------------------
		public override SKILL_TYPE GetSkillType(){ return SKILL_TYPE.AUTOMATIC; }
		
		//------------------------------------
		public override bool IsPlayEffect(){ return ( m_State == STATE.DROP_TO_HAND_IN ); }	// エフェクト演出区間をtrueに（エフェクトスキルのみ）
		public override void PlaySkillEffect(){
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0,0,0), 0.0f );
		}
		
		//------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ){
			// In NONE, the skill fires whenever IsEnableSkill holds. Once running, it returns true
			// only after IsEnableSkill turns false, which makes Start call Stop.
			if( m_State == STATE.NONE ){
				if( !IsEnableSkill( current_player, target_player ) ){ return false; }	// 戦闘中区間
				return true;
			}else{
				// ターン終了時にはずす
				if( !IsEnableSkill( current_player, target_player ) ){ return true; }
				return false;
			}
		}
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ){
			if( m_State == STATE.NONE ){
				m_State = STATE.DROP_TO_HAND_IN;
				return true;
			}else{
				Stop();
				return false;
			}
		}
		
		//------------------------------------
		public override bool Update( PhaseBase phase, Player current_player, Player target_player ){
			bool is_end = false;
			// Decides whether this side makes the live choice or waits for the other player's log.
			bool is_me = IsActiveTurnPlayer( StateInfo, current_player );
			switch( m_State ){
			case STATE.DROP_TO_HAND_IN:
				// ドロップからの検索
				if(current_player.DropCard.Count > 0)
				{
					// Only reached when the drop holds a card. An empty drop goes straight to EXEC
					// without adding a log.
					m_DropToHand.TypeClear();
					if(is_me)
					{
						PlayLogInfo = new PlayLogInfo(StateInfo);
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
						
						m_DropToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
						m_DropToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
						
						m_DropToHand.SelectCardListFlow.MinNum = 0;
						m_DropToHand.SelectCardListFlow.MaxNum = SELECT_NUM;
						
						m_DropToHand.SelectCardListFlow.AddTargetID(TARGET_SYSID);
						
						m_DropToHand.StartFlow(is_me, current_player, target_player);
						m_State = STATE.DROP_TO_HAND;
					}else{
						m_State = STATE.CONNECT_WAITING;	// 通信待ち
					}
				}else{
					m_State = STATE.EXEC;
				}
				break;
				
			//--------
			case STATE.CONNECT_WAITING:
				// Playerすべてのログが出そろうのを待つ
				if( !Setting.Instance.m_IsPvp ){
					PlayLogInfo pl_info = new PlayLogInfo( StateInfo.Clone() );
					pl_info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					pl_info.LogType = PlayLogInfo.TYPE.SKILL;
					// Outside PvP, a count of 0 means the replay loop below adds no indices and
					// nothing is returned.
					pl_info.Param[(int)SKILL_PARAM_0693.SELECT_DROP_NUM] = 0;
					PlayLog.Instance.AddLog( pl_info );
				}
				if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() ){
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
				}
				{
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if( log != null ){
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						if( log.LogType == PlayLogInfo.TYPE.SKILL ){
							PlayLogInfo = log;
							
							// Restores the recorded count and each index into the flow before
							// StartFlow so the replay matches the choice.
							int num = PlayLogInfo.Param[(int)SKILL_PARAM_0693.SELECT_DROP_NUM];
							m_DropToHand.m_SelectNum = num;
							for( int i = 0; i < num; i++ ){
								m_DropToHand.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0693.SELECT_DROP_INDEX + i] );
							}
							
							m_DropToHand.StartFlow( is_me, current_player, target_player );
							m_State = STATE.DROP_TO_HAND;
						}else{
							phase.CommonPlayLogSetting( log );
						}
					}
				}
				break;
				
			case STATE.DROP_TO_HAND:
				// The choosing player writes the final count and indices back before the single
				// AddLog.
				if( m_DropToHand.UpdateFlow( phase, StateInfo, Info ) ){
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
						int num = m_DropToHand.m_SelectNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_0693.SELECT_DROP_NUM] = num;
						for( int i = 0; i < num; i++ ){
							PlayLogInfo.Param[(int)SKILL_PARAM_0693.SELECT_DROP_INDEX + i] = m_DropToHand.m_SelectIndex[i];
						}
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					m_State = STATE.EXEC;
				}
				break;
				
			//--------
			case STATE.EXEC:
				is_end = true;
				break;
			}
			
			return is_end;
		}
		
		//--------------------------------------------------------------------
		public override void Stop(){
			m_State = STATE.NONE;
		}
		
		/// <summary>
		/// Reset only clears the state through Stop.
		/// </summary>
		public override void Reset(){	// Stopよぶだけ
			Stop();
		}
	}
}
