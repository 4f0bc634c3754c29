/*
 * Lowers its card's cost when the opposing player has no cards in CharacterCard, building on the
 * cost-down base class. Start records the acting player. PlaySkillEffect then scans that player's
 * hand for every QUICK_PLACE skill and calls PlayEffect on each one. PlayEffect applies the cost
 * reduction at most once while m_IsExecute stays set, and plays the activation effect.
 * m_IsPlayedEffect blocks repeat playback until Stop clears it.
 */
using UnityEngine;

//----------------------
// スキル：クイックプレイス
//----------------------
namespace Battle
{
	public class DefaultQuickPlace : DefaultCostDown
	{
		/// <summary>
		/// Set by PlayEffect and cleared only by Stop; while it is true, IsPlayEffect reports false
		/// and PlayEffect does nothing.
		/// </summary>
		bool		m_IsPlayedEffect;
		/// <summary>
		/// Stored by Start and read by PlaySkillEffect, so Start must run before PlaySkillEffect.
		/// </summary>
		Player		m_CurrentPlayer;


		//----------------------------------------
		// スキルタイプを返す
		//----------------------------------------
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.QUICK_PLACE;
		}
		//----------------------------------------
		// スキルエフェクト再生
		//----------------------------------------
		public override void PlaySkillEffect()
		{
			//※効果持ちのカードはBi_Effectから引いてくるため、効果持ちカードのエフェクトをカード自身で再生しようとしても再生できません。
			//そのため、手札内の本スキル所持カードから内部のインスタンス情報を取得し、エフェクトを再生する必要があります。
			for( int handIndex = 0 ; handIndex < m_CurrentPlayer.HandCard.Count ; handIndex++ )
			{
				// Every hand card and each of its skills is checked, so several QUICK_PLACE cards
				// in hand each get their own PlayEffect call.
				for( int skillIndex = 0 ; skillIndex < m_CurrentPlayer.HandCard[handIndex].SkillList.Count ; skillIndex++ )
				{
					SkillBase skill = m_CurrentPlayer.HandCard[handIndex].SkillList[skillIndex];
					if( skill.GetSkillType() == SKILL_TYPE.QUICK_PLACE )
					{
						DefaultQuickPlace defQuickPlace = skill as DefaultQuickPlace;
						defQuickPlace.PlayEffect();

					}
				}
			}
		}
		//----------------------------------------
		// スキル開始判定
		//----------------------------------------
		public override bool IsPlayEffect()
		{
			// Once the effect has played, later checks stop here instead of asking the base class.
			if( m_IsPlayedEffect )			return false;
			return base.IsPlayEffect();
		}
		//----------------------------------------
		// スキル発動条件
		//----------------------------------------
		protected override bool IsSkillTrigger( StateInfo state_info, Player current_player, Player target_player )
		{
			//場にリアライブユニットが０枚
			if( target_player.CharacterCard.Count > 0 )		return false;
			
			// Reached only when target_player.CharacterCard is empty; one or more cards blocks the
			// trigger.
			return true;
		}
		//----------------------------------------
		// スキル処理を開始する
		//----------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;
			return base.Start( current_player, target_player, log );
		}
		//----------------------------------------
		// スキルのエフェクトを再生する
		//----------------------------------------
		public void PlayEffect()
		{
			if( !m_IsPlayedEffect )
			{
				if( !m_IsExecute )
				{
					// m_IsExecute guards the subtraction: with FreeCost 2 a cost of 5 becomes 3,
					// and a second call while the flag is set leaves it at 3.
					Info.Cost -= m_CostDownParam.FreeCost;
					Info.IsUpdateParam = true;
					m_IsExecute = true;
				}

				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot());

				m_IsPlayedEffect = true;
			}
		}
		//----------------------------------------
		// スキル処理を停止する
		//----------------------------------------
		public override void Stop()
		{	
			// The flag is cleared before base.Stop so that IsPlayEffect and PlayEffect can run
			// again on the next activation.
			m_IsPlayedEffect = false;

			base.Stop();
		}
	}
}
