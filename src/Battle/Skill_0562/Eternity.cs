/*
 * Holds two effects that apply only when the current player's hero has SysID "541". Eternity is a
 * cost reduction whose amount, 1, is set in Create through SetParam, and IsSkillTrigger adds the
 * hero check. Bullet works as a bullet power-up: IsExecute arms it, Start enters UP_PARAM, Update
 * adds 5000 power to the hero card and counts the application, and the bonus is removed once the
 * current battle phase arrives.
 */
using UnityEngine;
using LitJson;
using Battle;

namespace Battle.Skill_0562{
	public class Eternity : DefaultCostDown {
		private const int COST_DOWN = 1;

		private readonly string TARGET_SYS_ID = "541";

		public static SkillBase Create(){
			Eternity self = new Eternity();

			// The reduction amount is handed to the base class here, before the instance is
			// returned.
			self.SetParam(COST_DOWN);
			return self;
		}

		protected override bool IsSkillTrigger(StateInfo state_info, Player current_player, Player target_player){
			if(current_player.HeroCard.SysID != TARGET_SYS_ID){
				return false;
			}
			
			return true;
		}
	}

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

		private const int POWER_UP_PARAM = 5000;

		private readonly string TARGET_SYS_ID = "541";

		private int m_UpCnt;

		public static SkillBase Create(){
			return new Bullet();
		}
		
		protected override bool IsSkillExecute(){
			if(!IsBulletSkill(this.StateInfo)){
				return false;
			}
			if(m_CurrentPlayer.HeroCard.SysID != TARGET_SYS_ID){
				return false;
			}
			return true;
		}
		
		protected override bool IsPlayEffectState(){
			return (m_State == STATE.UP_PARAM);
		}
		
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player){
			if(m_UpCnt > 0){
				// Only the current battle phase clears the bonus here; there is no exit-position
				// check.
				if(IsCurrentBattlePhase(state_info, current_player, null)){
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
		public override bool Update(PhaseBase phase, Player current_player, Player target_player){
			bool ret = false;
			switch(m_State){
			case STATE.UP_PARAM:
				// The bonus goes to the hero's card rather than to this skill's card, and
				// IsPowerUpTarget and PowerReset also use the hero.
				BattleFieldPowerUp(this.StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, m_CurrentPlayer.HeroCard.Card);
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
				return m_CurrentPlayer.HeroCard.UID == info.UID;
			}
			return false;
		}
		
		/// <summary>
		/// Each recorded application is undone with one 5000 decrease, and then the count is
		/// cleared.
		/// </summary>
		private void PowerReset(){
			for(int i = 0;i < m_UpCnt;i ++){
				BattleFieldPowerDown(this.StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, m_CurrentPlayer.HeroCard.Card, false);
			}
			m_UpCnt = 0;
		}
	}
}
