/*
 * Holds two skills. Blocker is DefaultBlocker with no changes. Eternity is a DefaultCostDown whose
 * cost for key "0" becomes 3, and it applies only while the opponent has at least four unavailable
 * cards. That count covers a rested hero, energy that is not selectable, and rested characters.
 */
using UnityEngine;

namespace Battle.Skill_NA_0143
{
	/// <summary>
	/// ブロッカー
	/// 攻撃対象となった時、このカードを守備に変更できる。
	/// </summary>
	public class Blocker : DefaultBlocker
	{
		//コンストラクタ.
		public Blocker() : base() { }


		//生成.
		public static SkillBase Create()
		{
			return new Blocker();
		}
	}



	/// <summary>
	/// 永劫
	/// 相手プレイヤー側のフィールドにあるカード４枚が行動済みの時、このスキルはコスト３で発動する
	/// </summary>
	public class Eternity : DefaultCostDown
	{
		private const int FREE_COST_DOWN = (3); // (カードに記載のコスト)コスト軽減後.
		private const int REST_NUM = (4); 		// 相手プレイヤーの行動済みカード枚数


		//コンストラクタ.
		public Eternity() : base() { }


		//生成.
		public static SkillBase Create()
		{
			Eternity card = new Eternity();

			CardInfo.CostInfo param = new CardInfo.CostInfo();
			// Registers the reduced cost that DefaultCostDown applies when IsSkillTrigger returns
			// true.
			param.Set("0",FREE_COST_DOWN);
			card.SetParam(param);

			return card;
		}


		//スキルトリガー処理
		protected override bool IsSkillTrigger(StateInfo state_info, Player current_player, Player target_player)
		{
			// Example: a rested hero, two used energy and one rested character give 4, which meets
			// REST_NUM and triggers the skill; with 3 it does not.
			int restNum = 0;
			if(target_player.HeroCard.IsState(CardInfo.STATE.REST))
					restNum++;

			for(int i = 0; i < target_player.EnergyCard.Count; i++)
			{
				if(!target_player.EnergyCard[i].IsSelectableEnergy())
					restNum++;
			}

			for(int i = 0; i < target_player.CharacterCard.Count; i++)
			{
				if(target_player.CharacterCard[i].IsState(CardInfo.STATE.REST))
					restNum++;
			}

			return (restNum >= REST_NUM);
		}
	}
}
