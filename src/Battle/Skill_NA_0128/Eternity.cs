/*
 * While its owner has five or more energy cards on their own turn, gives the owner's field
 * characters +5000 AP, and takes the bonus away at turn end or when the skill is disabled.
 * IsExecute decides activation and, while the skill is active, watches for the end conditions.
 * Start sets m_IsExecute, Update applies CommonFieldPowerUp and finishes at once, and Stop undoes
 * it with CommonFieldPowerDown and clears the flag.
 */
using UnityEngine;

// 永遠のエネルギー
// 自分のセットエネルギーが５枚がある。
// フィールド表面の自分のすべてキャラに、【+5000 AP】。

namespace Battle.Skill_NA_0128
{
	public class Eternity : SkillBase
	{
		private const int POWER_UP_PARAM = 5000;
		private const int ENERGY_NUM = 5;

		private bool m_IsExecute = false;		// 開始中
		private Player m_CurrentPlayer;

		public Eternity(){

		}
		public static SkillBase Create()
		{
			return new Eternity();
		}

		// スキルタイプ
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ETERNITY;	
		}
		
		// エフェクト中かどうか
		public override bool IsPlayEffect()
		{
			// 開始中
			return m_IsExecute;
		}
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC,Card.gameObject, new Vector3(0,0,0));
		}

		// エナジーの枚数
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// While active, IsExecute never reports ready; it only checks for turn end or a
			// disabled skill and then removes the bonus.
			if(m_IsExecute){
				// ターン終了	/	スキル無効化になったとき
				if(	IsEndTurn(state_info) 
				||	!IsEnableSkill(current_player,target_player)){
					Stop();
					m_IsExecute = false;
				}
				return false;
			}

			if(!IsEnableSkill(current_player,target_player)){
				return false;
			}
			// 実行
			if(current_player.EnergyCard.Count < ENERGY_NUM){
				return false;
			}
			// ターン終了
			if(IsEndTurn(state_info)){
				return false;
			}
			return IsCurrentTurn(state_info, current_player);	// 自分のターンかどうか
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			// Start succeeds only from the inactive state, so the bonus is applied once per
			// activation.
			if(!m_IsExecute){
				m_IsExecute = true;
				return true;
			}
			return false;
		}

		// 更新
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			// Update finishes in a single call.
			bool is_end = true;

			// パワーアップを設定
			CommonFieldPowerUp(m_CurrentPlayer,POWER_UP_PARAM,null);

			return is_end;
		}

		public override void Stop()
		{
			// パワーアップを元に戻す
			CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, null,false);
			m_IsExecute = false;
		}
	}
}
