/*
 * Lets the owner of a placed card take zero or one deck card matching the target character ID into
 * hand, but only when the hero passes IsFeatureJinzouningen. The turn player makes the choice
 * through DECK_TO_HAND_IN and DECK_TO_HAND and records it in PlayLogInfo.Param slots 3 and 4. The
 * other client waits in CONNECT_WAITING for that log and replays it. IsExecute arms the skill,
 * Start picks the branch, and Update is called repeatedly until it returns true in EXEC.
 */
using UnityEngine;
using LitJson;
using Battle;

namespace Battle.Skill_0561{
	public class Place : DefaultPlace {
		/// <summary>
		/// Slot 3 holds the pick count and slot 4 the index; with SELECT_NUM at 1, no further slots
		/// are written.
		/// </summary>
		public enum SKILL_PARAM_0561 {
			SELECT_DECK_NUM = 3,
			SELECT_DECK_INDEX,
		}
		enum STATE {
			NONE = 0,
			PLACE,
			PLACE_EXEC,
			DECK_TO_HAND_IN,
			DECK_TO_HAND,
			CONNECT_WAITING,
			EXEC,
			END,
		}
		private STATE m_State;
		private Player m_CurrentPlayer;

		private const int SELECT_NUM = 1;

		private const string TARGET_CHARA_ID = "人造人間18号";

		private DeckToHand m_DeckToHand = new DeckToHand();

		
		public static SkillBase Create(){
			return new Place();
		}
		
		protected override bool IsSkillExecute(){
			if(!IsPlaceSkill(this.StateInfo)){
				return false;
			}
			if(!CardTable.IsFeatureJinzouningen(m_CurrentPlayer.HeroCard.FeatureID)){
				return false;
			}
			return true;
		}
		
		protected override bool IsPlayEffectState(){
			return (m_State == STATE.DECK_TO_HAND_IN || m_State == STATE.CONNECT_WAITING);
		}
		
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player){
			if(m_State == STATE.NONE){
				if(!IsPlaceSkill(state_info)){
					return false;
				}

				// If the hero check fails, the state stays at PLACE, and later calls return false
				// until Reset.
				m_State = STATE.PLACE;
				if(!CardTable.IsFeatureJinzouningen(current_player.HeroCard.FeatureID)){
					return false;
				}
				m_State = STATE.PLACE_EXEC;
				return true;
			}
			else if(m_State == STATE.PLACE_EXEC){
				return true;
			}
			return false;
		}
		
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log){
			m_CurrentPlayer = current_player;
			if(m_State == STATE.PLACE_EXEC){
				// Only the active turn player chooses; the other side waits for the chooser's log.
				m_State = IsActiveTurnPlayer(this.StateInfo, current_player) ? STATE.DECK_TO_HAND_IN : STATE.CONNECT_WAITING;
				return true;
			}
			return false;
		}
		public override bool Update(PhaseBase phase, Player current_player, Player target_player){
			bool ret = false;

			switch(m_State){
			case STATE.DECK_TO_HAND_IN:
				// A fresh log is built for the chooser here, and DECK_TO_HAND later fills it and
				// adds it.
				PlayLogInfo = new PlayLogInfo(this.StateInfo);
				PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
				m_DeckToHand.TypeClear();
				m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
				m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
				m_DeckToHand.SelectCardListFlow.MaxNum = SELECT_NUM;
				m_DeckToHand.SelectCardListFlow.MinNum = 0;
				m_DeckToHand.SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID, 1);
				m_DeckToHand.StartFlow(true, current_player, target_player);
				m_State = STATE.DECK_TO_HAND;
				break;
			case STATE.CONNECT_WAITING:
				
				// Outside PvP, a skill log with zero picks is added for the current player, so the
				// wait below has a log to find.
				if(!Setting.Instance.m_IsPvp){
					PlayLogInfo log = new PlayLogInfo(this.StateInfo.Clone());
					log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					log.LogType = PlayLogInfo.TYPE.SKILL;
					log.Param[(int)SKILL_PARAM_0561.SELECT_DECK_NUM] = 0;
					PlayLog.Instance.AddLog(log);
				}
				// The clock is started for this card's player type if it is stopped, and it is
				// stopped again once a log arrives.
				if(ChessClock.Instance.IsStop()){
					ChessClock.Instance.CountStart(Info.PlayerType);
				}
				
				PlayLogInfo this_log = PlayLog.Instance.GetLog();
				if(this_log != null){
					ChessClock.Instance.StopTime();
					// A skill log is replayed using slot 3 as the count and slot 4 onward as
					// indices; any other log goes to the phase's common handling and the wait
					// continues.
					if(this_log.LogType == PlayLogInfo.TYPE.SKILL){
						PlayLogInfo = this_log;
						m_DeckToHand.TypeClear();
						int select_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0561.SELECT_DECK_NUM];
						m_DeckToHand.m_SelectNum = select_num;
						for(int i = 0;i < select_num;i++){
							m_DeckToHand.AddSelectIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_0561.SELECT_DECK_INDEX + i]);
						}
						m_DeckToHand.StartFlow(false, current_player, target_player);
						m_State = STATE.DECK_TO_HAND;
					}
					else{
						phase.CommonPlayLogSetting(this_log);
					}
				}
				break;
			case STATE.DECK_TO_HAND:
				if(m_DeckToHand.UpdateFlow(phase, StateInfo, Info)){

					if(PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo)){
						int select_num = m_DeckToHand.m_SelectNum;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0561.SELECT_DECK_NUM] = select_num;
						for(int i = 0;i < select_num;i++){
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0561.SELECT_DECK_INDEX + i] = m_DeckToHand.m_SelectIndex[i];
						}
						PlayLog.Instance.AddLog(this.PlayLogInfo);
					}
					m_State = STATE.EXEC;
				}
				break;
			case STATE.EXEC:
				ret = true;
				break;
			}
			
			return ret;
		}
		
		/// <summary>
		/// Stop and AlreadyDone both park the state at END, where IsExecute returns false; the NONE
		/// assignment in Reset is the one that lasts.
		/// </summary>
		public override void Stop(){
			m_State = STATE.END;
		}
		
		public override void Reset(){
			Stop();
			m_State = STATE.NONE;
		}

		public override void AlreadyDone(){
			m_State = STATE.END;
		}
	}
}
