/*
 * Keeps the owner free from life damage while the hero's FeatureID passes CardTable.IsFeatureKami
 * and this card sits in character position. The flag m_IsExecute is set once by Start. After that,
 * IsExecute returns false so the skill does not start again, and it calls Stop to turn the
 * protection off when either condition no longer holds. Update switches the protection on and
 * finishes in the same call. Stop depends on the player that Start saved.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0717
{
	// 主人公が神の特徴を持ち、このカードがキャラ位置にある間、ライフダメージを受けない。
	public class Eternity : SkillBase
	{
		private const int POWER_UP_PARAM = 5000;	//!< パワー+

		private bool    m_IsExecute;
		private Player	m_CurrentPlayer;

		public static SkillBase Create()
		{
			return new Eternity();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ETERNITY;
		}
		public override bool IsPlayEffect(){
			return m_IsExecute;
		}
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f));
		}
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(m_IsExecute == false){
				if(!IsEnableSkill(current_player, target_player)){
					return false;
				}
				if( !CardTable.IsFeatureKami(current_player.HeroCard.FeatureID) ){
					return false;
				}
				if( Card.Info.Position != CardInfo.POSITION.CHARACTER ){
					return false;
				}
			}
			else{
				// When either condition is lost, the protection is turned off, and the next
				// IsExecute call can start the skill again.
				if( !CardTable.IsFeatureKami(current_player.HeroCard.FeatureID) ||
					Card.Info.Position != CardInfo.POSITION.CHARACTER ){
					Stop();
					m_IsExecute = false;
				}
				return false;
			}
			return true;
		}
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;

			if(m_IsExecute == false){
				m_IsExecute = true;
				return true;
			}
			return false;
		}
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = true;
			// The player saved in Start is used, not the argument, so Update and Stop act on the
			// same player.
			m_CurrentPlayer.EnableLifeNoDamage(true);
			return is_end;
		}
		public override void Stop(){
			// m_CurrentPlayer is set only in Start, so Stop relies on Start having run first.
			m_CurrentPlayer.EnableLifeNoDamage(false);
			m_IsExecute = false;
		}
	};
}
