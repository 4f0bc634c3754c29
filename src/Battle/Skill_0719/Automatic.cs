/*
 * Fires when this card moves from hand to character position and its combo-place skill placed a
 * card whose Color is "4". It then breaks one opposing character with cost 2 or lower. The active
 * turn player picks the target through TargetCharaToBreak. The other client waits in
 * CONNECT_WAITING for a skill log and replays the index stored in Param slot 3. Every opposing
 * character is dimmed or raised during the pick and restored once the fade ends.
 */
using UnityEngine;
using System;
using Battle;

namespace Battle.Skill_0719
{
	/// <summary>
	/// 手札からキャラに置かれた時、コンボプレースしたカードに色4のカードがあれば、相手のレベル2以下のキャラ1体を破壊する。
	/// </summary>
	public class Automatic : SkillBase
	{
		/// <summary>
		/// Costs are passed through Math.Max(0, cost) before this comparison, so a negative cost
		/// counts as 0.
		/// </summary>
		private const int TARGET_LEVEL_BORDER = 2;

		public enum SKILL_PARAM_0719
		{
			SELECT_CHARACTER_INDEX = 3,
		};

		protected enum STATE
		{
			NONE = 0,
			IN,

			CHARA_BREAK,

			// 連携待ち
			CONNECT_WAITING,

			EXEC,
		};

		private STATE	m_State;
		private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

		public static SkillBase Create()
		{
			return new Automatic();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}
		public override bool IsPlayEffect()
		{
			return m_State == STATE.IN;
		}
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f));
		}
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(m_State == STATE.NONE){
				if(!IsEnableSkill(current_player, target_player)){
					return false;
				}
				if(Card.Info.Position != CardInfo.POSITION.CHARACTER){
					return false;
				}
				if(Card.Info.PrePosition != CardInfo.POSITION.HAND){
					return false;
				}
				// Only a COMBO_PLACE skill is inspected, and the first placed card with Color "4"
				// makes the skill fire.
				for( int i = 0; i < Card.Info.SkillList.Count; i++ ){
					SkillBase skill = Card.Info.SkillList[i];
					if( skill.GetSkillType() == SKILL_TYPE.COMBO_PLACE ){
						DefaultComboPlace com_Place = skill as DefaultComboPlace;
						int num = com_Place.GetPlaceCardNum();
						for( int j = 0; j < num; j++ ){
							CardInfo info = com_Place.GetPlaceCard(j);
							if( info.Color == "4" ){
								return true;
							}
						}
					}
				}
			}
			else{
				// While running, returns true only when the card has left character position;
				// Start then stops the skill.
				if(Card.Info.Position != CardInfo.POSITION.CHARACTER){
					return true;
				}
			}
			return false;
		}
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if(m_State == STATE.NONE){
				m_State = STATE.IN;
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
			case STATE.IN:
				// Example: opposing costs of 1, 3 and -1 give a count of 2, raising the cards
				// costing 1 and -1 and dimming the card costing 3.
				int count = 0;
				for(int i = 0;i < target_player.CharacterCard.Count;i++){
					if( Math.Max(0, target_player.CharacterCard[i].Cost) <= TARGET_LEVEL_BORDER ){
						target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
						count++;
					}
					else{
						target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
					}
				}
				// With no eligible target, the skill skips selection and goes straight to cleanup.
				if( count > 0 ){
					if( IsActiveTurnPlayer(StateInfo, current_player) ){
						Field.Instance.m_FieldUI.FadeIn(0.4f);
						// This skill gets no log from Start, so the selecting side creates one
						// here.
						PlayLogInfo = new PlayLogInfo(StateInfo);
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
						m_TargetCharaToBreak.StartFlow(true, 1, false, StateInfo.IsBattleChange);
						m_State = STATE.CHARA_BREAK;
					}
					else{
						m_State = STATE.CONNECT_WAITING;
					}
				}
				else{
					m_State = STATE.EXEC;
				}
				break;
			case STATE.CONNECT_WAITING:
				// Outside PvP, a skill log with character index -1 is added for the current player
				// on each Update spent in this state.
				if( !Setting.Instance.m_IsPvp ){
					PlayLogInfo info = new PlayLogInfo(StateInfo.Clone());
					info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					info.LogType = PlayLogInfo.TYPE.SKILL;
					info.Param[(int)SKILL_PARAM_0719.SELECT_CHARACTER_INDEX] = -1;
					PlayLog.Instance.AddLog(info);
				}

				// The chess clock is started for this card's player type while waiting, and it is
				// stopped once a log arrives.
				if( ChessClock.Instance.IsStop() ){
					ChessClock.Instance.CountStart(Info.PlayerType);
				}

				PlayLogInfo log = PlayLog.Instance.GetLog();
				if( log != null ){
					ChessClock.Instance.StopTime();
					if( log.LogType == PlayLogInfo.TYPE.SKILL ){
						PlayLogInfo = log;
						m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0719.SELECT_CHARACTER_INDEX];
						// The flow is started in replay mode, with the received index already set.
						m_TargetCharaToBreak.StartFlow(false, 1, false, StateInfo.IsBattleChange);
						m_State = STATE.CHARA_BREAK;
					}
					else{
						// Logs of other types go to the phase's common handling, and the skill
						// keeps waiting.
						phase.CommonPlayLogSetting(log);
					}
				}
				break;
			case STATE.CHARA_BREAK:
				if(m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player)){
					if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)){
						PlayLogInfo.Param[(int)SKILL_PARAM_0719.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
						PlayLog.Instance.AddLog(PlayLogInfo);
					}
					Field.Instance.m_FieldUI.FadeOut();
					m_State = STATE.EXEC;
				}
				break;
			case STATE.EXEC:
				if(!Field.Instance.m_FieldUI.IsFadeActive()){
					// All opposing characters are reset to the Default layer and undimmed, whether
					// or not they were eligible.
					for(int i = 0;i < target_player.CharacterCard.Count;i++){
						target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
						target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
					}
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
