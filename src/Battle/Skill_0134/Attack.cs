/*
 * Defines an attack skill whose Create passes 0 draws and 3000 power to DefaultAttack. Its Update,
 * in the DRAW or UP state, raises field power for aip by m_UpParam only when aip's hero contains
 * TARGET_CARD_CHARAID. It then moves to UP_WAITING and reports done.
 */
using UnityEngine;

namespace Battle.Skill_0134
{
	//攻撃
	public class Attack : DefaultAttack
	{
		//ヒーローが対象キャラであれば攻撃力を３０００アップする
		private const int POWER_UP_PARAM = 3000;	//攻撃上昇値
		private const int DRAW_PARAM = 0;	//ドロー枚数
		
		private const string TARGET_CARD_CHARAID = "ミスター・サタン";	//ミスター・サタン

		static public SkillBase Create()
		{
			Attack skill_base = new Attack();
			skill_base.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
			
			return skill_base;
		}
		

		//専用スキル稼働
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool ret = false;
			
			switch(m_DefState)
			{
			case DEF_STATE.DRAW:	//ドロー開始
			case DEF_STATE.UP:		//上昇
				
				//ヒーローが対象キャラを含むか
				bool up_flag = CardTable.IsContainChar(aip.HeroCard.CharaID, TARGET_CARD_CHARAID);
				
				m_UpFlag = up_flag;
				if(m_UpParam > 0 && m_UpFlag)
				{
					//加算開始
					CommonFieldPowerUp(aip, m_UpParam);
				}
				ret = true;
		
				//終了処理
				m_DefState = DEF_STATE.UP_WAITING;
				break;
			}
			return ret;
		}
	}

}
