/*
 * Runs an activated main-phase skill as a state machine that advances on repeated Update calls.
 * One life card goes to the drop, then a hand card is dropped while the field is faded, then, only
 * if the hero passes IsFeatureJinzouningen, up to two deck cards matching the two target character
 * IDs go to hand. IsExecute must report ready before Start begins the chain. The playing client
 * writes its choices into PlayLogInfo.Param slots 3 to 6 and adds the log, and the other client
 * reads those slots to replay the choices instead of prompting.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0559{
	public class Activated : SkillBase {

		/// <summary>
		/// This skill's Param slots start at 3, so SELECT_DECK_NUM is 4 and the two deck indices
		/// are 5 and 6; slots below 3 are not touched here.
		/// </summary>
		public enum SKILL_PARAM_0559 {
			SELECT_HAND_INDEX = 3,
			SELECT_DECK_NUM,
			SELECT_DECK_INDEX_1,
			SELECT_DECK_INDEX_2,
		}

		/// <summary>
		/// This is the upper bound for deck-to-hand picks, and it matches the two index slots
		/// INDEX_1 and INDEX_2.
		/// </summary>
		private const int SELECT_NUM = 2;
		private const int LIFE_DROP_NUM = 1;
		private const float FADE_TIME = 0.4f;

		private const string TARGET_CHARA_ID_1 = "人造人間17号";
		private const string TARGET_CHARA_ID_2 = "人造人間18号";

		enum STATE {
			NONE = 0,
			LIFE_DROP,
			FADE,
			HAND_DROP,
			DECK_TO_HAND,
			EXEC,
		}
		/// <summary>
		/// NONE means idle; any other value makes IsRunning true and makes IsExecute skip its
		/// readiness checks.
		/// </summary>
		private STATE m_State;


		/// <summary>
		/// This is the turn on which readiness was last granted; while the skill is running,
		/// IsExecute compares it with the current turn.
		/// </summary>
		private int m_ExecTurn;
		private LifeToDrop m_LifeToDrop = new LifeToDrop();
		private HandToDrop m_HandToDrop = new HandToDrop();
		private DeckToHand m_DeckToHand = new DeckToHand();

		#region 共通処理
		public static SkillBase Create(){
			return new Activated();
		}
		
		public override SKILL_TYPE GetSkillType(){
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		public override void PlaySkillEffect(){
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0.0f);
		}

		public override bool IsPlayEffect(){
			return false;
		}
		
		public override bool IsRunning(Player current_player,Player target_player){
			if(m_State != STATE.NONE) 
			{ 
				return true; 
			}
			return false;
		}
		#endregion
		#region IExecute
		/// <summary>
		/// While idle, the skill is ready only in the main phase, on the current player's turn,
		/// with this card in the character position and at least one hand card, and the turn is
		/// then recorded. While running, it reports not ready through SetReady(false) on that same
		/// turn and returns true on any later turn.
		/// </summary>
		public override bool IsExecute ( StateInfo state_info, Player current_player, Player target_player )
		{
			if(m_State == STATE.NONE){
				if(state_info.Phase != StateInfo.PHASE.MAIN){
					return SetReady(false);
				}
				if(!IsCurrentTurn(state_info, current_player)){
					return SetReady(false);
				}
				if(Info.Position != CardInfo.POSITION.CHARACTER){
					return SetReady(false);
				}
				if(current_player.HandCard.Count > 0){
					m_ExecTurn = state_info.Turn;
					return SetReady(true);
				}
				return SetReady (false);
			}
			else{
				if(m_ExecTurn == state_info.Turn){
					return SetReady(false);
				}
			}
			return true;
		}

		public override bool Start ( Player current_player, Player target_player, PlayLogInfo log )
		{
			if(m_State == STATE.NONE){
				PlayLogInfo = log;
				// When exactly one life card remains, the playing client adds the log at once with
				// hand index 0, zero deck picks and both deck indices set to -1.
				if(PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo)){
					if(current_player.LifeCard.Count == LIFE_DROP_NUM){
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0559.SELECT_HAND_INDEX] = 0;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0559.SELECT_DECK_NUM] = 0;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0559.SELECT_DECK_INDEX_1] = -1;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0559.SELECT_DECK_INDEX_2] = -1;
						PlayLog.Instance.AddLog(this.PlayLogInfo);
					}
				}
				// The life drop starts whether or not that early log was written, and Update waits
				// for it in LIFE_DROP.
				m_LifeToDrop.StartFlow(LIFE_DROP_NUM);
				m_State = STATE.LIFE_DROP;
				SetReady (false);
				return true;
			}
			else{
				// Calling Start while the skill is already running resets it to NONE and returns
				// false.
				Stop();
			}
			return false;
		}
		#endregion
		#region IUpdate
		public override bool Update ( PhaseBase phase, Player current_player, Player target_player )
		{
			bool ret = false;
			switch(m_State){
			case STATE.LIFE_DROP:
				if(m_LifeToDrop.UpdateFlow(phase, current_player, target_player)){
					m_State = STATE.FADE;
				}
				break;
			// FADE lasts a single Update: it fades the field in, primes the hand drop and moves on
			// to HAND_DROP.
			case STATE.FADE:
				Field.Instance.m_FieldUI.FadeIn(FADE_TIME);
				bool is_play_player =  PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
				// The non-playing client takes the dropped hand index from the log instead of
				// letting the player choose.
				if(!is_play_player){
					m_HandToDrop.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0559.SELECT_HAND_INDEX];
				}
				m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
				m_HandToDrop.StartFlow(is_play_player);
				m_State = STATE.HAND_DROP;
				break;
			case STATE.HAND_DROP:
				if(m_HandToDrop.UpdateFlow(Info, current_player)){
					Field.Instance.m_FieldUI.FadeOut(null);

					bool is_play_player_after =  PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
					// The playing client stores its chosen hand index in slot 3 so the other side
					// can replay it.
					if(is_play_player_after){
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0559.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
					}

					// Only heroes that pass this check get the deck search; all others finish
					// right after the hand drop.
					if(CardTable.IsFeatureJinzouningen(current_player.HeroCard.FeatureID)){
						m_DeckToHand.TypeClear();
						if(is_play_player_after){
							// The playing client may take between 0 and SELECT_NUM (2) cards,
							// limited to the two target character IDs, and passes 1 with each ID.
							m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
							m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
							m_DeckToHand.SelectCardListFlow.MaxNum = SELECT_NUM;
							m_DeckToHand.SelectCardListFlow.MinNum = 0;
							m_DeckToHand.SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID_1, 1);
							m_DeckToHand.SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID_2, 1);
						}
						else{
							// Replay reads the pick count from slot 4 and that many indices from
							// slot 5 onward; a count of 2 reads slots 5 and 6.
							int select_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0559.SELECT_DECK_NUM];
							m_DeckToHand.m_SelectNum = select_num;
							for(int i = 0;i < select_num;i++){
								m_DeckToHand.AddSelectIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_0559.SELECT_DECK_INDEX_1 + i]);
							}
						}
						m_DeckToHand.StartFlow(is_play_player_after, current_player, target_player);
						m_State = STATE.DECK_TO_HAND;
					}
					else{
						// Without a deck search the log is added here, because DECK_TO_HAND, which
						// otherwise adds it, is skipped.
						if(is_play_player_after){
							PlayLog.Instance.AddLog(this.PlayLogInfo);
						}
						m_State = STATE.EXEC;
					}
				}
				break;
			case STATE.DECK_TO_HAND:
				// When the deck flow ends, the playing client writes the pick count and indices
				// into slots 4 to 6 and adds the log.
				if(m_DeckToHand.UpdateFlow(phase, StateInfo, Info)){
					if(PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo)){
						int select_num = m_DeckToHand.m_SelectNum;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0559.SELECT_DECK_NUM] = select_num;
						for(int i = 0;i < select_num;i++){
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0559.SELECT_DECK_INDEX_1 + i] = m_DeckToHand.m_SelectIndex[i];
						}
						PlayLog.Instance.AddLog(this.PlayLogInfo);
					}
					m_State = STATE.EXEC;
				}
				break;
			// EXEC returns true on every call until Stop sets the state back to NONE.
			case STATE.EXEC:
				ret = true;
				break;
			}
			return ret;
		}
		#endregion
		public override void Stop(){
			m_State = STATE.NONE;
		}
		#region IReset
		public override void Reset ()
		{
			Stop();
		}
		
		#endregion
	}
}
