/*
 * Runs an activated main-phase skill as a state machine that advances on repeated Update calls.
 * This card goes from the battle to the drop, one energy card is dropped, and, only if the hero
 * passes IsFeatureJinzouningen, zero or one deck card with SysID "564" is moved to battle.
 * IsExecute must report ready before Start enters FADE. The playing client records the energy,
 * deck and drop choices in PlayLogInfo.Param slots 3 to 8 and adds the log at the end, and the
 * other client reads those slots to replay the choices.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0563{
	public class Activated : SkillBase
	{
		/// <summary>
		/// The layout from slot 3 is: energy count 3, energy index 4, deck count 5, deck index 6,
		/// drop count 7, and drop indices from 8. Energy and deck picks each have a single index
		/// slot, which matches their one-card limits.
		/// </summary>
		public enum SKILL_PARAM_0563 {
			SELECT_ENERGY_NUM = 3,
			SELECT_ENERGY_INDEX,
			SELECT_DECK_NUM,
			SELECT_DECK_INDEX,
			SELECT_DROP_NUM,
			SELECT_DROP_INDEX,
		}

		/// <summary>
		/// This constant is the required energy count (1) and is distinct from the enum member of
		/// the same name; where the enum member is cast, it means slot number 3.
		/// </summary>
		private const int SELECT_ENERGY_NUM = 1;
		private const int SELECT_NUM = 1;

		private const string TARGET_SYS_ID = "564";
		
		enum STATE {
			NONE = 0,
			FADE,
			THIS_DROP,
			ENERGY_TO_DROP,
			DECK_TO_BATTLE,
			EXEC,
		}
		private STATE m_State;


		private int m_ExecTurn;
		private BattleToDrop m_ThisToDrop = new BattleToDrop();
		private EnergyToDrop m_EnergyToDrop = new EnergyToDrop();
		private DeckToBattle m_DeckToBattle = new DeckToBattle();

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
		/// While idle, readiness needs the main phase, the current player's turn, at least one
		/// energy card and this card in the character position, and the turn is then recorded.
		/// While running, the same turn gives SetReady(false) and any later turn returns true.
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
				if(current_player.EnergyCard.Count < SELECT_ENERGY_NUM){
					return SetReady(false);
				}
				if(Info.Position == CardInfo.POSITION.CHARACTER){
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
				m_State = STATE.FADE;
				SetReady (false);
				return true;
			}
			else{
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
			// FADE lasts a single Update and only starts the flow that drops this card, which is
			// located by its index in the character list.
			case STATE.FADE:
				m_ThisToDrop.StartFlow(false, current_player.CharacterCard.IndexOf(Info), StateInfo.IsBattleChange, true);
				m_State = STATE.THIS_DROP;
				break;
			case STATE.THIS_DROP:
				if(m_ThisToDrop.UpdateFlow(Info, current_player)){
					m_EnergyToDrop.TypeClear();
					bool is_play_player =  PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
					// The playing client must choose exactly one energy card, while the other
					// client reads the count from slot 3 and the indices from slot 4 onward.
					if(is_play_player){
						m_EnergyToDrop.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
						m_EnergyToDrop.SelectCardListFlow.NeedNum = SELECT_ENERGY_NUM;
					}
					else{
						int select_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0563.SELECT_ENERGY_NUM];
						m_EnergyToDrop.m_SelectNum = select_num;
						for(int i = 0;i < select_num;i++){
							m_EnergyToDrop.AddSelectIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_0563.SELECT_ENERGY_INDEX + i]);
						}
					}
					m_EnergyToDrop.StartFlow(is_play_player, current_player, target_player, false);
					m_State = STATE.ENERGY_TO_DROP;
				}
				break;
			case STATE.ENERGY_TO_DROP:
				if(m_EnergyToDrop.UpdateFlow(phase, StateInfo, Info)){
					bool is_play_player =  PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
					// Energy picks are written into the log here, but the log is added later,
					// either after the deck step or in the else branch below.
					if(is_play_player){
						int select_num = m_EnergyToDrop.m_SelectNum;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0563.SELECT_ENERGY_NUM] = select_num;
						for(int i = 0;i < select_num;i++){
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0563.SELECT_ENERGY_INDEX + i] = m_EnergyToDrop.m_SelectIndex[i];
						}
					}
					if(CardTable.IsFeatureJinzouningen(current_player.HeroCard.FeatureID)){
						m_DeckToBattle.TypeClear();
						if(is_play_player){
							// The playing client may choose 0 or 1 deck card, restricted to SysID
							// "564".
							m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
							m_DeckToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
							m_DeckToBattle.SelectCardListFlow.MinNum = 0;
							m_DeckToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;
							m_DeckToBattle.SelectCardListFlow.AddTargetID(TARGET_SYS_ID);
						}
						else{
							int select_num = this.PlayLogInfo.Param[(int)SKILL_PARAM_0563.SELECT_DECK_NUM];
							m_DeckToBattle.m_SelectNum = select_num;
							for(int i = 0;i < select_num;i++){
								m_DeckToBattle.AddSelectIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_0563.SELECT_DECK_INDEX + i]);
							}
							// Here i holds the logged drop count, and j walks the drop indices
							// from slot 8.
							for(int i = this.PlayLogInfo.Param[(int)SKILL_PARAM_0563.SELECT_DROP_NUM], j = 0;j < i;j ++){
								m_DeckToBattle.AddDropIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_0563.SELECT_DROP_INDEX + j]);
							}
						}
						m_DeckToBattle.StartFlow(is_play_player, current_player, target_player);
						m_State = STATE.DECK_TO_BATTLE;
					}
					else{
						// Without the deck step, the log, which then holds only the energy picks,
						// is added here.
						if(is_play_player){
							PlayLog.Instance.AddLog(this.PlayLogInfo);
						}
						m_State = STATE.EXEC;
					}
				}
				break;
			case STATE.DECK_TO_BATTLE:
				// When the deck flow ends, the playing client writes the deck picks plus the drop
				// count and indices that the flow reports, and then adds the log.
				if(m_DeckToBattle.UpdateFlow(phase, StateInfo, Info)){
					if(PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo)){
						int select_num = m_DeckToBattle.m_SelectNum;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0563.SELECT_DECK_NUM] = select_num;
						for(int i = 0;i < select_num;i++){
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0563.SELECT_DECK_INDEX + i] = m_DeckToBattle.m_SelectIndex[i];
						}
						int drop = m_DeckToBattle.m_DropNum;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0563.SELECT_DROP_NUM] = drop;
						for(int i = 0;i < drop;i ++){
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0563.SELECT_DROP_INDEX + i] = m_DeckToBattle.m_DropIndex[i];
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
