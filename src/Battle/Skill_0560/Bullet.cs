/*
 * Adds 10000 power to this skill's own card during a bullet skill when the current player's hero
 * has Color "1", and removes that bonus later. IsExecute arms the skill, Start moves it into
 * UP_PARAM, and Update applies the bonus once and counts it in m_UpCnt. The count lets IsExecute
 * undo every applied bonus once the current battle phase arrives or IsEffectExitPos reports true
 * for this card.
 */
using UnityEngine;
using LitJson;
using Battle;

namespace Battle.Skill_0560{
	public class Bullet : DefaultBullet {
		enum STATE {
			NONE = 0,
			BULLET_PLACE,
			BULLET_EXEC,
			UP_PARAM,
			END,
		}
		private STATE m_State;
		private Player m_CurrentPlayer;
		private Player m_TargetPlayer;

		private const int POWER_UP_PARAM = 10000;

		/// <summary>
		/// This is the number of bonuses applied and not yet removed; IsPowerUpTarget and
		/// PowerReset both depend on it.
		/// </summary>
		private int m_UpCnt;

		public static SkillBase Create(){
			return new Bullet();
		}

		protected override bool IsSkillExecute(){
			if(!IsBulletSkill(this.StateInfo)){
				return false;
			}
			if(m_CurrentPlayer.HeroCard.Color != "1"){
				return false;
			}
			return true;
		}

		protected override bool IsPlayEffectState(){
			return (m_State == STATE.UP_PARAM);
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player){
			if(m_UpCnt > 0){
				if(IsCurrentBattlePhase(state_info, current_player, null) || IsEffectExitPos(Info)){
					PowerReset();
				}
			}
			if(m_State == STATE.NONE){
				if(!IsBulletSkill(state_info)){
					return false;
				}
				m_State = STATE.BULLET_EXEC;
				return true;
			}
			else if(m_State == STATE.BULLET_EXEC){
				return true;
			}
			return false;
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log){
			m_CurrentPlayer = current_player;
			m_TargetPlayer = target_player;

			if(m_State == STATE.BULLET_EXEC){
				m_State = STATE.UP_PARAM;
				return true;
			}
			return false;
		}
		public override bool Update( PhaseBase phase, Player current_player, Player target_player){
			bool ret = false;
			switch(m_State){
			case STATE.UP_PARAM:
				BattleFieldPowerUp(this.StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, this.Card);
				m_UpCnt ++;
				m_State = STATE.END;
				break;

			case STATE.END:
				ret = true;
				break;
			}
			return ret;
		}

		/// <summary>
		/// Stop parks the state at END, so IsExecute returns false until Reset sets it to NONE.
		/// </summary>
		public override void Stop(){
			m_State = STATE.END;
		}
		
		public override void Reset(){
			m_State = STATE.NONE;
		}

		public override bool IsPowerUpTarget(CardInfo info){
			if(m_UpCnt > 0){
				return Card.Info.UID == info.UID;
			}
			return false;
		}

		/// <summary>
		/// Removes the bonus once per recorded application, so with m_UpCnt at 2 it lowers power by
		/// 10000 twice and then clears the count.
		/// </summary>
		private void PowerReset(){
			for(int i = 0;i < m_UpCnt;i ++){
				BattleFieldPowerDown(this.StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, this.Card, false);
			}
			m_UpCnt = 0;
		}
	}
}
