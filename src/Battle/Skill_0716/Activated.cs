/*
 * Runs the same fade, hand-swap and interrupt sequence as a main-phase activated skill, then adds
 * a 5000 field power-up to this card and to the card played from hand. Update moves through the
 * states once per call. The bonuses are applied in END and the state stays END afterwards, so Stop
 * removes both bonuses only from that state. While the skill is running, IsExecute also watches
 * the played card and removes its bonus alone once IsEffectExitPos reports its position. Chosen
 * indices are logged or replayed through Param slots 3 and 4, as the playing or watching side
 * requires.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0716
{
	public class Activated : SkillBase
	{
		public enum SKILL_PARAM_0716
		{
			SELECT_CHARACTER_INDEX = 3,
			SELECT_HAND_INDEX,
		};

		/// <summary>
		/// The same amount is added and later removed, so the power-up and the power-down must stay
		/// equal.
		/// </summary>
		private const int POWER_UP_PARAM = 5000;	//!< パワー+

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

		private STATE		m_State;
		/// <summary>
		/// Start saves the player so that Stop and TargetCardPowerDown can undo bonuses without a
		/// player argument.
		/// </summary>
		private Player		m_CurrentPlayer;

		private BattleToHand m_BattleToHand = new BattleToHand();
		private HandToBattle m_HandToBattle = new HandToBattle();
		private SkillFlow	m_SkillFlow = new SkillFlow();
		/// <summary>
		/// Stays null until the hand-to-battle flow finishes, and is cleared again when its bonus
		/// is removed.
		/// </summary>
		private Card		m_TargetCard = null;		//!< 選択したカード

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
		/// While idle, readiness follows the same main-phase, hero-position and character-count
		/// checks; while running, it removes the target's bonus when needed and then waits for the
		/// end of turn.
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
				if( m_TargetCard != null ){
					// Removing the bonus here clears m_TargetCard, so a later Stop does not remove
					// it a second time.
					if( IsEffectExitPos(m_TargetCard.Info) ){
						TargetCardPowerDown();
					}
				}
				if(!IsEndTurn(state_info)){
					return SetReady(false);
				}
			}
			return true;
		}
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;

			if(m_State == STATE.NONE){
				m_State = STATE.FADE;
				PlayLogInfo = log;
				SetReady(false);

				bool is_playplayerlog = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
				if(!is_playplayerlog){
					// On replay, the logged character index is preloaded so the flow reproduces
					// the earlier choice.
					m_BattleToHand.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0716.SELECT_CHARACTER_INDEX];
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
				// Character cards are lifted to the BattleTop layer during the fade so they can be
				// picked.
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
						PlayLogInfo.Param[(int)SKILL_PARAM_0716.SELECT_CHARACTER_INDEX] = m_BattleToHand.m_SelectCharaIndex[0];
					}

					for(int i = 0;i < current_player.CharacterCard.Count;i++){
						current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
					}

					is_playplayerlog = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					if(!is_playplayerlog){
						m_HandToBattle.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0716.SELECT_HAND_INDEX];
					}
					m_HandToBattle.StartFlow(is_playplayerlog);
					m_State = STATE.SKILL_CHECK;
				}
				break;
			case STATE.SKILL_CHECK:
				// A pending interrupting skill runs before the hand card is placed.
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
						PlayLogInfo.Param[(int)SKILL_PARAM_0716.SELECT_HAND_INDEX] = m_HandToBattle.m_SelectHandIndex;
						// One log entry carries both chosen indices, so it is added only after the
						// hand index is known.
						PlayLog.Instance.AddLog(PlayLogInfo);	// 成功通知
					}

					Field.Instance.m_FieldUI.FadeOut();
					// The placed card is captured here so END can give it the bonus.
					m_TargetCard = m_HandToBattle.SelectCard;
					m_State = STATE.END;
				}
				break;
			case STATE.END:
				if(!Field.Instance.m_FieldUI.IsFadeActive()){
					// Once the fade ends, this card gets +5000; the placed card also gets +5000
					// when one was captured, otherwise only this card is raised.
					CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM, Card);
					if( m_TargetCard != null ){
						CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM, m_TargetCard);
					}
					is_end = true;
				}
				break;
			}
			return is_end;
		}

		public override void Stop(){
			// Bonuses exist only after END has applied them, so Stop removes them only from that
			// state.
			if( m_State == STATE.END ){
				CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, Card);
				TargetCardPowerDown();
			}
			m_State = STATE.NONE;
		}

		public override void Reset(){
			Stop();
		}

		/// <summary>
		/// 選んだカードのフィールド効果解除
		/// </summary>
		private void TargetCardPowerDown(){
			// The null check and clearing make repeated calls remove the bonus at most once.
			if( m_TargetCard != null ){
				CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, m_TargetCard);
				m_TargetCard = null;
			}
		}
	};
}
