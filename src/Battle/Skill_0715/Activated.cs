/*
 * Runs a main-phase activated skill as a state machine that advances once per Update call: it
 * fades the field, returns one of the player's characters to hand, gives any interrupting skill a
 * turn, then plays a card from hand to the field, and ends once the fade-out finishes. IsExecute
 * decides readiness, Start sets up the first flow, and Stop or Reset returns the skill to idle.
 * The player who makes the choices writes the chosen character and hand indices into PlayLogInfo.
 * When another player's log is replayed, those indices are read back so the same choices repeat.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0715
{
	public class Activated : SkillBase
	{
		/// <summary>
		/// Slots in PlayLogInfo.Param; SELECT_HAND_INDEX takes 4 by implicit increment.
		/// </summary>
		public enum SKILL_PARAM_0715
		{
			SELECT_CHARACTER_INDEX = 3,
			SELECT_HAND_INDEX,
		};

		private enum STATE
		{
			NONE = 0,
			FADE,
			BATTLE_TO_HAND,
			SKILL_CHECK,
			SKILL_UPDATE,
			HAND_TO_BATTLE,
			END,
		};

		/// <summary>
		/// NONE means idle, and IsRunning reports true for every other value.
		/// </summary>
		private STATE		m_State;

		private BattleToHand m_BattleToHand = new BattleToHand();
		private HandToBattle m_HandToBattle = new HandToBattle();
		private SkillFlow	m_SkillFlow = new SkillFlow();

		public static SkillBase Create()
		{
			return new Activated();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}
		public override bool IsPlayEffect()
		{
			return false;
		}
		public override bool IsRunning(Player current_player, Player target_player)
		{
			if(m_State != STATE.NONE){
				return true;
			}
			return false;
		}
		/// <summary>
		/// While idle, the skill is ready only in the current player's main phase, with this card
		/// as hero and at least one character on the field. While running, it returns true only
		/// once IsEndTurn holds, and a Start call at that point stops the skill.
		/// </summary>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(m_State == STATE.NONE){
				if(!IsEnableSkill(current_player, target_player)){
					return SetReady(false);
				}
				if(state_info.Phase != StateInfo.PHASE.MAIN){
					return SetReady(false);
				}
				if(!IsCurrentTurn(state_info, current_player)){
					return SetReady(false);
				}
				if(Info.Position != CardInfo.POSITION.HERO){
					return SetReady(false);
				}
				if(current_player.CharacterCard.Count > 0){
					return SetReady(true);
				}
				return SetReady(false);
			}
			else{
				if(!IsEndTurn(state_info)){
					return SetReady(false);
				}
			}
			return true;
		}
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if(m_State == STATE.NONE){
				m_State = STATE.FADE;
				PlayLogInfo = log;
				SetReady(false);

				bool is_playplayerlog = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
				if(!is_playplayerlog){
					// On replay, the logged character index is preloaded so the flow repeats that
					// choice instead of asking for one.
					m_BattleToHand.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0715.SELECT_CHARACTER_INDEX];
				}
				m_BattleToHand.StartFlow(is_playplayerlog, 1, false, StateInfo.IsBattleChange);
			}
			else{
				Stop();
				return false;
			}
			return true;
		}
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			switch(m_State){
			case STATE.FADE:
				// Character cards move to the BattleTop layer during the 0.4 second fade so they
				// stay visible for selection.
				Field.Instance.m_FieldUI.FadeIn(0.4f);

				for(int i = 0;i < current_player.CharacterCard.Count;i++){
					current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
				}
				Field.Instance.m_HandScrollList.End();

				m_State = STATE.BATTLE_TO_HAND;
				break;
			case STATE.BATTLE_TO_HAND:
				if(m_BattleToHand.UpdateFlow(Info, current_player, target_player)){
					bool is_playplayerlog = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					if(is_playplayerlog){
						// The playing side stores its pick in the log, which is sent later once
						// the hand index is also known.
						PlayLogInfo.Param[(int)SKILL_PARAM_0715.SELECT_CHARACTER_INDEX] = m_BattleToHand.m_SelectCharaIndex[0];
					}

					for(int i = 0;i < current_player.CharacterCard.Count;i++){
						current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
					}

					is_playplayerlog = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					if(!is_playplayerlog){
						m_HandToBattle.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0715.SELECT_HAND_INDEX];
					}

					int cost = m_BattleToHand.m_SelectCard[0].Info.Cost;
					m_HandToBattle.StartFlow(is_playplayerlog);
					m_State = STATE.SKILL_CHECK;
				}
				break;
			case STATE.SKILL_CHECK:
				// An interrupting skill triggered by the return to hand runs to completion before
				// the hand-to-battle flow is updated.
				if(m_SkillFlow.CheckInterruptSkill(StateInfo, current_player, target_player)){
					m_SkillFlow.AutoStart();
					m_State = STATE.SKILL_UPDATE;
				}
				else{
					m_State = STATE.HAND_TO_BATTLE;
				}
				break;
			case STATE.SKILL_UPDATE:
				if(m_SkillFlow.UpdateInterrupt(phase)){
					m_State = STATE.HAND_TO_BATTLE;
				}
				break;
			case STATE.HAND_TO_BATTLE:
				if(m_HandToBattle.UpdateFlow(Info, current_player)){
					bool is_playplayerlog = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					if(is_playplayerlog){
						PlayLogInfo.Param[(int)SKILL_PARAM_0715.SELECT_HAND_INDEX] = m_HandToBattle.m_SelectHandIndex;
						// One log entry carries both indices, so it is added only after the second
						// choice is made.
						PlayLog.Instance.AddLog(PlayLogInfo);	// 成功通知
					}

					Field.Instance.m_FieldUI.FadeOut();
					m_State = STATE.END;
				}
				break;
			case STATE.END:
				// The end is reported only after the fade-out started above has finished.
				if(!Field.Instance.m_FieldUI.IsFadeActive()){
					is_end = true;
				}
				break;
			}
			return is_end;
		}
		public override void Stop(){
			m_State = STATE.NONE;
		}
		public override void Reset(){
			Stop();
		}
	};

}
